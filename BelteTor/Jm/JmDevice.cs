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

        protected JmDevice(object deviceObject) : base(deviceObject)
        {
        }

        protected JmDevice(ushort vid, ushort pid) : base(vid, pid)
        {
        }

        protected JmDevice(ushort vid, ushort pid, object deviceObject) : base(vid, pid, deviceObject)
        {
        }
        #endregion
    }
}
