/*
 * Describes the A75 PRO keyboard to the shared HID keyboard framework through fixed names, feature
 * flags, images, a default profile, a binder for stored profiles, and a decoder for key bindings
 * read from the device. GetProfiles and ResetProfile reconcile four profile slots between the
 * device and the copies saved on disk. They then publish the result as ObscProfiles, its backup
 * ObscProfileBackup and the ObscProfileInfo entries. Initialize must run before CreateProfile,
 * because each new profile copies its key functions from ProfileDefalut. Dead-zone and calibration
 * calls go straight to HidDevice, and raw dead-zone values are scaled by TravelStep.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Reflection;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using BelteTor;
using System.Collections.ObjectModel;

namespace BelteTor
{
	/// <summary>
	/// The ILed and ISOCD members are written explicitly below and only forward to the inherited
	/// members of the same name. The dead-zone and calibration methods are public members of the
	/// class itself.
	/// </summary>
	public class TK52L0078 : HyOHIDKeyboard, ILed, IHighPrecisionTravel, ITravel, ITravelAdvance, ISOCD, IDeadZoneAdjust, ITravelCalibration
	{
		/// <summary>
		/// Public and static, so every instance shares it; its version is packed once into
		/// s_swVersion.
		/// </summary>
		public static Assembly Assembly = Assembly.GetExecutingAssembly();
        private static System.Version s_version = Assembly.GetName().Version;
        private static int s_swVersion = ((((s_version.Major << 24) | (s_version.Minor << 16)) | (s_version.Build << 8)) | s_version.Revision);
        /// <summary>
        /// Explicit ILed members: each getter and setter reads or writes the base member, so no
        /// separate LED state lives in this class.
        /// </summary>
        VirtualLedEffectFrame ILed.VirtualLedEffectFrameFunc
        {
            get
            {
                return base.VirtualLedEffectFrameFunc;
            }

            set
            {
                base.VirtualLedEffectFrameFunc = value;
            }
        }

        List<TgLedRegion> ILed.RegionList
        {
            get
            {
                return base.RegionList;
            }

            set
            {
                base.RegionList = value;
            }
        }

        TgLedRegion ILed.MainRegion => base.MainRegion;

        BitmapImage ILed.ImgMask
        {
            get
            {
                return base.ImgMask;
            }

            set
            {
                base.ImgMask = value;
            }
        }

        BitmapImage ILed.ImgLedOff
        {
            get
            {
                return base.ImgLedOff;
            }

            set
            {
                base.ImgLedOff = value;
            }
        }

        BitmapImage ILed.ImgSideMask
        {
            get
            {
                return base.ImgSideMask;
            }

            set
            {
                base.ImgSideMask = value;
            }
        }

        BitmapImage ILed.ImgSideLedOff
        {
            get
            {
                return base.ImgSideLedOff;
            }

            set
            {
                base.ImgSideLedOff = value;
            }
        }

        BitmapImage ILed.ImgReserved
        {
            get
            {
                return base.ImgReserved;
            }

            set
            {
                base.ImgReserved = value;
            }
        }

        /// <summary>
        /// The two overloads differ only by isRandow, and both hand everything to the base
        /// unchanged.
        /// </summary>
        bool ILed.SetLedEffect(byte regionId, byte effectId, byte flag, byte speed, List<byte> colorList, bool setCmd)
		{
			return base.SetLedEffect(regionId, effectId, flag, speed, colorList, setCmd);
		}

		bool ILed.SetLedEffect(byte regionId, byte effectId, byte flag, byte speed, List<byte> colorList, bool isRandow, bool setCmd)
		{
			return base.SetLedEffect(regionId, effectId, flag, speed, colorList, isRandow, setCmd);
		}

		bool ILed.SetLedEffectByProfile(int selectedId)
		{
			return base.SetLedEffectByProfile(selectedId);
		}

		int ILed.RegionIdToSelectedId(byte regionId)
		{
			return base.RegionIdToSelectedId(regionId);
		}

		byte ILed.SelectedIdToRegionId(int selectedId)
		{
			return base.SelectedIdToRegionId(selectedId);
		}

        /// <summary>
        /// SOCD settings are stored by the base; this property exposes them through ISOCD.
        /// </summary>
        List<int> ISOCD.SettingSOCDNums { get => base.SettingSOCDNums; set => base.SettingSOCDNums = value; }

		/// <summary>
		/// 0x260D/0x0078, the PID its receiver TK52L0078Dongle lists; TK52L0078WL answers the same.
		/// </summary>
		public TK52L0078()
		{
			Vid = 0x260D;
			Pid = 0x0078;
		}

		/// <summary>
		/// deviceObject is the found device (its path opens the transport); TK52L0078WL passes it on.
		/// </summary>
		public TK52L0078(object deviceObject) : base(deviceObject)
		{
			Vid = 0x260D;
			Pid = 0x0078;
		}

        /// <summary>
        /// ProductName and FwProductName return the same text.
        /// </summary>
        public override string ProductName
		{
			get
			{
				return "A75 PRO";
			}
		}

		public override string FwProductName
		{
			get
			{
				return "A75 PRO";
			}
		}

		public override int SwVersion
		{
			get
			{
				return s_swVersion;
			}
		}

		public override bool IsSuportWinLock
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Constant feature answers; nothing here reads the device to decide them.
		/// </summary>
		public override bool IsRTTriggerV2
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Rows two to six are 41 or 42 apart (89, 130, 172, 214, 256), which is KEY_HEIGHT 38 plus
		/// a gap of 3 or 4. Row one sits 54 above row two.
		/// </summary>
		private const double KEY_WIDTH = 38.0;

		private const double KEY_HEIGHT = 38.0;

		private const double ROW_MEDIA = 30.0;

		private const double ROW1 = 35.0;

		private const double ROW2 = 89.0;

		private const double ROW3 = 130.0;

		private const double ROW4 = 172.0;

		private const double ROW5 = 214.0;

		private const double ROW6 = 256.0;

		/// <summary>
		/// Set by Initialize; CreateProfile copies key functions from it, so it is null until
		/// Initialize runs.
		/// </summary>
		private ProfileBase _profileDefault;
		public override ProfileBase ProfileDefalut
		{
			get
			{
				return _profileDefault;
			}

			set
			{
				_profileDefault = value;
			}
		}

		protected override void Initialize()
		{
			// Set first, so that any profile created after Initialize has a default to copy from.
			ProfileDefalut = new TK52L0078Profile();
			BitmapImage img, mkm;
			// A single image object serves as mask, travel image, LED-off image and product image.
			ImgMask=mkm=ImgTravel = new BitmapImage(new Uri("pack://application:,,,/TK52L0078;component/Images/TK52L.png"));
            ImgLedOff=img= mkm;
            ProductImage = img;
		}

		/// <summary>
		/// The key functions come from ProfileDefalut, so the new profile starts with the default
		/// bindings whatever name or slot it is given.
		/// </summary>
		public override ProfileBase CreateProfile(int id, byte profileId, string name, bool isOnBoard)
        {
            ProfileBase profile = new TK52L0078Profile(id, profileId, name, isOnBoard);
            CopyKeyFunctions(profile, ProfileDefalut);
            return profile;
        }

        /// <summary>
        /// Copy form: it builds from the given profile and copies nothing from ProfileDefalut.
        /// </summary>
        public override ProfileBase CreateProfile(ProfileBase profile)
        {
            return new TK52L0078Profile(profile);
        }
		/// <summary>
		/// Stored profiles are read back with TgBinder, which looks their type names up in this
		/// product's assembly.
		/// </summary>
		public override SerializationBinder newBinder()
        {
            return new TgBinder();
        }

		#region HID Command.
		
		private KeyUnit[] _keyUnitArray;

		public override KeyUnit[] KeyUnitArray => _keyUnitArray;

		private HidKeyParameter[] _hidKeyMap;

		public override HidKeyParameter[] HidKeyMap => _hidKeyMap;

        private List<byte> _ledRegionType;

		public override List<byte> LedRegionType
        {
            get => _ledRegionType;
            set => _ledRegionType = value;
        }


        private int[] _matrixIds;
        public override int[] MatrixIds => _matrixIds;

		private LedEffectIndex[] _avsEffect;
		public override LedEffectIndex[] AvsEffect => _avsEffect;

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

        /// <summary>
        /// True here, so GetProfiles and ResetProfile take their four-slot branches.
        /// </summary>
        public override bool IsSupportMultiProfiles => true;

        public override bool IsSupportFBtnEnabled => false;

        public override bool IsSupportQueryMode => false;

        public override bool IsCompetitiveMode => false;

        public override bool IsSupportSwitchGameMode => false;

        /// <summary>
        /// The disk list is the reference. Only the active slot is read from the device, and where
        /// the two differ the disk copy is written back to the device. The other slots are filled
        /// from disk, or with new defaults where disk has none.
        /// </summary>
        public override bool GetProfiles()
        {
            bool ret;
            byte currentProfileId = 0;

            SaveMacros();

            GetHardDiskProfile(out _obscProfiles);

            HyTravelProfileParam = new HyOHIDTravelProfile();
            GetTravelProfile(out HyTravelProfileParam);

            if (IsSupportMultiProfiles)
            {
                // If the read fails, currentProfileId stays 0 and slot 0 is treated as active.
                ret = HidDevice.GetProfileId(ref currentProfileId);

                for (int j = 0; j < 4; j++)
                {
                    if (j == currentProfileId)
                    {
                        ProfileBase ChipProfile;
                        // ret is overwritten by each later step for the active slot, so a failed
                        // GetProfileId does not reach the return value once slot 0 is read.
                        ret = GetMemorryProfile(currentProfileId, out ChipProfile);
                        if (ret)
                        {
                            bool isExist = false;
                            foreach (var profile in _obscProfiles)
                            {
                                if (profile.ID == currentProfileId)
                                {
                                    isExist = true;
                                    // Disk wins: a differing chip profile is replaced on the
                                    // device by the disk copy, which is then saved again. Every
                                    // disk entry with that ID is handled the same way.
                                    if (!profile.CompareProfileParam(ChipProfile))
                                    {
                                        ret = SetAllConfigByProfile(profile);
                                        BackupHarddiskProfile(currentProfileId, profile);
                                    }
                                }
                            }
                            if (!isExist)
                            {
                                // The chip profile is new to disk, so a clone joins the list and
                                // the chip profile itself is written to disk.
                                _obscProfiles.Add(this.Clone(ChipProfile));
                                BackupHarddiskProfile(ChipProfile.ID, ChipProfile);
                            }
                        }

                        if (ret)
                        {
                            ret = GetDeviceSensitivity();
                            if (ret)
                            {
                                byte rate = 0;
                                // The rate is read but not kept here.
                                HidDevice.GetReportRate(ref rate);
                            }
                        }
                    }
                    else
                    {
                        // Inactive slots are never read from the device, so their disk copy stands
                        // even if the device holds something else.
                        bool isExist = false;
                        foreach (var profile in _obscProfiles)
                        {
                            if (profile.ID == j)
                            {
                                isExist = true;
                            }
                        }

                        if (!isExist)
                        {
                            bool isOnBoard = j < MAX_MEMORY_PROFILE;
                            // Within this branch IsSupportMultiProfiles is true, so profileId is
                            // j. For j = 2 the new profile is named "Profile 2".
                            byte profileId = IsSupportMultiProfiles ? (byte)j : (byte)(isOnBoard ? (j + 1) : 1);

                            string name = string.Format("Profile {0}", profileId);
                            ProfileBase profile = this.CreateProfile(j, profileId, name, isOnBoard);
                            profile.ID = j;
                            _obscProfiles.Add(Clone(profile));
                            BackupHarddiskProfile(profile.ID, profile);
                        }
                    }
                }
            }
            else
            {
                // Single-profile path: slot 0 alone is compared. An empty disk list takes the chip
                // profile, otherwise the disk copy is written to the device when they differ.
                ret = GetMemorryProfile(0, out ProfileBase ChipProfile);
                if (ret)
                {
                    if (_obscProfiles.Count == 0)
                    {
                        _obscProfiles.Add(Clone(ChipProfile));
                        BackupHarddiskProfile(0, ChipProfile);
                    }
                    else
                    {
                        ProfileBase profile = _obscProfiles[0];
                        if (!profile.CompareProfileParam(ChipProfile))
                        {
                            ret = SetAllConfigByProfile(profile);
                            BackupHarddiskProfile(0, profile);
                        }
                    }
                }
            }
            // The published list and its backup are both cloned from the working list, so later
            // edits to ObscProfiles leave ObscProfileBackup as it is.
            ObscProfiles = Clone(_obscProfiles);
            ObscProfileBackup = Clone(ObscProfiles);
            // The selection is set before the failure check, so it changes even when GetProfiles
            // returns false.
            _sel_profile_id = _proactiveSelProfileId = currentProfileId;

            // A failure skips the macro check, the info rebuild and TakeDefaultKeys, so
            // ObscProfileInfo keeps its previous entries.
            if (!ret)
            {
                return ret;
            }

            CheckMacroFunction();

            ObservableCollection<ProfileInfomation> profileInfo = new ObservableCollection<ProfileInfomation>();
            for (int i = 0; i < ObscProfiles.Count; i++)
            {
                // IDs are renumbered to list positions, so entry i of ObscProfileInfo always
                // matches ObscProfiles[i].
                ObscProfiles[i].ID = i;
                ProfileInfomation info = new ProfileInfomation(i, ObscProfiles[i].ProfileId, ObscProfiles[i].Name);
                profileInfo.Add(info);
            }

            ObscProfileInfo = profileInfo;
            TakeDefaultKeys();
            return ret;
        }

        /// <summary>
        /// Turns a binding read from the device (function byte plus data bytes) into the
        /// framework's key code. An unknown function ID, or data that matches no case inside a
        /// known one, yields 0.
        /// </summary>
        protected override short KeyDataToKeyCode(byte functionId, byte[] data)
        {
            short ret = 0;
            if (functionId == 0x01)
            {
                // Mouse.
                if (data[0] == 0x01)
                {
                    ret = HyOHIDDeviceBase.HID_MOUSE_BT_LEFT;
                }
                else if (data[0] == 0x02)
                {
                    ret = HyOHIDDeviceBase.HID_MOUSE_BT_RIGHT;
                }
                else if (data[0] == 0x03)
                {
                    ret = HyOHIDDeviceBase.HID_MOUSE_BT_MIDDLE;
                }
                else if (data[0] == 0x05)
                {
                    ret = HyOHIDDeviceBase.HID_MOUSE_BT_BACK;
                }
                else if (data[0] == 0x04)
                {
                    ret = HyOHIDDeviceBase.HID_MOUSE_BT_FORWARD;
                }
            }
            else if (functionId == 0x06)
            {
                // A single key takes its code straight from data[1]. For a combination, data[0] is
                // the modifier byte.
                if (data[0] == 0x00)
                {
                    // Single key.
                    ret = (short)(data[1] & 0xff);
                }
                else
                {
                    // combination key.
                    if (data[0] == 0x01)
                    {
                        ret = 224;
                    }
                    else if (data[0] == 0x02)
                    {
                        ret = 225;
                    }
                    else if (data[0] == 0x04)
                    {
                        ret = 226;

                    }
                    else if (data[0] == 0x08)
                    {
                        ret = 227;
                    }
                    else if (data[0] == 0x10)
                    {
                        ret = 228;
                    }
                    else if (data[0] == 0x20)
                    {
                        ret = 229;
                    }
                    else if (data[0] == 0x40)
                    {
                        ret = 230;
                    }
                    else if (data[0] == 0x80)
                    {
                        ret = 231;
                    }
                }
            }
            else if (functionId == 0x07)
            {
                // Media.
                ret = (short)((ushort)data[1] | ((ushort)data[1] << 8) | 0x1100);
            }
            else if (functionId == 0x08)
            {
                // data[1] forms the low byte and data[0] with its top two bits set forms the high
                // byte. For data[0] = 0x02 and data[1] = 0x1A this gives 0xC21A, which is -15846
                // as a short.
                ret = (short)((ushort)(data[1] & 0xFF) | ((ushort)(data[0] | 0xC0) << 8));
            }
            else if (functionId == 0x1E)
            {
                ret = HyOHIDDeviceBase.HID_FK_RGB;
            }
            else if (functionId == 0x04)
            {
                // Wheel.
                if (data[0] == 0xff)
                {
                    // 0xFF chooses one wheel direction and any other value the other; function
                    // 0x22 below does the same for the horizontal wheel.
                    ret = HyOHIDDeviceBase.HID_MOUSE_BT_ZVL;
                }
                else
                {
                    ret = HyOHIDDeviceBase.HID_MOUSE_BT_ZVR;
                }
            }
            else if (functionId == 0x22)
            {
                if (data[0] == 0xff)
                {
                    ret = HyOHIDDeviceBase.HID_MOUSE_BT_ZHL;
                }
                else
                {
                    ret = HyOHIDDeviceBase.HID_MOUSE_BT_ZHR;
                }
            }
            else if (functionId == 0x2A)
            {
                // Only 1 means USB; any other value means RF pairing.
                if (data[0] == 1)
                    ret = (short)HyOHIDDeviceBase.HID_FK_MODE_USB;
                else
                    ret = (short)HyOHIDDeviceBase.HID_FK_MODE_PAIR_RF;
            }
            else if (functionId == 0x29)
            {
                // Channels 0 to 2 map to the three BLE slots; any other value stays 0.
                if (data[0] == 0)
                    ret = (short)HyOHIDDeviceBase.HID_FK_MODE_PAIR_BLE1;
                else if (data[0] == 1)
                    ret = (short)HyOHIDDeviceBase.HID_FK_MODE_PAIR_BLE2;
                else if (data[0] == 2)
                    ret = (short)HyOHIDDeviceBase.HID_FK_MODE_PAIR_BLE3;
            }
            else if (functionId == 0x30)
            {
                // Speed reads data[1], so data needs at least two bytes here.
                if (data[1] == 1)
                    ret = (short)HyOHIDDeviceBase.HID_FK_RGB_SPEEDH;
                else
                    ret = (short)HyOHIDDeviceBase.HID_FK_RGB_SPEEDL;
            }
            else if (functionId == 0x36)
            {
                // This branch may read data[2], so data must hold at least three bytes.
                if (data[0] == 1)
                {
                    if (data[1] == 1)
                        ret = (short)HyOHIDDeviceBase.HID_FK_RGB_LIGHT;
                    else if (data[2] == 1)
                        ret = (short)HyOHIDDeviceBase.HID_FK_RGB_LIGHTH;
                    else
                        ret = (short)HyOHIDDeviceBase.HID_FK_RGB_LIGHTL;
                }
                else
                {
                    if (data[2] == 0)
                        ret = (short)HyOHIDDeviceBase.HID_FK_RGB_SIDE_LIGHTH;
                    else
                        ret = (short)HyOHIDDeviceBase.HID_FK_RGB_SIDE_LIGHTL;
                }
            }
            else if (functionId == 0x37)
            {
                if (data[0] == 1)
                {
                    // A data[1] of 0xFF selects the all-keys colour code; any other value selects
                    // the single colour code.
                    if (data[1] == 0xff)
                        ret = (short)HyOHIDDeviceBase.HID_FK_RGB_ALL_WRITE;
                    else
                        ret = (short)HyOHIDDeviceBase.HID_FK_RGB_COLOR;
                }
                else if (data[0] == 0)
                {
                    ret = (short)HyOHIDDeviceBase.HID_FK_RGB_SIDE_COLOR;
                }
            }
            else if (functionId == 0xD4)
                ret = (short)HyOHIDDeviceBase.HID_FK_RATE_CHANGE;
            else if (functionId == 0xD7)
            {
                ret = (short)HyOHIDDeviceBase.HID_FK_RGB_STRIP_MODE;
            }
            else if (functionId == 0xD8)
            {
                if (data[0] == 1)
                    ret = (short)HyOHIDDeviceBase.HID_FK_PARAM_1;
                else if (data[0] == 2)
                    ret = (short)HyOHIDDeviceBase.HID_FK_PARAM_2;
                else if (data[0] == 3)
                    ret = (short)HyOHIDDeviceBase.HID_FK_PARAM_3;
                else if(data[0] == 4)
                    ret = (short)HyOHIDDeviceBase.HID_FK_PARAM_4;
            }
            else if (functionId == 0xD9)
            {
                ret = (short)HyOHIDDeviceBase.HID_FK_RF_TEST;
            }
            else if (functionId == 0xdb)
            {
                ret = (short)HyOHIDDeviceBase.HID_FK_QUICK_SCAN;
            }
            else if (functionId == 0x0a)
            {
                // Only a data[0] of 64 is recognised; other values give 0.
                if (data[0] == 64)
                    ret = (short)HyOHIDDeviceBase.HID_FK_FN1;
            }
            else if (functionId == 0x00)
            {
                // Function 0 gives the framework's invalid code explicitly, not the 0 that unknown
                // IDs get.
                ret = (short)HyOHIDDeviceBase.HID_INVALID;
            }
            return ret;
        }

		/// <summary>
		/// Entry sends mode 1 and exit sends mode 0; each returns the device call's result.
		/// </summary>
		public bool EntryTravelCalibrationMode()
        {
            return SetTravelCalibrationMode(1);
        }

        public bool ExitTravelCalibrationMode()
        {
            return SetTravelCalibrationMode(0);
        }
        

        // No file gives this keyboard's ranges: the family's (HyDeviceBase).
        private double[] _travelArray = DEFAULT_TRAVEL;
        /// <summary>
        /// The press and release arrays both start from DEFAULT_RT_TRAVEL; travel uses
        /// DEFAULT_TRAVEL.
        /// </summary>
        public override double[] TravelArray => _travelArray;

        private double[] _pressedArray = DEFAULT_RT_TRAVEL;
        public override double[] PressTravel => _pressedArray;

        private double[] _releaseArray = DEFAULT_RT_TRAVEL;
        public override double[] ReleaseTravel => _releaseArray;

		// No file gives the places of the key codes (README): the layout is empty.
		private short[] _keyboardLayout = new short[0];

        public override short[] KeyboardLayout => _keyboardLayout;

        /// <summary>
        /// With TravelStep 0.02, MaxValue 0.5 matches a raw dead-zone value of 25.
        /// </summary>
        public double MinValue { get => 0.0; }

        public double MaxValue { get => 0.5; }

        /// <summary>
        /// Raw device value times TravelStep, e.g. raw 5 reads back as 0.1. Each read queries the
        /// device.
        /// </summary>
        public double CurrentValue => GetDeadZoneValue() * TravelStep;

		public override double TravelStep => 0.02;

        /// <summary>
        /// Takes the raw step count, not travel: to set 0.3, pass 15.
        /// </summary>
        public bool SetDeadZoneValue(byte value)
        {
            return HidDevice.SetDeadZoneValue(value);
        }

        public byte GetDeadZoneValue()
        {
            byte value = 0;

            // The call's result is ignored, so a failed read gives 0.
            HidDevice.GetDeadZoneValue(ref value);
            return value;
        }

        /// <summary>
        /// Resets one profile on the device, then rewrites and reloads all four disk copies. Slots
        /// other than profileId also lose their saved disk settings.
        /// </summary>
        public override bool ResetProfile(byte profileId)
        {
            // The reload runs only after a successful reset, so a failed reset or a failed reload
            // stops the rebuild below.
            var ret = HidDevice.SetProfileReset(profileId);

            ret = ret && HidDevice.ReloadProfile();
            if (ret && IsSupportMultiProfiles)
            {
                for (int j = 0; j < 4; j++)
                {
                    // Names run "Profile 0" to "Profile 3", the same scheme GetProfiles uses for
                    // new slots.
                    string name = string.Format("Profile {0}", j);
                    ProfileBase profile = this.CreateProfile(j, (byte)j, name, true);
                    profile.ID = j;
                    profile.ProfileId = (byte)j;
                    BackupHarddiskProfile(profile.ID, profile);
                }

                // The lists are reloaded from disk, so they hold exactly what the loop above just
                // saved.
                GetHardDiskProfile(out _obscProfiles);
                ObscProfiles = Clone(_obscProfiles);
                ObscProfileBackup = Clone(ObscProfiles);
                ObservableCollection<ProfileInfomation> profileInfo = new ObservableCollection<ProfileInfomation>();
                for (int i = 0; i < ObscProfiles.Count; i++)
                {
                    ObscProfiles[i].ID = i;
                    ProfileInfomation info = new ProfileInfomation(i, ObscProfiles[i].ProfileId, ObscProfiles[i].Name);
                    // Copies i so that each queued action writes its own slot, not the loop
                    // variable's final value.
                    int index = i;
                    // Queued on the current thread's dispatcher rather than run at once, so
                    // existing ObscProfileInfo entries are replaced later. It assumes
                    // ObscProfileInfo already has an entry at each index.
                    Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
                    {
                        ObscProfileInfo[index] = info;
                    }));
                    profileInfo.Add(info);
                }
                // The key layout is reread after the reset.
                ReadLayoutInfo(ref HyKeyParams);
                byte id = 0;
                // The active slot is read back from the device; if the read fails, both selection
                // fields become 0.
                HidDevice.GetProfileId(ref id);
                _proactiveSelProfileId = id;
                this.sel_profile_id = id;
            }

            return ret;
        }

        public override bool IsSupportLedSleep => false;

        #endregion
    }
}
