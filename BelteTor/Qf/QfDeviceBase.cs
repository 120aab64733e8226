using UsbHidDevice;

namespace BelteTor
{
    /// <summary>
    /// Common layer of every Qf device: the transport in HidDevice and what the program's firmware
    /// pages read through a QfDeviceBase reference. The Qf mice keep their buttons in the Jm record
    /// form ([type, p1, p2, p3] plus key data) and their DPI stages as register codes, so they are
    /// driven with the Jm commands. QfDevice derives from it.
    /// </summary>
    public abstract class QfDeviceBase : DeviceBase
    {
        #region Constructors
        protected QfDeviceBase(ushort vid, ushort pid) : base(vid, pid)
        {
            base.HidDevice = _hidDevice;
        }

        /// <summary>
        /// deviceObject is the found device; when it is the device path, the transport is opened on it.
        /// </summary>
        protected QfDeviceBase(ushort vid, ushort pid, object deviceObject) : base(vid, pid, deviceObject)
        {
            base.HidDevice = _hidDevice;
            string path = deviceObject as string;
            if (path != null)
            {
                Open(path);
            }
        }
        #endregion

        #region Communication
        private readonly JmUsbHidDevice _hidDevice = new JmUsbHidDevice();

        /// <summary> The Qf transport; the same object as DeviceBase.HidDevice </summary>
        public new JmUsbHidDevice HidDevice
        {
            get { return _hidDevice; }
        }

        /// <summary> Connection type (a value per product) </summary>
        public virtual byte QfDevType { get { return 0; } }

        /// <summary> Separate program used for firmware updates (TortaBex when empty) </summary>
        public virtual string FwUpdateTool { get { return string.Empty; } }

        /// <summary> Opens the device path </summary>
        public bool Open(string devicePath)
        {
            DevicePath = devicePath;
            IsActive = _hidDevice.Open(devicePath, 0, 30, 1, false);
            int version = 0;
            if (IsActive && _hidDevice.GetFirmwareVersion(ref version))
            {
                FwVersion = version;
            }
            return IsActive;
        }

        /// <summary> Closes the transport </summary>
        public override void Free()
        {
            base.Free();
            IsActive = false;
        }
        #endregion
    }
}
