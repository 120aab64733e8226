/*
 * Describes one receiver model on top of the shared dongle base, supplying a fixed product name,
 * one connectable keyboard id and a version packed from this assembly's version.
 */
using System;
using System.Collections.Concurrent;
using System.Reflection;

namespace BelteTor
{
    public class TK51VF0156Dongle : TgCommonDongle0037
    {

        public static Assembly Assembly = Assembly.GetExecutingAssembly();
        private static Version s_version = Assembly.GetName().Version;
        /// <summary>
        /// Keyboard product ids this receiver can connect to.
        /// </summary>
        private ushort[] _connectablePid = { 0x156 };

        public TK51VF0156Dongle()
        {
        }

        public TK51VF0156Dongle(object deviceObject)
            : base(deviceObject)
        {
            return;
        }
        public override string ProductName { get { return "EK98 PRO 2.4G Receiver"; } }

        public override int SwVersion => s_swVersion;
        private static int s_swVersion = s_version.Major << 24 | s_version.Minor << 16 | s_version.Build << 8 | s_version.Revision;

        public override ushort[] ConnectablePid => _connectablePid;

    }
}
