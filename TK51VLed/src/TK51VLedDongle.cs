/*
 * Receiver device that reports its name, a software version packed from this assembly's version,
 * and the keyboard product ids it pairs with; the base class handles the rest.
 */
using System;
using System.Reflection;

namespace BelteTor
{
    public class TK51VLedDongle : TgCommonDongle0037
    {
        public static Assembly Assembly = Assembly.GetExecutingAssembly();
        private static Version s_version = Assembly.GetName().Version;
        private static int s_swVersion = (s_version.Major << 24) | (s_version.Minor << 16) | (s_version.Build << 8) | (s_version.Revision);
        /// <summary>
        /// The only keyboard product id this receiver pairs with.
        /// </summary>
        private readonly ushort[] _connectablePid = new ushort[] { 0x0051 };

        public TK51VLedDongle() : base()
        {
        }

        public TK51VLedDongle(Object deviceObject) : base(deviceObject)
        {
        }

        public override string ProductName => "USB 2.4G Receiver";

        public override int SwVersion { get => s_swVersion; }

        public override ushort[] ConnectablePid => _connectablePid;
    }
}
