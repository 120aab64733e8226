/*
 * Describes the receiver that pairs with the keyboard. It reuses the shared dongle base class and
 * supplies only a product name, a version and the product ids it accepts. The version packs the
 * assembly version one byte per part, the same way as the keyboard class.
 */
using System;
using System.Windows;
using BelteTor;

namespace BelteTor
{
    public class TK51QF0163WLDongle : TgCommonDongle0037
    {
        /// <summary>
        /// ConnectablePid returns this array itself, not a copy, so a caller that writes into it
        /// changes the list for this instance.
        /// </summary>
        private ushort[] _connectablePid = new ushort[] { 0x0163 };

        public TK51QF0163WLDongle() : base()
        {
        }
        public TK51QF0163WLDongle(object deviceObject) : base(deviceObject)
        {
        }

        public override string ProductName
        {
            get { return "DK108 Pro 2.4G Receiver"; }
        }
        public override Int32 SwVersion
        {
            get { return s_swVersion; }
        }

        public override ushort[] ConnectablePid { get { return _connectablePid; } }

        public static System.Reflection.Assembly Assembly = System.Reflection.Assembly.GetExecutingAssembly();
        private static Version s_version = Assembly.GetName().Version;
        private static Int32 s_swVersion = (s_version.Major << 24) | (s_version.Minor << 16) | (s_version.Build << 8) | s_version.Revision;
    }
}
