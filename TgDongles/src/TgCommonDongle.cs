using System;
using System.Reflection;

namespace BelteTor
{
    /// <summary>
    /// Shares product ID 0x37 with TK51VLedDongle and TK51CFDongle. It overrides no ConnectablePid,
    /// so it uses whatever TgDongle supplies.
    /// </summary>
    public class TgCommonDongle : TgDongle, IDongle
    {
        public override string ProductName
        {
            get { return "Common 2.4G Receiver"; }
        }

        public static Assembly Assembly = Assembly.GetExecutingAssembly();

        /// <summary>
        /// Keep this above s_swVersion, because static initialisers run in text order.
        /// </summary>
        private static System.Version s_version = Assembly.GetName().Version;
        private static Int32 s_swVersion = (s_version.Major << 24 |
                                           s_version.Minor << 16 |
                                           s_version.Build << 8 |
                                           s_version.Revision);

        public override Int32 SwVersion => s_swVersion;

        public TgCommonDongle() : base(0x260D, 0x37)
        { }

        public TgCommonDongle(object deviceObject) : base(0x260D, 0x37, deviceObject)
        { }
    }

    /// <summary>
    /// Inherits vendor and product ID 0x260D/0x37 from TgCommonDongle. Only the paired product ID
    /// 0x36 and the name set this model apart from the other 0x37 receivers.
    /// </summary>
    public class TK51NLedDongle : TgCommonDongle
    {
        public override string ProductName
        {
            get { return "K98 2.4G Receiver"; }
        }

        public static Assembly Assembly = Assembly.GetExecutingAssembly();

        /// <summary>
        /// Keep this above s_swVersion, because it is read during static initialisation.
        /// </summary>
        private static System.Version s_version = Assembly.GetName().Version;
        private static Int32 s_swVersion = (s_version.Major << 24 |
                                            s_version.Minor << 16 |
                                            s_version.Build << 8 |
                                            s_version.Revision);

        public override Int32 SwVersion => s_swVersion;

        private UInt16[] _connectablePid = { 0x36 };
        public override UInt16[] ConnectablePid => _connectablePid;

        public TK51NLedDongle() : base()
        { }

        public TK51NLedDongle(object deviceObject) : base(deviceObject)
        { }
    }

#if LEFT_OUT_DUPLICATE // built copy: TK51U/src (TK51UDongle : TgCommonDongle0037)
    /// <summary>
    /// Same receiver IDs as TgCommonDongle. It is told apart only by the paired product ID 0x39.
    /// </summary>
    public class TK51UDongle : TgCommonDongle
    {
        public override string ProductName
        {
            get { return "Z68 2.4G Receiver"; }
        }

        public static Assembly Assembly = Assembly.GetExecutingAssembly();

        private static System.Version s_version = Assembly.GetName().Version;
        private static Int32 s_swVersion = (s_version.Major << 24 |
                                            s_version.Minor << 16 |
                                            s_version.Build << 8 |
                                            s_version.Revision);

        public override Int32 SwVersion => s_swVersion;

        private UInt16[] _connectablePid = { 0x39 };
        public override UInt16[] ConnectablePid => _connectablePid;

        public TK51UDongle() : base()
        { }

        public TK51UDongle(object deviceObject) : base(deviceObject)
        { }
    }
#endif
}
