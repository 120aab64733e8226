/*
 * Describes one receiver model: a fixed product name, a single connectable product id, and a
 * software version packed from this assembly's version.
 */
using System;

namespace BelteTor
{
    public class TK51VF0178Dongle : TgCommonDongle0037

    {

        public TK51VF0178Dongle() : base() { }
        public TK51VF0178Dongle(Object deviceObject) : base(deviceObject) { }

        public static System.Reflection.Assembly Assembly = System.Reflection.Assembly.GetExecutingAssembly();
        private static Version s_version = Assembly.GetName().Version;

        private static int s_swVersion = (s_version.Major) << 24 | (s_version.Minor) << 16 | (s_version.Build) << 8 | s_version.Revision;

        public override string ProductName { get { return "FK98 2.4G Receiver"; } }

        public override int SwVersion { get { return s_swVersion; } }

        /// <summary>
        /// Lists only product id 0x178.
        /// </summary>
        private ushort[] _connectablePid = new ushort[] { 0x178 };
        public override ushort[] ConnectablePid { get { return _connectablePid; } }

    }
}
