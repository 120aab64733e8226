namespace BelteTor
{
    /// <summary>
    /// An Ld 2.4G receiver; ConnectablePid lists the product ids it pairs with.
    /// </summary>
    public abstract class LdDongle : LdDevice
    {
        protected LdDongle(ushort vid, ushort pid) : base(vid, pid)
        {
            DevType = DeviceType.Dongle;
        }

        protected LdDongle(ushort vid, ushort pid, object deviceObject) : base(vid, pid, deviceObject)
        {
            DevType = DeviceType.Dongle;
        }

        /// <summary> PIDs of the products it can connect to </summary>
        public virtual ushort[] ConnectablePid
        {
            get { return new ushort[0]; }
        }
    }
}
