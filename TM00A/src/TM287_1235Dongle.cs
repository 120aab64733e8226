/*
 * Describes a dongle through JmDongle: both constructors pass the fixed numbers 0x260D and 0x1175
 * to the base, and the overrides report Cid 10, Mid 37, type byte 0x00, a product name and one
 * connectable id, 0x1271.
 */
using System.Runtime.CompilerServices;
using System.Windows;

namespace BelteTor
{
    public class TM287_1235Dongle : JmDongle
    {
        private ushort[] _connectablePid = new ushort[] {0x1271};

        public TM287_1235Dongle() : base(0x260D,0x1175)
        {
        }
        public TM287_1235Dongle(object deviceObject) : base(0x260D, 0x1175, deviceObject)
        {
        }

        public override byte Cid => 10;

        public override byte Mid => 37;

        public override byte JmDevType => 0x00;

        public override string ProductName => "LANBERIO Receiver";

        public override ushort[] ConnectablePid => _connectablePid;
    }
}
