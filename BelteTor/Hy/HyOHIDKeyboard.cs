using System;
using System.Collections.Generic;
using UsbHidDevice;

namespace BelteTor
{
    /// <summary>
    /// Base of the HyOHID keyboards: RT travel, report rate, profiles kept on the device, SOCD and
    /// battery. A profile goes to the device key by key (KeyDataToKeyCode gives the device key
    /// code of a function) and region by region for the LEDs, then is saved to the
    /// device memory.
    /// </summary>
    public abstract class HyOHIDKeyboard : HyOHIDDevice, IKeyboard
    {
        #region Constructors
        protected HyOHIDKeyboard()
        {
        }

        protected HyOHIDKeyboard(object deviceObject) : base(deviceObject)
        {
        }
        #endregion

        #region Support flags
        public virtual Dictionary<int, int> DictHighSpeed { get { return null; } }

        /// <summary> Report rate (index in the list). The OHID transport has no report-rate command, so this gives false </summary>
        public bool GetReportRate(out byte rate)
        {
            rate = 0;
            return HidDevice.GetReportRate(ref rate);
        }

        public bool SetReportRate(byte rate)
        {
            return HidDevice.SetDevicePollingRate(0, 0, rate);
        }
        public virtual bool IsSupportFBtnEnabled { get { return true; } }
        public virtual bool IsSupportSwitchGameMode { get { return false; } }
        public virtual bool IsCompetitiveMode { get { return false; } }
        public virtual bool IsSupportLedSleep { get { return true; } }
        public virtual bool IsRTTriggerV2 { get { return false; } }
        #endregion

        #region Travel
        /// <summary> RT travel range [min, max] and step (mm) </summary>
        public virtual double[] RTTravel { get { return DEFAULT_RT_TRAVEL; } }
        public virtual double RTTravelStep { get { return TravelStep; } }

        /// <summary> The device's key order (key codes) </summary>
        public virtual short[] KeyboardLayout { get { return null; } }

        /// <summary> Keys set for SOCD </summary>
        public List<int> SettingSOCDNums { get; set; } = new List<int>();

        /// <summary> Reads the travel settings and the key sensitivity from the device </summary>
        public bool GetTravelProfile(out HyOHIDTravelProfile travelProfile)
        {
            travelProfile = new HyOHIDTravelProfile();
            bool ret = GetDeviceSensitivity();
            travelProfile.Sensitivity = KeySensitivities;
            return ret;
        }

        /// <summary>
        /// Writes the trigger travel of each key (steps of TravelStep, values[i] for keys[i]) to the
        /// per-key layout LAYOUT_DB0; with reload the device then reads its settings again.
        /// </summary>
        public bool SaveSingleKeyTriggerParam(List<byte> keys, List<byte> values, bool reload)
        {
            List<byte> layouts = keys.ConvertAll(k => (byte)HyUsbHidDevice.LayoutIndex.LAYOUT_DB0);
            bool ret = SetKeyLayouts(keys, layouts, values.ConvertAll(v => (short)v));
            return reload ? ret && HidDevice.ReloadProfile() : ret;
        }

        /// <summary> Writes the same trigger travel (in TravelStep steps) to all selected keys </summary>
        public bool SaveKeysSingleTrigger(List<byte> keys, short travel)
        {
            List<byte> layouts = keys.ConvertAll(k => (byte)HyUsbHidDevice.LayoutIndex.LAYOUT_DB0);
            return SetKeyLayouts(keys, layouts, keys.ConvertAll(k => travel));
        }

        /// <summary>
        /// Puts keys back on the keyboard-wide travel: their per-key trigger, press and release
        /// (LAYOUT_DB0-DB2) take the device values KeySensitivities.Dbi, Dt_dB and Dt_RdB.
        /// </summary>
        public bool SaveKeysGlobalTrigger(List<byte> keys)
        {
            int val = KeySensitivities.Dbi | KeySensitivities.Dt_dB << 8 | KeySensitivities.Dt_RdB << 16;
            return SaveRTTrigger(keys, val);
        }

        /// <summary> Puts all keys (HyKeyParams) back on the keyboard-wide travel </summary>
        public bool ResetAllSingKeyTriggerParam()
        {
            return SaveKeysGlobalTrigger(HyKeyParams.ConvertAll(p => p.KeyId));
        }

        /// <summary> Writes the same RT travel (packed as for SaveRTTrigger) to all selected keys </summary>
        public bool SaveRTTrigger(List<byte> keys, int travel)
        {
            return SaveRTTrigger(keys, keys.ConvertAll(k => travel));
        }

        /// <summary>
        /// Writes the RT travel of each key: vals[i] packs the trigger steps (bits 0-7), the press
        /// steps (bits 8-15) and the release steps (bits 16-23) of keys[i], which go to the per-key
        /// layouts LAYOUT_DB0, LAYOUT_DB1 and LAYOUT_DB2.
        /// </summary>
        public bool SaveRTTrigger(List<byte> keys, List<int> vals)
        {
            List<byte> keyList = new List<byte>();
            List<byte> layouts = new List<byte>();
            List<short> values = new List<short>();
            for (int i = 0; i < keys.Count; i++)
            {
                for (int n = 0; n < 3; n++)
                {
                    keyList.Add(keys[i]);
                    layouts.Add((byte)((byte)HyUsbHidDevice.LayoutIndex.LAYOUT_DB0 + n));
                    values.Add((short)((vals[i] >> (8 * n)) & 0xFF));
                }
            }
            return SetKeyLayouts(keyList, layouts, values);
        }

        /// <summary> Travel calibration (1: start, 0: end) </summary>
        public bool SetTravelCalibrationMode(byte mode)
        {
            return HidDevice.SetTravelCalibration(mode != 0);
        }
        #endregion

