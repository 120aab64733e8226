/*
 * Edits one trigger travel value in a WPF page for the keys selected on the owning PageStroke,
 * whose current device is used as a HyOHIDKeyboard. A slider bounded by the keyboard's TravelArray
 * holds the value, and the tbkPress text box mirrors it both ways. Typing is filtered as each
 * character arrives and committed on Return, while slider changes rewrite the text and show tips.
 * On OK the value becomes one byte per selected key, is saved to the keyboard, and PageStroke
 * reloads its keyboard data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using BelteTor;
using LangLibrary;

namespace CaldeLor.Pages
{
    /// <summary>
    /// Logica di interazione per PageSingleTriggerOHIDV2.xaml
    /// </summary>
    public partial class PageSingleTriggerOHIDV2 : Page
    {
        /// <summary>
        /// Supplies the current device and the selected keys, and is told to reload after saving.
        /// </summary>
        private PageStroke _pageStroke;
        private DeviceBase _deviceBase;
        private HyOHIDKeyboard _keyboard;

        /// <summary>
        /// Gates the deep-travel tip in sldStroke_ValueChanged; InitPage sets it to true only after
        /// filling the initial text.
        /// </summary>
        private bool _isManual;


        public PageSingleTriggerOHIDV2()
        {
            InitializeComponent();
        }

        public PageSingleTriggerOHIDV2(PageStroke pageStroke)
        {
            InitializeComponent();
            _pageStroke = pageStroke;
            _deviceBase = pageStroke.CurrentDevice;
            // InitPage and every handler read _keyboard, so this page relies on the current device
            // being a HyOHIDKeyboard.
            _keyboard = _deviceBase as HyOHIDKeyboard;
            InitPage();
        }

        public void InitPage()
        {
            sldStroke.Maximum = _keyboard.TravelArray[1];
            sldStroke.Minimum = _keyboard.TravelArray[0];
            sldStroke.TickFrequency = _keyboard.TravelStep;
            // Setting Value raises ValueChanged while _isManual is still false, so the deep-travel
            // tip is not shown for the starting value.
            sldStroke.Value = _keyboard.DefaultSensitivities[0];

            _isManual = false;
            tbkPress.Text = string.Format("{0:f2}", sldStroke.Value);
            _isManual = true;
        }

        /// <summary>
        /// Builds the text the keystroke would produce and accepts it only if it parses and lies
        /// between 0 and TravelArray[1]; the lower TravelArray[0] bound is enforced on Return
        /// instead.
        /// </summary>
        private void tbk_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var tb = sender as TextBox;
            if (tb == null)
                return;
            int selectionStart = tb.SelectionStart;
            int selectionLength = tb.SelectionLength;
            string text = tb.Text;
            string newText;
            double newValue;

            if (e.Text == ".")
            {
                if (text.IndexOf(".") >= 0)
                {
                    e.Handled = true;
                    return;
                }
            }
            else
            {
                if (!double.TryParse(e.Text, out double newInputValue))
                {
                    e.Handled = true;
                    return;
                } 
            }

            // Input replaces any selection: for "2.34" with start 2 and length 1, typing "5" gives
            // "2.54".
            if (selectionLength > 0)
                newText = text.Substring(0, selectionStart) + e.Text + text.Substring(selectionLength + selectionStart);
            else
                newText = text.Substring(0, selectionStart) + e.Text + text.Substring(selectionStart);

            if (text.IndexOf(".") >= 0 && e.Text == ".")
            {
                e.Handled = true;
                return;
            }
            if (double.TryParse(newText, out newValue))
                e.Handled = false;
            else
                e.Handled = true;
            if (newValue >= 0 && newValue <= _keyboard.TravelArray[1])
            {
                e.Handled = false;
                return;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Return commits the typed value to the slider; empty text is first replaced by the
        /// minimum travel.
        /// </summary>
        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && tbkPress.IsFocused)
            {
                if (tbkPress.Text == "")
                {
                    tbkPress.Text = string.Format("{0:f2}", _keyboard.TravelArray[0]);
                    e.Handled = true;
                }
                if (!double.TryParse(tbkPress.Text, out double nValue))
                {
                    e.Handled = true;
                    return;
                }
                // Out-of-range values leave the slider and the typed text unchanged.
                if (nValue >= _keyboard.TravelArray[0] && nValue <= _keyboard.TravelArray[1])
                {
                    e.Handled = false;
                    // Setting the slider raises ValueChanged, which rewrites the text with two
                    // decimals.
                    sldStroke.Value = double.Parse(tbkPress.Text);
                    return;
                }
                else
                {
                    e.Handled = true;
                    return;
                }
            }
        }

        private void sldStroke_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            sldStroke.Tag = string.Format("{0:f2}mm", sldStroke.Value);
            tbkPress.Text = string.Format("{0:f2}", sldStroke.Value);

            // For TravelArray[1] of 4.0 the tip reads "3.50~4.00mm" followed by the localized
            // text; the 0.1 to 0.5 tip does not depend on _isManual.
            if ((sldStroke.Value > 3 && _isManual))
            {
                gridTravelTips.Visibility = Visibility.Visible;
                tbkTravelTips.Text = string.Format("{0:f2}~{1:f2}mm{2}", _keyboard.TravelArray[1] - 0.5, _keyboard.TravelArray[1], Language.GetText(LangKey.RecommandSinkHeightTip));
            }
            else if (sldStroke.Value >= 0.1 && sldStroke.Value <= 0.5)
            {
                tbkTravelTips.Text = Language.GetText(LangKey.PressTooSoonTip);
                gridTravelTips.Visibility = Visibility.Visible;
            }
            else
            {
                gridTravelTips.Visibility = Visibility.Hidden;
            }
        }

        private void btnResetSld_Click(object sender, RoutedEventArgs e)
        {
            // Goes through ValueChanged, so the text box and tips follow the reset.
            sldStroke.Value = _keyboard.DefaultSensitivities[0];
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {

        }

        private void btnSetOk_Click(object sender, RoutedEventArgs e)
        {
            List<byte> keys = _pageStroke.GetSelectKeys();
            // Nothing is saved when no key is selected.
            if (keys.Count == 0)
                return;
            // Stored in units of TravelStep, rounded to the nearest step. With a step of 0.01, for
            // example, 1.50 becomes 150.
            double dTrigger = Math.Round(sldStroke.Value / _keyboard.TravelStep);
            // Step counts above 255 are clamped: 3.00 with a 0.01 step gives 300, stored as 255.
            byte bTrigger = dTrigger > 255 ? (byte)255 : (byte)dTrigger;
            List<byte> values = new List<byte>(keys.Count);
            foreach (var item in keys)
            {
                values.Add(bTrigger);
            }
            // The layout is read back into HyKeyParams only after saving, and PageStroke reloads
            // last.
            _keyboard.SaveSingleKeyTriggerParam(keys, values, false);
            _keyboard.SaveProfiles();
            _keyboard.ReadLayoutInfo(out _keyboard.HyKeyParams);
            _pageStroke.ReloadKeyboardInformation();
        }

        /// <summary>
        /// Puts the caret at the end so typed characters append to the current value.
        /// </summary>
        private void tbkPress_GotFocus(object sender, RoutedEventArgs e)
        {
            var tb = sender as TextBox;
            if (tb != null)
                tb.SelectionStart = tb.Text.Length;
        }
    }
}
