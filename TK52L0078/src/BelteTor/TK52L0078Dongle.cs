/*
 * Identifies a USB receiver by fixed IDs 0x260D/0x0112, names it, lists 0x0078 as its one
 * connectable product ID, and reports a version taken from the running assembly.
 */
using System;
using System.Reflection;

namespace BelteTor {
  public class TK52L0078Dongle : TgRTDongle {

    public TK52L0078Dongle() : base(0x260D, 0x0112) { }

    public TK52L0078Dongle(object deviceObject) : base(0x260D, 0x0112, deviceObject)
    {
    }

    public override string ProductName { get { return "USB 2.4G Receiver"; } }

    public override int SwVersion { get { return s_swVersion; } }

    /// <summary>
    /// Static initializers run in text order, so this must stay above s_version, which reads it.
    /// </summary>
    public static Assembly Assembly = Assembly.GetExecutingAssembly();
    static Version s_version = Assembly.GetName().Version;
    static int s_swVersion = (s_version.Major << 24 | s_version.Minor << 16 | s_version.Build << 8 | s_version.Revision);

    ushort[] _connectablePid = new ushort[] { 0x0078 };
    public override ushort[] ConnectablePid { get { return _connectablePid; } }
  }
}
