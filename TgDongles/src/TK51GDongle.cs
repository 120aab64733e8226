/*
 * Describes three receivers that share vendor ID 0x260D and product ID 0x42. TK51GDongle sets
 * those IDs and the version packing. TK51GFDongle and TK51GOldDongle derive from it and change
 * only the display name and the paired product ID, so they inherit its SwVersion.
 */
using System;
using System.Reflection;

namespace BelteTor
{
    public class TK51GDongle : TgDongle
    {
        public override string ProductName
        {
            get { return "TK51G 2.4G Receiver"; }
        }

        public static Assembly Assembly = Assembly.GetExecutingAssembly();


        private static System.Version s_version = Assembly.GetName().Version;
        private static Int32 s_swVersion = (s_version.Major << 24 |
                                           s_version.Minor << 16 |
                                           s_version.Build << 8 |
                                           s_version.Revision);

        public override Int32 SwVersion => s_swVersion;
        private UInt16[] _connectablePid = { 0x45 };
        public override UInt16[] ConnectablePid => _connectablePid;

        public TK51GDongle() : base(0x260D, 0x42)
        { }

        public TK51GDongle(object deviceObject) : base(0x260D, 0x42, deviceObject)
        { }
    }

    public class TK51GFDongle : TK51GDongle
    {
        public override string ProductName
        {
            get { return "TK51GF 2.4G Receiver"; }
        }

        /// <summary>
        /// ConnectablePid is overridden to return this field, so a TK51GFDongle reports 0x46 and
        /// never the base value 0x45.
        /// </summary>
        private UInt16[] _connectablePid = { 0x46 };
        public override UInt16[] ConnectablePid => _connectablePid;

        /// <summary>
        /// Chains to TK51GDongle's constructor, which passes 0x260D and 0x42 on to TgDongle.
        /// </summary>
        public TK51GFDongle() : base()
        { }

        public TK51GFDongle(object deviceObject) : base(deviceObject)
        { }
    }

    public class TK51GOldDongle : TK51GDongle
    {
        public override string ProductName
        {
            get { return "K75 2.4G Receiver"; }
        }

        /// <summary>
        /// The paired ID 0x41 is what tells this receiver apart from the other 0x42 models.
        /// </summary>
        private UInt16[] _connectablePid = { 0x41 };
        public override UInt16[] ConnectablePid => _connectablePid;

        public TK51GOldDongle() : base()
        { }

        public TK51GOldDongle(object deviceObject) : base(deviceObject)
        { }
    }
}
