/*
 * Declares the wireless form of the mouse and its receiver. TM290F_1233WL keeps every behaviour of
 * the wired class, changes only the reported device type and stores a dongle name and path for
 * IWireless. TM290F_1233Dongle lists 0x1233, the second value TM290F_1233 passes to its base, as
 * its only connectable id.
 */
namespace BelteTor
{
	public class TM290F_1233WL : TM290F_1233, IWireless
	{
		public TM290F_1233WL() : base()
		{
		}
		public TM290F_1233WL(object obj) : base(obj)
		{
		}

		public override byte JmDevType { get { return (byte)DeviceType.BT; } }

		private string _dongleName;
		public string DongleName { get => _dongleName; set => _dongleName = value; }

		private string _donglePath;
		public string DonglePath { get => _donglePath; set => _donglePath = value; }
	}

	public class TM290F_1233Dongle : JmDongle
    {
		public TM290F_1233Dongle() : base(0x260D, 0x1219) { }
        public TM290F_1233Dongle(object deviceObject) : base(0x260D, 0x1219, deviceObject) { }

        public override byte Cid { get { return 0x0A; } }
        public override byte Mid { get { return 0x13; } }
        public override byte JmDevType { get { return (byte)DeviceType.BT; } }
        public override string ProductName { get { return "LANBERIO Receiver"; } }

		private ushort[] _connectablePid = new ushort[] { 0x1233 };
		public override ushort[] ConnectablePid => _connectablePid;
	}
}
