using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace BelteTor
{
    /// <summary>
    /// The program's input side: registers the window for raw input from the devices' vendor
    /// collections, parses WM_INPUT into an RIDevice, and hands each remapped key's function
    /// (VirtualFunctionParam) to the program's callback, which carries it out.
    /// </summary>
    public static unsafe class DataSource
    {
        public const int WM_INPUT = 0x00FF;

        public delegate void VirtualFunctionCallbackFunc(IntPtr pParam);

        /// <summary>
        /// The program's handler of a key function; every Set*VirturalFunction call passes it along.
        /// </summary>
        public static VirtualFunctionCallbackFunc callbackFunc;

        /// <summary>
        /// The attached devices, in the order whose index is RIDevice.devId.
        /// </summary>
        public static IList<DeviceBase> Devices;

        /// <summary>
        /// The attached receivers, in the order whose index is RIDevice.devId of a receiver's
        /// connection report.
        /// </summary>
        public static IList<DeviceBase> Dongles;

        private const ushort VENDOR_USAGE_PAGE = 0xFF00;
        private const int RIDEV_REMOVE = 0x01;
        private const int RIDEV_PAGEONLY = 0x20;
        private const int RIDEV_INPUTSINK = 0x100;
        private const uint RID_INPUT = 0x10000003;
        private const uint RIDI_DEVICEINFO = 0x2000000b;
        private const int RIM_TYPEMOUSE = 0;
        private const int RIM_TYPEKEYBOARD = 1;
        private const int RIM_TYPEHID = 2;
        private const int MOUSEEVENTF_WHEEL = 0x0800;
        private const int WHEEL_DELTA = 120;
        private const int WH_KEYBOARD_LL = 13;
        /// <summary> NotificationProc's report type of a receiver's connection change </summary>
        private const byte WIRELESS_NOTIFICATION = 7;
        private const int VK_LWIN = 0x5B;
        private const int VK_RWIN = 0x5C;
        private const int VK_APPS = 0x5D;

        [StructLayout(LayoutKind.Sequential)]
        private struct RAWINPUTDEVICE
        {
            public ushort usUsagePage;
            public ushort usUsage;
            public int dwFlags;
            public IntPtr hwndTarget;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct RAWINPUTHEADER
        {
            public int dwType;
            public int dwSize;
            public IntPtr hDevice;
            public IntPtr wParam;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct RID_DEVICE_INFO_HID
        {
            public int cbSize;
            public int dwType;
            public int dwVendorId;
            public int dwProductId;
            public int dwVersionNumber;
            public ushort usUsagePage;
            public ushort usUsage;
        }

        private delegate IntPtr LowLevelKeyboardProc(int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool RegisterRawInputDevices(RAWINPUTDEVICE[] devices, int count, int size);

        [DllImport("user32.dll")]
        private static extern int GetRawInputData(IntPtr hRawInput, uint command, byte[] data, ref int size, int headerSize);

        [DllImport("user32.dll")]
        private static extern int GetRawInputDeviceInfo(IntPtr hDevice, uint command, ref RID_DEVICE_INFO_HID data, ref int size);

        [DllImport("user32.dll")]
        private static extern void mouse_event(int flags, int dx, int dy, int data, UIntPtr extraInfo);

        [DllImport("user32.dll")]
        private static extern IntPtr SetWindowsHookEx(int idHook, LowLevelKeyboardProc proc, IntPtr hMod, uint threadId);

        [DllImport("user32.dll")]
        private static extern bool UnhookWindowsHookEx(IntPtr hook);

        [DllImport("user32.dll")]
        private static extern IntPtr CallNextHookEx(IntPtr hook, int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("kernel32.dll")]
        private static extern IntPtr GetModuleHandle(string name);

        private static IntPtr _hookWindow = IntPtr.Zero;
        private static IntPtr _keyboardHook = IntPtr.Zero;
        private static readonly LowLevelKeyboardProc _keyboardProc = KeyboardHookProc;
        /// <summary>
        /// Keys pressed while their Fn function was taken (0 mouse, 1 keyboard); they keep the Fn
        /// table until released.
        /// </summary>
        private static readonly HashSet<long> _fnBoundKeys = new HashSet<long>();

        public static void InitOsdDialog()
        {
            _fnBoundKeys.Clear();
        }

        /// <summary>
        /// Input from every vendor collection, also while the window is in the background.
        /// </summary>
        public static bool RegisterRawInputHook(IntPtr hwnd)
        {
            var rid = new RAWINPUTDEVICE[] { new RAWINPUTDEVICE { usUsagePage = VENDOR_USAGE_PAGE, usUsage = 0, dwFlags = RIDEV_PAGEONLY | RIDEV_INPUTSINK, hwndTarget = hwnd } };
            _hookWindow = hwnd;
            return RegisterRawInputDevices(rid, rid.Length, Marshal.SizeOf(typeof(RAWINPUTDEVICE)));
        }

        public static bool UnRegisterRawInputHook()
        {
            var rid = new RAWINPUTDEVICE[] { new RAWINPUTDEVICE { usUsagePage = VENDOR_USAGE_PAGE, usUsage = 0, dwFlags = RIDEV_PAGEONLY | RIDEV_REMOVE, hwndTarget = IntPtr.Zero } };
            _hookWindow = IntPtr.Zero;
            BlockHotKeys(IntPtr.Zero, false);
            return RegisterRawInputDevices(rid, rid.Length, Marshal.SizeOf(typeof(RAWINPUTDEVICE)));
        }

        /// <summary>
        /// Fills the RIDevice at pRiDevice from the WM_INPUT lParam and tells what it is: 6 keyboard,
        /// 7 mouse; a HID report gets the code of its device's family (3 Jm, 4 Hy, 8 HyOHID, 5 Alexsa,
        /// 9 Qf), and for the others 2 (notification) when its report id is the device's ReportId,
        /// else 1 (key report). A receiver's connection report (byte 1 the connection type, on the
        /// receiver's report id) is 2 with devId the index in Dongles of the receiver that pairs the
        /// product it names; its other reports belong to the product connected through it. 0:
        /// nothing usable.
        /// </summary>
        public static int ParseRawInputHidData(IntPtr lParam, int pRiDevice)
        {
            var riDevice = (RIDevice*)pRiDevice;
            riDevice->devId = -1;
            int headerSize = Marshal.SizeOf(typeof(RAWINPUTHEADER));
            int size = 0;
            GetRawInputData(lParam, RID_INPUT, null, ref size, headerSize);
            if (size <= headerSize)
            {
                return 0;
            }
            var buffer = new byte[size];
            if (GetRawInputData(lParam, RID_INPUT, buffer, ref size, headerSize) != size)
            {
                return 0;
            }
            RAWINPUTHEADER header;
            fixed (byte* p = buffer)
            {
                header = *(RAWINPUTHEADER*)p;
            }
            if (header.dwType == RIM_TYPEKEYBOARD)
            {
                return 6;
            }
            if (header.dwType == RIM_TYPEMOUSE)
            {
                return 7;
            }
            if (header.dwType != RIM_TYPEHID)
            {
                return 0;
            }
            var info = new RID_DEVICE_INFO_HID();
            int infoSize = info.cbSize = Marshal.SizeOf(typeof(RID_DEVICE_INFO_HID));
            if (GetRawInputDeviceInfo(header.hDevice, RIDI_DEVICEINFO, ref info, ref infoSize) <= 0)
            {
                return 0;
            }
            riDevice->vid = (uint)info.dwVendorId;
            riDevice->pid = (uint)info.dwProductId;
            // RAWHID: dwSizeHid, dwCount, then dwCount reports of dwSizeHid bytes; the first is kept.
            int sizeHid = BitConverter.ToInt32(buffer, headerSize);
            int count = Math.Min(Math.Min(sizeHid, 64), size - headerSize - 8);
            riDevice->HidData.count = (uint)count;
            Marshal.Copy(buffer, headerSize + 8, (IntPtr)riDevice->HidData.data, count);

            DeviceBase device = null;
            if (Devices != null)
            {
                for (int i = 0; i < Devices.Count; i++)
                {
                    if (Devices[i].Vid == riDevice->vid && Devices[i].Pid == riDevice->pid)
                    {
                        riDevice->devId = i;
                        device = Devices[i];
                        break;
                    }
                }
            }
            // No file gives a receiver's report ids (chosen): the connection report is taken on the
            // receiver's ReportId, as a wired Tg device's notifications are. The receiver classes
            // of one receiver id each pair the products they name: the report goes to the one that
            // pairs the product it names (bytes 4-5, high byte first, as WirelessNotificationProc
            // reads them).
            int pairedPid = riDevice->HidData.data[4] << 8 | riDevice->HidData.data[5];
            for (int i = 0; device == null && Dongles != null && i < Dongles.Count; i++)
            {
                var dongle = Dongles[i] as TgDeviceBase;
                if (dongle != null && dongle.Vid == riDevice->vid && dongle.Pid == riDevice->pid && riDevice->HidData.data[0] == dongle.ReportId
                    && riDevice->HidData.data[1] == WIRELESS_NOTIFICATION && Array.IndexOf(ConnectablePid(dongle), (ushort)pairedPid) >= 0)
                {
                    riDevice->devId = i;
                    return 2;
                }
            }
            for (int i = 0; device == null && Dongles != null && i < Dongles.Count; i++)
            {
                if (Dongles[i].Vid == riDevice->vid && Dongles[i].Pid == riDevice->pid)
                {
                    for (int j = 0; Devices != null && j < Devices.Count; j++)
                    {
                        var wireless = Devices[j] as IWireless;
                        if (wireless != null && wireless.DonglePath == Dongles[i].DevicePath)
                        {
                            riDevice->devId = j;
                            device = Devices[j];
                            break;
                        }
                    }
                    break;
                }
            }
            if (device == null)
            {
                return 0;
            }
            if (device is JmDeviceBase)
            {
                return 3;
            }
            if (device is HyOHIDDeviceBase)
            {
                return 8;
            }
            if (device is HyDeviceBase)
            {
                return 4;
            }
            if (device is AlexsaDevice)
            {
                return 5;
            }
            if (device is QfDeviceBase)
            {
                return 9;
            }
            var tg = device as TgDeviceBase;
            return tg != null && tg.ReportId != 0 && riDevice->HidData.data[0] == tg.ReportId ? 2 : 1;
        }

        /// <summary>
        /// The products a Tg receiver pairs with; none for any other device.
        /// </summary>
        private static ushort[] ConnectablePid(DeviceBase dongle)
        {
            return (dongle as TgDongle)?.ConnectablePid ?? (dongle as TgRTDongle)?.ConnectablePid ?? new ushort[0];
        }

        /// <summary>
        /// Ends what runs from earlier key functions: no key stays bound to the Fn table.
        /// </summary>
        public static void TerminateFunction()
        {
            _fnBoundKeys.Clear();
        }

        /// <summary>
        /// Interception of mouse and keyboard strokes is done by the TgService process, which sends
        /// them with WM_COPYDATA; here it starts from a clean state.
        /// </summary>
        public static void InitInterception()
        {
            TerminateFunction();
        }

        public static void SetMouseVirturalFunction(int pParam, VirtualFunctionCallbackFunc callback)
        {
            RunVirtualFunction(0, (VirtualFunctionParam*)pParam, callback);
        }

        public static void SetKeyboardVirturalFunction(int pParam, VirtualFunctionCallbackFunc callback)
        {
            RunVirtualFunction(1, (VirtualFunctionParam*)pParam, callback);
        }

        /// <summary>
        /// The caller's param lives on its stack only during the call, so the callback gets a copy.
        /// A key pressed with its Fn function stays bound to Fn until its release has run.
        /// </summary>
        private static void RunVirtualFunction(int type, VirtualFunctionParam* pParam, VirtualFunctionCallbackFunc callback)
        {
            if (pParam == null)
            {
                return;
            }
            long key = ((long)type << 32) | (uint)pParam->keyId;
            bool isDown = ((pParam->keyParam >> 8) & 0x01) == 0x01;
            if (isDown && pParam->isFn == 1)
            {
                _fnBoundKeys.Add(key);
            }
            if (callback != null)
            {
                IntPtr copy = Marshal.AllocHGlobal(sizeof(VirtualFunctionParam));
                try
                {
                    *(VirtualFunctionParam*)copy = *pParam;
                    callback(copy);
                }
                finally
                {
                    Marshal.FreeHGlobal(copy);
                }
            }
            if (!isDown)
            {
                _fnBoundKeys.Remove(key);
            }
        }

        /// <summary>
        /// The key (type 0 a mouse button, 1 a keyboard key) was pressed with its Fn function and is
        /// still down.
        /// </summary>
        public static bool IsKyeBindingFn(int keyId, int type)
        {
            return _fnBoundKeys.Contains(((long)type << 32) | (uint)keyId);
        }

        /// <summary>
        /// One wheel notch: 1 up, 0 down.
        /// </summary>
        public static void DealWithWheel(byte param)
        {
            mouse_event(MOUSEEVENTF_WHEEL, 0, 0, param == 0 ? -WHEEL_DELTA : WHEEL_DELTA, UIntPtr.Zero);
        }

        /// <summary>
        /// The wheel a device reports in its notification: a signed count of notches, high byte first.
        /// </summary>
        public static void VirtualMouseWheel(byte high, byte low)
        {
            mouse_event(MOUSEEVENTF_WHEEL, 0, 0, (short)(high << 8 | low) * WHEEL_DELTA, UIntPtr.Zero);
        }

        /// <summary>
        /// While a macro records, the Windows and menu keys don't reach the system, so their strokes
        /// can be recorded without opening the start menu.
        /// </summary>
        public static void BlockHotKeys(IntPtr hwnd, bool block)
        {
            if (block && _keyboardHook == IntPtr.Zero)
            {
                _keyboardHook = SetWindowsHookEx(WH_KEYBOARD_LL, _keyboardProc, GetModuleHandle(Process.GetCurrentProcess().MainModule.ModuleName), 0);
            }
            else if (!block && _keyboardHook != IntPtr.Zero)
            {
                UnhookWindowsHookEx(_keyboardHook);
                _keyboardHook = IntPtr.Zero;
            }
        }

        private static IntPtr KeyboardHookProc(int nCode, IntPtr wParam, IntPtr lParam)
        {
            if (nCode >= 0)
            {
                int vk = Marshal.ReadInt32(lParam);
                if (vk == VK_LWIN || vk == VK_RWIN || vk == VK_APPS)
                {
                    return (IntPtr)1;
                }
            }
            return CallNextHookEx(_keyboardHook, nCode, wParam, lParam);
        }

        /// <summary>
        /// Asks TgService to hold back the mouse's strokes and forward them (UM_DATA) while enable;
        /// the service's request protocol is not in the tree, so the request is logged.
        /// </summary>
        public static void SetMouseFileter(bool enable)
        {
            DeviceBase.DebugString($"SetMouseFileter {enable}");
        }
    }
}
