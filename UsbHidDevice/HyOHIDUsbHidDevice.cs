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
        #region Order
        // HyUsbHidDevice.OrderIndex の値
        private const byte ORDER_RELOAD = 3;
        private const byte ORDER_CALIBRATE_OPEN = 12;
        private const byte ORDER_CALIBRATE_CLOSE = 13;

        /// <summary>
        /// Sends an order (CMD_ORDER, data: order id, 0xFF, 0xFF). The device answers 0 in the
        /// first data byte on success.
        /// </summary>
        private bool SendOrder(byte orderId)
        {
            Package package = new Package();
            package.InitCmd(CommandIndex.CMD_ORDER);
            package.Data = new byte[] { orderId, 0xFF, 0xFF };
            package.Len = 3;
            package.CheckSum = GetCheckSum(package);
            byte[] buffer = package.ComboReportData();

            bool ret = CmdProcess(ref buffer, REPORT_SIZE, 0);
            if (ret)
                ret = (buffer[IDX_DATA] == 0);

            return ret;
        }
        #endregion

        #region Profile
        public bool GetProfileId(ref byte profileId)
        {
            return GetProfileActive(ref profileId);
        }

        public bool SetProfileId(byte profileId)
        {
            return SetProfileActive(profileId);
        }

        /// <summary> デバイスに設定を読み直させる </summary>
        public bool ReloadProfile()
        {
            return SendOrder(ORDER_RELOAD);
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
        /// <summary> キー移動量の校正を開始/終了する </summary>
        public override bool SetTravelCalibration(bool start)
        {
            return SendOrder(start ? ORDER_CALIBRATE_OPEN : ORDER_CALIBRATE_CLOSE);
        }
        #endregion
    }
}
