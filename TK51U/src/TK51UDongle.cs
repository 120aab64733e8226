/*
 * Describes the 2.4G receiver by its product name, a software version packed from the assembly
 * version, and the single product id it can connect to; all other behaviour comes from the base
 * class.
 */
using System;
using System.Reflection;

namespace BelteTor
{
    public class TK51UDongle : TgCommonDongle0037
    {
        public static Assembly Assembly = Assembly.GetExecutingAssembly();
        private static Version s_version = Assembly.GetName().Version;
        private static int s_swVersion = s_version.Major << 24
                                       | s_version.Minor << 16
                                       | s_version.Build << 8
                                       | s_version.Revision;

        public TK51UDongle() : base() { }
        public TK51UDongle(object deviceObject) : base(deviceObject) { }

        public override string ProductName => "Z68 2.4G Receiver";
        public override int SwVersion => s_swVersion;
        /// <summary>
        /// Same product id that TK51U passes to its base constructor.
        /// </summary>
        private ushort[] _connectablePid = { 0x0039 };
        public override ushort[] ConnectablePid => _connectablePid;
    }
}
