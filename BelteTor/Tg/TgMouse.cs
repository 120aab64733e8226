using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace BelteTor
{
    /// <summary>
    /// Base of the Tg mice: DPI stages and report rate (kept in the current profile and sent
    /// through HidDevice), sensor features, battery, the button label positions the product
    /// fills in InitButtonLabelPosition, and the LED tables a product with LEDs overrides.
    /// </summary>
    public abstract class TgMouse : TgDevice, IMouse
    {
        #region Enums
        /// <summary> Button functions (Fn: data0 0x4D) </summary>
        public enum eFunctionIdx : byte
        {
            HidKey = 10,
        }

        /// <summary> data0 of HidKey </summary>
        public enum eModifierKey : byte
        {
            Lanberio = 0x4D,
        }

        /// <summary> KeyIds of the labels </summary>
        public enum ButtonLabeEnum : byte
        {
            ScrollWheelCilck = 3,
            LeftSideButton = 10,
            RightSideButton = 11,
        }
        #endregion

        #region Private member variables
        // Feature numbers of Sensor Status
        private const byte SENSOR_MOTION_SYNC = 0x01;
        private const byte SENSOR_RIPPLE_CONTROL = 0x02;
        private const byte SENSOR_ANGLE_SNAPPING = 0x03;
        private SensorParameter _sensorParam = new SensorParameter();
        private Queue<bool> _isTemporaryDpi = new Queue<bool>();
        private readonly Dictionary<int, int> _keyStrings = new Dictionary<int, int>();
        /// <summary>
        /// A rate code divides the bus rate: code × Hz = 1000 at full speed, and 8000 at high
        /// speed as in the products' own DictHighSpeed tables.
        /// </summary>
        private readonly Dictionary<int, int> _dictFullSpeed = new Dictionary<int, int>
        {
            { 1, 1000 },
            { 2, 500 },
            { 4, 250 },
            { 8, 125 }
        };
        private readonly Dictionary<int, int> _dictHighSpeed = new Dictionary<int, int>
        {
            { 1, 8000 },
            { 2, 4000 },
            { 4, 2000 },
            { 8, 1000 },
            { 16, 500 },
            { 32, 250 },
            { 64, 125 }
        };
        #endregion

        #region Constructors
        protected TgMouse()
        {
            DevType = DeviceType.Mouse;
            InitButtonLabelPosition();
        }

        protected TgMouse(ushort vid, ushort pid) : base(vid, pid)
        {
            DevType = DeviceType.Mouse;
            InitButtonLabelPosition();
        }

        protected TgMouse(ushort vid, ushort pid, object deviceObject) : base(vid, pid, deviceObject)
        {
            DevType = DeviceType.Mouse;
            InitButtonLabelPosition();
        }
        #endregion

        #region Buttons
        /// <summary> Pressed buttons (ButtonsParam index) </summary>
        public bool[] IsPressed { get; } = new bool[256];

        /// <summary> Fn state at the press (ButtonsParam index) </summary>
        public bool[] KeyFnState { get; } = new bool[256];

        /// <summary>
        /// Index in the current profile's ButtonsParam of the button whose input code is code:
        /// the HidKeyMap key with that HID code, else the button whose KeyId is the code; -1 when
        /// there is none.
        /// </summary>
        public int GetKeyIndex(int code)
        {
            ProfileBase profile = CurrentProfile;
            if (profile == null)
            {
                return -1;
            }
            int keyId = code;
            foreach (HidKeyParameter key in HidKeyMap ?? new HidKeyParameter[0])
            {
                if (key.HidCode == code)
                {
                    keyId = key.KeyId;
                }
            }
            return profile.ButtonsParam.FindIndex(param => param.KeyId == keyId);
        }

        /// <summary>
        /// Fills the editor's buttons (both layers) from the current profile, marking those that
        /// differ from the default profile, and their labels; then lets the product adjust the
        /// labels (CheckButtonLabelParams).
        /// </summary>
        public void GetFunctionParam()
        {
            MouseButtonSet.FillFunctionParam(this, (i, p, isCustom, fnLayer) => NewButtonParam(i, p.KeyId, p.FunctionId, p.Data, this, isCustom, fnLayer));
        }

        /// <summary> Rebuilds the buttons and their display from the selected profile (in the same language) </summary>
        public void RefreshFunctionParam()
        {
            GetFunctionParam();
        }

        /// <summary> Labels (place, text, state) of the buttons that have a place in LabelPositions </summary>
        public List<ButtonLabelParam> ButtonParamToButtonLabelParam(List<KeyButtonParamBase> buttonParams)
        {
            return MouseButtonSet.Labels(this, LabelPositions, buttonParams);
        }

        /// <summary> Button label positions (built by InitButtonLabelPosition) </summary>
        public ButtonLablePosition[] LabelPositions { get; protected set; } = new ButtonLablePosition[0];

        /// <summary> Keys of the HID input report </summary>
        public virtual HidKeyParameter[] HidKeyMap
        {
            get { return new HidKeyParameter[0]; }
        }

        /// <summary> Builds the label positions (the product implements it) </summary>
        protected virtual void InitButtonLabelPosition()
        {
        }

        /// <summary> Enables or disables labels for the current profile (the product implements it) </summary>
        public virtual void CheckButtonLabelParams()
        {
        }

        /// <summary> Key function of the default profile (layer 0: normal, others: Fn); null when there is none </summary>
        public KeyButtonUnit GetKeyDefaultFunction(int keyId, int layer)
        {
            return KeyboardKeys.DefaultFunction(this, keyId, layer);
        }

        /// <summary>
        /// Puts param into the current profile's layer (sel_fn_layer) at param.ID, stores the
        /// profile, and for an on-board profile sends the assignment; one the device cannot store
        /// is sent as the button's default.
        /// </summary>
        public override bool SetKeyButtonFunction(KeyButtonParamBase param, bool isSave = false)
        {
            ProfileKeyButtonParam button = StoreKeyButtonFunction(param);
            if (button == null)
            {
                return false;
            }
            ProfileBase profile = CurrentProfile;
            if (!profile.IsOnBoard)
            {
                return true;
            }
            KeyButtonUnit unit = IsUnstorability(param.ToKeyButtonParam(), profile) ? GetKeyDefaultFunction(param.KeyId, sel_fn_layer) : new KeyButtonUnit(param.KeyId, param.FunctionId, param.Data);
            return unit != null && HidDevice.SetButtonAssign(sel_profile, unit.KeyId, sel_fn_layer, unit.FunctionId, unit.Data, unit.Data.Length);
        }

        /// <summary> Creates an editor button (a product returns its own type) </summary>
        public virtual ButtonParam NewButtonParam(int id, int keyId, byte functionId, byte[] param, DeviceBase device, bool isCustom = false, bool fnLayer = false)
        {
            return new ButtonParam(id, keyId, functionId, param, device, isCustom, fnLayer);
        }

        /// <summary> Sets the name of keyId to language string langId </summary>
        public void SetKeyString(int keyId, int langId)
        {
            _keyStrings[keyId] = langId;
        }

        /// <summary> The name set with SetKeyString (empty when none) </summary>
        public override string GetKeyString(int keyId)
        {
            int langId;
            return _keyStrings.TryGetValue(keyId, out langId) ? GetLanguageString(langId) : base.GetKeyString(keyId);
        }
        #endregion

        #region DPI and report rate
        public SensorParameter SensorParam
        {
            get { return _sensorParam; }
            set { _sensorParam = value; }
        }

        /// <summary> Temporary DPI (snipe) state </summary>
        public Queue<bool> IsTemporaryDpi
        {
            get { return _isTemporaryDpi; }
            set { _isTemporaryDpi = value; }
        }

        /// <summary> Report rates at Speed 0 (Rate → Hz) </summary>
        public virtual Dictionary<int, int> DictFullSpeed
        {
            get { return _dictFullSpeed; }
        }

        /// <summary> Report rates at Speed 1 (Rate → Hz) </summary>
        public virtual Dictionary<int, int> DictHighSpeed
        {
            get { return _dictHighSpeed; }
        }

        /// <summary> Uses the high-speed receiver </summary>
        public virtual bool IsHighSpeedDongle
        {
            get { return false; }
        }

        /// <summary>
        /// Reads the mouse's DPI stages (DPI Configure): activeStage (1-based; the mouse counts
        /// from 0) and the X/Y value pairs.
        /// </summary>
        public bool GetSensorDpi(byte profileId, byte sensorId, ref byte activeStage, ref List<int> dpiList)
        {
            ushort[] codes = new ushort[0];
            if (!HidDevice.GetSensorDpi(profileId, sensorId, ref activeStage, ref codes))
            {
                return false;
            }
            activeStage++;
            dpiList = new List<int>();
            foreach (ushort code in codes)
            {
                dpiList.Add(code);
            }
            return true;
        }

        /// <summary>
        /// Sends dpiCount stages (an X and a Y value each, in DPI as DPI Active takes them) with
        /// activeStage active (counted from 1). isCustom also keeps them in the current profile.
        /// </summary>
        public bool SetSensorDpi(byte profileId, byte activeStage, List<int> dpiLlist, int dpiCount, bool isCustom = true)
        {
            ushort[] codes = new ushort[Math.Min(dpiCount * 2, dpiLlist.Count)];
            for (int i = 0; i < codes.Length; i++)
            {
                codes[i] = (ushort)dpiLlist[i];
            }
            bool result = HidDevice.SetSensorDpi(profileId, SensorParam.Id, (byte)(activeStage - 1), codes);
            if (result && isCustom)
            {
                result = SaveSensorDpiParam(activeStage, dpiLlist, dpiCount);
            }
            return result;
        }

        /// <summary> Makes the DPI of stage activeStage (1-based) active </summary>
        public bool SetDpiActive(byte profileId, byte activeStage, bool isCustom)
        {
            ProfileBase profile = CurrentProfile;
            int index = (activeStage - 1) * 2;
            if (profile == null || index < 0 || index + 1 >= profile.DpiParam.DpiValueList.Count)
            {
                return false;
            }
            return SetSensorDpiActive(profileId, profile.DpiParam.DpiValueList[index], profile.DpiParam.DpiValueList[index + 1]);
        }

        /// <summary> Sends the DPI </summary>
        public virtual bool SetSensorDpiActive(byte profileId, int dpiX, int dpiY)
        {
            return HidDevice.SetSensorDpiActive(profileId, SensorParam.Id, dpiX, dpiY);
        }

        /// <summary> Sets the profile's ripple control and sends it </summary>
        public bool SetSensorRippleControl(ProfileBase profile, byte sensorId, bool on)
        {
            profile.DpiParam.SensorParam.IsRippleControlOn = on;
            return SendSensorFeature(profile, sensorId);
        }

        /// <summary> Sets the profile's motion sync and sends it </summary>
        public bool SetSensorMotionSync(ProfileBase profile, byte sensorId, bool on)
        {
            profile.DpiParam.SensorParam.IsMotionSyncOn = on;
            return SendSensorFeature(profile, sensorId);
        }

        /// <summary> Sets the profile's angle snapping and sends it </summary>
        public bool SetSensorAngleSnapping(ProfileBase profile, byte sensorId, bool on)
        {
            profile.DpiParam.SensorParam.IsAngleSnappingOn = on;
            return SendSensorFeature(profile, sensorId);
        }

        /// <summary>
        /// Sends the three sensor features together (Sensor Status, one feature each).
        /// </summary>
        public bool SetSensorFeatureControl(byte profileId, byte sensorId, bool motionSync, bool rippleControl, bool angleSnapping)
        {
            return HidDevice.SetSensorFeature(profileId, sensorId, SENSOR_MOTION_SYNC, (byte)(motionSync ? 1 : 0))
                && HidDevice.SetSensorFeature(profileId, sensorId, SENSOR_RIPPLE_CONTROL, (byte)(rippleControl ? 1 : 0))
                && HidDevice.SetSensorFeature(profileId, sensorId, SENSOR_ANGLE_SNAPPING, (byte)(angleSnapping ? 1 : 0));
        }

        /// <summary>
        /// Sets the sensor Fn mode (Sensor FN Mode), kept in SensorParam once the device takes it.
        /// </summary>
        public bool SetSensorFnMode(byte mode)
        {
            bool result = HidDevice.SetSensorFnMode(SensorParam.Id, mode);
            if (result)
            {
                SensorParam.FnMode = mode;
            }
            return result;
        }

        private bool SendSensorFeature(ProfileBase profile, byte sensorId)
        {
            SensorParameter p = profile.DpiParam.SensorParam;
            return SetSensorFeatureControl(profile.ProfileId, sensorId, p.IsMotionSyncOn, p.IsRippleControlOn, p.IsAngleSnappingOn);
        }

        public bool GetReportRate(byte profileId, ref byte speed, ref byte rate)
        {
            return HidDevice.GetReportRate(profileId, ref speed, ref rate);
        }

        /// <summary> Sends the report rate and stores it when that succeeds </summary>
        public bool SetReportrate(byte profileId, byte usb_speed, byte rate, bool isCustom = true)
        {
            if (!HidDevice.SetDevicePollingRate(profileId, usb_speed, rate))
            {
                return false;
            }
            return SaveReportrateParam(usb_speed, rate);
        }

        /// <summary> Changes the report rate of the current profile </summary>
        public bool SetReportrate(byte rate, byte usb_speed)
        {
            return SetReportrate(sel_profile, usb_speed, rate);
        }
        #endregion

        #region Battery
        public byte BatteryLevel { get; set; }
        public byte BatteryStatus { get; set; }

        /// <summary> The battery is low at or below this level </summary>
        public virtual byte LowLevel
        {
            get { return 20; }
        }

        /// <summary>
        /// Reads the battery (Power Management / Battery Status) and keeps level and status.
        /// </summary>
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
        #endregion

        #region LED
        public virtual List<byte> LedRegionType { get; set; }
        public virtual LedEffectIndex[] AvsEffect { get { return null; } }
        public virtual byte[] BrightnessLevel { get { return null; } }
        public virtual List<string[,]> LedPathData { get { return null; } }
        public virtual List<string[,]> LedPathDataSide { get { return null; } }
        public virtual List<Effect> PathEffect { get { return null; } }
        public virtual List<byte[]> LedEffectOrder { get { return null; } }
        public virtual List<Color[]> WaveColorTabel { get { return null; } }
        public virtual AudiovisualDataParam AudioParam { get { return null; } }

        /// <summary> Draws the virtual LED (software effects) </summary>
        public virtual bool IsSupportMouseVirtualLed
        {
            get { return true; }
        }

        /// <summary> Initializes the region's effect state </summary>
        public virtual bool TurnLedOff(TgLedRegion region)
        {
            region.InitLedDynamicParam();
            return true;
        }

        /// <summary> Initializes the effect state of all regions </summary>
        public virtual bool TurnAllLedOff()
        {
            foreach (TgLedRegion region in RegionList)
            {
                TurnLedOff(region);
            }
            return true;
        }

        public virtual List<Color[]> RaindropColorTabel { get { return null; } }
        public virtual uint[] LightWaveArray { get { return null; } }
        public virtual uint[,] RainbowArray { get { return null; } }
        public virtual int MaxStarlitCount { get { return 0; } }

        /// <summary>
        /// Stores the effect of regionId in the current profile (StoreLedEffect; false when the
        /// profile has no LED setting of the region) and restarts the region's software effect.
        /// setCmd also sends it (LED Effect).
        /// </summary>
        public bool SetLedEffect(byte regionId, byte effectId, byte flag, byte speed, List<byte> colorList, bool setCmd)
        {
            return SetLedEffect(regionId, effectId, flag, speed, colorList, false, setCmd);
        }

        public bool SetLedEffect(byte regionId, byte effectId, byte flag, byte speed, List<byte> colorList, bool isRandow, bool setCmd)
        {
            if (FindLedParam(CurrentProfile, regionId) == null)
            {
                return false;
            }
            StoreLedEffect(regionId, effectId, flag, speed, colorList, isRandow);
            int selId = RegionIdToSelectedId(regionId);
            if (selId >= 0)
            {
                TurnLedOff(RegionList[selId]);
            }
            return !setCmd || HidDevice.SetLedEffect(CurrentProfile.ProfileId, regionId, effectId, flag, speed, colorList);
        }

        /// <summary> Sets the brightness of the selectedId-th profile on all regions </summary>
        public bool SetLedEffectByProfile(int selectedId)
        {
            bool result = true;
            foreach (ProfileLedParam param in ObscProfiles[selectedId].LedParams)
            {
                result &= SetLedBrigtness(ObscProfiles[selectedId].ProfileId, param.RegionId, param.Brightness);
            }
            return result;
        }

        /// <summary>
        /// LedController's frame: a mouse with a virtual LED sends the region's frame
        /// (SetHidLedFrame); one without draws nothing.
        /// </summary>
        public bool SetLedFrame(DeviceBase device, int regionSortId, int interval, object obj)
        {
            if (!IsSupportMouseVirtualLed || regionSortId < 0 || regionSortId >= RegionList.Count)
            {
                return false;
            }
            TgLedRegion region = RegionList[regionSortId];
            return SetHidLedFrame(region.LedId, region.LedFramMatrix, region.MatrixX, region.MatrixY);
        }

        /// <summary> Reads the LED regions (DeviceBase.GetLedRegions) </summary>
        public override bool GetHardWare()
        {
            return GetLedRegions();
        }

        /// <summary>
        /// Reads profile selId from the device: its buttons (Button ID List) as ReadMemorryProfile
        /// does, and the DPI stages of a mouse with DPI (IDpi); a default profile without buttons
        /// takes the buttons and stages (TakeDefaultKeys).
        /// </summary>
        public override bool GetMemorryProfile(int selId, out ProfileBase profile)
        {
            byte[] ids = new byte[256];
            uint count = HidDevice.GetButtonIdList(ref ids, ids.Length);
            bool ret = ReadMemorryProfile(selId, (int)count, ids, out profile);
            if (ret && this is IDpi)
            {
                byte stage = 0;
                List<int> dpiList = new List<int>();
                ret = GetSensorDpi(profile.ProfileId, SensorParam.Id, ref stage, ref dpiList);
                if (ret)
                {
                    profile.DpiParam.ActiveStage = stage;
                    profile.DpiParam.LevelCount = dpiList.Count / 2;
                    profile.DpiParam.DpiValueList = dpiList;
                }
            }
            if (ret)
            {
                TakeDefaultKeys(profile);
            }
            return ret;
        }
        #endregion
    }
}
