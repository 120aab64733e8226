namespace BelteTor
{
    /// <summary>
    /// A Jm 2.4G receiver. It passes each command on to the paired product its Cid and Mid name;
    /// ConnectablePid lists the product ids it pairs with and ConnectParam holds their state.
    /// </summary>
    public class JmDongle : JmDevice
    {
        private ConnectParameter[] _connectParam;

        public JmDongle(ushort vid, ushort pid) : base(vid, pid)
        {
            DevType = BelteTor.DeviceType.Dongle;
        }

        public JmDongle(ushort vid, ushort pid, object deviceObject) : base(vid, pid, deviceObject)
        {
            DevType = BelteTor.DeviceType.Dongle;
            ReadConnectStatus();
        }

        /// <summary>
        /// Asks the opened receiver whether the product its Cid and Mid name is connected, and
        /// puts the answer in every ConnectParam entry.
        /// </summary>
        private void ReadConnectStatus()
        {
            byte status = 0;
            ushort pid = 0;
            if (IsActive && HidDevice.GetWirelessConnectStatus(ref status, ref pid))
            {
                for (int i = 0; i < ConnectParam.Length; i++)
                {
                    ConnectParam[i].Status = (byte)(status == 1 ? 1 : 0);
                }
            }
        }

        /// <summary> PIDs of the products it can connect to </summary>
        public virtual ushort[] ConnectablePid
        {
            get { return new ushort[0]; }
        }

        /// <summary> State of the products it can connect to (in ConnectablePid order) </summary>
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
