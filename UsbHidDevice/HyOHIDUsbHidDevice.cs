using System;

namespace UsbHidDevice
{
    /// <summary>
    /// The Hy transport as the HyOHID keyboards call it. The OHID keyboards speak the same packet
    /// protocol as HyUsbHidDevice (head 0x5C, length, command, checksum); this class adds the
    /// profile, reload, report-rate and dead-zone calls under the names the products use.
    /// The protocol has one onboard profile (GetProfileActive/SetProfileActive), no report-rate
    /// and no dead-zone command: those calls go to the base transport, which does not support them.
    /// </summary>
    public class HyOHIDUsbHidDevice : HyUsbHidDevice
    {
        #region Profile
        public bool GetProfileId(ref byte profileId)
        {
            return GetProfileActive(ref profileId);
        }

        public bool SetProfileId(byte profileId)
        {
            return SetProfileActive(profileId);
        }

        /// <summary> Makes the device reload its settings </summary>
        public bool ReloadProfile()
        {
            return SetOrder(OrderIndex.ORDER_RELOAD);
        }
        #endregion

        #region Report rate / Dead zone
        public bool GetReportRate(ref byte rate)
        {
            byte speed = 0;
            return GetDevicePollingRate(0, ref speed, ref rate);
        }

        public bool GetDeadZoneValue(ref byte value)
        {
            short zone = 0;
            bool ret = GetDeadZoneAdjustment(0, ref zone);
            if (ret)
                value = (byte)zone;
            return ret;
        }

        public bool SetDeadZoneValue(byte value)
        {
            return SetDeadZoneAdjustment(0, value);
        }
        #endregion

        #region Calibration
        /// <summary> Starts/ends the key travel calibration </summary>
        public override bool SetTravelCalibration(bool start)
        {
            return SetOrder(start ? OrderIndex.ORDER_CALIBRATE_OPEN : OrderIndex.ORDER_CALIBRATE_CLOSE);
        }
        #endregion
    }
}
