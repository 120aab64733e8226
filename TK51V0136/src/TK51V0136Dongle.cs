/*
 * A dongle class derived from TgCommonDongle0171 that answers with fixed values: product name, one
 * connectable id, retry counts, command delay and a software version number built from this
 * assembly's version.
 */
using System;
using System.Reflection;

namespace BelteTor
{
    public class TK51V0136Dongle : TgCommonDongle0171
    {
        public static Assembly Assembly = Assembly.GetExecutingAssembly();
        /// <summary>
        /// Static fields start in textual order, so Assembly must be set before this line and this
        /// line before the next.
        /// </summary>
        private static Version s_version = Assembly.GetName().Version;
        private static int s_swVersion = s_version.Major << 24 | s_version.Minor << 16 | s_version.Build << 8 | s_version.Revision;

        private ushort[] _connectablePid = new ushort[] { 0x0136 };

        public TK51V0136Dongle() : base()
        {
        }

        public TK51V0136Dongle(object deviceObject) : base(deviceObject)
        {
        }

        public override string ProductName => "USB 2.4G Receiver";

        public override int SwVersion
        {
            get
            {
                return s_swVersion;
            }
        }

        public override ushort[] ConnectablePid => _connectablePid;

        public override int SetCounts
        {
            get
            {
                return 5;
            }
        }
        public override int BusyGetCounts
        {
            get
            {
                return 2;
            }
        }

        public override int CmdDelay => 30;
    }
}
