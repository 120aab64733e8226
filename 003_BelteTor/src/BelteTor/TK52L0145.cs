using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Timers;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;

namespace BelteTor
{
    public class TgBinder : UBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            // The assembly name is ignored and the type is looked up only in the executing
            // assembly, so saved profile types resolve to this module's classes. A name not found
            // there gives null.
            return Assembly.GetExecutingAssembly().GetType(typeName);
        }
    }
    public class TK52L0145 : HyOHIDKeyboard, IHighPrecisionTravel, ITravel, ILed
    {
        public static Assembly Assembly = Assembly.GetExecutingAssembly();
        private static Version s_version = Assembly.GetName().Version;
        private static int s_swVersion = (s_version.Major << 24) | (s_version.Minor << 16) | (s_version.Build << 8) | s_version.Revision;


        /// <summary>
        /// 0x260D/0x0145: the PID is the number in the class name, as TK52L0078 answers 0x0078.
        /// </summary>
        public TK52L0145()
        {
            Vid = 0x260D;
            Pid = 0x0145;
        }

        public TK52L0145(object deviceObject) : base(deviceObject)
        {
            Vid = 0x260D;
            Pid = 0x0145;
        }

        public override string ProductName => "A75 HE";

        public override string FwProductName => "A75 HE V4";

        public override int SwVersion => s_swVersion;


        public override bool IsSuportWinLock => true;

        private ProfileBase _profileDefault;
        public override ProfileBase ProfileDefalut { get => _profileDefault; set => _profileDefault = value; }
        protected override void Initialize()
        {
            // Set Default Profile first.
            this.ProfileDefalut = new TK52L0145Profile();
            // Create the initial image

            var img52L = new BitmapImage(new Uri($@"pack://application:,,,/{Assembly.GetName().Name};component/Images/TK52L.png"));
            // The one picture serves as mask, travel, LED-off and product image alike.
            ImgMask = ImgTravel = img52L;
            ImgLedOff = img52L;
            this.ProductImage = img52L;
        }

        public override ProfileBase CreateProfile(int id, byte profileId, string name, bool isOnBoard)
        {
            return new TK52L0145Profile(id, profileId, name, isOnBoard);
        }
        public override ProfileBase CreateProfile(ProfileBase profile)
        {
            return new TK52L0145Profile(profile);
        }

        public override SerializationBinder newBinder()
        {
            return new TgBinder(); ;
        }

        private const double KEY_WIDTH = 38;
        private const double KEY_HEIGHT = 38;
        private const double ROW_MEDIA = 30;
        private const double ROW1 = 35;
        private const double ROW2 = 89;
        private const double ROW3 = 130;
        private const double ROW4 = 172;
        private const double ROW5 = 214;
        private const double ROW6 = 256;

        private KeyUnit[] _keyUnitArray;

        public override KeyUnit[] KeyUnitArray => _keyUnitArray;
        private HidKeyParameter[] _hidKeyMap;
        public override HidKeyParameter[] HidKeyMap => _hidKeyMap;

        private List<byte> _ledRegionType;
        public override List<byte> LedRegionType { get => _ledRegionType; set => _ledRegionType = value; }

        private int[] _matrixIds;
        public override int[] MatrixIds => _matrixIds;

        private LedEffectIndex[] _avsEffect;
        public override LedEffectIndex[] AvsEffect => _avsEffect; //['current effect index' to 'AVS effect index']

        private byte[] _brightnessLevel;
        public override byte[] BrightnessLevel => _brightnessLevel;

        private readonly List<string[,]> _LedPathData;
        public override List<string[,]> LedPathData => _LedPathData;

        private readonly List<byte[]> _waveLevelList;
        public override List<byte[]> WaveLevelList => _waveLevelList;

        private readonly List<byte[]> _waterfallList;
        public override List<byte[]> WaterfalllList => _waterfallList;

        private readonly int[] _lapMatrix;
        public override int[] LapMatrix => _lapMatrix;


        private byte[][] _ledEffects;
        public override byte[][] LedEffects => _ledEffects;

        private int[] _regionNameLangId;
        public override int[] RegionNameLangId => _regionNameLangId;


        private Dictionary<int, int> _dictHighSpeed;
        public override Dictionary<int, int> DictHighSpeed => _dictHighSpeed;

        public override bool IsSupportReport => true;

        public override bool IsSupportMultiProfiles => true;

        public override bool IsSupportFBtnEnabled => false;


        public override bool IsSupportQueryMode => true;

        // No file gives this keyboard's ranges: the family's (HyDeviceBase).
        private double[] _travelArray = DEFAULT_TRAVEL;
        public override double[] TravelArray => _travelArray;

        private double[] _pressedArray = DEFAULT_RT_TRAVEL;
        public override double[] PressTravel => _pressedArray;

        private double[] _releaseArray = DEFAULT_RT_TRAVEL;
        public override double[] ReleaseTravel => _releaseArray;

        /// <summary>
        /// Travel values change in steps of 0.02.
        /// </summary>
        public override double TravelStep => 0.02;

        public override bool IsSupportSwitchGameMode => true;

        public override bool GetProfiles()
        {
            // Detect DeviceMode.
            this.DeviceMode = QueryOHIDDeviceMode();
            // In Boot or Upgrade mode the device cannot serve profiles, so nothing is read and the
            // cached lists stay as they were.
            if (this.DeviceMode == HyOHIDDeviceBase.OHIDDeviceMode.Boot || this.DeviceMode == HyOHIDDeviceBase.OHIDDeviceMode.Upgrade)
                return false;

            int i = 0;
            bool ret;
            byte nCurId = 0;
            SaveMacros();

            GetHardDiskProfile(out _obscProfiles);
            HyTravelProfileParam = new HyOHIDTravelProfile();
            GetTravelProfile(out HyTravelProfileParam);

            List<HyKeyParam> hyKeyParams = new List<HyKeyParam>();
            // ReadLayoutInfo fills HyKeyParams. The local keeps that list so it can be put back at
            // the end after the reads that follow.
            ReadLayoutInfo(ref HyKeyParams);
            hyKeyParams = HyKeyParams;

            if (IsSupportMultiProfiles)
            {
                ProfileBase profile = null;
                // Remembers the active slot, because the loop below switches the device through
                // every slot.
                ret = HidDevice.GetProfileId(ref nCurId);
                // Walks onboard slots 0 to 3. Each slot is selected and reloaded before it is
                // read. The first failed read stops the loop and leaves ret false.
                for (i = 0; i < 4; i++)
                {
                    ret = HidDevice.SetProfileId((byte)i);
                    ret = HidDevice.ReloadProfile();

                    ret = GetMemorryProfile(i, out profile);
                    if (ret == false)
                        break;
                    bool exist = false;
                    // The saved copy wins. If it differs from the device, the device is rewritten
                    // from it and the saved copy is backed up again.
                    foreach (ProfileBase p in _obscProfiles)
                    {
                        if (p.ID == i)
                        {
                            exist = true;
                            if (p.CompareProfileParam(profile) == false)
                            {
                                ret = this.SetAllConfigByProfile(p);
                                BackupHarddiskProfile(i, p);
                            }
                        }
                    }
                    // A slot with no saved copy is taken from the device. A clone is stored so
                    // later edits do not change the profile that was read.
                    if (exist == false)
                    {
                        _obscProfiles.Add(Clone(profile));
                        BackupHarddiskProfile(profile.ID, profile);
                    }
                }
                // The original slot is restored only when every read succeeded. After a failure
                // the device stays on the last slot tried.
                if (ret == true)
                    ret = HidDevice.SetProfileId(nCurId);
                if (ret == true)
                {
                    ret = HidDevice.ReloadProfile();
                    ret = GetDeviceSensitivity();
                    if (ret == true)
                    {
                        byte rate = 0;
                        HidDevice.GetReportRate(ref rate);
                        // Puts back the layout list read at the start, once the slot is restored
                        // and sensitivity has been read.
                        HyKeyParams = hyKeyParams;
                    }
                }
            }
            else
            {
                ProfileBase profile = null;
                ret = GetMemorryProfile(0, out profile);
                if (ret == true)
                {
                    // Without multi-profile support only slot 0 is used. An empty saved list is
                    // seeded from the device; otherwise the saved copy wins, as above.
                    if (this._obscProfiles.Count == 0)
                    {
                        _obscProfiles.Add(Clone(profile));
                        BackupHarddiskProfile(0, profile);
                    }
                    else
                    {
                        ProfileBase profileHarddisk = _obscProfiles[0];
                        if(profileHarddisk.CompareProfileParam(profile) == false)
                        {
                            ret = SetAllConfigByProfile(profileHarddisk);
                            BackupHarddiskProfile(0, profileHarddisk);
                        }
                    }
                }
            }
            // Working and backup lists are separate clones, so edits can be compared against the
            // backup without touching _obscProfiles.
            ObscProfiles = Clone(_obscProfiles);
            //Backup
            ObscProfileBackup = Clone(ObscProfiles);
            // In the single-profile path nCurId is never read, so the selection stays 0.
            _sel_profile_id = _proactiveSelProfileId = nCurId;


            // On failure this returns after the profile lists and selection were already replaced,
            // but before macros are checked and the info list is rebuilt.
            if (ret == false)
                return ret;
            CheckMacroFunction();

            var profileInfoList = new ObservableCollection<ProfileInfomation>();
            for (int j = 0; j < ObscProfiles.Count; j++)
            {
                // IDs are renumbered to the list index, so they match the ProfileInfomation
                // entries built here.
                ObscProfiles[j].ID = j;
                ProfileInfomation profileInfo = new ProfileInfomation(j, ObscProfiles[j].ProfileId, ObscProfiles[j].Name);
                profileInfoList.Add(profileInfo);
            }
            ObscProfileInfo = profileInfoList;

            //Result
            return ret;
        }

        /// <summary>
        /// Maps a function id and its raw data to a key code. Unknown ids and unhandled sub-values
        /// give 0.
        /// </summary>
        protected override short KeyDataToKeyCode(byte functionId, byte[] data)
        {
            short Code = 0;
            switch (functionId)
            {
                case 1:
                    // Sub-values not listed leave 0.
                    switch (data[0])
                    {
                        case 0x01: Code = (short)HID_MOUSE_BT_LEFT; break;
                        case 0x02: Code = (short)HID_MOUSE_BT_RIGHT; break;
                        case 0x03: Code = (short)HID_MOUSE_BT_MIDDLE; break;
                        case 0x05: Code = (short)HID_MOUSE_BT_BACK; break;
                        case 0x04: Code = (short)HID_MOUSE_BT_FORWARD; break;

                    }
                    break;
                case 6:
                    switch (data[0])
                    {
                        // 0 means a plain key whose code is in data[1]. Otherwise data[0] is a
                        // modifier bit mask, and only single bits map; a combination such as 0x03
                        // gives 0.
                        case 0: Code = (short)(data[1] & 0xFF); break;
                        case 0x01: Code = 0xE0; break; // Left Ctrl
                        case 0x02: Code = 0xE1; break; // Left Shift
                        case 0x04: Code = 0xE2; break; // Left Alt
                        case 0x08: Code = 0xE3; break; // Left GUI
                        case 0x10: Code = 0xE4; break; // Right Ctrl
                        case 0x20: Code = 0xE5; break; // Right Shift
                        case 0x40: Code = 0xE6; break; // Right Alt
                        case 0x80: Code = 0xE7; break; // Right GUI
                    }
                    break;
                case 7:
                    // data[1] fills both bytes and 0x1100 is ORed on top, e.g. data[1] = 0x05
                    // gives 0x0505 | 0x1100 = 0x1505.
                    Code = (short)((data[1]) | data[1] << 8 | 0x1100);
                    break;
                case 8:
                    // The high byte is data[0] with its top two bits forced on, e.g. data[0] =
                    // 0x01 and data[1] = 0x23 give 0xC123.
                    Code = (short)(data[1] | ((data[0]|0xC0) << 8));
                    break;
                case 30:
                    Code = (short)HID_FK_RGB;
                    break;
                case 4:
                    // Only 0xFF selects ZVL; every other value selects ZVR.
                    if (data[0] == 0xFF)
                    {
                        Code = (short)HID_MOUSE_BT_ZVL;
                    }
                    else
                    {
                        Code = (short)HID_MOUSE_BT_ZVR;
                    }
                    break;
                case 34:
                    // Only 0xFF selects ZHL; every other value selects ZHR.
                    if (data[0] == 0xFF)
                    {
                        Code = (short)HID_MOUSE_BT_ZHL;
                    }
                    else
                    {
                        Code = (short)HID_MOUSE_BT_ZHR;
                    }
                    break;
                case 42:
                    // Only 0x01 selects USB; every other value selects RF pairing.
                    if (data[0] == 0x01)
                        Code = (short)HID_FK_MODE_USB;
                    else
                        Code = (short)HID_FK_MODE_PAIR_RF;
                    break;
                case 41:
                    // Values above 0x02 leave 0.
                    if (data[0] == 0x00)
                        Code = (short)HID_FK_MODE_PAIR_BLE1;
                    else if (data[0] == 0x01)
                        Code = (short)HID_FK_MODE_PAIR_BLE2;
                    else if (data[0] == 0x02)
                        Code = (short)HID_FK_MODE_PAIR_BLE3;
                    break;
                case 0x30:
                    // This id reads data[1], not data[0].
                    if (data[1] == 1)
                        Code = (short)HID_FK_RGB_SPEEDH;
                    else
                        Code = (short)HID_FK_RGB_SPEEDL;
                    break;
                case 0x36:
                    // data[0] == 1 is the main region and anything else the side region. For the
                    // main region data[1] == 1 takes priority over the data[2] direction.
                    if (data[0] == 1)
                    {
                        if (data[1] == 1)
                            Code = (short)HID_FK_RGB_LIGHT;   
                        else if (data[2] == 1)
                            Code = (short)HID_FK_RGB_LIGHTH;//main region brightness up
                        else
                            Code = (short)HID_FK_RGB_LIGHTL;//main region brightness down
                    }
                    else
                    {
                        if (data[2] == 0)//side region brightness up
                            Code = (short)HID_FK_RGB_SIDE_LIGHTH;
                        else
                            Code = (short)HID_FK_RGB_SIDE_LIGHTL;//side region brightness down

                    }

                    break;
                case 0x37:
                    // data[0] values other than 0 and 1 leave 0.
                    if (data[0] == 1)
                    {
                        if (data[1] == 255)
                            Code = (short)HID_FK_RGB_ALL_WRITE;//all region all light
                        else
                            Code = (short)HID_FK_RGB_COLOR;
                    }
                    else if (data[0] == 0)
                    {
                        Code = (short)HID_FK_RGB_SIDE_COLOR;//side region
                    }
                    break;
                case 212:
                    Code = (short)HID_FK_RATE_CHANGE;
                    break;
                case 215:
                    Code = (short)HID_FK_RGB_STRIP_MODE;
                    break;
                case 216:
                    // Only 1 to 4 map; anything else leaves 0.
                    if (data[0] == 1)
                        Code = (short)HID_FK_PARAM_1;
                    else if (data[0] == 2)
                        Code = (short)HID_FK_PARAM_2;
                    else if (data[0] == 3)
                        Code = (short)HID_FK_PARAM_3;
                    else if (data[0] == 4)
                        Code = (short)HID_FK_PARAM_4;
                    break;
                case 217:
                    Code = (short)HID_FK_RF_TEST;
                    break;
                case 219:
                    Code = (short)HID_FK_QUICK_SCAN;
                    break;
                case 10:
                    // Only 0x40 maps to FN1; any other value leaves 0.
                    if (data[0] == 0x40)
                        Code = (short)HID_FK_FN1;
                    break;
                case 0:
                    Code = (short)HID_INVALID;
                    break;
            }

            return Code;
        }

        public override bool IsRTTriggerV2 => true;

        /// <summary>
        /// The ILed members are implemented explicitly and each forwards to the base keyboard, so
        /// calls made through the interface reach the same state.
        /// </summary>
        VirtualLedEffectFrame ILed.VirtualLedEffectFrameFunc { get => base.VirtualLedEffectFrameFunc; set => base.VirtualLedEffectFrameFunc = value; }
        List<TgLedRegion> ILed.RegionList { get => base.RegionList; set => base.RegionList = value; }
        TgLedRegion ILed.MainRegion => base.MainRegion;

        BitmapImage ILed.ImgMask { get => base.ImgMask; set => base.ImgMask = value; }
        BitmapImage ILed.ImgLedOff { get => base.ImgLedOff; set => base.ImgLedOff = value; }
        BitmapImage ILed.ImgSideMask { get => base.ImgSideMask; set => base.ImgSideMask = value; }
        BitmapImage ILed.ImgSideLedOff { get => base.ImgSideLedOff; set => base.ImgSideLedOff = value; }
        BitmapImage ILed.ImgReserved { get => base.ImgReserved; set => base.ImgReserved = value; }

        bool ILed.SetLedEffect(byte regionId, byte effectId, byte flag, byte speed, List<byte> colorList, bool setCmd) => base.SetLedEffect(regionId, effectId, flag, speed, colorList, setCmd);
        bool ILed.SetLedEffect(byte regionId, byte effectId, byte flag, byte speed, List<byte> colorList, bool isRandow, bool setCmd) => base.SetLedEffect(regionId, effectId, flag, speed, colorList, isRandow, setCmd);

        bool ILed.SetLedEffectByProfile(int selectedId) => base.SetLedEffectByProfile(selectedId);
        int ILed.RegionIdToSelectedId(byte regionId) => base.RegionIdToSelectedId(regionId);
        byte ILed.SelectedIdToRegionId(int selectedId) => base.SelectedIdToRegionId(selectedId);

    }

}
