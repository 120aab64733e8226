/*
 * Dialog for picking quick-trigger press and release travel, in millimetres, for keys chosen on a
 * virtual keyboard page. InitPage reads slider ranges, tick step and starting values from the
 * device. Each slider change turns its value into a count of 0.02 mm steps in PressTravel or
 * ReleaseTravel and shows it in the matching text box. Typed text is checked keystroke by
 * keystroke and only moves a slider when Enter is pressed. OK and Cancel set DlgResult and close
 * the window after a 200 ms shrink animation.
 */
using System;
using System.Windows;

using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

using UiLibrary;
using BelteTor;

namespace CaldeLor.Pages.PageHy
{
    /// <summary>
    /// SetQuickTriggerStrokeDlgOHIDV2.xaml 的交互逻辑
    /// </summary>
    public partial class SetQuickTriggerStrokeDlgOHIDV2 : Window
    {
        /// <summary>
        /// Page whose key selection the select-all and clear buttons change.
        /// </summary>
        private PageVirtualKeyboardOHIDV2 _virtualKeyboard;
        /// <summary>
        /// Source of slider limits, tick step, defaults and the typed-input ceiling.
        /// </summary>
        private HyOHIDDevice _device;
        private PageStrokeHyOHIDV2 _strokePage;
        /// <summary>
        /// Stays false unless OK is clicked; Cancel also sets it false explicitly.
        /// </summary>
        public bool DlgResult = false;
        /// <summary>
        /// False while InitPage sets the starting values, so the travel tip is not shown for them.
        /// </summary>
        private bool _isManual;

        /// <summary>
        /// Travel as a whole number of 0.02 mm steps, rewritten on every slider change; 1.50 mm
        /// gives 75.
        /// </summary>
        public byte PressTravel;
        public byte ReleaseTravel;


        public SetQuickTriggerStrokeDlgOHIDV2(PageVirtualKeyboardOHIDV2 pageVirtualKeyboard, 
                                              HyOHIDDevice device,
                                              PageStrokeHyOHIDV2 pageStrokeHy)
        {
            _virtualKeyboard = pageVirtualKeyboard;
            _device = device;
            _strokePage = pageStrokeHy;
            _isManual = false;           
            InitializeComponent();
            InitPage();

            this.Loaded += SetQuickTriggerStrokeDlg_Loaded;
            this.Unloaded += SetQuickTriggerStrokeDlg_Unloaded;

            this.Background = new SolidColorBrush(Color.FromArgb(255, 37, 37, 37));

        }

        private void SetQuickTriggerStrokeDlg_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        private void SetQuickTriggerStrokeDlg_Loaded(object sender, RoutedEventArgs e)
        {

        }

        public void InitPage()
        {
            // Both sliders share the device's step, so their ticks line up.
            sldPressStroke.TickFrequency       = sldReleaseStroke.TickFrequency       = _device.TravelStep;

            sldPressStroke.Minimum      = _device.PressTravel[0];
            sldReleaseStroke.Minimum    = _device.ReleaseTravel[0];
            sldPressStroke.Maximum      = _device.PressTravel[1];
            sldReleaseStroke.Maximum    = _device.ReleaseTravel[1];

            // Setting Value raises ValueChanged whenever it differs from the slider's current
            // value, which fills PressTravel/ReleaseTravel while _isManual is still false.
            sldPressStroke.Value        = _device.DefaultSensitivities[0];
            sldReleaseStroke.Value      = _device.DefaultSensitivities[1];

            tbkPress.Text   = string.Format("{0:f2}", sldPressStroke.Value);
            tbkRelease.Text = string.Format("{0:f2}", sldReleaseStroke.Value);

            // From here on, slider changes may show the travel tip.
            _isManual = true;
        }

        private void btnSelectAll_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            _virtualKeyboard.SelectAllKey();
        }

