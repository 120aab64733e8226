/*
 * Builds the energy page for a device, choosing its frames by the interfaces the device
 * implements. An IBattery device gets a battery view, plus a battery-management view unless it is
 * also an ITgKbdBattery. A DPI LED view is added when the device supports one. Grid spans are
 * adjusted wherever a panel is left out, and all setup runs once from the constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace CaldeLor.Pages
{
    public partial class PageEnergyTg : NavigationPage
    {
        public override PageIndex PageId
        {
            get { return PageIndex.Energy; }
        }

        public PageEnergyTg(MainWindow mainWindow, BelteTor.DeviceBase device)
        {
            InitializeComponent();
            InitPage(mainWindow, device);
            this.Loaded += PageAdvanceWelveren_Loaded;
            this.Unloaded += PageAdvanceWelveren_Unloaded;

        }
        MainWindow _mainWindow
        {
            get { return this._mainWnd as MainWindow; }
        }

        void PageAdvanceWelveren_Loaded(object sender, RoutedEventArgs e)
        {

        }

        void PageAdvanceWelveren_Unloaded(object sender, RoutedEventArgs e)
        {

        }

        private void InitPage(MainWindow mainWindow, BelteTor.DeviceBase device)
        {
            // Both fields must be set first, since the frames below are built from _mainWindow and
            // fm.
            this._mainWnd = mainWindow;
            this.fm = device;
            if (fm is BelteTor.IBattery)
            {
                this.frameBattery.Navigate(new BatteryFrame(_mainWindow, fm, true));
                if (fm is BelteTor.ITgKbdBattery)
                {
                    // Collapsed, unlike Hidden, frees the grid's space, so the battery frame is
                    // stretched to span seven rows.
                    this.gdBatteryManager.Visibility = Visibility.Collapsed;
                    Grid.SetRowSpan(this.frameBattery, 7);
                }
                else
                {
                    this.frameBatteryManager.Navigate(new BatteryManageFrame(_mainWindow, fm, true));
                }
            }
            if (fm.IsSupportDpiLed)
            {
                ParamFrame f = new DpiLedFrame(this._mainWindow, fm, false);
                frameDpiLed.Navigate(f);
            }
            else
            {
                // Hidden keeps the frame's layout slot, so the battery frame is widened to five
                // columns instead.
                this.frameDpiLed.Visibility = Visibility.Hidden;
                Grid.SetColumnSpan(this.frameBattery, 5);
            }
        }
    }
}
