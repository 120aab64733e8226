/*
 * Describes one keyboard model as a TgKeyboard subclass. It holds the model's fixed data: the
 * constructor codes, product name, images, LED effect and colour tables, display size and a shared
 * default profile. Explicitly implemented ILed, ILedTg and ISOCD members pass every call straight
 * to the matching base members, so calls made through those interfaces behave the same as direct
 * base calls. The layout, LED and report fields are returned unchanged through base-class
 * overrides.
 */
using BelteTor;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using static UsbHidDevice.TgUsbHidDevice;

namespace BelteTor
{
    public class TK51CU0091 : TgKeyboard, IPerformaceInterface, ILedTg, IMechanicalShaftSOCD
    {
        private const double KEY_WIDTH = 45;
        private const double KEY_HEIGHT = 45;

        private const double ROW1 = 20;
        private const double ROW2 = 73;
        private const double ROW3 = 115;
        private const double ROW4 = 156;
        private const double ROW5 = 198;
        private const double ROW6 = 240;

        public KeyUnit[] _keyUnitArray;
        private HidKeyParameter[] _hidKeyMap;
        private List<byte> _ledRegionType;
        private int[] _matrixIds;
        private List<string[,]> _pathData;
        #region LED effect

        #region Audiovisualization

        /// <summary>
        /// Effect ids listed for audio visualization, returned by AvsEffect. They are cast from raw
        /// bytes, and ids 0x11 to 0x13 are not in the list.
        /// </summary>
        private LedEffectIndex[] _avsEffect = new LedEffectIndex[] {
            (LedEffectIndex)0x0D, // "Volcano", KeyColorless
            (LedEffectIndex)0x0E, // "Type effect", KeyColorless
            (LedEffectIndex)0x0F, // "Starfalling", Rainbow
            (LedEffectIndex)0x10, // "Thunder", NeedColor

            (LedEffectIndex)0x14, // "Ripple tail", KeyColorless

        };

        /// <summary>
        /// Brightness steps returned by BrightnessLevel: four byte values rising from 0 to 100 in
        /// steps of 33 or 34.
        /// </summary>
        byte[] _brightnessLevel = new byte[] { 0, 33, 66, 100 };

        private const int VA1 = 20;
        private const int VA2 = 150;
        /// <summary>
        /// Eight three-colour palettes returned by WaveColorTabel. In every palette the second and
        /// third colours are identical.
        /// </summary>
        List<Color[]> _waveColorTabel = new List<Color[]>
        {
            new Color[] { Color.FromRgb(0x46,0xdd,0xff), Color.FromRgb(0x08,0x82,0xff), Color.FromRgb(0x08,0x82,0xff) },
            new Color[] { Color.FromRgb(0x00,0xff,0xb4), Color.FromRgb(0x11,0xab,0xff), Color.FromRgb(0x11,0xab,0xff) },
            new Color[] { Color.FromRgb(0x00,0xfe,0xd2), Color.FromRgb(0x3c,0xfb,0x00), Color.FromRgb(0x3c,0xfb,0x00) },
            new Color[] { Color.FromRgb(0x10,0x00,0xff), Color.FromRgb(0x92,0xff,0x00), Color.FromRgb(0x92,0xff,0x00) },
            new Color[] { Color.FromRgb(0x23,0x00,0xff), Color.FromRgb(0xfb,0xf6,0x00), Color.FromRgb(0xfb,0xf6,0x00) },
            new Color[] { Color.FromRgb(0x61,0x00,0xff), Color.FromRgb(0xf8,0x8d,0x00), Color.FromRgb(0xf8,0x8d,0x00) },
            new Color[] { Color.FromRgb(0xcb,0x00,0xff), Color.FromRgb(0xff,0x44,0x00), Color.FromRgb(0xff,0x44,0x00) },
            new Color[] { Color.FromRgb(0xff,0x00,0x6e), Color.FromRgb(0xef,0x00,0x00), Color.FromRgb(0xef,0x00,0x00) },
        };        

