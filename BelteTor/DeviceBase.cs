using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows;
using System.Windows.Media.Imaging;
using LangLibrary;
using ToolLibrary;

namespace BelteTor
{
    /// <summary>
    /// Common core of every device (keyboards, mice, dongles): identity, support flags, the
    /// profile store and its files, the macro and text lists shared by all devices, the
    /// profile events and the page and label slots the program fills.
    /// The constructors call Initialize(), where each product loads its images and defaults.
    /// Profiles are stored one file per profile ("ID.FILE_EXT" in profileDirectory), written with
    /// BinaryFormatter and read back through the product's binder from newBinder().
    /// </summary>
    public abstract class DeviceBase
    {
        #region Delegates
        /// <summary> Notice of a change of the selected profile </summary>
        public delegate void ProfileSelectedChangedEvent(byte profileId, int selectedId, int oldSelId);

        /// <summary> Notice of a profile switch </summary>
        public delegate void SwicthProfilesNotifyEvent();
        #endregion

        #region Events
        /// <summary> Selected profile changed (the pages add and remove their handlers) </summary>
        public ProfileSelectedChangedEvent ProfileSelectedChanged;

        /// <summary> Profile switch started </summary>
        public SwicthProfilesNotifyEvent SwicthProfilesNotifty;

        /// <summary> A Jm keyboard was removed </summary>
        public static Action JmKeyboardRemove;
        #endregion

        #region Common lists (shared by all devices)

        /// <summary> Macro information </summary>
        public static ObservableCollection<MacroInfo> ObscMacroInfo = new ObservableCollection<MacroInfo>();

        /// <summary> Macros (information and lines); one file each in Global.MacroDirectory </summary>
        public static ObservableCollection<MacroPackage> ObscMacroPkg = new ObservableCollection<MacroPackage>();

        /// <summary> Texts </summary>
        public static ObservableCollection<TextBase> ObscTexts = new ObservableCollection<TextBase>();
        #endregion

        #region Protected member variables
        /// <summary> Profile list </summary>
        protected ObservableCollection<ProfileBase> _obscProfiles = new ObservableCollection<ProfileBase>();

        /// <summary> Index of the selected profile </summary>
        protected int _sel_profile_id;

        /// <summary> Index of the profile switched to from the device </summary>
        protected int _proactiveSelProfileId;
        #endregion

        #region Private member variables
        private IniOperator _ini;
        #endregion

        #region Constructors
        /// <summary> Constructor </summary>
        protected DeviceBase()
        {
            Initialize();
        }

        /// <summary> Constructor </summary>
        protected DeviceBase(ushort vid, ushort pid)
        {
            Vid = vid;
            Pid = pid;
            Initialize();
        }

        /// <summary> Constructor (deviceObject: information of the found device) </summary>
        protected DeviceBase(ushort vid, ushort pid, object deviceObject)
        {
            Vid = vid;
            Pid = pid;
            DeviceObject = deviceObject;
            Initialize();
        }
        #endregion

        #region Identity
        public ushort Vid { get; protected set; }
        public ushort Pid { get; protected set; }

        /// <summary> Information of the found device (as passed to the constructor) </summary>
        public object DeviceObject { get; protected set; }

        /// <summary> Product name </summary>
        public virtual string ProductName { get { return string.Empty; } }

        /// <summary> Software version </summary>
        public virtual int SwVersion { get { return 0; } }

        /// <summary> Product name in the firmware </summary>
        public virtual string FwProductName { get { return ProductName; } }

        /// <summary> Firmware version </summary>
        public int FwVersion { get; protected set; }

        public DeviceType DevType { get; protected set; }
        /// <summary> The opened interface's path; setting it also takes the serial number </summary>
        public string DevicePath
        {
            get { return _devicePath; }
            protected set
            {
                _devicePath = value;
                SerialNumber = ReadSerialNumber(value);
            }
        }
        private string _devicePath;