        #region Battery (wireless products)
        public byte BatteryLevel { get; set; }
        public byte BatteryStatus { get; set; }
        public virtual byte LowLevel { get { return 20; } }

        public bool GetBattery(ref byte level, ref byte status, ref byte reserved1, ref byte reserved2)
        {
            level = BatteryLevel;
            status = BatteryStatus;
            return IsActive;
        }
        #endregion

        #region Profiles
        /// <summary>
        /// Reads profile selId from the device: the product's default profile with the LED regions
        /// as the device holds them.
        /// </summary>
        public override bool GetMemorryProfile(int selId, out ProfileBase profile)
        {
            profile = CreateProfile(selId, (byte)selId, string.Format("Profile {0}", selId), true);
            bool ret = true;
            foreach (ProfileLedParam param in profile.LedParams)
            {
                ret = ret && ReadLedParam(profile.ProfileId, param);
            }
            return ret;
        }

        /// <summary>
        /// Resets the device's settings (the family's profile-reset order, KB2_ORDER_FACTORY) and
        /// has the device read them again, as TK52L0078 does; the caller then reads the profiles.
        /// </summary>
        public override bool ResetProfile(byte profileId)
        {
            return HidDevice.SetProfileReset(profileId) && HidDevice.ReloadProfile();
        }
        #endregion

        #region Travel pages (PageStrokeHyOHID / PageVirtualKeyboardOHID* / PageTravelKeyboard / PageCalibration)
        /// <summary> Key text: the name of the key code in the device's key order (KeyboardLayout) </summary>
        public override string GetKeyString(int keyId)
        {
            return KeyboardLayout != null && keyId >= 0 && keyId < KeyboardLayout.Length ? KeysOperator.GetKeyString((byte)KeyboardLayout[keyId]) : base.GetKeyString(keyId);
        }

        /// <summary> The device's key position of a key code (usage id): its index in KeyboardLayout, -1 when absent </summary>
        public int KeyUsageIdToKeyId(short usageId)
        {
            return KeyboardLayout == null ? -1 : Array.IndexOf(KeyboardLayout, usageId);
        }

        /// <summary> Writes the RT press (low byte of travel -> LAYOUT_DB1) and release (high byte -> LAYOUT_DB2) of the selected keys </summary>
        public bool SaveDTTrigger(List<byte> keys, short travel)
        {
            List<byte> keyList = new List<byte>(keys);
            keyList.AddRange(keys);
            List<byte> layouts = keys.ConvertAll(k => (byte)HyUsbHidDevice.LayoutIndex.LAYOUT_DB1);
            layouts.AddRange(keys.ConvertAll(k => (byte)HyUsbHidDevice.LayoutIndex.LAYOUT_DB2));
            List<short> values = keys.ConvertAll(k => (short)(travel & 0xFF));
            values.AddRange(keys.ConvertAll(k => (short)((travel >> 8) & 0xFF)));
            return SetKeyLayouts(keyList, layouts, values);
        }

        /// <summary>
        /// Calibration state during SetTravelCalibrationMode(1): one int per layout row, bit N for
        /// column N, of the keys pressed to the bottom and of those back at the top. No file gives the
        /// read: taken as the per-key layout LAYOUT_DB3, bit 0 bottom reached, bit 1 top reached.
        /// </summary>
        public bool GetTravelCalibrationData(ref int[] bottom, ref int[] top)
        {
            int[] b = new int[LAYOUT_ROWS], t = new int[LAYOUT_ROWS];
            bool ret = ReadLayout((byte)HyUsbHidDevice.LayoutIndex.LAYOUT_DB3, (key, value) =>
            {
                b[key / LAYOUT_ROW_SIZE] |= (value & 1) << (key % LAYOUT_ROW_SIZE);
                t[key / LAYOUT_ROW_SIZE] |= ((value >> 1) & 1) << (key % LAYOUT_ROW_SIZE);
            });
            if (ret)
            {
                bottom = b;
                top = t;
            }
            return ret;
        }
        #endregion

        #region ST (key-assignment page)
        /// <summary> A full-size board (with the number pad: more than 100 keys) </summary>
        public virtual bool IsBigKeyBoard { get { return ObscKeyButtons.Count > 100; } }

        /// <summary>
        /// Binds key to ST with the mode (TGSTModeIndex). No file gives the ST layout: the key's
        /// LAYOUT_MODE takes ST and its LAYOUT_TIME the mode.
        /// </summary>
        public bool SetSTFunction(byte key, byte mode)
        {
            List<byte> keys = new List<byte> { key, key };
            List<byte> layouts = new List<byte> { (byte)HyUsbHidDevice.LayoutIndex.LAYOUT_MODE, (byte)HyUsbHidDevice.LayoutIndex.LAYOUT_TIME };
            return SetKeyLayouts(keys, layouts, new List<short> { (short)HyKeyTravelFunctionIndex.ST, mode });
        }

        /// <summary> The ST mode of key, from its LAYOUT_TIME (see SetSTFunction) </summary>
        public bool GetSTFunction(byte key, out byte mode)
        {
            mode = 0;
            byte row = (byte)(key / LAYOUT_ROW_SIZE);
            byte layout = (byte)HyUsbHidDevice.LayoutIndex.LAYOUT_TIME;
            byte[] data = new byte[LAYOUT_ROW_SIZE];
            byte[] unused = new byte[LAYOUT_ROW_SIZE];
            if (!HidDevice.GetLayout(layout, row, ref data, layout, row, ref unused))
            {
                return false;
            }
            mode = data[key % LAYOUT_ROW_SIZE];
            return true;
        }
        #endregion
    }
}
