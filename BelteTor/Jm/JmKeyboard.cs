namespace BelteTor
{
    /// <summary>
    /// Base of the Jm keyboards (no product in this version; the program's pages call it).
    /// </summary>
    public abstract class JmKeyboard : JmDevice
    {
        #region コンストラクタ
        protected JmKeyboard()
        {
            DevType = BelteTor.DeviceType.KEYBOARD;
        }

        protected JmKeyboard(ushort vid, ushort pid) : base(vid, pid)
        {
            DevType = BelteTor.DeviceType.KEYBOARD;
        }

        protected JmKeyboard(ushort vid, ushort pid, object deviceObject) : base(vid, pid, deviceObject)
        {
            DevType = BelteTor.DeviceType.KEYBOARD;
        }
        #endregion
    }
}
