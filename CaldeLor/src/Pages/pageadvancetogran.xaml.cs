/*
 * Hosts device-specific sub-pages in the frames of an advanced-settings page and keeps their
 * backgrounds in step with the UI theme. Construction stores the window and device, then fills the
 * battery frames when the device implements IBattery and the DPI LED frame when the device
 * supports it. Loading applies the current theme and subscribes to the global theme event, and
 * unloading unsubscribes.
 */
using BelteTor;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CaldeLor.Pages
{
    /// <summary>
    /// Interaction logic for PageAdvanceWelveren.xaml
    /// </summary>
    public partial class PageAdvanceWelveren : PageAdvance
    {
        #region 成员

        /// <summary>
        /// The window is stored under a base-typed field, so this cast gives null if it is not a
        /// MainWindow.
        /// </summary>
        private MainWindow _mainWindow
        { get { return this._mainWnd as MainWindow; } }

        #endregion

        #region 构造函数
        public PageAdvanceWelveren(MainWindow mainWindow, DeviceBase device)
        {
            this.InitializeComponent();
            // Must follow InitializeComponent, because InitPage navigates frames that the XAML
            // creates.
            this.InitPage(mainWindow, device);

            this.Loaded += PageAdvanceWelveren_Loaded;
            this.Unloaded += PageAdvanceWelveren_Unloaded;
        }
        #endregion

        #region Loaded | Unloaded
        private void PageAdvanceWelveren_Loaded(object sender, RoutedEventArgs e)
        {
            // Applies the theme at once, so backgrounds are correct before any later theme event.
            this.ThemeChanged();
            Global.ThemeChanged += ThemeChanged;
        }
        private void PageAdvanceWelveren_Unloaded(object sender, RoutedEventArgs e)
        {
            // Detaching here stops the static Global event from keeping this page alive and
            // repainting it after it unloads.
            Global.ThemeChanged -= ThemeChanged;
        }
        #endregion

        #region 函数
        /// <summary>
        /// 初始化Page
        /// </summary>
        private void InitPage(MainWindow mainWindow, DeviceBase device)
        {
            this._mainWnd = mainWindow;
            this._currentDevice = device;

            if (this._currentDevice is IBattery)
            {
                // The _mainWindow property reads _mainWnd, so the assignment above must run first.
                this.frameBattery.Navigate(new PageBatteryModule(_mainWindow, this._currentDevice));
                this.frameBatteryManager.Navigate(new PageBatteryManageModule(this._mainWindow, this._currentDevice));
            }

            if (this._currentDevice.IsSupportDpiLed)
            {
                PageDpiLed pageDpiLed = new PageDpiLed(_mainWindow, _currentDevice, true);
                pageDpiLed.IsMinSizeAble = Visibility.Hidden;
                this.frameDpiLed.Navigate(pageDpiLed);
            }
            else
            { 
                // With no DPI LED page, the frame is hidden and the battery frame spans five grid
                // columns to cover its space.
                this.frameDpiLed.Visibility = Visibility.Hidden;
                Grid.SetColumnSpan(this.frameBattery, 5);
            }
        }

        /// <summary>
        /// 背景色修改
        /// </summary>
        private void ThemeChanged()
        {
            Brush brush;
            if (Global.theme.Mode == UiLibrary.ThemeColorIndex.Dark)
            { 
                // One brush is shared by all three elements; its 0x40 alpha is about 25% opaque
                // black.
                this.frameBattery.Background =
                    this.gdBatteryManager.Background =
                    this.frameDpiLed.Background = brush =
                    new SolidColorBrush(Color.FromArgb(0x40, 0x00, 0x00, 0x00));
            }
            else
            {
                // The 0x80 alpha makes this light gray about 50% opaque.
                this.frameBattery.Background =
                    this.gdBatteryManager.Background =
                    this.frameDpiLed.Background = brush =
                    new SolidColorBrush(Color.FromArgb(0x80, 0xe0, 0xe0, 0xe0));
            }
        }
        #endregion
    }
}
