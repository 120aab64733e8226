/*
 * Builds the energy page for a device by storing the main window and the device, then filling its
 * frames according to what the device supports. A battery view and a battery-management view are
 * added for IBattery devices, and a DPI LED view is added when the device supports it. All of this
 * setup runs once, from the constructor.
 */
using System.Windows;
using System.Windows.Controls;

using BelteTor;

namespace CaldeLor.Pages
{
    public partial class PageEnergyJm : NavigationPage
    {
        public override PageIndex PageId
        {
            get { return PageIndex.Energy; }
        }

        public PageEnergyJm(MainWindow mainWindow, BelteTor.DeviceBase device)
        {
            InitializeComponent();
            InitPage(mainWindow, device);
            this.Loaded += PageAdvanceJm_Loaded;
            this.Unloaded += PageAdvanceJm_Unloaded;

        }
        MainWindow _mainWindow
        {
            // Casts the stored window back to MainWindow, so this yields null if _mainWnd holds
            // any other type.
            get { return this._mainWnd as MainWindow; }
        }

        void PageAdvanceJm_Loaded(object sender, RoutedEventArgs e)
        {

        }

        void PageAdvanceJm_Unloaded(object sender, RoutedEventArgs e)
        {

        }

        private void InitPage(MainWindow mainWindow, BelteTor.DeviceBase device)
        {
            // Both fields must be set before the checks below, because every frame is built from
            // _mainWindow and fm.
            this._mainWnd = mainWindow;
            this.fm = device;
            if (fm is BelteTor.IBattery)
            {
                this.frameBattery.Navigate(new BatteryFrame(_mainWindow, fm, true));
                this.frameBatteryManager.Navigate(new BatteryManageFrame(_mainWindow, fm, true));
            }
            if (fm.IsSupportDpiLed)
            {
                ParamFrame f = new DpiLedFrame(this._mainWindow, fm, false);
                frameDpiLed.Navigate(f);

            }
            else
            {
                // Hidden keeps the frame's layout slot, so the battery frame is widened to span
                // five columns.
                this.frameDpiLed.Visibility = Visibility.Hidden;
                Grid.SetColumnSpan(this.frameBattery, 5);
            }
        }
    }
}
