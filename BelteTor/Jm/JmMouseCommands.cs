using System;
using System.Collections.Generic;
using UsbHidDevice;

namespace BelteTor
{
    /// <summary>
    /// One body for each setting the Jm mice (JmMouse) and the Qf mice (QfMouse) send alike over
    /// the Jm transport: DPI stages as register codes of the product's DPI table, report rate,
    /// sensor switches, LED effects and brightness, and the key data of a button. The members of
    /// the same names on JmMouse and QfMouse call these with the mouse, its DPI table and sensor.
    /// </summary>
    internal static class JmMouseCommands
    {
        /// <summary> Sensor features (the feature argument of SetSensorFeature) </summary>
        public const byte SENSOR_MOTION_SYNC = 0x01;
        public const byte SENSOR_RIPPLE_CONTROL = 0x02;
        public const byte SENSOR_ANGLE_SNAPPING = 0x03;

        /// <summary> Key data kinds (modifier, key, multimedia) </summary>
        public const byte KEY_DATA_MODIFIER = 0x80;
        public const byte KEY_DATA_KEY = 0x81;
        public const byte KEY_DATA_CONSUMER = 0x82;

        #region DPI, report rate and sensor
        /// <summary>
        /// Sends dpiCount stages (an X and a Y value each) as register codes of dpiTable, with
        /// activeStage active (counted from 1; the mouse counts from 0). isCustom also keeps them
        /// in the selected profile.
        /// </summary>
        public static bool SetSensorDpi(DeviceBase mouse, Dictionary<int, int> dpiTable, byte sensorId, byte profileId, byte activeStage, List<int> dpiList, int dpiCount, bool isCustom)
        {
            ushort[] codes = new ushort[Math.Min(dpiCount * 2, dpiList.Count)];
            for (int i = 0; i < codes.Length; i++)
            {
                codes[i] = (ushort)SensorDPIStage.DpiToCode(dpiTable, dpiList[i]);
            }
            bool result = Transport(mouse).SetSensorDpi(profileId, sensorId, (byte)(activeStage - 1), codes);
            if (result && isCustom)
            {
                result = mouse.SaveSensorDpiParam(activeStage, dpiList, dpiCount);
            }
            return result;
        }

        /// <summary> Reads the mouse's DPI stages as DPI values of dpiTable (activeStage from 1) </summary>
        public static bool GetSensorDpi(DeviceBase mouse, Dictionary<int, int> dpiTable, byte profileId, byte sensorId, ref byte activeStage, ref List<int> dpiList)
        {
            ushort[] codes = new ushort[0];
            if (!Transport(mouse).GetSensorDpi(profileId, sensorId, ref activeStage, ref codes))
            {
                return false;
            }
            activeStage++;
            dpiList = new List<int>();
            foreach (ushort code in codes)
            {
                dpiList.Add(SensorDPIStage.CodeToDpi(dpiTable, code));
            }
            return true;
        }

        /// <summary> Sends the selected profile's DPI stages again with activeStage active </summary>
        public static bool SetDpiActive(DeviceBase mouse, Dictionary<int, int> dpiTable, byte sensorId, byte profileId, byte activeStage, bool isCustom)
        {
            ProfileBase profile = mouse.CurrentProfile;
            return profile != null && SetSensorDpi(mouse, dpiTable, sensorId, profileId, activeStage, profile.DpiParam.DpiValueList, profile.DpiParam.LevelCount, isCustom);
        }

        /// <summary> Changes the X and Y DPI of stage (1-based) of the selected profile and sends the stages </summary>
        public static bool SetStageDpiValue(DeviceBase mouse, Dictionary<int, int> dpiTable, byte sensorId, byte profileId, byte stage, int dpiX, int dpiY, bool isCustom)
        {
            ProfileBase profile = mouse.CurrentProfile;
            if (profile == null || stage < 1 || stage * 2 > profile.DpiParam.DpiValueList.Count)
            {
                return false;
            }
            List<int> dpiList = new List<int>(profile.DpiParam.DpiValueList);
            dpiList[(stage - 1) * 2] = dpiX;
            dpiList[(stage - 1) * 2 + 1] = dpiY;
            return SetSensorDpi(mouse, dpiTable, sensorId, profileId, profile.DpiParam.ActiveStage, dpiList, profile.DpiParam.LevelCount, isCustom);
        }

