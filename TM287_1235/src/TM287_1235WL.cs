/*
 * Defines the wireless build of the mouse and its receiver. TM287_1235WL keeps every setting of
 * TM287_1235, including the shared DPI table, but reports an RF device type and carries a receiver
 * name and path that the caller sets. The receiver passes the same first fixed value as the mouse
 * and a different second one, and it lists the mouse's second value, 0x1235, as connectable.
 */
namespace BelteTor
{
    public class TM287_1235WL : TM287_1235, IWireless
    {
        public TM287_1235WL()
            : base()
        {

        }

        public TM287_1235WL(object obj)
            : base(obj)
        {

        }

        public override byte JmDevType { get { return (byte)JmDeviceType.RF; } }

        private string _dongleName;
        public string DongleName { get { return _dongleName; } set { _dongleName = value; } }

        private string _donglePath;
        public string DonglePath { get { return _donglePath; } set { _donglePath = value; } }
    }

    public class TM287_1235Dongle : JmDongle
    {
        public TM287_1235Dongle() : base(0x260D, 0x1219) { }
        public TM287_1235Dongle(object deviceObject) : base(0x260D, 0x1219, deviceObject) { }

        public override byte Cid { get { return (byte)ClassId.TMouse; } }
        public override byte Mid { get { return (byte)ModeId.TM287_1235_MOUSE; } }
        public override byte JmDevType { get { return (byte)JmDeviceType.Dongle; } }
        public override string ProductName { get { return "LANBERIO Receiver"; } }

        ushort[] _connectablePid = new ushort[] { 0x1235 };
        public override ushort[] ConnectablePid { get { return _connectablePid; } }
    }
}
