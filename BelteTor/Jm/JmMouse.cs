using System.Collections.Generic;

namespace BelteTor
{
    /// <summary>
    /// Base of the Jm mice. Each product gives its Cid/Mid, DPI table (DpiDictionary: register code
    /// to DPI), report-rate table (DictFullSpeed: rate code to Hz), button labels and the key ids its
    /// firmware uses (CorrectKeyId); this class sends the profile's DPI stages, report rate, sensor
    /// switches, LEDs and buttons to the mouse through the Jm transport and keeps them in the profile.
    /// Buttons are converted between the profile's (Welveren) form, a function id and five data
    /// bytes, and the mouse's form, four bytes [type, p1, p2, p3] plus the key data of keyboard keys.
    /// </summary>
    public abstract class JmMouse : JmDevice, IMouse
    {
        #region Constants
        /// <summary> Sensor feature of the lift-off distance (the switches 0x01-0x03: JmMouseCommands) </summary>
        protected const byte SENSOR_LIFTED_DISTANCE = 0x04;
        #endregion

        #region Private member variables
        private List<ButtonIdString> _keyStrings = new List<ButtonIdString>();
        #endregion

        #region Constructors
        protected JmMouse()
        {
            InitMouse();
        }

        protected JmMouse(ushort vid, ushort pid) : base(vid, pid)
        {
            InitMouse();
        }

        protected JmMouse(ushort vid, ushort pid, object deviceObject) : base(vid, pid, deviceObject)
        {
            InitMouse();
        }
        #endregion

        #region Properties
        /// <summary> Button label positions (built by InitButtonLabelPosition) </summary>
        public ButtonLablePosition[] LabelPositions { get; set; } = new ButtonLablePosition[0];

        /// <summary> Sensor ranges and supported features </summary>
        public SensorParameter SensorParam { get; set; } = new SensorParameter();

        /// <summary> Temporary DPI state </summary>
        public Queue<bool> IsTemporaryDpi { get; set; } = new Queue<bool>();

        public byte BatteryLevel { get; set; }
        public byte BatteryStatus { get; set; }

        /// <summary> The battery is low at or below this level </summary>
        public byte LowLevel { get { return 10; } }

        /// <summary> Shows the sensor adjustment (mice that hide it override this) </summary>
        public virtual bool IsSensorAdjustVisible { get { return true; } }

        /// <summary> Snipe button </summary>
        public virtual bool IsSupportSnipe { get { return false; } }

        /// <summary> Report-rate code to Hz </summary>
        public virtual Dictionary<int, int> DictFullSpeed { get { return null; } }

        /// <summary> The Jm mice have one bus speed: its rates stand for the high speed too </summary>
        public virtual Dictionary<int, int> DictHighSpeed { get { return DictFullSpeed; } }

        /// <summary> DPI register code to DPI </summary>
        public virtual Dictionary<int, int> DpiDictionary { get { return null; } }

        /// <summary> The button list </summary>
        public virtual ButtonKeyIndex[] ButtonKeyIdArray { get { return null; } }
        #endregion

        #region DPI, report rate and sensor
        /// <summary>
        /// Sends dpiCount stages (an X and a Y value each) as register codes of DpiDictionary, with
        /// activeStage active (counted from 1; the mouse counts from 0). isCustom also keeps them in
        /// the selected profile.
        /// </summary>
        public bool SetSensorDpi(byte profileId, byte activeStage, List<int> dpiLlist, int dpiCount, bool isCustom = true)
        {
            return JmMouseCommands.SetSensorDpi(this, DpiDictionary, SensorParam.Id, profileId, activeStage, dpiLlist, dpiCount, isCustom);
        }

        /// <summary> Reads the mouse's DPI stages as DPI values </summary>
        public bool GetSensorDpi(byte profileId, byte sensorId, ref byte activeStage, ref List<int> dpiList)
        {
            return JmMouseCommands.GetSensorDpi(this, DpiDictionary, profileId, sensorId, ref activeStage, ref dpiList);
        }

