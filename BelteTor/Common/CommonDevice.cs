namespace BelteTor
{
    /// <summary>
    /// Base of the products outside the device families; the program gives them the Tg function page.
    /// </summary>
    public abstract class CommonDevice : DeviceBase
    {
        protected CommonDevice(ushort vid, ushort pid) : base(vid, pid)
        {
        }

        protected CommonDevice(ushort vid, ushort pid, object deviceObject) : base(vid, pid, deviceObject)
        {
        }
    }
}
