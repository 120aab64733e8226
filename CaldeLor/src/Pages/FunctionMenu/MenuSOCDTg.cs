/*
 * Builds an OFF/ON radio pair in code as the page content. Checking one writes 0 or 1 to the
 * device, and ReLoad reads the state back and checks the matching radio while _isReLoading keeps
 * that from being written back.
 */
using System.Windows;
using System.Windows.Controls;
using BelteTor;

namespace CaldeLor.Pages.FunctionMenu
{
    /// <summary>
    /// The SOCD detail menu of the Tg keyboards (PageFunctionWelveren, function 15): the keyboard's
    /// SOCD on/off as the transport carries it (Key SOCD status, 1 = on).
    /// </summary>
    public class MenuSOCDTg : MenuSOCD
    {
        /// <summary>
        /// The shared GroupName makes checking one radio uncheck the other.
        /// </summary>
        private readonly RadioButton _radioOff = new RadioButton { Content = "OFF", GroupName = "SOCDTg" };
        private readonly RadioButton _radioOn = new RadioButton { Content = "ON", GroupName = "SOCDTg", Margin = new Thickness(40, 0, 0, 0) };
        private bool _isReLoading;

        public MenuSOCDTg(MainWindow mainWindow, DeviceBase device)
        {
            InitParam(mainWindow, device);
            StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(20) };
            foreach (RadioButton radio in new[] { _radioOff, _radioOn })
            {
                // A resource reference, so the text color follows later theme changes.
                radio.SetResourceReference(ForegroundProperty, "Theme.Color.FontColor");
                panel.Children.Add(radio);
            }
            _radioOff.Checked += (sender, e) => SetSOCDModeStatus(0);
            _radioOn.Checked += (sender, e) => SetSOCDModeStatus(1);
            Content = panel;
        }

        /// <summary> Shows the keyboard's SOCD state </summary>
        public override void ReLoad()
        {
            byte status = 0;
            // Set before IsChecked changes, because Checked fires at once and would otherwise call
            // SetSOCDModeStatus.
            _isReLoading = true;
            // Any status other than 1 shows OFF, and if the read fails the radios keep their last
            // state.
            if (_currentDevice.HidDevice.GetSOCDModeStatus(ref status))
            {
                (status == 1 ? _radioOn : _radioOff).IsChecked = true;
            }
            _isReLoading = false;
        }

        private void SetSOCDModeStatus(byte status)
        {
            if (!_isReLoading)
            {
                _currentDevice.HidDevice.SetSOCDModeStatus(status);
            }
        }
    }
}
