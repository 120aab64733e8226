/*
 * Shows a device's connection type, battery state, profile selector and, for battery devices that
 * allow it, a sleep-time slider. The constructor stores the device and links theme and text
 * resources. Loaded fills in the connection label and the first battery reading, then subscribes
 * to global battery, keyboard-mode and language events and to the device's profile events, and
 * Unloaded removes the same handlers. Battery reports update bindable properties that lbBattery
 * reads through its DataContext. The slider works in minutes while the device stores seconds, so
 * reads divide by 60 and writes multiply by 60.
 */
using CaldeLor.Dialogs;
using BelteTor;
using LangLibrary;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using ToolLibrary;

namespace CaldeLor.Pages
{
    /// <summary>
    /// PageDeviceInfoTg.xaml 的交互逻辑
    /// </summary>
    public partial class PageDeviceInfoTg : PageDeviceInfo
    {
        /// <summary>
        /// Battery display state that lbBattery binds to; these defaults hold until BatteryCallback
        /// first runs, and the charge icon starts hidden.
        /// </summary>
        private string _batteryColor = "#00C000";
        private string _chargeImageData = "M6,0 L0,9 L3,9 L2,16 L8,7 L5,7 z";
        private Visibility _showCharge = Visibility.Hidden;
        /// <summary>
        /// ValueChanged sets the first flag and a left press sets the second; a sleep time is sent
        /// on button release only when both are true, and both are cleared after sending.
        /// </summary>
        private bool _sliderValueChanged = false;
        private bool _sliderMouseDown = false;
        private int _batteryLevel = 0;

        public int BatteryLevel
        {
            get => _batteryLevel;
            set => SetValue(ref _batteryLevel, value);
        }

        public string BatteryColor
        {
            get => _batteryColor;
            set => SetValue(ref _batteryColor, value);
        }

        public string ChargeImageData
        {
            get => _chargeImageData;
            set => SetValue(ref _chargeImageData, value);
        }

        public Visibility ShowCharge
        {
            get => _showCharge;
            set => SetValue(ref _showCharge, value);
        }

        public PageDeviceInfoTg(MainWindow win, DeviceBase device)
        {
            // InitPage comes after InitializeComponent because it sets properties on the named
            // XAML elements.
            InitializeComponent();
            InitPage(win, device);
            Loaded += PageDeviceInfoTg_Loaded;
            Unloaded += PageDeviceInfoTg_Unloaded;
        }

        private void PageDeviceInfoTg_Loaded(object sender, RoutedEventArgs e)
        {
            ShowConnectionState();
            // Shows the current battery state at once instead of waiting for the next global
            // report.
            if (fm is IBattery)
                BatteryCallback(fm, ((IBattery)fm).BatteryStatus, ((IBattery)fm).BatteryLevel);
            if (fm is HyOHIDDevice && ((HyOHIDDevice)fm).IsSupportMultiProfiles)
                cmbbProfile.DataContext = fm;

            LanguageChanged();
            
            // Every handler added here is removed in Unloaded, so each load/unload pair leaves no
            // extra subscription; RefreshDeviceInfo moves the two device handlers when the device
            // is replaced while loaded.
            Global.BatteryCallback += BatteryCallback;
            (fm as DeviceBase).ProfileSelectedChanged += ProfileSelectedChanged;
            Global.KbModeChanged += KbdModeChanged;
            (fm as DeviceBase).SwicthProfilesNotifty += SwitchProfileChanged;
            Global.LanguageChanged += LanguageChanged;
        }
        public void ResetProfile(int profileID)
        {

        }

        private void PageDeviceInfoTg_Unloaded(object sender, RoutedEventArgs e)
        {
            Global.BatteryCallback -= BatteryCallback;
            Global.KbModeChanged -= KbdModeChanged;
            (fm as DeviceBase).ProfileSelectedChanged -= ProfileSelectedChanged;
            (fm as DeviceBase).SwicthProfilesNotifty -= SwitchProfileChanged;
            Global.LanguageChanged -= LanguageChanged;
        }

        private void ProfileSelectedChanged(byte profileID, int selectedId, int oldId)
        {
            Dispatcher.Invoke((Action)(() =>
            {
            }));
        }