        public string SerialNumber { get; protected set; }

        /// <summary>
        /// The HID serial string of the interface at path, or the path where the device has none.
        /// </summary>
        private static string ReadSerialNumber(string path)
        {
            try
            {
                string serial = HidSharp.DeviceList.Local.GetHidDevices().FirstOrDefault(d => d.DevicePath == path)?.GetSerialNumber();
                return string.IsNullOrEmpty(serial) ? path : serial;
            }
            catch (Exception)
            {
                return path;
            }
        }

        /// <summary> The device is ready for use </summary>
        public bool IsActive { get; protected set; }

        /// <summary> Transport (each family opens its own type) </summary>
        public UsbHidDevice.UsbHidDeviceBase HidDevice { get; protected set; }

        /// <summary> Firmware type (from the transport) </summary>
        public virtual FirmwareType FwType
        {
            get { return HidDevice != null ? HidDevice.FwType : default(FirmwareType); }
        }
        #endregion

        #region Support flags
        public bool IsSupportLed { get { return this is ILed; } }
        public bool IsLedDevice { get { return this is ILed; } }
        public bool IsSupportDpi { get { return this is IDpi; } }
        public bool IsSupportDpiLed { get { return this is IDpiLed; } }
        public bool HasBattery { get { return this is IBattery; } }
        public bool HasLcd { get { return this is ILcd || this is IJmLcd; } }
        public bool IsWirelessDevice { get { return this is IWireless; } }
        public bool IsSupportSensorCalibrate { get { return this is ISensorCalibrate; } }
        public bool IsBtDevice { get; protected set; }

        /// <summary> The lift-off distance can be set </summary>
        public bool IsSupportLifted { get { return this is ILiftedJm || this is ILiftedThreeJm; } }

        /// <summary> The device shows notifications (set in Initialize) </summary>
        public bool IsSupportNotification { get; set; }

        /// <summary> Driver functions are available (set by the program) </summary>
        public bool IsSupportDriverFunc { get; set; } = true;

        /// <summary> The device speaks the Tg commands (Welveren) </summary>
        public bool IsWelverenDevice { get { return this is TgDeviceBase; } }

        /// <summary> The key response time can be set (set in Initialize) </summary>
        public bool IsSupportResponseTime { get; protected set; }

        /// <summary> Long-distance mode can be set (set in Initialize) </summary>
        public bool IsSupprotLongDistanceMode { get; protected set; }
        public virtual bool IsJxFirmware { get { return false; } }
        public virtual bool IsEnableReportRateEdit { get { return true; } }
        public virtual bool IsSupportLcdOpenSwitch { get { return false; } }
        public virtual bool IsSupportThree { get { return false; } }
        public virtual bool IsSupport0Ms { get { return false; } }

        #region Asked by the pages (AI key)
        /// <summary>
        /// The site the AI key (function 0x5F) opens. No file gives it: read from the device's
        /// config.ini, [Function] AiWebsite.
        /// </summary>
        public string Ai_Website { get { return Ini.GetValue("Function", "AiWebsite", ""); } }
        #endregion

        /// <summary> Being changed by hand (notifications from the device are ignored) </summary>
        public bool IsManualSetDpi { get; set; }
        public bool IsManualSetProfile { get; set; }
        public bool IsManualSetLed { get; set; }

        /// <summary> The profile switch has finished </summary>
        public bool IsSwitchProfileFinished { get; protected set; } = true;

        /// <summary> The Fn key is pressed </summary>
        public bool IsFnButtonPressed { get; set; }

        /// <summary> Previous HID button state </summary>
        public int PreHidButtonFlag { get; set; }

        /// <summary> Length of the name on the device </summary>
        public virtual int NameSize { get { return 0; } }

        /// <summary> Number of on-board profiles </summary>
        public virtual uint MAX_MEMORY_PROFILE { get { return 1; } }

