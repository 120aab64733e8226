/*
 * Describes a receiver with vendor ID 0x260D and product ID 0x37 that accepts paired product ID
 * 0x51. It shares those receiver IDs with TK51CFDongle, so only the paired ID and the display name
 * tell them apart.
 */
using System;
using System.Reflection;

namespace BelteTor
{
    public class TK51VLedDongle : TgDongle
    {
        public override string ProductName
        {
            get { return "USB 2.4G Receiver"; }
        }

        public static Assembly Assembly = Assembly.GetExecutingAssembly();

        private static System.Version s_version = Assembly.GetName().Version;
        private static Int32 s_swVersion = (s_version.Major << 24 |
                                           s_version.Minor << 16 |
                                           s_version.Build << 8 |
                                           s_version.Revision);

        public override Int32 SwVersion => s_swVersion;

        /// <summary>
        /// Each instance holds its own array, and ConnectablePid hands out that same array rather
        /// than a copy.
        /// </summary>
        private UInt16[] _connectablePid = { 0x51 };
        public override UInt16[] ConnectablePid => _connectablePid;

        public TK51VLedDongle() : base(0x260D, 0x37)
        { }

        public TK51VLedDongle(object deviceObject) : base(0x260D, 0x37, deviceObject)
        { }
    }
}
