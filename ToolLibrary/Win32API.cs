/*
 * Handles Windows device-interface notifications for USB arrival and removal.
 * RegisterDevNotification registers a window for one interface class and stores the returned
 * handle by window in a static dictionary. UnregisterDevNotification looks that handle up and
 * removes it, and a window registered twice keeps only the newer handle. The remaining helpers
 * read the device path out of a broadcast and take the VID and PID from that path.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace ToolLibrary
{
    public static class Win32API
    {
        /// <summary>
        /// USB arrival and removal: registers a window for device-interface broadcasts
        /// (WM_DEVICECHANGE) and reads the device path, VID and PID out of a broadcast.
        /// </summary>
        public static class UsbHidCtrl
        {
            public static readonly Guid GUID_DEVINTERFACE_USB_DEVICE = new Guid("A5DCBF10-6530-11D2-901F-00C04FB951ED");

            /// <summary>
            /// Zero tells RegisterDeviceNotification that the recipient is a window handle, so
            /// broadcasts arrive as WM_DEVICECHANGE messages.
            /// </summary>
            private const int DEVICE_NOTIFY_WINDOW_HANDLE = 0;

            public enum DeviceType
            {
                DeviceInterface = 5,
            }

            [StructLayout(LayoutKind.Sequential)]
            public struct DEV_BROADCAST_HDR
            {
                public int dbch_size;
                public int dbch_devicetype;
                public int dbch_reserved;
            }

            /// <summary>
            /// A broadcast as the window receives it for a device interface: the header, the
            /// interface class and the first character of the NUL-terminated device path.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
            public struct DEV_BROADCAST_HANDLE
            {
                public int dbch_size;
                public int dbch_devicetype;
                public int dbch_reserved;
                public Guid dbcc_classguid;
                /// <summary>
                /// Only the first character is declared; the rest of the path follows it in the
                /// same memory block, which is how GetDevPath reads all of it.
                /// </summary>
                public char dbcc_name;
            }

            [StructLayout(LayoutKind.Sequential)]
            private struct DEV_BROADCAST_DEVICEINTERFACE
            {
                public int dbcc_size;
                public int dbcc_devicetype;
                public int dbcc_reserved;
                public Guid dbcc_classguid;
                public short dbcc_name;
            }

            [DllImport("user32.dll", SetLastError = true)]
            private static extern IntPtr RegisterDeviceNotification(IntPtr hRecipient, ref DEV_BROADCAST_DEVICEINTERFACE notificationFilter, int flags);

            [DllImport("user32.dll", SetLastError = true)]
            private static extern bool UnregisterDeviceNotification(IntPtr handle);

            private static readonly Dictionary<IntPtr, IntPtr> s_notifications = new Dictionary<IntPtr, IntPtr>();

            public static void RegisterDevNotification(IntPtr hwnd, Guid classGuid)
            {
                DEV_BROADCAST_DEVICEINTERFACE filter = new DEV_BROADCAST_DEVICEINTERFACE();
                // The filter's size field has to match its marshalled size, or the registration is
                // rejected.
                filter.dbcc_size = Marshal.SizeOf(filter);
                filter.dbcc_devicetype = (int)DeviceType.DeviceInterface;
                filter.dbcc_classguid = classGuid;
                IntPtr handle = RegisterDeviceNotification(hwnd, ref filter, DEVICE_NOTIFY_WINDOW_HANDLE);
                if (handle != IntPtr.Zero)
                {
                    // A failed registration returns a zero handle, which is not stored, so a later
                    // unregister for that window does nothing.
                    s_notifications[hwnd] = handle;
                }
            }

            public static void UnregisterDevNotification(IntPtr hwnd)
            {
                IntPtr handle;
                // A window that was never registered, or that was already unregistered, is
                // ignored.
                if (s_notifications.TryGetValue(hwnd, out handle))
                {
                    UnregisterDeviceNotification(handle);
                    s_notifications.Remove(hwnd);
                }
            }

            public static unsafe string GetDevPath(DEV_BROADCAST_HANDLE* broadcast)
            {
                // The string runs from dbcc_name up to the first NUL, so this is only valid for a
                // device-interface broadcast that carries a terminated name.
                return new string(&broadcast->dbcc_name);
            }

            /// <summary>
            /// The hex number after "vid_" in a path such as \\?\USB#VID_260D&amp;PID_1234#..., or 0.
            /// </summary>
            public static uint GetUsbVid(string devicePath)
            {
                return GetHexAfter(devicePath, "vid_");
            }

            public static uint GetUsbPid(string devicePath)
            {
                // Follows the same rule as GetUsbVid, using the "pid_" tag.
                return GetHexAfter(devicePath, "pid_");
            }

            private static uint GetHexAfter(string devicePath, string tag)
            {
                // Only the first match counts, and exactly four hex digits are taken; for example
                // "VID_260D" gives 0x260D = 9741. A null path is treated as empty and gives 0.
                Match match = Regex.Match(devicePath ?? "", tag + "([0-9a-f]{4})", RegexOptions.IgnoreCase);
                return match.Success ? uint.Parse(match.Groups[1].Value, NumberStyles.HexNumber) : 0;
            }
        }
    }
}
