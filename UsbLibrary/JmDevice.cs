using System;
using System.Linq;
using System.Threading;
using HidSharp;

namespace UsbLibrary
{
    /// <summary>
    /// The updater's side of a device with vendor id 260D, in normal mode (the product's pid) or in
    /// its boot loader (the boot pid). A device is named by its HID path. Each command is one 65-byte
    /// feature report, [1] the command and [2..] its data, and the reply is read back into the same
    /// buffer. The firmware image starts with the boot pid and the normal pid, two bytes each,
    /// little endian.
    /// </summary>
    public static class JmDevice
    {
        public const string VID = "260D";
        public const int ReportLength = 65;
        public const byte CMD_VERSION = 0x01;   // reply: [2] X, [3] Y, [4] Z
        const byte CMD_BOOT = 0x02;             // normal mode: restart in the boot loader
        const byte CMD_WRITE = 0x03;            // [2..5] offset, [6] count, [7..] data
        const byte CMD_FINISH = 0x04;           // [2..5] length; reply [2]: 0 busy, 1 done, other refused
        const int BlockSize = ReportLength - 7;

        /// <summary>
        /// The HID paths of the command interface (65-byte feature reports) of every device with
        /// this vendor and product id, both hex and of any case.
        /// </summary>
        public static string[] FindHidDevicesByDefaultDeviceId(string vid, string pid)
        {
            return DeviceList.Local.GetHidDevices(Convert.ToInt32(vid, 16), Convert.ToInt32(pid, 16))
                .Where(d => d.GetMaxFeatureReportLength() == ReportLength).Select(d => d.DevicePath).ToArray();
        }

        /// <summary>
        /// The devices in the boot loader that the firmware image is meant for.
        /// </summary>
        public static string[] FindBootDevices(byte[] fwData)
        {
            return FindHidDevicesByDefaultDeviceId(VID, (fwData[0] | fwData[1] << 8).ToString("X4"));
        }

        /// <summary>
        /// The firmware version 0x00XXYYZZ, or 0 when it cannot be read.
        /// </summary>
        public static int GetVersion(string id)
        {
            int version = 0;
            Win32Usb.OpenDevice(id, ref version);
            return version;
        }

        /// <summary>
        /// Flashes the image on a worker thread. The handler gets 07 01 percent after each block, then
        /// 07 02 result: 01 success, 02 time-out, 04 several normal devices, 05 several boot devices,
        /// 06 no device or no boot loader, 07 normal USB error, 08 boot USB error, 09 image refused.
        /// A device in normal mode is first restarted in its boot loader, which has timeout ms to
        /// appear; the boot loader has as long to check the image.
        /// </summary>
        public static void UsbUpgrade_Start(byte[] fwData, Action<byte[]> handler, int timeout)
        {
            new Thread(() => handler(new byte[] { 0x07, 0x02, Upgrade(fwData, handler, timeout) })) { IsBackground = true }.Start();
        }

        private static byte Upgrade(byte[] fwData, Action<byte[]> handler, int timeout)
        {
            var boot = FindBootDevices(fwData);
            if (boot.Length == 0)
            {
                var normal = FindHidDevicesByDefaultDeviceId(VID, (fwData[2] | fwData[3] << 8).ToString("X4"));
                if (normal.Length != 1)
                    return normal.Length == 0 ? (byte)0x06 : (byte)0x04;
                IntPtr device = Win32Usb.CreateFile(normal[0], 0xC0000000, 3, IntPtr.Zero, 3, 0, IntPtr.Zero);
                bool sent = device != Win32Usb.INVILD_HANLE_VALUE && Win32Usb.SetGetFeature(device, Report(CMD_BOOT, 0));
                Win32Usb.CloseHandle(device);
                if (!sent)
                    return 0x07;
                for (int waited = 0; (boot = FindBootDevices(fwData)).Length == 0; waited += 100)
                {
                    if (waited >= timeout)
                        return 0x06;
                    Thread.Sleep(100);
                }
            }
            if (boot.Length > 1)
                return 0x05;

            IntPtr handle = Win32Usb.CreateFile(boot[0], 0xC0000000, 3, IntPtr.Zero, 3, 0, IntPtr.Zero);
            if (handle == Win32Usb.INVILD_HANLE_VALUE)
                return 0x08;
            try
            {
                int percent = -1;
                for (int offset = 0; offset < fwData.Length; offset += BlockSize)
                {
                    int count = Math.Min(BlockSize, fwData.Length - offset);
                    var report = Report(CMD_WRITE, offset);
                    report[6] = (byte)count;
                    Array.Copy(fwData, offset, report, 7, count);
                    if (!Win32Usb.SetGetFeature(handle, report))
                        return 0x08;
                    if (percent != (offset + count) * 100 / fwData.Length)
                        handler(new byte[] { 0x07, 0x01, (byte)(percent = (offset + count) * 100 / fwData.Length) });
                }
                for (int waited = 0; ; waited += 100)
                {
                    var report = Report(CMD_FINISH, fwData.Length);
                    if (!Win32Usb.SetGetFeature(handle, report))
                        return 0x08;
                    if (report[2] != 0)
                        return report[2] == 0x01 ? (byte)0x01 : (byte)0x09;
                    if (waited >= timeout)
                        return 0x02;
                    Thread.Sleep(100);
                }
            }
            finally
            {
                Win32Usb.CloseHandle(handle);
            }
        }

        private static byte[] Report(byte command, int value)
        {
            var report = new byte[ReportLength];
            report[1] = command;
            BitConverter.GetBytes(value).CopyTo(report, 2);
            return report;
        }
    }
}
