/*
 * Describes one keyboard model to the shared keyboard framework. The constructors pass a fixed
 * vendor and product id pair to the base class. Initialize loads the product and mask images, and
 * CreateProfile builds profiles that start from one static default profile. SetKeyLabelParam
 * chooses the label layout for each key by its id. The LED and SOCD interface members forward to
 * the inherited implementation. The assembly version and the default profile are computed once and
 * shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Media.Imaging;
using System.Windows.Media;

namespace BelteTor
{
    public class TK51QU0090 : TgKeyboard, IPerformaceInterface, ILedTg, ILed, IMechanicalShaftSOCD, ISOCD
    {
        //Set button 
        const double KEY_WIDTH = 36.0f;
        const double KEY_HEIGHT = 36.0f;

        //ROW's Position
        private const double ROW_MEDIA = 67.0d;
        private const double ROW1 = 69.0d;
        private const double ROW2 = 113.0d;
        private const double ROW3 = 149.0d;
        private const double ROW4 = 185.0d;
        private const double ROW5 = 220.0d;
        private const double ROW6 = 256.0d;

        #region TgKeyboard Overrides

        /// <summary>
        /// Static initializers run in text order, so Assembly must stay above s_version and
        /// s_profileDefault, which read it; moved below them, it would still be null when they run.
        /// </summary>
        public static Assembly Assembly = Assembly.GetExecutingAssembly();
        private static Version s_version = TK51QU0090.Assembly.GetName().Version;
        private static int s_swVersion = s_version.Major << 24 | s_version.Minor << 16 | s_version.Build << 8 | s_version.Revision;
        private static ProfileBase s_profileDefault = new TgLedKeyboardProfile(Assembly);
        /// <summary>
        /// 鍵盤商品名
        /// </summary>
        public override string ProductName => "EK106 PRO 8K";

        /// <summary>
        /// ソフトウェアバージョン
        /// </summary>
        public override int SwVersion => TK51QU0090.s_swVersion;

        /// <summary>
        /// The setter replaces the default shared by all instances, so every later
        /// CreateProfile(id, ...) call on any instance copies from the new value.
        /// </summary>
        public override ProfileBase ProfileDefalut
        {
            get => TK51QU0090.s_profileDefault;
            set => TK51QU0090.s_profileDefault = value;
        }

        public override bool IsSuportWinLock => true;

        /// <summary>
        /// Both constructors pass the same id pair; the second also hands the base class an
        /// existing device object.
        /// </summary>
        public TK51QU0090() : base(0x260D, 0x0090) { }

        public TK51QU0090(object deviceObject) : base(0x260D, 0x0090, deviceObject) { }
        protected override void Initialize()
        {
            // The product image and the LED-off image load the same picture, each as its own
            // BitmapImage; only the mask uses a separate image.
            ProductImage = new BitmapImage(new Uri("pack://application:,,,/TK51QU0090;component/Images/TK51QF.png"));
            ImgLedOff = new BitmapImage(new Uri("pack://application:,,,/TK51QU0090;component/Images/TK51QF.png"));
            ImgMask = new BitmapImage(new Uri("pack://application:,,,/TK51QU0090;component/Images/TK51QF_Mask.png"));
            IsSupportNotification = true;

        }

        /// <summary>
        /// A new profile takes its function parameters from the shared default as it is when the
        /// call is made.
        /// </summary>
        public override ProfileBase CreateProfile(int id, byte profileId, string name, bool isOnBoard)
        {
            TgLedKeyboardProfile profile = new TgLedKeyboardProfile(id, profileId, name, isOnBoard);
            profile.CopyFunctionParam(TK51QU0090.s_profileDefault);
            return profile;
        }

        /// <summary>
        /// This overload builds the profile from the given one and does not read the shared
        /// default.
        /// </summary>
        public override ProfileBase CreateProfile(ProfileBase profile) => new TgLedKeyboardProfile(profile);
        public KeyUnit[] _keyUnitArray;

        public override KeyUnit[] KeyUnitArray => _keyUnitArray;

        HidKeyParameter[] _hidKeyMap;

        public override HidKeyParameter[] HidKeyMap => _hidKeyMap;

        /// <summary>
        /// id indexes listButtons, so it must be a valid index or the lookup throws. keyId only
        /// picks the overload: 0xAA passes 30 and 3.0, 0xAB and 0xAC pass 3.0 with the key's shape
        /// data, and every other key passes 0 and 3.0.
        /// </summary>
        public override void SetKeyLabelParam(List<KeyButtonParamBase> listButtons, KeyLabelParam keyLabelParam, int id, int keyId)
        {
            //顯示LOW_PROF 在 POLLING RATE
            if (keyId == 0xAA)
            {
                keyLabelParam.SetKeyLabelParam(id, listButtons[id], GetKeyString(keyId), this, 30, 3.0d,
                    GetKeyPosition(keyId));
            }
            else if (keyId == 0xAB || keyId == 0xAC) //ACOUSTIC,BLUETOOTH
            {
                keyLabelParam.SetKeyLabelParam(id, listButtons[id], GetKeyString(keyId), this, 3.0d, GetKeyShapesData(keyId), GetKeyPosition(keyId));
            }
            else
            {
                keyLabelParam.SetKeyLabelParam(id, listButtons[id], GetKeyString(keyId), this, 0.0f, 3.0d, GetKeyPosition(keyId));

            }
        }

        List<byte> _ledRegionType;

        public override List<byte> LedRegionType
        {
            get => _ledRegionType;
            set => _ledRegionType = value;
        }

        int[] _matrixIds;

        public override int[] MatrixIds => _matrixIds;

        List<string[,]> _pathData;

        public override List<string[,]> LedPathData => _pathData;

        public byte PerformaceStatus { get; set; }

        /// <summary>
        /// This property is expression-bodied, so each read of AudioParam builds a new
        /// AudiovisualDataParam with the same three values rather than returning one stored
        /// instance.
        /// </summary>
        private AudiovisualDataParam _audioParam => new AudiovisualDataParam(3, 21, 0.85f);

        public override AudiovisualDataParam AudioParam => _audioParam;

        LedEffectIndex[] _avsEffect;

        public override LedEffectIndex[] AvsEffect => _avsEffect;

        byte[] _brightnessLevel;

        public override byte[] BrightnessLevel => _brightnessLevel;

        const int VA1 = 20;
        const int VA2 = 150;

        List<Color[]> _waveColorTabel;

        public override List<Color[]> WaveColorTabel => _waveColorTabel;

        readonly uint[,] _rainbowArray;

        public override uint[,] RainbowArray => _rainbowArray;

        Dictionary<int, int> _keyboardReport;

        public override Dictionary<int, int> KeyboardReport => _keyboardReport;

        public override bool IsSupportReport => true;

        #endregion

        #region ILedTg member

        /// <summary>
        /// The explicit interface member runs the base implementation unchanged, so a call made
        /// through ILedTg behaves like a direct call on the base class.
        /// </summary>
        void ILedTg.SetAudiovisualizerParam(
            int profile_sel,
            int regionSelId,
            byte asvMode,
            bool avsSyncedBg)
        {
            base.SetAudiovisualizerParam(profile_sel, regionSelId, asvMode, avsSyncedBg);
        }


        #endregion

        #region ILed member

        /// <summary>
        /// These explicit ILed members read and write the inherited properties, so a value set
        /// through the interface is the one the base class sees.
        /// </summary>
        VirtualLedEffectFrame ILed.VirtualLedEffectFrameFunc
        {
            get => VirtualLedEffectFrameFunc;
            set => VirtualLedEffectFrameFunc = value;
        }

        List<TgLedRegion> ILed.RegionList { get => RegionList; set => RegionList = value; }
        TgLedRegion ILed.MainRegion => MainRegion;

        BitmapImage ILed.ImgMask { get => ImgMask; set => ImgMask = value; }
        BitmapImage ILed.ImgLedOff { get => ImgLedOff; set => ImgLedOff = value; }
        BitmapImage ILed.ImgSideMask { get => ImgSideMask; set => ImgSideMask = value; }
        BitmapImage ILed.ImgSideLedOff { get => ImgSideLedOff; set => ImgSideLedOff = value; }
        BitmapImage ILed.ImgReserved { get => ImgReserved; set => ImgReserved = value; }

        bool ILed.SetLedEffect(byte regionId, byte effectId, byte flag, byte speed, List<byte> colorList, bool setCmd)
        {
            return base.SetLedEffect(regionId, effectId, flag, speed, colorList, setCmd);
        }

        /// <summary>
        /// This overload differs from the one above only by the isRandow flag, which is passed on
        /// to the matching base overload.
        /// </summary>
        bool ILed.SetLedEffect(byte regionId, byte effectId, byte flag, byte speed, List<byte> colorList, bool isRandow, bool setCmd)
        {
            return base.SetLedEffect(regionId, effectId, flag, speed, colorList, isRandow, setCmd);
        }

        bool ILed.SetLedEffectByProfile(int selectedId)
        {
            return base.SetLedEffectByProfile(selectedId);
        }

        /// <summary>
        /// Each ILed method here returns the base result unchanged, including its success flag or
        /// mapped id.
        /// </summary>
        bool ILed.SetLedBrigtness(byte profileId, byte ledId, byte level)
        {
            return base.SetLedBrigtness(profileId, ledId, level);
        }

        int ILed.RegionIdToSelectedId(byte regionId)
        {
            return base.RegionIdToSelectedId(regionId);
        }

        byte ILed.SelectedIdToRegionId(int selectedId)
        {
            return base.SelectedIdToRegionId(selectedId);
        }

        #endregion

        #region IMechanicalShaftSOCD
        /// <summary>
        /// Magnetic SOCD 設定畫面用
        /// </summary>
        List<int> ISOCD.SettingSOCDNums { get => SettingSOCDNums; set => SettingSOCDNums = value; }

        #endregion
    }
}
