/*
 * Shows the current profile's report-rate choices as radio buttons and writes a clicked choice to
 * the device. The constructor calls SetByProfile, which gets a table from GetRateTable and hands
 * it to InitRateCheckBoxs. Each table maps a rate code (key, stored in the button's Tag) to a
 * display value (shown as the button's Content). A click goes to RateButton_Click, which sends the
 * code through IDpi.SetReportrate. On success it publishes the looked-up value through
 * PageDpiModule.ReportRateChanged. The ReportRateChanged overloads let other code re-check the
 * button that matches a code.
 */
using BelteTor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using LangLibrary;

namespace CaldeLor.Pages
{
    /// <summary>
    /// ReportRateModule.xaml 的交互逻辑
    /// </summary>
    public partial class ReportRateModule : ParamModule
    {
        public ReportRateModule(MainWindow mainWindow, DeviceBase device)
        {
            InitializeComponent();
            InitControl(mainWindow, device);
            SetByProfile();
        }

        /// <summary>
        /// The rate table of the profile's USB speed (Tg: full or high speed; Jm and Qf: full speed).
        /// </summary>
        Dictionary<int, int> GetRateTable()
        {
            // TgMouse is tested before IMouse, so a TgMouse gets the speed-dependent choice. A
            // Speed of 0 selects the full-speed table.
            TgMouse tgMouse = _currentDevice as TgMouse;
            if (tgMouse != null)
            {
                return _currentDevice.CurrentProfile.DpiParam.Speed == 0 ? tgMouse.DictFullSpeed : tgMouse.DictHighSpeed;
            }
            IMouse mouse = _currentDevice as IMouse;
            // A device that is neither type yields null, and SetByProfile then builds no buttons.
            return mouse != null ? mouse.DictFullSpeed : null;
        }

        public override void SetByProfile()
        {
            Dictionary<int, int> dict = GetRateTable();
            if (dict != null)
            {
                InitRateCheckBoxs(_currentDevice.CurrentProfile.DpiParam.Rate, dict, RateButton_Click);
            }
        }

        /// <summary>
        /// Sends the clicked rate code and tells the sensor modules the new rate in Hz.
        /// </summary>
        private void RateButton_Click(object sender, RoutedEventArgs e)
        {
            IDpi dpiDevice = _currentDevice as IDpi;
            ProfileBase profile = _currentDevice.CurrentProfile;
            // Tag holds the int key set in InitRateCheckBoxs. Convert.ToByte throws if that key is
            // above 255.
            byte rate = Convert.ToByte((sender as RadioButton).Tag);
            if (dpiDevice != null && dpiDevice.SetReportrate(profile.ProfileId, profile.DpiParam.Speed, rate, true))
            {
                if (PageDpiModule.ReportRateChanged != null)
                {
                    // GetRateTable is read again, so the value comes from the table for the
                    // profile's current Speed. An indexer miss throws KeyNotFoundException.
                    PageDpiModule.ReportRateChanged(GetRateTable()[rate], false);
                }
                _mainWindow.ShowNotification(LangLibrary.Language.GetText(LangKey.ModifyProfileSuccessTip), true, NotificationIndex.WaitForSave, 1000);
            }
        }

        public void InitRateCheckBoxs(byte rate, Dictionary<int, int> dictFullSpeed, RoutedEventHandler ClickEvent)
        {
            wpReportRate.Children.Clear();
            // Values are sorted ascending, so buttons appear in rate order, not in dictionary
            // order.
            List<int> lsRateValue = new List<int>(dictFullSpeed.Values);
            lsRateValue.Sort();
            // More than four rates use narrower columns 1–2 with wider items. For example, 5 rates
            // give ItemWidth 90 and height 35, and 7 rates give height 30. Four or fewer span all
            // four columns at width 70.
            if (lsRateValue.Count > 4)
            {
                this.wpReportRate.Margin = new Thickness(10, -30, 0, 0);
                this.wpReportRate.ItemWidth = 90;
                Grid.SetColumn(this.wpReportRate, 1);
                Grid.SetColumnSpan(this.wpReportRate, 2);
                this.wpReportRate.ItemHeight = lsRateValue.Count > 6 ? 30 : 35;
            }

            else
            {
                this.wpReportRate.Margin = new Thickness(15, -30, 0, 0);
                this.wpReportRate.ItemWidth = 70;
                Grid.SetColumn(this.wpReportRate, 0);
                Grid.SetColumnSpan(this.wpReportRate, 4);
                this.wpReportRate.ItemHeight = 35;
            }
            foreach (int value in lsRateValue)
            {

                RadioButton rate1 = new RadioButton();
                Style style = (Style)this.FindResource("RadioButtonBase");
                rate1.Style = style;
                rate1.VerticalAlignment = VerticalAlignment.Center;
                // This maps the value back to its code. If two codes share a value, both buttons
                // get the first code found.
                KeyValuePair<int, int> dictData = dictFullSpeed.FirstOrDefault(k => k.Value == value);
                int key = dictData.Key;
                // The byte is widened to int. If the profile's rate is not a key in the table, no
                // button starts checked.
                if (key == rate)
                {
                    rate1.IsChecked = true;
                }
                rate1.Tag = key;
                rate1.Content = $"{value}";
                rate1.Click += ClickEvent;
                rate1.IsEnabled = this._currentDevice.IsEnableReportRateEdit;
                // Resource references follow later theme changes instead of copying the current
                // brushes.
                rate1.SetResourceReference(Control.ForegroundProperty, "Theme.Color.FontColor");
                rate1.SetResourceReference(Control.BorderBrushProperty, "Theme.Color.Foreground");
                this.wpReportRate.Children.Add(rate1);
            }
            if (_currentDevice is JmMouse)
            {
                foreach (RadioButton rateButton in wpReportRate.Children)
                {
                    // This test does not depend on the button, so the first pass decides. If the
                    // profile's rate is in the table, nothing more happens.
                    if (dictFullSpeed.ContainsKey(rate))
                    {
                        break;
                    }
                    if (Convert.ToByte(rateButton.Tag) == _currentDevice.ProfileDefalut.DpiParam.Rate)
                    {
                        rateButton.IsChecked = true;
                        // Otherwise the default profile's rate is checked and pushed through the
                        // click handler with null event args. This writes it to the device, and
                        // the method stops at the first match.
                        ClickEvent.Invoke(rateButton, null);
                        return;
                    }
                }
            }
        }

