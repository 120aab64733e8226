using System.Windows;
using UsbHidDevice;

namespace BelteTor
{
    /// <summary>
    /// Common layer of every Tg device (keyboards, mice, dongles): the Tg transport in HidDevice,
    /// the command timing each product may change (CmdDelay, BusyGetCounts, SetCounts, ICheckCRC),
    /// and the support flags the program's pages read through a TgDeviceBase reference.
    /// TgDevice derives from it. The class is partial: the keyboard side (travel, key functions)
    /// adds its members in its own file.
    /// </summary>
    public abstract partial class TgDeviceBase : DeviceBase
    {
        #region Constructors
        protected TgDeviceBase()
        {
            base.HidDevice = _hidDevice;
        }

        protected TgDeviceBase(ushort vid, ushort pid) : base(vid, pid)
        {
            base.HidDevice = _hidDevice;
        }

        /// <summary>
        /// deviceObject is the found device; when it is the device path, the transport is opened on it.
        /// </summary>
        protected TgDeviceBase(ushort vid, ushort pid, object deviceObject) : base(vid, pid, deviceObject)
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
        private readonly TgUsbHidDevice _hidDevice = new TgUsbHidDevice();

        /// <summary> The Tg transport (feature reports); the same object as DeviceBase.HidDevice </summary>
        public new TgUsbHidDevice HidDevice
        {
            get { return _hidDevice; }
        }

        /// <summary> HID report ID (0x0A for the 0x1131 receiver and its mice) </summary>
        public virtual int ReportId { get { return 0; } }

        /// <summary> Interval between commands (ms) </summary>
        public virtual int CmdDelay { get { return 0; } }

        /// <summary> Times a busy reply is read again </summary>
        public virtual int BusyGetCounts { get { return 30; } }

        /// <summary> Times a command is sent again </summary>
        public virtual int SetCounts { get { return 1; } }

        /// <summary> Separate program used for firmware updates (TortaBex when empty) </summary>
        public virtual string FwUpdateTool { get { return string.Empty; } }

        /// <summary>
        /// Opens the device at devicePath and starts the command worker with this product's
        /// report id and timing, then reads its firmware version (FwVersion).
        /// </summary>
        public bool Open(string devicePath)
        {
            DevicePath = devicePath;
            _hidDevice.ReportId = (byte)ReportId;
            IsActive = _hidDevice.Open(devicePath, CmdDelay, BusyGetCounts, SetCounts, this is ICheckCRC);
            int version = 0;
            if (IsActive && _hidDevice.GetFirmwareVersion(ref version))
            {
                FwVersion = version;
            }
            return IsActive;
        }

        /// <summary>
        /// Sets the device's Fn key state (Key / Key Fn Lock); 0 releases it.
        /// </summary>
        public bool SetKeyFnStatus(byte status)
        {
            return _hidDevice.SetKeyFnStatus(status);
        }

        /// <summary> Closes the transport </summary>
        public override void Free()
        {
            base.Free();
            IsActive = false;
        }
        #endregion

        #region Support flags
        public virtual bool IsSupportAddProfile { get { return true; } }
        public virtual bool IsSupportLink { get { return true; } }
        public virtual bool IsSwicthProfilesEnabel { get { return true; } }
        public virtual bool IsSuppportSetFnKey { get { return true; } }
        public virtual bool IsSupportAiFunction { get { return false; } }
        public virtual bool IsSupportSTFunction { get { return false; } }
        public virtual bool IsSupportAudioCustom { get { return false; } }
        public virtual bool IsWaveDirectionAdjust { get { return false; } }
        public virtual bool IsSuppportAdjustSleepTime { get { return false; } }

        /// <summary> Position of the DKS presets </summary>
        public virtual Thickness PresetDksMargin { get { return new Thickness(0); } }
        #endregion
    }
}
