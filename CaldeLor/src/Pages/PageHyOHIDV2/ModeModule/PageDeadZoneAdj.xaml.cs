/*
 * Lets the user set a keyboard's dead zone with a slider in millimetres, where one raw device unit
 * is 0.02 mm. InitPage takes the slider range from the device's IDeadZoneAdjust MinValue and
 * MaxValue and starts the slider at zero, with _isMausl blocking device writes in the meantime.
 * After that, each slider value change and each left-button release converts the position back to
 * a raw byte, sends it through SetDeadZoneValue and saves the device profiles.
 */
using System;
using System.Windows;
using System.Windows.Input;
using BelteTor;

namespace CaldeLor.Pages.PageHyOHIDV2.ModeModule
{
    /// <summary>
    /// PageDeadZoneAdj.xaml 的交互逻辑
    /// </summary>
    public partial class PageDeadZoneAdj
    {
        private DeviceBase _device;
        /// <summary>
        /// False while InitPage sets Maximum, Minimum and Value, so the ValueChanged events those
        /// assignments raise do not write to the device; true once setup ends.
        /// </summary>
        private bool _isMausl;

        public PageDeadZoneAdj(PageStroke stroke)
        {
            this.InitializeComponent();
            this._device = stroke.CurrentDevice;
            this.InitPage();
        }

        public void InitPage()
        {
            this._isMausl = false;
            if (_device is HyOHIDKeyboard oHIDKeyboard)
            {
                if (oHIDKeyboard is IDeadZoneAdjust oHIDKeyboardStroke)
                {
                    this.lbMinValue.Content = oHIDKeyboardStroke.MinValue;
                    this.lbMaxValue.Content = oHIDKeyboardStroke.MaxValue;

                    this.sldStroke.TickFrequency = 0.02d;
                    this.sldStroke.Maximum = oHIDKeyboardStroke.MaxValue;
                    this.sldStroke.Minimum = oHIDKeyboardStroke.MinValue;

                    // The slider starts from a raw value of 0 (0.00 mm), which WPF coerces into
                    // the Minimum to Maximum range.
                    byte deadZone = 0;
                    this.sldStroke.Value = deadZone * 0.02d;
                    this.sldStroke.Tag = $"{this.sldStroke.Value:f2}mm";
                }
            }

            this._isMausl = true;
        }

        private void sldStroke_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_device is IDeadZoneAdjust oHIDKeyboardStroke)
            {
                // Converts mm back to raw units, rounding to the nearest unit: 0.30 / 0.02 is 15.
                byte param = (byte)Math.Round(this.sldStroke.Value / 0.02d);
                oHIDKeyboardStroke.SetDeadZoneValue(param);
                _device.SaveProfiles();
            }
        }

        private void sldStroke_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            this.sldStroke.Tag = $"{this.sldStroke.Value:f2}mm";

            if (this._isMausl)
            {
                if (_device is IDeadZoneAdjust oHIDKeyboardStroke)
                {
                    // The same conversion as on mouse-up: while dragging, each step writes and
                    // saves, and the release writes the final value again.
                    byte param = (byte)Math.Round(this.sldStroke.Value / 0.02d);
                    oHIDKeyboardStroke.SetDeadZoneValue(param);
                    _device.SaveProfiles();
                }
            }
        }
    }
}
