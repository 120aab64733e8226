namespace BelteTor
{
    /// <summary>
    /// Base of the Jm products (JmMouse, JmKeyboard, JmDongle).
    /// </summary>
    public abstract class JmDevice : JmDeviceBase
    {
        /// <summary> 接続の種類（JmDevType）：有線2、無線と受信機1 </summary>
        public enum DeviceType
        {
            WIRED = 2,
            BT = 1,
        }

        #region コンストラクタ
        protected JmDevice()
        {
        }

        protected JmDevice(ushort vid, ushort pid) : base(vid, pid)
        {
        }

        protected JmDevice(ushort vid, ushort pid, object deviceObject) : base(vid, pid, deviceObject)
        {
        }
        #endregion

        #region パブリック メソッド
        public bool GetLongDistanceMode(byte profileId, ref bool isOn)
        {
            return HidDevice.GetLongDistanceMode(profileId, ref isOn);
        }

        public bool SetLongDistanceMode(byte profileId, bool isOn)
        {
            return HidDevice.SetLongDistanceMode(profileId, isOn);
        }

        /// <summary> LEDが消えるまでの時間 </summary>
        public bool SetLedSleepTime(byte profileId, byte ledId, byte time)
        {
            return HidDevice.SetLedSleepTime(profileId, ledId, time);
        }

        public bool GetLedSleepTime(byte profileId, byte ledId, out byte time)
        {
            time = 0;
            return HidDevice.GetLedSleepTime(profileId, ledId, ref time);
        }
        #endregion
    }
}
