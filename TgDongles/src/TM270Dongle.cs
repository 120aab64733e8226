using System;
using System.Reflection;

namespace BelteTor
{
    /// <summary>
    /// Receiver 0x260D/0x1131, which names its own updater executable and report ID 0x0A.
    /// </summary>
    public class TM270Dongle : TgDongle
    {
        public override string ProductName
        {
            get { return "A980 Pro 2.4G Receiver"; }
        }

        /// <summary>
        /// File name of the separate updater used for this receiver family. Subclasses inherit it.
        /// </summary>
        public override string FwUpdateTool
        {
            get { return "LANBERIO_Device_FirmwareUpdater_Hs.exe"; }
        }

        public static Assembly Assembly = Assembly.GetExecutingAssembly();

        /// <summary>
        /// Must precede s_swVersion, because static fields initialise in text order.
        /// </summary>
        private static System.Version s_version = Assembly.GetName().Version;
        private static Int32 s_swVersion = (s_version.Major << 24 |
                                           s_version.Minor << 16 |
                                           s_version.Build << 8 |
                                           s_version.Revision);

        public override Int32 SwVersion => s_swVersion;
        private UInt16[] _connectablePid = { 0x1130 };
        public override UInt16[] ConnectablePid => _connectablePid;
        /// <summary>
        /// HID report ID used for this receiver instead of the TgDongle default.
        /// </summary>
        public override int ReportId => 0x0A;

        public TM270Dongle() : base(0x260D, 0x1131)
        { }

        public TM270Dongle(object deviceObject) : base(0x260D, 0x1131, deviceObject)
        { }
    }
    /// <summary>
    /// Same receiver IDs and updater as TM270Dongle. It differs only in its name and its paired
    /// product ID 0x1129.
    /// </summary>
    public class TM270LcdDongle : TM270Dongle
    {
        public override string ProductName
        {
            get { return "A980 Pro Max 2.4G Receiver"; }
        }

        /// <summary>
        /// Reads the version through TM270Dongle.Assembly, because this class declares no Assembly
        /// field of its own. The result matches the base value.
        /// </summary>
        private static System.Version s_version = TM270Dongle.Assembly.GetName().Version;

        /// <summary>
        /// Same byte packing as the base, and it must stay below s_version.
        /// </summary>
        private static Int32 s_swVersion = (s_version.Major << 24 |
                                           s_version.Minor << 16 |
                                           s_version.Build << 8 |
                                           s_version.Revision);

        public override Int32 SwVersion => s_swVersion;

        private UInt16[] _connectablePid = { 0x1129 };
        public override UInt16[] ConnectablePid => _connectablePid;

        public override int ReportId => 0x0A;

        public TM270LcdDongle() : base()
        { }

        public TM270LcdDongle(object deviceObject) : base(deviceObject)
        { }
    }
    /// <summary>
    /// Uses the same receiver product ID 0x1131 as TM270Dongle, but is a separate branch from
    /// TgDongle. Only the paired product ID 0x1148 tells the two apart.
    /// </summary>
    public class TM270V2Dongle : TgDongle
    {
        public override string ProductName
        {
            get { return "A980 Pro 2.4G Receiver"; }
        }

        public override string FwUpdateTool
        {
            get { return "LANBERIO_Device_FirmwareUpdater_Hs.exe"; }
        }

        public static Assembly Assembly = Assembly.GetExecutingAssembly();

        /// <summary>
        /// Keep this above s_swVersion, which reads it during static initialisation.
        /// </summary>
        private static System.Version s_version = Assembly.GetName().Version;
        private static Int32 s_swVersion = (s_version.Major << 24 |
                                           s_version.Minor << 16 |
                                           s_version.Build << 8 |
                                           s_version.Revision);

        public override Int32 SwVersion => s_swVersion;
        private UInt16[] _connectablePid = { 0x1148 };
        public override UInt16[] ConnectablePid => _connectablePid;
        /// <summary>
        /// Report ID 0x0A, the same as TM270Dongle. This class does not inherit from it, so the
        /// value is repeated here.
        /// </summary>
        public override int ReportId => 0x0A;

        public TM270V2Dongle() : base(0x260D, 0x1131)
        { }

        public TM270V2Dongle(object deviceObject) : base(0x260D, 0x1131, deviceObject)
        { }
    }
#if LEFT_OUT_DUPLICATE // built copies: TM270V2LCD/src/TM270V2LcdDongle.cs, TM270V2LcdEnDongle.cs
    /// <summary>
    /// Inherits the 0x1131 receiver IDs and the updater, and pairs with 0x1150. Its name is shared
    /// with TM270V2LcdEnDongle, so the paired product ID is what separates the two.
    /// </summary>
    public class TM270V2LcdDongle : TM270V2Dongle
    {
        public override string ProductName
        {
            get { return "A980 Pro Max 2.4G Receiver"; }
        }

        /// <summary>
        /// Explicitly uses the base class's Assembly, because none is declared here.
        /// </summary>
        private static System.Version s_version = TM270V2Dongle.Assembly.GetName().Version;

        private static Int32 s_swVersion = (s_version.Major << 24 |
                                           s_version.Minor << 16 |
                                           s_version.Build << 8 |
                                           s_version.Revision);

        public override Int32 SwVersion => s_swVersion;

        private UInt16[] _connectablePid = { 0x1150 };
        public override UInt16[] ConnectablePid => _connectablePid;

        public override int ReportId => 0x0A;

        public TM270V2LcdDongle() : base()
        { }

        public TM270V2LcdDongle(object deviceObject) : base(deviceObject)
        { }
    }
    /// <summary>
    /// Identical to TM270V2LcdDongle apart from the paired product ID 0x1151.
    /// </summary>
    public class TM270V2LcdEnDongle : TM270V2Dongle
    {
        public override string ProductName
        {
            get { return "A980 Pro Max 2.4G Receiver"; }
        }

        /// <summary>
        /// Version comes from the base class's Assembly.
        /// </summary>
        private static System.Version s_version = TM270V2Dongle.Assembly.GetName().Version;

        private static Int32 s_swVersion = (s_version.Major << 24 |
                                           s_version.Minor << 16 |
                                           s_version.Build << 8 |
                                           s_version.Revision);

        public override Int32 SwVersion => s_swVersion;

        private UInt16[] _connectablePid = { 0x1151 };
        public override UInt16[] ConnectablePid => _connectablePid;

        public override int ReportId => 0x0A;

        public TM270V2LcdEnDongle() : base()
        { }

        public TM270V2LcdEnDongle(object deviceObject) : base(deviceObject)
        { }
    }
#endif
}
