/*
 * Builds one display row for a device in a firmware list. The constructor reads the device's type,
 * product name, path, PID and packed version number, and turns them into captions, an icon path, a
 * background color and flags that enable reset and update. Every property except FwType is written
 * through SetValue from NotificationBase, so bound controls refresh when it changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BelteTor;
using ToolLibrary;
using LangLibrary;
using UiLibrary;

namespace CaldeLor
{
    public class FirmwareInfo : NotificationBase
    {
        private FirmwareType _firmwareType;
        private int _id;
        private string _index;
        private string _fwVersion;
        private string _info;
        private string _devicePath;
        private string _icon;
        private string _reset;
        private string _update;
        private bool _resetEnabled;
        private bool _updateEnabled;
        private string _bkgColor;
        /// <summary>
        /// Stays Hidden unless the constructor is told an update exists.
        /// </summary>
        private Visibility _hasUpdate = Visibility.Hidden;

        public FirmwareInfo(int id, DeviceBase device, bool hasUpdate)
        {
            // ID's setter writes Index as id + 1, and the next line then overwrites it with id
            // itself, so a new row with id 0 shows "0".
            this.ID = id;
            this.Index = string.Format("{0}", id);
            this.FwType = device.FwType;
            // Only mouse and keyboard rows append a localized designation; receiver and every
            // other type show the bare product name.
            if (device.DevType == DeviceType.Boot)
            {
                this.Info = string.Format("{0} Bootloader", device.ProductName);
            }
            else if (device.DevType == DeviceType.Mouse)
            {
                this.Info = string.Format("{0} {1}", device.ProductName, device.GetLanguageString((int)LangKey.DESIGNATED_MOUSE));
            }
            else if (device.DevType == DeviceType.Keyboard)
            {
                this.Info = string.Format("{0} {1}", device.ProductName, device.GetLanguageString((int)LangKey.DESIGNATED_KEYBOARD));
            }
            else if (device.DevType == DeviceType.Receiver)
            {
                this.Info = string.Format("{0}", device.ProductName);
            } else
            {
                this.Info = string.Format("{0}", device.ProductName);
            }
            this.DevicePath = string.Format("{0}", device.DevicePath);
            // The || is evaluated before ?:, so reset is turned off for PID 0xFFFA or for any
            // receiver, and turned on otherwise.
            this.ResetEnabled = device.Pid == 0xFFFA || device.DevType == DeviceType.Receiver ? false : true;
            this.UpdateEnabled = true;
            // Update stays enabled only when the device is one of these six base types and
            // hasUpdate is true; any other device type is always disabled.
            if (device is TgDeviceBase || device is JmDeviceBase || device is HyDeviceBase ||
                device is QfDeviceBase || device is HyOHIDDeviceBase || device is LdDeviceBase)
            {
                if (!hasUpdate)
                    this.UpdateEnabled = false;
            }
            else
            {
                this.UpdateEnabled = false;
            }
            // Types outside these four cases leave Icon unset.
            switch (device.DevType)
            {
                case DeviceType.Boot:
                    this.Icon = "/Images/DFU_Yellow.png";
                    break;
                case DeviceType.Mouse:
                    this.Icon = "/Images/Mouse_LanbeRio.png";
                    break;
                case DeviceType.Keyboard:
                    this.Icon = "/Images/Keyboard_LanbeRio.png";
                    break;
                case DeviceType.Receiver:
                    this.Icon = "/Images/Dongle_Yellow.png";
                    break;
                default:
                    break;
            }
            if (device is JmDevice)
            {
                // JmDevice versions use two bytes: the high byte as a decimal major and the low
                // byte as two hex digits, so 0x010A gives "1.0A". The shift runs before the mask,
                // so this reads (v >> 8) & 0xFF.
                this.FwVersion = string.Format("{0} : {1}.{2:X2}", Language.GetText(LangKey.VERSION), device.FwVersion >> 8 & 0xFF, device.FwVersion & 0xFF);
            }
            else
            {
                // Other devices use three bytes, each shown in decimal, so 0x010203 gives "1.2.3";
                // any bits above the low 24 are ignored.
                this.FwVersion = string.Format("{0} : {1}.{2}.{3}", Language.GetText(LangKey.VERSION), device.FwVersion >> 16 & 0xFF, device.FwVersion >> 8 & 0xFF, device.FwVersion & 0xFF);
            }
            this.Reset = Language.GetText(LangKey.RESET);
            this.Update = Language.GetText(LangKey.UPDATE);
            // The background is set once from the theme active at construction and does not follow
            // a later theme switch.
            if (Global.theme.Mode == ThemeColorIndex.DARK_THEME)
                this.BkgColor = "#434343";
            else
                this.BkgColor = "#656565";

            this.HasUpdate = hasUpdate ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// Plain field access with no change notification, so a UI bound to FwType won't refresh
        /// when it is reassigned.
        /// </summary>
        public FirmwareType FwType
        {
            get
            {
                return this._firmwareType;
            }
            set
            {
                this._firmwareType = value;
            }
        }

        public int ID
        {
            get { return this._id; }
            // Index is rewritten before the ID notification, so a later change to ID displays
            // one-based numbering.
            set { this.Index = string.Format("{0}", value + 1); this.SetValue(ref this._id, value); }
        }

        public string Index
        {
            get { return this._index; }
            set { this.SetValue(ref this._index, value); }
        }

        public string FwVersion
        {
            get { return this._fwVersion; }
            set { this.SetValue(ref this._fwVersion, value); }
        }

        public string Info
        {
            get { return this._info; }
            set { this.SetValue(ref this._info, value); }
        }

        public string DevicePath
        {
            get { return this._devicePath; }
            set { this.SetValue(ref this._devicePath, value); }
        }

        public string Icon
        {
            get { return this._icon; }
            set { this.SetValue(ref this._icon, value); }
        }

        public string Reset
        {
            get { return this._reset; }
            set { this.SetValue(ref this._reset, value); }
        }

        public string Update
        {
            get { return this._update; }
            set { this.SetValue(ref this._update, value); }
        }

        public bool ResetEnabled
        {
            get { return this._resetEnabled; }
            set { this.SetValue(ref this._resetEnabled, value); }
        }

        public bool UpdateEnabled
        {
            get { return this._updateEnabled; }
            set { this.SetValue(ref this._updateEnabled, value); }
        }

        public string BkgColor
        {
            get { return this._bkgColor; }
            set { this.SetValue(ref this._bkgColor, value); }
        }

        public Visibility HasUpdate
        {
            get { return this._hasUpdate; }
            set { this.SetValue(ref this._hasUpdate, value, false); }
        }
    }
}
