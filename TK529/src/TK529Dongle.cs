/*
 * Describes the wireless receiver as a variant of a shared dongle base class, reporting its own
 * packed assembly version and listing 0x167, the same value TK529 passes to its base constructor,
 * as the only connectable device.
 */
using System;
using System.Reflection;

namespace BelteTor
{
    public class TK529Dongle : TgCommonDongle0037
    {
        public static Assembly Assembly = Assembly.GetExecutingAssembly();
        static Version s_version = Assembly.GetName().Version;
        static int s_swVersion = s_version.Major << 24 | s_version.Minor << 16 | s_version.Build << 8 | s_version.Revision;

        public override string ProductName { get { return "USB 2.4G Receiver"; } }
        public override int SwVersion { get { return s_swVersion; } }

        ushort[] _connectablePid = new ushort[] { 0x167 };
        public override ushort[] ConnectablePid { get { return _connectablePid; } }

        public TK529Dongle() { }

        public TK529Dongle(object deviceObject) : base(deviceObject) { }
    }
}
