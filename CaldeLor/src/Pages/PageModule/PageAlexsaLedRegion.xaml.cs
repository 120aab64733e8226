/*
 * Drives the settings panel for one lighting zone, selected by ID, of the current device: it
 * builds one effect button per supported effect code, fills the color list, and turns slider,
 * direction and color input into calls on _currentLed or into the LedEffectChanged event. State is
 * shared through members of the base page (_currentProfile, _currentLed, _currentDevice, ID) and
 * through the static LedController.IsLedSynced flags, one per zone index. When that flag is set,
 * brightness and speed changes go to every LED-capable device. The sync button copies this zone's
 * profile entry to all other LED devices, and choosing a new effect clears the flag. Outside code
 * pushes profile state back in through the override methods (SetEffectButtonState,
 * SetLedParamControllerState and the slider setters).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BelteTor;
using LangLibrary;

namespace CaldeLor.Pages.PageModule
{
    /// <summary>
    /// PageAlexsaLedRegion.xaml 的交互逻辑
    /// </summary>
    public partial class PageAlexsaLedRegion : PageLedRegion
    {
        // 定义颜色值
        private List<byte> _redColor = new List<byte> { 255, 0, 0 };
        /// <summary>
        /// Each list is an RGB triple. Their order (red, green, yellow, blue, purple, aqua, white)
        /// must match the combo box item order in LanguageChanged, the index mapping in
        /// GetColorIndex and the branches in cmbbColorMode_SelectionChanged, because all three
        /// treat the list index as the color.
        /// </summary>
        private List<byte> _greenColor = new List<byte> { 0, 255, 0 };
        private List<byte> _yellowColor = new List<byte> { 255, 255, 0 };
        private List<byte> _blueColor = new List<byte> { 0, 0, 255 };
        private List<byte> _purpleColor = new List<byte> { 255, 0, 255 };
        private List<byte> _aquaColor = new List<byte> { 0, 255, 255 };
        private List<byte> _whiteColor = new List<byte> { 255, 255, 255 };

        public PageAlexsaLedRegion(MainWindow mainWindow, BelteTor.DeviceBase device, PageLed mainLedPage, int id)
        {
            InitializeComponent();
            // InitPage sets ID before CreateLedEffectButton reads _currentLed.RegionList[ID], so
            // the zone index is in place before any button is built.
            InitParam(mainWindow, device);
            InitPage(mainLedPage, id);
            this.Loaded += PageLedRegion_Loaded;
            this.Unloaded += PageLedRegion_Unloaded;
        }

        private void PageLedRegion_Loaded(object sender, RoutedEventArgs e)
        {
            // Re-evaluated on every Loaded so the sync button reflects the set of devices present
            // when the page is shown.
            btnSynced.IsEnabled = IsEffectSyncedEnable();
        }

        private void PageLedRegion_Unloaded(object sender, RoutedEventArgs e) 
        { 
        }

        private void InitPage(PageLed mainLedPage, int id)
        {
            _mainLedPage = mainLedPage;
            ID = id;

            CreateLedEffectButton();
            sliderSpeed.DataContext = this;
             // Each direction button's Tag holds an image path string, and all four get the same
             // dark gray background brush.
             btnDrctD2U.Tag = "/Images/Up.png";
             btnDrctD2U.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(0x2b, 0x2b, 0x2b));
             btnDrctU2D.Tag = "/Images/Down.png";
             btnDrctU2D.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(0x2b, 0x2b, 0x2b));
             btnDrctL2R.Tag = "/Images/Right.png";
             btnDrctL2R.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(0x2b, 0x2b, 0x2b));
             btnDrctR2L.Tag = "/Images/Left.png";
             btnDrctR2L.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(0x2b, 0x2b, 0x2b));
    
        }

        public void LanguageChanged()
        {

            // Replacing ItemsSource below resets the selection, so the current index is saved here
            // and restored afterwards.
            int tempSelectedIndex = cmbbColorMode.SelectedIndex;
            List<string> colorSaveLis = new List<string>();
            colorSaveLis.Add(LangLibrary.Language.GetText(LangKey.Alexsa_Red));
            colorSaveLis.Add(LangLibrary.Language.GetText(LangKey.Alexsa_Green));
            colorSaveLis.Add(LangLibrary.Language.GetText(LangKey.Alexsa_Yellow));
            colorSaveLis.Add(LangLibrary.Language.GetText(LangKey.Alexsa_Blue));
            colorSaveLis.Add(LangLibrary.Language.GetText(LangKey.Alexsa_Purple));
            colorSaveLis.Add(LangLibrary.Language.GetText(LangKey.Alexsa_Aqua));
            colorSaveLis.Add(LangLibrary.Language.GetText(LangKey.Alexsa_White));
            // The resulting SelectionChanged does not alter the profile, because the handler acts
            // only while the drop-down is open.
            cmbbColorMode.ItemsSource = colorSaveLis;
    

            if (tempSelectedIndex != -1)
            {
                // A previous selection wins over the profile; only the first fill, when nothing is
                // selected yet, derives the index from the stored color.
                cmbbColorMode.SelectedIndex = tempSelectedIndex;
            }
            else
            {
                // 计算颜色按键为哪一种按键;
                cmbbColorMode.SelectedIndex = GetColorIndex();
            }

            TgLedRegion info = _currentLed.RegionList[ID];

            // Only the labels are refreshed. Each button's Tag still holds its effect code from
            // CreateLedEffectButton, which is used to look up the localized name again.
            foreach (var item in wpContent.Children)
            {
                if (item is UiLibrary.LedEffectButton)
                {
                    UiLibrary.LedEffectButton btn = item as UiLibrary.LedEffectButton;
                    LangKey langId = info.GetLanguageId((byte)btn.Tag);
                    btn.Content = LangLibrary.Language.GetText(langId);
                }
            }
        }

        // 获取哪一种颜色;
        private int GetColorIndex()
        {
            // Index 0 (red) is also the result when the profile, its entry at ID or its color list
            // is missing, or when the stored color matches none of the seven triples. For example,
            // stored {255,255,0} matches yellow and returns 2, while {10,20,30} falls through and
            // returns 0.
            int colorIndex = 0;
            if (_currentProfile != null && _currentProfile.LedParams != null && _currentProfile.LedParams.Count > ID)
            {
                List<byte> currentLedParamColorList = _currentProfile.LedParams[ID].ColorList;
                // SequenceEqual also compares length, so a list with more than three bytes never
                // matches even if its first three do.
                if (currentLedParamColorList.Count >= 3)
                {
                    if (currentLedParamColorList.SequenceEqual(_redColor))
                    {
                        colorIndex = 0;
                    }
                    else if (currentLedParamColorList.SequenceEqual(_greenColor))
                    {
                        colorIndex = 1;
                    }
                    else if (currentLedParamColorList.SequenceEqual(_yellowColor))
                    {
                        colorIndex = 2;
                    }
                    else if (currentLedParamColorList.SequenceEqual(_blueColor))
                    {
                        colorIndex = 3;
                    }
                    else if (currentLedParamColorList.SequenceEqual(_purpleColor))
                    {
                        colorIndex = 4;
                    }
                    else if (currentLedParamColorList.SequenceEqual(_aquaColor))
                    {
                        colorIndex = 5;
                    }
                    else if (currentLedParamColorList.SequenceEqual(_whiteColor))
                    {
                        colorIndex = 6;
                    }
                }
            }
            return colorIndex;
        }

        private void CreateLedEffectButton()
        {

            TgLedRegion info = _currentLed.RegionList[ID];
            int number = 0;
            // Clearing first lets a rebuild replace the old buttons instead of appending
            // duplicates.
            wpContent.Children.Clear();

            foreach (var item in info.EffectList)
            {
                // Every effect code in the zone's list gets a button except exactly 18.
                if(item < 18 || item >= 19)
                {
                    UiLibrary.LedEffectButton btn = new UiLibrary.LedEffectButton();
                    btn.Width = 68;
                    btn.Height = 70;
                    btn.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(0xff, 0xff, 0xff));
                    LangKey langId = info.GetLanguageId(item);
                    btn.Content = LangLibrary.Language.GetText(langId);
                    btn.VerticalContentAlignment = System.Windows.VerticalAlignment.Bottom;
                    btn.Padding = new System.Windows.Thickness(0, 0, 0, 5);
                    // The effect code is stored in Tag. The click handler and SetEffectButtonState
                    // read it back to know which effect a button stands for.
                    btn.Tag = item;
                    btn.Click += btnLedEffect_Click;
                    btn.ToolTips = LangLibrary.Language.GetText(LangKey.Tips_Skin_Unstorability);
                    // Every button carries the same tooltip text, but the tips image is only
                    // visible for effect codes of 128 and above.
                    btn.ShowTipsImage = item >= 128 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
                    btn.TipsImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(Global.ASSEMBLY_RESOURCE("/Images/Unstorability_Normal.png")));
                    btn.NormalImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(Global.ASSEMBLY_RESOURCE(string.Format("/Images/LedEffect/{0}_Normal.png", info.GetEffcetImage(item)))));
                    btn.PressedImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(Global.ASSEMBLY_RESOURCE(string.Format("/Images/LedEffect/{0}_Pressed.png", info.GetEffcetImage(item)))));

                    wpContent.Children.Add(btn);
                    ++number;
                }
        
            }
        }

        private bool IsEffectSyncedEnable()
        {
            // Returns true as soon as any other LED device has a zone at the same index whose
            // effect list contains this zone's active effect. Devices with fewer zones than ID+1
            // are skipped, and if no other device qualifies the result is false.
            bool ret = false;
            // Reads the profile entry at ID directly, so _currentProfile.LedParams must have at
            // least ID+1 entries.
            ProfileLedParam currentProfileLedParam = _currentProfile.LedParams[ID];
            foreach (var device in Global.AllDevices)
            {
                if (ret)
                    break;
                if (device != _currentDevice && device is ILed led)
                {
                    if (ID >= led.RegionList.Count)
                        continue;

                    foreach (var item in led.RegionList[ID].EffectList)
                    {
                        if (item == currentProfileLedParam.ActiveEffect)
                        {
                            ret = true;
                            break;
                        }
                    }
                }
            }

            return ret;
        }

        private void btnLedEffect_Click(object sender, RoutedEventArgs e)
        {
            byte effectCode = Convert.ToByte((sender as UiLibrary.LedEffectButton).Tag);
            ProfileLedParam profileLedParam = _currentProfile.LedParams[ID];
            // Clicking the already active effect does nothing. Its button is normally disabled by
            // SetEffectButtonState anyway.
            if (effectCode != profileLedParam.ActiveEffect)
            {
                profileLedParam.ActiveEffect = effectCode;
                // The running effect is stopped before the profile and the other devices change,
                // and it is restarted only after listeners have been told, so it never runs
                // against a half-updated state.
                LedController.StopLedEffect();

                // Picking a new effect ends synced mode for this zone. Each other LED device then
                // re-applies its own selected profile, which drops the settings that were copied
                // to it.
                if (LedController.IsLedSynced[ID])
                {
                    LedController.IsLedSynced[ID] = false;
                    foreach (var device in Global.AllDevices)
                    {
                        if (device is ILed led)
                        {
                            if (device != _currentDevice)
                                led.SetLedEffectByProfile(device.sel_profile_id);
                        }
                    }
                }

                // The region id from the profile entry, not ID, is passed to listeners along with
                // the new code.
                if (LedEffectChanged != null)
                    LedEffectChanged(profileLedParam.RegionId, effectCode);

                LedController.StartLedEffect();
            }
        }

        public override void SetSyncedButton()
        {
            btnSynced.IsEnabled = IsEffectSyncedEnable();
        }

        public override void SetBrightnessSliderValue(byte level)
        {
            sliderBrightness.Value = level;
        }

        public override void SetSpeedSliderValue(byte speed)
        {
            sliderSpeed.Value = speed;
        }

        public override void SetDirection(byte dirct)
        {
        }

        public override void SetEffectButtonState(byte effect)
        {
            // index is 1-based, counting buttons up to and including the current one, and is used
            // only to find the selected button's row.
            int index = 0;
            TgLedRegion info = _currentLed.RegionList[ID];
            // Every child of wpContent is cast to LedEffectButton, which holds because
            // CreateLedEffectButton adds nothing else.
            foreach (UiLibrary.LedEffectButton btn in wpContent.Children)
            {
                ++index;
                byte code = Convert.ToByte(btn.Tag);

                if(effect == code)
                {
                    // The active effect's button is disabled, recolored and shown with its pressed
                    // image in both states, so it looks selected and cannot be clicked again.
                    btn.IsEnabled = false;
                    btn.Foreground = new System.Windows.Media.SolidColorBrush(Global.COLOR_SECONDARY);
                    btn.NormalImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(Global.ASSEMBLY_RESOURCE(string.Format("/Images/LedEffect/{0}_Pressed.png", info.GetEffcetImage(effect)))));
                    btn.PressedImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(Global.ASSEMBLY_RESOURCE(string.Format("/Images/LedEffect/{0}_Pressed.png", info.GetEffcetImage(effect)))));
                    // The row is worked out as ceil(index / 4), which assumes four buttons per
                    // row.
                    int rowCount = (index / 4);
                    if(index % 4 != 0)
                    {
                        ++rowCount;
                    }
                    if(rowCount > 1)
                    {
                        // Before layout ActualHeight may be 100 or less, so 250 is used as the
                        // visible height in that case. Example: the 9th button gives 3 rows and
                        // 3*74 = 222. With a 150 high viewer the offset is 222-150 = 72. With the
                        // 250 fallback it is 0, because 222 does not exceed 250.
                        double showPanelHeight = scroller.ActualHeight > 100 ? scroller.ActualHeight : 250;
                        double contentHeight = rowCount * (wpContent.ItemHeight);
                        if (contentHeight > showPanelHeight)
                            scroller.ScrollToVerticalOffset(contentHeight - showPanelHeight);
                        else
                            scroller.ScrollToVerticalOffset(0);
                    }
                    else
                    {
                        scroller.ScrollToVerticalOffset(0);
                    }
                }
                else
                {
                    // All other buttons get back their enabled state, white text and normal image,
                    // which clears any earlier selection.
                    btn.IsEnabled = true;
                    btn.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(0xff, 0xff, 0xff));
                    btn.NormalImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(Global.ASSEMBLY_RESOURCE(string.Format("/Images/LedEffect/{0}_Normal.png", info.GetEffcetImage(code)))));
                    btn.PressedImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(Global.ASSEMBLY_RESOURCE(string.Format("/Images/LedEffect/{0}_Pressed.png", info.GetEffcetImage(code)))));
                }
            }
        }

        #region === 同步按钮 ===

        private void btnSynced_Click(object sender, RoutedEventArgs e)
        {
            // Only LED devices other than this one that have region ID are changed. Their profile
            // entry at ID is overwritten with this zone's entry and then applied through that
            // device's selected profile.
            foreach (var device in Global.AllDevices)
            {
                if (device is ILed led)
                {
                    if (_currentDevice != device && ID < led.RegionList.Count)
                    {
                        device.CurrentProfile.LedParams[ID].Copy(_currentProfile.LedParams[ID]);
                        led.SetLedEffectByProfile(device.sel_profile_id);
                    }
                }
            }

            // Setting the flag switches brightness and speed changes for this zone into all-device
            // mode until a new effect is chosen.
            LedController.IsLedSynced[ID] = true;
            btnSynced.IsEnabled = false;
            btnTip.Visibility = System.Windows.Visibility.Hidden;
        }

        #endregion

        #region === 亮度控制 ===

        public bool LedBrightnessChanged(byte regionId, byte level)
        {
            bool ret = false;
            // Values above 5 are clamped to the slider maximum; 0 to 5 pass through unchanged.
            if (level > 5)
                level = 5;

            // In synced mode, every LED-capable device whose current profile has an entry with the
            // same region id gets the call, using that device's selected profile. ret carries over
            // from one device to the next. The first false result ends the loop, and so does a
            // device with no matching entry while ret is still false.
            if (LedController.IsLedSynced[ID])
            {
                foreach (var device in Global.AllDevices)
                {
                    if (device.IsSupportLed)
                    {
                        foreach (var paramItem in device.CurrentProfile.LedParams)
                        {
                            if (paramItem.RegionId == regionId)
                            {
                                // The call is made through the loop device's own LED interface,
                                // with the profile argument taken from the loop device.
                                ret = ((ILed)device).SetLedBrigtness(device.sel_profile, regionId, level);
                                break;
                            }
                        }

                        if (!ret)
                            break;
                    }
                }
            }
            else
            {
                // Outside synced mode only this device's selected profile is changed.
                ret = _currentLed.SetLedBrigtness(_currentDevice.sel_profile, regionId, level);
            }

            return ret;
        }

        private void sliderBrightness_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Changes are sent only on mouse release. Value changes made by keyboard or by
            // SetBrightnessSliderValue send nothing.
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Released)
            {
                Slider sld = sender as Slider;
          
                // The zone's LedId from RegionList is passed as the region id, which the loops
                // compare against each profile entry's RegionId.
                LedBrightnessChanged(
                    _currentLed.RegionList[ID].LedId,
                    (byte)sld.Value);
            }
        }

        #endregion

        #region === 速度控制 ===

        public bool LedSpeedChanged(byte regionId, byte speed)
        {
            bool ret = false;

            // As with brightness, the synced path goes through each LED device's current profile,
            // and the first device that yields no successful call ends the loop.
            if (LedController.IsLedSynced[ID])
            {
                foreach (var device in Global.AllDevices)
                {
                    if (device.IsSupportLed)
                    {
                        foreach (var paramItem in device.CurrentProfile.LedParams)
                        {
                            if (regionId == paramItem.RegionId)
                            {
                                // An unchanged speed skips the call and leaves ret as it was. If
                                // that happens on the first matching device, ret is still false
                                // and the outer loop stops.
                                if (paramItem == null || paramItem.Speed == speed)
                                    break;

                                // Speed has no call of its own, so the whole effect is re-sent
                                // with the entry's effect, its Flag as the direction, its colors
                                // and only the speed replaced.
                                ret = ((ILed)device).SetLedEffect(
                                    paramItem.RegionId,
                                    paramItem.ActiveEffect,
                                    paramItem.Flag,
                                    speed,
                                    paramItem.ColorList, 
                                    true);
                                break;
                            }
                        }

                        if (!ret)
                            break;
                    }
                }
            }
            else
            {
                ProfileLedParam param = _currentProfile.LedParams[ID];
                // A speed equal to the stored one sends nothing and the method returns false.
                if (param != null && param.Speed != speed)
                {
                    ret = _currentLed.SetLedEffect(
                        param.RegionId,
                        param.ActiveEffect,
                        param.Flag,
                        speed, 
                        param.ColorList, 
                        true);
                }
            }

            return ret;
        }

        private void sliderSpeed_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Released)
            {
                Slider sld = sender as Slider;
                LedSpeedChanged(
                    _currentLed.RegionList[ID].LedId,
                    (byte)sld.Value);
            }
        }

        #endregion

        #region === 控制器状态 ===

        public override void SetLedParamControllerState(ProfileLedParam param)
        {
            // Only effect code 5 shows the direction buttons. They are re-enabled and highlighted
            // from the stored Flag each time this runs.
            if (param.ActiveEffect == 5)
            {
                btnDrctD2U.IsEnabled = btnDrctU2D.IsEnabled = btnDrctL2R.IsEnabled = btnDrctR2L.IsEnabled = true;
                gdDirection.Visibility = System.Windows.Visibility.Visible;
                SetDirctionButtonState(param.Flag);
            }
            else
            {
                gdDirection.Visibility = System.Windows.Visibility.Hidden;
            }

            // Speed is enabled only for the listed effect codes. Its value is still written below
            // for every effect, so a disabled slider shows the stored speed.
            gdSpeed.IsEnabled = param.ActiveEffect == 0x02 || param.ActiveEffect == 0x05 ||
                                param.ActiveEffect == 0x06 || param.ActiveEffect == 0x0B ||
                                param.ActiveEffect == 0x04 || param.ActiveEffect == 0x09 ||
                                param.ActiveEffect == 0x0A || param.ActiveEffect == 0x03 ||
                                param.ActiveEffect == 0x13 || param.ActiveEffect == 0x0a ||
                                param.ActiveEffect == 0x14 || param.ActiveEffect == 0x15 ||
                                param.ActiveEffect == 0x16;
            sliderSpeed.Value = param.Speed;

            // Brightness is adjustable only for effect code 1.
            sliderBrightness.IsEnabled = param.ActiveEffect == 0x01;
            sliderBrightness.Value = param.Brightness;

            double height = param.ActiveEffect == 0x01 ? 50 : 0;
            // For every other effect the brightness row's height is set to 0, which hides it
            // completely instead of leaving an empty 50 pixel gap.
            gdLedParam.RowDefinitions[1].Height = new System.Windows.GridLength(height, System.Windows.GridUnitType.Pixel);
        }

        private void SetDirctionButtonState(byte flag)
        {
            // Flag values 0 to 3 highlight L2R, R2L, U2D and D2U, matching the values the click
            // handlers send. Any other value falls back to the same look as 0. The chosen button
            // gets a theme-colored 1 pixel border and the others get none.
            switch (flag)
            {
            case 0x00:
                btnDrctL2R.BorderBrush = new System.Windows.Media.SolidColorBrush(Global.COLOR_THEME);
                btnDrctL2R.BorderThickness = new System.Windows.Thickness(1);
                  btnDrctR2L.BorderBrush = new System.Windows.Media.SolidColorBrush(Global.COLOR_SECONDARY);
                btnDrctR2L.BorderThickness = new System.Windows.Thickness(0);
                btnDrctU2D.BorderBrush = new System.Windows.Media.SolidColorBrush(Global.COLOR_SECONDARY);
                btnDrctU2D.BorderThickness = new System.Windows.Thickness(0);
                btnDrctD2U.BorderBrush = new System.Windows.Media.SolidColorBrush(Global.COLOR_SECONDARY);
                btnDrctD2U.BorderThickness = new System.Windows.Thickness(0);
                break;

            case 0x01:
                btnDrctR2L.BorderBrush = new System.Windows.Media.SolidColorBrush(Global.COLOR_THEME);
                btnDrctR2L.BorderThickness = new System.Windows.Thickness(1);
                btnDrctL2R.BorderBrush = new System.Windows.Media.SolidColorBrush(Global.COLOR_SECONDARY);
                btnDrctL2R.BorderThickness = new System.Windows.Thickness(0);
                btnDrctU2D.BorderBrush = new System.Windows.Media.SolidColorBrush(Global.COLOR_SECONDARY);
                btnDrctU2D.BorderThickness = new System.Windows.Thickness(0);
                btnDrctD2U.BorderBrush = new System.Windows.Media.SolidColorBrush(Global.COLOR_SECONDARY);
                btnDrctD2U.BorderThickness = new System.Windows.Thickness(0);
                break;

            case 0x02:
                btnDrctL2R.BorderBrush = new System.Windows.Media.SolidColorBrush(Global.COLOR_SECONDARY);
                btnDrctL2R.BorderThickness = new System.Windows.Thickness(0);
                btnDrctR2L.BorderBrush = new System.Windows.Media.SolidColorBrush(Global.COLOR_SECONDARY);
                btnDrctR2L.BorderThickness = new System.Windows.Thickness(0);
                btnDrctU2D.BorderBrush = new System.Windows.Media.SolidColorBrush(Global.COLOR_THEME);
                btnDrctU2D.BorderThickness = new System.Windows.Thickness(1);
                btnDrctD2U.BorderBrush = new System.Windows.Media.SolidColorBrush(Global.COLOR_SECONDARY);
                btnDrctD2U.BorderThickness = new System.Windows.Thickness(0);
                break;

            case 0x03:
                btnDrctL2R.BorderBrush = new System.Windows.Media.SolidColorBrush(Global.COLOR_SECONDARY);
                btnDrctL2R.BorderThickness = new System.Windows.Thickness(0);
                btnDrctR2L.BorderBrush = new System.Windows.Media.SolidColorBrush(Global.COLOR_SECONDARY);
                btnDrctR2L.BorderThickness = new System.Windows.Thickness(0);
                btnDrctD2U.BorderBrush = new System.Windows.Media.SolidColorBrush(Global.COLOR_THEME);
                btnDrctD2U.BorderThickness = new System.Windows.Thickness(1);
                btnDrctU2D.BorderBrush = new System.Windows.Media.SolidColorBrush(Global.COLOR_SECONDARY);
                btnDrctU2D.BorderThickness = new System.Windows.Thickness(0);
                break;

            default:
                btnDrctL2R.BorderBrush = new System.Windows.Media.SolidColorBrush(Global.COLOR_THEME);
                btnDrctL2R.BorderThickness = new System.Windows.Thickness(1);
                btnDrctR2L.BorderBrush = new System.Windows.Media.SolidColorBrush(Global.COLOR_SECONDARY);
                btnDrctR2L.BorderThickness = new System.Windows.Thickness(0);
                btnDrctU2D.BorderBrush = new System.Windows.Media.SolidColorBrush(Global.COLOR_SECONDARY);
                btnDrctU2D.BorderThickness = new System.Windows.Thickness(0);
                btnDrctD2U.BorderBrush = new System.Windows.Media.SolidColorBrush(Global.COLOR_SECONDARY);
                btnDrctD2U.BorderThickness = new System.Windows.Thickness(0);
                break;
            }
        }

        #endregion

        #region === 完整特效方向控制 ===

        private void btnDrctD2U_Click(object sender, RoutedEventArgs e)
        {
            SetLedDirection(3);
        }

        private void btnDrctU2D_Click(object sender, RoutedEventArgs e)
        {
            SetLedDirection(2);
        }

        private void btnDrctR2L_Click(object sender, RoutedEventArgs e)
        {
            SetLedDirection(1);
        }

        private void btnDrctL2R_Click(object sender, RoutedEventArgs e)
        {
            SetLedDirection(0);
        }

        /// <summary>
        /// The values 0 to 3 passed in here are stored as the effect's Flag argument and read back
        /// by SetDirctionButtonState.
        /// </summary>
        private void SetLedDirection(byte direction)
        {
            ProfileLedParam param = _currentProfile.LedParams[ID];
            // Choosing the current direction sends nothing.
            if (param != null && param.Flag != direction)
            {
                if (_currentLed.SetLedEffect(param.RegionId, param.ActiveEffect, direction, param.Speed, param.ColorList, true))
                {
                    // The highlight moves only when the device call reports success, so after a
                    // failure the old direction stays shown.
                    SetDirctionButtonState(direction);
                }
            }
        }

        #endregion


        // 改变颜色按钮
        private void cmbbColorMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox comboBox = sender as ComboBox;
            // IsDropDownOpen separates user picks from programmatic changes such as the
            // ItemsSource reset in LanguageChanged, which must not overwrite the stored color.
            if (comboBox != null && comboBox.IsDropDownOpen)  // 仅在用户交互时进行响应
            {
                int selectedIndex = comboBox.SelectedIndex;
                // -1 means nothing is selected and is ignored.
                if (selectedIndex > -1)
                {
                    ProfileLedParam param = _currentProfile.LedParams[ID];

                    // 将颜色赋值给字节数组
                    if (selectedIndex == 0)
                    {
                        // Each branch assigns a new copy, so later edits to the profile's list
                        // cannot change the shared color fields that GetColorIndex compares
                        // against.
                        param.ColorList = new List<byte>(_redColor);  // 红色
                    }
                    else if (selectedIndex == 1)
                    {
                        param.ColorList = new List<byte>(_greenColor);  // 绿色
                    }
                    else if (selectedIndex == 2)
                    {
                        param.ColorList = new List<byte>(_yellowColor);  // 黄色
                    }
                    else if (selectedIndex == 3)
                    {
                        param.ColorList = new List<byte>(_blueColor);  // 蓝色
                    }
                    else if (selectedIndex == 4)
                    {
                        param.ColorList = new List<byte>(_purpleColor);  // 紫色
                    }
                    else if (selectedIndex == 5)
                    {
                        param.ColorList = new List<byte>(_aquaColor);  // 青色
                    }
                    else if (selectedIndex == 6)
                    {
                        param.ColorList = new List<byte>(_whiteColor);  // 白色
                    }

                    // The color goes only into the profile. Listeners receive the unchanged active
                    // effect so they can re-apply it with the new color, and no device call is
                    // made here.
                    if (LedEffectChanged != null)
                        LedEffectChanged(param.RegionId, param.ActiveEffect);
                }
            }
        }
    }
}