        private void LanguageChanged()
        {
            // English and Chinese keep the sleep-time label at height 15; every other language
            // gets 30.
            if (LangLibrary.Language.LangId == LanguageIndex.English)
            {
                tbSleepTime.Height = 15;
            }
            else if (LangLibrary.Language.LangId == LanguageIndex.Chinese)
            {
                tbSleepTime.Height = 15;
            }
            else
            {
                tbSleepTime.Height = 30;
            }
        }

        private void InitPage(MainWindow win, DeviceBase device)
        {
            _mainWnd = win;
            fm = device;

            lbBattery.DataContext = this;
            cmbbProfile.DataContext = fm;

            // SetResourceReference keeps these links dynamic, so theme and language switches
            // replace the colors and texts with no further code here.
            lbBattery.SetResourceReference(Control.ForegroundProperty, "Theme.Color.FontColor");
            tbProductMode.SetResourceReference(TextBlock.ForegroundProperty, "Theme.Color.FontColor");
            tbProfile.SetResourceReference(TextBlock.ForegroundProperty, "Theme.Color.FontColor");
            tbSleepTime.SetResourceReference(TextBlock.ForegroundProperty, "Theme.Color.FontColor");
            cmbbProfile.SetResourceReference(Control.ForegroundProperty, "Theme.Color.FontColor");
            cmbbProfile.SetResourceReference(Control.BackgroundProperty, "Theme.Color.ThirdBackground");
            sliderSleepTime.SetResourceReference(Control.BackgroundProperty, "Theme.Color.ThirdBackground");
            sliderSleepTime.SetResourceReference(Control.ForegroundProperty, "Theme.Color.FontColor");
            sliderSleepTime.SetResourceReference(Control.BorderBrushProperty, "Theme.Color.Foreground");

            tbProfile.SetResourceReference(TextBlock.TextProperty, "LangKey.Profile");
            tbSleepTime.SetResourceReference(TextBlock.TextProperty, "LangKey.SleepTime");
            // The sleep row is shown for battery devices other than HyOHIDDevice, and a
            // TgDeviceBase also needs IsSuppportAdjustSleepTime; when shown, gdInfo spans 2 rows
            // to leave room for gdSleep, otherwise it spans 3.
            if (fm != null && fm.HasBattery && !(fm is HyOHIDDevice))
            {
                if (fm is TgDeviceBase)
                {
                    if (((TgDeviceBase)fm).IsSuppportAdjustSleepTime)
                    {
                        Grid.SetRowSpan(gdInfo, 2);

                        gdSleep.Visibility = Visibility.Visible;
                        sliderSleepTime.Minimum = ((IBattery)fm).MinSleepTime;
                        sliderSleepTime.Maximum = ((IBattery)fm).MaxSleepTime;
                        sliderSleepTime.Interval = 1;
                        sliderSleepTime.SmallChange = 1.0;
                        sliderSleepTime.LargeChange = 1.0;
                        sliderSleepTime.TickFrequency = 1;
                        // Registered with handledEventsToo set, so these run even if the slider's
                        // own parts mark the mouse events handled.
                        sliderSleepTime.AddHandler(PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(Slider_PreviewMouseLeftButtonDown), true);
                        sliderSleepTime.AddHandler(PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(Slider_PreviewMouseLeftButtonUp), true);
                        sliderSleepTime.ValueChanged += SliderSleepTime_ValueChanged;
                        SetSleepTimeUI();
                    }
                    else
                    {
                        gdSleep.Visibility = Visibility.Hidden;
                        sliderSleepTime.Minimum = 5;
                        sliderSleepTime.Maximum = 30;
                        Grid.SetRowSpan(gdInfo, 3);
                    }
                }
                else
                {
                    Grid.SetRowSpan(gdInfo, 2);

                    gdSleep.Visibility = Visibility.Visible;
                    sliderSleepTime.Minimum = ((IBattery)fm).MinSleepTime;
                    sliderSleepTime.Maximum = ((IBattery)fm).MaxSleepTime;
                    sliderSleepTime.Interval = 1;
                    sliderSleepTime.SmallChange = 1.0;
                    sliderSleepTime.LargeChange = 1.0;
                    sliderSleepTime.TickFrequency = 1;
                    sliderSleepTime.AddHandler(PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(Slider_PreviewMouseLeftButtonDown), true);
                    sliderSleepTime.AddHandler(PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(Slider_PreviewMouseLeftButtonUp), true);
                    sliderSleepTime.ValueChanged += SliderSleepTime_ValueChanged;
                    SetSleepTimeUI();
                }
            }
            else
            {
                gdSleep.Visibility = Visibility.Hidden;
                sliderSleepTime.Minimum = 5;
                sliderSleepTime.Maximum = 30;
                Grid.SetRowSpan(gdInfo, 3);
            }
        }

