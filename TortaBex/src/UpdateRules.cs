namespace TortaBex
{
    /// <summary>
    /// The update window's rules that need no WPF: the firmware versions and the upgrade reports.
    /// </summary>
    public static class UpdateRules
    {
        public enum UpgradeResultParam
        {
            Success = 0x01,
            TimeOutError = 0x02,
            DeviceNotMatch = 0x03,
            MultiNormalDeviceError = 0x04,
            MultiBootDeviceError = 0x05,
            NotBootFoundDeviceError = 0x06,
            NormalUsbError = 0x07,
            BootUsbError = 0x08,
            BootDeviceError = 0x09
        }

        public enum UpgradeState
        {
            DownLoadFile = 0x01,
            UpgradeResult = 0x02,
            UpgradeState = 0x03,
        }

        public struct Version
        {
            public int X;
            public int Y;
            public int Z;
        }

        public static Version GetVersionInt(string ver)
        {
            // If the string does not have exactly three dot-separated parts, the result stays
            // 0.0.0. int.Parse throws on any part that is not a decimal number.
            Version version = new Version();
            string[] str = ver.Split('.');
            if (str.Length == 3)
            {
                version.X = int.Parse(str[0]);
                version.Y = int.Parse(str[1]);
                version.Z= int.Parse(str[2]);
            }
            return version;
        }

        public static string VersionToString(Version ver)
        {         
            // This uses the same format as NowVerNum, so the two labels read alike. Z is printed
            // in hex, so a file version of "1.2.16" is shown as "1.2.10".
            return string.Format("{0}.{1}.{2:X2}", ver.X, ver.Y, ver.Z);          
        }

        /// <summary>
        /// This is the inverse of the packed device layout. For example, 0x01020A becomes X=1, Y=2,
        /// Z=10. Any bits above bit 23 are ignored.
        /// </summary>
        public static Version GetVersionHex(int ver)
        {
            Version version = new Version();
            version.X = (ver & 0xFF0000) >> 16;
            version.Y = (ver & 0xFF00) >> 8;
            version.Z = ver & 0xFF;
            return version;
        }
        
        /// <summary>
        /// This returns true only when newVer is strictly greater, comparing X first, then Y, then
        /// Z. Equal versions return false, so no update is offered. For example, now 1.2.5 against
        /// new 1.3.0 gives true, and 2.0.0 against 1.9.9 gives false.
        /// </summary>
        public static bool CompareVerion(Version nowVer, Version newVer)
        {
            if (newVer.X > nowVer.X )
            {
                return true;
            }
            else if (newVer.X == nowVer.X)
            {
                if (newVer.Y > nowVer.Y)
                    return true;
                else if (newVer.Y == nowVer.Y)
                {
                    if (newVer.Z > nowVer.Z)
                        return true;
                    else
                        return false;
                }
                else
                {
                    return false;
                }
            }
            return false;
        }

        public enum UPDATE_STATE
        {
            STATE_NORMAL,
            STATE_UPDATING,
            STATE_UPDATED,
            STATE_FILED,
            STATE_FW_READY
        }

        /// <summary>
        /// Only packets whose first byte is 0x07 are handled. Byte 1 selects the kind of report,
        /// and byte 2 holds either a percent from 0 to 100 or a result code. A download report
        /// means updating; of the results only the code 0x01, which matches
        /// UpgradeResultParam.Success, counts as success, and any other code is a failure, without
        /// saying which error it was. The state byte and any other value are ignored (null).
        /// </summary>
        public static UPDATE_STATE? UpgradeStateOf(byte[] command)
        {
            if (command[0] == 0x07)
            {
                switch ((UpgradeState)command[1])
                {
                    case UpgradeState.DownLoadFile:
                        return UPDATE_STATE.STATE_UPDATING;
                    case UpgradeState.UpgradeResult:
                        return command[2] == (byte)UpgradeResultParam.Success ? UPDATE_STATE.STATE_UPDATED : UPDATE_STATE.STATE_FILED;
                }
            }
            return null;
        }
    }
}