        /// <summary> Display names of the lift-off distances </summary>
        public List<string> LiftedModels { get; } = new List<string>();
        #endregion

        #region Images
        public BitmapImage ProductImage { get; set; }
        public BitmapImage ImgMask { get; set; }
        public BitmapImage ImgLedOff { get; set; }
        public BitmapImage ImgSideMask { get; set; }
        public BitmapImage ImgSideLedOff { get; set; }
        public BitmapImage ImgReserved { get; set; }
        public BitmapImage ImgTravel { get; set; }

        /// <summary> Size of the front / side images (from ImgLedOff / ImgSideLedOff) </summary>
        public double PicWidthFront { get { return ImgLedOff != null ? ImgLedOff.PixelWidth : 0; } }
        public double PicHeightFront { get { return ImgLedOff != null ? ImgLedOff.PixelHeight : 0; } }
        public double PicWidthSide { get { return ImgSideLedOff != null ? ImgSideLedOff.PixelWidth : 0; } }
        public double PicHeightSide { get { return ImgSideLedOff != null ? ImgSideLedOff.PixelHeight : 0; } }

        /// <summary> Position of the product image on the RT settings page </summary>
        public virtual Thickness RTProductMargin { get { return new Thickness(0); } }

        /// <summary> Position of the hint on the RT settings page </summary>
        public virtual Thickness RtSelectTipsMargin { get { return new Thickness(0); } }
        #endregion

        #region LED
        /// <summary> LED regions (ILed devices, in RegionIdToSelectedId index order) </summary>
        public List<TgLedRegion> RegionList { get; set; } = new List<TgLedRegion>();

        /// <summary> Main region (the first; null when there is no region) </summary>
        public TgLedRegion MainRegion
        {
            get { return RegionList.Count > 0 ? RegionList[0] : null; }
        }

        /// <summary> Receives the frames of the software effects </summary>
        public VirtualLedEffectFrame VirtualLedEffectFrameFunc { get; set; }

        /// <summary> Region ID to RegionList index (-1 when absent) </summary>
        public virtual int RegionIdToSelectedId(byte regionId)
        {
            return RegionList.FindIndex(region => region.LedId == regionId);
        }

        /// <summary> RegionList index to region ID (0 outside the list) </summary>
        public virtual byte SelectedIdToRegionId(int selectedId)
        {
            return selectedId >= 0 && selectedId < RegionList.Count ? RegionList[selectedId].LedId : (byte)0;
        }

        /// <summary>
        /// Stores the brightness in the LED setting of regionId in the selected profile (the device
        /// has already changed it, or the family's SetLedBrigtness sends it). profileId is the
        /// selected profile's slot, which added and copied profiles share, so it picks no profile.
        /// </summary>
        public bool SaveBrightnessParam(byte profileId, byte regionId, byte level)
        {
            ProfileLedParam param = FindLedParam(CurrentProfile, regionId);
            if (param == null)
            {
                return false;
            }
            param.Brightness = level;
            return true;
        }
        #endregion

        #region Pages and labels
        /// <summary> Pages (looked up by button/page number; null for a missing page) </summary>
        public ObservableCollection<UiLibrary.FrameSubPage> ObscPages { get; } = new ObservableCollection<UiLibrary.FrameSubPage>();

        /// <summary> Keys / buttons (normal layer) </summary>
        public ObservableCollection<KeyButtonParamBase> ObscKeyButtons { get; set; } = new ObservableCollection<KeyButtonParamBase>();

        /// <summary> Keys / buttons (Fn layer) </summary>
        public ObservableCollection<KeyButtonParamBase> ObscFnKeyButtons { get; set; } = new ObservableCollection<KeyButtonParamBase>();

        /// <summary> Selected key </summary>
        public KeyButtonParamBase CurrentButton { get; set; }

        /// <summary> Selected layer (0: normal, 1: Fn) </summary>
        public byte sel_fn_layer { get; set; }