        public override void RefreshDeviceInfo(DeviceBase device)
        {
            // Device events are held only while the page is loaded, so they move from the old
            // device to the new one only then; if unloaded, Loaded subscribes to whatever fm is at
            // that time.
            if (IsLoaded && fm is DeviceBase oldDev)
            {
                oldDev.ProfileSelectedChanged -= ProfileSelectedChanged;
                oldDev.SwicthProfilesNotifty -= SwitchProfileChanged;
            }
            fm = device;
            if (IsLoaded && device != null)
            {
                device.ProfileSelectedChanged += ProfileSelectedChanged;
                device.SwicthProfilesNotifty += SwitchProfileChanged;
            }

            ShowConnectionState();
        }

        public void ShowConnectionState()
        {
            if (fm != null)
            {
                // For battery devices the label prefers wireless (NearLink when INearLink) over
                // Bluetooth over wired; devices without a battery are always labelled wired, and
                // nothing changes when fm is null.
                if (fm.HasBattery)
                {
                    if (fm.IsWirelessDevice)
                    {
                        if (fm is INearLink)
                            tbProductMode.SetResourceReference(TextBlock.TextProperty, "LangKey.ConnectionNearLink");
                        else
                            tbProductMode.SetResourceReference(TextBlock.TextProperty, "LangKey.ConnectionWireless");
                    }
                    else if (fm.IsBtDevice)
                        tbProductMode.SetResourceReference(TextBlock.TextProperty, "LangKey.ConnectionBluetooth");
                    else
                        tbProductMode.SetResourceReference(TextBlock.TextProperty, "LangKey.ConnectionWired");
                    // With a battery the mode text takes one row beside a 40-wide lbBattery;
                    // without one, lbBattery is hidden with zero width and the text spans two
                    // rows.
                    Grid.SetRowSpan(tbProductMode, 1);

                    lbBattery.Visibility = Visibility.Visible;
                    lbBattery.Width = 40;
                }
                else
                {
                    tbProductMode.SetResourceReference(TextBlock.TextProperty, "LangKey.ConnectionWired");
                    Grid.SetRowSpan(tbProductMode, 2);

                    lbBattery.Visibility = Visibility.Hidden;
                    lbBattery.Width = 0;
                }
            }
        }

