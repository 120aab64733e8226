/*
 * Edits three travel values for the keys selected on a TgKeyboard: an initial trigger travel, a
 * press travel and a release travel. Each value has a slider paired with a text box. InitPage
 * takes the slider ranges, tick step and defaults from the keyboard's TgTravelParam. Each slider
 * change turns the millimetre value into a whole number of RT_Step units, refreshes the labels,
 * and shows or hides one shared tips panel near the ends of the range. The text boxes filter
 * keystrokes and push their value into the slider on Enter. btnOK_Click packs the three counts in
 * the layout the keyboard's travel interface expects, sends them for the keys PageStroke reports
 * as selected, and reloads the keyboard information.
 */
using BelteTor;
using LangLibrary;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;

namespace CaldeLor.Pages
{
    /// <summary>
    /// Interaction logic for PageRTTg.xaml
    /// </summary>
    public partial class PageRTTg : Page
    {
        /// <summary>
        /// Taken from pageStroke.CurrentDevice with an as cast. Every slider handler and button
        /// reads its TgTravelParam.
        /// </summary>
        private BelteTor.TgKeyboard _keyboard;
        private PageStroke _pageStroke;
        /// <summary>
        /// These three travels are counts of RT_Step units. The ValueChanged handlers write them
        /// and btnOK_Click sends them.
        /// </summary>
        private int _initTriggerTravel;
        private int _pressRTTravel;
        private int _releaseRTTravel;
        /// <summary>
        /// Stays false while InitPage assigns the sliders, so those assignments update values and
        /// labels but never show the tips panel.
        /// </summary>
        private bool _isManual;

        public PageRTTg()
        {
            InitializeComponent();
            this.InitPage();
            this.Loaded += this.PageRTTg_Loaded;
            this.Unloaded += this.PageRTTg_Unloaded;
        }

        private void PageRTTg_Loaded(object sender, RoutedEventArgs e)
        {
            Global.LanguageChanged += this.LanguageChanged;
            Global.ThemeChanged += this.ThemeChanged;
        }

        private void PageRTTg_Unloaded(object sender, RoutedEventArgs e)
        {
            Global.LanguageChanged -= this.LanguageChanged;
            Global.ThemeChanged -= this.ThemeChanged;
        }

        public PageRTTg(PageStroke pageStroke)
        {
            InitializeComponent();
            this._pageStroke = pageStroke;
            this._keyboard = pageStroke.CurrentDevice as BelteTor.TgKeyboard;

            this.InitPage();
        }

        private void ThemeChanged()
        {
        }

        private void LanguageChanged()
        {
        }

        /// <summary>
        /// Minimum and Maximum are set before Value because a WPF Slider coerces Value into its
        /// current range. A default assigned first could be clamped by the old range.
        /// </summary>
        public void InitPage()
        {
            this._isManual = false;
            this.sldInitTrigger.Minimum = _keyboard.TgTravelParam.Single_Min;
            this.sldInitTrigger.Maximum = _keyboard.TgTravelParam.Single_Max;
            this.sldPressStroke.Minimum = sldReleaseStroke.Minimum = _keyboard.TgTravelParam.RT_Min;
            this.sldPressStroke.Maximum = sldReleaseStroke.Maximum = _keyboard.TgTravelParam.RT_Max;

            this.sldInitTrigger.TickFrequency = sldPressStroke.TickFrequency = sldReleaseStroke.TickFrequency =
                this._keyboard.TgTravelParam.RT_Step;

            // Setting Value raises ValueChanged when the value changes, and that handler fills the
            // matching travel count and labels.
            this.sldInitTrigger.Value = _keyboard.TgTravelParam.DefaultRtTravel_Pressed;
            this.sldPressStroke.Value = this._keyboard.TgTravelParam.DefaultRtTravel_Pressed;
            this.sldReleaseStroke.Value = this._keyboard.TgTravelParam.DefaultRtTravel_Release;
            this._isManual = true;
        }

        private void sldInitTrigger_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            var slider = sender as Slider;