        /// <summary>
        /// Rectangular table returned by RainbowArray. Because a C# rectangular initializer needs
        /// equal row lengths, it is 4 rows by 41 columns. Zero entries fill the unused places at
        /// the ends of rows and at positions 1 to 4 of the first row.
        /// </summary>
        private readonly uint[,] _rainbowArray = {
            { 0xff0100,0,0,0,0,0xff0100,0xfc01ba,0xa102ea,0x6602ff,0x3002ff,0x4300ff,0x6c00ff,0x9701ff,0xd500ff,0xfe00da,0xff0092,0xff0000,0xff1600,0xff4800,0xff6400,0xff8a00,0xffae00,0xffd100,0xfffa00,0xc8ff00,0x9eff00,0x79ff00,0x50ff00,0x2203ff,0x0347ff,0x0067fe,0x007fd3,0x0097a6,0x00ab78,0x00c249,0x11d500,0,0,0,0,0 },
            { 0xfc0100,0xfe1400,0xff4000,0xff5c00,0xff8200,0xffa600,0xffcb00,0xfff400,0xffff00,0x00ff00,0x28ff00,0x4eff00,0x75ff00,0xa6ff00,0xe1ff00,0xffea00,0xff9000,0xa40102,0xfc01ba,0xa102ea,0x6602ff,0x3002ff,0x4300ff,0x6c00ff,0x9701ff,0xd500ff,0xfe00da,0xff0092,0xff0000,0xff1600,0xff4800,0xff6400,0xff8a00,0xffae00,0xffd100,0xfffa00,0xc8ff00,0x9eff00,0x79ff00,0x50ff00,0x2203ff },
            { 0xff4000,0x911c00,0x20ce01,0xffff01,0xffff01,0x00ff00,0x28ff00,0x4eff00,0x75ff00,0xa6ff00,0xe1ff00,0xffea00,0xff9000,0xff5c00,0xfd1400,0xff4000,0x911c00,0x20ce01,0xffff01,0xffff01,0x00ff00,0x28ff00,0x4eff00,0x75ff00,0xa6ff00,0xe1ff00,0xffea00,0xff9000,0xff5c00,0xfc1400,0x911c00,0x20ce01,0xffff01,0xffff01,0x00ff00,0x28ff00,0x4eff00,0x75ff00,0,0,0 },
            { 0x0347ff,0x0067fe,0x007fd3,0x0097a6,0x00ab78,0x00c249,0x11d500,0x61e100,0xb4ea00,0xfefd00,0xffd300,0xff9200,0xff0092,0xd500ff,0x9601ff,0x4300ff,0x3100ff,0x6c00ff,0x9601ff,0x64e100,0x11d500,0x00c249,0x009d73,0x0080d2,0x0148ff,0x3102ff,0x6602ff,0xa202e9,0xfc01ba,0xfc0101,0xfd1500,0xfe2800,0xff3d00,0xff5600,0xff6c00,0xff8300,0xffa300,0xffac00,0,0,0 },
        };
        #endregion

        #endregion

        #region Gif
        /// <summary>
        /// Holds whatever list is assigned. The property stores and returns the same list reference
        /// without copying it.
        /// </summary>
        private List<Stream> _gifOrginalStreams;
        public List<Stream> GifOrginalStreams
        {
            get { return _gifOrginalStreams; }
            set { _gifOrginalStreams = value; }
        }
        #endregion

        /// <summary>
        /// The display is 128 by 128, which is 16384 pixels.
        /// </summary>
        public int PixWidth { get { return 128; } }
        public int PixHeight { get { return 128; } }
        /// <summary>
        /// 0x8000 is 32768, exactly twice the 16384 pixel count from PixWidth and PixHeight.
        /// </summary>
        public int FrameAddressUnit { get { return 0x8000; } }

        private FlashTable _flashTable;
        /// <summary>
        /// Plain field-backed accessor that stores and returns the assigned FlashTable reference.
        /// </summary>
        public FlashTable FlashTable
        {
            get
            {
                return _flashTable;
            }
            set
            {
                _flashTable = value;
            }
        }