        public List<LabelParamBase> ListLabelParams { get; set; } = new List<LabelParamBase>();
        public List<LabelParamBase> ListFnLabelParams { get; set; } = new List<LabelParamBase>();
        public List<KeyTravelLabelParam> ListTravelParams { get; set; } = new List<KeyTravelLabelParam>();
        #endregion

        #region Profiles
        /// <summary> Profile list </summary>
        public ObservableCollection<ProfileBase> ObscProfiles
        {
            get { return _obscProfiles; }
            set { _obscProfiles = value; }
        }

        /// <summary> Profiles as last saved (to compare for changes) </summary>
        public ObservableCollection<ProfileBase> ObscProfileBackup { get; set; } = new ObservableCollection<ProfileBase>();

        /// <summary> Display information of the profile list </summary>
        public ObservableCollection<ProfileInfomation> ObscProfileInfo { get; set; } = new ObservableCollection<ProfileInfomation>();

        /// <summary> Default profile </summary>
        public virtual ProfileBase ProfileDefalut { get; set; }

        /// <summary>
        /// Index of the selected profile. Setting another index calls ProfileSelectedChangedFunc
        /// with the new profile's slot, the new index and the old one.
        /// </summary>
        public int sel_profile_id
        {
            get { return _sel_profile_id; }
            set
            {
                int old = _sel_profile_id;
                if (value == old)
                {
                    return;
                }
                _sel_profile_id = value;
                if (value >= 0 && value < ObscProfiles.Count)
                {
                    ProfileSelectedChangedFunc(ObscProfiles[value].ProfileId, value, old);
                }
            }
        }

        /// <summary> On-device number of the selected profile </summary>
        public byte sel_profile
        {
            get { return CurrentProfile == null ? (byte)0 : CurrentProfile.ProfileId; }
        }

        /// <summary> Selected profile (null when out of range) </summary>
        public ProfileBase CurrentProfile
        {
            get { return _sel_profile_id >= 0 && _sel_profile_id < ObscProfiles.Count ? ObscProfiles[_sel_profile_id] : null; }
        }

        /// <summary> Folder the profiles are stored in </summary>
        public string profileDirectory
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Profiles", ProductName); }
        }

        /// <summary> The device's settings file (profileDirectory\config.ini) </summary>
        public IniOperator Ini
        {
            get
            {
                if (_ini == null)
                {
                    Directory.CreateDirectory(profileDirectory);
                    _ini = new IniOperator(Path.Combine(profileDirectory, "config.ini"));
                }
                return _ini;
            }
        }
        #endregion

        #region Public methods
        /// <summary> Creates a profile </summary>
        public virtual ProfileBase CreateProfile(int id, byte profileId, string name, bool isOnBoard)
        {
            return new ProfileBase(id, profileId, name, isOnBoard);
        }

        /// <summary> Creates a profile (for copying) </summary>
        public virtual ProfileBase CreateProfile(ProfileBase profile)
        {
            return new ProfileBase(profile);
        }

        /// <summary> Creates a UBinder </summary>
        public virtual SerializationBinder newBinder()
        {
            return new UBinder();
        }

        /// <summary> Deep copy through a BinaryFormatter round trip with this device's binder. </summary>
        public T Clone<T>(T obj)
        {
            if (obj == null)
            {
                return default(T);
            }
            using (MemoryStream stream = new MemoryStream())
            {
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Serialize(stream, obj);
                stream.Position = 0;
                formatter.Binder = newBinder();
                return (T)formatter.Deserialize(stream);
            }
        }

