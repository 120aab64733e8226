/*
 * Lets the user set three travel values for the keys chosen on the owner stroke page: the
 * actuation point, and the rapid-trigger press and release distances. Each value has a slider
 * bounded by the keyboard's ranges and a text box that mirrors it. The slider ValueChanged
 * handlers are the one place that converts a value into device steps, fills its text box and shows
 * the shared range tip. Enter in a text box pushes a valid typed value into its slider, and the
 * reset buttons push the keyboard defaults. OK packs the three step counts into one int per
 * selected key, writes them to the keyboard and reloads the owner page.
 */
using LangLibrary;
using BelteTor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;


namespace CaldeLor.Pages
{
    /// <summary>
    /// PageRTOHIDV2.xaml 的交互逻辑
    /// </summary>
    public partial class PageRTOHIDV2 : Page
    {
        public PageRTOHIDV2()
        {
            InitializeComponent();
        }

        /// <summary>
        /// InitPage reads _keyboard straight away, so the owner's CurrentDevice has to be a
        /// HyOHIDKeyboard.
        /// </summary>
        public PageRTOHIDV2(PageStroke pageStroke)
        {
            InitializeComponent();
            _pageStroke = pageStroke;
            _keyboard = pageStroke.CurrentDevice as HyOHIDKeyboard;
            InitPage();
        }

        #region  Para
        private PageStroke _pageStroke;
        private HyOHIDKeyboard _keyboard;
        /// <summary>
        /// Slider values expressed in device steps: Value divided by the step size and rounded to
        /// the nearest step, so 2.0 with a step of 0.5 gives 4. These three fields are what OK
        /// sends.
        /// </summary>
        private int _initTriggerTravel;
        private int _pressRTTravel;
        private int _releaseRTTravel;
        /// <summary>
        /// False while InitPage loads the defaults, so the near-maximum tip is not shown for them.
        /// Only that tip checks this flag.
        /// </summary>
        private bool _isManual;
        #endregion

        #region 设置按键编辑页面
        /// <summary>
        /// Ranges and tick steps are set before the values, because a Slider coerces Value into its
        /// current Minimum..Maximum. Setting each Value raises its ValueChanged handler, which
        /// fills the text box and the step field. DefaultSensitivities is read in the order
        /// actuation, press, release.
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

        #region 触发后行程
        /// <summary>
        /// One tip grid is shared by all three sliders, so the slider moved last decides whether it
        /// shows. A value in the middle band of any slider hides a tip raised by another slider.
        /// </summary>
        private void sldInitTrigger_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Slider slder = sender as Slider;
            _initTriggerTravel = (int)Math.Round(slder.Value / _keyboard.TravelStep);
            sldInitTrigger.Tag = string.Format("{0:f2}mm", sldInitTrigger.Value);
            tbkInit.Text = string.Format("{0:f2}", sldInitTrigger.Value);

