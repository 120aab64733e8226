namespace BelteTor
{
    /// <summary>
    /// Base of the Jm products (JmMouse, JmKeyboard, JmDongle).
    /// </summary>
    public abstract class JmDevice : JmDeviceBase
    {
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