        private void Slider_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_sliderValueChanged && _sliderMouseDown)
            {
                _sliderValueChanged = false;
                _sliderMouseDown = false;

                // The slider holds minutes and the device takes seconds, so a value of 5 is sent
                // as 300; the write targets Global.CurrDevice and its current profile, not fm.
                var args = (sender as Slider).Value;
                IBattery dev = Global.CurrDevice as IBattery;
                if (dev != null)
                    BatteryInterface.SetBatteryTime2Sleep(dev, Global.CurrDevice.CurrentProfile.ProfileId, (int)args * 60);
            }
        }

        private void Slider_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _sliderMouseDown = true;
        }

        private void SliderSleepTime_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            _sliderValueChanged = true;
        }

        private void BatteryCallback(DeviceBase device, byte status, byte level)
        {
            // Stores the reported level first; the special case below can override it.
            BatteryLevel = level;

            // A TgDevice with ReportId 0xA that is not IWireless and reports level 0 is shown as
            // 50 with the charge icon visible, and the status byte is then ignored.
            if (device is TgDevice && ((TgDeviceBase)device).ReportId == 0xA && !(device is IWireless) && BatteryLevel == 0)
            {
                BatteryLevel = 50;
                ChargeImageData = "M6,0 L0,9 L3,9 L2,16 L8,7 L5,7 z";
                ShowCharge = Visibility.Visible;
                BatteryColor = "#00C000";
                return;
            }

            // Status 0x00 picks the color from level against LowLevel; 0x01 and 0x02 show the
            // charge icon with two different shapes; any other status changes only BatteryLevel.
            switch (status)
            {
                case 0x00:
                    IBattery batDev = Global.CurrDevice as IBattery;
                    if (batDev != null)
                    {
                        ShowCharge = Visibility.Hidden;
                        // LowLevel comes from Global.CurrDevice, not from the device argument;
                        // with LowLevel 20, level 21 keeps the default color while level 20
                        // switches to the other one.
                        if (level > batDev.LowLevel)
                            BatteryColor = "#00C000";
                        else
                            BatteryColor = "#FF0000";
                    }
                    else
                    {
                        // If the current device is not IBattery, the charge icon is shown and the
                        // color is left as it was.
                        ChargeImageData = "M6,0 L0,9 L3,9 L2,16 L8,7 L5,7 z";
                        ShowCharge = Visibility.Visible;
                    }
                    break;
                case 0x01:
                    ChargeImageData = "M6,0 L0,9 L3,9 L2,16 L8,7 L5,7 z";
                    ShowCharge = Visibility.Visible;
                    BatteryColor = "#00C000";
                    break;
                case 0x02:
                    ChargeImageData = "M8,0 L1,7 L4,7 L0,11 L3,11 L0,16 L7,9 L4,9 L8,5 L5,5z";
                    ShowCharge = Visibility.Visible;
                    BatteryColor = "#00C000";
                    break;
            }
        }

        public void SetSleepTimeUI()
        {
            DeviceBase dev = Global.CurrDevice;
            if (dev != null && dev.HasBattery)
            {
                IBattery batDev = dev as IBattery;
                // Range and stored time come from Global.CurrDevice, which need not be the same
                // object as fm.
                sliderSleepTime.Minimum = batDev.MinSleepTime;
                sliderSleepTime.Maximum = batDev.MaxSleepTime;

                int sleepTime = 0;
                bool bRet = false;
                // Tries the read up to three times and stops at the first success.
                for(int i = 0;!bRet && i < 3; i++)
                    bRet = BatteryInterface.GetBatteryTime2Sleep(batDev, dev.CurrentProfile.ProfileId, ref sleepTime);
                if (bRet)
                {
                    //这里订的睡眠时间到了界面上变成了分钟
                    int sleepMinute = sleepTime / 60;
                    // Minutes below the slider minimum are raised to it: with Minimum 1, a stored
                    // 30 seconds gives 0 minutes, the slider shows 1, and the 30-second remainder
                    // causes 60 to be written back.
                    if (sleepMinute < sliderSleepTime.Minimum)
                        sleepMinute = (int)sliderSleepTime.Minimum;
                    int remain = sleepTime % 60;
                    sliderSleepTime.Value = sleepMinute;
                    // A stored time that is not a whole number of minutes is rewritten to the
                    // minute shown, e.g. 330 seconds shows 5 and writes back 300, so device and
                    // slider agree.
                    if (remain != 0)
                    {
                        sleepTime = sleepMinute * 60;
                        BatteryInterface.SetBatteryTime2Sleep(batDev, dev.CurrentProfile.ProfileId, sleepTime);
                    }
                }
                else
                {
                    Global.DebugString($"*********************** GetBatteryTime2Sleep fail!");
                }
            }
        }

        public void KbdModeChanged(int mode)
        {
            // Only HyOHIDDevice pages react: mode 1 disables the profile combo, modes 0 and 2
            // enable it, and other values leave it unchanged.
            if (fm is HyOHIDDevice)
            {
                if (mode == 0)
                    cmbbProfile.IsEnabled = true;
                else if (mode == 1)
                    cmbbProfile.IsEnabled = false;
                else if (mode == 2)
                    cmbbProfile.IsEnabled = true;
            }
        }

        public void SwitchProfileChanged()
        {
            // ShowDialog blocks this thread, so the polling thread must be started before it; that
            // thread loops until fm.IsSwitchProfileFinished and then closes the dialog through the
            // dialog's own Dispatcher, because the window belongs to the UI thread.
            WndWait dlg = new WndWait(_mainWindow, LangLibrary.Language.GetText(LangKey.Isswitching), true);
            Thread t = new Thread(new ThreadStart(() =>
            {
                do
                {

                } while (!fm.IsSwitchProfileFinished);
                dlg.Dispatcher.Invoke((Action)(() =>
                {
                    dlg.CloseWindow();
                }));
            }));
            // As a background thread it does not keep the process alive if the app exits during
            // the wait.
            t.IsBackground = true;
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            dlg.ShowDialog();
        }
    }
}