            //特殊行程过渡显示
            if (sldInitTrigger.Value > _keyboard.TravelArray[1] - 0.5 && _isManual)
            {
                // Upper band: within 0.5 of the maximum. Example with a maximum of 4.0 and a value
                // of 3.8: the text reads 3.50~4.00mm followed by the transition text. Here left =
                // (int)(34.2 - 30) = 4, giving a left margin of -75 + 36 = -39.
                gridTravelTips.Visibility = Visibility.Visible;
                int left = (int)(sldInitTrigger.Value * 9 - 30);
                tbkTravelTips.Text = $"{(double)(_keyboard.TravelArray[1] - 0.5):f2}~{_keyboard.TravelArray[1]:f2}mm{LangLibrary.Language.GetText(LangKey.hy_polling_travel_transition)}";
                gridTravelTips.Margin = new Thickness(-75 + left * 9, -100, 0, 0);
            }
            else if (sldInitTrigger.Value >= _keyboard.TravelArray[0] && sldInitTrigger.Value <= (_keyboard.TravelArray[0] + 0.4))
            {
                // Lower band: from the minimum up to 0.4 above it, and this tip shows even during
                // InitPage. Example with a value of 0.2: left = (int)(-9.8) = -9, giving a left
                // margin of -75 - 81 = -156.
                gridTravelTips.Visibility = Visibility.Visible;
                int left = (int)(sldInitTrigger.Value - 10);
                tbkTravelTips.Text = LangLibrary.Language.GetText(LangKey.hy_polling_travel_min_too_small);
                gridTravelTips.Margin = new Thickness(-75 + left * 9, -100, 0, 0);
            }
            else
            {
                gridTravelTips.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Same scheme as the actuation slider, but with a 0.49 lower band, factors 12 and 10, and
        /// a top margin of 25 instead of -100. After the tip, the step counts are compared and the
        /// owner's main window shows a suggestion when release exceeds press. This only happens
        /// when the owner is a PageStrokeHyOHIDV2.
        /// </summary>
        private void sldPressStroke_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Slider slder = sender as Slider;
            _pressRTTravel = (int)Math.Round(slder.Value / _keyboard.RTTravelStep);
            sldPressStroke.Tag = string.Format("{0:f2}mm", sldPressStroke.Value);
            tbkPress.Text = string.Format("{0:f2}", sldPressStroke.Value);

            if (sldPressStroke.Value > _keyboard.RTTravel[1] - 0.5 && _isManual)
            {
                gridTravelTips.Visibility = Visibility.Visible;
                // Example with a maximum of 2.0 and a value of 1.8: left = (int)(21.6 - 30) = -8,
                // giving a left margin of -75 - 80 = -155.
                int left = (int)(sldPressStroke.Value * 12 - 30);
                tbkTravelTips.Text = $"{(double)(_keyboard.RTTravel[1] - 0.5):f2}~{_keyboard.RTTravel[1]:f2}mm{LangLibrary.Language.GetText(LangKey.hy_polling_travel_transition)}";
                gridTravelTips.Margin = new Thickness(-75 + left * 10, 25, 0, 0);
            }
            else if (sldPressStroke.Value >= _keyboard.RTTravel[0] && sldPressStroke.Value <= (_keyboard.RTTravel[0] + 0.49))
            {
                gridTravelTips.Visibility = Visibility.Visible;
                int left = (int)(sldPressStroke.Value - 10);
                tbkTravelTips.Text = LangLibrary.Language.GetText(LangKey.hy_polling_travel_min_too_small);
                gridTravelTips.Margin = new Thickness(-75 + left * 10, 25, 0, 0);
            }
            else
            {
                gridTravelTips.Visibility = Visibility.Hidden;
            }
            // InitPage sets press before release, so _releaseRTTravel is still at its starting
            // value when the press default arrives. Example: 8 release steps against 5 press steps
            // shows the suggestion; equal counts do not.
            if (_releaseRTTravel > _pressRTTravel)
            {
                var temp = _pageStroke as PageStrokeHyOHIDV2;
                temp?._mainWindow.ShowNotification(LangLibrary.Language.GetText(LangKey.OHIDRTSuggestionTips), true, NotificationIndex.None);
            }
        }

        #endregion

        #region 抬起后行程
        /// <summary>
        /// Mirrors the press handler with a top margin of 145. It runs the same release-above-press
        /// check, so moving either slider can raise the suggestion.
        /// </summary>
        private void sldReleaseStroke_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Slider slder = sender as Slider;
            _releaseRTTravel = (int)Math.Round(slder.Value / _keyboard.RTTravelStep);
            sldReleaseStroke.Tag = string.Format("{0:f2}mm", sldReleaseStroke.Value);
            tbkRelease.Text = string.Format("{0:f2}", sldReleaseStroke.Value);

            if (sldReleaseStroke.Value > _keyboard.RTTravel[1] - 0.5 && _isManual)
            {
                gridTravelTips.Visibility = Visibility.Visible;
                int left = (int)(sldReleaseStroke.Value * 12 - 30);
                tbkTravelTips.Text = $"{(double)(_keyboard.RTTravel[1] - 0.5):f2}~{_keyboard.RTTravel[1]:f2}mm{LangLibrary.Language.GetText(LangKey.hy_polling_travel_transition)}";
                gridTravelTips.Margin = new Thickness(-75 + left * 10, 145, 0, 0);
            }
            else if (sldReleaseStroke.Value >= _keyboard.RTTravel[0] && sldReleaseStroke.Value <= (_keyboard.RTTravel[0] + 0.49))
            {
                gridTravelTips.Visibility = Visibility.Visible;
                int left = (int)(sldReleaseStroke.Value - 10);
                tbkTravelTips.Text = LangLibrary.Language.GetText(LangKey.hy_polling_travel_min_too_small);
                gridTravelTips.Margin = new Thickness(-75 + left * 10, 145, 0, 0);
            }
            else
            {
                gridTravelTips.Visibility = Visibility.Hidden;
            }
            if (_releaseRTTravel > _pressRTTravel)
            {
                var temp = _pageStroke as PageStrokeHyOHIDV2;
                temp?._mainWindow.ShowNotification(LangLibrary.Language.GetText(LangKey.OHIDRTSuggestionTips), true, NotificationIndex.None);
            }
        }

        #endregion