        /// <summary> Sends the selected profile's DPI stages again with activeStage active </summary>
        public bool SetDpiActive(byte profileId, byte activeStage, bool isCustom)
        {
            return JmMouseCommands.SetDpiActive(this, DpiDictionary, SensorParam.Id, profileId, activeStage, isCustom);
        }

        /// <summary> Changes the DPI of stage (1-based) and sends the stages </summary>
        public bool SetStageDpiValue(byte profileId, byte stage, int dpiX, int dpiY, bool isCustom)
        {
            return JmMouseCommands.SetStageDpiValue(this, DpiDictionary, SensorParam.Id, profileId, stage, dpiX, dpiY, isCustom);
        }

        public bool SetStageDpiValue(byte profileId, byte stage, int dpi, bool isCustom)
        {
            return SetStageDpiValue(profileId, stage, dpi, dpi, isCustom);
        }

        /// <summary> The mouse's active stage (0-based) </summary>
        public bool GetSensorDpiStage(byte profileId, ref byte stage)
        {
            byte activeStage = 0;
            List<int> dpiList = new List<int>();
            bool result = GetSensorDpi(profileId, SensorParam.Id, ref activeStage, ref dpiList);
            if (result)
            {
                stage = (byte)(activeStage - 1);
            }
            return result;
        }

        public bool GetReportRate(byte profileId, ref byte speed, ref byte rate)
        {
            return HidDevice.GetReportRate(profileId, ref speed, ref rate);
        }

        /// <summary> Reads the selected profile's report rate (on a report-rate notification) </summary>
        public bool GetReportRate(ref byte rate)
        {
            byte speed = 0;
            return GetReportRate(CurrentProfile.ProfileId, ref speed, ref rate);
        }

        /// <summary> Sends the report rate (rate: a DictFullSpeed code); isCustom also keeps it in the profile </summary>
        public bool SetReportrate(byte profileId, byte usb_speed, byte rate, bool isCustom = true)
        {
            return JmMouseCommands.SetReportrate(this, profileId, usb_speed, rate, isCustom);
        }

        public bool SetSensorMotionSync(ProfileBase profile, byte sensorId, bool on)
        {
            return JmMouseCommands.SetSensorSwitch(this, profile, sensorId, JmMouseCommands.SENSOR_MOTION_SYNC, on);
        }

        public bool SetSensorRippleControl(ProfileBase profile, byte sensorId, bool on)
        {
            return JmMouseCommands.SetSensorSwitch(this, profile, sensorId, JmMouseCommands.SENSOR_RIPPLE_CONTROL, on);
        }

        public bool SetSensorAngleSnapping(ProfileBase profile, byte sensorId, bool on)
        {
            return JmMouseCommands.SetSensorSwitch(this, profile, sensorId, JmMouseCommands.SENSOR_ANGLE_SNAPPING, on);
        }
        #endregion

        #region Battery
        public bool GetBattery(ref byte level, ref byte status, ref byte reserved1, ref byte reserved2)
        {
            bool result = HidDevice.GetBattery(ref level, ref status, ref reserved1, ref reserved2);
            if (result)
            {
                BatteryLevel = level;
                BatteryStatus = status;
            }
            return result;
        }

        /// <summary> Time to sleep, in seconds (Power Management / Time to Sleep) </summary>
        public virtual bool SetBatteryTimeToSleep(byte profileId, int time2sleep)
        {
            return HidDevice.SetLedTimeToSleep(profileId, time2sleep);
        }
        #endregion

        #region LED
        public bool SetLedEffect(byte regionId, byte effectId, byte flag, byte speed, List<byte> colorList, bool setCmd)
        {
            return SetLedEffect(regionId, effectId, flag, speed, colorList, false, setCmd);
        }

