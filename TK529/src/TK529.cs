/*
 * Describes one keyboard model to the surrounding device framework. Static fields read the
 * assembly version once and build a shared default profile, and the constructors pass fixed
 * identifiers to the base class. Initialize loads the product images from this assembly's
 * resources. Property overrides hand out the layout and lighting tables held in instance fields,
 * and the ILed and ILedTg members forward explicitly to the base class.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO.Ports;

using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace BelteTor
{
    public partial class TK529 : TgKeyboard, IPerformaceInterface, ILedTg, ILed
    {
        /// <summary>
        /// Static initializers run in textual order, so this must stay above s_version and
        /// s_profileDefault, which read it during type initialization.
        /// </summary>
        public static Assembly Assembly = Assembly.GetExecutingAssembly();
        static Version s_version = Assembly.GetName().Version;
        static int s_swVersion = s_version.Major << 24 | s_version.Minor << 16 | s_version.Build << 8 | s_version.Revision;
        /// <summary>
        /// A single default profile is shared by every instance; CreateProfile copies its function
        /// parameters into each new profile.
        /// </summary>
        static ProfileBase s_profileDefault = new TgLedKeyboardProfile(Assembly);

        public override string ProductName { get { return "DK87 PRO"; } }
        public override int SwVersion { get { return s_swVersion; } }

        /// <summary>
        /// The setter replaces the static default, so the change affects all instances and every
        /// profile created afterwards.
        /// </summary>
        public override ProfileBase ProfileDefalut { get { return s_profileDefault; } set { s_profileDefault = value; } }

        /// <summary>
        /// 0x167 is also the only value the dongle class lists in ConnectablePid.
        /// </summary>
        public TK529() : base(0x260D, 0x167) { }

        public TK529(object deviceObject) : base(0x260D, 0x167, deviceObject) { }

        public override bool IsSuportWinLock { get { return true; } }

        protected override void Initialize()
        {
            // IMAGE
            ProductImage = new BitmapImage(new Uri("pack://application:,,,/TK529;component/Images/TK529.png"));
            // The unlit image uses the same file as the product image.
            ImgLedOff = new BitmapImage(new Uri("pack://application:,,,/TK529;component/Images/TK529.png"));
            ImgMask = new BitmapImage(new Uri("pack://application:,,,/TK529;component/Images/TK529_Mask.png"));

            IsSupportNotification = true;
        }

        public override ProfileBase CreateProfile(int id, byte profileId, String name, bool isOnBoard)
        {
            var profile = new TgLedKeyboardProfile(id, profileId, name, isOnBoard);
            // Function parameters are taken from whatever the static default holds when this runs.
            profile.CopyFunctionParam(s_profileDefault);
            return profile;
        }

        /// <summary>
        /// Wraps an existing profile in a new TgLedKeyboardProfile without touching the shared
        /// default.
        /// </summary>
        public override ProfileBase CreateProfile(ProfileBase profile) { return new TgLedKeyboardProfile(profile); }

        #region override variables

        /// <summary>
        /// These getters return the fields themselves, not copies, so a caller that changes an
        /// element changes it for every user of this keyboard.
        /// </summary>
        public override KeyUnit[] KeyUnitArray { get { return _keyUnitArray; } }

        public override HidKeyParameter[] HidKeyMap { get { return _hidKeyMap; } }

        public override List<Byte> LedRegionType { get { return _ledRegionType; } set { _ledRegionType = value; } }

        public override int[] MatrixIds { get { return _matrixIds; } }

        public override List<String[,]> LedPathData { get { return _pathData; } }

        /// <summary>
        /// Builds a new parameter object on every read, so changes made to a returned instance are
        /// not kept.
        /// </summary>
        AudiovisualDataParam _audioParam { get { return new AudiovisualDataParam(3, 21, 0.85f); } }

        public override AudiovisualDataParam AudioParam { get { return _audioParam; } }

        public override LedEffectIndex[] AvsEffect { get { return _avsEffect; } }

        public override byte[] BrightnessLevel { get { return _brightnessLevel; } }

        public override List<Color[]> WaveColorTabel { get { return _waveColorTabel; } }

        public override UInt32[,] RainbowArray { get { return _rainbowArray; } }

        public Byte PerformaceStatus { get; set; }

        public override Dictionary<int, int> KeyboardReport { get { return _keyboardReport; } }

        /// <summary>
        /// Reports false even though KeyboardReport still exposes a dictionary.
        /// </summary>
        public override bool IsSupportReport { get { return false; } }

        #endregion

        #region common variables

        // key unit
        const double KEY_WIDTH = 38.0;  // 标准键宽为38
        const double KEY_HEIGHT = 38.0;  // 标准键高为38
        /// <summary>
        /// Rows 2 to 6 sit KEY_HEIGHT (38) apart, e.g. 103 - 65 = 38, while row 1 is 48 above row
        /// 2, leaving a 10-unit gap beneath the top row.
        /// </summary>
        const double ROW1 = 17.0;
        const double ROW2 = 65.0;
        const double ROW3 = 103.0;
        const double ROW4 = 141.0;
        const double ROW5 = 179.0;
        const double ROW6 = 217.0;


        public KeyUnit[] _keyUnitArray;

        private HidKeyParameter[] _hidKeyMap;

        List<Byte> _ledRegionType;

        int[] _matrixIds;

        List<String[,]> _pathData;

        LedEffectIndex[] _avsEffect;

        Byte[] _brightnessLevel;

        const int VA1 = 20;
        const int VA2 = 150;
        List<Color[]> _waveColorTabel;

        /// <summary>
        /// readonly fixes only the array reference; its elements can still be changed.
        /// </summary>
        readonly UInt32[,] _rainbowArray;

        Dictionary<int, int> _keyboardReport;
        #endregion

        /// <summary>
        /// Explicit interface members call through base, so a caller using the interface reaches
        /// the base implementation directly and bypasses any override declared in TK529 or a
        /// subclass.
        /// </summary>
        void ILedTg.SetAudiovisualizerParam(int profile_sel, int regionSelId, byte asvMode, bool avsSyncedBg)
        { base.SetAudiovisualizerParam(profile_sel, regionSelId, asvMode, avsSyncedBg); }



        /// <summary>
        /// The ILed members below forward the same way; the state lives in the base properties, and
        /// these only expose it through the interface.
        /// </summary>
        VirtualLedEffectFrame ILed.VirtualLedEffectFrameFunc { get { return base.VirtualLedEffectFrameFunc; } set { base.VirtualLedEffectFrameFunc = value; } }

        List<TgLedRegion> ILed.RegionList { get { return base.RegionList; } set { base.RegionList = value; } }

        TgLedRegion ILed.MainRegion { get { return base.MainRegion; } }

        BitmapImage ILed.ImgMask { get { return base.ImgMask; } set { base.ImgMask = value; } }

        BitmapImage ILed.ImgLedOff { get { return base.ImgLedOff; } set { base.ImgLedOff = value; } }
        BitmapImage ILed.ImgSideMask { get { return base.ImgSideMask; } set { base.ImgSideMask = value; } }
        BitmapImage ILed.ImgSideLedOff { get { return base.ImgSideLedOff; } set { base.ImgSideLedOff = value; } }

        BitmapImage ILed.ImgReserved { get { return base.ImgReserved; } set { base.ImgReserved = value; } }


        bool ILed.SetLedEffect(byte regionId, byte effectId, byte flag, byte speed, List<byte> colorList, bool setCmd) { return base.SetLedEffect(regionId, effectId, flag, speed, colorList, setCmd); }

        /// <summary>
        /// This overload differs only by isRandow, which is passed through unchanged; the argument
        /// count decides which base method runs.
        /// </summary>
        bool ILed.SetLedEffect(byte regionId, byte effectId, byte flag, byte speed, List<byte> colorList, bool isRandow, bool setCmd) { return base.SetLedEffect(regionId, effectId, flag, speed, colorList, isRandow, setCmd); }


        bool ILed.SetLedEffectByProfile(int selectedId) { return base.SetLedEffectByProfile(selectedId); }

        bool ILed.SetLedBrigtness(byte profileId, byte ledId, byte level) { return base.SetLedBrigtness(profileId, ledId, level); }

        int ILed.RegionIdToSelectedId(byte regionId) { return base.RegionIdToSelectedId(regionId); }

        byte ILed.SelectedIdToRegionId(int selectedId) { return base.SelectedIdToRegionId(selectedId); }


    }
}
