/*
 * Lets the user pick one trigger travel distance for the keys selected on a stroke page and writes
 * it to an OHID keyboard. The slider's range, tick step and starting value come from the
 * keyboard's travel array, travel step and first default sensitivity. The text box mirrors the
 * slider, and a typed value is pushed back into the slider on Enter. On OK, the slider value is
 * turned into step units and sent for every selected key; then profiles are saved, the layout is
 * reread and the stroke page reloads.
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
    /// PageSingleTriggerOHIDV2.xaml 的交互逻辑
    /// </summary>
    public partial class PageSingleTriggerOHIDV2 : Page
    {
        private PageStroke _pageStroke;

        private DeviceBase _deviceBase;

        private HyOHIDKeyboard _keyboard;

        /// <summary>
        /// Stays false until InitPage has set the starting value, so that change does not show the
        /// upper-range travel tip; the low-travel warning does not depend on it.
        /// </summary>
        private bool _isManual = false;

        public PageSingleTriggerOHIDV2()
        {
            InitializeComponent();
        }

        public PageSingleTriggerOHIDV2(PageStroke pageStroke) :this()
        {
            _pageStroke = pageStroke;
            _deviceBase = pageStroke.CurrentDevice;
            // The cast gives null when the current device is not an HyOHIDKeyboard, and InitPage
            // and every handler read _keyboard directly.
            _keyboard = _deviceBase as HyOHIDKeyboard;

            InitPage();
        }

        public void InitPage()
        {
            // Index 0 of TravelArray is the lowest travel and index 1 the highest; both bounds are
            // also used for typed-value checks.
            sldStroke.Maximum = _keyboard.TravelArray[1];
            sldStroke.Minimum = _keyboard.TravelArray[0];
            sldStroke.TickFrequency = _keyboard.TravelStep;
            sldStroke.Value = _keyboard.DefaultSensitivities[0];

            _isManual = false;
            tbkPress.Text = string.Format("{0:f2}", sldStroke.Value);
            _isManual = true;
        }

        /// <summary>
        /// Filters each typed character before it reaches the text box: a second dot or a
        /// non-numeric character is rejected, then the would-be text is built and checked.
        /// </summary>
        private void tbk_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {

            var textBox = sender as TextBox;
            if(textBox != null)
            {
                int selectionStart = textBox.SelectionStart;
                int selectionLength = textBox.SelectionLength;
                string tempText = textBox.Text;
                string result;
                Double resultdouble;
                if (e.Text == ".")
                {
                    if (tempText.IndexOf(".") >= 0)
                    {
                        e.Handled = true;
                        return;
                    }
                }
                else
                {
                    Double testResult;
                    if (!Double.TryParse(e.Text, out testResult))
                    {
                        e.Handled = true;
                        return;
                    }
                }

                if (selectionLength > 0)
                {
                    // The selection is replaced by the typed text, e.g. "1.25" with start 2,
                    // length 2 and input "9" gives "1." + "9" + "" = "1.9".
                    result = tempText.Substring(0, selectionStart) + e.Text + tempText.Substring(selectionLength + selectionStart);
                }
                else
                {
                    result = tempText.Substring(0, selectionStart) + e.Text + tempText.Substring(selectionStart);
                }

                if (tempText.IndexOf(".") >= 0 && e.Text == ".")
                {
                    e.Handled = true;
                    return;
                }

                if (double.TryParse(result, out resultdouble))
                {
                    e.Handled = false;
                }
                else
                {
                    e.Handled = true;
                }

                // This range test runs last and sets the final Handled value; its lower bound is
                // 0, not TravelArray[0], so values below the minimum are caught only on Enter.
                if (resultdouble >= 0 && resultdouble <= _keyboard.TravelArray[1])
                {
                    e.Handled = false;
                }
                else
                {
                    e.Handled = true;
                }
            }
        }

        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                if(tbkPress.IsFocused == true)
                {
                    // Empty text becomes the minimum travel before parsing, so Enter on a cleared
                    // box moves the slider to its lowest value.
                    if (tbkPress.Text == "")
                    {
                        tbkPress.Text = string.Format("{0:f2}", _keyboard.TravelArray[0]);
                        e.Handled = true;
                    }
                    double ResultValue;
                    if (!double.TryParse(tbkPress.Text, out ResultValue))
                    {
                        e.Handled = true;
                        return;
                    }
                    if (ResultValue >= _keyboard.TravelArray[0] && ResultValue <= _keyboard.TravelArray[1])
                    {
                        e.Handled = false;
                        // Setting the slider raises sldStroke_ValueChanged, which rewrites the
                        // text with two decimals.
                        sldStroke.Value = double.Parse(tbkPress.Text);
                    }
                    else
                    {
                        e.Handled = true;
                    }
                }
            }
        }

        private void sldStroke_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            sldStroke.Tag = string.Format("{0:f2}mm", sldStroke.Value);
            tbkPress.Text = string.Format("{0:f2}", sldStroke.Value);

            // With a maximum of 4.0 and a value of 3.2, the tip reads "3.50~4.00mm" plus the
            // localized text.
            if (sldStroke.Value > 3 && _isManual == true)
            {
                gridTravelTips.Visibility = Visibility.Visible;
                tbkTravelTips.Text = string.Format("{0:f2}~{1:f2}mm{2}",
                    _keyboard.TravelArray[1] - 0.5,
                    _keyboard.TravelArray[1],
                    LangLibrary.Language.GetText(LangKey.PagesingleModetravelTips));
            }
            else if (sldStroke.Value >= 0.1 && sldStroke.Value <= 0.5)
            {
                tbkTravelTips.Text = LangLibrary.Language.GetText(LangKey.MagneticMode_Warning_MinTravel);
                gridTravelTips.Visibility = Visibility.Visible;
            }
            else
            {
                gridTravelTips.Visibility = Visibility.Collapsed;
            }
        }

        private void btnResetSld_Click(object sender, RoutedEventArgs e)
        {
            sldStroke.Value = _keyboard.DefaultSensitivities[0];
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
           
        }


        private void btnSetOk_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is written when no keys are selected.
            List<byte> __ChooseKeys = _pageStroke.GetSelectKeys();
            if (__ChooseKeys.Count == 0)
            {
                return;
            }
            // Use Manual Setting
            byte tempTravel = (byte)Math.Min(Math.Round(sldStroke.Value / _keyboard.TravelStep), 255);
            tempTravel = (byte)(tempTravel > 255 ? 255 : tempTravel);

            List<byte> __ChooseKeySenValue = new List<byte>(__ChooseKeys.Count);
            // One identical byte per selected key keeps the two lists parallel for
            // SaveSingleKeyTriggerParam.
            foreach (byte index in __ChooseKeys)
            {
                __ChooseKeySenValue.Add(tempTravel);
            }

            // The trigger values are written first, then profiles saved, then the layout reread
            // into HyKeyParams so the stroke page reloads the new values.
            _keyboard.SaveSingleKeyTriggerParam(__ChooseKeys, __ChooseKeySenValue, false);
            _keyboard.SaveProfiles();
            _keyboard.ReadLayoutInfo(ref _keyboard.HyKeyParams);
            _pageStroke.ReloadKeyboardInformation();

        }

        private void tbkPress_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox temp = sender as TextBox;
            if(temp != null)
            {
                // Puts the caret at the end so typed digits append to the current value.
                temp.SelectionStart = temp.Text.Length;
            }
        }
    }
}
