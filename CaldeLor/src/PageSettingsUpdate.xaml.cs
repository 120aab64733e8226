/*
 * Shows the connected devices' firmware versions with per-device Reset and Update buttons, plus
 * the software version and a check/update button. Subscriptions to static events are made on
 * Loaded and removed on Unloaded, so the page reacts to device, download, keyboard and mode
 * changes only while it is shown. ShowFirmwareInfomation and DeviceChanged each rebuild `devices`
 * and a FirmwareInfo row list in the same order, so the integer in a button's Tag can be used as
 * an index into `devices`. An update either starts an online download, which later calls
 * FwFileDonloadCallback with an index, or launches the local firmware update tool directly.
 */
#pragma warning disable 1591

namespace CaldeLor
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Controls;
    using ToolLibrary;
    using LangLibrary;
    using BelteTor;
    using UsbHidDevice;
    using UiLibrary;

    public partial class PageSettingsUpdate : NavigationPage
    {
        #region Local variables

        private Window _parentWindow;
        /// <summary>
        /// Rebuilt on every refresh. Position N here matches row N in lvDevice, because devices and
        /// rows are appended together and extra dongles are added to both lists at once.
        /// </summary>
        public ObservableCollection<DeviceBase> devices = new ObservableCollection<DeviceBase>();

        /// <summary>
        /// When true, the next CheckSwUpdateCallback shows a "latest" or "query failed" message
        /// box; a callback that reports no update, or no connection, clears it again.
        /// </summary>
        private bool queryVersion;

        /// <summary>
        /// Tracks whether an Alt key is held, from raw keyboard reports; it is used by the Alt key
        /// combination in ParseKeyboardData.
        /// </summary>
        private bool isAltPressed;

        #endregion

        #region Constructors

        public PageSettingsUpdate(Window window, DeviceBase device)
        {
            this.InitializeComponent();

            this.InitPage(window, device);

            // Handlers are attached on Loaded rather than here, so the page only listens while it
            // is on screen; the matching Unloaded handler detaches them.
            this.Loaded += new RoutedEventHandler(this.PageSettingsUpdate_Loaded);
            this.Unloaded += new RoutedEventHandler(this.PageSettingsUpdate_Unloaded);
        }

        public override void PreInit() {}

        private void InitPage(Window window, DeviceBase device)
        {
            _parentWindow = window;
        }

        private void PageSettingsUpdate_Loaded(object sender, RoutedEventArgs e)
        {
            ControlEventSetter.DeviceResetButtonClick += this.btnReset_Click;
            ControlEventSetter.DeviceUpdateButtonClick += this.btnUpdate_Click;
            
            this.LanguageChanged();
            this.InitPage();

            MainWindow.DeviceChanged += new MainWindow.DeviceChangedEvent(this.DeviceChanged);
            MainWindow.CheckSwUpdate += new MainWindow.CheckSwUpdateEvent(this.CheckSwUpdateCallback);
            MainWindow.FwDownloadCallback += new MainWindow.FwDownloadEvent(this.FwFileDonloadCallback);
            MainWindow.KbdDataArrived += new MainWindow.KbdDataArrivedEvent(this.KeyboardDataArrived);
            Global.KbModeChanged += new Global.KeyboardModeChangedEvent(this.OHIDModeChanged);
        }

        private void PageSettingsUpdate_Unloaded(object sender, RoutedEventArgs e)
        {
            ControlEventSetter.DeviceResetButtonClick -= this.btnReset_Click;
            ControlEventSetter.DeviceUpdateButtonClick -= this.btnUpdate_Click;


            // Removing with a new delegate instance still works, because delegates compare equal
            // when target and method match.
            MainWindow.DeviceChanged -= new MainWindow.DeviceChangedEvent(this.DeviceChanged);
            MainWindow.CheckSwUpdate -= new MainWindow.CheckSwUpdateEvent(this.CheckSwUpdateCallback);
            MainWindow.FwDownloadCallback -= new MainWindow.FwDownloadEvent(this.FwFileDonloadCallback);
            MainWindow.KbdDataArrived -= new MainWindow.KbdDataArrivedEvent(this.KeyboardDataArrived);
            Global.KbModeChanged -= new Global.KeyboardModeChangedEvent(this.OHIDModeChanged);
        }

        private void LanguageChanged()
        {
            this.ShowFirmwareInfomation();
            lbSwVer.Content = string.Format("{0} : {1:D}.{2:D}.{3:D}.{4:D}", LangLibrary.Language.GetText(LangKey.SoftwareVersion),
                (Global.SwVersion >> 24) & 0xFF, (Global.SwVersion >> 16) & 0xFF, (Global.SwVersion >> 8) & 0xFF, Global.SwVersion & 0xFF);

            // The same button reads "update now" once a software update is known, and "check
            // update" otherwise.
            btnCheckUpdate.Content = Global.updateInfo.HasSwUpdate ? LangLibrary.Language.GetText(LangKey.UpdateNow) : LangLibrary.Language.GetText(LangKey.CheckUpdate);
        }

        /// <summary>
        /// 显示连接设备的固件信息
        /// </summary>
        public void ShowFirmwareInfomation()
        {
            List<FirmwareInfo> infos = new List<FirmwareInfo>();
            this.btnCheckUpdate.DataContext = Global.updateInfo;

            // Refilled from scratch each time, so repeated calls do not duplicate entries.
            devices.Clear();

            foreach(var item in Global.AllDevices)
            {
                devices.Add(item);
            }
            // Devices in firmware-download mode are scanned separately. A KEYBOARD_UPGRADE one is
            // skipped, since `continue` moves to the next device. A DONGLE_KEYBOARD_UPGRADE one is
            // wrapped in HyDFU and listed. Any other type falls out of the switch without being
            // added.
            UsbHidDeviceBase.ScanDfuDevice(out List<UsbHidDeviceBase> dfuDevices);
            if(0 < dfuDevices.Count)
            {
                foreach (var device in dfuDevices)
                {
                    switch (device.FwType)
                    {
                        case FirmwareType.KEYBOARD_UPGRADE:
                            continue;
                        case FirmwareType.DONGLE_KEYBOARD_UPGRADE:
                            {
                                var hyDfu = new HyDFU(device);
                                devices.Add(hyDfu);
                            }
                            break;
                    }
                }
            }

            // Row numbers start at 0 and follow the order of `devices`, which is what the button
            // Tags are converted back to.
            int index = 0;
            foreach (var item in devices)
            {
                var hasUpdate = false;
                // The first update entry whose serial number equals the device's decides the flag.
                // With no match the flag stays false, which leaves the row's Update button
                // disabled.
                foreach(var updateParam in Global.updateInfo.ListHasFwUpdate)
                {
                    if (updateParam.SN.CompareTo(item.SerialNumber) == 0)
                    {
                        hasUpdate = updateParam.HasUpdate;
                        break;
                    }
                }

                var firmware = new FirmwareInfo(index, item, hasUpdate);
                if (item is HyOHIDDevice)
                {
                    // An HyOHIDDevice with an empty serial number, or one in Normal mode, gets
                    // both buttons disabled whatever its update flag says.
                    if (((HyOHIDDeviceBase)item).SerialNumber == "" || ((HyOHIDDeviceBase)item).DeviceMode == HyOHIDDeviceBase.OHIDDeviceMode.Normal)
                    {
                        firmware.ResetEnabled = false;
                        firmware.UpdateEnabled = false;
                    }
                }
                infos.Add(firmware);

                index++;
            }

            // Wireless dongles are listed only when an update is flagged for them. Each one is
            // appended to both lists and advances the index, so rows and `devices` stay aligned.
            foreach (var item in Global.WirelessDongles)
            {
                var hasUpdate = false;
                foreach (var updateParam in Global.updateInfo.ListHasFwUpdate)
                {
                    if (updateParam.SN.CompareTo(item.SerialNumber) == 0)
                    {
                        hasUpdate = updateParam.HasUpdate;
                        break;
                    }
                }

                if (hasUpdate)
                {
                    infos.Add(new FirmwareInfo(index, item, hasUpdate));
                    devices.Add(item);
                    index++;
                }
            }

            // A new List is assigned instead of modifying the old one, so the ListView rebinds to
            // the fresh rows.
            this.lvDevice.ItemsSource = infos;
        }

        public void InitPage()
        {
        }

        #endregion
        #region Event handlers

        /// <summary>
        /// 检查软件更新回调
        /// </summary>
        public void CheckSwUpdateCallback(bool connected, bool hasUpdate, bool update)
        {
            // Parameters: connected means the update query reached its source, hasUpdate means a
            // newer software exists, and update means it should be applied now.
            Global.DebugString(string.Format("------------------->CheckSwUpdateCallback, connected={0}, hasUpdate={1}, update={2}",connected,hasUpdate,update));
            if(connected)
            {
                this.ShowFirmwareInfomation();
                if (hasUpdate)
                {
                    // Applying a software update closes the parent window. In this branch
                    // queryVersion is left unchanged.
                    if(update && _parentWindow != null)
                    {
                        _parentWindow.Close();
                    }
                }
                else
                {
                    if(queryVersion)
                    {
                        Global.MessageBoxCustom(LangLibrary.Language.GetText(LangKey.SoftwareIsLatest),"");
                    }
                    queryVersion = false;
                }
            }
            else
            {
                if(queryVersion)
                {
                    Global.MessageBoxCustom(LangLibrary.Language.GetText(LangKey.SoftwareQueryFailed),"");
                }
                queryVersion = false;
            }
        }

        private void btnCheckUpdate_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// 重置设备
        /// </summary>
        /// <param name="sender"> The object where the event handler is attached. </param>
        /// <param name="e">Event data.</param>
        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            // The Tag is converted to a row index. Here that index selects from Global.AllDevices
            // for both the dialog text and the reset call.
            int index = Convert.ToInt32((sender as Button).Tag);
            string idStr = string.Format("{0}", LangLibrary.Language.GetText(LangKey.QueryResetDevice));
            // ShowDialog blocks until the user answers, and the reset starts only on a confirm
            // (true); cancel or close gives false or null.
            var findResult = new Dialogs.MsgBoxDlg(idStr,Global.AllDevices[index].ProductName, Global.MsgBoxType.ComfirmCancel)
            {
                ShowInTaskbar = false,
                Owner = Global.MainWndHadle // 将当前窗口作为模态窗口父级
            }.ShowDialog();

            if (findResult == true)
            {
                Global.WaitForResetProfile(index, Global.MainWndHadle, true, false);
            }
        }

        #region key data parser
        /// <summary>
        /// Always returns zero after handing the report to the parser.
        /// </summary>
        public IntPtr KeyboardDataArrived(int vk, int usageId, ushort flags)
        {
            this.ParseKeyboardData(vk, usageId, flags);
            return (IntPtr)0;
        }

        private void ParseKeyboardData(int correctedVKey, int usageId, ushort flags)
        {
            // Virtual-key values 0xFF and 0 are ignored before any Alt state is touched.
            if (0xFF == correctedVKey || 0 == correctedVKey)
            {
                return;
            }

            // Bit 0 of flags set means the key was released, so pressed is true only when that bit
            // is clear.
            bool pressed = !((flags & 0x01) == 0x01);
            // Usages 0xE2 and 0xE6 are left and right Alt in the HID usage tables; their press or
            // release updates isAltPressed.
            if (0xE2 == usageId || 0xE6 == usageId)
            {
                this.isAltPressed = pressed;
            }

            // Pressing usage 0x1B while Alt is held unlocks updates. Every row of the listed
            // firmware types gets Update enabled even without a flagged update, and every other
            // row gets it disabled; for example, a POINTER_UPGRADE row showing no update becomes
            // clickable.
            if (this.isAltPressed && 0x1B == usageId && pressed)   //Alt + ESC
            {
                var infos = lvDevice.ItemsSource as List<FirmwareInfo>;
                if (infos != null)
                {
                    foreach (var firmware in infos)
                    {
                        firmware.UpdateEnabled = FirmwareType.KEYBOARD_UPGRADE == firmware.FwType
                                                 || FirmwareType.POINTER_UPGRADE == firmware.FwType
                                                 || FirmwareType.DONGLE_UPGRADE == firmware.FwType
                                                 || FirmwareType.DONGLE_KEYBOARD_UPGRADE == firmware.FwType
                                                 || FirmwareType.OH_KEYBOARD_UPGRADE == firmware.FwType
                                                 || FirmwareType.RECEIVER_POINTER_UPGRADE == firmware.FwType
                                                 || FirmwareType.RECEIVER_KEYBOARD_UPGRADE == firmware.FwType;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// 更新固件
        /// </summary>
        /// <param name="sender"> The object where the event handler is attached. </param>
        /// <param name="e">Event data.</param>
        private void btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            int index = Convert.ToInt32((sender as Button).Tag);
            // Tags past the end of `devices` are ignored, which covers a click that arrives after
            // the list has shrunk.
            if (index >= devices.Count)
            {
                return;
            }

            // The USB id packs vendor id in the high 16 bits and product id in the low 16 bits:
            // Vid 0x1234 with Pid 0x5678 gives 0x12345678.
            int usbId = devices[index].Vid << 16 | devices[index].Pid;
            bool Readonline = false;

            // The online path is taken only when the product is in the online firmware list and
            // Windows reports an internet connection. Otherwise the local update tool handles the
            // device.
            if (Global.updateInfo.ListOnlineFWProduct.Contains(usbId))
            {
                int flags = 0;
                if (Win32.InternetGetConnectedState(ref flags, 0))
                {
                    Global.DebugString($"准备在线更新固件");
                    Readonline = true;
                }
            }

            if(Readonline)
            {
                Global.StartFwDownload(index, usbId);
            }
            else
            {
                // 调用固件升级工具
                Global.CallFirmUpdateTool(devices[index], Global.MainWndHadle, this._parentWindow,false);
            }
        }

        /// <summary>
        /// The id is treated as an index into `devices` and checked on both ends before the update
        /// tool is launched for that device.
        /// </summary>
        public void FwFileDonloadCallback(int id)
        {
            // 下载完成
            if (id < devices.Count && id >= 0)
            {
                // 调用固件升级工具
                Global.CallFirmUpdateTool(devices[id], Global.MainWndHadle, this._parentWindow,false);
            }
        }
        public void OHIDModeChanged(int index)
        {
            var infos = lvDevice.ItemsSource as List<FirmwareInfo>;
            // When the current device is an HyOHIDDevice that cannot report its mode, mode changes
            // are ignored and the rows keep their state.
            if (Global.CurrDevice is HyOHIDDevice && !((HyOHIDDevice)Global.CurrDevice).IsSupportQueryMode)
            {
                return;
            }

            // Mode index 1 disables Reset and Update on every OH_KEYBOARD_UPGRADE row. Any other
            // value re-enables Reset and enables Update only when the row shows an available
            // update.
            if (1 == index)
            {
                if (infos != null)
                {
                    foreach (FirmwareInfo firmware in this.lvDevice.ItemsSource)
                    {
                        if (FirmwareType.OH_KEYBOARD_UPGRADE == firmware.FwType)
                        {
                            firmware.ResetEnabled = false;
                            firmware.UpdateEnabled = false;
                        }
                    }
                }
            }
            else
            {
                if (infos != null)
                {
                    foreach (FirmwareInfo firmware in this.lvDevice.ItemsSource)
                    {
                        if (FirmwareType.OH_KEYBOARD_UPGRADE == firmware.FwType)
                        {
                            firmware.ResetEnabled = true;
                            if (firmware.HasUpdate == Visibility.Visible)
                            {
                                firmware.UpdateEnabled = true;
                            }
                            else
                            {
                                firmware.UpdateEnabled = false;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the list like ShowFirmwareInfomation, but clears ItemsSource first. For
        /// HyOHIDDevice it disables buttons only on Normal mode, without checking for an empty
        /// serial number.
        /// </summary>
        private void DeviceChanged()
        {
            lvDevice.ItemsSource = null;
            List<FirmwareInfo> infos = new List<FirmwareInfo>();

            devices.Clear();
            foreach (var item in Global.AllDevices)
            {
                devices.Add(item);
            }

            // Same DFU handling: KEYBOARD_UPGRADE is skipped, DONGLE_KEYBOARD_UPGRADE is wrapped
            // in HyDFU, and other types are not listed.
            UsbHidDeviceBase.ScanDfuDevice(out List<UsbHidDeviceBase> dfuDevices);
            if (0 < dfuDevices.Count)
            {
                foreach (var device in dfuDevices)
                {
                    switch (device.FwType)
                    {
                        case FirmwareType.KEYBOARD_UPGRADE:
                            continue;
                        case FirmwareType.DONGLE_KEYBOARD_UPGRADE:
                            {
                                var hyDfu = new HyDFU(device);
                                devices.Add(hyDfu);
                            }
                            break;
                    }
                }
            }

            int index = 0;
            foreach (var item in devices)
            {
                var hasUpdate = false;
                foreach (var updateParam in Global.updateInfo.ListHasFwUpdate)
                {
                    if (updateParam.SN.CompareTo(item.SerialNumber) == 0)
                    {
                        hasUpdate = updateParam.HasUpdate;
                        break;
                    }
                }

                var firmware = new FirmwareInfo(index, item, hasUpdate);

                if (item is HyOHIDDevice)
                {
                    if (((HyOHIDDeviceBase)item).DeviceMode == HyOHIDDeviceBase.OHIDDeviceMode.Normal)
                    {
                        firmware.ResetEnabled = false;
                        firmware.UpdateEnabled = false;
                    }
                }
                infos.Add(firmware);

                index++;
            }

            // Dongles join both lists only with a flagged update, keeping indexes aligned with the
            // rows.
            foreach (var item in Global.WirelessDongles)
            {
                var hasUpdate = false;
                foreach (var updateParam in Global.updateInfo.ListHasFwUpdate)
                {
                    if (updateParam.SN.CompareTo(item.SerialNumber) == 0)
                    {
                        hasUpdate = updateParam.HasUpdate;
                        break;
                    }
                }

                if (hasUpdate)
                {
                    infos.Add(new FirmwareInfo(index, item, hasUpdate));
                    devices.Add(item);
                    index++;
                }
            }

            lvDevice.ItemsSource = infos;
        }

        #endregion
    }
    /// <summary>
    /// One row of the firmware list, with display text, icon, version, button captions, enabled
    /// states and update visibility. Values set through SetValue are reported to bindings by
    /// NotificationBase.
    /// </summary>
    public class FirmwareInfo : NotificationBase
    {
        public FirmwareInfo(int id, DeviceBase device, bool hasUpdate)
        {
            // The ID setter first sets Index to id + 1, and the next line overwrites it, so Index
            // ends up as the plain id: id 2 leaves Index "2".
            this.ID = id;
            this.Index = string.Format("{0}", id);
            this.FwType = device.FwType;

            // The label is built from the device type. Bootloader devices get a " Bootloader"
            // suffix, mice and keyboards get a suffix from the device's own language strings, and
            // other types show only the product name.
            if (DeviceType.TG_DFU == device.DevType)
            {
                this.Info = string.Format("{0} Bootloader", device.ProductName);
            }
            else if (device.DevType == DeviceType.Mouse)
            {
                this.Info = string.Format("{0} {1}", device.ProductName, device.GetLanguageString(61));
            }
            else if (device.DevType == DeviceType.Keyboard)
            {
                this.Info = string.Format("{0} {1}", device.ProductName, device.GetLanguageString(62));
            }
            else if (device.DevType == DeviceType.Dongle)
            {
                this.Info = string.Format("{0}", device.ProductName);
            }
            else
            {
                this.Info = string.Format("{0}", device.ProductName);
            }

            this.DevicePath = string.Format("{0}", device.DevicePath);

            // Reset is off for product id 0xFFFA and for dongles, and on for every other device.
            this.ResetEnabled = device.Pid != 0xFFFA && device.DevType != DeviceType.Dongle;
            this.UpdateEnabled = true;

            // Update stays enabled only for devices of one of the listed base types that also have
            // an update flagged; failing either check disables it.
            if (!(device is TgDeviceBase) && !(device is JmDeviceBase) && !(device is HyDeviceBase) && !(device is QfDeviceBase) && !(device is HyOHIDDeviceBase) && !(device is LdDeviceBase))
            {
                this.UpdateEnabled = false;
            }

            if (!hasUpdate)
            {
                this.UpdateEnabled = false;
            }

            // Types not listed in this switch leave Icon unset.
            switch (device.DevType)
            {
                case DeviceType.Mouse:
                    this.Icon = "/Images/Mouse_LanbeRio.png";
                    break;
                case DeviceType.Keyboard:
                    this.Icon = "/Images/Keyboard_LanbeRio.png";
                    break;
                case DeviceType.Dongle:
                    this.Icon = "/Images/Dongle_Yellow.png";
                    break;
                case DeviceType.TG_DFU:
                    this.Icon = "/Images/DFU_Yellow.png";
                    break;
            }

            // JmDevice versions use two bytes, the minor one in two hex digits: 0x0105 shows as
            // "1.05". Other devices use three bytes in decimal: 0x010203 shows as "1.2.3".
            if (device is JmDevice)
            {
                this.FwVersion = string.Format("{0} : {1}.{2:X2}", Language.GetText(LangKey.FirmwareVer), (device.FwVersion >> 8) & 0xFF, device.FwVersion & 0xFF);
            }
            else
            {
                this.FwVersion = string.Format("{0} : {1}.{2}.{3}", Language.GetText(LangKey.FirmwareVer), (device.FwVersion >> 16) & 0xFF, (device.FwVersion >> 8) & 0xFF, device.FwVersion & 0xFF);
            }

            this.Reset = Language.GetText(LangKey.Reset);
            this.Update = Language.GetText(LangKey.UpdateNow);

            // The row background follows the theme mode read at construction time and is not
            // refreshed if the theme changes later.
            if (Global.theme.Mode == UiLibrary.ThemeColorIndex.Dark)
            {
                this.BkgColor = "#434343";
            }
            else
            {
                this.BkgColor = "#656565";
            }

            // OHIDModeChanged reads this visibility to decide whether Update can be re-enabled.
            this.HasUpdate = hasUpdate ? Visibility.Visible : Visibility.Hidden;
        }

        private BelteTor.FirmwareType _firmwareType;
        /// <summary>
        /// Plain property without change notification, so a later change is not reported to
        /// bindings.
        /// </summary>
        public FirmwareType FwType
        {
            get => this._firmwareType;
            set => this._firmwareType = value;
        }

        private int _id;
        public int ID
        {
            get => this._id;
            set
            {
                // Index is set to value + 1 before the ID is stored.
                this.Index = string.Format("{0}", value + 1);
                SetValue(ref this._id, value);
            }
        }

        private string _index;
        public string Index
        {
            get => this._index;
            set => SetValue(ref this._index, value);
        }

        private string _fwVersion;
        public string FwVersion
        {
            get => this._fwVersion;
            set => SetValue(ref this._fwVersion, value);
        }

        private string _info;
        public string Info
        {
            get => this._info;
            set => SetValue(ref this._info, value);
        }

        private string _devicePath;
        public string DevicePath
        {
            get => this._devicePath;
            set => SetValue(ref this._devicePath, value);
        }

        private string _icon;// 图标文件夹
        public string Icon
        {
            get => this._icon;
            set => SetValue(ref this._icon, value);
        }

        private string _reset;
        public string Reset
        {
            get => this._reset;
            set => SetValue(ref this._reset, value);
        }

        private string _update;
        public string Update
        {
            get => this._update;
            set => SetValue(ref this._update, value);
        }

        private bool _resetEnabled;
        public bool ResetEnabled
        {
            get => this._resetEnabled;
            set => SetValue(ref this._resetEnabled, value);
        }

        private bool _updateEnabled;
        public bool UpdateEnabled
        {
            get => this._updateEnabled;
            set => SetValue(ref this._updateEnabled, value);
        }

        private string _bkgColor;
        public string BkgColor
        {
            get => this._bkgColor;
            set => SetValue(ref this._bkgColor, value);
        }

        private Visibility _hasUpdate = Visibility.Hidden;
        public Visibility HasUpdate
        {
            get => this._hasUpdate;
            set => SetValue(ref this._hasUpdate, value, false);
        }
    }
}
