/*
 * Static LED page for a mouse that shows the device's LED-off picture, sized for either the front
 * or the side view; the constructor hands the window and device to the base and then draws the
 * front view.
 */
using BelteTor;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using CaldeLor.Pages.PageModule;
using ToolLibrary;
using UiLibrary;
using System.Runtime.InteropServices.ComTypes;

namespace CaldeLor.Pages
{
    /// <summary>
    /// PageMouseLedStatic.xaml 的交互逻辑
    /// </summary>
    public partial class PageMouseLedStatic : PageLedEffect
    {
        public PageMouseLedStatic(MainWindow mainWindow, DeviceBase device)
        {
            InitializeComponent();

            InitParam(mainWindow, device);
            // InitPage sizes named XAML elements and reads _currentDevice, so it runs after
            // InitializeComponent and InitParam.
            InitPage();

            Loaded += PageLedEffect_Loaded;
            Unloaded += PageLedEffect_Unloaded;
        }

        private void PageLedEffect_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void PageLedEffect_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        private void InitPage()
        {
            SetFrontSide(true);
        }

        public override void SetVirtualLedEffect(DeviceBase device)
        {
        }
        /// <summary>
        /// Front and side views use separate size pairs from DeviceBase and separate images from
        /// the device as ILed; gdLed and imgLedOff get the same width and height so the picture
        /// fills its container.
        /// </summary>
        public override void SetFrontSide(bool setFront)
        {
            ILed led = _currentDevice as ILed;
            if (setFront)
            {
                imgLedOff.Source = led.ImgLedOff;
                gdLed.Width = _currentDevice.PicWidthFront;
                gdLed.Height = _currentDevice.PicHeightFront;
                imgLedOff.Width = _currentDevice.PicWidthFront;
                imgLedOff.Height = _currentDevice.PicHeightFront;
                imgLedOff.Source = led.ImgLedOff;
            }
            else
            {
                gdLed.Width = _currentDevice.PicWidthSide;
                gdLed.Height = _currentDevice.PicHeightSide;
                imgLedOff.Width = _currentDevice.PicWidthSide;
                imgLedOff.Height = _currentDevice.PicHeightSide;
                imgLedOff.Source = led.ImgSideLedOff;
            }
        }
    }
}
