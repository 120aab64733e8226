namespace BelteTor
{
    /// <summary>
    /// One product a receiver can pair with, and whether it is connected (Status 0: disconnected).
    /// </summary>
    public struct ConnectParameter
    {
        public ushort Vid;
        public ushort Pid;
        public byte Status;
    }

    /// <summary>
    /// A Tg 2.4G receiver. ConnectablePid lists the product ids it pairs with; ConnectParam holds
    /// one entry per paired product (vendor id of the receiver), read when the receiver opens and
    /// updated by the program from the receiver's connect/disconnect reports.
    /// </summary>
    public class TgDongle : TgDevice
    {
        private ConnectParameter[] _connectParam;

        public TgDongle(ushort vid, ushort pid) : base(vid, pid)
        {
            DevType = DeviceType.Dongle;
        }

        public TgDongle(ushort vid, ushort pid, object deviceObject) : base(vid, pid, deviceObject)
        {
            DevType = DeviceType.Dongle;
            ReadConnectStatus(this, ConnectParam);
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
                    _connectParam = NewConnectParam(Vid, ConnectablePid);
                }
                return _connectParam;
            }
        }

        /// <summary>
        /// Asks the opened receiver what is connected (Device wireless connection Status) and gives
        /// the entry of the product it reports connected Status 1.
        /// </summary>
        internal static void ReadConnectStatus(TgDevice dongle, ConnectParameter[] list)
        {
            byte status = 0;
            ushort pid = 0;
            if (!dongle.IsActive || !dongle.HidDevice.GetWirelessConnectStatus(ref status, ref pid) || status != 1)
            {
                return;
            }
            for (int i = 0; i < list.Length; i++)
            {
                if (list[i].Pid == pid)
                {
                    list[i].Status = 1;
                }
            }
        }

        /// <summary> Makes the status of each PID (not connected) </summary>
        internal static ConnectParameter[] NewConnectParam(ushort vid, ushort[] pids)
        {
            ConnectParameter[] list = new ConnectParameter[pids.Length];
            for (int i = 0; i < pids.Length; i++)
            {
                list[i].Vid = vid;
                list[i].Pid = pids[i];
            }
            return list;
        }
    }
}
