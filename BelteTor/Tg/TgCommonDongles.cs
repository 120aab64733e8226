namespace BelteTor
{
    /// <summary>
    /// The common receiver 0x260D/0x0037, shared by several keyboards; the products tell it apart
    /// by ConnectablePid.
    /// </summary>
    public class TgCommonDongle0037 : TgDongle, IDongle
    {
        public override string ProductName
        {
            get { return "Common 2.4G Receiver"; }
        }

        public TgCommonDongle0037() : base(0x260D, 0x0037)
        {
        }

        public TgCommonDongle0037(object deviceObject) : base(0x260D, 0x0037, deviceObject)
        {
        }
    }

    /// <summary>
    /// The high-speed mouse receiver 0x260D/0x1131: report id 0x0A and its own updater.
    /// </summary>
    public class TgCommonDongle1131 : TgDongle, IDongle
    {
        public override int ReportId
        {
            get { return 0x0A; }
        }

        public override string FwUpdateTool
        {
            get { return "LANBERIO_Device_FirmwareUpdater_Hs.exe"; }
        }

        public TgCommonDongle1131() : base(0x260D, 0x1131)
        {
        }

        public TgCommonDongle1131(object deviceObject) : base(0x260D, 0x1131, deviceObject)
        {
        }
    }

    /// <summary>
    /// The receiver 0x260D/0x0171. Its products set their own command timing (SetCounts,
    /// BusyGetCounts, CmdDelay).
    /// </summary>
    public class TgCommonDongle0171 : TgDongle, IDongle
    {
        public TgCommonDongle0171() : base(0x260D, 0x0171)
        {
        }

        public TgCommonDongle0171(object deviceObject) : base(0x260D, 0x0171, deviceObject)
        {
        }
    }

    /// <summary>
    /// The receiver 0x260D/0x0211.
    /// </summary>
    public class TgCommonDongle0211 : TgDongle, IDongle
    {
        public TgCommonDongle0211() : base(0x260D, 0x0211)
        {
        }

        public TgCommonDongle0211(object deviceObject) : base(0x260D, 0x0211, deviceObject)
        {
        }
    }
}