        /// <summary> Sends the report rate; isCustom also keeps it in the selected profile </summary>
        public static bool SetReportrate(DeviceBase mouse, byte profileId, byte usb_speed, byte rate, bool isCustom)
        {
            bool result = Transport(mouse).SetDevicePollingRate(profileId, usb_speed, rate);
            if (result && isCustom)
            {
                result = mouse.SaveReportrateParam(usb_speed, rate);
            }
            return result;
        }

        /// <summary>
        /// Sends sensor switch feature (SENSOR_MOTION_SYNC, SENSOR_RIPPLE_CONTROL or
        /// SENSOR_ANGLE_SNAPPING) of profile on or off; when the mouse takes it, the profile keeps it.
        /// </summary>
        public static bool SetSensorSwitch(DeviceBase mouse, ProfileBase profile, byte sensorId, byte feature, bool on)
        {
            if (!Transport(mouse).SetSensorFeature(profile.ProfileId, sensorId, feature, (byte)(on ? 1 : 0)))
            {
                return false;
            }
            SensorParameter sensor = profile.DpiParam.SensorParam;
            switch (feature)
            {
                case SENSOR_MOTION_SYNC:
                    sensor.IsMotionSyncOn = on;
                    break;
                case SENSOR_RIPPLE_CONTROL:
                    sensor.IsRippleControlOn = on;
                    break;
                default:
                    sensor.IsAngleSnappingOn = on;
                    break;
            }
            return true;
        }
        #endregion

        #region LED
        /// <summary>
        /// Keeps the effect in the selected profile's LED parameter of regionId (StoreLedEffect);
        /// setCmd also sends it.
        /// </summary>
        public static bool SetLedEffect(DeviceBase mouse, byte regionId, byte effectId, byte flag, byte speed, List<byte> colorList, bool isRandow, bool setCmd)
        {
            return mouse.StoreLedEffect(regionId, effectId, flag, speed, colorList, isRandow)
                && (!setCmd || Transport(mouse).SetLedEffect(mouse.CurrentProfile.ProfileId, regionId, effectId, flag, speed, colorList));
        }

        /// <summary> Sends the LED effect and brightness of every region of profile selectedId </summary>
        public static bool SetLedEffectByProfile(DeviceBase mouse, int selectedId)
        {
            if (selectedId < 0 || selectedId >= mouse.ObscProfiles.Count)
            {
                return false;
            }
            ProfileBase profile = mouse.ObscProfiles[selectedId];
            bool result = true;
            foreach (ProfileLedParam param in profile.LedParams)
            {
                result &= Transport(mouse).SetLedEffect(profile.ProfileId, param.RegionId, param.ActiveEffect, param.Flag, param.Speed, param.ColorList)
                    && Transport(mouse).SetLedBrightness(profile.ProfileId, param.RegionId, param.Brightness);
            }
            return result;
        }

        /// <summary> Sends the brightness of LED ledId, then keeps it in the profile (SaveBrightnessParam) </summary>
        public static bool SetLedBrigtness(DeviceBase mouse, byte profileId, byte ledId, byte level)
        {
            return Transport(mouse).SetLedBrightness(profileId, ledId, level) && mouse.SaveBrightnessParam(profileId, ledId, level);
        }
        #endregion

        /// <summary>
        /// Key data of a keyboard-key button: the modifiers in data[0] and the keys in data[1..4] as
        /// [count, then (kind, code, code2) per key].
        /// </summary>
        public static byte[] KeysToKeyData(byte[] data)
        {
            List<byte> list = new List<byte> { 0 };
            if (data[0] != 0)
            {
                list.AddRange(new byte[] { KEY_DATA_MODIFIER, data[0], 0 });
            }
            for (int i = 1; i < data.Length; i++)
            {
                if (data[i] != 0)
                {
                    list.AddRange(new byte[] { KEY_DATA_KEY, data[i], 0 });
                }
            }
            list[0] = (byte)((list.Count - 1) / 3 * 2);
            return list.ToArray();
        }

        /// <summary> The Jm transport JmDeviceBase and QfDeviceBase give the mouse as DeviceBase.HidDevice </summary>
        private static JmUsbHidDevice Transport(DeviceBase mouse)
        {
            return (JmUsbHidDevice)mouse.HidDevice;
        }
    }
}
