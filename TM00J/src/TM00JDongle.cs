
/*
 * Describes the wireless receiver that goes with the mouse. It shares the mouse's Cid and Mid,
 * passes its own second identifier 0x1261 and reports device type 0x05, like the wireless mouse
 * class.
 */
namespace BelteTor
{
    public class TM00JDongle : JmDongle
    {
        /// <summary>
        /// Holds 0x1260, the value the mouse classes pass to their base.
        /// </summary>
        private ushort[] _connectablePid = new ushort[] { 0x1260 };

        public TM00JDongle() : base(0x260D, 0x1261) { }

        public TM00JDongle(object deviceObject) : base(0x260D, 0x1261, deviceObject) { }

        public override byte Cid
        {
            get { return 0x0A; }
        }

        public override byte Mid
        {
            get { return 0x22; }
        }

        public override byte JmDevType
        {
            get { return 0x05; }
        }

        public override string ProductName
        {
            get { return "CM670 PRO 2.4G Receiver"; }
        }

        public override ushort[] ConnectablePid
        {
            get
            {
                return _connectablePid;
            }
        }
    }
}
