/*
 * Describes a receiver with vendor ID 0x260D and product ID 0x37 that pairs only with product ID
 * 0x60. TK51VLedDongle and TgCommonDongle report the same receiver IDs, so only the paired ID and
 * the name set this one apart.
 */
using System;
using System.Reflection;

namespace BelteTor
{
    public class TK51CFDongle : TgDongle
    {
        public override string ProductName
        {
            get { return "EK87 2.4G Receiver"; }
        }

        public static Assembly Assembly = Assembly.GetExecutingAssembly();

        /// <summary>
        /// Must stay above s_swVersion, which reads it during static initialisation.
        /// </summary>
        private static System.Version s_version = Assembly.GetName().Version;
        private static Int32 s_swVersion = (s_version.Major << 24 |
                                           s_version.Minor << 16 |
                                           s_version.Build << 8 |
                                           s_version.Revision);

        public override Int32 SwVersion => s_swVersion;

        private UInt16[] _connectablePid = { 0x60 };
        public override UInt16[] ConnectablePid => _connectablePid;

        public TK51CFDongle() : base(0x260D, 0x37)
        { }

        public TK51CFDongle(object deviceObject) : base(0x260D, 0x37, deviceObject)
        { }
    }
}