        private FlashTable _defaultFlashTable;
        /// <summary>
        /// Kept in its own field apart from FlashTable, so assigning one never changes the other.
        /// </summary>
        public FlashTable DefaultFlashTable
        {
            get
            {
                return _defaultFlashTable;
            }
            set
            {
                _defaultFlashTable = value;
            }
        }
        public static Assembly Assembly = Assembly.GetExecutingAssembly();
        private static Version s_version = Assembly.GetName().Version;
        private static int s_swVersion = (s_version.Major << 24) | (s_version.Minor << 16) | (s_version.Build << 8) | (s_version.Revision);
        /// <summary>
        /// Static, so every instance shares one default profile. Assigning ProfileDefalut replaces
        /// it for all instances, and profiles created by CreateProfile afterwards copy from the new
        /// one.
        /// </summary>
        private static ProfileBase s_profileDefault = new TgLedKeyboardProfile(Assembly);
        public override string ProductName
        {
            get
            {
                return "EK87 PRO 8K";
            }
        }
        public override int SwVersion
        {
            get { return s_swVersion; }
        }
        public override ProfileBase ProfileDefalut
        {
            get { return s_profileDefault; }
            set { s_profileDefault = value; }
        }

        /// <summary>
        /// Starts at 0 and holds whatever callers set. Nothing in this class reads it.
        /// </summary>
        public byte PerformaceStatus { get; set; } = 0;

        /// <summary>
        /// Both constructors pass the same two codes to the base. This overload omits the device
        /// object.
        /// </summary>
        public TK51CU0091() : base(0x260D, 0x0091) { }

        public TK51CU0091(object deviceObject) : base(0x260D, 0x0091, deviceObject) { }

        protected override void Initialize()
        {
            // ProductImage and ImgLedOff load the same resource. The pack URIs resolve inside the
            // assembly named TK51CU0091.
            ProductImage = new BitmapImage(new Uri("pack://application:,,,/TK51CU0091;component/Images/TK51CU.png"));
            ImgLedOff = new BitmapImage(new Uri("pack://application:,,,/TK51CU0091;component/Images/TK51CU.png"));
            ImgMask = new BitmapImage(new Uri("pack://application:,,,/TK51CU0091;component/Images/TK51CU_Mask.png"));
            // Turns on notification support for this model.
            IsSupportNotification = true;
        }

        #region ILedTg
        /// <summary>
        /// Explicit interface members are reachable only through an ILedTg or ILed reference. Each
        /// one forwards its arguments unchanged to the base method of the same name and returns
        /// that method's result.
        /// </summary>
        void ILedTg.SetAudiovisualizerParam(int profile_sel, int regionSelId, byte asvMode, bool avsSyncedBg)
        {
            base.SetAudiovisualizerParam(profile_sel, regionSelId, asvMode, avsSyncedBg);
        }

        /// <summary>
        /// The ILed properties read and write the base properties directly, so the class keeps no
        /// separate copy.
        /// </summary>
        VirtualLedEffectFrame ILed.VirtualLedEffectFrameFunc { get => base.VirtualLedEffectFrameFunc; set => base.VirtualLedEffectFrameFunc = value; }
        List<TgLedRegion> ILed.RegionList { get => base.RegionList; set => base.RegionList = value; }
        TgLedRegion ILed.MainRegion { get => base.MainRegion; }
        BitmapImage ILed.ImgMask { get => base.ImgMask; set => base.ImgMask = value; }
        BitmapImage ILed.ImgLedOff { get => base.ImgLedOff; set => base.ImgLedOff = value; }
        BitmapImage ILed.ImgSideMask { get => base.ImgSideMask; set => base.ImgSideMask = value; }
        BitmapImage ILed.ImgSideLedOff { get => base.ImgSideLedOff; set => base.ImgSideLedOff = value; }
        BitmapImage ILed.ImgReserved { get => base.ImgReserved; set => base.ImgReserved = value; }

