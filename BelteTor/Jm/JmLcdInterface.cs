/*
 * Passes LCD commands from an IJmLcd device to its Jm HID transport and returns that transport's
 * result. Each method first resolves the device's JmUsbHidDevice through Hid. WriteLCDMemory sends
 * every progress percent to two places: the caller's callback and the shared static
 * ProcessPercent.
 */
using System;
using UsbHidDevice;

namespace BelteTor
{
    /// <summary>
    /// The LCD commands of the Jm screens (IJmLcd), sent through the device's Jm transport.
    /// </summary>
    public static class JmLcdInterface
    {
        /// <summary> Percent of the image written, raised by WriteLCDMemory. </summary>
        public static Action<int> ProcessPercent;

        private static JmUsbHidDevice Hid<T>(T device) where T : IJmLcd
        {
            // Casting through object lets a generic T convert to DeviceBase. A device that is not
            // a DeviceBase, or whose HidDevice is not a JmUsbHidDevice, throws
            // InvalidCastException.
            return (JmUsbHidDevice)((DeviceBase)(object)device).HidDevice;
        }

        public static bool GetLcdInformation<T>(T device, ref JmUsbHidDevice.LcdAttr attr) where T : IJmLcd
        {
            return Hid(device).GetLcdInformation(ref attr);
        }

        public static bool SetLcdIndex<T>(T device, int index) where T : IJmLcd
        {
            return Hid(device).SetLcdIndex(index);
        }

        public static bool WriteLCDPrepare<T>(T device, byte type, byte index, ushort width, ushort height, int address, ushort speed, byte frames) where T : IJmLcd
        {
            return Hid(device).WriteLcdPrepare(type, index, width, height, address, speed, frames);
        }

        public static bool WriteLCDMemory<T>(T device, int address, byte[] data, Action<int> progress, int packetSize) where T : IJmLcd
        {
            return Hid(device).WriteLcdMemory(address, data, percent =>
            {
                // Either callback may be null. The caller's callback runs before the shared one.
                progress?.Invoke(percent);
                ProcessPercent?.Invoke(percent);
            }, packetSize);
        }
    }
}
