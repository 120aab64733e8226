/*
 * Provides the settings page for one LED region (index ID) of a device, showing and changing the
 * current profile's LED parameters for that region. The constructor builds one effect button per
 * code in the region's effect list. Loaded wires the audio-visualizer and language handlers, and
 * LanguageChanged fills in localized text. The owning page calls SetEffectButtonState,
 * SetLedParamControllerState and the slider setters to reflect device state. User actions on
 * buttons, sliders, direction buttons and the audio-visualizer controls go back to the device
 * through _currentLed. LedController.IsLedSynced[ID] is shared across devices: btnSynced_Click
 * sets it after copying this region's parameters to the other devices, an effect change clears it,
 * and while it is set brightness and speed changes go to every LED device in Global.AllDevices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using BelteTor;
using CaldeLor.Pages.Keyboard;
using UiLibrary;

namespace CaldeLor.Pages.PageModule
{
	/// <summary>
	/// Interaction logic for PageTgLedRegion.xaml
	/// </summary>
	public partial class PageTgLedRegion : PageLedRegion
	{
        #region construct
        /// <summary>
        /// The page is bound to one device and to one region index (id). That index selects both
        /// _currentLed.RegionList[ID] and _currentProfile.LedParams[ID] throughout the class.
        /// </summary>
        public PageTgLedRegion(MainWindow mainWindow, DeviceBase device, PageLed mainLedPage, int id)
        {
            this.InitializeComponent();
            // InitPage reads _currentLed, _currentDevice and _currentProfile when it builds the
            // effect buttons, so it runs after InitParam has been given the window and device.
            this.InitParam(mainWindow, device);
            this.InitPage(mainLedPage, id);
            // Handlers are attached on Loaded and detached on Unloaded rather than here. A page
            // that is unloaded and reloaded therefore ends up with exactly one subscription per
            // event.
            this.Loaded += new RoutedEventHandler(PageLedRegion_Loaded);
            this.Unloaded += new RoutedEventHandler(PageLedRegion_Unloaded);
        }
        void PageLedRegion_Loaded(object sender, RoutedEventArgs e)
        {
            // Sets the sync button width for the language active when the page loads. Later
            // switches arrive through the Global.LanguageChanged subscription below.
            LanguageChange();
            // The combo box handler is attached only after loading. Its own IsDropDownOpen check
            // still ignores the programmatic SelectedIndex assignment made in LanguageChanged.
            cmbbAvsColor.SelectionChanged += new SelectionChangedEventHandler(CmbbAvsColor_SelectionChanged);
            chkbAvsBg.Checked += new RoutedEventHandler(ChkbAvsBg_CheckChanged);
            chkbAvsBg.Unchecked += new RoutedEventHandler(ChkbAvsBg_CheckChanged);
            // The sync button is enabled only when another device can run this region's active
            // effect; see IsEffectSyncedEnable.
            btnSynced.IsEnabled = IsEffectSyncedEnable();
            // Global.LanguageChanged is a static event. Its subscription would keep this page
            // reachable until it is removed in the Unloaded handler.
            Global.LanguageChanged += new Global.LanguageSelectChangedEvent(LanguageChange);
        }
        void PageLedRegion_Unloaded(object sender, RoutedEventArgs e)
        {
            // Removing a handler with a new delegate instance works because delegates with the
            // same target and method compare equal.
            cmbbAvsColor.SelectionChanged -= new SelectionChangedEventHandler(CmbbAvsColor_SelectionChanged);
            chkbAvsBg.Checked -= new RoutedEventHandler(ChkbAvsBg_CheckChanged);
            chkbAvsBg.Unchecked -= new RoutedEventHandler(ChkbAvsBg_CheckChanged);
            Global.LanguageChanged -= new Global.LanguageSelectChangedEvent(LanguageChange);
        }
        /// <summary>
        /// Adjusts only the sync button width. German and Portuguese get 80 and every other
        /// language gets 65, presumably to fit the localized caption.
        /// </summary>
        private void LanguageChange()
        {
            if (LangLibrary.Language.LangId == LangLibrary.LanguageIndex.German || LangLibrary.Language.LangId == LangLibrary.LanguageIndex.Portuguese)
            {
                this.btnSynced.Width = 80;
            }
            else
            {
                this.btnSynced.Width = 65;
            }
        }
        #endregion

        #region Init
        /// <summary>
        /// Stores the owning LED page and the region index, then rebuilds the effect button panel.
        /// It also gives each direction button an arrow image path in Tag and a dark gray
        /// background (43, 43, 43).
        /// </summary>
        private void InitPage(PageLed mainLedPage, int id)
        {
            _mainLedPage = mainLedPage;
            this.ID = id;
            // Needs ID to be set first, because CreateLedEffectButton indexes RegionList with it.
            CreateLedEffectButton();
            // Bindings declared on the speed slider resolve against this page object.
            this.sliderSpeed.DataContext = this;
            this.btnDrctD2U.Tag = @"/Images/Up.png";
            this.btnDrctD2U.Background = new SolidColorBrush(Color.FromRgb(43, 43, 43));
            this.btnDrctU2D.Tag = @"/Images/Down.png";
            this.btnDrctU2D.Background = new SolidColorBrush(Color.FromRgb(43, 43, 43));
            this.btnDrctL2R.Tag = @"/Images/Right.png";
            this.btnDrctL2R.Background = new SolidColorBrush(Color.FromRgb(43, 43, 43));
            this.btnDrctR2L.Tag = @"/Images/Left.png";
            this.btnDrctR2L.Background = new SolidColorBrush(Color.FromRgb(43, 43, 43));
            this.btnDrctL2M2R.Tag = @"/Images/L2M2R.png";
            this.btnDrctL2M2R.Background = new SolidColorBrush(Color.FromRgb(43, 43, 43));
        }
        #endregion

        #region language change
        /// <summary>
        /// Refreshes every localized string on the page and re-selects the audio-visualizer mode
        /// and background check box from the current profile. The owner calls it, since it is not
        /// wired to Global.LanguageChanged here.
        /// </summary>
        public void LanguageChanged()
        {
            this.Slow = LangLibrary.Language.GetText(LangLibrary.LangKey.Led_Slow);
            this.Normal = LangLibrary.Language.GetText(LangLibrary.LangKey.Led_Normal);
            this.Fast = LangLibrary.Language.GetText(LangLibrary.LangKey.Led_Fast);
            List<LedAsvEffect> avsEffect = new List<LedAsvEffect>();
            List<string> names = new List<string>();
            int index = 0;
            // The cast assumes the region at ID is a TgLedRegion. GetLanguageId on it maps effect
            // codes to language keys for both the combo entries and the button captions.
            TgLedRegion led = _currentLed.RegionList[this.ID] as TgLedRegion;
            // Names are added in AvsEffect order, so a combo index equals a position in that list.
            // Index 2, for example, is the third AvsEffect entry, which is why AvsMode can be used
            // directly as SelectedIndex below.
            foreach (var item in ((ILedTg)(this._currentLed)).AvsEffect)
            {
                var name = LangLibrary.Language.GetText(led.GetLanguageId((byte)item));
                avsEffect.Add(new LedAsvEffect(index, item, name));
                names.Add(name);
                index++;
            }
            this.cmbbAvsColor.ItemsSource = names;

            ProfileLedParam param = _currentProfile.LedParams[this.ID];
            // Setting SelectedIndex here raises SelectionChanged. The handler returns early
            // because the drop-down is closed, so refreshing the text sends nothing to the device.
            this.cmbbAvsColor.SelectedIndex = param.AvsMode;

            this.chkbAvsBg.Content = LangLibrary.Language.GetText(LangLibrary.LangKey.Led_AvsSyncedBg);
            // Setting IsChecked raises Checked or Unchecked when the value changes, and that
            // handler does push the audio-visualizer setting to the device.
            this.chkbAvsBg.IsChecked = param.IsAvsBgSynced;

            foreach (var item in wpContent.Children)
            {
                if (item is LedEffectButton)
                {
                    var btn = item as LedEffectButton;
                    // Tag holds the boxed byte effect code stored by CreateLedEffectButton, so the
                    // unboxing cast to byte matches its type.
                    LangLibrary.LangKey key = led.GetLanguageId((byte)(btn.Tag));
                    btn.Content = LangLibrary.Language.GetText(key);
                }
            }
        }
        #endregion

        #region LedEffect(Mode) Button
        /// <summary>
        /// create led effect (mode) button
        /// </summary>
        private void CreateLedEffectButton()
        {
            // Clears the panel and creates one button per effect code in the region's EffectList,
            // keeping list order.
            TgLedRegion led = _currentLed.RegionList[ID] as TgLedRegion;
            int cnt = 0;
            this.wpContent.Children.Clear();
            foreach (byte effect in led.EffectList)
            {
                // Effect code 18 never gets a button.
                if (effect == 18)
                {
                    continue;
                }
                // Codes of 147 and above are left out unless the device reports
                // IsSupportAudioCustom.
                if (!((TgDeviceBase)(_currentDevice)).IsSupportAudioCustom && effect >= 147)
                {
                    continue;
                }
                LedEffectButton btn = new LedEffectButton();
                btn.Width = 68;
                btn.Height = 70;
                btn.Foreground = new SolidColorBrush(Color.FromRgb(0xff, 0xff, 0xff));
                LangLibrary.LangKey key = led.GetLanguageId(effect);
                btn.Content = LangLibrary.Language.GetText(key);
                btn.VerticalContentAlignment = VerticalAlignment.Bottom;
                btn.Padding = new Thickness(0, 0, 0, 5);
                // Tag carries the effect code as a byte. The click handler, SetEffectButtonState
                // and LanguageChanged all read the code back from here.
                btn.Tag = effect;
                btn.Click += new RoutedEventHandler(btnLedEffect_Click);
                btn.ToolTips = LangLibrary.Language.GetText(LangLibrary.LangKey.Led_UnstorabilityTip);
                // Codes of 128 and above show the tip image, whose tooltip is the
                // Led_UnstorabilityTip text. Lower codes keep the image hidden but still take up
                // its space.
                btn.ShowTipsImage = effect >= 128 ? Visibility.Visible : Visibility.Hidden;
                btn.TipsImage = new BitmapImage(new Uri(Global.ASSEMBLY_RESOURCE(@"/Images/Unstorability_Normal.png")));
                // Image file names come from GetEffcetImage(effect) plus a _Normal or _Pressed
                // suffix under /Images/LedEffect. Each code therefore needs both files in the
                // assembly resources.
                btn.NormalImage = new BitmapImage(new Uri(Global.ASSEMBLY_RESOURCE(string.Format(@"/Images/LedEffect/{0}_Normal.png", led.GetEffcetImage(effect)))));
                btn.PressedImage = new BitmapImage(new Uri(Global.ASSEMBLY_RESOURCE(string.Format(@"/Images/LedEffect/{0}_Pressed.png", led.GetEffcetImage(effect)))));
                if (effect == 18)
                {
                    btn.Visibility = Visibility.Hidden;
                }
                this.wpContent.Children.Add(btn);
                cnt++;
            }
        }
        /// <summary>
        /// check effect synced button state
        /// </summary>
        private bool IsEffectSyncedEnable()
        {
            // Returns true as soon as another device in Global.AllDevices that implements ILed has
            // a region at the same index whose EffectList contains this profile's ActiveEffect.
            // Returns false when no such device exists, including when this device is the only
            // one.
            bool result = false;
            ProfileLedParam param = _currentProfile.LedParams[ID];
            foreach (DeviceBase device in Global.AllDevices)
            {
                // Stops the outer loop once a match has been found inside a previous device's
                // effect list.
                if (result)
                {
                    break;
                }
                // This device is skipped, so its own support for the effect never enables syncing.
                if (device == _currentDevice)
                {
                    continue;
                }
                ILed led = device as ILed;
                if (led != null)
                {
                    // Devices with fewer regions than ID + 1 cannot receive this region's settings
                    // and are ignored.
                    if (ID >= led.RegionList.Count)
                    {
                        continue;
                    }
                    foreach (byte effect in led.RegionList[ID].EffectList)
                    {
                        if (effect == param.ActiveEffect)
                        {
                            result = true;
                            break;
                        }
                    }
                }
            }
            return result;
        }
        #endregion

        #region Control Event
        /// <summary>
        /// Does nothing when the clicked effect is already active. Otherwise it stores the new
        /// effect in the profile and stops LED effects before any device is reconfigured. If the
        /// region was synced, it drops the sync and restores every other LED device to its own
        /// profile. It then raises LedEffectChanged with the region id and new code, and starts
        /// effects again.
        /// </summary>
        private void btnLedEffect_Click(object sender, RoutedEventArgs e)
        {
            // The sender is always one of the buttons built in CreateLedEffectButton, whose Tag
            // holds the byte code.
            byte effect = Convert.ToByte((sender as LedEffectButton).Tag);
            ProfileLedParam param = _currentProfile.LedParams[ID];
            if (effect != param.ActiveEffect)
            {
                param.ActiveEffect = effect;
                LedController.StopLedEffect();
                // A changed effect ends the sync for this region index. The other devices then go
                // back to their own profile settings rather than keeping the copied ones.
                if (LedController.IsLedSynced[ID])
                {
                    LedController.IsLedSynced[ID] = false;
                    foreach (var item in Global.AllDevices)
                    {
                        ILed led = item as ILed;
                        if (led != null && item != _currentDevice)
                        {
                            led.SetLedEffectByProfile(item.sel_profile_id);
                        }
                    }
                }
                // Listeners are notified with param.RegionId, the profile's region id, not the
                // page index ID.
                if (LedEffectChanged != null)
                {
                    LedEffectChanged(param.RegionId, effect);
                }
                // Paired with StopLedEffect above, so effects are restarted on every path through
                // this branch.
                LedController.StartLedEffect();
            }
        }
        /// <summary>
        /// Re-evaluates the sync button when the set of devices or the active effect may have
        /// changed.
        /// </summary>
        public override void SetSyncedButton()
        {
            btnSynced.IsEnabled = IsEffectSyncedEnable();
        }
        public override void SetBrightnessSliderValue(byte level)
        {
            // Scales a 0..255 device level to the slider range and truncates. With Maximum 100,
            // level 128 gives 128 / 255 * 100 = 50.19, shown as 50.
            sliderBrightness.Value = (int)((level / 255.0f) * sliderBrightness.Maximum);
        }
        public override void SetSpeedSliderValue(byte speed)
        {
            // Speed is shown unscaled, so the slider range is in device speed units.
            sliderSpeed.Value = speed;
        }
        public override void SetDirection(byte dirct)
        {
        }
        /// <summary>
        /// Marks the button whose Tag equals effect as active: it is disabled, drawn in the
        /// secondary color, and shows the pressed image in both states so it looks held down. Every
        /// other button is re-enabled with its normal images. Each child of wpContent must be a
        /// LedEffectButton, because the loop casts every child.
        /// </summary>
        public override void SetEffectButtonState(byte effect)
        {
            TgLedRegion led = _currentLed.RegionList[ID] as TgLedRegion;
            int cnt = 0;
            foreach (LedEffectButton btn in wpContent.Children)
            {
                // cnt is the 1-based position of the current button and is used to find its row in
                // the scroll calculation below.
                cnt++;
                byte value = Convert.ToByte(btn.Tag);
                if (effect == value)
                {
                    btn.IsEnabled = false;
                    btn.Foreground = new SolidColorBrush(Global.COLOR_SECONDARY);
                    btn.NormalImage = new BitmapImage(new Uri(Global.ASSEMBLY_RESOURCE(string.Format(@"/Images/LedEffect/{0}_Pressed.png", led.GetEffcetImage(effect)))));
                    btn.PressedImage = new BitmapImage(new Uri(Global.ASSEMBLY_RESOURCE(string.Format(@"/Images/LedEffect/{0}_Pressed.png", led.GetEffcetImage(effect)))));
                    // Rounds up to the row that holds the active button, taking four buttons per
                    // row. Position 10, for example, gives 10 / 4 = 2 with remainder 2, so m = 3.
                    int m = cnt / 4;
                    if ((cnt % 4) != 0)
                    {
                        m++;
                    }
                    if (m > 1)
                    {
                        // While the scroller is not yet laid out (ActualHeight of 100 or less), a
                        // visible height of 250 is assumed.
                        double height = scroller.ActualHeight > 100 ? scroller.ActualHeight : 250;
                        // Scrolls just far enough to bring the active row's bottom edge into view.
                        // With ItemHeight 100, m = 3 and height 250, the offset is 300 - 250 = 50.
                        // Rows that fit, and the first row, scroll back to the top.
                        if (m * wpContent.ItemHeight > height)
                        {
                            scroller.ScrollToVerticalOffset(m * wpContent.ItemHeight - height);
                        }
                        else
                        {
                            scroller.ScrollToVerticalOffset(0);
                        }
                    }
                    else
                    {
                        scroller.ScrollToVerticalOffset(0);
                    }
                }
                else
                {
                    btn.IsEnabled = true;
                    btn.Foreground = new SolidColorBrush(Color.FromRgb(0xff, 0xff, 0xff));
                    btn.NormalImage = new BitmapImage(new Uri(Global.ASSEMBLY_RESOURCE(string.Format(@"/Images/LedEffect/{0}_Normal.png", led.GetEffcetImage(value)))));
                    btn.PressedImage = new BitmapImage(new Uri(Global.ASSEMBLY_RESOURCE(string.Format(@"/Images/LedEffect/{0}_Pressed.png", led.GetEffcetImage(value)))));
                }
                // On custom-LED devices, the keyboard effect page's cvMain canvas is shown only
                // while effect lies in the enum range from SoftCandle to Flame. The check runs
                // once per button but always gives the same result for a given effect.
                if (_currentDevice is ICustomLed)
                {
                    var led2 = _mainLedPage as PageLedWelveren;
                    if (led2 != null)
                    {
                        var pg = led2.frameLedEffect.Content as PageKeyboardLedEffect;
                        if (pg != null)
                        {
                            pg.cvMain.Visibility = effect >= (byte)LedEffectType.SoftCandle && effect <= (byte)LedEffectType.Flame ? Visibility.Visible : Visibility.Hidden;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Every ILedTg device, including this one, has its dynamic params reset. Only the others
        /// that have this region receive a copy of this region's param and reapply their
        /// profile. Devices that are not ILedTg are left untouched.
        /// </summary>
        private void btnSynced_Click(object sender, RoutedEventArgs e)
        {
            foreach (var item in Global.AllDevices)
            {
                ILedTg led = item as ILedTg;
                if (led != null)
                {
                    led.InitLedDynamicParam();
                    // Devices without a region at this index are skipped.
                    if (item != _currentDevice && ID < led.RegionList.Count)
                    {
                        item.CurrentProfile.LedParams[ID].Copy(_currentProfile.LedParams[ID]);
                        led.SetLedEffectByProfile(item.sel_profile_id);
                    }
                }
            }
            // Once set, brightness and speed changes for this index are sent to all LED devices,
            // until btnLedEffect_Click clears the flag.
            LedController.IsLedSynced[ID] = true;
            // The sync button stays disabled until SetSyncedButton or a reload re-evaluates it.
            btnSynced.IsEnabled = false;
            btnTip.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// Snaps near-extreme levels before sending: 0..2 become 0 and 254..255 become 255, so 253
        /// is the highest level passed unchanged. Returns whether the device call succeeded.
        /// </summary>
        public bool LedBrightnessChanged(byte regionId, byte level)
        {
            bool result = false;
            if(level <= 2)
            {
                level = 0;
            }
            else if(level >= 254)
            {
                level = 255;
            }
            // A full-brightness request on a wireless device shows a modal high-energy notice
            // before applying, when that notification flag is on. The level is applied either way.
            if (level == 255 && _currentDevice is IWireless && Global.CheckNotificationFlag(NotificationIndex.HighEnergy))
            {
                WndNoticeMsgBox box = new WndNoticeMsgBox(LangLibrary.Language.GetText(LangLibrary.LangKey.NOTICE_LED_ENERGY), LangLibrary.Language.GetText(LangLibrary.LangKey.NOTICE_LEDENERGY_TITLE), NotificationIndex.HighEnergy);
                box.Owner = _mainWindow;
                box.ShowDialog();
            }

            // When synced, each LED-capable device gets the level for the first profile param
            // whose RegionId matches. The loop stops at the first such device where result is
            // still false. That includes a device that failed and a first device with no matching
            // region. A later device with no match keeps the previous device's result.
            if (LedController.IsLedSynced[ID])
            {
                foreach (var device in Global.AllDevices)
                {
                    if (device.IsSupportLed)
                    {
                        foreach (ProfileLedParam param in device.CurrentProfile.LedParams)
                        {
                            if (param.RegionId == regionId)
                            {
                                result = ((ILed)device).SetLedBrigtness(device.sel_profile, regionId, level);
                                break;
                            }
                        }
                        if (!result)
                            break;
                    }
                }
            }
            else
            {
                // Unsynced changes go only to this device, using its selected profile.
                result = _currentLed.SetLedBrigtness(_currentDevice.sel_profile, regionId, level);
            }
            return result;
        }
        private void sliderBrightness_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Brightness is applied once, on mouse release, rather than on every value change
            // while dragging.
            if (e.LeftButton == MouseButtonState.Released)
            {
                var slider = sender as Slider;
                // Maps the slider value back to 0..255 and truncates. With Maximum 100, value 50
                // gives 50 * 2.55 = 127.5, sent as 127 and then passed unchanged by the clamping
                // in LedBrightnessChanged.
                byte value = (byte)((slider.Value * (255f / sliderBrightness.Maximum)) + 0);
                TgLedRegion region = _currentLed.RegionList[ID];
                // Passes the region's LedId as the region id. The return value is not used here.
                LedBrightnessChanged(region.LedId, value);
            }
        }

        /// <summary>
        /// Re-sends each target's current effect, flag and colors with the new speed, because speed
        /// is applied through SetLedEffect. A target already at that speed is skipped without a
        /// call. Returns whether the last call made succeeded.
        /// </summary>
        public bool LedSpeedChanged(byte regionId, byte speed)
        {
            bool result = false;
            if (LedController.IsLedSynced[ID])
            {
                foreach (var device in Global.AllDevices)
                {
                    if (device.IsSupportLed)
                    {
                        foreach (ProfileLedParam param in device.CurrentProfile.LedParams)
                        {
                            if (regionId == param.RegionId)
                            {
                                // An equal speed breaks without setting result. If this is the
                                // first LED device in the list, result is still false and the
                                // outer loop stops at the check below.
                                if (param == null || param.Speed == speed)
                                    break;
                                result = ((ILed)device).SetLedEffect(param.RegionId, param.ActiveEffect, param.Flag, speed, param.ColorList, true);
                                break;
                            }
                        }
                        if (!result)
                            break;
                    }
                }
            }
            else
            {
                // The unsynced path uses the page's own param at index ID rather than searching by
                // region id.
                ProfileLedParam param = _currentProfile.LedParams[ID];
                if (param != null && param.Speed != speed)
                {
                    result = _currentLed.SetLedEffect(param.RegionId, param.ActiveEffect, param.Flag, speed, param.ColorList, true);
                }
            }
            return result;
        }

        private void sliderSpeed_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Released)
            {
                var slider = sender as Slider;
                // The slider value is truncated to a byte with no scaling, matching
                // SetSpeedSliderValue.
                byte value = (byte)(slider.Value);
                TgLedRegion region = _currentLed.RegionList[ID];
                LedSpeedChanged(region.LedId, value);
            }
        }
        #endregion

        #region Control State
        /// <summary>
        /// Configures the direction, speed, extra-row and brightness controls for the given param's
        /// effect. The L2M2R direction button is collapsed at the start, so only the side-region
        /// Custom case below makes it visible again.
        /// </summary>
        public override void SetLedParamControllerState(ProfileLedParam param)
        {
            this.btnDrctL2M2R.Visibility = Visibility.Collapsed;
            // Horizontal-only effects: Wave, Wireless, and Custom on the side region. Up and down
            // are disabled, and the direction grid appears only if the device allows wave
            // direction adjustment.
            if (param.ActiveEffect == (byte)LedEffectType.Wave
                || param.ActiveEffect == (byte)LedEffectType.Wireless
                || (param.ActiveEffect == (byte)LedEffectType.Custom && param.RegionId == (byte)LedRegionId.LedSide))
            {
                this.btnDrctD2U.IsEnabled = this.btnDrctU2D.IsEnabled = false;
                this.btnDrctL2R.IsEnabled = this.btnDrctR2L.IsEnabled = true;
                if (((TgDeviceBase)(_currentDevice)).IsWaveDirectionAdjust)
                {
                    this.gdDirection.Visibility = Visibility.Visible;
                }
                else
                {
                    this.gdDirection.Visibility = Visibility.Hidden;
                }
                // Highlights the button matching the stored Flag, using the codes from
                // SetDirctionButtonState.
                SetDirctionButtonState(param.Flag);
            }
            else if (param.ActiveEffect == (byte)LedEffectType.WaveUD)
            {
                this.btnDrctD2U.IsEnabled = this.btnDrctU2D.IsEnabled = true;
                this.btnDrctL2R.IsEnabled = this.btnDrctR2L.IsEnabled = false;
                this.gdDirection.Visibility = Visibility.Visible;
                SetDirctionButtonState(param.Flag);
            }
            else
            {
                this.gdDirection.Visibility = Visibility.Hidden;
            }
            // Custom and the four audio-visualizer effects have no speed control.
            if (param.ActiveEffect == (byte)LedEffectType.Custom
                || param.ActiveEffect == (byte)LedEffectType.AsvStream
                || param.ActiveEffect == (byte)LedEffectType.AsvRipple
                || param.ActiveEffect == (byte)LedEffectType.AsvMomentary
                || param.ActiveEffect == (byte)LedEffectType.AsvRhythm)
            {
                gdSpeed.IsEnabled = false;
                if (param.RegionId == (byte)LedRegionId.LedKeys)
                {
                    // For the keys region, row 3 of gdLedParam is 100 high on keyboards and
                    // collapsed on other devices.
                    this.gdLedParam.RowDefinitions[3].Height = _currentDevice is IKeyboard ? new GridLength(100) : new GridLength(0);
                }
                else if (param.RegionId == (byte)LedRegionId.LedSide)
                {
                    // For the side region, the extra row and the first direction column are
                    // collapsed and L2M2R replaces U2D.
                    this.gdLedParam.RowDefinitions[3].Height = new GridLength(0);
                    this.gdDrct.ColumnDefinitions[0].Width = new GridLength(0);
                    this.btnDrctL2M2R.Visibility = Visibility.Visible;
                    this.btnDrctU2D.Visibility = Visibility.Hidden;
                }
            }
            else
            {
                if (_currentDevice is TgKeyboard)
                {
                    // Speed is enabled only for effects in this list, and only when the keyboard
                    // allows speed adjustment at all.
                    if (((TgKeyboard)(_currentDevice)).IsLedSpeedAdjust)
                    {
                        gdSpeed.IsEnabled = param.ActiveEffect == (byte)LedEffectType.Static
                            || param.ActiveEffect == (byte)LedEffectType.Wave
                            || param.ActiveEffect == (byte)LedEffectType.Ripple
                            || param.ActiveEffect == (byte)LedEffectType.Engaging
                            || param.ActiveEffect == (byte)LedEffectType.Breathing
                            || param.ActiveEffect == (byte)LedEffectType.Tide
                            || param.ActiveEffect == (byte)LedEffectType.Neao
                            || param.ActiveEffect == (byte)LedEffectType.Rainbow
                            || param.ActiveEffect == (byte)LedEffectType.Tide
                            || param.ActiveEffect == (byte)LedEffectType.Meteor
                            || param.ActiveEffect == (byte)LedEffectType.SeesawUD
                            || param.ActiveEffect == (byte)LedEffectType.StarryNight
                            || param.ActiveEffect == (byte)LedEffectType.Particle
                            || param.ActiveEffect == (byte)LedEffectType.SeesawLR
                            || param.ActiveEffect == (byte)LedEffectType.Portrait
                            || param.ActiveEffect == (byte)LedEffectType.WaveUD
                            || param.ActiveEffect == (byte)LedEffectType.BackAndForth
                            || param.ActiveEffect == (byte)LedEffectType.TwinkleStar
                            || param.ActiveEffect == (byte)LedEffectType.Ray
                            || param.ActiveEffect == (byte)LedEffectType.SideReverberation
                            || param.ActiveEffect == (byte)LedEffectType.Hurricane
                            || param.ActiveEffect == (byte)LedEffectType.Type_C
                            || param.ActiveEffect == (byte)LedEffectType.Type_D
                            || param.ActiveEffect == (byte)LedEffectType.SoftLighting
                            || param.ActiveEffect == (byte)LedEffectType.Spiral
                            || param.ActiveEffect == (byte)LedEffectType.MemeRef
                            || param.ActiveEffect == (byte)LedEffectType.StaticSingleColor;
                        // Wave, Neao and Drop are then decided by their own device flags, which
                        // override the list result. Drop gets speed control only through
                        // IsRainDropSpeedAdjust.
                        if (param.ActiveEffect == (byte)LedEffectType.Wave)
                        {
                            if (!((TgKeyboard)(_currentDevice)).IsWaveSpeedAdjust)
                            {
                                gdSpeed.IsEnabled = false;
                            }
                            else
                            {
                                gdSpeed.IsEnabled = true;
                            }
                        }
                        else if (param.ActiveEffect == (byte)LedEffectType.Neao)
                        {
                            if (!((TgKeyboard)(_currentDevice)).IsNeaoSpeedAdjust)
                            {
                                gdSpeed.IsEnabled = false;
                            }
                            else
                            {
                                gdSpeed.IsEnabled = true;
                            }
                        }
                        else if (param.ActiveEffect == (byte)LedEffectType.Drop)
                        {
                            if (!((TgKeyboard)(_currentDevice)).IsRainDropSpeedAdjust)
                            {
                                gdSpeed.IsEnabled = false;
                            }
                            else
                            {
                                gdSpeed.IsEnabled = true;
                            }
                        }
                    }
                    else
                    {
                        gdSpeed.IsEnabled = false;
                    }
                    // Publishes the keyboard's speed state globally. This assignment is reached
                    // only for TgKeyboard devices.
                    Global.IsNoSpeedLed = !gdSpeed.IsEnabled;
                }
                else if (_currentDevice is TgMouse)
                {
                    // Mice use the same effect list except StaticSingleColor and have no
                    // per-device speed flags. Other device types keep the previous gdSpeed state.
                    gdSpeed.IsEnabled = param.ActiveEffect == (byte)LedEffectType.Static
                        || param.ActiveEffect == (byte)LedEffectType.Wave
                        || param.ActiveEffect == (byte)LedEffectType.Ripple
                        || param.ActiveEffect == (byte)LedEffectType.Engaging
                        || param.ActiveEffect == (byte)LedEffectType.Breathing
                        || param.ActiveEffect == (byte)LedEffectType.Tide
                        || param.ActiveEffect == (byte)LedEffectType.Neao
                        || param.ActiveEffect == (byte)LedEffectType.Rainbow
                        || param.ActiveEffect == (byte)LedEffectType.Tide
                        || param.ActiveEffect == (byte)LedEffectType.Meteor
                        || param.ActiveEffect == (byte)LedEffectType.SeesawUD
                        || param.ActiveEffect == (byte)LedEffectType.StarryNight
                        || param.ActiveEffect == (byte)LedEffectType.Particle
                        || param.ActiveEffect == (byte)LedEffectType.SeesawLR
                        || param.ActiveEffect == (byte)LedEffectType.Portrait
                        || param.ActiveEffect == (byte)LedEffectType.WaveUD
                        || param.ActiveEffect == (byte)LedEffectType.BackAndForth
                        || param.ActiveEffect == (byte)LedEffectType.TwinkleStar
                        || param.ActiveEffect == (byte)LedEffectType.Ray
                        || param.ActiveEffect == (byte)LedEffectType.SideReverberation
                        || param.ActiveEffect == (byte)LedEffectType.Hurricane
                        || param.ActiveEffect == (byte)LedEffectType.Type_C
                        || param.ActiveEffect == (byte)LedEffectType.Type_D
                        || param.ActiveEffect == (byte)LedEffectType.SoftLighting
                        || param.ActiveEffect == (byte)LedEffectType.Spiral
                        || param.ActiveEffect == (byte)LedEffectType.MemeRef;
                }
                this.gdLedParam.RowDefinitions[3].Height = new GridLength(0);
                // A stored speed of 0 is shown as 2, but only the slider is changed, not the
                // profile.
                if (param.Speed == 0)
                {
                    sliderSpeed.Value = 2;
                }
                else
                {
                    sliderSpeed.Value = param.Speed;
                }
            }
            // Effect code 0 disables the brightness slider. The slider value is still updated with
            // the same scaling as SetBrightnessSliderValue.
            this.sliderBrightness.IsEnabled = param.ActiveEffect == 0 ? false : true;
            this.sliderBrightness.Value = (int)((param.Brightness / 255f) * sliderBrightness.Maximum);
        }
        /// <summary>
        /// Gives one direction button a 1-pixel theme-colored border and resets the others to no
        /// border. Flags 1, 2, 3, 4 and 7 select L2R, R2L, U2D, D2U and L2M2R, matching the codes
        /// the click handlers send. Any other flag highlights L2R.
        /// </summary>
        private void SetDirctionButtonState(byte flag)
        {
            if (flag == 1)
            {
                this.btnDrctL2R.BorderBrush = new SolidColorBrush(Global.COLOR_THEME);
                this.btnDrctL2R.BorderThickness = new Thickness(1);
                this.btnDrctR2L.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);
                this.btnDrctR2L.BorderThickness = new Thickness(0);
                this.btnDrctU2D.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);
                this.btnDrctU2D.BorderThickness = new Thickness(0);
                this.btnDrctD2U.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);
                this.btnDrctD2U.BorderThickness = new Thickness(0);
                this.btnDrctL2M2R.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);
                this.btnDrctL2M2R.BorderThickness = new Thickness(0);
            }
            else if (flag == 2)
            {
                this.btnDrctR2L.BorderBrush = new SolidColorBrush(Global.COLOR_THEME);
                this.btnDrctR2L.BorderThickness = new Thickness(1);
                this.btnDrctL2R.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);
                this.btnDrctL2R.BorderThickness = new Thickness(0);
                this.btnDrctU2D.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);
                this.btnDrctU2D.BorderThickness = new Thickness(0);
                this.btnDrctD2U.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);
                this.btnDrctD2U.BorderThickness = new Thickness(0);
                this.btnDrctL2M2R.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);
                this.btnDrctL2M2R.BorderThickness = new Thickness(0);
            }
            else if (flag == 3)
            {
                this.btnDrctL2R.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);
                this.btnDrctL2R.BorderThickness = new Thickness(0);
                this.btnDrctR2L.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);
                this.btnDrctR2L.BorderThickness = new Thickness(0);
                this.btnDrctU2D.BorderBrush = new SolidColorBrush(Global.COLOR_THEME);
                this.btnDrctU2D.BorderThickness = new Thickness(1);
                this.btnDrctD2U.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);
                this.btnDrctD2U.BorderThickness = new Thickness(0);
                this.btnDrctL2M2R.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);
                this.btnDrctL2M2R.BorderThickness = new Thickness(0);
            }
            else if (flag == 4)
            {
                this.btnDrctL2R.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);
                this.btnDrctL2R.BorderThickness = new Thickness(0);
                this.btnDrctR2L.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);
                this.btnDrctR2L.BorderThickness = new Thickness(0);
                this.btnDrctD2U.BorderBrush = new SolidColorBrush(Global.COLOR_THEME);
                this.btnDrctD2U.BorderThickness = new Thickness(1);
                this.btnDrctU2D.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);
                this.btnDrctU2D.BorderThickness = new Thickness(0);
                this.btnDrctL2M2R.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);
                this.btnDrctL2M2R.BorderThickness = new Thickness(0);
            }
            else if (flag == 7)
            {
                this.btnDrctL2R.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);
                this.btnDrctL2R.BorderThickness = new Thickness(0);
                this.btnDrctR2L.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);
                this.btnDrctR2L.BorderThickness = new Thickness(0);
                this.btnDrctD2U.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);
                this.btnDrctD2U.BorderThickness = new Thickness(0);
                this.btnDrctU2D.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);
                this.btnDrctU2D.BorderThickness = new Thickness(0);
                this.btnDrctL2M2R.BorderBrush = new SolidColorBrush(Global.COLOR_THEME);
                this.btnDrctL2M2R.BorderThickness = new Thickness(1);
            }
            else
            {
                this.btnDrctL2R.BorderBrush = new SolidColorBrush(Global.COLOR_THEME);
                this.btnDrctL2R.BorderThickness = new Thickness(1);
                this.btnDrctR2L.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);
                this.btnDrctR2L.BorderThickness = new Thickness(0);
                this.btnDrctU2D.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);
                this.btnDrctU2D.BorderThickness = new Thickness(0);
                this.btnDrctD2U.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);
                this.btnDrctD2U.BorderThickness = new Thickness(0);
                this.btnDrctL2M2R.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);
                this.btnDrctL2M2R.BorderThickness = new Thickness(0);
            }
        }
        /// <summary>
        /// Sends the current effect, speed and colors with the new direction flag, only when it
        /// differs from the stored Flag. The highlight changes only if the device call returns
        /// true.
        /// </summary>
        private void SetLedDirection(byte direction)
        {
            ProfileLedParam param = _currentProfile.LedParams[ID];
            if (param != null && param.Flag != direction)
            {
                if (_currentLed.SetLedEffect(param.RegionId, param.ActiveEffect, direction, param.Speed, param.ColorList, true))
                {
                    SetDirctionButtonState(direction);
                }
            }
        }
        private void btnDrctD2U_Click(object sender, RoutedEventArgs e)
        {
            SetLedDirection(4);
        }
        private void btnDrctU2D_Click(object sender, RoutedEventArgs e)
        {
            SetLedDirection(3);
        }
        private void btnDrctR2L_Click(object sender, RoutedEventArgs e)
        {
            SetLedDirection(2);
        }
        private void btnDrctL2R_Click(object sender, RoutedEventArgs e)
        {
            SetLedDirection(1);
        }
        private void btnDrctL2M2R_Click(object sender, RoutedEventArgs e)
        {
            SetLedDirection(7);
        }
        private void ChkbAvsBg_CheckChanged(object sender, RoutedEventArgs e)
        {
            // Sends the stored AvsMode together with the new checked state. Setting IsChecked in
            // code, as LanguageChanged does, reaches this handler too when the value changes.
            var ckb = sender as CheckBox;
            ProfileLedParam param = _currentProfile.LedParams[ID];
            ((ILedTg)(this._currentLed)).SetAudiovisualizerParam(_currentProfile.ID, this.ID, param.AvsMode, ckb.IsChecked == true);
        }
        private void CmbbAvsColor_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var cmbb = sender as ComboBox;
            // Only selections made by the user through the open drop-down are applied.
            // Programmatic SelectedIndex changes return here without touching the device.
            if(!cmbb.IsDropDownOpen)
            {
                return;
            }
            int value = cmbb.SelectedIndex;
            // SelectedIndex is -1 when nothing is selected, for example right after ItemsSource is
            // replaced.
            if (value < 0)
            {
                return;
            }
            ProfileLedParam param = _currentProfile.LedParams[ID];
            // The mode is applied only while the active effect is Custom or one of the four
            // audio-visualizer effects, the same set for which SetLedParamControllerState disables
            // speed.
            if (param.ActiveEffect != (byte)LedEffectType.Custom
                && param.ActiveEffect != (byte)LedEffectType.AsvStream
                && param.ActiveEffect != (byte)LedEffectType.AsvRipple
                && param.ActiveEffect != (byte)LedEffectType.AsvMomentary
                && param.ActiveEffect != (byte)LedEffectType.AsvRhythm)
            {
                return;
            }
            ((ILedTg)(this._currentLed)).SetAudiovisualizerParam(_currentProfile.ID, this.ID, (byte)value, param.IsAvsBgSynced);
            // After the mode changes, whichever owning page type is present refreshes its custom
            // color controls. Other page types, or no owning page, are left alone.
            if (_mainLedPage != null && _mainLedPage is PageLedWelveren)
            {
                ((PageLedWelveren)(_mainLedPage)).SetCustomColorController();
            }
            else if (_mainLedPage != null && _mainLedPage is PageLedAlexsa)
            {
                ((PageLedAlexsa)(_mainLedPage)).SetCustomColorController();
            }
            else if (_mainLedPage != null && _mainLedPage is PageLedJm)
            {
                ((PageLedJm)(_mainLedPage)).SetCustomColorController();
            }
        }
        #endregion

    }
}