        bool ILed.SetLedEffect(byte regionId, byte effectId, byte flag, byte speed, List<byte> colorList, bool setCmd)
        {
            return base.SetLedEffect(regionId, effectId, flag, speed, colorList, setCmd);
        }

        /// <summary>
        /// This overload differs from the previous one only by the isRandow flag, which is passed
        /// through to the base.
        /// </summary>
        bool ILed.SetLedEffect(byte regionId, byte effectId, byte flag, byte speed, List<byte> colorList, bool isRandow, bool setCmd)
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
        /// RegionIdToSelectedId and SelectedIdToRegionId convert between the two id kinds by
        /// forwarding to the base.
        /// </summary>
        int ILed.RegionIdToSelectedId(byte regionId)
        {
            return base.RegionIdToSelectedId(regionId);
        }


        byte ILed.SelectedIdToRegionId(int selectedId)
        {
            return base.SelectedIdToRegionId(selectedId);
        }
        #endregion

        #region ISOCD

        /// <summary>
        /// Reads and writes go to the base list, so changes made through ISOCD show up in the base
        /// class.
        /// </summary>
        List<int> ISOCD.SettingSOCDNums
        {
            get
            {
                return base.SettingSOCDNums;
            }
            set
            {
                base.SettingSOCDNums = value;
            }
        }
        #endregion

        #region new
        /// <summary>
        /// These overrides return their backing fields as stored, null included if a field was
        /// never assigned.
        /// </summary>
        public override KeyUnit[] KeyUnitArray { get { return _keyUnitArray; } }
        public override HidKeyParameter[] HidKeyMap { get { return _hidKeyMap; } }
        public override List<byte> LedRegionType { get { return _ledRegionType; } set { _ledRegionType = value; } }
        public override int[] MatrixIds { get { return _matrixIds; } }
        public override List<string[,]> LedPathData { get { return _pathData; } }


        /// <summary>
        /// Builds a new AudiovisualDataParam on every read. A caller that changes the returned
        /// object therefore cannot change what later reads return.
        /// </summary>
        private AudiovisualDataParam _audioParam
        {
            get
            {
                return new AudiovisualDataParam(3, 21, 0.85f);
            }
        }

        public override AudiovisualDataParam AudioParam
        {
            get { return _audioParam; }
        }
        public override LedEffectIndex[] AvsEffect { get { return _avsEffect; } }
        public override byte[] BrightnessLevel { get { return _brightnessLevel; } }
        public override List<Color[]> WaveColorTabel { get { return _waveColorTabel; } }
        public override uint[,] RainbowArray { get { return _rainbowArray; } }

        /// <summary>
        /// This model reports Windows-key lock support as always on.
        /// </summary>
        public override bool IsSuportWinLock { get { return true; } }


        /// <summary>
        /// Builds the profile, then copies the function parameters from the shared default profile.
        /// A new profile therefore starts with whatever settings the default holds at the time of
        /// the call.
        /// </summary>
        public override ProfileBase CreateProfile(int id, byte profileId, string name, bool isOnBoard)
        {
            TgLedKeyboardProfile profile = new TgLedKeyboardProfile(id, profileId, name, isOnBoard);
            profile.CopyFunctionParam(s_profileDefault);
            return profile;
        }
        /// <summary>
        /// Builds a new profile from the given one through the profile's own constructor, without
        /// reading the shared default.
        /// </summary>
        public override ProfileBase CreateProfile(ProfileBase profile)
        {
            return new TgLedKeyboardProfile(profile);
        }



        /// <summary>
        /// Returned by KeyboardReport as the same reference, without copying.
        /// </summary>
        private Dictionary<int, int> _keyboardReport;
        public override Dictionary<int, int> KeyboardReport { get { return _keyboardReport; } }

        /// <summary>
        /// Always reports support for keyboard reports.
        /// </summary>
        public override bool IsSupportReport
        {
            get { return true; }
        }
        #endregion
    }


}
