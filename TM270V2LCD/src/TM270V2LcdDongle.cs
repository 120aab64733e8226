/*
 * Describes the 2.4G receiver that accepts devices with ID 0x1150, and reports a name, an updater
 * program name and a software version packed from this assembly's version.
 */
using System;
using System.Reflection;

namespace BelteTor
{
    public class TM270V2LcdDongle : TgCommonDongle1131
    {
        public static Assembly Assembly = System.Reflection.Assembly.GetExecutingAssembly();
        /// <summary>
        /// Static initializers run in the order they are written, so Assembly must stay above this
        /// line or it is still null here.
        /// </summary>
        private static Version version = Assembly.GetName().Version;
        private static int s_swVersion = version.Major << 24 | version.Minor << 16 | version.Build << 8 | version.Revision;
        private ushort[] _connectablePid = { 0x1150 };

        public TM270V2LcdDongle()
            : base()
        {
        }

        public TM270V2LcdDongle(object deviceObject)
            : base(deviceObject)
        {
        }


        public override string ProductName { get { return "A980 Pro Max 2.4G Receiver"; } }

        public override string FwUpdateTool { get { return "LANBERIO_Device_FirmwareUpdater_Hs.exe"; } }

        public override int SwVersion { get { return s_swVersion; } }

        public override ushort[] ConnectablePid
        {
            get { return _connectablePid; }
        }
    }
    
}
