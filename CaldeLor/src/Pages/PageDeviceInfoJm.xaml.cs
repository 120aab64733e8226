/*
 * Shows a device's connection type and battery state on a device-info page. The constructor stores
 * the window and device and points the battery label's DataContext at this page, so the four
 * notifying properties below are what that label can bind to. Loaded pushes the device's current
 * battery reading, draws the connection state and subscribes to Global.BatteryCallback. Unloaded
 * removes that handler, so every Loaded should be matched by an Unloaded or the page keeps
 * receiving callbacks. SetBatteryInfo is a second entry point that accepts readings only for the
 * page's own device.
 */
using System.Windows;
using BelteTor;
using System.Windows.Controls;
using System.Windows.Media;
using ToolLibrary;
using LangLibrary;

namespace CaldeLor.Pages
{
    /// <summary>PageDeviceInfoJm.xaml 的交互逻辑</summary>
    public partial class PageDeviceInfoJm : PageDeviceInfo
    {
        /// <summary>
        /// Colors are hex strings. The default path is the same bolt shape that status 1 sets in
        /// BatteryCallback.
        /// </summary>
        private int _batteryLevel = 0;
        private string _batteryColor = "#00C000";
        private string _chargeImageData = "M6,0 L0,9 L3,9 L2,16 L8,7 L5,7 z";
        private Visibility _showCharge = Visibility.Hidden;
        public PageDeviceInfoJm(MainWindow win,DeviceBase device)
        {
            InitializeComponent();
            InitPage( win, device);
            this.Loaded += PageDeviceInfoJm_Loaded;
            this.Unloaded += PageDeviceInfoJm_Unloaded;
        }
        public int BatteryLevel
        {
            get => _batteryLevel;
            set
            {
                // SetValue takes the property name explicitly, so renaming a property without
                // changing this string breaks its change notification.
                base.SetValue(ref _batteryLevel, value, true, "BatteryLevel");
            }
        }
        public string BatteryColor
        {
            get => _batteryColor;
            set
            {
                base.SetValue(ref _batteryColor, value, true, "BatteryColor");
            }
        }
        public string ChargeImageData
        {
            get => _chargeImageData;
            set
            {
                base.SetValue(ref _chargeImageData, value, true, "ChargeImageData");
            }
        }
        public Visibility ShowCharge
        {
            get => _showCharge;
            set
            {
                base.SetValue(ref _showCharge, value, true, "ShowCharge");
            }
        }
        private void PageDeviceInfoJm_Loaded(object sender, RoutedEventArgs e)
        {
            // The current reading is pushed once before subscribing, so the label is filled before
            // the first event arrives.
            if (fm is IBattery)
            {
                BatteryCallback(fm, (fm as IBattery).BatteryStatus, (fm as IBattery).BatteryLevel);
            }
            ShowConnectionState();
            Global.BatteryCallback += BatteryCallback;
        }

        private void PageDeviceInfoJm_Unloaded(object sender, RoutedEventArgs e)
        {
            Global.BatteryCallback -= BatteryCallback;
        }