        /// <summary>
        /// Handles Enter in one of the three text boxes. An empty box is first filled with the
        /// range minimum; the text is then parsed and, if it lies inside the slider's range,
        /// assigned to the slider. When the value changes, the slider's handler rewrites the box
        /// with two decimals. Out-of-range or unparsable text leaves the slider unchanged and keeps
        /// the typed text. Example: "0.5" in the press box with a range of 0.1 to 4.0 moves the
        /// slider to 0.5 and the box shows "0.50".
        /// </summary>
        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                if (tbkPress.IsFocused)
                {
                    if (tbkPress.Text == "")
                    {
                        // The minimum written here is in range, so Enter on an empty box moves the
                        // slider to its minimum.
                        tbkPress.Text = string.Format("{0:f2}", _keyboard.RTTravel[0]);
                        e.Handled = true;
                    }
                    double val;
                    if (double.TryParse(tbkPress.Text, out val) && val >= _keyboard.RTTravel[0] && val <= _keyboard.RTTravel[1])
                    {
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
                    double val;
                    if (double.TryParse(tbkRelease.Text, out val) && val >= _keyboard.RTTravel[0] && val <= _keyboard.RTTravel[1])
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
                    double val;
                    if (double.TryParse(tbkInit.Text, out val) && val >= _keyboard.TravelArray[0] && val <= _keyboard.TravelArray[1])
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
        /// Filters each typed character; setting Handled to true blocks it. A second '.' and any
        /// character that does not parse as a number are blocked at once. Otherwise the resulting
        /// text is built by replacing the selection, or inserting at the caret, and then checked.
        /// </summary>
        private void tbk_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            TextBox tbkInput = sender as TextBox;
            if (tbkInput != null)
            {
                int selectionStart = tbkInput.SelectionStart;
                int selectionLength = tbkInput.SelectionLength;
                string tbkText = tbkInput.Text;

                if (e.Text == ".")
                {
                    if (tbkText.IndexOf(".") >= 0)
                    {
                        e.Handled = true;
                        return;
                    }
                }
                else
                {
                    double temp;
                    if (!double.TryParse(e.Text, out temp))
                    {
                        e.Handled = true;
                        return;
                    }
                }
                string tbkResult;
                if (selectionLength > 0)
                {
                    // Example: text "1.25" with "25" selected (start 2, length 2) and "7" typed
                    // gives "1." + "7" + "" = "1.7".
                    tbkResult = tbkText.Substring(0, selectionStart) + e.Text + tbkText.Substring(selectionLength + selectionStart);
                }
                else
                {
                    tbkResult = tbkText.Substring(0, selectionStart) + e.Text + tbkText.Substring(selectionStart);
                }

                if (tbkText.IndexOf(".") >= 0 && e.Text == ".")
                {
                    e.Handled = true;
                    return;
                }
                double val;
                //检测是否可以转换为数值
                if (double.TryParse(tbkResult, out val))
                {
                    e.Handled = false;
                }
                else
                {
                    //不允许输入
                    e.Handled = true;
                }

                //检测交互的数值是不是满足范围
                if (val >= 0.0 && val <= _keyboard.RTTravel[1])
                {
                    // Accepted when the resulting value lies between 0 and RTTravel[1]; for
                    // example "3.50" with a maximum of 4.0.
                    e.Handled = false;
                }
                else
                {
                    //不允许输入
                    e.Handled = true;
                }
            }
        }
        #endregion

        #region 按键编辑页面事件-----------------------------------

        /// <summary>
        /// The reset buttons assign the keyboard defaults to the sliders; the ValueChanged handlers
        /// then update the text boxes and step counts.
        /// </summary>
        private void btnInitTriggerReset_Click(object sender, RoutedEventArgs e)
        {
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

        /// <summary>
        /// Puts the caret after the existing text when a box gains focus.
        /// </summary>
        private void tbk_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (textBox != null)
            {
                textBox.SelectionStart = textBox.Text.Length;
            }
        }

        #endregion

        #region 点击OK 设置
        /// <summary>
        /// Sends the same three step counts for every selected key, then saves the profiles. It
        /// passes HyKeyParams by ref to ReadLayoutInfo and reloads the owner page's keyboard
        /// information. With no keys selected, nothing is sent or saved.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (_keyboard != null)
            {
                List<byte> hyKeys = _pageStroke.GetSelectKeys();
                List<int> vals = new List<int>(hyKeys.Count);
                if (hyKeys.Count == 0)
                {
                    return;
                }
                // One byte per value: actuation in bits 0-7, press in bits 8-15, release in bits
                // 16-23. Example: 20, 5 and 3 steps give 20 + 5×256 + 3×65536 = 197908 (0x030514).
                // Counts above 255 keep only their low 8 bits.
                int val = _initTriggerTravel & 0xff | (_pressRTTravel & 0xff) << 8 | (_releaseRTTravel & 0xff) << 16;
                for (int i = 0; i < hyKeys.Count; i++)
                {
                    vals.Add(val);
                }
                _keyboard.SaveRTTrigger(hyKeys, vals);

                _keyboard.SaveProfiles();
                _keyboard.ReadLayoutInfo(ref _keyboard.HyKeyParams);
                _pageStroke.ReloadKeyboardInformation();

            }
        }
        #endregion
    }
}
