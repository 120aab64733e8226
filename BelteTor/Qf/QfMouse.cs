using System.Collections.Generic;

namespace BelteTor
{
    /// <summary>
    /// Base of the Qf mice. Each product gives its DPI table (DpiDictionary: register code to DPI),
    /// button labels, the buttons (ButtonKeyIdArray), the key ids its firmware uses (CorrectKeyId)
    /// and the reading of the mouse's button records (QfButtonToWelveren); this class sends the
    /// profile's DPI stages, report rate, sensor switches, LEDs and buttons to the mouse and keeps
    /// them in the profile.
    /// </summary>
    public abstract class QfMouse : QfDevice, IMouse
    {
        #region Private member variables
        #endregion

        #region Constructors
        protected QfMouse(ushort vid, ushort pid) : base(vid, pid)
        {
            DevType = DeviceType.Mouse;
        }

        protected QfMouse(ushort vid, ushort pid, object deviceObject) : base(vid, pid, deviceObject)
        {
            DevType = DeviceType.Mouse;
        }
        #endregion

        #region Properties
        /// <summary> Button label positions (built by InitButtonLabelPosition) </summary>
        public ButtonLablePosition[] LabelPositions { get; set; } = new ButtonLablePosition[0];

        /// <summary> Sensor ranges and supported features </summary>
        public SensorParameter SensorParam { get; set; } = new SensorParameter();

        /// <summary> Temporary DPI state </summary>
        public Queue<bool> IsTemporaryDpi { get; set; } = new Queue<bool>();

        /// <summary> DPI register code to DPI </summary>
        public virtual Dictionary<int, int> DpiDictionary { get { return null; } }

        /// <summary>
        /// Report-rate code to Hz. No Qf file gives it: chosen, the codes of the Jm mice
        /// (USB_SPEED), which share the Qf mice's transport.
        /// </summary>
        public virtual Dictionary<int, int> DictFullSpeed { get; } = new Dictionary<int, int> { { 1, 1000 }, { 2, 500 }, { 4, 250 }, { 8, 125 } };

        /// <summary> One bus speed: its rates stand for the high speed too </summary>
        public virtual Dictionary<int, int> DictHighSpeed { get { return DictFullSpeed; } }

        /// <summary> The button list </summary>
        public virtual ButtonKeyIndex[] ButtonKeyIdArray { get { return null; } }

        /// <summary> The LED sleep time can be set </summary>
        public virtual bool IsLedSleepSupport { get { return true; } }
        #endregion

        #region DPI, report rate and sensor
        /// <summary>
        /// Sends dpiCount stages (an X and a Y value each) as register codes of DpiDictionary, with
        /// activeStage active (counted from 1; the mouse counts from 0). isCustom also keeps them
        /// in the selected profile.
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

        /// <summary> Sends the DPI stages with activeStage active </summary>
        public bool SetDpiActive(byte profileId, byte activeStage, List<int> dpiList, int dpiCount, bool isCustom)
        {
            return SetSensorDpi(profileId, activeStage, dpiList, dpiCount, isCustom);
        }

        /// <summary>
        /// Sets stage (1-based) of the selected profile to dpi, X and Y alike, and sends the stages.
        /// </summary>
        public bool SetStageDpiValue(byte profileId, byte stage, int dpi, bool isCustom)
        {
            return JmMouseCommands.SetStageDpiValue(this, DpiDictionary, SensorParam.Id, profileId, stage, dpi, dpi, isCustom);
        }

        public bool GetReportRate(byte profileId, ref byte speed, ref byte rate)
        {
            return HidDevice.GetReportRate(profileId, ref speed, ref rate);
        }

        /// <summary> Sends the report rate; isCustom also keeps it in the profile </summary>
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

        /// <summary> Sends the profile's DPI stages, report rate and sensor switches (after the profiles are reordered) </summary>
        public override void CheckAndSetSensor(ProfileBase profile)
        {
            ProfileDpiParam dpi = profile.DpiParam;
            SetSensorDpi(profile.ProfileId, dpi.ActiveStage, dpi.DpiValueList, dpi.LevelCount, false);
            SetReportrate(profile.ProfileId, dpi.Speed, dpi.Rate, false);
            if (SensorParam.IsSupportSensorAdjust)
            {
                SetSensorMotionSync(profile, SensorParam.Id, dpi.SensorParam.IsMotionSyncOn);
                SetSensorRippleControl(profile, SensorParam.Id, dpi.SensorParam.IsRippleControlOn);
                SetSensorAngleSnapping(profile, SensorParam.Id, dpi.SensorParam.IsAngleSnappingOn);
            }
        }
        #endregion

        #region LED
        /// <summary> LED region IDs (GetHardWare builds the regions) </summary>
        public virtual byte[] RegionIds { get { return new byte[] { 0 }; } }
        public virtual List<byte> LedRegionType { get; set; } = new List<byte> { 0 };
        public virtual int[] RegionNameLangId { get { return new int[] { 0 }; } }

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

        /// <summary> Sends the profile's LED effects and brightness </summary>
        public override void CheckAndSetLed(ProfileBase profile)
        {
            SetLedEffectByProfile(ObscProfiles.IndexOf(profile));
        }

        public bool SetLedBrigtness(byte profileId, byte ledId, byte level)
        {
            return JmMouseCommands.SetLedBrigtness(this, profileId, ledId, level);
        }
        #endregion

