/*
 * Shows one device's battery level, colour and charge icon. The module is its own binding source
 * for BatteryLevel, BatteryColor, ChargeImageData and ShowCharge, whose setters go through
 * SetValue. SetBatteryInfo draws the current values on load and then runs on every
 * Global.BatteryCallback until unload, ignoring reports for other devices.
 */
namespace CaldeLor.Pages
{
	public partial class BatteryModule: ParamModule
    {
        public BatteryModule(MainWindow mainWindow, BelteTor.DeviceBase device)
        {
            this.InitializeComponent();
            InitControl(mainWindow, device);

            this.Loaded += BatteryModule_Loaded ;
            this.Unloaded += BatteryModule_Unloaded;
        }

        private void BatteryModule_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (_currentDevice is BelteTor.IBattery)
            {
                // Draws the values the device already holds so the panel doesn't wait for the next
                // callback.
                SetBatteryInfo(_currentDevice, ((BelteTor.IBattery)_currentDevice).BatteryStatus, ((BelteTor.IBattery)_currentDevice).BatteryLevel);
            }
            Global.BatteryCallback += SetBatteryInfo;
        }

        private void BatteryModule_Unloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            Global.BatteryCallback -= SetBatteryInfo;
        }

        /// <summary>
        /// Start values are a green colour, level 0, the first charge path and a hidden charge
        /// icon.
        /// </summary>
        private string _batteryColor = "#00C000";
        private int _batteryLevel = 0;
        private string _chargeImageData = "M20,25 L7,40 L15,44 L7,55 L23,42 L15,37 z";
        private System.Windows.Visibility _showCharge = System.Windows.Visibility.Hidden;

        protected override void InitControl(MainWindow mainWindow, BelteTor.DeviceBase device)
        {
            base.InitControl(mainWindow, device);
            // Bindings on lbBattery resolve against this module's properties.
            lbBattery.DataContext = this;
        }

        public int BatteryLevel
        {
            get
            {
                return _batteryLevel;
            }
            set
            {
                SetValue(ref _batteryLevel, value);
            }
        }

        public string BatteryColor
        {
            get
            {
                return _batteryColor;
            }
            set
            {
                SetValue(ref _batteryColor, value);
            }
        }

        public string ChargeImageData
        {
            get
            {
                return _chargeImageData;
            }
            set
            {
                SetValue(ref _chargeImageData, value);
            }
        }

        public System.Windows.Visibility ShowCharge
        {
            get
            {
                return _showCharge;
            }
            set
            {
                SetValue(ref _showCharge, value);
            }
        }

        public void SetBatteryInfo(BelteTor.DeviceBase device, byte status, byte level)
        {
            if(device == _currentDevice)
            {
                // Levels above 100 are logged and clamped, so 120 is shown as 100.
                if(level > 100)
                {
                    Global.DebugString($"battery level={level}");
                    level = 100;
                }
                BatteryLevel = level;

                //无线接收器未连接鼠标时电量为0，不显示电量，只显示充电符号，电量设置为50
                if (_currentDevice is BelteTor.TgDevice tgDevice)
                {
                    // Only a TgDevice with ReportId 10 that doesn't implement IWireless takes this
                    // branch, and only when the level is 0.
                    if (tgDevice.ReportId == 10 && !(tgDevice is BelteTor.IWireless))
                    {
                        if (BatteryLevel == 0)
                        {
                            // The label spans both rows and the tip is hidden to give the charging
                            // text room, with font size 40 in Chinese and 25 otherwise. The early
                            // return skips the percentage, colour and status handling below.
                            System.Windows.Controls.Grid.SetRowSpan(lbBatteryLevel, 2);
                            lbBatteryLevelTip.Visibility = System.Windows.Visibility.Hidden;
                            lbBatteryLevel.FontSize = LangLibrary.Language.LangId == LangLibrary.LanguageIndex.Chinese ? 40 : 25;
                            BatteryLevel = 50;
                            lbBatteryLevel.Content = LangLibrary.Language.GetText(LangLibrary.LangKey.Charging);
                            BatteryColor = "#00C000";
                            lbBatteryLevel.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(0, 192, 0));
                            ChargeImageData = "M20,25 L7,40 L15,44 L7,55 L23,42 L15,37 z";
                            ShowCharge = System.Windows.Visibility.Visible;
                            return;
                        }

                    }
                }

                // Undoes any layout changes from the level-0 branch, then shows the level as an
                // approximate percentage; for example, 57 becomes ≈57%.
                System.Windows.Controls.Grid.SetRowSpan(lbBatteryLevel, 1);
                lbBatteryLevelTip.Visibility = System.Windows.Visibility.Visible;
                lbBatteryLevel.FontSize = 40;
                lbBatteryLevel.Content = string.Format("≈{0}%", level);

                if (device is BelteTor.IBattery iBattery)
                {
                    // Above LowLevel the colour is green over 80 and blue up to 80; at or below
                    // LowLevel it is red. With a LowLevel of 20, a level of 85 is green, 50 is
                    // blue and 20 is red. The string and the brush are always set together, and
                    // devices without IBattery keep their previous colour.
                    if (level > iBattery.LowLevel)
                    {
                        if(level > 80)
                        {
                            BatteryColor = "#00C000";
                            lbBatteryLevel.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(0, 192, 0));
                        }
                        else
                        {
                            BatteryColor = "#0000FF";
                            lbBatteryLevel.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(0, 0, 255));
                        }
                    }
                    else
                    {
                        BatteryColor = "#FF0000";
                        lbBatteryLevel.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 0, 0));
                    }
                }

                // Status 0 hides the icon, 1 shows the default path and 2 shows a second path. Any
                // other status leaves the icon as it was.
                switch (status)
                {
                    default:
                        return;
                    case 0:
                        ShowCharge = System.Windows.Visibility.Hidden;
                        return;
                    case 1:
                        ChargeImageData = "M20,25 L7,40 L15,44 L7,55 L23,42 L15,37 z";
                        ShowCharge = System.Windows.Visibility.Visible;
                        return;
                    case 2:
                        ChargeImageData = "M25,18 L5,38 L13,38 L5,48 L13,48 L5,63 L25,43 L15,43 L25,33 L15,33z";
                        ShowCharge = System.Windows.Visibility.Visible;
                        break;
                }
            }
            
        }
    }
}
