using UsbHidDevice;

namespace BelteTor
{
    /// <summary>
    /// Common layer of every Ld device (mice and receivers): the transport in HidDevice, read
    /// through an LdDeviceBase reference by the firmware pages. LdDevice derives from it.
    /// </summary>
    public abstract class LdDeviceBase : DeviceBase
    {
        #region Constructors
        protected LdDeviceBase(ushort vid, ushort pid) : base(vid, pid)
        {
            base.HidDevice = _hidDevice;
        }

        /// <summary>
        /// deviceObject is the found device; when it is the device path, the transport is opened on it.
        /// </summary>
        protected LdDeviceBase(ushort vid, ushort pid, object deviceObject) : base(vid, pid, deviceObject)
        {
            base.HidDevice = _hidDevice;
            string path = deviceObject as string;
            if (path != null)
            {
                DevicePath = path;
                IsActive = _hidDevice.Open(path, 0, 30, 1, false);
            }
        }
        #endregion

        #region Communication
        private readonly TgUsbHidDevice _hidDevice = new TgUsbHidDevice();

        /// <summary> The Ld transport; the same object as DeviceBase.HidDevice </summary>
        public new TgUsbHidDevice HidDevice
        {
            get { return _hidDevice; }
        }

        /// <summary> Closes the connection </summary>
        public override void Free()
        {
            base.Free();
            IsActive = false;
        }
        #endregion
    }
}
