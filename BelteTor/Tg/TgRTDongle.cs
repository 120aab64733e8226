namespace BelteTor
{
    /// <summary>
    /// The 2.4G receiver of the RT keyboards. It pairs like TgDongle but reports its connections
    /// in its own branch, so it does not derive from TgDongle.
    /// </summary>
    public class TgRTDongle : TgDevice
    {
        private ConnectParameter[] _connectParam;

        public TgRTDongle(ushort vid, ushort pid) : base(vid, pid)
        {
            DevType = DeviceType.Dongle;
        }

        public TgRTDongle(ushort vid, ushort pid, object deviceObject) : base(vid, pid, deviceObject)
        {
            DevType = DeviceType.Dongle;
            TgDongle.ReadConnectStatus(this, ConnectParam);
        }

        /// <summary> PIDs of the products it can connect to </summary>
        public virtual ushort[] ConnectablePid
        {
            get { return new ushort[0]; }
        }

        /// <summary> Status of the connectable products (in ConnectablePid order) </summary>
        public ConnectParameter[] ConnectParam
        {
            get
            {
                if (_connectParam == null)
                {
                    _connectParam = TgDongle.NewConnectParam(Vid, ConnectablePid);
                }
                return _connectParam;
            }
        }
    }
}
