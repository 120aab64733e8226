using System.Collections.Generic;

namespace BelteTor
{
    /// <summary>
    /// Base of the Ld mice: the DPI stages of the selected profile, of which the active one is sent
    /// to the mouse, and the sensor switches.
    /// </summary>
    public abstract class LdMouse : LdDevice
    {
        #region Constructors
        protected LdMouse(ushort vid, ushort pid) : base(vid, pid)
        {
            DevType = DeviceType.Mouse;
        }

        protected LdMouse(ushort vid, ushort pid, object deviceObject) : base(vid, pid, deviceObject)
        {
            DevType = DeviceType.Mouse;
        }
        #endregion

        /// <summary> Sensor ranges and supported features </summary>
        public SensorParameter SensorParam { get; set; } = new SensorParameter();

        /// <summary>
        /// Sends the DPI (X, Y) of activeStage (1-based) of the selected profile; isCustom also
        /// keeps the stage in the profile.
        /// </summary>
        public bool SetDpiActive(byte profileId, byte activeStage, bool isCustom)
        {
            ProfileBase profile = CurrentProfile;
            int index = (activeStage - 1) * 2;
            if (profile == null || index < 0 || index + 1 >= profile.DpiParam.DpiValueList.Count)
            {
                return false;
            }
            List<int> dpiList = profile.DpiParam.DpiValueList;
            if (!HidDevice.SetSensorDpiActive(profileId, SensorParam.Id, dpiList[index], dpiList[index + 1]))
            {
                return false;
            }
            if (isCustom)
            {
                profile.DpiParam.ActiveStage = activeStage;
                BackupHarddiskProfile(profile.ID, profile);
            }
            return true;
        }

        /// <summary>
        /// Sets stage (1-based) of the selected profile to dpi, X and Y alike; the active stage is
        /// also sent to the mouse. isCustom keeps the value in the profile.
        /// </summary>
        public bool SetDpiStageValue(byte profileId, byte stage, int dpi, bool isCustom)
        {
            ProfileBase profile = CurrentProfile;
            int index = (stage - 1) * 2;
            if (profile == null || index < 0 || index + 1 >= profile.DpiParam.DpiValueList.Count)
            {
                return false;
            }
            if (stage == profile.DpiParam.ActiveStage && !HidDevice.SetSensorDpiActive(profileId, SensorParam.Id, dpi, dpi))
            {
                return false;
            }
            if (isCustom)
            {
                profile.DpiParam.DpiValueList[index] = profile.DpiParam.DpiValueList[index + 1] = dpi;
                BackupHarddiskProfile(profile.ID, profile);
            }
            return true;
        }

        /// <summary>
        /// Sets motion sync in the profile. The transport has no sensor feature command yet, so
        /// nothing is sent and the result is false.
        /// </summary>
        public bool SetSensorMotionSync(ProfileBase profile, byte sensorId, bool on)
        {
            profile.DpiParam.SensorParam.IsMotionSyncOn = on;
            return false;
        }

        #region Key functions
        /// <summary>
        /// Puts param into the current profile's layer and sends it with the Tg button command of
        /// the Ld transport (TgUsbHidDevice), as the Tg mice do.
        /// </summary>
        public override bool SetKeyButtonFunction(KeyButtonParamBase param, bool isSave = false)
        {
            ProfileKeyButtonParam button = StoreKeyButtonFunction(param);
            return button != null && HidDevice.SetButtonAssign(sel_profile, button.KeyId, sel_fn_layer, button.FunctionId, button.Data, button.Data.Length);
        }
        #endregion
    }
}