        private void btnCancelAll_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            _virtualKeyboard.CancelSelectAll();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DlgResult = false;
            // The window closes only when the animation's completion callback runs, so DlgResult
            // is already set by then.
            UiLibrary.AnimationEffect.ScaleEasingAnimationShow(this, 0.5, 0.5, 1, 0, 5, TimeSpan.FromMilliseconds(200), CloseWindowScaleAnimation_Completed);
        }
        private void btnSetOk_Click(object sender, RoutedEventArgs e)
        {
            DlgResult = true;      
            UiLibrary.AnimationEffect.ScaleEasingAnimationShow(this, 0.5, 0.5, 1, 0, 5, TimeSpan.FromMilliseconds(200), CloseWindowScaleAnimation_Completed);

        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed) DragMove();
        }

        private void CloseWindowScaleAnimation_Completed(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Puts the press slider back at the device default; ValueChanged then refreshes
        /// PressTravel and the text.
        /// </summary>
        private void btnPressStroke_Click(object sender, RoutedEventArgs e)
        {
            sldPressStroke.Value = _device.DefaultSensitivities[0];
        }

        private void btnReleaseStroke_Click(object sender, RoutedEventArgs e)
        {
            sldReleaseStroke.Value = _device.DefaultSensitivities[1];
        }

        private void sldPressStroke_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            var slider = sender as Slider;

            // Rounds to the nearest step, so 0.31 mm gives 15.5, which rounds to 16.
            PressTravel = (byte)Math.Round(slider.Value / 0.02);

            sldPressStroke.Tag = string.Format("{0:f2}mm", sldPressStroke.Value);
            tbkPress.Text = string.Format("{0:f2}",sldPressStroke.Value); 
            // The tip appears only above 3 mm, and only after InitPage has finished.
            if (sldPressStroke.Value > 3 && _isManual)
            {
                gridTravelTips.Visibility = Visibility.Visible;
                // Moves the tip 10 units per tenth of a millimetre above 3 mm; at 3.5 mm len is 5
                // and the left margin is -75 + 50 = -25.
                int len = (int)((sldPressStroke.Value * 10) - 30);
                gridTravelTips.Margin = new Thickness((-75 + len*10), -20, 0, 0);
            }
            else
            {
                gridTravelTips.Visibility = Visibility.Collapsed;
            }
        }

        private void sldPressStroke_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {

        }

        private void sldReleaseStroke_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {

        }

        private void sldReleaseStroke_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            var slider = sender as Slider;

            // Same 0.02 mm step conversion as the press slider; 2.00 mm gives 100.
            ReleaseTravel = (byte)Math.Round(slider.Value / 0.02);

            sldReleaseStroke.Tag = string.Format("{0:f2}mm", sldReleaseStroke.Value);
            tbkRelease.Text = string.Format("{0:f2}", sldReleaseStroke.Value);

            // Both sliders drive the same tip grid, so whichever slider changed last sets its
            // position.
            if (sldReleaseStroke.Value > 3 && _isManual)
            {
                gridTravelTips.Visibility = Visibility.Visible;
                int len = (int)((sldReleaseStroke.Value * 10) - 30);
                gridTravelTips.Margin = new Thickness((-75 + len * 10), -20, 0, 0);
            }
            else
            {
                gridTravelTips.Visibility = Visibility.Collapsed;
            }
        }


        private void btnSetAllKeyDefault_Click(object sender, RoutedEventArgs e)
        {
            // Queries the keyboard page before the stroke page resets the selected keys.
            _virtualKeyboard.GetQuickTriggerKeys();            
            _strokePage.ResetSelectedKeyGlobal();           
        }

        /// <summary>
        /// Predicts the text the keystroke would produce and rejects it unless that text still
        /// parses as a number no larger than TravelArray[1].
        /// </summary>
        private void tbk_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {

            TextBox text = sender as TextBox;
            if (text != null)
            {
                var SelectionStart = text.SelectionStart;
                var SelectionLength = text.SelectionLength;
                String existingTxt = text.Text;

                string futureTxt;
                if (SelectionLength > 0)
                {
                    // Typed text replaces the selection: with "2.50" and "50" selected, typing "7"
                    // yields "2.7".
                    futureTxt = existingTxt.Substring(0, SelectionStart) + e.Text + existingTxt.Substring(SelectionLength + SelectionStart);
                }
                else
                {
                    futureTxt = existingTxt.Substring(0, SelectionStart) + e.Text + existingTxt.Substring(SelectionStart);
                }
                // Blocks a second decimal point before parsing.
                if (existingTxt.IndexOf(".") >= 0 && e.Text == ".")
                {
                    e.Handled = true;
                    return;
                }
                double num;
                if (double.TryParse(futureTxt, out num))
                {
                    e.Handled = false;
                }
                else
                {
                    e.Handled = true;
                    return;
                }
                // Only the upper bound is checked here; the slider keeps values at or above its
                // Minimum when Enter applies the text.
                if (num <= _device.TravelArray[1])
                {
                    e.Handled = false;
                    return;
                }
                else
                {
                    e.Handled = true;
                    return;
                }
            }
        }

        private void tbkPress_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void tbkRelease_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void Window_KeyUp(object sender, KeyEventArgs e)
        {          
            // Enter copies the focused box's number into its slider, whose ValueChanged then
            // reformats the box to two decimals.
            if(e.Key == Key.Return)
            {
                if(tbkPress.IsFocused)
                {
                    double pressValue;
                    if (double.TryParse(tbkPress.Text, out pressValue)) sldPressStroke.Value = pressValue;
                }
                else if(tbkRelease.IsFocused)
                {
                    double releaseValue;
                    if (double.TryParse(tbkRelease.Text, out releaseValue)) sldReleaseStroke.Value = releaseValue;
                }
            }
        }

  
    }
}
