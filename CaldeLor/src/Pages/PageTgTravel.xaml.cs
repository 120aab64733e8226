/*
 * Runs a WPF page that sets the travel distance of a TgKeyboard device. A slider and a text box
 * (lbStrokeValue) set a global travel value in mm. That value is turned into device steps and sent
 * through SetGlobalTravel, and then the embedded virtual keyboard page reloads. The constructor
 * calls InitPage, which assigns fm and _tgKeyboard, before InitController reads the device's
 * travel parameters to set up the slider. Loaded reads travel data from the device and subscribes
 * to theme, language and profile events, and Unloaded removes those handlers. _strokeSetValue
 * mirrors the slider and drives the tip text, and _isSingleTriggerChecked records which sub-page
 * the function frame shows.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using System.Windows.Resources;

using System.Resources;
using System.Runtime.CompilerServices;

using BelteTor;
using ToolLibrary;
using UiLibrary;
using Microsoft.Win32;
using System.Security.Policy;
using CaldeLor;
using System.ComponentModel.Design;
using System.Security.Cryptography;
using LangLibrary;

namespace CaldeLor.Pages
{
    /// <summary>
    /// PageTgTravel.xaml 的交互逻辑
    /// </summary>
    public partial class PageTgTravel : PageStroke
    {
        /// <summary>
        /// The virtual keyboard page shown in frameKeyStroke; key selection and keyboard reloads
        /// are delegated to it.
        /// </summary>
        private PageVirtualKeyboardTg _currentKeyboard;
        /// <summary>
        /// fm cast to TgKeyboard; many members dereference it, so the device passed in must be a
        /// TgKeyboard.
        /// </summary>
        private TgKeyboard _tgKeyboard;
        /// <summary>
        /// Replaced with an empty list each time InitController runs.
        /// </summary>
        public List<byte> SelectKeys;
        /// <summary>
        /// Last slider value in mm, copied in sldStroke_ValueChanged and read by the tip logic and
        /// by the code that writes to the device.
        /// </summary>
        private double _strokeSetValue;

        private List<byte> _resetNormalModeKeys = new List<byte>();

        /// <summary>
        /// True while the single-trigger sub-page is in FrameKeyFunc, false while the RT sub-page
        /// is; it picks the lbSetKeyTitle text.
        /// </summary>
        private bool _isSingleTriggerChecked;

        public PageTgTravel(MainWindow mainWindow, DeviceBase device)
        {
			// InitPage must run before InitController, because InitController reads fm and
			// _tgKeyboard, which InitPage assigns.
			this.InitializeComponent();
            this.InitPage(mainWindow, device);

            this.InitController();

            this.Loaded += PageTgTravel_Loaded;
            this.Unloaded += PageTgTravel_Unloaded;
        }

        private void PageTgTravel_Unloaded(object sender, RoutedEventArgs e)
        {
            // Detaching here pairs with the subscriptions in Loaded, so a page that is loaded
            // again still holds only one handler per event.
            Global.ThemeChanged -= this.ThemeChanged;
            Global.LanguageChanged -= this.LanguageChanged;

            this.fm.ProfileSelectedChanged -= ProfileSelectedChanged;
        }

        private void PageTgTravel_Loaded(object sender, RoutedEventArgs e)
        {
            // Device travel data is read before the language and theme handlers run; their tip
            // text depends on TgTravelParam.
            this._tgKeyboard.ReadTravelInformation();
            Global.ThemeChanged += this.ThemeChanged;
            Global.LanguageChanged += this.LanguageChanged;
            // Both handlers are called once right away so the page matches the current language
            // and theme without waiting for a change event.
            this.LanguageChanged();
            this.ThemeChanged();

            this.fm.ProfileSelectedChanged += ProfileSelectedChanged;
        }
        protected void frameKeyStroke_Navigating(object sender, System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            // Only new navigations are allowed; back, forward and refresh are cancelled, so the
            // frame keeps the keyboard page that InitPage navigated to.
            if (e.NavigationMode != NavigationMode.New)
            {
                e.Cancel = true;
            }
        }

        private void ProfileSelectedChanged(byte profileID, int selectedId, int oldId)
        {
            // The device data is reread on the calling thread before any control is touched.
            this._tgKeyboard.ReadTravelInformation();

            // Dispatcher.Invoke runs the slider setup and keyboard reload on the page's UI thread,
            // as WPF requires for controls, and blocks the caller until they finish.
            this.Dispatcher.Invoke(() =>
            {
                this.InitController();
                this.ReloadKeyboardInformation();
            });
        }

        public void DeviceParamChanged(byte value)
        {
        }

        private void InitPage(MainWindow mainWindow, DeviceBase device)
        {
            // fm is assigned first; every other setup step reads it.
            this.fm = device;

            this._tgKeyboard = this.fm as TgKeyboard;

            // Open_Type is passed as an int so the keyboard page knows which mode it was opened
            // in; this page passes itself as the owner.
            this._currentKeyboard = new PageVirtualKeyboardTg(device, (int)this.Open_Type, this);
            this.frameKeyStroke.Navigate(_currentKeyboard);

            var singleTriggerPage = new PageSingleTriggerTg(this);
            this.FrameKeyFunc.Navigate(singleTriggerPage);

            // The page starts on the single-trigger sub-page, so the check box and the flag are
            // set to match the navigation above.
            this.cbxSelectSingle.IsChecked = true;
            this._isSingleTriggerChecked = true;

            var recommendGamePage = new PageGameRecommendTg(this.fm, ProfileType.HotKey, this);
            this.frameGameRecommend.Navigate(recommendGamePage);
        }

        public void InitController() 
        {
            TgKeyboard tgKeyboard = this.fm as TgKeyboard;

            // The slider ticks, minimum and maximum come from the device's travel parameters; WPF
            // clamps Value into [Minimum, Maximum].
            this.sldStroke.TickFrequency = tgKeyboard.TgTravelParam.Single_Step;
            this.sldStroke.Minimum = tgKeyboard.TgTravelParam.Global_Min;
            this.sldStroke.Maximum = tgKeyboard.TgTravelParam.Global_Max;

            if (tgKeyboard is ITgTravel)
            {
                // The stored global travel is a step count, so it is multiplied by Single_Step to
                // get mm; for example, 150 steps × 0.01 gives 1.5 on the slider.
                this.sldStroke.Value = tgKeyboard.TgTravelParam.GlobalTravel * tgKeyboard.TgTravelParam.Single_Step;
            }
            else if (tgKeyboard is ITgTravelV2 || tgKeyboard is ITgTravelV3)
            {
                // V2 and V3 devices keep the count in Short_GlobalTravel instead; devices that
                // implement none of the three interfaces keep the slider's previous value.
                this.sldStroke.Value = tgKeyboard.TgTravelParam.Short_GlobalTravel * tgKeyboard.TgTravelParam.Single_Step;
            }

            this.SelectKeys = new List<byte>();

            this.ShowNotIncludeKeyString();

            // The tip uses _strokeSetValue, which sldStroke_ValueChanged updates from the slider;
            // values within 0.8 mm of Single_Max show the supported range Single_Max−0.8 to
            // Single_Max.
            if (this._strokeSetValue >= this._tgKeyboard.TgTravelParam.Single_Max - 0.8)
            {
                this.tbkTravelTips2.Text = string.Format("{0:f2}~{1:f2}mm{2}", this._tgKeyboard.TgTravelParam.Single_Max - 0.8, this._tgKeyboard.TgTravelParam.Single_Max, LangLibrary.Language.GetText(LangKey.setting_travel_trkeys_supported));
                this.tbkTravelTips2.Visibility = Visibility.Visible;
            }
            else if (this._strokeSetValue <= 0.5)
            {

                this.tbkTravelTips2.Text = LangLibrary.Language.GetText(LangKey.setting_travel_trkeys_notemended);
                this.tbkTravelTips2.Visibility = Visibility.Visible;
            }
        }

        public void ChangeAxisByStroke(System.Windows.Controls.Slider slider, System.Windows.Controls.Image image)
        {
            // Maps the slider position to a vertical offset between −38 (value 0) and 0 (value at
            // Maximum); for example, a value of 2 with a Maximum of 4 gives (0.5−1)×38 = −19.
            var value = (slider.Value / slider.Maximum - 1) * 38;

            image.Margin = new Thickness(20, value, 0, 0);
        }


        public void LanguageChanged()
        {
            // Only Chinese and English get layout adjustments; any other language keeps whatever
            // sizes were last set.
            if (LangLibrary.Language.LangId == LanguageIndex.Chinese)
            {
                this.lbNotIncluded.Width = 80;
                this.scvNotIncluded.Margin = new System.Windows.Thickness(-30, 0, 20, 0);

                this.cbxSelectSingle.FontSize = 12;
                this.cbxSelectRT.FontSize = 12;

                this.cbxSelectSingle.Width = 100;
                this.cbxSelectRT.Width = 100;
            }
            else if (LangLibrary.Language.LangId == LanguageIndex.English)
            {
                this.cbxSelectSingle.FontSize = 10;
                this.cbxSelectRT.FontSize = 10;

                this.cbxSelectSingle.Width = 120;
                this.cbxSelectRT.Width = 120;
                this.scvNotIncluded.Margin = new System.Windows.Thickness(0, 0, 20, 0);
            }

            this.lbSetTrigger.Content = LangLibrary.Language.GetText(LangKey.setting_travel_set_title);
            this.tbkTrigger.Text = LangLibrary.Language.GetText(LangKey.setting_travel_set_triggerdis);
            this.lbNotIncluded.Text = LangLibrary.Language.GetText(LangKey.setting_travel_notset_key);

            // The tip text is rebuilt here so that it appears in the newly selected language.
            if (this._strokeSetValue >= this._tgKeyboard.TgTravelParam.Single_Max - 0.8)
            {
                this.tbkTravelTips2.Text = string.Format("{0:f2}~{1:f2}mm{2}", this._tgKeyboard.TgTravelParam.Single_Max - 0.8, this._tgKeyboard.TgTravelParam.Single_Max, LangLibrary.Language.GetText(LangKey.setting_travel_trkeys_supported));
                this.tbkTravelTips2.Visibility = Visibility.Visible;
            }
            else if (this._strokeSetValue <= 0.5)
            {
                this.tbkTravelTips2.Text = LangLibrary.Language.GetText(LangKey.setting_travel_trkeys_notemended);
                this.tbkTravelTips2.Visibility = Visibility.Visible;
            }

            if (_isSingleTriggerChecked)
            {
                this.lbSetKeyTitle.Content = LangLibrary.Language.GetText(LangKey.setting_travel_singlekey_title);
            }
            else
            {
                this.lbSetKeyTitle.Content = LangLibrary.Language.GetText(LangKey.setting_travel_RTkey_title);
            }
        }

        private void ThemeChanged()
        {
            // Light mode uses one brush set, and every other theme mode uses the dark set in the
            // else branch.
            if (Global.theme.Mode == ThemeColorIndex.Light)
            {
                this.lbStrokeValue.Background = new System.Windows.Media.SolidColorBrush(Global.COLOR_SECONDARY);
                this.lbStrokeValue.Foreground = new System.Windows.Media.SolidColorBrush(Global.COLOR_THEME);
                this.tbkTrigger.Foreground = this.lbNotIncluded.Foreground = new System.Windows.Media.SolidColorBrush(Global.COLOR_WHITE);
                this.tbkNotIncludedKeys.Foreground = this.gdStrokeSet.Background = new System.Windows.Media.SolidColorBrush(Color.FromArgb(64, 0, 0, 0));
                this.tbkNotIncludedKeys.Foreground = new System.Windows.Media.SolidColorBrush(Global.COLOR_WHITE);
            }
            else
            {
                this.lbStrokeValue.Background = this.tbkTrigger.Foreground = this.lbNotIncluded.Foreground = this.tbkNotIncludedKeys.Foreground = this.tbkNotIncludedKeys.Foreground = new System.Windows.Media.SolidColorBrush(Global.COLOR_BLACK);
                this.lbStrokeValue.Foreground = new System.Windows.Media.SolidColorBrush(Global.COLOR_WHITE);
                this.gdStrokeSet.Background = new System.Windows.Media.SolidColorBrush(Color.FromArgb(128, 224, 224, 224));
            }
        }

        private void sldStroke_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            this._strokeSetValue = sldStroke.Value;
            this.lbStrokeValue.Text = string.Format("{0:f2}", this._strokeSetValue);

            // Above 3 mm the supported-range tip is shown and moved down with the value; for
            // example, 3.5 gives delta (int)(35−30) = 5 and a top margin of 60+25 = 85.
            if (_strokeSetValue > 3)
            {
                this.tbkTravelTips2.Text = string.Format("{0:f2}~{1:f2}mm{2}", this._tgKeyboard.TgTravelParam.Single_Max - 0.8, this._tgKeyboard.TgTravelParam.Single_Max, LangLibrary.Language.GetText(LangKey.setting_travel_trkeys_supported));
                gridVTravelTips.Visibility = Visibility.Visible;

                var delta = (int)(this.sldStroke.Value * 10 - 30);
                gridVTravelTips.Margin = new System.Windows.Thickness(0, 60 + delta * 5, -30, 0);
            }
            else if(_strokeSetValue>=0.1 && _strokeSetValue <= 0.5)
            {
                gridVTravelTips.Visibility = Visibility.Visible;

                var delta = (int)(this.sldStroke.Value * 2 - 40);
                this.tbkTravelTips2.Text = LangLibrary.Language.GetText(LangKey.setting_travel_trkeys_notemended);
                gridVTravelTips.Margin = new System.Windows.Thickness(0, 60 + delta * 5, -30, 0);
            }
            else
            {
                gridVTravelTips.Visibility = Visibility.Hidden;
            }

            this.ChangeAxisByStroke(this.sldStroke, this.imgAxisTop);
        }

        private void sldStroke_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // A value of zero is never sent to the device; the release of the drag is what commits
            // the value, while ValueChanged only updates the display.
            if (this._strokeSetValue != 0)
            {
                TgDevice tgDevice = this.fm as TgDevice;
                if (tgDevice != null)
                {
                    if (tgDevice is ITgTravel)
                    {
                        // Converts mm to device steps using Global_Step, with Math.Round's default
                        // banker's rounding; the byte interface caps the result at 255.
                        double steps = Math.Round(this._strokeSetValue / tgDevice.TgTravelParam.Global_Step);
                        byte value = (byte)(steps > 0xFF ? 0xFF : steps);
                        if (value > 0xFF)
                        {
                            value = 0xFF;
                        }
                        tgDevice.SetGlobalTravel(value);
                    }
                    else if (tgDevice is ITgTravelV2 || tgDevice is ITgTravelV3)
                    {
                        // V2 and V3 devices take a 16-bit step count, so no 255 cap applies; a
                        // TgDevice that implements none of the interfaces sends nothing but still
                        // reloads.
                        ushort value = (ushort)Math.Round(this._strokeSetValue / tgDevice.TgTravelParam.Global_Step);
                        tgDevice.SetGlobalTravel(value);
                    }
                    this.ReloadKeyboardInformation();
                }
            }
        }

        /// <summary>
        /// Rebuilds the key list text from scratch, with each key string followed by a space.
        /// </summary>
        public void SingleKeyStringShow(List<string> keyStrings)
        {
            this.tbkNotIncludedKeys.Text = "";
            foreach (var key in keyStrings)
            {
                this.tbkNotIncludedKeys.Text += key.ToString() + " ";
            }
        }

        private void btnSetGlobalTrigger_Click(object sender, RoutedEventArgs e)
        {
            TgKeyboard tgKeyboard = this.fm as TgKeyboard;

            if (tgKeyboard != null)
            {
                // Sets every key to the global trigger on the device, then redraws the keyboard
                // and clears the list of keys with their own settings.
                tgKeyboard.SetAllKeyGlobalTrigger();
                this._currentKeyboard.ReLoadKeyboardInformation();

                tbkNotIncludedKeys.Text = "";
            }
        }

        private void cbxSelectSingle_Click(object sender, RoutedEventArgs e)
        {
            // A check box click would otherwise untick the box, so it is forced back to checked;
            // together with cbxSelectRT_Click the pair works like radio buttons.
            this.cbxSelectSingle.IsChecked = true;

            // Navigation happens only on a real switch, so clicking the already active option does
            // not rebuild the sub-page.
            if (this._isSingleTriggerChecked == false)
            {
                this.cbxSelectRT.IsChecked = false;
                this._isSingleTriggerChecked = true;

                var singleTriggerPage = new PageSingleTriggerTg(this);
                this.FrameKeyFunc.Navigate(singleTriggerPage);

                this.lbSetKeyTitle.Content = LangLibrary.Language.GetText(LangKey.setting_travel_singlekey_title);
            }
        }

        private void cbxSelectRT_Click(object sender, RoutedEventArgs e)
        {
            // Mirror of cbxSelectSingle_Click: forces this box on, clears the other, and loads the
            // RT sub-page only when switching away from single trigger.
            this.cbxSelectRT.IsChecked = true;
            if (this._isSingleTriggerChecked == true)
            {
                this.cbxSelectSingle.IsChecked = false;
                this._isSingleTriggerChecked = false;

                var singleTriggerPage = new PageRTTg(this);
                this.FrameKeyFunc.Navigate(singleTriggerPage);

                this.lbSetKeyTitle.Content = LangLibrary.Language.GetText(LangKey.setting_travel_RTkey_title);
            }
        }

        public override List<byte> GetSelectKeys()
        {
            return this._currentKeyboard.GetSelectKeys();
        }

        public override void ReloadKeyboardInformation()
        {
            this._currentKeyboard.ReLoadKeyboardInformation();
        }

        public override void SetGameRecommendProfile(ProfileType type)
        {
            TgDevice tgDevice = this.fm as TgDevice;
            // The recommended preset is applied on the device, and the view refreshes only when
            // the call reports success.
            var res = tgDevice.SetRecomendTravel(type);

            if (res)
            {
                this._currentKeyboard.ReLoadKeyboardInformation();

                this.ShowNotIncludeKeyString();
            }
        }

        public void ShowNotIncludeKeyString() 
        {
            List<byte> keyIDs = new List<byte>();
            // Collects the ids of keys whose TgFunctionIndex is nonzero, meaning they have a
            // function set apart from the global value.
            foreach (var keyParams in this._tgKeyboard.TgTravelParam.TgTravelKeyParams)
            {
                if (keyParams.TgFunctionIndex != 0)
                {
                    keyIDs.Add((byte)keyParams.KeyId);
                }
            }

            List<string> getKeyStrings = new List<string>();
            // Walks KeyUnitArray rather than the id list, so the names come out in key-unit order;
            // break stops after the first matching id for each unit.
            foreach (var key in this._tgKeyboard.KeyUnitArray)
            {
                foreach (var id in keyIDs)
                {
                    if (key.Id == id)
                    {
                        getKeyStrings.Add(key.KeyString);
                        break;
                    }
                }
            }

            string keyString = string.Empty;
            for (int i = 0; i < getKeyStrings.Count; i++)
            {
                keyString += getKeyStrings[i] + " ";
            }
            this.tbkNotIncludedKeys.Text = keyString;
        }

        private void lbStrokeValue_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (textBox != null)
            {
                int startIndex = textBox.SelectionStart;
                int lengthIndex = textBox.SelectionLength;
                string oldString = textBox.Text;
                string newString;
                // A second decimal point is rejected at once; any other input must parse as a
                // number by itself, so letters and signs are dropped.
                if (e.Text == ".")
                {
                    if (oldString.IndexOf(".") >= 0)
                    {
                        e.Handled = true;
                        return;
                    }
                }
                else
                {
                    double doubleValue;
                    if (!double.TryParse(e.Text, out doubleValue))
                    {
                        e.Handled = true;
                        return;
                    }
                }

                // Builds the text as it would read after the keystroke, replacing any selected
                // range; for example, "1.5" with the caret at 3 and "2" typed gives "1.52".
                if (lengthIndex > 0)
                {
                    newString = oldString.Substring(0, startIndex) + e.Text + oldString.Substring(lengthIndex + startIndex);
                }
                else
                {
                    newString = oldString.Substring(0, startIndex) + e.Text + oldString.Substring(startIndex);
                }

                if (oldString.IndexOf(".") >= 0 && e.Text == ".")
                {
                    e.Handled = true;
                    return;
                }

                double newValue;
                if (double.TryParse(newString, out newValue))
                {
                    e.Handled = false;
                }
                else
                {
                    e.Handled = true;
                }

                // This range test runs last, so its result overrides what the parse test wrote to
                // e.Handled; the upper bound is Single_Max.
                if (newValue >= 0 && newValue <= this._tgKeyboard.TgTravelParam.Single_Max)
                {
                    e.Handled = false;
                }
                else
                {
                    e.Handled = true;
                }
            }
        }

        private void lbStrokeValue_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (textBox != null)
            {
                double doubleValue;
                if (double.TryParse(textBox.Text, out doubleValue))
                {
                    // Only moves the slider, which clamps the value and rewrites the text through
                    // ValueChanged; nothing is sent to the device until Enter or a slider release.
                    sldStroke.Value = doubleValue;
                }
            }
        }

        private void lbStrokeValue_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if(textBox != null)
            {
                // Puts the caret at the end of the text so typed digits append to the current
                // value.
                textBox.SelectionStart = textBox.Text.Length;
            }
        }

        private void PageStroke_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (this.lbStrokeValue.IsFocused)
                {
                    // An empty box on Enter is filled with Single_Min, formatted to two decimals,
                    // before validation.
                    if (this.lbStrokeValue.Text == "")
                    {
                        this.lbStrokeValue.Text = string.Format("{0:f2}", this._tgKeyboard.TgTravelParam.Single_Min);
                        e.Handled = true;
                    }

                    double doubleValue;
                    // Values outside Single_Min to Single_Max are not committed; e.Handled is set
                    // to true and the slider is left alone.
                    if (double.TryParse(this.lbStrokeValue.Text, out doubleValue) && doubleValue >= this._tgKeyboard.TgTravelParam.Single_Min && doubleValue <= this._tgKeyboard.TgTravelParam.Single_Max)
                    {
                        e.Handled = false;
                        this.sldStroke.Value = double.Parse(this.lbStrokeValue.Text);

                        if (this.sldStroke.Value != 0)
                        {
                            TgDevice tgDevice = this.fm as TgDevice;
                            if (tgDevice != null)
                            {
                                // The branch order is reversed from the mouse-up handler: V2 and
                                // V3 get the 16-bit count, and every other TgDevice takes the
                                // 255-capped byte path.
                                if (tgDevice is ITgTravelV2 || tgDevice is ITgTravelV3)
                                {
                                    ushort shortValue = (ushort)Math.Round(this.sldStroke.Value / tgDevice.TgTravelParam.Global_Step);
                                    tgDevice.SetGlobalTravel(shortValue);
                                }
                                else
                                {
                                    double steps = Math.Round(this.sldStroke.Value / tgDevice.TgTravelParam.Global_Step);
                                    byte value = (byte)(steps > 0xFF ? 0xFF : steps);
                                    if (value > 0xFF)
                                    {
                                        value = 0xFF;
                                    }
                                    tgDevice.SetGlobalTravel(value);
                                }
                                this.ReloadKeyboardInformation();
                            }
                        }
                    }
                    else
                    {
                        e.Handled = true;
                    }
                }
            }
        }
    }
}
