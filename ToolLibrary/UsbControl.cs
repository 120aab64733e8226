using System.Runtime.InteropServices;

namespace ToolLibrary
{
    /// <summary>
    /// Feature report calls of hid.dll. The buffer is passed by its first byte, so length bytes
    /// are sent from it or written back into it; hid.dll returns a one-byte BOOLEAN.
    /// </summary>
    public static class UsbControl
    {
        [DllImport("hid.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool HidD_SetFeature(int handle, ref byte buffer, uint length);

        [DllImport("hid.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool HidD_GetFeature(int handle, ref byte buffer, uint length);
    }
}
