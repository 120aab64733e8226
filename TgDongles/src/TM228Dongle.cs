/*
 * Describes one receiver model to the TgDongle base: its vendor and product IDs, display name,
 * paired product ID list and a software version packed from the executing assembly's version.
 */
using System;
using System.Reflection;

namespace BelteTor
{
    /// <summary>
    /// Receiver 0x260D/0x1116, paired with product ID 0x1111.
    /// </summary>
    public class TM228Dongle : TgDongle
    {
        public override string ProductName
        {
            get { return "A900 2.4G Receiver"; }
        }

        public static Assembly Assembly = Assembly.GetExecutingAssembly();

        /// <summary>
        /// Must come before s_swVersion, because of text-order static initialisation.
        /// </summary>
        private static System.Version s_version = Assembly.GetName().Version;
        private static Int32 s_swVersion = (s_version.Major << 24 |
                                           s_version.Minor << 16 |
                                           s_version.Build << 8 |
                                           s_version.Revision);

        public override Int32 SwVersion => s_swVersion;
        private UInt16[] _connectablePid = { 0x1111 };
        public override UInt16[] ConnectablePid => _connectablePid;

        public TM228Dongle() : base(0x260D, 0x1116)
        { }

        /// <summary>
        /// Same IDs as the parameterless constructor, with the device object also passed to the
        /// base.
        /// </summary>
        public TM228Dongle(object deviceObject) : base(0x260D, 0x1116, deviceObject)
        { }
    }
}
