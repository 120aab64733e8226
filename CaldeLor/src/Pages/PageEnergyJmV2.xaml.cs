/*
 * Builds the energy page for one device. Construction stores the window and the device, then fills
 * XAML frames: a battery view when the device implements IBattery, and a DPI LED view when the
 * device supports one. Without LED support, the LED frame is hidden and the battery frame is
 * widened in the grid.
 */
using System.Windows;
using System.Windows.Controls;
using UiLibrary;
using BelteTor;
using ToolLibrary;

namespace CaldeLor.Pages
{
    public partial class PageEnergyJmV2 : NavigationPage
    {
        public override PageIndex PageId
        {
            get
            {
                return PageIndex.Energy;
            }
        }

        public PageEnergyJmV2(MainWindow mainWindow, DeviceBase device)
        {
            InitializeComponent();

            // InitPage must come after InitializeComponent because it navigates the frames that
            // the XAML creates.
            InitPage(mainWindow, device);

            Loaded += PageAdvanceJm_Loaded;
            Unloaded += PageAdvanceJm_Unloaded;

        }

        /// <summary>
        /// Because of the as cast, this yields null when _mainWnd is not a MainWindow.
        /// </summary>
        MainWindow _mainWindow
        {
            get
            {
                return _mainWnd as MainWindow;
            }
        }


        void PageAdvanceJm_Loaded(object sender, RoutedEventArgs e)
        {


        }

        /// <summary>
        /// 页面卸载
        /// </summary>
        void PageAdvanceJm_Unloaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// 初始化页面
        /// </summary>
        void InitPage(MainWindow mainWindow, DeviceBase device)
        {
            // This is set first because _mainWindow reads _mainWnd when the child frames are built
            // below.
            _mainWnd = mainWindow;
            fm = device;
            if (fm is IBattery)
            {
                frameBattery.Navigate(new BatteryFrame(_mainWindow, fm, true));//页面上的frame跳转到电池页面
            }

            // A device can get both frames, only the LED frame, or only the battery frame.
            if (fm.IsSupportDpiLed)
            {
                ParamFrame frame = new DpiLedFrame(_mainWindow, fm, false);
                frameDpiLed.Navigate(frame);
            }
            else
            {
                frameDpiLed.Visibility = Visibility.Hidden;
                // With no LED frame shown, the battery frame is stretched to span 5 columns and 7
                // rows of the page grid.
                Grid.SetColumnSpan(frameBattery, 5);
                Grid.SetRowSpan(frameBattery, 7);
            }
        }

        
    }
}
