using System;
using System.Collections.Generic;
using LangLibrary;
using UsbHidDevice;

namespace BelteTor
{
    /// <summary>
    /// Common layer of the Hy keyboards (HyDevice and HyOHIDDevice): the Hy transport in HidDevice,
    /// the key travel functions read from the layout (HyKeyParams), the key sensitivity, the macro
    /// memory, the LED regions (ILed) and the key and LED tables each product overrides.
    /// LED settings are kept in the current profile's LedParams and sent with CMD_PRGB.
    /// </summary>
    public abstract class HyDeviceBase : DeviceBase
    {
        #region Constants
        /// <summary> Start address of the macro area </summary>
        public const short MACRO_START_ADDRESS = 0;

        /// <summary> Size of one macro (bytes) </summary>
        public const short MACRO_SIZE = 0x100;

        /// <summary> Layout rows / keys per row </summary>
        protected const int LAYOUT_ROWS = 6;
        protected const int LAYOUT_ROW_SIZE = 21;
        #endregion

        #region Member variables
        /// <summary> Travel function of each key (read by ReadLayoutInfo) </summary>
        public List<HyKeyParam> HyKeyParams = new List<HyKeyParam>();

        /// <summary> Travel settings (game type, sensitivity) </summary>
        public HyOHIDTravelProfile HyTravelProfileParam = new HyOHIDTravelProfile();

        private readonly HyUsbHidDevice _hidDevice;
        #endregion

        #region Constructors
        protected HyDeviceBase() : this(new HyUsbHidDevice(), null)
        {
        }

        protected HyDeviceBase(object deviceObject) : this(new HyUsbHidDevice(), deviceObject)
        {
        }

        /// <summary>
        /// hidDevice is the family's transport; when deviceObject is the device path, it is opened on it.
        /// </summary>
        protected HyDeviceBase(HyUsbHidDevice hidDevice, object deviceObject) : base(0, 0, deviceObject)
        {
            DevType = DeviceType.Keyboard;
            _hidDevice = hidDevice;
            base.HidDevice = hidDevice;
            string path = deviceObject as string;
            if (path != null)
            {
                Open(path);
            }
        }
        #endregion

        #region Communication
        /// <summary> The Hy transport; the same object as DeviceBase.HidDevice </summary>
        public new HyUsbHidDevice HidDevice
        {
            get { return _hidDevice; }
        }

        /// <summary> Opens the device path </summary>
        public bool Open(string devicePath)
        {
            DevicePath = devicePath;
            IsActive = _hidDevice.OpenDevice(devicePath, (ushort)HyUsbHidDevice.REPORT_SIZE);
            return IsActive;
        }

        /// <summary> Closes the connection </summary>
        public override void Free()
        {
            base.Free();
            IsActive = false;
        }

        /// <summary> Puts the keyboard back in driver mode (the family's order, HyUsbHidDevice.SetDriverMode) </summary>
        public override bool SetDeviceMode(DeviceMode mode)
        {
            return _hidDevice.SetDriverMode();
        }
        #endregion

        #region Support flags
        /// <summary> Supports the Win key lock </summary>
        public virtual bool IsSuportWinLock { get { return false; } }
        #endregion

        #region Key and LED tables (given by the product)
        public virtual KeyUnit[] KeyUnitArray { get { return null; } }
        public virtual HidKeyParameter[] HidKeyMap { get { return null; } }
        public virtual byte[] RegionIds { get { return null; } }
        public virtual List<byte> LedRegionType { get; set; }
        public virtual int[] MatrixIds { get { return null; } }
        public virtual LedEffectIndex[] AvsEffect { get { return null; } }
        public virtual byte[] BrightnessLevel { get { return null; } }
        public virtual List<string[,]> LedPathData { get { return null; } }
        public virtual List<byte[]> WaveLevelList { get { return null; } }
        public virtual List<byte[]> WaterfalllList { get { return null; } }
        public virtual int[] LapMatrix { get { return null; } }
        public virtual byte[][] LedEffects { get { return null; } }
        public virtual int[] RegionNameLangId { get { return null; } }
        #endregion

        #region Travel
        /// <summary> Key sensitivity (read by GetDeviceSensitivity) </summary>
        public HyKeySensitivity KeySensitivities { get; set; } = new HyKeySensitivity();

        /// <summary> Travel step (mm) </summary>
        public virtual double TravelStep { get { return 0.1; } }

