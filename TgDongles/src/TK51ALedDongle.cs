/*
 * Describes a 2.4G receiver with vendor ID 0x260D and product ID 0x1092 as a TgDongle. It supplies
 * a display name, a software version built from this assembly's version, and the two product IDs
 * it accepts for pairing.
 */
using System;
using System.Reflection;

namespace BelteTor
{
    public class TK51ALedDongle : TgDongle
    {
        public override string ProductName
        {
            get { return "2.4G Receiver"; }
        }

        public static Assembly Assembly = Assembly.GetExecutingAssembly();

        private static System.Version s_version = Assembly.GetName().Version;
        private static Int32 s_swVersion = (s_version.Major << 24 |
                                           s_version.Minor << 16 |
                                           s_version.Build << 8 |
                                           s_version.Revision);

        public override Int32 SwVersion => s_swVersion;

        private UInt16[] _connectablePid = { 0x1091, 0x0030 };
        public override UInt16[] ConnectablePid => _connectablePid;

        public TK51ALedDongle() : base(0x260D, 0x1092)
        { }

        public TK51ALedDongle(object deviceObject) : base(0x260D, 0x1092, deviceObject)
        { }
    }
}
