/*
 * Shows the battery level and charge state of one device on a WPF page. The constructor stores the
 * window and device and makes the page the DataContext of lbBattery, so its bindings read
 * BatteryLevel, BatteryColor, ChargeImageData and ShowCharge. On Loaded the page applies language
 * and theme, shows the device's current reading if it implements IBattery, and then subscribes to
 * the Global language, theme and battery events; Unloaded removes those subscriptions.
 * SetBatteryInfo turns each reading into property changes and label colors, and it ignores
 * readings for any other device.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Runtime.CompilerServices;
using System.Windows.Markup;
using BelteTor;

namespace CaldeLor.Pages
{
    /// <summary>
    /// PageBatteryModule.xaml 的交互逻辑
    /// </summary>
    public partial class PageBatteryModule : Page, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Writes the referenced field and raises PropertyChanged under the calling property's
        /// name, which CallerMemberName supplies. For example, the BatteryLevel setter reports
        /// "BatteryLevel". With setIfDiff true, the write and notification are skipped when the
        /// value is unchanged: null to null is skipped, null to non-null notifies, and otherwise
        /// Equals decides. So setting BatteryLevel from 50 to 50 raises nothing.
        /// </summary>
        protected void SetValue<T>(ref T propertyName, T value, bool setIfDiff = false, [CallerMemberName] string fatherPropertyName = "")
        {
            if (setIfDiff)
            {
                bool setRstFlag = false;
                if (propertyName is null)
                {
                    if (!(value is null))
                    {
                        setRstFlag = true;
                    }
                }
                else
                {
                    if (!propertyName.Equals(value))
                    {
                        setRstFlag = true;
                    }
                }

                if (setRstFlag)
                {
                    propertyName = value;
                    NotifyPropertyChanged(fatherPropertyName);
                }
            }
            else
            {
                propertyName = value;
                NotifyPropertyChanged(fatherPropertyName);
            }
        }

        private MainWindow _mainWindow;
        private DeviceBase _currentDevice;
        private int _batteryLevel;
        /// <summary>
        /// These starting values match what SetBatteryInfo uses for a level above 80 and for status
        /// 1.
        /// </summary>
        private string _batteryColor = "#00C000";
        private string _chargeImageData = "M20,0 L7,15 L15,19 L7,30 L23,17 L15,12 z";
        private Visibility _showCharge = Visibility.Hidden;

        public PageBatteryModule(MainWindow mainWindow, DeviceBase device)
        {
            InitializeComponent();
            InitPage(mainWindow, device);

            Loaded += PageLiftedModule_Loaded;
            Unloaded += PageLiftedModule_Unloaded;
        }

        public int BatteryLevel {
            get { return _batteryLevel; }
            set { SetValue(ref _batteryLevel, value, true); }
        }

        public string BatteryColor {
            get { return _batteryColor; }
            set { SetValue(ref _batteryColor, value, true); }
        }

        public string ChargeImageData {
            get { return _chargeImageData; } set { SetValue(ref _chargeImageData, value, true); }
        }

        public Visibility ShowCharge {
            get { return _showCharge; } set { SetValue(ref _showCharge, value, true); }
        }



        /// <summary>
        /// WPF can raise Loaded more than once. Because Unloaded removes these handlers, each load
        /// adds only one subscription per event.
        /// </summary>
        private void PageLiftedModule_Loaded(object sender, RoutedEventArgs e)
        {
            // Theme runs before the battery reading, so the level color chosen in SetBatteryInfo
            // overrides the theme's foreground for lbBatteryLevel.
            LanguageChanged();
            ThemeChanged();

            // If the device does not implement IBattery, nothing is shown until the first
            // BatteryCallback arrives.
            if (_currentDevice is IBattery battery)
            {
                SetBatteryInfo(_currentDevice, battery.BatteryStatus, battery.BatteryLevel);
            }

            Global.LanguageChanged += LanguageChanged;
            Global.ThemeChanged += ThemeChanged;
            // BatteryCallback is global and may report any device, which is why SetBatteryInfo
            // compares against _currentDevice.
            Global.BatteryCallback += SetBatteryInfo;
        }

        private void PageLiftedModule_Unloaded(object sender, RoutedEventArgs e)
        {
            Global.LanguageChanged -= LanguageChanged;
            Global.ThemeChanged -= ThemeChanged;
            Global.BatteryCallback -= SetBatteryInfo;
        }

        private void InitPage(MainWindow mainWindow, DeviceBase devie)
        {
            _mainWindow = mainWindow;
            _currentDevice = devie;

            // Only lbBattery is bound to the page's properties; the other controls are set
            // directly in code.
            this.lbBattery.DataContext = this;
        }

        private void LanguageChanged()
        {
            lbTitle.Content = Global.CurrentLang.GetString(LangLibrary.LangIndex.要显示在软件上的电量);
            btnTip.ToolTip = Global.CurrentLang.GetString(LangLibrary.LangIndex.实际电量可能有细微差距);
            lbBatteryLevelTip.Content = Global.CurrentLang.GetString(LangLibrary.LangIndex.当前电量);
            lbHighLevel.Content = Global.CurrentLang.GetString(LangLibrary.LangIndex.大于警戒值);
            lbMiddleLevel.Content = Global.CurrentLang.GetString(LangLibrary.LangIndex.等于警戒值);
            lbLowLevel.Content = Global.CurrentLang.GetString(LangLibrary.LangIndex.小于警戒值);
        }

        private void ThemeChanged()
        {
            var theme = Global.theme;

            // The light branch uses white text and a dark tag, and the other branch uses the
            // reverse. Each call also resets lbBatteryLevel's foreground to the theme color until
            // the next battery reading.
            if (theme.Mode == UiLibrary.ThemeColorIndex.Light)
            {
                lbTitle.Foreground = new SolidColorBrush(Global.COLOR_THEME);
                lbBatteryLevel.Foreground = lbHighLevel.Foreground = lbMiddleLevel.Foreground = lbLowLevel.Foreground = lbBatteryLevelTip.Foreground = new SolidColorBrush(Global.COLOR_WHITE);

                btnTip.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
                btnTip.Tag = "#313131";
                btnTip.BorderBrush = new SolidColorBrush(Color.FromRgb(224, 224, 224));
            }
            else
            {
                lbTitle.Foreground = new SolidColorBrush(Global.COLOR_SECONDARY);
                lbBatteryLevel.Foreground = lbHighLevel.Foreground = lbMiddleLevel.Foreground = lbLowLevel.Foreground = lbBatteryLevelTip.Foreground = new SolidColorBrush(Global.COLOR_BLACK);

                btnTip.Foreground = new SolidColorBrush(Global.COLOR_BLACK);
                btnTip.Tag = "#F0F0F0";
                btnTip.BorderBrush = new SolidColorBrush(Color.FromRgb(49, 49, 49));
            }
        }

        /// <summary>
        /// The level is stored and shown as text for any matching device. Color is only recomputed
        /// when the device implements IBattery; otherwise the previous color stays.
        /// </summary>
        public void SetBatteryInfo(DeviceBase device, byte status, byte level)
        {
            if (device == _currentDevice)
            {
                BatteryLevel = level;
                lbBatteryLevel.Content = $"≈{level}%";

                if (device is IBattery battery)
                {
                    // The color is picked by threshold. For example, with LowLevel 20: level 85 is
                    // green, 80 and 50 are blue, and 20 is red because it is not above LowLevel.
                    // The RGB brush mirrors the hex string so the label and the bound shape agree.
                    if (level > battery.LowLevel)
                    {
                        if (level > 80)
                        {
                            BatteryColor = "#00C000";
                            lbBatteryLevel.Foreground = new SolidColorBrush(Color.FromRgb(0, 192, 0));
                        }
                        else
                        {
                            BatteryColor = "#0000FF";
                            lbBatteryLevel.Foreground = new SolidColorBrush(Color.FromRgb(0, 0, 255));
                        }
                    }
                    else
                    {
                        BatteryColor = "#FF0000";
                        lbBatteryLevel.Foreground = new SolidColorBrush(Color.FromRgb(255, 0, 0));
                    }
                }

                // Status 0 hides the charge icon, while 1 and 2 each select their own path
                // geometry and show it. Any other status leaves both the icon and its geometry as
                // they were.
                switch (status)
                {
                    case 0: { ShowCharge = Visibility.Hidden; break; }
                    case 1:
                        {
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