        #region Buttons
        /// <summary>
        /// Converts a profile button (function id and five data bytes, the Welveren form) to the
        /// mouse's record [type, p1, p2, p3] and, for keyboard keys, the key data [length, then
        /// (tag, code, code2) per key]: the reverse of QfButtonToWelveren. False for a function the
        /// mouse does not hold.
        /// </summary>
        public bool WelverenButtonToQf(byte functionId, byte[] data, out byte[] qfData, out byte[] keyData)
        {
            qfData = new byte[4];
            keyData = null;
            switch (functionId)
            {
                case 0x00:
                    break;
                case 0x01:
                    qfData[0] = 0x01;
                    qfData[1] = (byte)(1 << (data[0] - 1));
                    break;
                case 0x13:
                case 0x10:
                case 0x11:
                    qfData[0] = 0x02;
                    qfData[1] = (byte)(functionId == 0x13 ? 1 : functionId == 0x10 ? 2 : 3);
                    break;
                case 0x22:
                    qfData[0] = 0x03;
                    qfData[1] = (byte)(data[0] == 1 ? 2 : 1);
                    break;
                case 0x02:
                    qfData[0] = 0x04;
                    qfData[2] = 2;
                    break;
                case 0x03:
                case 0x05:
                    qfData[0] = 0x04;
                    qfData[1] = data[2];
                    qfData[2] = 1;
                    break;
                case 0x06:
                    qfData[0] = 0x05;
                    keyData = JmMouseCommands.KeysToKeyData(data);
                    break;
                case 0x08:
                    qfData[0] = 0x05;
                    keyData = new byte[] { 0x02, JmMouseCommands.KEY_DATA_CONSUMER, data[1], data[0] };
                    break;
                case 0x0C:
                    qfData[0] = 0x06;
                    qfData[2] = data[2];
                    break;
                case 0x0D:
                    qfData[0] = 0x06;
                    qfData[1] = 0xFE;
                    break;
                case (byte)FunctionIndex.DPI_CYCLE_UP:
                    // The DPI stage switch upwards, as 0x22 with data0 1.
                    qfData[0] = 0x03;
                    qfData[1] = 2;
                    break;
                case (byte)FunctionIndex.MACRO_LOOP:
                    return JmDeviceBase.MacroRecord(1, data, out qfData, out keyData);
                case (byte)FunctionIndex.MACRO_KEYDOWN:
                    return JmDeviceBase.MacroRecord(2, data, out qfData, out keyData);
                case (byte)FunctionIndex.MACRO_KEYUP:
                    return JmDeviceBase.MacroRecord(3, data, out qfData, out keyData);
                case (byte)FunctionIndex.MACRO_PRESSES:
                    return JmDeviceBase.MacroRecord(4, data, out qfData, out keyData);
                case 208:
                case 209:
                case 210:
                    // Run a program, open a file, type a text: the Jm mice's record (chosen, 0x0C).
                    qfData[0] = 0x0C;
                    break;
                case 0x0E:
                    qfData[0] = 0x06;
                    qfData[1] = 0xFD;
                    break;
                case 0x1E:
                    qfData[0] = 0x08;
                    break;
                case 0x1B:
                    qfData[0] = 0x09;
                    break;
                case 0x04:
                    qfData[0] = 0x0B;
                    qfData[1] = (byte)(data[0] == 0xFF ? 2 : 1);
                    break;
                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Reads one button from the mouse's memory records into the Welveren form (keyId from 1;
        /// paramData holds four bytes a button from offset 96, keyData 32 bytes a button).
        /// </summary>
        public abstract void QfButtonToWelveren(int keyId, byte[] paramData, byte[] keyData, byte[] macroData, out byte functionId, out byte[] param);

        /// <summary>
        /// Keeps one button in the current profile's layer, then writes it to its onboard slot. No
        /// file gives a record for the Fn layer: a key of that layer is kept in the profile only.
        /// </summary>
        public override bool SetKeyButtonFunction(KeyButtonParamBase param, bool isSave = false)
        {
            ProfileBase profile = CurrentProfile;
            byte[] data;
            byte[] keyData;
            return profile != null && WelverenButtonToQf(param.FunctionId, param.Data, out data, out keyData)
                && StoreKeyButtonFunction(param) != null && (sel_fn_layer != 0 || SendButton(profile, param.KeyId, data, keyData));
        }

        /// <summary> The current profile takes the default profile's buttons, kept and sent </summary>
        public override bool SetFunctionDefault()
        {
            return SendButtons(TakeKeyFunctions(ProfileDefalut));
        }

        /// <summary> The current profile takes its backup's buttons, kept and sent </summary>
        public override bool SetFunctionBackup()
        {
            return SendButtons(TakeKeyFunctions(CurrentProfileBackup));
        }

        /// <summary> Writes the profile's buttons the mouse holds (those WelverenButtonToQf converts) </summary>
        private bool SendButtons(ProfileBase profile)
        {
            if (profile == null)
            {
                return false;
            }
            bool result = true;
            byte[] data;
            byte[] keyData;
            foreach (ProfileKeyButtonParam item in profile.ButtonsParam)
            {
                if (WelverenButtonToQf(item.FunctionId, item.Data, out data, out keyData))
                {
                    result &= SendButton(profile, item.KeyId, data, keyData);
                }
            }
            return result;
        }

        /// <summary> Writes a button's record (and key data) to the profile's onboard slot </summary>
        private bool SendButton(ProfileBase profile, int buttonId, byte[] data, byte[] keyData)
        {
            int keyId = CorrectKeyId(buttonId);
            bool result = HidDevice.SetButtonAssign(profile.ProfileId, keyId, data);
            if (result && keyData != null)
            {
                result = HidDevice.SetKeyButtonData(profile.ProfileId, keyId, keyData);
            }
            return result;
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

        public KeyButtonUnit GetKeyDefaultFunction(int keyId, int layer)
        {
            return KeyboardKeys.DefaultFunction(this, keyId, layer);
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
    }
}
