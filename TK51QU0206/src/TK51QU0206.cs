/*
 * Describes one keyboard model with lighting and a small screen, handing fixed images, layout
 * tables, lighting parameters and screen defaults to the shared keyboard base class and
 * interfaces. Initialize loads the product images and pulls animation data from embedded
 * resources, then sets up the default flash table. CopyHardWare takes key ids, lighting regions
 * and the performance status from a detected keyboard so this instance can stand in for it.
 * Profiles are built from one default profile shared by all instances.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Linq;
using UsbHidDevice;
using static UsbHidDevice.HidDevice;
using static UsbHidDevice.HidCommandID;
using static UsbHidDevice.TgUsbHidDevice;

namespace BelteTor
{
    public class TK51QU0206 : TgKeyboard, ILedTg, ILed, ILcd, IPerformaceInterface
    {
        static public Assembly Assembly = Assembly.GetExecutingAssembly();
        static Version s_version = Assembly.GetName().Version;
        static int s_swVersion = s_version.Major << 24 | s_version.Minor << 16 | s_version.Build << 8 | s_version.Revision;
        /// <summary>
        /// Built once per type from this assembly and shared by every instance; the setter below
        /// replaces it for all of them, and CreateProfile copies its function parameters into each
        /// new profile.
        /// </summary>
        static ProfileBase s_profileDefault = new TgLedKeyboardProfile(Assembly);
        public override string ProductName
        {
            get { return "A104PRO8K V2"; }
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
        public override bool IsSuportWinLock
        {
            get { return true; }
        }

        public TK51QU0206() : base(0x260D, 0x0206) { }

        public TK51QU0206(object deviceObject) : base(0x260D, 0x0206, deviceObject) { }

        #region < Initialize >
        /// <summary>
        /// The mask and the lit and unlit product images come from pack URIs inside this assembly;
        /// the unlit image reuses the product picture.
        /// </summary>
        protected override void Initialize()
        {
            ProductImage = new BitmapImage(new Uri("pack://application:,,,/TK51QU0206;component/Images/TK51QU.png"));
            ImgLedOff = new BitmapImage(new Uri("pack://application:,,,/TK51QU0206;component/Images/TK51QU.png"));
            ImgMask = new BitmapImage(new Uri("pack://application:,,,/TK51QU0206;component/Images/TK51QU_Mask.png"));

            IsSupportNotification = true;

            // Every embedded resource whose name contains lcdData.bin is handed to GetGifStreams,
            // so several matches are each passed in turn.
            foreach (string str in Assembly.GetManifestResourceNames())
            {
                if (str.Contains("lcdData.bin"))
                {
                    Stream stream = Assembly.GetManifestResourceStream(str);
                    if (stream != null)
                        LcdInterface.GetGifStreams<TK51QU0206>(this, stream);
                }
            }
            // Runs whether or not a matching resource was found, with the same fixed arguments on
            // every call.
            LcdInterface.InitDefaultFlashTable<TK51QU0206>(this, 64800, 2, 0, 2, new uint[] { 0, 0x400000 });
        }
        #endregion < Initialize >

        #region < Device >
        /// <summary>
        /// Returns false without copying when the device is not a TgKeyboard or reports no keys,
        /// and also, for LED devices, when it has no lighting regions; the key data is already
        /// overwritten by then.
        /// </summary>
        public override bool        CopyHardWare(DeviceBase device)
        {
            TgKeyboard keyboard = device as TgKeyboard;
            if (keyboard == null) return false;

            //==================================================
            // 1. Keymap
            KeyButtonCount = keyboard.KeyButtonCount;
            if (KeyButtonCount == 0) return false;

            // Clears the whole id list first so entries past the new key count keep no ids from an
            // earlier device.
            Array.Clear(KeyButtonIdList, 0, KeyButtonIdList.Length);
            // Buffer.BlockCopy counts in bytes, so KeyButtonCount bytes are copied from both the
            // id list and the virtual-key flags.
            Buffer.BlockCopy(keyboard.KeyButtonIdList, 0, KeyButtonIdList, 0, (int)KeyButtonCount);
            Buffer.BlockCopy(keyboard.IsVirtual, 0, IsVirtual, 0, (int)KeyButtonCount);

            bool bResult = true;
            if (IsLedDevice)
            {
                //==================================================
                // 2. Device
                bResult = (keyboard.RegionList.Count > 0) ? true : false;
                if (!bResult)
                    return bResult;

                // A new list is made, so adding or removing regions on either keyboard leaves the
                // other's list alone, though both lists hold the same region objects.
                RegionList = new List<TgLedRegion>(keyboard.RegionList);
            }

            if (bResult && this != null)
            {
                // The status is read into a local through the static HidDevice call and then
                // stored, and only once the copy has succeeded.
                byte status = 0;
                HidDevice.GetPerformaceStatus(ref status);
                this.PerformaceStatus = status;
            }
            return bResult;
        }
        #endregion < Device >

        #region < TgKeyboardProfile >
        /// <summary>
        /// The new profile takes its function parameters from the shared default, so replacing
        /// ProfileDefalut changes what later profiles start with.
        /// </summary>
        public override ProfileBase CreateProfile(int id, byte profileId, string name, bool isOnBoard)
        { 
            TgLedKeyboardProfile ret = new TgLedKeyboardProfile(id, profileId, name, isOnBoard);
            ret.CopyFunctionParam(s_profileDefault);
            return ret;
        }
        public override ProfileBase CreateProfile(ProfileBase profile)
        {
            return new TgLedKeyboardProfile(profile);
        }
        #endregion < TgKeyboardProfile >

        #region < Layout >
        public override KeyUnit[] KeyUnitArray { get { return _keyUnitArray; } }
        /// <summary>
        /// Starts null; the KeyUnitArray override returns whatever this field holds.
        /// </summary>
        public KeyUnit[] _keyUnitArray = null;

        const double KEY_WIDTH = 30;
        const double KEY_HEIGHT = 30;
        /// <summary>
        /// Rows step down by 31 from ROW2 through ROW6, with a gap of 39 after ROW1 and 27 after
        /// ROW_MEDIA.
        /// </summary>
        const double ROW_MEDIA = 55;
        const double ROW1 = 82;
        const double ROW2 = 121;
        const double ROW3 = 152;
        const double ROW4 = 183;
        const double ROW5 = 214;
        const double ROW6 = 245;

        public override HidKeyParameter[] HidKeyMap { get { return _hidKeyMap; } }
        HidKeyParameter[] _hidKeyMap = null;

        public override List<byte> LedRegionType { get { return _ledRegionType; } set { _ledRegionType = value; } }
        List<byte> _ledRegionType = null;

        public override int[] MatrixIds { get { return _matrixIds; } }
        int[] _matrixIds = null;

        public override List<string[,]> LedPathData { get { return _pathData; } }
        List<string[,]> _pathData = null;
        #endregion < Layout >

        #region < Audiovisualizer >
        /// <summary>
        /// Builds a new AudiovisualDataParam on every read, so callers never share or change one
        /// instance.
        /// </summary>
        private AudiovisualDataParam _audioParam { get { return new AudiovisualDataParam(3, 21, 0.85f); } }
        public override AudiovisualDataParam AudioParam { get { return _audioParam; } }
        public override LedEffectIndex[] AvsEffect { get { return _avsEffect; } }
        LedEffectIndex[] _avsEffect = null;
        #endregion < Audiovisualizer >

        #region < Effect >
        public override Byte[] BrightnessLevel { get { return _brightnessLevel; } }
        byte[] _brightnessLevel = null;

        const int VA1 = 20;
        const int VA2 = 150;
        public override List<Color[]> WaveColorTabel { get { return _waveColorTabel; } }
        private List<Color[]> _waveColorTabel = null;
        public override uint[,] RainbowArray { get { return _rainbowArray; } }

        /// <summary>
        /// A single row of three values, each shifted into its own byte position: 0x7F0000, 0xFF00
        /// and 0.
        /// </summary>
        private readonly uint[,] _rainbowArray = new uint[,] { 
           { (uint)(0x7F << 16), (uint)(255 << 8),  (uint)(0 << 0) }
        };
        #endregion < Effect >

        #region < Lcd >
        /// <summary>
        /// The screen size and frame address unit are fixed for this model and do not depend on the
        /// detected device.
        /// </summary>
        public int PixWidth { get { return 320; } }
        public int PixHeight { get { return 170; } }
        public int FrameAddressUnit { get { return 0x20000; } }

        /// <summary>
        /// Filled or replaced through the setter; starts null until then.
        /// </summary>
        public List<Stream> GifOrginalStreams { get { return _gifOrginalStreams; } set { _gifOrginalStreams = value; } }
        List<Stream> _gifOrginalStreams = null;

        public TgUsbHidDevice.FlashTable FlashTable { get { return _flashTable; } set { _flashTable = value; } }
        TgUsbHidDevice.FlashTable _flashTable = null;

        /// <summary>
        /// Kept apart from FlashTable so the defaults set up in Initialize survive changes to the
        /// working table.
        /// </summary>
        public TgUsbHidDevice.FlashTable DefaultFlashTable { get { return _defaultFlashTable; } set { _defaultFlashTable = value; } }
        TgUsbHidDevice.FlashTable _defaultFlashTable = null;
        #endregion < Lcd >

        #region < IPerformaceInterface >
        /// <summary>
        /// Set by CopyHardWare from the status read off the device.
        /// </summary>
        public byte PerformaceStatus { get; set; }
        #endregion < IPerformaceInterface >

        #region < ILed, ILedTg >
        /// <summary>
        /// Forwards to the inherited method of the same name, so calls made through ILedTg and
        /// through the class take the same path.
        /// </summary>
        void ILedTg.SetAudiovisualizerParam(int profile_sel, int regionSelId, byte asvMode, Boolean avsSyncedBg)
        {
            SetAudiovisualizerParam(profile_sel, regionSelId, asvMode, avsSyncedBg);
        }

        /// <summary>
        /// Each ILed member forwards to the inherited member of the same name, so the interface and
        /// the class read and write the same images, regions and frame callback.
        /// </summary>
        VirtualLedEffectFrame ILed.VirtualLedEffectFrameFunc { get { return VirtualLedEffectFrameFunc; } set { VirtualLedEffectFrameFunc = value; } }
        List<TgLedRegion> ILed.RegionList { get { return RegionList; } set { RegionList = value; } }
        TgLedRegion ILed.MainRegion { get { return MainRegion; } }
        BitmapImage ILed.ImgMask { get { return ImgMask; } set { ImgMask = value; } }
        BitmapImage ILed.ImgLedOff { get { return ImgLedOff; } set { ImgLedOff = value; } }
        BitmapImage ILed.ImgSideMask { get { return ImgSideMask; } set { ImgSideMask = value; } }
        BitmapImage ILed.ImgSideLedOff { get { return ImgSideLedOff; } set { ImgSideLedOff = value; } }
        BitmapImage ILed.ImgReserved { get { return ImgReserved; } set { ImgReserved = value; } }
        Boolean ILed.SetLedEffect(byte regionId, byte effectId, byte flag, byte speed, List<byte> colorList, bool setCmd) { return SetLedEffect(regionId, effectId, flag, speed, colorList, setCmd); }
        Boolean ILed.SetLedEffect(byte regionId, byte effectId, byte flag, byte speed, List<byte> colorList, bool isRandow, bool setCmd) { return SetLedEffect(regionId, effectId, flag, speed, colorList, isRandow, setCmd); }
        Boolean ILed.SetLedEffectByProfile(int selectedId) { return SetLedEffectByProfile(selectedId); }
        Boolean ILed.SetLedBrigtness(byte profileId, byte ledId, byte level) { return SetLedBrigtness(profileId, ledId, level); }
        int     ILed.RegionIdToSelectedId(byte regionId) { return RegionIdToSelectedId(regionId); }
        byte    ILed.SelectedIdToRegionId(int selectedId) { return SelectedIdToRegionId(selectedId); }
        #endregion < ILed, ILedTg >
    }
}
