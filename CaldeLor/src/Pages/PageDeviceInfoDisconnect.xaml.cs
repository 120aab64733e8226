/*
 * Code-behind for a page that shows a wireless device as offline. The constructor stores the
 * window and device and sets theme colours on the two text blocks. The Loaded event and
 * RefreshDeviceInfo then both call ShowConnectionState, which fills those blocks from localized
 * resource keys. Four properties, each set through the base class's SetValue, expose battery
 * values for binding.
 */
using BelteTor;
using ToolLibrary;
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media;

namespace CaldeLor.Pages
{
    public partial class PageDeviceInfoDisconnect : PageDeviceInfo
    {
        private int _batteryLevel;
        private string _batteryColor = "#00C000";
        /// <summary>
        /// Default charge icon, written as WPF path markup.
        /// </summary>
        private string _chargeImageData = "M6,0 L0,9 L3,9 L2,16 L8,7 L5,7 z";
        /// <summary>
        /// The charge icon starts hidden.
        /// </summary>
        private System.Windows.Visibility _showCharge = System.Windows.Visibility.Hidden;
        public PageDeviceInfoDisconnect(MainWindow win,DeviceBase device) : base()
        {
            // Must run before InitPage, because InitPage uses the named text blocks created from
            // the XAML.
            InitializeComponent();
            InitPage(win,device);
            // Loaded can fire again when the page is put back into the visual tree, so the labels
            // are refreshed each time.
            this.Loaded += new RoutedEventHandler(PageDeviceInfoJm_Loaded);
            this.Unloaded += new RoutedEventHandler(PageDeviceInfoJm_Unloaded);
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

        public String BatteryColor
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

        public String ChargeImageData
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

        private void PageDeviceInfoJm_Loaded(object sender, RoutedEventArgs e)
        {
            ShowConnectionState();
        }

        private void PageDeviceInfoJm_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        private void InitPage(MainWindow win, DeviceBase device)
        {
            _mainWnd = win;
            this.fm = device;

            // SetResourceReference makes the foreground follow the theme resource if it changes
            // later, unlike a one-time assignment.
            this.tbConnectStatus.SetResourceReference(System.Windows.Controls.TextBlock.ForegroundProperty, "Theme.Color.FontColor");
            this.tbOffline.SetResourceReference(System.Windows.Controls.TextBlock.ForegroundProperty, "Theme.Color.FontColor");
        }

        public override void RefreshDeviceInfo(DeviceBase device)
        {
            // The new device is stored first, so ShowConnectionState reads the new device and not
            // the old one.
            this.fm = device;
            this.ShowConnectionState();
        }

        public void ShowConnectionState()
        {
            // With a null device the labels keep whatever text they already had, so they stay
            // empty on first load.
            if (fm != null)
            {
                this.tbConnectStatus.SetResourceReference(System.Windows.Controls.TextBlock.TextProperty, "LangKey.ConnectionWireless");
                this.tbOffline.SetResourceReference(System.Windows.Controls.TextBlock.TextProperty, "LangKey.Offline");
            }
        }
    }
}
