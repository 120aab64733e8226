/*
 * Builds a row of trigger buttons, one per entry in the device's TriggerTravel list, and lets the
 * user apply the chosen travel to the selected keys, either as a single trigger point or, when the
 * RT checkbox is ticked, as a rapid-trigger setting. Key selection on the parent travel page flows
 * in through SelectKeyChange, which highlights the matching button and sets the checkbox to match.
 * Clicks and checkbox toggles flow out through the parent page's SetSingleTrigger or SetRTTrigger.
 * A successful write is followed by a refresh of the keyboard view. Buttons are created once in
 * the constructor, while event subscriptions live only between Loaded and Unloaded.
 */
#region Usings
using BelteTor;
using LangLibrary;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using UiLibrary;
#endregion

namespace CaldeLor.Pages
{
    /// <summary>
    /// PageTravelMultiTriggerPerformance.xaml 的交互逻辑
    /// </summary>
    public partial class PageTravelMultiTriggerPerformance : PageTravelBase
    {
        #region Fields
        /// <summary>
        /// Comes from the parent page; it is cast to TgKeyboard or IMultiTrigger wherever travel
        /// values are needed.
        /// </summary>
        private DeviceBase _device;
        /// <summary>
        /// Raises the key-selection events and provides the setters that write trigger settings for
        /// the selected keys.
        /// </summary>
        private PageTravelBase _pageTravel;
        /// <summary>
        /// Used only to refresh the keyboard view after a write succeeds.
        /// </summary>
        private PageMAFunction _pageMAFunction;
        #endregion

        #region Constructors
        /// <summary>
        /// 实例化
        /// </summary>
        public PageTravelMultiTriggerPerformance(PageTravelBase pageTravel, PageMAFunction pageMAFunction)
        {
            InitializeComponent();
            this._device = pageTravel.Device;
            this._pageTravel = pageTravel;
            this._pageMAFunction = pageMAFunction;
            Loaded += PageTravelMultiTriggerPerformance_Loaded;
            Unloaded += PageTravelMultiTriggerPerformance_Unloaded;
            // Buttons are built here, before Loaded, so the ThemeChanged call in the Loaded
            // handler already has buttons to colour.
            InitPage();
        }

        private void PageTravelMultiTriggerPerformance_Unloaded(object sender, RoutedEventArgs e)
        {
            // Detaches both handlers so an unloaded page stops reacting to the shared theme event
            // and to the parent's events.
            Global.ThemeChanged -= ThemeChanged;
            _pageTravel.SelectKeyChanged -= SelectKeyChange;
        }

        private void PageTravelMultiTriggerPerformance_Loaded(object sender, RoutedEventArgs e)
        {
            Global.ThemeChanged += ThemeChanged;
            // Applies the current theme at once, since it may have changed while the page was
            // unloaded.
            ThemeChanged();
            _pageTravel.SelectKeyChanged += SelectKeyChange;
        }

        /// <summary>
        /// Resets every button to its unselected colours for the current theme. It leaves IsChosen
        /// alone, which is why ResetAllTriggerButton clears that flag separately.
        /// </summary>
        void ThemeChanged()
        {
            if (Global.theme.Mode == ThemeColorIndex.Light)
            {
                foreach (Button item in wpTriggers.Children)
                {
                    item.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
                    item.Background = new SolidColorBrush(Global.COLOR_GRAY);
                    item.BorderBrush = new SolidColorBrush(Global.COLOR_THEME);
                }
            }
            else
            {
                foreach (Button item in wpTriggers.Children)
                {
                    item.Foreground = new SolidColorBrush(Color.FromRgb(49, 49, 49));
                    item.Background = new SolidColorBrush(Global.COLOR_GRAY);
                    item.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);
                }
            }
        }

        public void SelectKeyChange(KeyParam keyParam)
        {
            if (keyParam == null)
                return;
            // Single highlights the button whose travel equals the key's stored travel. RTAdvance
            // keeps any existing choice. RTNormal and Normal only set the checkbox.
            if (keyParam.TriggerType == TriggerType.Single)
            {
                if (!(_device is HyOHIDKeyboard) && _device is TgKeyboard)
                {
                    var tyKeyboard = (TgKeyboard)_device;
                    if (tyKeyboard != null)
                    {
                        ResetAllTriggerButton();
                        // Converts the key's step count to a travel value. For example, InitTravel
                        // 20 and Global_Step 5 give 100, which is then looked up in TriggerTravel.
                        var value = keyParam.InitTravel * tyKeyboard.TgTravelParam.Global_Step;
                        // If the value is not in the list, IndexOf gives -1, no Tag matches, and
                        // every button stays cleared.
                        var index = ((IMultiTrigger)_device).TriggerTravel.IndexOf(value);
                        foreach (TriggerButton item in wpTriggers.Children)
                        {
                            if (index == (int)item.Tag)
                            {
                                item.IsChosen = true;
                                item.Background = new SolidColorBrush(Global.COLOR_THEME);
                                item.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
                            }
                        }
                    }
                }
                ckbRT.IsChecked = false;
            }
            else if (keyParam.TriggerType == TriggerType.RTNormal)
            {
                ckbRT.IsChecked = true;
            }
            else if (keyParam.TriggerType == TriggerType.RTAdvance)
            {
                // If no button is already chosen, Tr1 is selected by default. Its travel is
                // TriggerTravel[0], the same value ckbRT_Checked sends.
                if (!(_device is HyOHIDKeyboard) && _device is TgKeyboard)
                {
                    var tyKeyboard = (TgKeyboard)_device;
                    bool hasChosen = false;
                    foreach (TriggerButton item in wpTriggers.Children)
                    {
                        if (item.IsChosen)
                        {
                            hasChosen = true;
                        }
                    }
                    if (tyKeyboard != null && !hasChosen)
                    {
                        var item = (TriggerButton)wpTriggers.Children[0];
                        item.IsChosen = true;
                        item.Background = new SolidColorBrush(Global.COLOR_THEME);
                        item.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
                    }
                }

                ckbRT.IsChecked = true;
            }
            else if (keyParam.TriggerType == TriggerType.Normal)
            {
                ckbRT.IsChecked = false;
            }
        }

