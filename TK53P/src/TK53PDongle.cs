/*
 * Represents the keyboard's 2.4G receiver by reusing the common receiver base and supplying only a
 * product name, a version number packed from this assembly's version, and the keyboard product ids
 * it accepts.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

using UsbHidDevice;

namespace BelteTor
{
    public class TK53PDongle : TgCommonDongle0211
    {

        public static Assembly Assembly = Assembly.GetExecutingAssembly();
        private static Version s_version = Assembly.GetName().Version;
        private static int s_swVersion = s_version.Major << 24 | s_version.Minor << 16 | s_version.Build << 8 | s_version.Revision;
        /// <summary>
        /// Product ids this receiver will accept a keyboard connection from. Only 0x210 is listed.
        /// </summary>
        ushort[] _connectablePid = new ushort[]
        {
            0x210,
        };
        public TK53PDongle() : base()
        {
        }

        public TK53PDongle(object deviceObject) : base(deviceObject)
        {

        }

        public override string ProductName => $"TK53P 2.4G Receiver";

        public override int SwVersion => s_swVersion;




        public override ushort[] ConnectablePid => this._connectablePid;

    }
}
