/*
 * Holds the message numbers the shell compares incoming window messages against, and the user32
 * and wininet signatures it calls; the UM_ values are plain offsets from WM_USER, so every process
 * exchanging them must use these same numbers.
 */
using System;
using System.Runtime.InteropServices;

namespace BelteTor
{
    /// <summary>
    /// Window messages, the program's own UM_ messages (shared with TgService and the updater) and the
    /// user32/wininet calls the shell makes.
    /// </summary>
    public static class Win32
    {
        public const int WM_COPYDATA = 0x004A;
        public const int WM_POWERBROADCAST = 0x0218;
        public const int WM_DEVICECHANGE = 0x0219;
        public const int WM_USER = 0x0400;

        public const int PBT_APMSUSPEND = 0x0004;
        public const int PBT_APMRESUMEAUTOMATIC = 0x0012;

        /// <summary>
        /// The UM_ codes count up from WM_USER + 1, since values below WM_USER belong to the
        /// system; a new message takes the next free offset, 0x0409 after UM_DEVICE_SWITCH.
        /// </summary>
        public const int UM_DATA = WM_USER + 1;
        public const int UM_LAST_SW_VER = WM_USER + 2;
        public const int UM_SERVER_CONNECTED = WM_USER + 3;
        public const int UM_SERVER_CONNECT_DISABLE = WM_USER + 4;
        public const int UM_SERVER_DISCONNECTED = WM_USER + 5;
        public const int UM_FW_DOWNLOAD_FINISHED = WM_USER + 6;
        public const int UM_CLOSE_DRIVER = WM_USER + 7;
        public const int UM_DEVICE_SWITCH = WM_USER + 8;

        public enum DeviceChangeFlag
        {
            DBT_DEVICEARRIVAL = 0x8000,
            DBT_DEVICEREMOVECOMPLETE = 0x8004,
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int X;
            public int Y;
        }

        [DllImport("user32.dll")]
        public static extern bool GetCursorPos(out POINT pt);

        /// <summary>
        /// Queues the message and returns without waiting for it to be handled; false means it was
        /// not queued.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool PostMessage(IntPtr hWnd, int msg, int wParam, int lParam);

        [DllImport("user32.dll")]
        public static extern uint MapVirtualKeyEx(uint uCode, uint uMapType, IntPtr dwhkl);

        /// <summary>
        /// Writes the connection flags into flags; reserved must be 0.
        /// </summary>
        [DllImport("wininet.dll")]
        public static extern bool InternetGetConnectedState(ref int flags, int reserved);
    }
}
