using UsbHidDevice;

namespace BelteTor
{
    /// <summary>
    /// A Hy receiver waiting in its boot loader (UsbHidDeviceBase.ScanDfuDevice), listed on the
    /// update page so that the updater can be started on its path.
    /// </summary>
    public class HyDFU : HyDeviceBase
    {
        public HyDFU(UsbHidDeviceBase device) : base((HyUsbHidDevice)device, null)
        {
            DevType = DeviceType.TG_DFU;
            Vid = 0x260D;
            DevicePath = device.FilePath;
            IsActive = true;
        }
    }
}