        public void InitPage()
        {
            // HyOHIDKeyboard gets no trigger buttons and starts with RT off.
            if (_device is HyOHIDKeyboard)
            {
                ckbRT.IsChecked = false;
            }
            else if (_device is TgKeyboard)
            {
                var tgKeyboard = (TgKeyboard)_device;
                if (tgKeyboard != null)
                {
                    // Each button's Tag is its zero-based list index and its label is one-based.
                    // With four entries the labels are Tr1 to Tr4 and the Tags are 0 to 3.
                    for (int i = 0; i < ((IMultiTrigger)_device).TriggerTravel.Count; i++)
                    {
                        var trBtn = new TriggerButton
                        {
                            Width = 25,
                            Height = 25,
                            Style = (Style)FindResource("TrButton"),
                            Content = string.Format("Tr{0}", i + 1),
                            Foreground = new SolidColorBrush(Global.COLOR_WHITE),
                            Tag = i
                        };
                        // Only buttons after the first get a left gap, so the row starts flush.
                        if (i >= 1)
                        {
                            trBtn.Margin = new Thickness(20, 0, 0, 0);
                        }
                        trBtn.Click += TriggerButton_Click;
                        wpTriggers.Children.Add(trBtn);
                    }
                }
            }
        }

        #endregion

        #region EventMethods
        private void TriggerButton_Click(object sender, RoutedEventArgs e)
        {
            // Clears every highlight first so that only the clicked button ends up chosen.
            ResetAllTriggerButton();
            var btn = sender as TriggerButton;
            btn.IsChosen = true;
            btn.Background = new SolidColorBrush(Global.COLOR_THEME);
            btn.Foreground = new SolidColorBrush(Global.COLOR_WHITE);


            if (ckbRT.IsChecked == true)
            {
                // Sends the chosen travel along with the first and last list entries as bounds.
                // For example, with list [a, b, c], clicking Tr2 sends b, a, c.
                if (_pageTravel.SetRTTrigger(((IMultiTrigger)_device).TriggerTravel[(int)btn.Tag], ((IMultiTrigger)_device).TriggerTravel[0], ((IMultiTrigger)_device).TriggerTravel[((IMultiTrigger)_device).TriggerTravel.Count - 1]))
                {
                    // The view is refreshed only when the setter reports success.
                    _pageMAFunction.PageMnTravel.RefreshKeyboard();
                }
            }
            else
            {
                int index = (int)btn.Tag;
                if (_pageTravel.SetSingleTrigger(((IMultiTrigger)_device).TriggerTravel[index]))
                {
                    _pageMAFunction.PageMnTravel.RefreshKeyboard();
                }
            }
        }

        public void ResetAllTriggerButton()
        {
            ThemeChanged();
            foreach (TriggerButton item in wpTriggers.Children)
            {
                item.IsChosen = false;
            }
        }
        #endregion

        #region AbstractMethods

        private void ckbRT_Checked(object sender, RoutedEventArgs e)
        {
            // A write happens only while the checkbox has focus. While it lacks focus, an
            // IsChecked change, such as one made by SelectKeyChange, sends nothing.
            if (ckbRT.IsFocused)
            {
                // At least one key must be selected before anything is written.
                if (_pageTravel.SelectKeyKeyParams != null && _pageTravel.SelectKeyKeyParams.Count > 0)
                {
                    // Turning RT on always uses the first travel entry as the trigger point,
                    // whichever button is highlighted.
                    if (_pageTravel.SetRTTrigger(((IMultiTrigger)_device).TriggerTravel[0], ((IMultiTrigger)_device).TriggerTravel[0], ((IMultiTrigger)_device).TriggerTravel[((IMultiTrigger)_device).TriggerTravel.Count - 1]))
                    {
                        _pageMAFunction.PageMnTravel.RefreshKeyboard();
                    }
                }
            }
        }

        private void ckbRT_Unchecked(object sender, RoutedEventArgs e)
        {
            if (ckbRT.IsFocused)
            {
                if (_pageTravel.SelectKeyKeyParams != null && _pageTravel.SelectKeyKeyParams.Count > 0)
                {
                    // Turning RT off reapplies the highlighted button's travel as a single
                    // trigger. If no button is chosen, nothing is sent.
                    foreach (TriggerButton item in wpTriggers.Children)
                    {
                        if (item.IsChosen)
                        {
                            if (_pageTravel.SetSingleTrigger(((IMultiTrigger)_device).TriggerTravel[(int)item.Tag]))
                            {
                                _pageMAFunction.PageMnTravel.RefreshKeyboard();
                            }
                        }
                    }
                }
            }
        }
        #endregion
    }
}
