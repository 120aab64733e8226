/*
 * Describes the 2.4G receiver for this mouse: fixed numbers 9741 and 4360, JmDevType 0, and a
 * ConnectablePid list holding only 4359, the number TM230G passes to its base.
 */
namespace BelteTor
{
    public class TM230GDongle : JmDongle
    {
        private ushort[] _connectablePid = new ushort[] { 4359 };

        public TM230GDongle() : base(9741, 4360)
        {
        }

        public TM230GDongle(object deviceObject) : base(9741, 4360, deviceObject)
        {
        }

        public override byte Cid => 4;

        public override byte Mid => 1;

        public override byte JmDevType
        {
            get
            {
                return 0;
            }
        }

        public override string ProductName => "EM903 2.4G Receiver";

        public override ushort[] ConnectablePid => _connectablePid;
    }
}