        /// <summary>
        /// No file gives the Hy travel ranges: the trigger range is the one SetDksTravelDlg falls back
        /// on (0.1-4.0 mm), the RT range (press, release) the 0.1-2.0 mm pageTravelPerformance
        /// describes; chosen.
        /// </summary>
        protected static readonly double[] DEFAULT_TRAVEL = { 0.1, 4.0 };
        protected static readonly double[] DEFAULT_RT_TRAVEL = { 0.1, 2.0 };

        /// <summary> Travel range [min, max] (mm) </summary>
        public virtual double[] TravelArray { get { return DEFAULT_TRAVEL; } }
        public virtual double[] PressTravel { get { return DEFAULT_RT_TRAVEL; } }
        public virtual double[] ReleaseTravel { get { return DEFAULT_RT_TRAVEL; } }

        /// <summary>
        /// Default travel (mm) in the order PageRTOHIDV2 reads it: trigger, RT press, RT release.
        /// No file gives it: the trigger is the Tg keyboards' 1.2 mm (TK5990117RT), the RT the
        /// 0.5 mm pageTravelPerformance describes; chosen.
        /// </summary>
        public virtual double[] DefaultSensitivities { get { return new double[] { 1.2, 0.5, 0.5 }; } }

        /// <summary> Reads the key sensitivity from the device </summary>
        public bool GetDeviceSensitivity()
        {
            short ticks = 0;
            byte dBi = 0, dt_dB = 0, dt_RdB = 0, db1 = 0, db2 = 0, db3 = 0;
            bool ret = _hidDevice.GetDbFunction(ref ticks, ref dBi, ref dt_dB, ref dt_RdB, ref db1, ref db2, ref db3);
            if (ret)
            {
                KeySensitivities = new HyKeySensitivity
                {
                    Ticks = ticks, Dbi = dBi, Dt_dB = dt_dB, Dt_RdB = dt_RdB, Db1 = db1, Db2 = db2, Db3 = db3
                };
            }
            return ret;
        }

        /// <summary> Writes the key sensitivity to the device </summary>
        public bool SetDeviceSensitivity()
        {
            HyKeySensitivity s = KeySensitivities;
            return _hidDevice.SetDbFunction(s.Ticks, s.Dbi, s.Dt_dB, s.Dt_RdB, s.Db1, s.Db2, s.Db3);
        }

        /// <summary>
        /// Reads the travel function of every key from the layout LAYOUT_MODE into keyParams: one
        /// entry per key of the key list (the default profile's keys, whose order the profiles and
        /// ObscKeyButtons keep), in its order, with the function at the key's place. On a failed
        /// read keyParams stays as it was.
        /// </summary>
        public bool ReadLayoutInfo(ref List<HyKeyParam> keyParams)
        {
            byte[] modes = new byte[LAYOUT_ROWS * LAYOUT_ROW_SIZE];
            if (!ReadLayout((byte)HyUsbHidDevice.LayoutIndex.LAYOUT_MODE, (key, value) => modes[key] = value))
            {
                return false;
            }
            List<HyKeyParam> list = ProfileDefalut.ButtonsParam.ConvertAll(key => new HyKeyParam { KeyId = (byte)key.KeyId, FunctionId = (HyKeyTravelFunctionIndex)modes[GetMatrixId(key.KeyId)] });
            // Keys already read keep their objects and travel values; only the function is new.
            if (keyParams.Count == list.Count)
                for (int i = 0; i < list.Count; i++) keyParams[i].FunctionId = list[i].FunctionId;
            else
                keyParams = list;
            return true;
        }

        /// <summary> Writes a key's function (2 bytes) to the device </summary>
        public bool SetKeyFunction(byte key, byte[] paramData)
        {
            return _hidDevice.SetKeyFunction(key, paramData);
        }

        public bool GetTdksFunction(byte key, out byte[] paramData)
        {
            return _hidDevice.GetTdksFunction(key, out paramData);
        }

        public bool SetTdksFunction(byte key, byte[] paramData)
        {
            return _hidDevice.SetTdksFunction(key, paramData);
        }

        public bool GetMtFunction(byte key, out byte[] paramData)
        {
            return _hidDevice.GetMtFunction(key, out paramData);
        }

        public bool SetMtFunction(byte key, byte[] paramData)
        {
            return _hidDevice.SetMtFunction(key, paramData);
        }

        public bool GetTglFunction(byte key, out byte[] paramData)
        {
            return _hidDevice.GetTglFunction(key, out paramData);
        }

        public bool SetTglFunction(byte key, byte[] paramData)
        {
            return _hidDevice.SetTglFunction(key, paramData);
        }
        #endregion