        private void InitPage(MainWindow win, DeviceBase device)
        {
            _mainWnd = win;
            fm = device;
            // The profile combo box binds to the device itself, while the battery label binds to
            // this page.
            cmbbProfile.DataContext = fm;
            lbBattery.DataContext = this;
            this.lbBattery.SetResourceReference(ForegroundProperty, "Theme.Color.FontColor");
            this.tbProductMode.SetResourceReference(ForegroundProperty, "Theme.Color.FontColor");
            this.tbProfile.SetResourceReference(ForegroundProperty, "Theme.Color.FontColor");
            this.cmbbProfile.SetResourceReference(ForegroundProperty, "Theme.Color.FontColor");
            this.cmbbProfile.SetResourceReference(BackgroundProperty, "Theme.Color.ThirdBackground");
            this.tbProfile.SetResourceReference(TextBlock.TextProperty, "LangKey.Profile");
        }
        /// <summary>
        /// Only the connection label and icon are refreshed; battery values stay as they were until
        /// the next callback.
        /// </summary>
        public override void RefreshDeviceInfo(DeviceBase device)
        {
            fm = device;
            ShowConnectionState();
        }
        /// <summary>显示连接状态</summary>
        public void ShowConnectionState()
        {
            // With a null device nothing is changed.
            if (fm != null)
            {
                if (fm.HasBattery)
                {
                    //有电池
                    if (fm.IsWirelessDevice)
                    {
                        // NearLink has its own label but shares the wireless icon.
                        if (fm is INearLink)
                        {
                            tbProductMode.SetResourceReference(TextBlock.TextProperty, "LangKey.ConnectionNearLink");
                            imgConnect.SetResourceReference(Image.SourceProperty, "Theme.Connection.Wireless");
                        }
                        else
                        {
                            tbProductMode.SetResourceReference(TextBlock.TextProperty, "LangKey.ConnectionWireless");
                            imgConnect.SetResourceReference(Image.SourceProperty, "Theme.Connection.Wireless");
                        }
                    }
                    else if (fm.IsBtDevice)
                    {
                        this.tbProductMode.SetResourceReference(TextBlock.TextProperty, "LangKey.ConnectionBluetooth");
                        imgConnect.SetResourceReference(Image.SourceProperty, "Theme.Connection.Bluetooth");
                    }
                    else
                    {
                        this.tbProductMode.SetResourceReference(TextBlock.TextProperty, "LangKey.ConnectionWired");
                        imgConnect.SetResourceReference(Image.SourceProperty, "Theme.Connection.Wired");
                    }
                    lbBattery.Visibility = Visibility.Visible;
                    // Hidden keeps the label's layout slot, so Width is also set to 0 in the
                    // no-battery branch to give the space back, and restored to 40 here.
                    lbBattery.Width = 40;
                }
                else
                {
                    // A keyboard that is also a dongle gets the wireless text but still the wired
                    // icon.
                    if (fm is HyOHIDKeyboard && fm is IDongle)
                    {
                        this.tbProductMode.SetResourceReference(TextBlock.TextProperty, "LangKey.ConnectionWireless");
                    }
                    else
                    {
                        this.tbProductMode.SetResourceReference(TextBlock.TextProperty, "LangKey.ConnectionWired");
                    }
                    imgConnect.SetResourceReference(Image.SourceProperty, "Theme.Connection.Wired");
                    lbBattery.Visibility = Visibility.Hidden;
                    lbBattery.Width = 0d;
                }
            }
        }
        /// <summary>处理通用接口的电池回调函数</summary>
        private void BatteryCallback(DeviceBase device, byte status, byte level)
        {
            BatteryLevel = level;
            // A TgDevice with ReportId 10 that is not wireless and reports level 0 is shown as 50%
            // charging in green, skipping the threshold and status logic below.
            if (device is TgDevice && ((TgDevice)device).ReportId == 10 && (!(device is IWireless)) && BatteryLevel == 0)
            {
                BatteryLevel = 50;
                ChargeImageData = "M6,0 L0,9 L3,9 L2,16 L8,7 L5,7 z";
                ShowCharge = Visibility.Visible;
                BatteryColor = "#00C000";
                return;
            }
            // Thresholds come from Global.CurrDevice, not from the device passed in. With LowLevel
            // 20: level 85 is green, 50 is blue, and 20 is red because the test is strictly
            // greater. If CurrDevice is not an IBattery, the color and charge icon keep their
            // previous values.
            var d = Global.CurrDevice as IBattery;
            if (d != null)
            {
                ShowCharge = Visibility.Hidden;
                if (level > d.LowLevel)
                {
                    if (level > 80)
                    {
                        BatteryColor = "#00C000";
                    }
                    else
                    {
                        BatteryColor = "#0000FF";
                    }
                }
                else
                {
                    BatteryColor = "#FF0000";
                }
            }
            // Status 1 and 2 choose different icon shapes and force green whatever level was
            // computed above. Any status other than 0 to 2 leaves the icon as set earlier.
            switch (status)
            {
                case 0:
                    {
                        ShowCharge = Visibility.Hidden;
                        break;
                    }
                case 1:
                    {
                        ChargeImageData = "M6,0 L0,9 L3,9 L2,16 L8,7 L5,7 z";
                        ShowCharge = Visibility.Visible;
                        BatteryColor = "#00C000";
                        break;
                    }
                case 2:
                    {
                        ChargeImageData = "M8,0 L1,7 L4,7 L0,11 L3,11 L0,16 L7,9 L4,9 L8,5 L5,5z";
                        ShowCharge = Visibility.Visible;
                        BatteryColor = "#00C000";
                        break;
                    }
            }
        }
        /// <summary>显示设备的电池信息</summary>
        public void SetBatteryInfo(DeviceBase device, byte status, byte level)
        {
            // Readings for any device other than the one this page shows are ignored.
            if (device == fm)
            {
                BatteryLevel = level;
                IBattery d = device as IBattery;
                if (d != null)
                {
                    // The thresholds here come from the reporting device's own LowLevel, unlike
                    // BatteryCallback.
                    if (level > d.LowLevel)
                    {
                        if (level > 80)
                        {
                            BatteryColor = "#00C000";
                        }
                        else
                        {
                            BatteryColor = "#0000FF";
                        }
                    }
                    else
                    {
                        BatteryColor = "#FF0000";
                    }
                }
                switch (status)
                {
                    case 0:
                        {
                            ShowCharge = Visibility.Hidden;
                            break;
                        }
                    case 1:
                        {
                            // This charging path uses larger coordinates than the status 1 shape
                            // in BatteryCallback, and neither charging case here overrides the
                            // level-based color.
                            ChargeImageData = "M20,0 L7,15 L15,19 L7,30 L23,17 L15,12 z";
                            ShowCharge = Visibility.Visible;
                            break;
                        }
                    case 2:
                        {
                            ChargeImageData = "M8,0 L1,7 L4,7 L0,11 L3,11 L0,16 L7,9 L4,9 L8,5 L5,5z";
                            ShowCharge = Visibility.Visible;
                            break;
                        }
                }
            }
        }
    }
}
