/*
 * Declares the model's 2.4 GHz receiver with its own product id. Its connectable list holds only
 * 0x1197, the id the TM278D mouse passes to its base class.
 */
namespace BelteTor
{
    public class TM278DDongle : JmDongle
    {
        public TM278DDongle() : base(0x260D, 0x1156)
        {
        }
        public TM278DDongle(object deviceObject): base(0x260D, 0x1156, deviceObject)
        {
        }

        public override byte Cid { get { return 10; } }
        public override byte Mid { get { return 7; } }
        public override byte JmDevType { get { return 0; } }
        public override string ProductName { get { return "Wrangler 8 2.4G Receiver"; } }

        private ushort[] _connectablePid = new ushort[] { 0x1197 };
        public override ushort[] ConnectablePid { get { return _connectablePid; } }
    }
}
