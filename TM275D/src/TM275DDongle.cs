/*
 * Describes the A950 AIR receiver. It shares Cid and Mid with TM275D, reports JmDevType 1 and
 * passes its own fixed values to JmDongle.
 */
using static BelteTor.JmMouse;

namespace BelteTor
{
    public class TM275DDongle : JmDongle
    {
        /// <summary>
        /// Lists 0x1185, the value TM275D passes to its base; the same array instance is returned
        /// on every ConnectablePid read.
        /// </summary>
        private ushort[] _connectablePid = new ushort[] { 0x1185 };
        public TM275DDongle() : base(0x260d, 0x1154) { }
        public TM275DDongle(object deviceObject) : base(0x260d, 0x1154, deviceObject) { }

        public override byte Cid
        {
            get
            {
                return 0x0A;
            }
        }

        public override byte Mid
        {
            get
            {
                return 0x0B;
            }
        }

        public override byte JmDevType
        {
            get
            {
                return 1;
            }
        }

        public override string ProductName
        {
            get { return "A950 AIR 2.4G Receiver"; }
        }

        public override ushort[] ConnectablePid
        {
            get { return _connectablePid; }
        }
    }
}