        #region Macros
        /// <summary> Macro number from a macro address </summary>
        public int MacroAdreesToIndex(short address)
        {
            return (address - MACRO_START_ADDRESS) / MACRO_SIZE;
        }

        /// <summary> Address from a macro number </summary>
        public short MacroIndexToAddress(int index)
        {
            return (short)(MACRO_START_ADDRESS + index * MACRO_SIZE);
        }

        /// <summary> Macro name from a macro address (looked up by TheId in ObscMacroInfo, empty when none) </summary>
        public string MacroAdreesToName(short address)
        {
            int theId = MacroAdreesToIndex(address);
            foreach (MacroInfo info in ObscMacroInfo)
            {
                if (info.TheId == theId)
                {
                    return info.Name;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Writes the events of a macro (MacroBase, ended by 0x00) to its place in the keyboard's
        /// macro memory (MacroIndexToAddress(TheId), MACRO_SIZE bytes), in reports of up to 14
        /// units of 4 bytes.
        /// </summary>
        public bool WriteMacro(MacroPackage package)
        {
            List<byte> data = new List<byte>();
            foreach (MacroData md in package.macroData)
            {
                data.AddRange(MacroBase.MacroDataToBytes(md));
            }
            data.Add(0x00);
            while (data.Count % 4 != 0)
            {
                data.Add(0x00);
            }
            if (data.Count > MACRO_SIZE)
            {
                return false;
            }
            short address = MacroIndexToAddress(package.macroInfo.TheId);
            for (int i = 0; i < data.Count; i += 56)
            {
                byte[] chunk = data.GetRange(i, Math.Min(56, data.Count - i)).ToArray();
                if (!_hidDevice.WriteMarco((short)(address + i), (byte)(chunk.Length / 4), chunk))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Saves the device's settings, macros included, to its memory (ORDER_SAVE_USER), so a
        /// following reload does not drop them.
        /// </summary>
        public bool SaveMacros()
        {
            return _hidDevice.SaveMemorryConfig();
        }
        #endregion

        #region LED
        public bool SetLedEffect(byte regionId, byte effectId, byte flag, byte speed, List<byte> colorList, bool setCmd)
        {
            return SetLedEffect(regionId, effectId, flag, speed, colorList, false, setCmd);
        }

        /// <summary>
        /// Stores the effect in the current profile's LED region regionId and, with setCmd, sends
        /// the region to the device.
        /// </summary>
        public bool SetLedEffect(byte regionId, byte effectId, byte flag, byte speed, List<byte> colorList, bool isRandow, bool setCmd)
        {
            ProfileLedParam param = FindLedParam(CurrentProfile, regionId);
            if (param == null)
            {
                return false;
            }
            param.ActiveEffect = effectId;
            param.Flag = flag;
            param.Speed = speed;
            param.IsRandom = isRandow;
            if (colorList != null)
            {
                param.ColorList = new List<byte>(colorList);
                // The device takes the palette (HyLed.Colors, four bytes a colour). Each colour's
                // R, G, B (ColorList) fills bytes 1-3 of its four, the bytes PageLedHy and
                // PageLedHyOHID read back into ColorList (they drop byte 0).
                for (int i = 0; i < colorList.Count / 3 && i * 4 + 4 <= param.HyLed.Colors.Length; i++)
                {
                    colorList.CopyTo(i * 3, param.HyLed.Colors, i * 4 + 1, 3);
                }
            }
            return !setCmd || SendLedParam(CurrentProfile.ProfileId, param);
        }

        /// <summary> Sends LED region selectedId of the selected profile to the device </summary>
        public bool SetLedEffectByProfile(int selectedId)
        {
            ProfileBase profile = CurrentProfile;
            if (profile == null || selectedId < 0 || selectedId >= profile.LedParams.Count)
            {
                return false;
            }
            return SendLedParam(profile.ProfileId, profile.LedParams[selectedId]);
        }

        /// <summary> Sets the brightness and sends it to the device </summary>
        public bool SetLedBrigtness(byte profileId, byte ledId, byte level)
        {
            return SaveBrightnessParam(profileId, ledId, level) && SendLedParam(profileId, FindLedParam(CurrentProfile, ledId));
        }

        /// <summary> Selection index of a region ID (order of the profile's LedParams) </summary>
        public override int RegionIdToSelectedId(byte regionId)
        {
            ProfileBase profile = CurrentProfile;
            return profile == null ? -1 : profile.LedParams.FindIndex(p => p.RegionId == regionId);
        }

        /// <summary> Region ID of a selection index </summary>
        public override byte SelectedIdToRegionId(int selectedId)
        {
            return CurrentProfile.LedParams[selectedId].RegionId;
        }

        /// <summary> Sends an LED region's settings with CMD_PRGB </summary>
        protected bool SendLedParam(byte profileId, ProfileLedParam param)
        {
            HyLedParam led = param.HyLed;
            return _hidDevice.SetLedEffect(profileId, param.RegionId, param.ActiveEffect, led.ControlByte, param.Brightness, param.Speed, led.SleepTime, led.BackColor, led.Colors);
        }

        /// <summary> Reads the effect and brightness of an LED (ledId, e.g. the side LED) from the device </summary>
        public bool GetSideLedEffce(byte profileId, byte ledId, ref byte effectId, ref byte brightness)
        {
            byte control = 0, speed = 0, sleepTime = 0;
            byte[] backColor = new byte[4];
            byte[] colors = new byte[32];
            return _hidDevice.GetLedEffect(profileId, ledId, ref effectId, ref control, ref brightness, ref speed, ref sleepTime, ref backColor, ref colors);
        }

        /// <summary> Reads an LED region's settings from the device </summary>
        protected bool ReadLedParam(byte profileId, ProfileLedParam param)
        {
            byte efxId = 0, control = 0, brightness = 0, speed = 0, sleepTime = 0;
            byte[] backColor = new byte[4];
            byte[] colors = new byte[32];
            bool ret = _hidDevice.GetLedEffect(profileId, param.RegionId, ref efxId, ref control, ref brightness, ref speed, ref sleepTime, ref backColor, ref colors);
            if (ret)
            {
                param.ActiveEffect = efxId;
                param.Brightness = brightness;
                param.Speed = speed;
                param.HyLed.ControlByte = control;
                param.HyLed.SleepTime = sleepTime;
                param.HyLed.BackColor = backColor;
                param.HyLed.Colors = colors;
            }
            return ret;
        }
        #endregion

        #region Reading the LEDs
        /// <summary> Reads the settings of each LED region of a profile from the device (stops at the first failure) </summary>
        public bool ReadLedParams(byte profileId, List<ProfileLedParam> ledParams)
        {
            foreach (ProfileLedParam param in ledParams)
            {
                if (!ReadLedParam(profileId, param))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The LED regions (RegionList) are the default profile's LED params, in their order, so
        /// RegionList[i] stands for LedParams[i] (RegionIdToSelectedId). No file gives a Hy region's
        /// effect list or name: the list stays empty and the region is named Backlight. A product
        /// without a key table first takes its keys from the keyboard (TakeLayoutKeys).
        /// </summary>
        public override bool GetHardWare()
        {
            if (ProfileDefalut.ButtonsParam.Count == 0)
            {
                TakeLayoutKeys();
            }
            RegionList.Clear();
            foreach (ProfileLedParam param in ProfileDefalut.LedParams)
            {
                RegionList.Add(new TgLedRegion { ID = RegionList.Count, LedId = param.RegionId, NameId = (int)LangKey.Backlight });
            }
            return true;
        }
        #endregion

        #region Keys of the products without a key table
        /// <summary>
        /// The default profile of a product without a key table takes its keys from the keyboard,
        /// as the Tg keyboards take theirs from Key ID List: a key is a layout place (its key id,
        /// row * LAYOUT_ROW_SIZE + column) whose byte in layout LAYOUT_FN0 is not 0, with that HID
        /// usage in its normal layer and the place's LAYOUT_FN1 byte in its Fn layer (function 6).
        /// No file gives what these rows hold: the usage of the place's key in the layer is chosen.
        /// The first read is kept in the device's settings (Keys, Layout), so keys changed later
        /// do not become the default.
        /// </summary>
        private void TakeLayoutKeys()
        {
            int count = LAYOUT_ROWS * LAYOUT_ROW_SIZE;
            string kept = Ini.GetValue("Keys", "Layout", string.Empty);
            byte[] codes = kept.Length > 0 ? Array.ConvertAll(kept.Split('-'), s => Convert.ToByte(s, 16)) : new byte[count * 2];
            if (kept.Length == 0)
            {
                if (!ReadLayout((byte)HyUsbHidDevice.LayoutIndex.LAYOUT_FN0, (key, value) => codes[key] = value)
                    || !ReadLayout((byte)HyUsbHidDevice.LayoutIndex.LAYOUT_FN1, (key, value) => codes[count + key] = value))
                {
                    return;
                }
                Ini.SetValue("Keys", "Layout", BitConverter.ToString(codes));
            }
            for (int key = 0; key < count; key++)
            {
                if (codes[key] != 0)
                {
                    ProfileDefalut.ButtonsParam.Add(new ProfileKeyButtonParam(key, (byte)HyKeyboardTravelProfile.KeyMacroType.KeyMain, new byte[] { 0, codes[key], 0, 0, 0 }));
                    ProfileDefalut.FnButtonsParam.Add(new ProfileKeyButtonParam(key, (byte)HyKeyboardTravelProfile.KeyMacroType.KeyMain, new byte[] { 0, codes[count + key], 0, 0, 0 }));
                }
            }
        }

        /// <summary> Loads the profiles (DeviceBase.GetProfiles); those without keys take the default profile's (TakeDefaultKeys) </summary>
        public override bool GetProfiles()
        {
            bool ret = base.GetProfiles();
            TakeDefaultKeys();
            return ret;
        }

        /// <summary>
        /// The profiles without keys (of a product without a key table) take the keys the default
        /// profile took from the keyboard (TakeLayoutKeys) and are stored.
        /// </summary>
        protected void TakeDefaultKeys()
        {
            bool taken = false;
            foreach (ProfileBase profile in ObscProfiles)
            {
                if (profile.ButtonsParam.Count == 0 && ProfileDefalut.ButtonsParam.Count > 0)
                {
                    CopyKeyFunctions(profile, ProfileDefalut);
                    taken = true;
                }
            }
            if (taken)
            {
                SaveProfiles();
            }
        }
        #endregion

        #region Side LED and Win/Mac (device notifications)
        /// <summary>
        /// The side LED's effect id as read from the device, as the profile's ActiveEffect holds it.
        /// No file gives a separate side-LED numbering: ReadLedParam keeps device ids, so it passes unchanged.
        /// </summary>
        public static byte HySideLedEffectConvertToHyLedEffect(byte sideEffect)
        {
            return sideEffect;
        }

        /// <summary> Win key locked </summary>
        public bool IsWinLock { get; set; }

        /// <summary> Mac mode </summary>
        public bool IsMacMode { get; set; }

        /// <summary> Keeps the Win lock and Mac mode and sets the profile's Mac mode to match </summary>
        public void SetWinMacStatus(bool winLock, bool macMode, ref ProfileBase profile)
        {
            IsWinLock = winLock;
            IsMacMode = macMode;
            profile.IsMacMode = macMode;
        }
        #endregion

        #region Key assignment (key-assignment page)
        /// <summary> Index of the button with key number code in ObscKeyButtons (-1 when absent) </summary>
        public int GetKeyIndex(int code)
        {
            for (int i = 0; i < ObscKeyButtons.Count; i++)
            {
                if (ObscKeyButtons[i].KeyId == code)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Sets MacroAddress of every macro key from its button: a key bound to a macro carries the
        /// macro number in Data[0] (the key-binding pages write it so).
        /// </summary>
        public void UpdateHyKeyMacroParam()
        {
            foreach (HyKeyParam key in HyKeyParams)
            {
                int index = GetKeyIndex(key.KeyId);
                if (key.FunctionId == HyKeyTravelFunctionIndex.Macro && index >= 0 && ObscKeyButtons[index].Data != null)
                {
                    key.MacroAddress = MacroIndexToAddress(ObscKeyButtons[index].Data[0]);
                }
            }
        }
        #endregion

        #region Key functions (HyKeyboard, HyOHIDKeyboard)
        /// <summary>
        /// Puts param into the current profile's layer (sel_fn_layer) at param.ID, keeps the
        /// profile on disk and sends the key to the device's layer (LAYOUT_FN0 / LAYOUT_FN1); a key
        /// bound to a macro (function 12, the macro number in Data[0]) gets the macro layouts
        /// instead. isSave then saves the device memory.
        /// </summary>
        public override bool SetKeyButtonFunction(KeyButtonParamBase param, bool isSave = false)
        {
            ProfileKeyButtonParam button = StoreKeyButtonFunction(param);
            if (button == null)
            {
                return false;
            }
            HyUsbHidDevice.LayoutIndex layout = sel_fn_layer == 0 ? HyUsbHidDevice.LayoutIndex.LAYOUT_FN0 : HyUsbHidDevice.LayoutIndex.LAYOUT_FN1;
            bool ret = SendKey(CurrentProfile, button, layout);
            return isSave ? ret && _hidDevice.SaveMemorryConfig() : ret;
        }

        /// <summary>
        /// Writes a profile to the device: every key of both layers (LAYOUT_FN0 / LAYOUT_FN1), every
        /// LED region, then saves the device memory. Stops at the first failed command.
        /// </summary>
        public bool SetAllConfigByProfile(ProfileBase profile)
        {
            bool ret = SetKeys(profile, profile.ButtonsParam, HyUsbHidDevice.LayoutIndex.LAYOUT_FN0)
                && SetKeys(profile, profile.FnButtonsParam, HyUsbHidDevice.LayoutIndex.LAYOUT_FN1);
            foreach (ProfileLedParam param in profile.LedParams)
            {
                ret = ret && SendLedParam(profile.ProfileId, param);
            }
            return ret && _hidDevice.SaveMemorryConfig();
        }

        /// <summary>
        /// Default key mode: the current profile takes the default profile's keys, is kept on
        /// disk (ObscProfileBackup keeps the custom keys for SetFunctionBackup) and is written to the
        /// device.
        /// </summary>
        public override bool SetFunctionDefault()
        {
            return SetFunctionParam(ProfileDefalut);
        }

        /// <summary> Custom key mode: the current profile takes back the keys of its ObscProfileBackup entry </summary>
        public override bool SetFunctionBackup()
        {
            return SetFunctionParam(CurrentProfileBackup);
        }

        /// <summary>
        /// Profile switch. The Hy command table has no command that selects a profile
        /// (SetProfileActive sends nothing), so the selected profile is written to the keyboard, as
        /// GetProfiles does with a stored profile that differs from the device.
        /// </summary>
        protected override void ProfileSelectedChangedFunc(byte profileId, int selectedId, int oldSelId)
        {
            SetAllConfigByProfile(ObscProfiles[selectedId]);
            base.ProfileSelectedChangedFunc(profileId, selectedId, oldSelId);
        }

        /// <summary>
        /// Device key code of a key function: function 6 is a key (data[0] 0: the HID usage in
        /// data[1]; else one modifier bit: 0xE0-0xE7); any other is no key (0). HyOHIDDeviceBase
        /// maps the other functions.
        /// </summary>
        protected virtual short KeyDataToKeyCode(byte functionId, byte[] data)
        {
            if (functionId != 6)
            {
                return 0;
            }
            if (data[0] == 0)
            {
                return (short)(data[1] & 0xFF);
            }
            for (int bit = 0; bit < 8; bit++)
            {
                if (data[0] == (1 << bit))
                {
                    return (short)(0xE0 + bit);
                }
            }
            return 0;
        }

        private bool SetKeys(ProfileBase profile, List<ProfileKeyButtonParam> keys, HyUsbHidDevice.LayoutIndex layout)
        {
            foreach (ProfileKeyButtonParam key in keys)
            {
                if (!SendKey(profile, key, layout))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary> Sends one key of profile to the device's layer; a key bound to a macro (function 12) gets the macro layouts </summary>
        private bool SendKey(ProfileBase profile, ProfileKeyButtonParam key, HyUsbHidDevice.LayoutIndex layout)
        {
            return key.FunctionId == (byte)HyKeyFunctionIndex.CUSTOMROUTE ? SetKeyMacro((byte)key.KeyId, key.Data[0])
                : _hidDevice.SetKeyAssign(profile.ProfileId, (byte)key.KeyId, (byte)layout, KeyDataToKeyCode(key.FunctionId, key.Data));
        }

        /// <summary>
        /// Binds key to the macro macroIndex: its LAYOUT_MODE takes Macro (which ReadLayoutInfo
        /// reads) and its LAYOUT_MACROA the macro's address (MacroIndexToAddress).
        /// </summary>
        private bool SetKeyMacro(byte key, int macroIndex)
        {
            List<byte> layouts = new List<byte> { (byte)HyUsbHidDevice.LayoutIndex.LAYOUT_MODE, (byte)HyUsbHidDevice.LayoutIndex.LAYOUT_MACROA };
            return SetKeyLayouts(new List<byte> { key, key }, layouts, new List<short> { (short)HyKeyTravelFunctionIndex.Macro, MacroIndexToAddress(macroIndex) });
        }

        /// <summary>
        /// The current profile takes source's key layers only, with the Mac layers of a Hy profile
        /// (TakeKeyFunctions keeps it on disk), and is written to the device; its lighting stays.
        /// </summary>
        private bool SetFunctionParam(ProfileBase source)
        {
            (CurrentProfile as HyKeyboardProfile)?.CopyMacKeys(source);
            ProfileBase profile = TakeKeyFunctions(source);
            return profile != null && SetAllConfigByProfile(profile);
        }
        #endregion

        #region Travel pages (PageStrokeHy / PageStrokeHyOHID / PageVirtualKeyboard* / PageTravelKeyboard)
        /// <summary> Mode of the function-switch key (0: normal, 1: travel mode); the pages update it on device notifications </summary>
        public int TravelMode { get; set; }

        /// <summary> Font size of the key text on the travel page </summary>
        public virtual int TravelFontSize { get { return 12; } }

        /// <summary>
        /// Competitive (quick) mode: bit BITMAP_QUICK (0x10) of the control byte of LED region ledIndex
        /// of the current profile (HyLedParam.ControlByte, CMD_PRGB), as the device holds it. The Hy
        /// keyboards keep one profile, so profileIndex does not change the region.
        /// </summary>
        public bool GetCompetitiveFlag(int ledIndex = 0)
        {
            ProfileLedParam param = CurrentProfile.LedParams[ledIndex];
            return ReadLedParam(CurrentProfile.ProfileId, param) && (param.HyLed.ControlByte & 0x10) != 0;
        }

        public bool SetCompetitiveFlag(int profileIndex, int ledIndex, bool isOn)
        {
            ProfileLedParam param = CurrentProfile.LedParams[ledIndex];
            param.HyLed.ControlByte = (byte)(isOn ? param.HyLed.ControlByte | 0x10 : param.HyLed.ControlByte & ~0x10);
            return SendLedParam(CurrentProfile.ProfileId, param);
        }

        public bool SetCompetitiveFlag(bool isOn)
        {
            return SetCompetitiveFlag(0, 0, isOn);
        }

        /// <summary>
        /// Game preset of the travel page: kept in HyTravelProfileParam and sent in the spare byte Db1 of
        /// the key sensitivity (CMD_dB), which GetDeviceSensitivity reads back. No file gives where the
        /// device keeps the game type: Db1 is chosen.
        /// </summary>
        public bool SetGameMode(ProfileType type)
        {
            HyTravelProfileParam.GmType = type;
            KeySensitivities.Db1 = (byte)type;
            return SetDeviceSensitivity();
        }

        /// <summary> The key travel (LAYOUT_DB0-DB2) has been read </summary>
        private bool _isTravelRead;

        /// <summary>
        /// Labels of the travel page, one per key of the layout (HyKeyParams), showing the travel of the
        /// page (0: normal, 1: single trigger, 2: quick trigger press) in mm; BChecked marks the keys on
        /// quick trigger. Until a read succeeds, a call first reads the keys from the device. No file
        /// gives the Hy key places: keys stand on the 6 x 21 layout grid.
        /// </summary>
        public virtual List<KeyTravelLabelParam> KeyTravelToLabelParam(int pageIndex = 0)
        {
            List<KeyTravelLabelParam> labels = new List<KeyTravelLabelParam>();
            ReadTravelOnce();
            foreach (HyKeyParam param in HyKeyParams)
            {
                param.Global_Travel = KeySensitivities.Dbi;
                short steps = pageIndex == 2 ? param.QuickTriggerPressTravel : param.SingleTriggerTravel != 0 ? param.SingleTriggerTravel : param.Global_Travel;
                labels.Add(new KeyTravelLabelParam
                {
                    ID = labels.Count, KeyId = param.KeyId, Content = GetKeyString(param.KeyId), _deviceBase = this,
                    Left = param.KeyId % LAYOUT_ROW_SIZE * 38 + 16, Top = param.KeyId / LAYOUT_ROW_SIZE * 40 + 60, Width = 34, Height = 34,
                    HyKeyTravelParam = param, BindingType = param.FunctionId, TravelValue = steps * TravelStep,
                    BChecked = param.QuickTriggerPressTravel != 0,
                });
            }
            return labels;
        }

        /// <summary> Text of the keys whose single trigger differs from the global travel </summary>
        public List<string> GetAllChangeKeyString()
        {
            ReadTravelOnce();
            return HyKeyParams.FindAll(p => p.SingleTriggerTravel != 0 && p.SingleTriggerTravel != KeySensitivities.Dbi).ConvertAll(p => GetKeyString(p.KeyId));
        }

        private void ReadTravelOnce()
        {
            _isTravelRead = _isTravelRead || ReloadModeLayout();
        }

        /// <summary> Reads the key functions (LAYOUT_MODE) and travel (LAYOUT_DB0-DB2) from the device again </summary>
        public bool ReloadModeLayout()
        {
            bool ret = ReadLayoutInfo(ref HyKeyParams);
            for (int n = 0; n < 3 && ret; n++)
            {
                int layout = (int)HyUsbHidDevice.LayoutIndex.LAYOUT_DB0 + n;
                ret = ReadLayout((byte)layout, (key, value) => StoreKeyLayout(key, layout, value));
            }
            return ret;
        }

        /// <summary> Reads every row of layout and calls set for each key position </summary>
        protected bool ReadLayout(byte layout, Action<int, byte> set)
        {
            for (int row = 0; row < LAYOUT_ROWS; row += 2)
            {
                byte[] data1 = new byte[LAYOUT_ROW_SIZE];
                byte[] data2 = new byte[LAYOUT_ROW_SIZE];
                if (!_hidDevice.GetLayout(layout, (byte)row, ref data1, layout, (byte)(row + 1), ref data2))
                {
                    return false;
                }
                for (int i = 0; i < LAYOUT_ROW_SIZE; i++)
                {
                    set(row * LAYOUT_ROW_SIZE + i, data1[i]);
                    set((row + 1) * LAYOUT_ROW_SIZE + i, data2[i]);
                }
            }
            return true;
        }

        /// <summary>
        /// SetSingleKey in packets: 4 bytes a key (key, layout, value) after the read/write byte and
        /// before the end mark, so DATA_SIZE holds (DATA_SIZE - 2) / 4 keys a command. What the device
        /// took is kept in HyKeyParams.
        /// </summary>
        protected bool SetKeyLayouts(List<byte> keys, List<byte> layouts, List<short> values)
        {
            int count = (int)(HyUsbHidDevice.DATA_SIZE - 2) / 4;
            for (int i = 0; i < keys.Count; i += count)
            {
                int n = Math.Min(count, keys.Count - i);
                if (!_hidDevice.SetSingleKey(keys.GetRange(i, n).ToArray(), layouts.GetRange(i, n).ToArray(), values.GetRange(i, n).ToArray()))
                {
                    return false;
                }
                for (int k = i; k < i + n; k++)
                {
                    StoreKeyLayout(keys[k], layouts[k], values[k]);
                }
            }
            return true;
        }

        /// <summary> Stores key's value of layout LAYOUT_DB0-DB2 in HyKeyParams </summary>
        private void StoreKeyLayout(int key, int layout, short value)
        {
            HyKeyParam param = HyKeyParams.Find(p => p.KeyId == key);
            if (param == null)
            {
                return;
            }
            int n = layout - (int)HyUsbHidDevice.LayoutIndex.LAYOUT_DB0;
            if (n == 0)
                param.SingleTriggerTravel = param.InitTriggerTravel = value;
            else if (n == 1)
                param.QuickTriggerPressTravel = value;
            else if (n == 2)
                param.QuickTriggerReleaseTravel = value;
            param.WorkMode = (byte)(param.QuickTriggerPressTravel != 0 ? 0x11 : param.SingleTriggerTravel != 0 ? 0x10 : 0);
        }
        #endregion

        #region IKeyboard (implemented by HyKeyboard and HyOHIDKeyboard)
        /// <summary> Pressed keys (indices of ButtonsParam, set by MainWindow's input hook) </summary>
        public bool[] IsPressed { get; } = new bool[256];

        /// <summary> Fn state at the press (indices of ButtonsParam) </summary>
        public bool[] KeyFnState { get; } = new bool[256];

        /// <summary> First press received (to tell it from repeats) </summary>
        public bool[] KeyFirstDown { get; } = new bool[256];

        /// <summary> A Hy key id is its place in the layout (row * LAYOUT_ROW_SIZE + column, where ReadLayoutInfo reads its function) </summary>
        public int GetMatrixId(int keyId)
        {
            return keyId;
        }

        /// <summary> Builds the keys for editing (both layers) and their labels from the selected profile </summary>
        public void GetFunctionParam()
        {
            KeyboardKeys.FillFunctionParam(this, KeyParamToKeyLabelParam);
        }

        public void RefreshFunctionParam()
        {
            GetFunctionParam();
        }

        public KeyButtonUnit GetKeyDefaultFunction(int keyId, int layer)
        {
            return KeyboardKeys.DefaultFunction(this, keyId, layer);
        }

        /// <summary> Label of each key (same order, at the KeyUnitArray positions) </summary>
        public List<LabelParamBase> KeyParamToKeyLabelParam(List<KeyButtonParamBase> keyParams)
        {
            return KeyboardKeys.KeyLabels(this, keyParams, KeyUnitArray);
        }
        #endregion
    }
}