        public void InitRateCheckBoxs(byte rate, byte glassFlag, Dictionary<int, int> dictFullSpeed, RoutedEventHandler ClickEvent)
        {
            wpReportRate.Children.Clear();
            List<int> lsRateValue = new List<int>(dictFullSpeed.Values);
            lsRateValue.Sort();
            if (lsRateValue.Count > 4)
            {
                this.wpReportRate.Margin = new Thickness(10, -30, 0, 0);
                this.wpReportRate.ItemWidth = 90;
                Grid.SetColumn(this.wpReportRate, 1);
                Grid.SetColumnSpan(this.wpReportRate, 2);
                this.wpReportRate.ItemHeight = lsRateValue.Count > 6 ? 30 : 35;
            }

            else
            {
                this.wpReportRate.Margin = new Thickness(15, -30, 0, 0);
                this.wpReportRate.ItemWidth = 70;
                Grid.SetColumn(this.wpReportRate, 0);
                Grid.SetColumnSpan(this.wpReportRate, 4);
                this.wpReportRate.ItemHeight = 35;
            }
            foreach (int value in lsRateValue)
            {
                RadioButton rate1 = new RadioButton();
                Style style = (Style)this.FindResource("RadioButtonBase");
                rate1.Style = style;
                rate1.VerticalAlignment = VerticalAlignment.Center;
                KeyValuePair<int, int> dictData = dictFullSpeed.FirstOrDefault(k => k.Value == value);
                int key = dictData.Key;
                if (key == rate)
                {
                    rate1.IsChecked = true;
                }
                rate1.Tag = key;
                rate1.Content = $"{value}";
                rate1.Click += ClickEvent;
                // When glassFlag is 0, only values above 1000 are disabled. For example, 2000 is
                // disabled and 1000 stays enabled. This overload has no JmMouse fallback.
                bool enableGlass = glassFlag == 0 && value > 1000 ? false : true;
                // Non-short-circuit &: a button is enabled only if editing is allowed and the flag
                // check passes.
                rate1.IsEnabled = this._currentDevice.IsEnableReportRateEdit & enableGlass;
                rate1.SetResourceReference(Control.ForegroundProperty, "Theme.Color.FontColor");
                rate1.SetResourceReference(Control.BorderBrushProperty, "Theme.Color.Foreground");
                this.wpReportRate.Children.Add(rate1);
            }
        }

        public void ReportRateChanged(byte speed, byte rate, ref UserMode DpiMode, UserModeIndex Mode)
        {
            foreach (RadioButton rate1 in this.wpReportRate.Children)
            {
                // Tag holds a boxed int, so it unboxes to int and compares with the widened byte
                // rate.
                if (rate1 != null && (int)rate1.Tag == rate)
                {
                    DpiMode.Mode = Mode;
                    // Setting IsChecked does not raise Click, so this updates only the view and
                    // sends nothing to the device.
                    rate1.IsChecked = true;
                }
            }
        }

        public void ReportRateChanged(byte speed, byte rate)
        {
            foreach (RadioButton rate1 in this.wpReportRate.Children)
            {
                if (rate1 != null && (int)rate1.Tag == rate)
                {
                    rate1.IsChecked = true;
                }
            }
        }

    }
}
