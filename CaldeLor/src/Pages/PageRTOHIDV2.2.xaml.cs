/*
 * Lets the user set three travel values (initial trigger, rapid-trigger press and rapid-trigger
 * release) with sliders and matching text boxes, then writes them to every key selected on the
 * parent stroke page. Slider ranges, tick steps and starting values come from the HyOHIDKeyboard
 * that the constructor takes from the parent's CurrentDevice. Each slider change turns its
 * millimetre value into a whole number of device steps, updates its label and text box, and places
 * a shared tip panel when the value is near either end of its range. Pressing Enter in a text box
 * moves the matching slider to the typed value if it is valid. OK packs the three step counts into
 * one int per key, saves them, reads the layout back and asks the parent to reload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

using BelteTor;
using UiLibrary;
using LangLibrary;

namespace CaldeLor.Pages
{
    /// <summary>
    /// PageRTOHIDV2.xaml 的交互逻辑
    /// </summary>
    public partial class PageRTOHIDV2 : Page
    {
        private PageStroke _pageStroke;
        /// <summary>
        /// Source of every range, step and default value used on this page; only the PageStroke
        /// constructor sets it.
        /// </summary>
        private HyOHIDKeyboard _keyboard;

        /// <summary>
        /// These three fields are step counts, not millimetres; only their low 8 bits survive the
        /// packing in btnOK_Click.
        /// </summary>
        private int _initTriggerTravel;
        private int _pressRTTravel;
        private int _releaseRTTravel;

        /// <summary>
        /// Stays false while InitPage assigns ranges and defaults, so the near-maximum tip is not
        /// shown for values set in code; the near-minimum branches do not test it.
        /// </summary>
        private bool _isManual = false;

        public PageRTOHIDV2()
        {
            InitializeComponent();
            InitPage();
        }

        public PageRTOHIDV2(PageStroke pageStroke)
        {
            InitializeComponent();
            _pageStroke = pageStroke;
            _keyboard = pageStroke.CurrentDevice as HyOHIDKeyboard;
            InitPage();
        }

        /// <summary>
        /// Ranges and tick frequencies are set before values, because a WPF Slider clamps Value to
        /// its current Minimum and Maximum. Assigning each Value raises its ValueChanged handler
        /// when the value changes, which fills the step-count fields that btnOK_Click later packs.
        /// </summary>
        public void InitPage()
        {
            _isManual = false;
            sldInitTrigger.Minimum = _keyboard.TravelArray[0];
            sldInitTrigger.Maximum = _keyboard.TravelArray[1];

            sldPressStroke.Minimum = sldReleaseStroke.Minimum = _keyboard.RTTravel[0];
            sldPressStroke.Maximum = sldReleaseStroke.Maximum = _keyboard.RTTravel[1];

            sldInitTrigger.TickFrequency = _keyboard.TravelStep;
            sldPressStroke.TickFrequency = sldReleaseStroke.TickFrequency = _keyboard.RTTravelStep;

            sldInitTrigger.Value = _keyboard.DefaultSensitivities[0];
            sldPressStroke.Value = _keyboard.DefaultSensitivities[1];
            sldReleaseStroke.Value = _keyboard.DefaultSensitivities[2];
            _isManual = true;
        }



        private void sldInitTrigger_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Slider sldInitTrigger = sender as Slider;

            // Rounds to the nearest step. For example, a value of 1.50 with a step of 0.01 gives 150.
            _initTriggerTravel = (int)Math.Round(sldInitTrigger.Value / _keyboard.TravelStep);
            // Formats to two decimals with an mm suffix; for example, 1.5 becomes "1.50mm".
            this.sldInitTrigger.Tag = string.Format("{0:f2}mm", this.sldInitTrigger.Value);
            tbkInit.Text = string.Format("{0:f2}", this.sldInitTrigger.Value);
          
            // The tip shows for values more than 0.5 mm below the maximum's distance from the top;
            // for example, with a maximum of 4.0, any value above 3.5 gives the text "3.50~4.00mm"
            // followed by the localized message.
            if (sldInitTrigger.Value > _keyboard.TravelArray[1] - 0.5 && _isManual)
            {
                gridTravelTips.Visibility = Visibility.Visible;

                // Horizontal offset for the tip panel; for example, 3.8 gives (int)(34.2 − 30) =
                // 4, and a left margin of −75 + 36 = −39.
                int travelPos = (int)(sldInitTrigger.Value * 9 - 30);

                tbkTravelTips.Text = string.Format("{0:f2}~{1:f2}mm{2}", _keyboard.TravelArray[1] - 0.5, _keyboard.TravelArray[1], Language.GetText(LangKey.LargeTravelCantSet));
                gridTravelTips.Margin = new Thickness(-75 + travelPos * 9, -100, 0, 0);
            }
            else if(sldInitTrigger.Value >= _keyboard.TravelArray[0] && sldInitTrigger.Value <= _keyboard.TravelArray[0] + 0.4)
            {
                gridTravelTips.Visibility = Visibility.Visible;

                int travelPos = (int)(sldInitTrigger.Value - 10);

                tbkTravelTips.Text = Language.GetText(LangKey.SpecialTravelCantModify);
                gridTravelTips.Margin = new Thickness(-75 + travelPos * 9, -100, 0, 0);
            }
            else
            {
                // Only one tip panel is shared by all three sliders, so each slider's change hides
                // or moves it regardless of what another slider showed.
                gridTravelTips.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Follows the same pattern as the initial-trigger handler, but uses the rapid-trigger
        /// range and step, a factor of 12 and a spacing of 10 for the offset, a lower band of 0.49
        /// mm, and a top margin of 25, so the tip sits beside this slider.
        /// </summary>
        private void sldPressStroke_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Slider sldPressStroke = sender as Slider;

            _pressRTTravel = (int)Math.Round(sldPressStroke.Value / _keyboard.RTTravelStep);
            this.sldPressStroke.Tag = string.Format("{0:f2}mm", this.sldPressStroke.Value);

            tbkPress.Text = string.Format("{0:f2}", this.sldPressStroke.Value);
         

            if(sldPressStroke.Value > _keyboard.RTTravel[1] - 0.5 && _isManual)
            {
                gridTravelTips.Visibility = Visibility.Visible;

                int travelPos = (int)(sldPressStroke.Value * 12 - 30);

                tbkTravelTips.Text = string.Format("{0:f2}~{1:f2}mm{2}", _keyboard.RTTravel[1] - 0.5, _keyboard.RTTravel[1], Language.GetText(LangKey.LargeTravelCantSet));
                gridTravelTips.Margin = new Thickness(-75 + travelPos * 10, 25, 0, 0);
            }
            else if (sldPressStroke.Value >= _keyboard.RTTravel[0] && sldPressStroke.Value <= _keyboard.RTTravel[0] + 0.49)
            {
                gridTravelTips.Visibility = Visibility.Visible;

                int travelPos = (int)(sldPressStroke.Value - 10);

                tbkTravelTips.Text = Language.GetText(LangKey.SpecialTravelCantModify);
                gridTravelTips.Margin = new Thickness(-75 + travelPos * 10, 25, 0, 0);
            }
            else
            {
                gridTravelTips.Visibility = Visibility.Collapsed;
            }

            // Compares step counts, not millimetres. It only shows a notification, and only when
            // the parent is a PageStrokeHyOHIDV2; the values are not changed, and saving is not
            // blocked.
            if(_releaseRTTravel > _pressRTTravel)
            {
                PageStrokeHyOHIDV2 pageHyOHID = _pageStroke as PageStrokeHyOHIDV2;
                if(pageHyOHID != null)
                {
                    pageHyOHID._mainWindow.ShowNotification(Language.GetText(LangKey.ReleaseLessThanPress),true,NotificationIndex.None,1000);
                }
            }
        }

        private void sldReleaseStroke_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Slider sldReleaseStroke = sender as Slider;

            // Mirrors the press handler with a top margin of 145, and runs the same
            // release-versus-press check from the other side.
            _releaseRTTravel = (int)Math.Round(sldReleaseStroke.Value / _keyboard.RTTravelStep);
            this.sldReleaseStroke.Tag = string.Format("{0:f2}mm", this.sldReleaseStroke.Value);

            tbkRelease.Text = string.Format("{0:f2}", this.sldReleaseStroke.Value);

            if (sldReleaseStroke.Value > _keyboard.RTTravel[1] - 0.5 && _isManual)
            {
                gridTravelTips.Visibility = Visibility.Visible;

                int travelPos = (int)(sldReleaseStroke.Value * 12 - 30);

                tbkTravelTips.Text = string.Format("{0:f2}~{1:f2}mm{2}", _keyboard.RTTravel[1] - 0.5, _keyboard.RTTravel[1], Language.GetText(LangKey.LargeTravelCantSet));
                gridTravelTips.Margin = new Thickness(-75 + travelPos * 10, 145, 0, 0);
            }
            else if (sldReleaseStroke.Value >= _keyboard.RTTravel[0] && sldReleaseStroke.Value <= _keyboard.RTTravel[0] + 0.49)
            {
                gridTravelTips.Visibility = Visibility.Visible;

                int travelPos = (int)(sldReleaseStroke.Value - 10);

                tbkTravelTips.Text = Language.GetText(LangKey.SpecialTravelCantModify);
                gridTravelTips.Margin = new Thickness(-75 + travelPos * 10, 145, 0, 0);
            }
            else
            {
                gridTravelTips.Visibility = Visibility.Collapsed;
            }

            if (_releaseRTTravel > _pressRTTravel)
            {
                PageStrokeHyOHIDV2 pageHyOHID = _pageStroke as PageStrokeHyOHIDV2;
                if (pageHyOHID != null)
                {
                    pageHyOHID._mainWindow.ShowNotification(Language.GetText(LangKey.ReleaseLessThanPress), true, NotificationIndex.None, 1000);
                }
            }
        }

        /// <summary>
        /// Acts only on Enter and only for whichever of the three text boxes has focus. An empty
        /// box is first filled with that slider's minimum, for example "0.10", which then parses
        /// within range and moves the slider there. Text that does not parse or is out of range
        /// leaves the slider unchanged.
        /// </summary>
        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            //判断键盘Enter确认键
            if (e.Key == Key.Return)
            {
                if (tbkPress.IsFocused)
                {
                    if (tbkPress.Text == "")
                    {
                        tbkPress.Text = string.Format("{0:f2}", _keyboard.RTTravel[0]);
                        e.Handled = true;
                    }

                    double travel;
                    if (double.TryParse(tbkPress.Text, out travel) && travel >= _keyboard.RTTravel[0] && travel <= _keyboard.RTTravel[1])
                    {
                        // Setting the slider runs its ValueChanged handler, which rewrites the
                        // text box in two-decimal form and updates the step count.
                        sldPressStroke.Value = double.Parse(tbkPress.Text);
                    }
                    else
                    {
                        e.Handled = true;
                    }
                }
                else if (tbkRelease.IsFocused)
                {
                    if (tbkRelease.Text == "")
                    {
                        tbkRelease.Text = string.Format("{0:f2}", _keyboard.RTTravel[0]);
                        e.Handled = true;
                    }
                    double travel;
                    if (double.TryParse(tbkRelease.Text, out travel) && travel >= _keyboard.RTTravel[0] && travel <= _keyboard.RTTravel[1])
                    {
                        sldReleaseStroke.Value = double.Parse(tbkRelease.Text);
                    }
                    else
                    {
                        e.Handled = true;
                    }
                }
                else if (tbkInit.IsFocused)
                {
                    if (tbkInit.Text == "")
                    {
                        tbkInit.Text = string.Format("{0:f2}", _keyboard.TravelArray[0]);
                        e.Handled = true;
                    }
                    double travel;
                    if (double.TryParse(tbkInit.Text, out travel) && travel >= _keyboard.TravelArray[0] && travel <= _keyboard.TravelArray[1])
                    {
                        sldInitTrigger.Value = double.Parse(tbkInit.Text);
                    }
                    else
                    {
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Decides whether a typed character is accepted by building the text that would result and
        /// checking it. The same upper bound, RTTravel[1], applies to whichever of the three boxes
        /// raised the event.
        /// </summary>
        private void tbk_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            TextBox txt = sender as TextBox;

            if (txt != null)
            {
                int txtSelectionStart = txt.SelectionStart;
                int txtSelectionLength = txt.SelectionLength;
                string str = txt.Text;
                string newStr;
                double txtNewDouble;

                // A second decimal point is rejected at once.
                if (e.Text == ".")
                {
                    if (str.IndexOf(".") >= 0)
                    {
                        e.Handled = true;
                        return;
                    }
                }
                else
                {
                    // Any other input must itself parse as a number, so letters and a lone "-" are
                    // rejected.
                    double preNum;
                    bool isSucess = double.TryParse(e.Text, out preNum);
                    if (isSucess == false)
                    {
                        e.Handled = true;
                        return;
                    }
                }

                // A selection is replaced by the typed text; for example, "1.25" with start 1 and
                // length 2 becomes "175" when "7" is typed, and that result is then range-checked.
                if (txtSelectionLength > 0)
                {
                    newStr = str.Substring(0, txtSelectionStart) + e.Text + str.Substring(txtSelectionLength + txtSelectionStart);
                }
                else
                {
                    newStr = str.Substring(0, txtSelectionStart) + e.Text + str.Substring(txtSelectionStart);
                }
                if (str.IndexOf(".") >= 0 && e.Text == ".")
                {
                    e.Handled = true;
                    return;
                }

                bool isSuccessScan = double.TryParse(newStr, out txtNewDouble);

                if (isSuccessScan == true)
                {
                    e.Handled = false;
                }
                else
                {
                    e.Handled = true;
                }

                // The range test runs last, so its result alone sets Handled.
                if (txtNewDouble >= 0 && txtNewDouble <= _keyboard.RTTravel[1])
                {
                    e.Handled = false;
                }
                else
                {
                    e.Handled = true;
                }
            }
        }

        private void btnInitTriggerReset_Click(object sender, RoutedEventArgs e)
        {
            // Moving the slider raises ValueChanged, which also resets the step count and the text
            // box.
            sldInitTrigger.Value = _keyboard.DefaultSensitivities[0];
        }

        private void btnPressStroke_Click(object sender, RoutedEventArgs e)
        {
            sldPressStroke.Value = _keyboard.DefaultSensitivities[1];
        }

        private void btnReleaseStroke_Click(object sender, RoutedEventArgs e)
        {
            sldReleaseStroke.Value = _keyboard.DefaultSensitivities[2];
        }

        private void tbk_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox txt = sender as TextBox;
            if(txt != null)
            {
                // Puts the caret at the end so typed digits are appended rather than inserted at
                // the start.
                txt.SelectionStart = txt.Text.Length;
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if(_keyboard != null)
            {
                // With no keys selected, nothing is packed or saved.
                List<byte> keys = _pageStroke.GetSelectKeys();
                List<int> travels = new List<int>(keys.Count);
                if(keys.Count == 0)
                {
                    return;
                }
                // Packs the init step count into bits 0–7, press into bits 8–15 and release into
                // bits 16–23; for example, 150, 30 and 20 give 150 + 7680 + 1310720 = 1318550. A
                // count above 255 keeps only its low byte, so 300 becomes 44.
                int rtTravel = (_initTriggerTravel & 0xff) | (_pressRTTravel & 0xff) << 8 | (_releaseRTTravel & 0xff) << 16;
                for (int i = 0; i < keys.Count; i++)
                {
                    // Every selected key gets the same packed value, in the same order as keys.
                    travels.Add(rtTravel);
                }
                // The steps run in this order: store the triggers, save profiles, read the layout
                // back into HyKeyParams, then reload the parent, so the parent shows the layout
                // just read from the keyboard.
                _keyboard.SaveRTTrigger(keys, travels, false);
                _keyboard.SaveProfiles();
                _keyboard.ReadLayoutInfo(out _keyboard.HyKeyParams);
                _pageStroke.ReloadKeyboardInformation();
            }
        }
    }
}
