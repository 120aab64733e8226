/*
 * Describes the receiver that pairs with the mouse. It passes its own id pair to JmDongle, shares
 * the mouse's Cid and Mid, and lists 0x1289, the id used by the TM00P constructors, as the only
 * device it can connect to.
 */
namespace BelteTor
{
    public class TM00PDongle : JmDongle
    {
        #region fields

        private ushort[] _connectablePid = new ushort[] { 0x1289 };

        #endregion

        #region properties

        public TM00PDongle() : base(0x260D, 0x1258) { }

        public TM00PDongle(object deviceObject) : base(0x260D, 0x1258, deviceObject) { }

        public override byte Cid
        {
            get { return 10; }
        }

        public override byte Mid
        {
            get { return 46; }
        }

        public override byte JmDevType
        {
            get { return 5; }
        }

        public override string ProductName
        {
            get { return "EM910G 2.4G Receiver"; }
        }

        public override ushort[] ConnectablePid
        {
            get { return _connectablePid; }
        }
        #endregion
    }
}