            // Example: 1.20 mm with RT_Step 0.01 gives 120 steps. The quotient is rounded to the
            // nearest step.
            this._initTriggerTravel = (int)Math.Round(slider.Value / this._keyboard.TgTravelParam.RT_Step);
            // The Tag gets a text with a "mm" suffix, while the text box gets the plain
            // two-decimal number that Window_KeyUp parses back.
            sldInitTrigger.Tag = string.Format("{0:f2}mm", sldInitTrigger.Value);
            tbkInit.Text = string.Format("{0:f2}", sldInitTrigger.Value);
            // A tip shows when the value is within 0.5 mm of Single_Max or at most 0.5 mm. The tip
            // text quotes that Single range.
            if (sldInitTrigger.Value > this._keyboard.TgTravelParam.Single_Max - 0.5 && this._isManual == true)
            {
                gridTravelTips.Visibility = Visibility.Visible;
                // The offset moves the tips panel sideways along the slider. For example, a value
                // of 3.5 gives (int)(31.5 - 30) = 1, so the left margin is -75 + 9 = -66.
                int offset = (int)(sldInitTrigger.Value * 9 - 30);
                tbkTravelTips.Text = string.Format(
                    "{0:f2}~{1:f2}mm{2}",
                    this._keyboard.TgTravelParam.Single_Max - 0.5,
                    this._keyboard.TgTravelParam.Single_Max,
                    LangLibrary.Language.GetText(LangKey.seting_xingcheng_hinttext2));
                gridTravelTips.Margin = new Thickness(-75 + offset * 9, -100, 0, 0);
            }
            else if (sldInitTrigger.Value <= 0.5 && this._isManual)
            {
                gridTravelTips.Visibility = Visibility.Visible;
                int offset = (int)(sldInitTrigger.Value * 2 - 30);
                tbkTravelTips.Text = tbkTravelTips.Text = LangLibrary.Language.GetText(LangKey.seting_xingcheng_hinttext4);
                gridTravelTips.Margin = new Thickness(-75 + offset * 2, -100, 0, 0);
            }
            else
            {
                gridTravelTips.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Same flow as the initial trigger, but on the RT range. The tip appears above RT_Max -
        /// 0.8, and a top margin of 25 places the panel beside this slider.
        /// </summary>
        private void sldPressStroke_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            var slider = sender as Slider;

            // Rounds to the nearest step, so a value that falls between ticks still maps to a
            // whole count.
            this._pressRTTravel = (int)Math.Round(slider.Value / this._keyboard.TgTravelParam.RT_Step);
            sldPressStroke.Tag = string.Format("{0:f2}mm", sldPressStroke.Value);
            tbkPress.Text = string.Format("{0:f2}", sldPressStroke.Value);
            if (sldPressStroke.Value > this._keyboard.TgTravelParam.RT_Max - 0.8 && this._isManual == true)
            {
                gridTravelTips.Visibility = Visibility.Visible;
                int offset = (int)(sldPressStroke.Value * 12 - 30);
                tbkTravelTips.Text = string.Format(
                   "{0:f2}~{1:f2}mm{2}",
                   this._keyboard.TgTravelParam.RT_Max - 0.8,
                   this._keyboard.TgTravelParam.RT_Max,
                   LangLibrary.Language.GetText(LangKey.seting_xingcheng_hinttext2));
                gridTravelTips.Margin = new Thickness(-75 + offset * 10, 25, 0, 0);
            }
            else if (sldPressStroke.Value <= 0.5 && this._isManual)
            {
                gridTravelTips.Visibility = Visibility.Visible;
                // Example: 0.3 mm gives (int)(0.6 - 30) = -29, because the cast truncates toward
                // zero. The left margin is then -75 - 58 = -133.
                int offset = (int)(sldPressStroke.Value * 2 - 30);
                tbkTravelTips.Text = tbkTravelTips.Text = LangLibrary.Language.GetText(LangKey.seting_xingcheng_hinttext4);
                gridTravelTips.Margin = new Thickness(-75 + offset * 2, 25, 0, 0);
            }
            else
            {
                gridTravelTips.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Uses the same RT range as the press slider. A top margin of 145 places the tips panel
        /// beside the release slider.
        /// </summary>
        private void sldReleaseStroke_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            var slider = sender as Slider;

            this._releaseRTTravel = (int)Math.Round(slider.Value / this._keyboard.TgTravelParam.RT_Step);
            sldReleaseStroke.Tag = string.Format("{0:f2}mm", sldReleaseStroke.Value);
            tbkRelease.Text = string.Format("{0:f2}", sldReleaseStroke.Value);
            if (sldReleaseStroke.Value > this._keyboard.TgTravelParam.RT_Max - 0.5 && this._isManual == true)
            {
                gridTravelTips.Visibility = Visibility.Visible;
                // Example: 2.0 mm gives (int)(24 - 30) = -6, so the left margin is -75 - 60 =
                // -135.
                int offset = (int)(sldReleaseStroke.Value * 12 - 30);
                tbkTravelTips.Text = string.Format(
                   "{0:f2}~{1:f2}mm{2}",
                   this._keyboard.TgTravelParam.RT_Max - 0.8,
                   this._keyboard.TgTravelParam.RT_Max,
                   LangLibrary.Language.GetText(LangKey.seting_xingcheng_hinttext2));

                gridTravelTips.Margin = new Thickness(-75 + offset * 10, 145, 0, 0);
            }
            else if (sldReleaseStroke.Value <= 0.5 && this._isManual)
            {
                gridTravelTips.Visibility = Visibility.Visible;
                int offset = (int)(sldReleaseStroke.Value * 2 - 30);
                tbkTravelTips.Text = tbkTravelTips.Text = LangLibrary.Language.GetText(LangKey.seting_xingcheng_hinttext4);
                gridTravelTips.Margin = new Thickness(-75 + offset * 2, 145, 0, 0);
            }
            else
            {
                gridTravelTips.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// On Enter, copies the focused box into its slider only when the text parses and lies
        /// inside that slider's range. The slider's ValueChanged handler then rewrites the text in
        /// two-decimal form. Out-of-range or unparsable text is marked handled and left as typed,
        /// and the slider does not move.
        /// </summary>
        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (tbkPress.IsFocused)
                {
                    if (tbkPress.Text == string.Empty)
                    {
                        // An empty press box is filled with RT_Min and parsed in the same pass, so
                        // the slider moves to RT_Min.
                        tbkPress.Text = string.Format("{0:f2}", _keyboard.TgTravelParam.RT_Min);
                        e.Handled = true;
                    }

                    double d;
                    if (double.TryParse(tbkPress.Text, out d) && d >= this._keyboard.TgTravelParam.RT_Min && d <= this._keyboard.TgTravelParam.RT_Max)
                    {
                        sldPressStroke.Value = d;
                    }
                    else
                    {
                        e.Handled = true;
                    }
                }
                else if (tbkRelease.IsFocused)
                {
                    if (tbkRelease.Text == string.Empty)
                    {
                        tbkRelease.Text = string.Format("{0:f2}", _keyboard.TgTravelParam.RT_Min);
                        e.Handled = true;
                    }

                    double d;
                    if (double.TryParse(tbkRelease.Text, out d) && d >= this._keyboard.TgTravelParam.RT_Min && d <= this._keyboard.TgTravelParam.RT_Max)
                    {
                        sldReleaseStroke.Value = d;
                    }
                    else
                    {
                        e.Handled = true;
                    }
                }
                else if (tbkInit.IsFocused)
                {
                    if (tbkInit.Text == string.Empty)
                    {
                        // An empty initial-trigger box falls back to Single_Max, whereas the RT
                        // boxes fall back to RT_Min.
                        tbkInit.Text = string.Format("{0:f2}", this._keyboard.TgTravelParam.Single_Max);
                        e.Handled = true;
                    }

                    double d;
                    if (double.TryParse(tbkInit.Text, out d) && d >= this._keyboard.TgTravelParam.Single_Min && d <= this._keyboard.TgTravelParam.Single_Max)
                    {
                        sldInitTrigger.Value = d;
                    }
                    else
                    {
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Judges each keystroke by the text it would produce, not by the character alone. A
        /// selection is replaced, and otherwise the character is inserted at the caret.
        /// </summary>
        private void tbk_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var tb = sender as TextBox;
            if (tb != null)
            {
                var index = tb.SelectionStart;
                var length = tb.SelectionLength;
                var lastText = tb.Text;
                string nextText;
                double p;

                if (e.Text == ".")
                {
                    // 小数点只有一个
                    if (lastText.IndexOf(".") >= 0)
                    {
                        e.Handled = true;
                        return;
                    }
                }
                else
                {
                    // Any input other than a dot must parse as a number by itself, so letters and
                    // signs are rejected here.
                    double t;
                    if (!double.TryParse(e.Text, out t))
                    {
                        e.Handled = true;
                        return;
                    }
                }

                // Example: in "1.2" with "2" selected (index 2, length 1), typing "9" gives "1.9".
                // With no selection and the caret at 3, typing "5" gives "1.25".
                if (length > 0)
                {
                    nextText = lastText.Substring(0, index)
                        + e.Text + lastText.Substring(length + index);
                }
                else
                {
                    nextText = lastText.Substring(0, index)
                        + e.Text + lastText.Substring(index);
                }

                if (lastText.IndexOf(".") >= 0 && e.Text == ".")
                {
                    e.Handled = true;
                    return;
                }

                if (double.TryParse(nextText, out p))
                {
                    e.Handled = false;
                }
                else
                {
                    e.Handled = true;
                }

                // This range test sets e.Handled last, so it decides whether the keystroke is
                // kept.
                if (p >= 0.0 && p <= this._keyboard.TgTravelParam.RT_Max)
                {
                    e.Handled = false;
                }
                else
                {
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// The reset uses the pressed RT default, the same default that InitPage uses for
        /// this slider.
        /// </summary>
        private void btnInitTriggerReset_Click(object sender, RoutedEventArgs e)
        {
            sldInitTrigger.Value = this._keyboard.TgTravelParam.DefaultRtTravel_Pressed;
        }

        private void btnPressStroke_Click(object sender, RoutedEventArgs e)
        {
            sldPressStroke.Value = this._keyboard.TgTravelParam.DefaultRtTravel_Pressed;
        }

        private void btnReleaseStroke_Click(object sender, RoutedEventArgs e)
        {
            sldReleaseStroke.Value = this._keyboard.TgTravelParam.DefaultRtTravel_Release;
        }

        /// <summary>
        /// Puts the caret at the end, so typed digits append instead of landing before the existing
        /// text.
        /// </summary>
        private void tbk_GotFocus(object sender, RoutedEventArgs e)
        {
            var tbk = sender as TextBox;
            if (tbk != null)
            {
                tbk.SelectionStart = tbk.Text.Length;
            }
        }

        /// <summary>
        /// Does nothing without a keyboard or with no selected keys. A keyboard that implements
        /// ITgTravel takes the first branch even if it also implements a later interface.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (this._keyboard != null)
            {
                var selectKeys = this._pageStroke.GetSelectKeys();
                if (selectKeys.Count == 0)
                {
                    return;
                }

                if (this._keyboard is ITgTravel)
                {
                    // Packs the counts into bytes 0, 1 and 2 of one int. Example: init 120, press
                    // 30 and release 40 give 120 + 7680 + 2621440 = 2629240. The 0xff mask keeps
                    // only the low 8 bits, so 300 would become 44.
                    var value = (_initTriggerTravel & 0xff) | ((_pressRTTravel & 0xff) << 8) | ((_releaseRTTravel & 0xff) << 16);
                    this._keyboard.SetMultiKeyRTFunction(selectKeys.ToArray(), value);

                    // The reload runs before the cast, and the cast expects _pageStroke to be a
                    // PageTgTravel; it throws for any other type.
                    _pageStroke.ReloadKeyboardInformation();
                    ((PageTgTravel)_pageStroke).ShowNotIncludeKeyString();
                }
                else if (this._keyboard is ITgTravelV2 || this._keyboard is ITgTravelV3)
                {
                    // V2 and V3 keyboards take three separate 16-bit values in the order init,
                    // press, release, so counts up to 65535 pass unchanged.
                    var values = new ushort[3];
                    values[0] = (ushort)(_initTriggerTravel & 0xFFFF);
                    values[1] = (ushort)(_pressRTTravel & 0xFFFF);
                    values[2] = (ushort)(_releaseRTTravel & 0xFFFF);
                    this._keyboard.SetMultiKeyRTFunction(selectKeys.ToArray(), values);
                    _pageStroke.ReloadKeyboardInformation();
                    ((PageTgTravel)_pageStroke).ShowNotIncludeKeyString();
                }
            }
        }
    }
}