        /// <summary>
        /// Keeps the effect in the selected profile's LED parameter of regionId; setCmd also sends it.
        /// </summary>
        public bool SetLedEffect(byte regionId, byte effectId, byte flag, byte speed, List<byte> colorList, bool isRandow, bool setCmd)
        {
            return JmMouseCommands.SetLedEffect(this, regionId, effectId, flag, speed, colorList, isRandow, setCmd);
        }

        /// <summary> Sends all the LED settings of the profile </summary>
        public bool SetLedEffectByProfile(int selectedId)
        {
            return JmMouseCommands.SetLedEffectByProfile(this, selectedId);
        }

        public bool SetLedBrigtness(byte profileId, byte ledId, byte level)
        {
            return JmMouseCommands.SetLedBrigtness(this, profileId, ledId, level);
        }
        #endregion

        #region Buttons
        /// <summary>
        /// Converts a profile button (function id and five data bytes, the Welveren form) to the
        /// mouse's assignment [type, p1, p2, p3] and, for keyboard keys, the key data
        /// [count, then (kind, code, code2) per key] sent with SetKeyButtonData. jmKeyId is the
        /// firmware's key id (CorrectKeyId). False for a function the mouse does not hold.
        /// </summary>
        public bool WelverenButtonToJm(byte functionId, byte[] data, int keyId, out byte[] jmData, out byte[] tempBuffer, out int jmKeyId)
        {
            jmData = new byte[4];
            tempBuffer = null;
            jmKeyId = CorrectKeyId(keyId);
            switch (functionId)
            {
                case 0x00:
                    break;
                case 0x01:
                    jmData[0] = 0x01;
                    jmData[1] = (byte)(1 << (data[0] - 1));
                    break;
                case 0x13:
                case 0x10:
                case 0x11:
                    jmData[0] = 0x02;
                    jmData[1] = (byte)(functionId == 0x13 ? 1 : functionId == 0x10 ? 2 : 3);
                    break;
                case 0x22:
                    jmData[0] = 0x03;
                    jmData[1] = (byte)(data[0] == 1 ? 2 : 1);
                    break;
                case 0x02:
                    jmData[0] = 0x04;
                    jmData[2] = 2;
                    break;
                case 0xE4:
                    jmData[0] = 0x04;
                    jmData[2] = 3;
                    break;
                case 0x03:
                case 0x05:
                    jmData[0] = 0x04;
                    jmData[1] = data[2];
                    jmData[2] = 1;
                    break;
                case 0x06:
                    jmData[0] = 0x05;
                    tempBuffer = JmMouseCommands.KeysToKeyData(data);
                    break;
                case 0x08:
                    jmData[0] = 0x05;
                    tempBuffer = new byte[] { 0x02, JmMouseCommands.KEY_DATA_CONSUMER, data[1], data[0] };
                    break;
                case 0x0C:
                    jmData[0] = 0x06;
                    jmData[2] = data[2];
                    break;
                case 0x0D:
                case (byte)FunctionIndex.KeyDpiUp:
                    jmData[0] = 0x06;
                    jmData[1] = 254;
                    break;
                case 0x0E:
                case (byte)FunctionIndex.KeyDpiDown:
                    jmData[0] = 0x06;
                    jmData[1] = 253;
                    break;
                case (byte)FunctionIndex.KeyDpiCycle:
                    // The DPI stage switch upwards, as 0x22 with data0 1.
                    jmData[0] = 0x03;
                    jmData[1] = 2;
                    break;
                case (byte)FunctionIndex.KeyDpiSet:
                    // The snipe key (data0: its DPI code). No file gives it: chosen, the DPI record
                    // with 0xFC, the free value beside DPI up (0xFE) and down (0xFD), and the code.
                    jmData[0] = 0x06;
                    jmData[1] = 0xFC;
                    jmData[2] = data[0];
                    break;
                case (byte)FunctionIndex.LoopMacro:
                    return MacroRecord(1, data, out jmData, out tempBuffer);
                case (byte)FunctionIndex.LoopMacroPressKeyEnd:
                    return MacroRecord(2, data, out jmData, out tempBuffer);
                case (byte)FunctionIndex.LoopMacroReleaseKeyEnd:
                    return MacroRecord(3, data, out jmData, out tempBuffer);
                case (byte)FunctionIndex.PressKeyPlayMacro:
                    return MacroRecord(4, data, out jmData, out tempBuffer);
                case 208:
                case 209:
                case 210:
                    // Run a program, open a file, type a text: the driver does it when the mouse
                    // reports the key press. No file gives the record: chosen, 0x0C, the free type
                    // after 0x0B.
                    jmData[0] = 0x0C;
                    break;
                case 0xD4:
                    jmData[0] = 0x07;
                    break;
                case 0x1E:
                    jmData[0] = 0x08;
                    break;
                case 0x1B:
                    jmData[0] = 0x09;
                    break;
                case 0x16:
                    jmData[0] = 0x0A;
                    break;
                case 0x04:
                    jmData[0] = 0x0B;
                    jmData[1] = (byte)(data[0] == 255 ? 2 : 1);
                    break;
                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Reads the button of keyId from the mouse's memory records (paramData: four bytes a button
        /// from offset 96, keyData: 32 bytes a button) into the Welveren form (the product implements it)
        /// </summary>
        public virtual void JmButtonToWelveren(int keyId, byte[] paramData, byte[] keyData, byte[] macroData, out byte functionId, out byte[] param)
        {
            functionId = 0;
            param = null;
        }

        /// <summary>
        /// Writes the profile's buttons whose assignment differs from the mouse's, then the
        /// product's special keys (SetKeyButtonDefaultSpecial).
        /// </summary>
        public bool SetKeyButtonDefault(ProfileBase profile)
        {
            bool result = true;
            byte[] data;
            byte[] tempBuffer;
            byte[] oldData;
            int keyId;
            foreach (ProfileKeyButtonParam item in profile.ButtonsParam)
            {
                if (!WelverenButtonToJm(item.FunctionId, item.Data, item.KeyId, out data, out tempBuffer, out keyId))
                {
                    continue;
                }
                if (HidDevice.GetButtonAssign(profile.ProfileId, keyId, out oldData) && EqualsBytes(oldData, data) && tempBuffer == null)
                {
                    continue;
                }
                result = HidDevice.SetButtonAssign(profile.ProfileId, keyId, data);
                if (result && tempBuffer != null)
                {
                    result = HidDevice.SetKeyButtonData(profile.ProfileId, keyId, tempBuffer);
                }
                if (!result)
                {
                    return false;
                }
            }
            return SetKeyButtonDefaultSpecial(profile);
        }

        /// <summary> The product's special keys (products that have them override this) </summary>
        public virtual bool SetKeyButtonDefaultSpecial(ProfileBase profile)
        {
            return true;
        }

        /// <summary>
        /// Keeps one button in the current profile's layer, then writes it. No file gives a Jm
        /// record for the Fn layer: a key of that layer is kept in the profile only, never sent.
        /// </summary>
        public override bool SetKeyButtonFunction(KeyButtonParamBase param, bool isSave = false)
        {
            byte[] data;
            byte[] tempBuffer;
            int keyId;
            ProfileBase profile = CurrentProfile;
            if (profile == null || !WelverenButtonToJm(param.FunctionId, param.Data, param.KeyId, out data, out tempBuffer, out keyId) || StoreKeyButtonFunction(param) == null)
            {
                return false;
            }
            if (sel_fn_layer != 0)
            {
                return true;
            }
            bool result = HidDevice.SetButtonAssign(profile.ProfileId, keyId, data);
            if (result && tempBuffer != null)
            {
                result = HidDevice.SetKeyButtonData(profile.ProfileId, keyId, tempBuffer);
            }
            return result;
        }

        /// <summary> The current profile takes the default profile's buttons, kept and sent </summary>
        public override bool SetFunctionDefault()
        {
            ProfileBase profile = TakeKeyFunctions(ProfileDefalut);
            return profile != null && SetKeyButtonDefault(profile);
        }

        /// <summary> The current profile takes its backup's buttons, kept and sent </summary>
        public override bool SetFunctionBackup()
        {
            ProfileBase profile = TakeKeyFunctions(CurrentProfileBackup);
            return profile != null && SetKeyButtonDefault(profile);
        }

        /// <summary> Key function of the default profile (layer 0: normal, 1: Fn); null when there is none </summary>
        public KeyButtonUnit GetKeyDefaultFunction(int keyId, int layer)
        {
            return KeyboardKeys.DefaultFunction(this, keyId, layer);
        }

        #region IMouse
        /// <summary> Pressed buttons (ButtonsParam index; set by MainWindow's input hook) </summary>
        public bool[] IsPressed { get; } = new bool[256];

        /// <summary> Fn state at the press (ButtonsParam index) </summary>
        public bool[] KeyFnState { get; } = new bool[256];

        /// <summary> Place of the button with key id code in the current profile's ButtonsParam (-1 when none) </summary>
        public int GetKeyIndex(int code)
        {
            return CurrentProfile == null ? -1 : CurrentProfile.ButtonsParam.FindIndex(p => p.KeyId == code);
        }

        /// <summary> Builds the editor buttons (both layers) and their labels from the current profile </summary>
        public void GetFunctionParam()
        {
            MouseButtonSet.FillFunctionParam(this);
        }

        public void RefreshFunctionParam()
        {
            GetFunctionParam();
        }

        /// <summary> Labels (place, text, state) of the buttons that have a place in LabelPositions </summary>
        public List<ButtonLabelParam> ButtonParamToButtonLabelParam(List<KeyButtonParamBase> buttonParams)
        {
            return MouseButtonSet.Labels(this, LabelPositions, buttonParams);
        }

        /// <summary> Enables or disables labels for the current profile (a product overrides it) </summary>
        public virtual void CheckButtonLabelParams()
        {
        }
        #endregion

        /// <summary> Sets the name of keyId to language string langId </summary>
        public void SetKeyString(int keyId, int langId)
        {
            _keyStrings.RemoveAll(item => item.KeyId == keyId);
            _keyStrings.Add(new ButtonIdString(keyId, langId));
        }

        public override string GetKeyString(int keyId)
        {
            ButtonIdString item = _keyStrings.Find(s => s.KeyId == keyId);
            return item == null ? base.GetKeyString(keyId) : GetLanguageString(item.LangId);
        }

        protected static bool EqualsBytes(byte[] a, byte[] b)
        {
            if (a == null || b == null || a.Length != b.Length)
            {
                return a == b;
            }
            for (int i = 0; i < a.Length; i++)
            {
                if (a[i] != b[i])
                {
                    return false;
                }
            }
            return true;
        }
        #endregion

        #region Profiles
        /// <summary>
        /// Sends everything of the profile but its buttons: DPI stages, report rate, sensor switches,
        /// response time and LEDs.
        /// </summary>
        public bool SetParamWithoutKeyButton(ProfileBase profile)
        {
            ProfileDpiParam dpi = profile.DpiParam;
            bool result = SetSensorDpi(profile.ProfileId, dpi.ActiveStage, dpi.DpiValueList, dpi.LevelCount, false)
                && HidDevice.SetDevicePollingRate(profile.ProfileId, dpi.Speed, dpi.Rate);
            if (SensorParam.IsSupportLifted)
            {
                result &= HidDevice.SetSensorFeature(profile.ProfileId, SensorParam.Id, SENSOR_LIFTED_DISTANCE, dpi.SensorParam.LiftedDistance);
            }
            if (SensorParam.IsSupportSensorAdjust)
            {
                result &= SetSensorMotionSync(profile, SensorParam.Id, dpi.SensorParam.IsMotionSyncOn)
                    && SetSensorRippleControl(profile, SensorParam.Id, dpi.SensorParam.IsRippleControlOn)
                    && SetSensorAngleSnapping(profile, SensorParam.Id, dpi.SensorParam.IsAngleSnappingOn);
            }
            if (IsSupportResponseTime)
            {
                result &= HidDevice.SetResponseTime(profile.ProfileId, profile.KeyResponseTime);
            }
            foreach (ProfileLedParam param in profile.LedParams)
            {
                result &= HidDevice.SetLedEffect(profile.ProfileId, param.RegionId, param.ActiveEffect, param.Flag, param.Speed, param.ColorList);
            }
            return result;
        }

        /// <summary> Saves the on-board profile to a file </summary>
        public void SaveMemorryProfileFunction(ProfileBase profile)
        {
            BackupHarddiskProfile(profile.ID, profile);
        }

        /// <summary> Makes profileId the mouse's active profile (saveProfileId is the current one) </summary>
        public bool SetProfileActive(byte profileId, byte saveProfileId)
        {
            return profileId == saveProfileId || HidDevice.SetProfileActive(profileId);
        }

        /// <summary>
        /// Builds profile selId from the mouse's slot profileId: the defaults with the mouse's DPI
        /// stages and report rate.
        /// </summary>
        public bool GetMemorryProfile(int selId, byte profileId, out ProfileBase profile)
        {
            profile = CreateProfile(selId, profileId, string.Format("Profile {0}", selId), true);
            byte activeStage = 0;
            List<int> dpiList = new List<int>();
            byte speed = 0;
            byte rate = 0;
            if (!GetSensorDpi(profileId, SensorParam.Id, ref activeStage, ref dpiList) || !GetReportRate(profileId, ref speed, ref rate))
            {
                return false;
            }
            profile.DpiParam.ActiveStage = activeStage;
            profile.DpiParam.LevelCount = dpiList.Count / 2;
            profile.DpiParam.DpiValueList = dpiList;
            profile.DpiParam.Speed = speed;
            profile.DpiParam.Rate = rate;
            return true;
        }

        /// <summary> Resets the DPI colours to the defaults </summary>
        public void ResetDPIColor(ProfileBase profile)
        {
            DpiLedParam led = ProfileDefalut.DpiParam.DpiLed;
            profile.DpiParam.DpiLed = new DpiLedParam { Effect = led.Effect, Speed = led.Speed, Brightness = led.Brightness };
        }

        /// <summary> Reads the profiles (mice with on-board memory override this; files by default) </summary>
        public virtual bool GetProfilesJm()
        {
            return base.GetProfiles();
        }

        /// <summary> Loads the profiles, then builds the current one's buttons (ObscKeyButtons) </summary>
        public override bool GetProfiles()
        {
            bool result = GetProfilesJm();
            GetFunctionParam();
            return result;
        }

        /// <summary> Sends the profile's DPI, report rate, sensor, response time and LEDs (SetParamWithoutKeyButton) </summary>
        public override void CheckAndSetSensor(ProfileBase profile)
        {
            SetParamWithoutKeyButton(profile);
        }

        /// <summary> Sends the profile's LED effects and brightness </summary>
        public override void CheckAndSetLed(ProfileBase profile)
        {
            SetLedEffectByProfile(ObscProfiles.IndexOf(profile));
        }

        /// <summary> Reads the key response time (Button Debounce Time) from the mouse </summary>
        public override bool GetKeyResponseTime(ProfileBase profile, ref byte responseTime)
        {
            return HidDevice.GetResponseTime(profile.ProfileId, ref responseTime);
        }

        /// <summary> Sends the key response time and keeps it in the profile </summary>
        public override bool SetKeyResponseTime(ProfileBase profile, byte responseTime)
        {
            if (!HidDevice.SetResponseTime(profile.ProfileId, responseTime))
            {
                return false;
            }
            profile.KeyResponseTime = responseTime;
            BackupHarddiskProfile(profile.ID, profile);
            return true;
        }

        /// <summary> Reads the LED regions of a mouse with LEDs (ILed) from the device </summary>
        public override bool GetHardWare()
        {
            return GetLedRegions();
        }

        /// <summary> Resets the profile to the defaults and writes it to the mouse </summary>
        public override bool ResetProfile(byte profileId)
        {
            foreach (ProfileBase item in ObscProfiles)
            {
                if (item.ProfileId == profileId)
                {
                    return SetKeyButtonDefault(item) && SetParamWithoutKeyButton(item);
                }
            }
            return false;
        }
        #endregion

        #region Protected methods
        /// <summary> Builds the button label positions (the product implements it) </summary>
        protected virtual void InitButtonLabelPosition()
        {
        }

        /// <summary> Converts a profile key ID to the firmware's key ID (also the id of the mouse's key notices) </summary>
        public virtual int CorrectKeyId(int keyId)
        {
            return keyId;
        }

        /// <summary> Support for the lift-off distance and the sensor features </summary>
        protected virtual void GetSensorAttribute(ref bool isSupportLifted, ref bool isSupportSensorFeature)
        {
        }

        /// <summary> Switches the mouse's active profile, then saves and announces the selection </summary>
        protected override void ProfileSelectedChangedFunc(byte profileId, int selectedId, int oldSelId)
        {
            HidDevice.SetProfileActive(profileId);
            base.ProfileSelectedChangedFunc(profileId, selectedId, oldSelId);
        }
        #endregion

        #region Private methods
        private void InitMouse()
        {
            DevType = BelteTor.DeviceType.MOUSE;
            InitButtonLabelPosition();
            GetSensorAttribute(ref SensorParam.IsSupportLifted, ref SensorParam.IsSupportSensorAdjust);
        }
        #endregion

        #region Lift-off distance, sensor mode and sensor sleep
        /// <summary>
        /// Sensor Status features with no name in any file: the free ids after the lifted distance.
        /// </summary>
        protected const byte SENSOR_LP_MODE = 0x05;
        protected const byte SENSOR_SLEEP_TIME = 0x06;

        /// <summary> Sets the profile's lift-off distance and sends it </summary>
        public bool SetSensorLiftedDistance(ProfileBase profile, byte distance)
        {
            profile.DpiParam.SensorParam.LiftedDistance = distance;
            return HidDevice.SetSensorFeature(profile.ProfileId, SensorParam.Id, SENSOR_LIFTED_DISTANCE, distance);
        }

        /// <summary> Sends the power-saving (office) mode and keeps it in the profile </summary>
        public bool SetSensorMode(ProfileBase profile, byte sensorId, bool isLpMode)
        {
            bool result = HidDevice.SetSensorFeature(profile.ProfileId, sensorId, SENSOR_LP_MODE, (byte)(isLpMode ? 1 : 0));
            if (result)
            {
                profile.DpiParam.SensorParam.IsLpMode = isLpMode;
            }
            return result;
        }

        public bool GetSensorMode(ProfileBase profile, byte sensorId, ref bool isLpMode)
        {
            byte value = 0;
            bool result = HidDevice.GetSensorFeature(profile.ProfileId, sensorId, SENSOR_LP_MODE, ref value);
            if (result)
            {
                isLpMode = value == 1;
            }
            return result;
        }

        /// <summary> Sends the sensor sleep time setting (true: e-sports mode) </summary>
        public bool SetSensorSleepTimeEnabled(ProfileBase profile, byte sensorId, bool enabled)
        {
            return HidDevice.SetSensorFeature(profile.ProfileId, sensorId, SENSOR_SLEEP_TIME, (byte)(enabled ? 1 : 0));
        }

        /// <summary> Reads the selected profile's sensor sleep setting from the device </summary>
        public bool GetSensorSleepTimeEnabled(out bool enabled)
        {
            byte value = 0;
            bool result = HidDevice.GetSensorFeature(sel_profile, SensorParam.Id, SENSOR_SLEEP_TIME, ref value);
            enabled = value == 1;
            return result;
        }
        #endregion
    }
}
