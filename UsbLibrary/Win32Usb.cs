using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace UsbLibrary
{
    /// <summary>
    /// Win32 HID and device-notification calls shared by the updater and the device transport.
    /// </summary>
    public static class Win32Usb
    {
        public static readonly IntPtr INVILD_HANLE_VALUE = new IntPtr(-1);

        /// <summary>HIDP_CAPS</summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct HidCaps
        {
            public short Usage;
            public short UsagePage;
            public ushort InputReportByteLength;
            public ushort OutputReportByteLength;
            public ushort FeatureReportByteLength;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 17)]
            public short[] Reserved;
            public short NumberLinkCollectionNodes;
            public short NumberInputButtonCaps;
            public short NumberInputValueCaps;
            public short NumberInputDataIndices;
            public short NumberOutputButtonCaps;
            public short NumberOutputValueCaps;
            public short NumberOutputDataIndices;
            public short NumberFeatureButtonCaps;
            public short NumberFeatureValueCaps;
            public short NumberFeatureDataIndices;
        }

        /// <summary>HIDP_ERROR_CODES(sev, code): HIDP_STATUS_SUCCESS is GetHidCode(0, 0).</summary>
        public static int GetHidCode(int sev, int code)
        {
            return (sev << 28) | (0x11 << 16) | code;
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern IntPtr CreateFile(string lpFileName, uint dwDesiredAccess, int dwShareMode, IntPtr lpSecurityAttributes, int dwCreationDisposition, int dwFlagsAndAttributes, IntPtr hTemplateFile);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool CloseHandle(IntPtr hFile);

        [DllImport("hid.dll", SetLastError = true)]
        public static extern bool HidD_GetPreparsedData(IntPtr hFile, out IntPtr lpData);

        [DllImport("hid.dll", SetLastError = true)]
        public static extern bool HidD_FreePreparsedData(ref IntPtr pData);

        [DllImport("hid.dll", SetLastError = true)]
        public static extern int HidP_GetCaps(IntPtr lpData, out HidCaps oCaps);

        [DllImport("hid.dll", SetLastError = true)]
        private static extern void HidD_GetHidGuid(out Guid gHid);

        [DllImport("hid.dll", SetLastError = true)]
        private static extern bool HidD_SetFeature(IntPtr hFile, byte[] lpReportBuffer, int reportBufferLength);

        [DllImport("hid.dll", SetLastError = true)]
        private static extern bool HidD_GetFeature(IntPtr hFile, byte[] lpReportBuffer, int reportBufferLength);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr RegisterDeviceNotification(IntPtr hwnd, ref DeviceBroadcastInterface oInterface, int nFlags);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool UnregisterDeviceNotification(IntPtr hHandle);

        /// <summary>DEV_BROADCAST_DEVICEINTERFACE without its name, as a notification filter.</summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct DeviceBroadcastInterface
        {
            public int Size;
            public int DeviceType;
            public int Reserved;
            public Guid ClassGuid;
        }

        /// <summary>The device interface class of every HID device.</summary>
        public static Guid HIDGuid
        {
            get
            {
                Guid gHid;
                HidD_GetHidGuid(out gHid);
                return gHid;
            }
        }

        /// <summary>
        /// Asks for WM_DEVICECHANGE arrival and removal messages of the interface class on the window.
        /// The handle returned is given back to UnregisterForUsbEvents.
        /// </summary>
        public static IntPtr RegisterForUsbEvents(IntPtr hWnd, Guid gClass)
        {
            DeviceBroadcastInterface oInterfaceIn = new DeviceBroadcastInterface();
            oInterfaceIn.Size = Marshal.SizeOf(oInterfaceIn);
            oInterfaceIn.ClassGuid = gClass;
            oInterfaceIn.DeviceType = 5;    // DBT_DEVTYP_DEVICEINTERFACE
            return RegisterDeviceNotification(hWnd, ref oInterfaceIn, 0);   // DEVICE_NOTIFY_WINDOW_HANDLE
        }

        public static bool UnregisterForUsbEvents(IntPtr hHandle)
        {
            return UnregisterDeviceNotification(hHandle);
        }

        /// <summary>
        /// Sends one feature report and reads the device's reply back into the same buffer.
        /// </summary>
        public static bool SetGetFeature(IntPtr handle, byte[] report)
        {
            return HidD_SetFeature(handle, report, report.Length) && HidD_GetFeature(handle, report, report.Length);
        }

        /// <summary>
        /// Reads the firmware version 0x00XXYYZZ of the device at devPath (JmDevice.CMD_VERSION; the
        /// reply holds X, Y and Z in bytes 2-4). version is left as it is when the device cannot be
        /// opened or does not answer.
        /// </summary>
        public static void OpenDevice(string devPath, ref int version)
        {
            IntPtr handle = CreateFile(devPath, 0xC0000000, 3, IntPtr.Zero, 3, 0, IntPtr.Zero);
            if (handle == IntPtr.Zero || handle == INVILD_HANLE_VALUE)
                return;
            byte[] report = new byte[JmDevice.ReportLength];
            report[1] = JmDevice.CMD_VERSION;
            if (SetGetFeature(handle, report))
                version = report[2] << 16 | report[3] << 8 | report[4];
            CloseHandle(handle);
        }

        public static void DebugString(string value)
        {
            Debugger.Log(0, null, value + "\n");
        }
    }
}