        /// <summary>
        /// Reads every stored profile of this device, in ID order, each with one LED entry per
        /// region (AddRegionLedParams). A file that does not read back as a profile is skipped.
        /// </summary>
        public void GetHardDiskProfile(out ObservableCollection<ProfileBase> profiles)
        {
            List<ProfileBase> list = new List<ProfileBase>();
            if (Directory.Exists(profileDirectory))
            {
                foreach (string file in Directory.GetFiles(profileDirectory, "*." + ProfileBase.FILE_EXT))
                {
                    try
                    {
                        using (FileStream stream = new FileStream(file, FileMode.Open, FileAccess.Read))
                        {
                            BinaryFormatter formatter = new BinaryFormatter();
                            formatter.Binder = newBinder();
                            ProfileBase profile = formatter.Deserialize(stream) as ProfileBase;
                            if (profile != null)
                            {
                                AddRegionLedParams(profile);
                                list.Add(profile);
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            list.Sort((a, b) => a.ID.CompareTo(b.ID));
            profiles = new ObservableCollection<ProfileBase>(list);
        }

        /// <summary> Saves the DPI stages in the selected profile (IDpi mice) </summary>
        public bool SaveSensorDpiParam(byte activeStage, List<int> dpiList, int dpiCount)
        {
            ProfileBase profile = CurrentProfile;
            if (profile == null)
            {
                return false;
            }
            profile.DpiParam.ActiveStage = activeStage;
            profile.DpiParam.LevelCount = dpiCount;
            profile.DpiParam.DpiValueList = new List<int>(dpiList);
            BackupHarddiskProfile(profile.ID, profile);
            return true;
        }

        /// <summary> Saves the report rate in the current profile </summary>
        public bool SaveReportrateParam(byte usb_speed, byte rate)
        {
            ProfileBase profile = CurrentProfile;
            if (profile == null)
            {
                return false;
            }
            profile.DpiParam.Speed = usb_speed;
            profile.DpiParam.Rate = rate;
            BackupHarddiskProfile(profile.ID, profile);
            return true;
        }

        /// <summary> Saves a profile to its file (id: the number in the file name) </summary>
        public void BackupHarddiskProfile(int id, ProfileBase profile)
        {
            Directory.CreateDirectory(profileDirectory);
            using (FileStream stream = new FileStream(Path.Combine(profileDirectory, id + "." + ProfileBase.FILE_EXT), FileMode.Create, FileAccess.Write))
            {
                new BinaryFormatter().Serialize(stream, profile);
            }
        }

        /// <summary> Saves all profiles to their files </summary>
        public void BackupHarddiskProfiles(ObservableCollection<ProfileBase> profiles)
        {
            foreach (ProfileBase profile in profiles)
            {
                BackupHarddiskProfile(profile.ID, profile);
            }
        }

        /// <summary> Deletes all profile files in directory </summary>
        public void DeleteAllHarddiskProfile(string directory)
        {
            if (!Directory.Exists(directory))
            {
                return;
            }
            foreach (string file in Directory.GetFiles(directory, "*." + ProfileBase.FILE_EXT))
            {
                File.Delete(file);
            }
        }

        /// <summary> Saves the profile list to files and takes the comparison copy again </summary>
        public void SaveProfiles()
        {
            BackupHarddiskProfiles(ObscProfiles);
            ObscProfileBackup = Clone(ObscProfiles);
        }

        /// <summary> Reads a profile from the device's memory (false for devices without memory) </summary>
        public virtual bool GetMemorryProfile(int selId, out ProfileBase profile)
        {
            profile = null;
            return false;
        }

        /// <summary>
        /// Loads the profiles. This base takes the stored ones; with none stored it creates
        /// MAX_MEMORY_PROFILE onboard profiles (one LED entry per region, AddRegionLedParams) and
        /// stores them. Families with a device memory override it.
        /// </summary>
        public virtual bool GetProfiles()
        {
            GetHardDiskProfile(out _obscProfiles);
            if (_obscProfiles.Count == 0)
            {
                for (int i = 0; i < MAX_MEMORY_PROFILE; i++)
                {
                    ProfileBase profile = CreateProfile(i, (byte)(i + 1), string.Format("Profile {0}", i), true);
                    AddRegionLedParams(profile);
                    BackupHarddiskProfile(i, profile);
                    _obscProfiles.Add(profile);
                }
            }
            ObscProfileBackup = Clone(ObscProfiles);
            int selId = Convert.ToInt32(Ini.GetValue("Profile", "ID", "0"));
            _sel_profile_id = _proactiveSelProfileId = (selId >= 0 && selId < ObscProfiles.Count) ? selId : 0;
            CheckTextFunction();
            CheckMacroFunction();
            ObservableCollection<ProfileInfomation> infoList = new ObservableCollection<ProfileInfomation>();
            for (int i = 0; i < ObscProfiles.Count; i++)
            {
                ObscProfiles[i].ID = i;
                infoList.Add(new ProfileInfomation(i, ObscProfiles[i].ProfileId, ObscProfiles[i].Name));
            }
            ObscProfileInfo = infoList;
            return true;
        }

        /// <summary> Resets a profile to its defaults (implemented by the families with a device command for it) </summary>
        public virtual bool ResetProfile(byte profileId)
        {
            return false;
        }

        /// <summary> Reads the device information </summary>
        public virtual bool GetHardWare()
        {
            return true;
        }

        /// <summary> Copies the information from the same device on its other connection (wired/wireless) </summary>
        public virtual bool CopyHardWare(DeviceBase device)
        {
            return true;
        }

        /// <summary> Sets a key's function (implemented by the families with a device command for it) </summary>
        public virtual bool SetKeyButtonFunction(KeyButtonParamBase param, bool isSave = false)
        {
            return false;
        }

        /// <summary> Resets the selected profile's keys to the defaults and writes them to the device (implemented by the families) </summary>
        public virtual bool SetFunctionDefault()
        {
            return false;
        }

        /// <summary> Restores the selected profile's keys from the backup to the device (implemented by the families) </summary>
        public virtual bool SetFunctionBackup()
        {
            return false;
        }

        /// <summary> Reads the key response time </summary>
        public virtual bool GetKeyResponseTime(ProfileBase profile, ref byte responseTime)
        {
            return false;
        }

        /// <summary> Sets the key response time </summary>
        public virtual bool SetKeyResponseTime(ProfileBase profile, byte responseTime)
        {
            return false;
        }

        /// <summary> Name of a key </summary>
        public virtual string GetKeyString(int keyId)
        {
            return string.Empty;
        }

        /// <summary> Language string (id: a LangKey value) </summary>
        public string GetLanguageString(int id)
        {
            return Language.GetText(id);
        }

        /// <summary> Whether the key's function cannot be stored in on-board memory (implemented by the families with such functions) </summary>
        public virtual bool IsUnstorability(ProfileKeyButtonParam param, ProfileBase profile)
        {
            return false;
        }

        /// <summary> Matches the profile's sensor settings with the device (implemented by the families with a sensor) </summary>
        public virtual void CheckAndSetSensor(ProfileBase profile)
        {
        }

        /// <summary> Matches the profile's LED settings with the device (implemented by the families with LEDs) </summary>
        public virtual void CheckAndSetLed(ProfileBase profile)
        {
        }

        /// <summary> Sets the device's operating mode (implemented by the families with a mode command) </summary>
        public virtual bool SetDeviceMode(DeviceMode mode)
        {
            return false;
        }

        /// <summary> Stops the profile monitoring (implemented by the families that monitor) </summary>
        public virtual void StopProfileMonitor()
        {
        }

        /// <summary> Closes the transport </summary>
        public virtual void Free()
        {
            if (HidDevice != null)
            {
                HidDevice.CloseDeviceHandle();
            }
        }

        /// <summary> Looks up the key of a raw HID input report (a negative KeyId means none; implemented by the families that report keys) </summary>
        public virtual HidKeyParameter GetHidKeyParam(byte[] data)
        {
            return new HidKeyParameter(-1, false, 0);
        }

        /// <summary> This device as a TgMouse (null otherwise) </summary>
        public TgMouse toTgMouse()
        {
            return this as TgMouse;
        }

        /// <summary> Debug output </summary>
        public static void DebugString(string text)
        {
            DebugEx.DebugString(text);
        }

        /// <summary> Sets the binding count of every macro (shared by all devices) to 0 </summary>
        public static void ClearMacroBindingCount()
        {
            foreach (MacroInfo info in ObscMacroInfo)
            {
                info.Binding = 0;
            }
        }

        /// <summary> Sets the binding count of every text (shared by all devices) to 0 </summary>
        public static void ClearTextBindingCount()
        {
            foreach (TextBase text in ObscTexts)
            {
                text.Binding = 0;
            }
        }

        /// <summary>
        /// Counts, for each macro, the keys of this device's profiles bound to it (function
        /// 12 to 15, the macro id in the first data byte).
        /// </summary>
        public void CheckMacroFunction()
        {
            foreach (ProfileBase profile in ObscProfiles)
            {
                foreach (ProfileKeyButtonParam param in AllButtons(profile))
                {
                    if (param.FunctionId >= 12 && param.FunctionId <= 15)
                    {
                        foreach (MacroInfo info in ObscMacroInfo)
                        {
                            if (info.TheId == param.Data[0])
                            {
                                info.Binding++;
                            }
                        }
                    }
                }
            }
        }

        /// <summary> Counts the keys bound to each text (function 210, the text ID in the first data byte) </summary>
        public void CheckTextFunction()
        {
            foreach (ProfileBase profile in ObscProfiles)
            {
                foreach (ProfileKeyButtonParam param in AllButtons(profile))
                {
                    if (param.FunctionId == 210)
                    {
                        foreach (TextBase text in ObscTexts)
                        {
                            if (text.ID == param.Data[0])
                            {
                                text.Binding++;
                            }
                        }
                    }
                }
            }
        }
        #endregion


        #region Protected methods
        /// <summary> Initialization (images and defaults; implemented by the product) </summary>
        protected virtual void Initialize()
        {
        }

        /// <summary>
        /// Keeps the effect in the selected profile's LED parameter of regionId (the families'
        /// SetLedEffect then send it); false without a selected profile.
        /// </summary>
        protected internal bool StoreLedEffect(byte regionId, byte effectId, byte flag, byte speed, List<byte> colorList, bool isRandow)
        {
            ProfileBase profile = CurrentProfile;
            if (profile == null)
            {
                return false;
            }
            foreach (ProfileLedParam param in profile.LedParams)
            {
                if (param.RegionId == regionId)
                {
                    param.ActiveEffect = effectId;
                    param.Flag = flag;
                    param.Speed = speed;
                    param.ColorList = new List<byte>(colorList);
                    param.IsRandom = isRandow;
                }
            }
            return true;
        }

        /// <summary> The profile's LED setting of region regionId (null when none) </summary>
        protected static ProfileLedParam FindLedParam(ProfileBase profile, byte regionId)
        {
            return profile == null ? null : profile.LedParams.Find(p => p.RegionId == regionId);
        }

        /// <summary>
        /// Reads the LED regions of a device with LEDs (ILed) into RegionList: their ids, then each
        /// one's type, frame rate, matrix and effects. A device without LEDs has nothing to read.
        /// </summary>
        protected bool GetLedRegions()
        {
            if (!(this is ILed))
            {
                return true;
            }
            byte[] ids = new byte[256];
            uint count = HidDevice.GetLedIdList(ref ids, ids.Length);
            RegionList.Clear();
            for (int i = 0; i < count; i++)
            {
                TgLedRegion region = new TgLedRegion();
                region.ID = i;
                region.LedId = ids[i];
                List<byte> effects;
                if (!HidDevice.GetLedAttribute(region.LedId, out region.LedType, out region.Fps, out region.MatrixX, out region.MatrixY, out effects))
                {
                    return false;
                }
                region.EffectList = effects;
                region.InitLedDynamicParam();
                RegionList.Add(region);
            }
            return count > 0;
        }

        /// <summary>
        /// Gives profile one LedParams entry per region of RegionList (the LED pages read
        /// LedParams[region.ID]). No file gives the setting of a region the profile has no entry
        /// for (chosen): that of the profile's first entry, with the region's index and LED id.
        /// </summary>
        public void AddRegionLedParams(ProfileBase profile)
        {
            for (int i = profile.LedParams.Count; i < RegionList.Count; i++)
            {
                ProfileLedParam param = new ProfileLedParam();
                if (i > 0)
                {
                    param.Copy(profile.LedParams[0]);
                }
                param.ID = i;
                param.RegionId = RegionList[i].LedId;
                profile.LedParams.Add(param);
            }
        }

        /// <summary> The stored copy (ObscProfileBackup) of the current profile, null when there is none </summary>
        protected ProfileBase CurrentProfileBackup
        {
            get { return _sel_profile_id >= 0 && _sel_profile_id < ObscProfileBackup.Count ? ObscProfileBackup[_sel_profile_id] : null; }
        }

        /// <summary>
        /// SetFunctionDefault / SetFunctionBackup: the current profile takes the key functions
        /// (both layers) of source and is stored on its own, so ObscProfileBackup keeps what it
        /// holds; the family then sends the profile. Null without a current profile or source.
        /// </summary>
        protected ProfileBase TakeKeyFunctions(ProfileBase source)
        {
            ProfileBase profile = CurrentProfile;
            if (profile == null || source == null)
            {
                return null;
            }
            CopyKeyFunctions(profile, source);
            BackupHarddiskProfile(profile.ID, profile);
            return profile;
        }

        /// <summary> Copies only the key functions (both layers) </summary>
        protected static void CopyKeyFunctions(ProfileBase target, ProfileBase source)
        {
            target.ButtonsParam = source.ButtonsParam.ConvertAll(p => new ProfileKeyButtonParam(p));
            target.FnButtonsParam = source.FnButtonsParam.ConvertAll(p => new ProfileKeyButtonParam(p));
        }

        /// <summary>
        /// Puts param into the selected profile's layer (sel_fn_layer) at param.ID and keeps the
        /// profile (backup and file) for the families' SetKeyButtonFunction; null without a selected profile.
        /// </summary>
        protected ProfileKeyButtonParam StoreKeyButtonFunction(KeyButtonParamBase param)
        {
            ProfileBase profile = CurrentProfile;
            if (profile == null)
            {
                return null;
            }
            ProfileKeyButtonParam button = (sel_fn_layer == 0 ? profile.ButtonsParam : profile.FnButtonsParam)[param.ID];
            button.FunctionId = param.FunctionId;
            button.KeyId = param.KeyId;
            button.Context = param.Context;
            button.Name = param.Name;
            button.CopyParam(param.Data);
            ObscProfileBackup[sel_profile_id] = Clone(profile);
            BackupHarddiskProfile(sel_profile_id, profile);
            return button;
        }

        /// <summary>
        /// Called when sel_profile_id changes: stores the choice in the settings file and raises
        /// ProfileSelectedChanged. Families that switch the device's slot override it.
        /// </summary>
        protected virtual void ProfileSelectedChangedFunc(byte profileId, int selectedId, int oldSelId)
        {
            Ini.SetValue("Profile", "ID", selectedId.ToString());
            if (ProfileSelectedChanged != null)
            {
                ProfileSelectedChanged(profileId, selectedId, oldSelId);
            }
        }
        #endregion

        #region Private methods
        private static IEnumerable<ProfileKeyButtonParam> AllButtons(ProfileBase profile)
        {
            foreach (ProfileKeyButtonParam param in profile.ButtonsParam)
            {
                yield return param;
            }
            foreach (ProfileKeyButtonParam param in profile.FnButtonsParam)
            {
                yield return param;
            }
        }
        #endregion
    }
}
