using System;
using System.Collections.Generic;
using System.Linq;
using BelteTor;
using HidSharp;
using UsbLibrary;

namespace UsbHidDevice
{
    /// <summary>
    /// The device's transport as the device classes hold it: the opened handle, and every command
    /// they call through their HidDevice. A family's transport overrides the commands its devices
    /// answer; any other command is not supported and fails.
    /// </summary>
    public class UsbHidDeviceBase
    {
        public int Handle = -1;
        public String FilePath = "";
        /// <summary>
        /// Feature report length including the report ID byte, from the HID caps at open.
        /// </summary>
        public UInt16 ReportSize;
        public FirmwareType FwType;

        /// <summary>
        /// Opens the interface for read and write and takes its feature report length. A handle
        /// whose caps cannot be read, or an interface without feature reports (a keyboard's or
        /// mouse's boot interface, not the one the commands go to), is closed again.
        /// </summary>
        public bool OpenDevice(string devicePath)
        {
            IntPtr handle = Win32Usb.CreateFile(devicePath, 0xC0000000, 3, IntPtr.Zero, 3, 0, IntPtr.Zero);
            if (handle == IntPtr.Zero || handle == Win32Usb.INVILD_HANLE_VALUE)
                return false;

            IntPtr preparsedData;
            Win32Usb.HidCaps caps = new Win32Usb.HidCaps();
            bool ret = Win32Usb.HidD_GetPreparsedData(handle, out preparsedData)
                && Win32Usb.HidP_GetCaps(preparsedData, out caps) == Win32Usb.GetHidCode(0, 0)
                && caps.FeatureReportByteLength > 0;

            if (preparsedData != IntPtr.Zero)
                Win32Usb.HidD_FreePreparsedData(ref preparsedData);

            if (!ret)
            {
                Win32Usb.CloseHandle(handle);
            }
            else
            {
                this.Handle = (int)handle.ToInt64();
                this.FilePath = devicePath;
                this.ReportSize = caps.FeatureReportByteLength;
            }

            return ret;
        }

        /// <summary>
        /// Finds the devices waiting in their boot loader: a 65-byte interface of vendor 260D whose
        /// information block reports a run mode other than the application's (0). Run mode 1 is a
        /// keyboard's boot loader, any other a receiver's.
        /// </summary>
        public static void ScanDfuDevice(out List<UsbHidDeviceBase> devices)
        {
            devices = new List<UsbHidDeviceBase>();
            foreach (var item in DeviceList.Local.GetHidDevices(0x260D).Where(d => d.GetMaxInputReportLength() == HyUsbHidDevice.REPORT_SIZE))
            {
                HyUsbHidDevice device = new HyUsbHidDevice();
                byte[] data, fwVer, sn;
                uint bootId;
                byte mode = 0;
                if (device.OpenDevice(item.DevicePath, (ushort)HyUsbHidDevice.REPORT_SIZE) && device.GetDeviceInformation(out data))
                    device.AnalyzeInformationData(data, out bootId, out fwVer, out sn, out mode);

                if (mode == 0)
                {
                    device.CloseDeviceHandle();
                    continue;
                }
                device.FwType = mode == 1 ? FirmwareType.KEYBOARD_UPGRADE : FirmwareType.DONGLE_KEYBOARD_UPGRADE;
                devices.Add(device);
            }
        }

        public virtual void CloseDeviceHandle()
        {
            if (this.Handle > 0)
                Win32Usb.CloseHandle(new IntPtr(this.Handle));
            this.Handle = -1;
        }

        #region Commands the devices call through HidDevice
        public virtual uint GetKeyIdList(ref byte[] buf, int size) { return 0; }
        public virtual uint GetLedIdList(ref byte[] buf, int size) { return 0; }

        public virtual bool GetLedAttribute(byte ledId, out byte ledType, out byte fps, out byte matrixX, out byte matrixY, out List<byte> effectList)
        {
            ledType = fps = matrixX = matrixY = 0;
            effectList = new List<byte>();
            return false;
        }

        public virtual bool GetPerformaceStatus(ref byte status) { return false; }
        public virtual bool SetTravelCalibration(bool start) { return false; }
        public virtual bool GetRTAdaptive(ref byte value) { return false; }
        public virtual bool SetRTAdaptive(byte value) { return false; }
        public virtual bool GetDeadZoneAdjustment(byte id, ref short value) { return false; }
        public virtual bool SetDeadZoneAdjustment(byte id, short value) { return false; }
        public virtual bool GetMixedAxis(byte[] keys, ref byte[] types) { return false; }
        public virtual bool SetMixedAxis(byte[] keys, byte type) { return false; }
        public virtual bool GetSOCDModeStatus(ref byte status) { return false; }
        public virtual bool SetSOCDModeStatus(byte status) { return false; }

        public virtual bool GetProfileActive(ref byte profileId) { return false; }
        public virtual bool SetProfileActive(byte profileId) { return false; }
        public virtual bool SetProfileCreat(byte profileId) { return false; }
        public virtual bool SetProfileDelete(byte profileId) { return false; }
        public virtual bool SetProfileReset(byte profileId) { return false; }
        public virtual uint GetProfileName(byte profileId, ref byte[] name, byte size) { return 0; }

        public virtual bool GetDevicePollingRate(byte profileId, ref byte speed, ref byte rate) { return false; }
        public virtual bool SetDevicePollingRate(byte profileId, int speed, byte rate) { return false; }
        public virtual bool GetReportRate(byte profileId, ref byte speed, ref byte rate) { return false; }
        public virtual bool SetSensorDpiActive(byte profileId, int sensorId, int dpiX, int dpiY) { return false; }
        public virtual bool SetButtonAssign(byte profileId, int keyId, int layer, byte functionId, byte[] data, int size) { return false; }

        public virtual bool CheckActive(byte profileId) { return false; }
        public virtual bool GetButtonAssign(byte profileId, int keyId, out byte[] data)
        {
            data = new byte[0];
            return false;
        }
        public virtual bool SetButtonAssign(byte profileId, int keyId, byte[] data) { return false; }
        public virtual bool SetKeyButtonData(byte profileId, int keyId, byte[] data) { return false; }
        public virtual bool SetLedTimeToSleep(byte profileId, int time) { return false; }
        #endregion

        #region Time to Sleep read
        public virtual bool GetLedTimeToSleep(byte profileId, ref int time) { return false; }
        #endregion
    }
}
