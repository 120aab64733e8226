using System.Collections.Generic;
using System.Linq;
using UsbHidDevice;

namespace BelteTor
{
    /// <summary>
    /// Common layer of every Jm device (mice, keyboards, receivers): the Jm transport in HidDevice,
    /// which leads every command with the product's class id (Cid) and mode id (Mid), and the flags
    /// the program's pages read through a JmDeviceBase reference. JmDevice derives from it.
    /// </summary>
    public abstract class JmDeviceBase : DeviceBase
    {
        #region Constructors
        protected JmDeviceBase()
        {
            InitHidDevice();
        }

        protected JmDeviceBase(ushort vid, ushort pid) : base(vid, pid)
        {
            InitHidDevice();
        }

        /// <summary>
        /// deviceObject is the found device; when it is the device path, the transport is opened on it.
        /// </summary>
        protected JmDeviceBase(ushort vid, ushort pid, object deviceObject) : base(vid, pid, deviceObject)
        {
            InitHidDevice();
        }
        #endregion

        #region Communication
        private readonly JmUsbHidDevice _hidDevice = new JmUsbHidDevice();

        /// <summary> The Jm transport (leads each command with Cid and Mid); the same object as DeviceBase.HidDevice </summary>
        public new JmUsbHidDevice HidDevice
        {
            get { return _hidDevice; }
        }

        /// <summary> Class ID of the Jm commands </summary>
        public virtual byte Cid { get { return 0; } }

        /// <summary> Mode ID of the Jm commands </summary>
        public virtual byte Mid { get { return 0; } }

        /// <summary> Connection type (wired/wireless/receiver; a value per product) </summary>
        public virtual byte JmDevType { get { return 0; } }

        /// <summary> Opens the device path </summary>
        public bool Open(string devicePath)
        {
            DevicePath = devicePath;
            IsActive = _hidDevice.Open(devicePath, 0, 30, 1, false);
            int version = 0;
            if (IsActive && _hidDevice.GetFirmwareVersion(ref version))
            {
                // A Jm device's version is two bytes (major.minor on the firmware page).
                FwVersion = version >> 8;
            }
            return IsActive;
        }

        /// <summary> Closes the transport </summary>
        public override void Free()
        {
            base.Free();
            IsActive = false;
        }

        private void InitHidDevice()
        {
            base.HidDevice = _hidDevice;
            _hidDevice.Cid = Cid;
            _hidDevice.Mid = Mid;
            string path = DeviceObject as string;
            if (path != null)
            {
                Open(path);
            }
        }
        #endregion

        #region Support flags
        /// <summary> The sleep time can be set (mice that cannot use PageEnergyJmV2) </summary>
        public virtual bool IsSupportSetSleep { get { return true; } }

        /// <summary> Range of the LED brightness </summary>
        public virtual int MinBrightness { get { return 0; } }
        public virtual int MaxBrightness { get { return 255; } }
        #endregion

        #region Public methods
        /// <summary> Tells the device whether the driver is running (true) or ending (false) </summary>
        public bool SetPcDriverState(bool isOn)
        {
            return HidDevice.SetPcDriverState(isOn);
        }

        /// <summary> The driver mode (DeviceMode.Driver) is the Device Mode command's "driver runs" </summary>
        public override bool SetDeviceMode(DeviceMode mode)
        {
            return SetPcDriverState(mode == DeviceMode.Driver);
        }

        /// <summary>
        /// A button record that plays a macro (mode: how it repeats, count: data1 and data2, the
        /// loop count high byte first, as the macro menus lay them out) and its key data, the
        /// macro's events as the device plays them (MacroBase), ended by 0x00. No file gives the
        /// record: chosen, record type 0x05 (the products' "macro key") with [1] mode, [2..3] count.
        /// False when the macro (TheId data0) is not in ObscMacroPkg, or when its events exceed the
        /// 32 bytes of key data the mouse keeps a button (JmButtonToWelveren).
        /// </summary>
        public static bool MacroRecord(byte mode, byte[] data, out byte[] record, out byte[] keyData)
        {
            record = new byte[] { 0x05, mode, data[1], data[2] };
            MacroPackage package = ObscMacroPkg.FirstOrDefault(p => p.macroInfo.TheId == data[0]);
            keyData = package == null ? null : package.macroData.SelectMany(MacroBase.MacroDataToBytes).Concat(new byte[] { 0x00 }).ToArray();
            return keyData != null && keyData.Length <= 32;
        }

        /// <summary> Number of macro actions (rows other than delays); recording and inserting stop at the page's limit of these </summary>
        public static int GetValidActionCount(IEnumerable<MacroData> macroDatas)
        {
            return macroDatas == null ? 0 : macroDatas.Count(md => md.EventId < 0x0A || md.EventId > 0x0E);
        }
        #endregion

        #region Function page
        /// <summary>
        /// Sends the sniper key again after the function page restored the profile's buttons: the
        /// sniper key is one of a mouse's special keys (SetKeyButtonDefaultSpecial).
        /// </summary>
        public bool SetSnipAssign(DeviceBase device)
        {
            JmMouse mouse = device as JmMouse;
            return mouse == null || !mouse.IsSupportSnipe || mouse.SetKeyButtonDefaultSpecial(mouse.CurrentProfile);
        }
        #endregion
    }
}
