/*
 * Describes one keyboard model to the shared TgKeyboard framework. It reports a fixed product
 * name, a version number packed from this assembly's version, and Windows-lock support, and it
 * loads its images from pack URIs. It also hands out TK51DProfile objects and a TgBinder for
 * reading saved profiles back. Layout and LED data are exposed through overriding properties
 * backed by private fields. The ILed and ILedTg members are explicit interface implementations
 * that pass each call straight to the base class, so no LED logic lives here.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Media.Imaging;
using BelteTor;

namespace BelteTor
{
    /// <summary>
    /// Keyboard and LED logic come from TgKeyboard; implementing ILedTg and ILed lets code that
    /// holds only those interfaces reach the same base members through the forwarding members at
    /// the bottom.
    /// </summary>
    public class TK51D : TgKeyboard, ILedTg, ILed
    {
        #region プライベート定数
        private const double KEY_WIDTH = 44.0;
        private const double KEY_HEIGHT = 44.0;
        private const double ROW1 = 34.0;
        private const double ROW2 = 89.0;
        private const double ROW3 = 131.0;
        private const double ROW4 = 174.0;
        private const double ROW5 = 216.0;
        private const double ROW6 = 259.0;
        #endregion

        #region プライベートメンバ変数
        /// <summary>キー配列</summary> 
        private KeyUnit[] _keyUnitArray;

        /// <summary> HidKeyMap </summary> 
        private HidKeyParameter[] _hidKeyMap;

        /// <summary> 
        /// LED領域ビット配列
        /// bit0: backlight
        /// bit1: sidelight
        /// </summary> 
        private List<Byte> _ledRegionType;

        /// <summary> Matrix Id </summary> 
        private int[] _matrixIds;

        /// <summary> LEDの種類 </summary> 
        private LedEffectIndex[] _avsEffect;

        /// <summary> LEDの明るさ </summary> 
        private byte[] _brightnessLevel;

        /// <summary>
        /// LED拡張エフェクト　パス
        /// </summary>
		private readonly List<string[,]> _LedPathData;

        /// <summary  >
        /// 波紋サイズリスト
        /// </summary>
        private readonly List<byte[]> _waveLevelList;

        /// <summary>
        /// 滝リスト
        /// </summary>
        private readonly List<byte[]> _waterfallList;

        /// <summary  >
        /// Lapマトリック
        /// </summary>
        private readonly int[] _lapMatrix;

        /// <summary> アセンブリ </summary> 
        public static Assembly Assembly = Assembly.GetExecutingAssembly();
        /// <summary>
        /// Static initializers run in textual order, so the public Assembly field above must stay
        /// declared before this one; moved below, it would still be null here and the type
        /// initializer would fail.
        /// </summary>
        private static Version s_version = Assembly.GetName().Version;
        private static int s_swVersion = (s_version.Major << 24) | (s_version.Minor << 16) | (s_version.Build << 8) | (s_version.Revision);
        #endregion

        #region プロパティ
        /// <summary> 商品名 </summary> 
        public override string ProductName { get { return "A81"; } }

        /// <summary> swのバージョン </summary> 
        public override int SwVersion { get { return s_swVersion; } }

        /// <summary> WindowsLock対応 </summary> 
        public override bool IsSuportWinLock { get { return true; } }
        #endregion

        #region パブリック メソッド
        /// <summary> 初期化（共通 下位で） </summary> 
        protected override void Initialize()
        {
            /* ProfileDefalut初期化 */
            ProfileDefalut = new TK51DProfile();

            /* 画像初期化 */
            /* 省略不可な画像は初期化 */
			ProductImage = new BitmapImage(new Uri("pack://application:,,,/" + "TK51D" + ";component/Images/TK51D.png"));
			// Pack URIs load images compiled as resources into the assembly named TK51D, so these
			// files must exist under Images there. The LED-off image reuses the product picture.
			ImgLedOff = new BitmapImage(new Uri("pack://application:,,,/" + "TK51D" + ";component/Images/TK51D.png"));
			// Only these three images are set here; ImgSideMask, ImgSideLedOff and ImgReserved are
			// not touched by Initialize.
			ImgMask = new BitmapImage(new Uri("pack://application:,,,/" + "TK51D" + ";component/Images/TK51D_Mask.png"));

        }

        /// <summary> プロファイルを生成する </summary> 
        public override ProfileBase CreateProfile(int id, byte profileId, string name, bool isOnBoard)
        {
            // Returning the model-specific profile means each new profile starts from
            // TK51DProfile's key tables and LED defaults, because its constructor runs
            // SetDefaultParam.
            return new TK51DProfile(id, profileId, name, isOnBoard);
        }

        /// <summary> プロファイルを生成する（コピー用） </summary> 
        public override ProfileBase CreateProfile(ProfileBase profile)
        {
            // The new TK51DProfile is filled with defaults first and then takes over the given
            // profile through Copy.
            return new TK51DProfile(profile);
        }

        /// <summary> UBinderを生成する </summary> 
        public override SerializationBinder newBinder()
        {
            // Saved profiles are read back with TgBinder, which looks each type name up in the
            // executing assembly whatever assembly name was stored with it.
            return new TgBinder();
        }

        #region プロパティ
        /// <summary>キー配列</summary> 
        public override KeyUnit[] KeyUnitArray
        {
            get { return _keyUnitArray; }
        }

        /// <summary> HidKeyMap </summary> 
        public override HidKeyParameter[] HidKeyMap
        {
            get { return _hidKeyMap; }
        }

        /// <summary> LEDの領域タイプ 各要素にLEDのタイプ</summary> 
        public override List<Byte> LedRegionType
        {
            get { return _ledRegionType; }
            // LedRegionType is the only property here with a setter, so outside code can replace
            // the whole list; per the field's notes, bit 0 of each byte marks backlight and bit 1
            // sidelight.
            set { _ledRegionType = value; }
        }

        /// <summary> マトリクスID </summary> 
        public override int[] MatrixIds
        {
            get { return _matrixIds; }
        }

        /// <summary> LEDの種類 </summary> 
        public override LedEffectIndex[] AvsEffect
        {
            get { return _avsEffect; }
        }

        /// <summary> LEDレベル </summary> 
        public override byte[] BrightnessLevel
        {
            get { return _brightnessLevel; }
        }

        /// <summary>
        /// LED拡張エフェクト　パス
        /// </summary>
        public override List<string[,]> LedPathData
        {
            get { return _LedPathData; }
        }

        /// <summary  >
        /// 波紋サイズリスト
        /// </summary>
        public override List<byte[]> WaveLevelList
        {
            get { return _waveLevelList; }
        }

        /// <summary>
        ///  滝リスト
        /// </summary>
        public override List<byte[]> WaterfalllList
        {
            get { return _waterfallList; }
        }

        /// <summary  >
        /// Lapマトリック
        /// </summary>
        public override int[] LapMatrix
        {
            get { return _lapMatrix; }
        }
        #endregion
        #endregion

        /// <summary>
        /// Explicit implementation: reachable only through an ILedTg reference, and it passes its
        /// arguments unchanged to the base method.
        /// </summary>
        void ILedTg.SetAudiovisualizerParam(int profile_sel,int regionSelId, byte asvMode, bool avsSyncedBg)
        {
            base.SetAudiovisualizerParam(profile_sel, regionSelId, asvMode, avsSyncedBg);
        }

        /// <summary>
        /// These ILed properties read and write the base-class members themselves, so a change made
        /// through the interface is seen by TgKeyboard code and the other way round.
        /// </summary>
        VirtualLedEffectFrame ILed.VirtualLedEffectFrameFunc { get { return base.VirtualLedEffectFrameFunc; } set { base.VirtualLedEffectFrameFunc = value; } }
        List<TgLedRegion> ILed.RegionList { get { return base.RegionList; } set { base.RegionList = value; } }
        /// <summary>
        /// MainRegion has no setter here, so it is read-only through ILed.
        /// </summary>
        TgLedRegion ILed.MainRegion { get { return base.MainRegion; } }
        BitmapImage ILed.ImgMask { get { return base.ImgMask; } set { base.ImgMask = value; } }
        BitmapImage ILed.ImgLedOff { get { return base.ImgLedOff; } set { base.ImgLedOff = value; } }
        BitmapImage ILed.ImgSideMask { get { return base.ImgSideMask; } set { base.ImgSideMask = value; } }
        BitmapImage ILed.ImgSideLedOff { get { return base.ImgSideLedOff; } set { base.ImgSideLedOff = value; } }
        BitmapImage ILed.ImgReserved { get { return base.ImgReserved; } set { base.ImgReserved = value; } }

        /// <summary>
        /// When called through ILed, the default for setCmd comes from the interface declaration,
        /// not from the one repeated on this implementation.
        /// </summary>
        bool ILed.SetLedEffect(byte regionId, byte effectId, byte flag, byte speed, List<byte> colorList, bool setCmd = true)
        {
            return base.SetLedEffect(regionId, effectId, flag, speed, colorList, setCmd);
        }

        /// <summary>
        /// Overload with the extra isRandow flag; both overloads forward to the base method of the
        /// same shape and return its result unchanged.
        /// </summary>
        bool ILed.SetLedEffect(byte regionId, byte effectId, byte flag, byte speed, List<byte> colorList, bool isRandow, bool setCmd = true)
        {
            return base.SetLedEffect(regionId, effectId, flag, speed, colorList, isRandow, setCmd);
        }

        bool ILed.SetLedEffectByProfile(int selectedId)
        {
            return base.SetLedEffectByProfile(selectedId);
        }

        bool ILed.SetLedBrigtness(byte profileId, byte ledId, byte level)
        {
            return base.SetLedBrigtness(profileId, ledId, level);
        }

        /// <summary>
        /// RegionIdToSelectedId and SelectedIdToRegionId convert between the two id kinds entirely
        /// in the base class; nothing here alters that mapping.
        /// </summary>
        int ILed.RegionIdToSelectedId(byte regionId)
        {
            return base.RegionIdToSelectedId(regionId);
        }

        byte ILed.SelectedIdToRegionId(int selectedId)
        {
            return base.SelectedIdToRegionId(selectedId);
        }
    }
}
