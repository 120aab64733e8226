namespace BelteTor
{
    /// <summary>
    /// Base of the Ld products (LdMouse, LdDongle).
    /// </summary>
    public abstract class LdDevice : LdDeviceBase
    {
        #region Constructors
        protected LdDevice(ushort vid, ushort pid) : base(vid, pid)
        {
        }

        protected LdDevice(ushort vid, ushort pid, object deviceObject) : base(vid, pid, deviceObject)
        {
        }
        #endregion
    }
}
