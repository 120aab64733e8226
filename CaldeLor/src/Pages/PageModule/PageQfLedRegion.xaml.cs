/*
 * Drives one lighting region of a mouse. It builds a button for each effect the region offers,
 * copies the stored profile values into the brightness, speed, sleep and direction controls, and
 * turns user gestures back into device calls. ID indexes both the region list and the profile's
 * LED parameters. The inherited fields _currentDevice, _currentLed, _currentProfile and
 * _mainWindow are shared by every method. Brightness and speed are written only when the mouse is
 * released on their sliders, so values set from code never reach the device. While
 * LedController.IsLedSynced[ID] is set, effect, brightness and speed changes spread across
 * Global.AllDevices instead of staying on the current device.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace CaldeLor.Pages.PageModule
{

    public partial class PageQfLedRegion : PageLedRegion
    {
        /// <summary>
        /// Display labels for the sleep slider, filled by LanguageChanged. Only the first
        /// SleepTimeArray.Length slots (eight) are used, and every slot stays null until
        /// LanguageChanged runs.
        /// </summary>
        private string[] SleepTimeString = new string[10];
        /// <summary>
        /// Sleep delay for each slider position: position p (1 to 8) maps to entry p-1, and the
        /// final 0 is labelled Never. SetSleepSliderValue matches device values against this table,
        /// so its order and contents decide both the labels and what is written.
        /// </summary>
        private double[] SleepTimeArray = new double[] { 1, 3, 5, 10, 20, 30, 40, 00 };         //单位为分钟

        /// <summary>
        /// Its MinValue, MaxValue and SelectedValue strings are set by this page whenever the
        /// labels or the slider position change.
        /// </summary>
        public SleepTimeData sleepTimeData = new SleepTimeData();       // data for SliderSleepTime DataContext

        /// <summary>
        /// Set by every ValueChanged on the sleep slider, including changes made from code.
        /// </summary>
        private bool _sliderValueChanged;
        /// <summary>
        /// Set on left-button press. Together with _sliderValueChanged it gates the write on
        /// release, and both flags are cleared after one write.
        /// </summary>
        private bool _sliderMouseDown;



        /// <summary>
        /// The page is bound to one region: id becomes ID, which must be a valid index into the
        /// device's region list and into the profile's LED parameters.
        /// </summary>
        public PageQfLedRegion(MainWindow mainWindow, BelteTor.DeviceBase device, PageLed mainLedPage, int id)
        {
            this.InitializeComponent();

            // InitParam runs before InitPage, which reads _currentLed to build the effect buttons;
            // nothing in this class assigns _currentLed.
            InitParam(mainWindow, device);
            InitPage(mainLedPage, id);


            // Sleep-slider handlers are attached on Loaded and detached on Unloaded, so a page
            // that is loaded again does not stack duplicate handlers.
            this.Loaded += PageLedRegion_Loaded;
            this.Unloaded += PageLedRegion_Unloaded;
        }

        private void PageLedRegion_Loaded(object sender, RoutedEventArgs e)
        {
            LanguageChange();
            // Recomputed from Global.AllDevices and the active effect on each load, rather than
            // cached.
            btnSynced.IsEnabled = IsEffectSyncedEnable();
            // Passing true makes the handler run even when an earlier handler has already marked
            // the mouse event handled.
            sliderSleepTime.AddHandler(UIElement.PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(SliderSleepTime_PreviewMouseLeftButtonDown), true);
            sliderSleepTime.AddHandler(UIElement.PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(SliderSleepTime_PreviewMouseLeftButtonUp), true);
            sliderSleepTime.ValueChanged += SliderSleepTime_ValueChanged;

            // A direct cast: the device given to this page must be a QfMouse, or loading throws
            // InvalidCastException.
            BelteTor.QfMouse mouse = (BelteTor.QfMouse)_currentDevice;

            // The sleep row is shown only for mice that report LED sleep support.
            if (mouse.IsLedSleepSupport)
            {
                gdSleep.Visibility = Visibility.Visible;
            }
            else { gdSleep.Visibility = Visibility.Collapsed; }
        }
        private void PageLedRegion_Unloaded(object sender, RoutedEventArgs e)
        {
            // RemoveHandler matches by delegate equality (same target and method), so a new
            // delegate removes the one added on load.
            sliderSleepTime.RemoveHandler(UIElement.PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(SliderSleepTime_PreviewMouseLeftButtonDown));
            sliderSleepTime.RemoveHandler(UIElement.PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(SliderSleepTime_PreviewMouseLeftButtonUp));
            sliderSleepTime.ValueChanged -= SliderSleepTime_ValueChanged;
        }
        private void LanguageChange()
        {
            // German and French get a sync button 80 wide; every other language gets 65.
            if (LangLibrary.Language.LangId == LangLibrary.LanguageIndex.German || LangLibrary.Language.LangId == LangLibrary.LanguageIndex.French)
            {
                btnSynced.Width = 80;
            }
            else
            {
                btnSynced.Width = 65;
            }
        }

        private void SliderSleepTime_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Writes only after a press followed by a value change, so a plain click normally
            // sends nothing. Both flags are cleared, so the next write needs a new press and a new
            // change.
            if (_sliderValueChanged && _sliderMouseDown)
            {
                _sliderValueChanged = false;
                _sliderMouseDown = false;


                // Slider positions run from 1 to 8, so subtracting 1 gives the array index. For
                // example, position 4 gives index 3, the entry 10, which is sent as byte 60 (the
                // read divides by 6); position 8 sends 0.
                int index = (int)(sender as Slider).Value - 1;
                Double sleeptime = SleepTimeArray[index];

                // The write goes to the current profile's id and the region's LedId, and is
                // skipped when the device is not a QfDevice.
                if (_currentDevice as BelteTor.QfDevice is BelteTor.QfDevice qf)
                    qf.SetLedSleepTime(_currentDevice.CurrentProfile.ProfileId, _currentLed.RegionList[ID].LedId, (byte)(sleeptime * 6));
            }
        }

        private void SliderSleepTime_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only records the press; the value is read on release.
            _sliderMouseDown = true;
        }

        private void SliderSleepTime_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (sender is Slider slider)
            {
                // Converts the position to a label slot the same way the release handler does; the
                // labels come from LanguageChanged.
                int index = (int)slider.Value - 1;
                sleepTimeData.SelectedValue = SleepTimeString[index];
            }
            // Set even for changes made from code, such as those from SetSleepSliderValue.
            _sliderValueChanged = true;
        }

        /// <summary>
        /// Moves the slider to the entry that matches the device's stored sleep value, without
        /// writing anything back.
        /// </summary>
        public void SetSleepSliderValue()
        {
            byte currentSleeptime = 0;

            // Reads the value for this profile and region index ID. On success it is divided by 6
            // with integer division, so 60 becomes 10 and 18 becomes 3. If the device is not a
            // QfDevice the value stays 0; if the call returns false, whatever it put in the out
            // value is used undivided.
            if (_currentDevice as BelteTor.QfDevice is BelteTor.QfDevice qf && qf.GetLedSleepTime(_currentProfile.ProfileId, (byte)this.ID, out currentSleeptime))
            {
                currentSleeptime = (byte)(currentSleeptime / 6);
            }


            // Linear search for an exact match. For example, 10 is found at index 3, giving slider
            // position 4, while 0 matches the last entry, Never, at position 8.
            int index = 0;
            foreach (Double sleeptime in SleepTimeArray)
            {
                if (sleeptime == currentSleeptime)
                {
                    break;
                }
                index++;
            }
            // With no match, index ends equal to the array length and the slider keeps its
            // previous position; for example, a divided value of 2 appears nowhere in the table.
            if (index < SleepTimeArray.Length)
                sliderSleepTime.Value = index + 1;
        }


        /// <summary>
        /// 初始化Page
        /// </summary>
        /// <param name="mainLedPage"></param>
        /// <param name="id"></param>
        private void InitPage(PageLed mainLedPage, int id)
        {
            // ID is set before CreateLedEffectButton, which indexes the region list with it.
            this._mainLedPage = mainLedPage;
            this.ID = id;
            CreateLedEffectButton();
            sliderSpeed.DataContext = this;

            // Positions run from 1 to Length in steps of 1. Value is clamped to that range and
            // truncated to an int, so Value-1 always falls within 0 to 7 and is a valid index into
            // SleepTimeArray.
            sliderSleepTime.Minimum = 1;
            sliderSleepTime.Maximum = SleepTimeArray.Length;
            sliderSleepTime.Interval = 1;
            sliderSleepTime.SmallChange = 1;
            sliderSleepTime.LargeChange = 1;
            sliderSleepTime.TickFrequency = 1;
            sliderSleepTime.DataContext = sleepTimeData;


            // Each direction button's Tag holds its arrow image path. All four start on the same
            // dark background, and SetDirctionButtonState marks the selected one with its border.
            btnDrctD2U.Tag = "/Images/Up.png";
            btnDrctD2U.Background = new SolidColorBrush(Color.FromRgb(43, 43, 43));

            btnDrctU2D.Tag = "/Images/Down.png";
            btnDrctU2D.Background = new SolidColorBrush(Color.FromRgb(43, 43, 43));

            btnDrctL2R.Tag = "/Images/Right.png";
            btnDrctL2R.Background = new SolidColorBrush(Color.FromRgb(43, 43, 43));

            btnDrctR2L.Tag = "/Images/Left.png";
            btnDrctR2L.Background = new SolidColorBrush(Color.FromRgb(43, 43, 43));
        }

        /// <summary>
        /// 设置文本语言相关函数
        /// </summary>
        public void LanguageChanged()
        {
            // English uses fixed text, while other languages take the unit word from the language
            // library. A first entry of 0.5 would read as 30 seconds; with the current table the
            // minimum reads 1 min.
            if (LangLibrary.Language.LangId == LangLibrary.LanguageIndex.English)
            {
                if (SleepTimeArray[0] == 0.5)
                {
                    sleepTimeData.MinValue = string.Format($"30 sec");
                }
                else
                {
                    sleepTimeData.MinValue = string.Format($"{SleepTimeArray[0]} min");
                }
            }
            else
            {
                if (SleepTimeArray[0] == 0.5)
                {
                    sleepTimeData.MinValue = string.Format($"30 {LangLibrary.Language.GetText(LangLibrary.LangKey.LS)}");
                }
                else
                {
                    sleepTimeData.MinValue = string.Format($"{SleepTimeArray[0]} {LangLibrary.Language.GetText(LangLibrary.LangKey.M_minute)}");
                }
            }
            // The top end of the slider is the 0 entry, labelled Never.
            sleepTimeData.MaxValue = string.Format($"{LangLibrary.Language.GetText(LangLibrary.LangKey.Never)}");

            // Builds one label per table entry. 0 becomes Never, 0.5 becomes a 30-second label,
            // and anything else becomes the number with "min" or the localized minute word; for
            // example, 20 gives "20 min" in English.
            for (int i = 0; i < SleepTimeArray.Length; i++)
            {
                if (SleepTimeArray[i] == 00)
                {
                    SleepTimeString[i] = string.Format($"{LangLibrary.Language.GetText(LangLibrary.LangKey.Never)}");
                }
                else
                {
                    if (SleepTimeArray[i] == 0.5)
                    {
                        if (LangLibrary.Language.LangId == LangLibrary.LanguageIndex.English)
                        {
                            SleepTimeString[i] = string.Format($"30 sec");
                        }
                        else
                        {
                            SleepTimeString[i] = string.Format($"30 {LangLibrary.Language.GetText(LangLibrary.LangKey.LS)}");
                        }
                    }
                    else
                    {
                        if (LangLibrary.Language.LangId == LangLibrary.LanguageIndex.English)
                        {
                            SleepTimeString[i] = string.Format($"{SleepTimeArray[i]} min");
                        }
                        else
                        {
                            SleepTimeString[i] = string.Format($"{SleepTimeArray[i]} {LangLibrary.Language.GetText(LangLibrary.LangKey.M_minute)}");
                        }
                    }
                }
            }
            // Refreshes the selected label for the current position, because ValueChanged does not
            // fire when only the language changes.
            int index = (int)sliderSleepTime.Value - 1;
            sleepTimeData.SelectedValue = SleepTimeString[index];

            BelteTor.TgLedRegion ledRegion = _currentLed.RegionList[ID];
            // Each effect button's Tag is its effect byte, so its caption can be looked up again
            // in the new language.
            foreach (object item in wpContent.Children)
            {
                if (item is UiLibrary.LedEffectButton)
                {
                    UiLibrary.LedEffectButton btn = item as UiLibrary.LedEffectButton;
                    LangLibrary.LangKey langId = ledRegion.GetLanguageId((byte)btn.Tag);
                    btn.Content = LangLibrary.Language.GetText(langId);
                }
            }
        }

        /// <summary>
        /// 创建灯效按钮
        /// </summary>
        private void CreateLedEffectButton()
        {
            // Rebuilds the effect grid from scratch for region ID, one button per effect in
            // EffectList order. That order fixes the button positions that SetEffectButtonState
            // uses for scrolling.
            BelteTor.TgLedRegion ledRegion = _currentLed.RegionList[ID];
            int effectCount = 0;
            wpContent.Children.Clear();
            foreach (byte effect in ledRegion.EffectList)
            {
                // Effect 18 is left out; for a byte, 18 is the only value this range test admits.
                if (effect >= 18 && effect < 19) continue;

                UiLibrary.LedEffectButton btn = new UiLibrary.LedEffectButton();
                // 68 by 70 matches the WrapPanel's item size, which SetEffectButtonState also uses
                // as the row height.
                btn.Width = 68;
                btn.Height = 70;
                btn.Foreground = new SolidColorBrush(Color.FromRgb(255, 255, 255));
                LangLibrary.LangKey langId = ledRegion.GetLanguageId(effect);
                btn.Content = LangLibrary.Language.GetText(langId);
                btn.VerticalContentAlignment = VerticalAlignment.Bottom;
                btn.Padding = new Thickness(0, 0, 0, 5);
                // The effect byte kept in Tag is read back by the click handler, LanguageChanged
                // and SetEffectButtonState.
                btn.Tag = effect;
                btn.Click += btnLedEffect_Click;
                btn.ToolTips = LangLibrary.Language.GetText(LangLibrary.LangKey.Warning_Disable);
                // Effects numbered 128 and above show the tip image, whose tooltip is the
                // Warning_Disable text.
                btn.ShowTipsImage = (effect >= 128) ? Visibility.Visible : Visibility.Hidden;
                btn.TipsImage = new BitmapImage(new Uri(Global.ASSEMBLY_RESOURCE("/Images/Unstorability_Normal.png")));
                // Image file names come from the region's image name for the effect, with a
                // _Normal or _Pressed suffix.
                btn.NormalImage = new BitmapImage(new Uri(Global.ASSEMBLY_RESOURCE($"/Images/LedEffect/{ledRegion.GetEffcetImage(effect)}_Normal.png")));
                btn.PressedImage = new BitmapImage(new Uri(Global.ASSEMBLY_RESOURCE($"/Images/LedEffect/{ledRegion.GetEffcetImage(effect)}_Pressed.png")));

                if (effect == 18)
                {
                    btn.Visibility = Visibility.Hidden;
                }

                wpContent.Children.Add(btn);
                effectCount++;
            }
        }

        /// <summary>
        /// 判断是否同步灯效按钮可用
        /// 其他设备含有当前页面灯效）
        /// </summary>
        /// <returns></returns>
        private bool IsEffectSyncedEnable()
        {
            // True when another device exposing ILed has a region at the same index ID whose
            // effect list contains this profile's active effect for ID. For example, an active
            // effect of 5 and another device's region list {0, 2, 5} enable syncing.
            bool syncedEnable = false;
            BelteTor.ProfileLedParam ledParam = _currentProfile.LedParams[ID];
            foreach (BelteTor.DeviceBase device in Global.AllDevices)
            {
                // Stops scanning devices once a match is found.
                if (syncedEnable)
                {
                    break;
                }
                if (device == _currentDevice)
                {
                    continue;
                }

                BelteTor.ILed led = device as BelteTor.ILed;
                // Devices without ILed, or with fewer than ID+1 regions, are skipped.
                if (led != null && ID < led.RegionList.Count)
                {
                    foreach (byte effect in led.RegionList[ID].EffectList)
                    {
                        if (effect == ledParam.ActiveEffect)
                        {
                            syncedEnable = true;
                            break;
                        }
                    }
                }
            }

            return syncedEnable;
        }


        private void btnLedEffect_Click(object sender, RoutedEventArgs e)
        {
            // The Tag set in CreateLedEffectButton carries the effect byte.
            byte effect = Convert.ToByte(((sender as UiLibrary.LedEffectButton).Tag));
            BelteTor.ProfileLedParam ledParam = _currentProfile.LedParams[ID];
            // Clicking the already active effect does nothing.
            if (effect != ledParam.ActiveEffect)
            {
                // The new effect is stored in the profile's parameters before the controller is
                // restarted.
                ledParam.ActiveEffect = effect;

                // The controller's effect is stopped before the changes below and started again
                // only after LedEffectChanged listeners have run.
                BelteTor.LedController.StopLedEffect();

                //具有同步状态的灯效  效果改变后取消同步状态
                if (BelteTor.LedController.IsLedSynced[ID])
                {
                    // A synced region stops being synced when its effect changes here. Every other
                    // LED device is then set back to the effect of its own selected profile.
                    BelteTor.LedController.IsLedSynced[ID] = false;
                    foreach (BelteTor.DeviceBase device in Global.AllDevices)
                    {
                        BelteTor.ILed led = device as BelteTor.ILed;
                        if (led != null && device != _currentDevice)
                        {
                            led.SetLedEffectByProfile(device.sel_profile_id);
                        }
                    }
                }

                // Listeners receive the region's RegionId, not ID, together with the new effect.
                if (LedEffectChanged != null)
                {
                    LedEffectChanged(ledParam.RegionId, effect);
                }

                BelteTor.LedController.StartLedEffect(null);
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
        { }

        public override void SetEffectButtonState(byte effect)
        {
            // Highlights the button for effect, resets all the others, and scrolls so the
            // highlighted button's row is in view.
            BelteTor.TgLedRegion ledRegion = _currentLed.RegionList[ID];
            int btnIndex = 0;
            int rowIndex;

            // The typed foreach casts every child, relying on wpContent holding only the effect
            // buttons that CreateLedEffectButton adds.
            foreach (UiLibrary.LedEffectButton btnEffect in wpContent.Children)
            {
                // btnIndex is 1-based after this increment.
                btnIndex++;
                byte curEffect = Convert.ToByte(btnEffect.Tag);
                if (effect == curEffect)
                {
                    // The active effect's button is disabled so it cannot be clicked again, and it
                    // shows its pressed image in both states.
                    btnEffect.IsEnabled = false;
                    btnEffect.Foreground = new SolidColorBrush(Global.COLOR_SECONDARY);
                    btnEffect.NormalImage = new BitmapImage(new Uri(Global.ASSEMBLY_RESOURCE($"/Images/LedEffect/{ledRegion.GetEffcetImage(effect)}_Pressed.png")));
                    btnEffect.PressedImage = new BitmapImage(new Uri(Global.ASSEMBLY_RESOURCE($"/Images/LedEffect/{ledRegion.GetEffcetImage(effect)}_Pressed.png")));

                    // 判断按钮是否显示，不显示则滚动到当前按钮显示区域
                    rowIndex = btnIndex / 4;
                    // rowIndex is btnIndex/4 rounded up, for four buttons per row; for example,
                    // button 10 gives 2 with remainder 2, so row 3.
                    if ((btnIndex % 4) != 0) rowIndex++;

                    if (rowIndex > 1)
                    {
                        // Before layout, ActualHeight can be 0, so any height up to 100 falls back
                        // to 250.
                        double scrollerHeight = scroller.ActualHeight > 100 ? scroller.ActualHeight : 250;
                        // Scrolls just enough to bring the bottom of the row to the bottom of the
                        // view. Row 4 with 70-high items ends at 280, so with a 250 view the
                        // offset is 30. Row 3 ends at 210, which fits, so the view returns to the
                        // top.
                        if ((rowIndex * wpContent.ItemHeight) > scrollerHeight)
                        {
                            scroller.ScrollToVerticalOffset((rowIndex * wpContent.ItemHeight) - scrollerHeight);
                        }
                        else
                        {
                            scroller.ScrollToVerticalOffset(0);
                        }
                    }
                    else
                    {
                        // Buttons in the first row need no scrolling.
                        scroller.ScrollToVerticalOffset(0);
                    }
                }
                else
                {
                    // Every other button is re-enabled with white text and its normal image.
                    btnEffect.IsEnabled = true;
                    btnEffect.Foreground = new SolidColorBrush(Color.FromRgb(255, 255, 255));
                    btnEffect.NormalImage = new BitmapImage(new Uri(Global.ASSEMBLY_RESOURCE($"/Images/LedEffect/{ledRegion.GetEffcetImage(curEffect)}_Normal.png")));
                    btnEffect.PressedImage = new BitmapImage(new Uri(Global.ASSEMBLY_RESOURCE($"/Images/LedEffect/{ledRegion.GetEffcetImage(curEffect)}_Pressed.png")));
                }
            }
        }

        /// <summary>
        /// 同步按钮事件函数
        /// 将当前区域的同步状态改为true
        /// 将其他设备当前页面灯效修改为与当前灯效一致
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSynced_Click(object sender, RoutedEventArgs e)
        {
            // Copies this region's parameters (index ID of the current profile) into the same
            // index of every other LED device's current profile that has region ID.
            foreach (BelteTor.DeviceBase device in Global.AllDevices)
            {
                BelteTor.ILed led = device as BelteTor.ILed;
                if (led != null && _currentDevice != device && ID < led.RegionList.Count)
                {
                    device.CurrentProfile.LedParams[ID].Copy(_currentProfile.LedParams[ID]);
                }
            }

            // Marks region ID as synced, so effect, brightness and speed changes on this page
            // reach all devices. The button stays disabled until SetSyncedButton or a reload
            // evaluates it again.
            BelteTor.LedController.IsLedSynced[ID] = true;
            btnSynced.IsEnabled = false;

            btnTip.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// 亮度改变函数
        /// 判断区域同步状态
        /// </summary>
        /// <param name="level"></param>
        /// <returns></returns>
        public bool LedBrightnessChanged(byte regionId, byte level)
        {
            // Returns the result of the last write attempted, or false when nothing was written.
            bool ledEffectSet = false;

            // Synced: walks every LED-capable device and writes for the first parameter whose
            // RegionId equals regionId.
            if (BelteTor.LedController.IsLedSynced[ID])    //区域同步   同设备的灯区共同改变
            {
                foreach (BelteTor.DeviceBase device in Global.AllDevices)
                {
                    if (device.IsSupportLed)
                    {
                        foreach (BelteTor.ProfileLedParam ledParam in device.CurrentProfile.LedParams)
                        {
                            if (ledParam.RegionId == regionId)
                            {
                                ledEffectSet = (device as BelteTor.ILed).SetLedBrigtness(device.sel_profile, regionId, level);
                                break;
                            }
                        }

                        // Stops walking devices as soon as one leaves ledEffectSet false, whether
                        // from a failed write or from finding no matching region before any
                        // success.
                        if (!ledEffectSet)
                        {
                            break;
                        }
                    }
                }
            }
            else                                                //区域非同步   仅改变当前设备的灯光
            {
                // Unsynced: writes only to the current device's selected profile and, on success,
                // shows the must-save notice with the WaitForSave index.
                ledEffectSet = _currentLed.SetLedBrigtness(_currentDevice.sel_profile, regionId, level);
                if (ledEffectSet)
                    _mainWindow.ShowNotification(LangLibrary.Language.GetText(LangLibrary.LangKey.Dis_Connected_must_Save), true, NotificationIndex.WaitForSave, 1000);
            }

            return ledEffectSet;
        }

        private void sliderBrightness_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Sends on release of the left button, so a drag writes once rather than at every
            // step.
            if (e.LeftButton == MouseButtonState.Released)
            {
                Slider slider = sender as Slider;
                // The region's LedId is passed as regionId, and the slider value is truncated to a
                // byte.
                LedBrightnessChanged(_currentLed.RegionList[ID].LedId, (byte)slider.Value);
            }
        }

        /// <summary>
        /// 速度改变函数
        /// 判断区域同步状态
        /// </summary>
        /// <param name="regionId"></param>
        /// <param name="speed"></param>
        /// <returns></returns>
        public bool LedSpeedChanged(byte regionId, byte speed)
        {
            // Same result rule as LedBrightnessChanged: the last write's result, or false if
            // nothing was sent.
            bool ledEffectSet = false;

            // Synced: for each LED device, the matching region's effect is sent again with the new
            // speed, keeping its effect, flag and colours; an unchanged speed is skipped.
            if (BelteTor.LedController.IsLedSynced[ID])    //区域同步   同设备的灯区共同改变
            {
                foreach (BelteTor.DeviceBase device in Global.AllDevices)
                {
                    if (device.IsSupportLed)
                    {
                        foreach (BelteTor.ProfileLedParam ledParam in device.CurrentProfile.LedParams)
                        {
                            if (regionId == ledParam.RegionId)
                            {
                                if (ledParam == null || ledParam.Speed == speed)
                                {
                                    break;
                                }
                                ledEffectSet = (device as BelteTor.ILed).SetLedEffect(ledParam.RegionId, ledParam.ActiveEffect, ledParam.Flag, speed, ledParam.ColorList, true);
                                break;
                            }
                        }

                        if (!ledEffectSet)
                        {
                            break;
                        }
                    }
                }
            }
            else                                                //区域非同步   仅改变当前设备的灯光
            {
                // Unsynced: nothing is sent when there is no parameter or the speed already equals
                // the requested one, and the method returns false.
                BelteTor.ProfileLedParam param = _currentProfile.LedParams[ID];
                if (param == null || param.Speed == speed)
                {
                }
                else
                {
                    // Speed is applied by sending the whole effect again with the stored effect,
                    // flag and colours, replacing only the speed.
                    ledEffectSet = _currentLed.SetLedEffect(param.RegionId, param.ActiveEffect, param.Flag, speed, param.ColorList, true);
                    if (ledEffectSet)
                        _mainWindow.ShowNotification(LangLibrary.Language.GetText(LangLibrary.LangKey.Dis_Connected_must_Save), true, NotificationIndex.WaitForSave, 1000);
                }
            }

            return ledEffectSet;
        }

        private void sliderSpeed_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Like the brightness slider, this writes once on left-button release.
            if (e.LeftButton == MouseButtonState.Released)
            {
                Slider slider = sender as Slider;
                LedSpeedChanged(_currentLed.RegionList[ID].LedId, (byte)slider.Value);
            }
        }

        public override void SetLedParamControllerState(BelteTor.ProfileLedParam param)
        {
            // Effect 5 is the only effect that uses a direction. Its four buttons are enabled, and
            // the border marks the direction stored in Flag.
            if (param.ActiveEffect == 5)
            {
                btnDrctD2U.IsEnabled = btnDrctU2D.IsEnabled = btnDrctL2R.IsEnabled = btnDrctR2L.IsEnabled = true;
                gdDirection.Visibility = Visibility.Visible;

                SetDirctionButtonState(param.Flag);
            }
            else
            {
                gdDirection.Visibility = Visibility.Hidden;
            }

            // The speed controls are enabled only for effects in this list. For any other effect
            // the slider still shows the stored speed but cannot be changed.
            gdSpeed.IsEnabled = param.ActiveEffect == 2
                || param.ActiveEffect == 5
                || param.ActiveEffect == 6
                || param.ActiveEffect == 11
                || param.ActiveEffect == 4
                || param.ActiveEffect == 9
                || param.ActiveEffect == 10
                || param.ActiveEffect == 3
                || param.ActiveEffect == 19
                || param.ActiveEffect == 10
                || param.ActiveEffect == 20
                || param.ActiveEffect == 21
                || param.ActiveEffect == 22
                || param.ActiveEffect == 28;

            // Setting values from code sends nothing, because the sliders write only on mouse
            // release.
            sliderSpeed.Value = param.Speed;

            sliderBrightness.IsEnabled = param.ActiveEffect != 0;   //常关模式不需要亮度变化
            sliderBrightness.Value = param.Brightness;

            sliderSleepTime.IsEnabled = param.ActiveEffect != 0;    //常关模式仅需要进入休眠前的延时，不需要自动休眠灯效

            // Reads the sleep delay from the device each time parameters are shown.
            SetSleepSliderValue();
        }

        private void SetDirctionButtonState(byte flag)
        {
            // Flag values map to buttons as 0 L2R, 1 R2L, 2 U2D and 3 D2U. The marked button gets
            // the theme colour with a 1-pixel border, and the rest get no border; any other value
            // is shown like 0.
            switch (flag)
            {
                case 0:             // right
                    btnDrctL2R.BorderBrush = new SolidColorBrush(Global.COLOR_THEME);
                    btnDrctL2R.BorderThickness = new Thickness(1);
                    btnDrctR2L.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);
                    btnDrctR2L.BorderThickness = new Thickness(0);
                    btnDrctU2D.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);
                    btnDrctU2D.BorderThickness = new Thickness(0);
                    btnDrctD2U.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);
                    btnDrctD2U.BorderThickness = new Thickness(0);
                    break;

                case 1:            // left
                    btnDrctR2L.BorderBrush = new SolidColorBrush(Global.COLOR_THEME);
                    btnDrctR2L.BorderThickness = new Thickness(1);
                    btnDrctL2R.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);
                    btnDrctL2R.BorderThickness = new Thickness(0);
                    btnDrctU2D.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);
                    btnDrctU2D.BorderThickness = new Thickness(0);
                    btnDrctD2U.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);
                    btnDrctD2U.BorderThickness = new Thickness(0);
                    break;

                case 2:           // down
                    btnDrctL2R.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);
                    btnDrctL2R.BorderThickness = new Thickness(0);
                    btnDrctR2L.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);
                    btnDrctR2L.BorderThickness = new Thickness(0);
                    btnDrctU2D.BorderBrush = new SolidColorBrush(Global.COLOR_THEME);
                    btnDrctU2D.BorderThickness = new Thickness(1);
                    btnDrctD2U.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);
                    btnDrctD2U.BorderThickness = new Thickness(0);
                    break;

                case 3:                 // Up
                    btnDrctL2R.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);
                    btnDrctL2R.BorderThickness = new Thickness(0);
                    btnDrctR2L.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);
                    btnDrctR2L.BorderThickness = new Thickness(0);
                    btnDrctD2U.BorderBrush = new SolidColorBrush(Global.COLOR_THEME);
                    btnDrctD2U.BorderThickness = new Thickness(1);
                    btnDrctU2D.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);
                    btnDrctU2D.BorderThickness = new Thickness(0);
                    break;

                default:
                    btnDrctL2R.BorderBrush = new SolidColorBrush(Global.COLOR_THEME);
                    btnDrctL2R.BorderThickness = new Thickness(1);
                    btnDrctR2L.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);
                    btnDrctR2L.BorderThickness = new Thickness(0);
                    btnDrctU2D.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);
                    btnDrctU2D.BorderThickness = new Thickness(0);
                    btnDrctD2U.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);
                    btnDrctD2U.BorderThickness = new Thickness(0);
                    break;
            }
        }


        private void SetLedDirection(byte direction)
        {
            // The direction is written as the effect's Flag by sending the effect again with the
            // stored speed and colours; nothing is sent when Flag already equals direction.
            BelteTor.ProfileLedParam param = _currentProfile.LedParams[ID];

            if (param != null && param.Flag != direction)
            {
                bool value = _currentLed.SetLedEffect(param.RegionId, param.ActiveEffect, direction, param.Speed, param.ColorList, true);
                if (value)
                {
                    // The border moves only after the device accepts the change.
                    SetDirctionButtonState(direction);
                    _mainWindow.ShowNotification(LangLibrary.Language.GetText(LangLibrary.LangKey.Dis_Connected_must_Save), true, NotificationIndex.WaitForSave, 1000);
                }
            }
        }

        private void btnDrctD2U_Click(object sender, RoutedEventArgs e)
        {
            // The buttons map to the same flags SetDirctionButtonState reads: D2U 3, U2D 2, R2L 1,
            // L2R 0.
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
    }
}
