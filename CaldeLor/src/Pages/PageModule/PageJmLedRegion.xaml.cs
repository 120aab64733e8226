/*
 * Drives the settings panel for one lighting region, at index ID, of the current device. The panel
 * covers effect buttons, brightness, speed, wave direction, sleep timeout and the moving-mouse
 * light. The constructor builds the effect buttons and slider ranges, and a parent page then
 * pushes a region's saved state in through the overrides SetLedParamControllerState,
 * SetEffectButtonState and the slider setters. User actions write straight to the device through
 * _currentLed or JmDevice. When LedController.IsLedSynced[ID] is set, brightness and speed go to
 * every LED device and an effect click turns syncing off. The state this relies on lives outside
 * the page: Global.AllDevices, the per-profile ProfileLedParam at LedParams[ID], and the static
 * LedController.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using System.Windows.Threading;
using UiLibrary;
using BelteTor;
using LangLibrary;
using System.Windows.Controls.Primitives;

namespace CaldeLor.Pages.PageModule
{
    /// <summary>
    /// PageJmLedRegion.xaml 的交互逻辑
    /// </summary>
    public partial class PageJmLedRegion : PageLedRegion
    {
        /// <summary>
        /// Display labels for each sleep slider position, stored at the same index as
        /// SleepTimeArray. LanguageChanged fills them, and they stay null until it has run.
        /// </summary>
        string[] SleepTimeString = new string[10];
        /// <summary>
        /// The left-button-up handler sends a sleep time only when both this flag and
        /// _sliderMouseDown are set, and then clears both. A release with no preceding press, or
        /// with no value change, therefore sends nothing.
        /// </summary>
        private bool _sliderValueChanged;
        private bool _sliderMouseDown;
        /// <summary>
        /// 真实值
        /// </summary>
        double[] SleepTimeArray = new double[8] { 1, 3, 5, 10, 20, 30, 40, 0 };

        /// <summary>
        /// DataContext of the sleep slider: SelectedValue carries the label for the current
        /// position, and MinValue and MaxValue carry the labels for the two ends.
        /// </summary>
        public SleepTimeData sleepTimeData = new SleepTimeData();
        /// <summary>
        /// Builds the panel for region ID of the given device; mainLedPage is kept as the owning
        /// LED page.
        /// </summary>
        public PageJmLedRegion(MainWindow mainWindow, DeviceBase device, PageLed mainLedPage, int id)
        {
            InitializeComponent();
            // InitPage dereferences _currentDevice, _currentLed and _currentProfile, so it comes
            // after InitParam, which is given the device.
            InitParam(mainWindow, device);
            InitPage(mainLedPage, id);

            // Sleep slider handlers are attached on Loaded and detached on Unloaded, so a page
            // that is loaded again does not end up with duplicate handlers.
            this.Loaded += PageLedRegion_Loaded;
            this.Unloaded += PageLedRegion_Unloaded;
        }

        /// <summary>
        /// Refreshes the synced button and hooks up the sleep slider each time the page is shown,
        /// since other devices' effects may have changed in the meantime.
        /// </summary>
        private void PageLedRegion_Loaded(object sender, RoutedEventArgs e)
        {
            LanguageChange();
            btnSynced.IsEnabled = IsEffectSyncedEnable();

            // handledEventsToo is true because the slider's thumb marks mouse button events as
            // handled, and without it the press and release would not reach these handlers during
            // a drag.
            sliderSleepTime.AddHandler(PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(SliderSleepTime_PreviewMouseLeftButtonDown), true);
            sliderSleepTime.AddHandler(PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(SliderSleepTime_PreviewMouseLeftButtonUp), true);
            sliderSleepTime.ValueChanged += new RoutedPropertyChangedEventHandler<double>(SliderSleepTime_ValueChanged);
            // Loaded runs after the constructor, so this IWireless test decides the final
            // visibility and replaces the JmDevice-based choice made in InitPage.
            if (_currentDevice is IWireless)
            {
                gdMovingMouseLight.Visibility = Visibility.Visible;
            }
            else
            {
                gdMovingMouseLight.Visibility = Visibility.Hidden;
            }
        }
        /// <summary>
        /// RemoveHandler and -= match delegates by target and method, so these newly created
        /// delegates remove the ones added in the Loaded handler.
        /// </summary>
        private void PageLedRegion_Unloaded(object sender, RoutedEventArgs e)
        {
            sliderSleepTime.RemoveHandler(PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(SliderSleepTime_PreviewMouseLeftButtonDown));
            sliderSleepTime.RemoveHandler(PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(SliderSleepTime_PreviewMouseLeftButtonUp));
            sliderSleepTime.ValueChanged -= new RoutedPropertyChangedEventHandler<double>(SliderSleepTime_ValueChanged);
        }

        /// <summary>
        /// Widens the synced button for Japanese and Russian, so their longer captions fit; every
        /// other language gets 65.
        /// </summary>
        private void LanguageChange()
        {
            if (LangLibrary.Language.LangId == LangLibrary.LanguageIndex.Japanese || LangLibrary.Language.LangId == LangLibrary.LanguageIndex.Russian)
            {
                btnSynced.Width = 80;
            }
            else
            {
                btnSynced.Width = 65;
            }
        }

        #region SliderSleepTime

        /// <summary>
        /// Sends the chosen sleep time to the device once, when the mouse is released after a press
        /// and a value change. Devices that are not JmDevice are skipped silently.
        /// </summary>
        private void SliderSleepTime_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_sliderValueChanged && _sliderMouseDown)
            {
                _sliderValueChanged = false;
                _sliderMouseDown = false;

                // Slider positions run 1 to 8 and map to SleepTimeArray indexes 0 to 7. For
                // example, position 4 gives index 3, value 10, which is sent as the byte 60 (the
                // read divides by 6), and position 8 sends 0.
                int index = (int)(sender as Slider).Value - 1;
                double value = SleepTimeArray[index];
                JmDevice jmDevice = _currentDevice as JmDevice;
                if (jmDevice != null)
                {
                    // The profile comes from _currentDevice.CurrentProfile and the LED id from the
                    // region's LedId.
                    jmDevice.SetLedSleepTime(_currentDevice.CurrentProfile.ProfileId, _currentLed.RegionList[ID].LedId, (byte)(value * 6));
                }
            }
        }

        private void SliderSleepTime_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _sliderMouseDown = true;
        }

        /// <summary>
        /// Keeps the displayed label in step with the slider on every value change, including
        /// changes made by SetSleepSliderValue. It also arms the send on release.
        /// </summary>
        private void SliderSleepTime_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Slider sldier = sender as Slider;
            if (sldier != null)
            {
                int index = (int)sldier.Value - 1;
                sleepTimeData.SelectedValue = SleepTimeString[index];
            }
            _sliderValueChanged = true;
        }

        /// <summary>
        /// Reads the region's sleep time from a JmDevice and moves the slider to the matching
        /// position. This is a read only: a later mouse release is what sends a value.
        /// </summary>
        public void SetSleepSliderValue()
        {
            byte time = 0;

            JmDevice jmDevice = _currentDevice as JmDevice;
            if (jmDevice != null && jmDevice.GetLedSleepTime(_currentProfile.ProfileId, (byte)ID, out time))
            {
                // The device reading is divided by 6 before it is matched against SleepTimeArray.
                // For example, a reading of 60 becomes 10, index 3, slider position 4. If the read
                // fails or the device is not a JmDevice, time stays 0 and matches the last entry.
                time = (byte)(time / 6);
            }

            // Linear search for an exact match. If no entry matches, index ends at
            // SleepTimeArray.Length (8) and the slider keeps its current position.
            int index = 0;
            foreach (double sleepTime in SleepTimeArray)
            {
                if (sleepTime == time)
                {
                    break;
                }
                index++;
            }

            if (index < SleepTimeArray.Length)
            {
                sliderSleepTime.Value = index + 1;
            }
        }
        #endregion

        /// <summary>
        /// One-time setup of the panel. ID must be set before CreateLedEffectButton, which indexes
        /// _currentLed.RegionList[ID].
        /// </summary>
        private void InitPage(PageLed mainLedPage, int id)
        {
            //参数
            _mainLedPage = mainLedPage;
            ID = id;

            //所有特效按键
            CreateLedEffectButton();

            //速度：滑块
            sliderSpeed.DataContext = this;

            // Positions 1 to SleepTimeArray.Length (8), one step per sleep entry; the 1-based
            // range matches the Value - 1 indexing in the slider handlers.
            sliderSleepTime.Minimum = 1;
            sliderSleepTime.Maximum = (double)SleepTimeArray.Length;

            // Interval is the auto-repeat delay of the slider's repeat buttons; the change and
            // tick steps of 1 keep the value on whole positions.
            sliderSleepTime.Interval = 1;
            sliderSleepTime.SmallChange = 1;
            sliderSleepTime.LargeChange = 1;
            sliderSleepTime.TickFrequency = 1;

            sliderSleepTime.DataContext = sleepTimeData;
            //方向按键
            this.btnDrctD2U.Tag = "/Images/Up.png";
            // Each direction button gets its arrow image path in Tag and the same dark background.
            this.btnDrctD2U.Background = new SolidColorBrush(Color.FromRgb(0x2b, 0x2b, 0x2b));
            this.btnDrctU2D.Tag = "/Images/Down.png";
            this.btnDrctU2D.Background = new SolidColorBrush(Color.FromRgb(0x2b, 0x2b, 0x2b));
            this.btnDrctL2R.Tag = "/Images/Right.png";
            this.btnDrctL2R.Background = new SolidColorBrush(Color.FromRgb(0x2b, 0x2b, 0x2b));
            this.btnDrctR2L.Tag = "/Images/Left.png";
            this.btnDrctR2L.Background = new SolidColorBrush(Color.FromRgb(0x2b, 0x2b, 0x2b));

            // Assumes the current device is a JmDeviceBase. Otherwise the as-cast yields null and
            // the next line throws NullReferenceException.
            JmDeviceBase jmDeviceBase = _currentDevice as JmDeviceBase;
            //亮度：最大值；最小值
            sliderBrightness.Minimum = jmDeviceBase.MinBrightness;
            sliderBrightness.Maximum = jmDeviceBase.MaxBrightness;


            if (_currentDevice is JmDevice)
            {
                gdMovingMouseLight.Visibility = Visibility.Visible;
                // GetMovingMouseLightClose maps straight onto the checkbox. Setting IsChecked to
                // true here raises Checked, which writes the same state back to the device through
                // CloseMovingMouseLight.
                if (((JmDevice)_currentDevice).GetMovingMouseLightClose())
                {
                    chkMovingMouseLight.IsChecked = true;
                }
                else
                {
                    chkMovingMouseLight.IsChecked = false;
                }
            }
            else
            {
                gdMovingMouseLight.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Rebuilds every language-dependent text: the sleep slider's end labels, the label for
        /// each position, the current selection and the effect button captions. Chinese uses the
        /// fixed "min" and "sec" strings, and other languages use LangKey.Min and LangKey.Sec.
        /// </summary>
        public void LanguageChanged()
        {
            if (LangLibrary.Language.LangId == LangLibrary.LanguageIndex.Chinese)
            {
                if (SleepTimeArray[0] == 0.5)
                {
                    sleepTimeData.MinValue = string.Format("30 sec");
                }
                else
                {
                    sleepTimeData.MinValue = string.Format("{0} min", SleepTimeArray[0]);
                }
            }
            else
            {
                if (SleepTimeArray[0] == 0.5)
                {
                    sleepTimeData.MinValue = string.Format("30 {0}", LangLibrary.Language.GetText(LangKey.Sec));
                }
                else
                {
                    sleepTimeData.MinValue = string.Format("{0} {1}", SleepTimeArray[0], LangLibrary.Language.GetText(LangKey.Min));
                }
            }

            // The right end of the slider is the 0 entry, which is labelled Never.
            sleepTimeData.MaxValue = string.Format("{0}", LangLibrary.Language.GetText(LangKey.Never));

            // A 0 entry becomes Never, and other entries become "<n> min". For example, entry 10
            // becomes "10 min" in Chinese, or 10 followed by the localized Min text.
            for (int i = 0; i < SleepTimeArray.Length; i++)
            {
                if (SleepTimeArray[i] == 0)
                {
                    SleepTimeString[i] = string.Format("{0}", LangLibrary.Language.GetText(LangKey.Never));
                }
                else if (SleepTimeArray[i] == 0.5)
                {
                    if (LangLibrary.Language.LangId == LangLibrary.LanguageIndex.Chinese)
                    {
                        SleepTimeString[i] = string.Format("30 sec");
                    }
                    else
                    {
                        SleepTimeString[i] = string.Format("30 {0}", LangLibrary.Language.GetText(LangKey.Sec));
                    }
                }
                else
                {
                    if (LangLibrary.Language.LangId == LangLibrary.LanguageIndex.Chinese)
                    {
                        SleepTimeString[i] = string.Format("{0} min", SleepTimeArray[i]);
                    }
                    else
                    {
                        SleepTimeString[i] = string.Format("{0} {1}", SleepTimeArray[i], LangLibrary.Language.GetText(LangKey.Min));
                    }
                }
            }

            // Re-applies the label for the current position so the visible selection switches
            // language at once, without waiting for a slider move.
            int index = (int)sliderSleepTime.Value - 1;

            sleepTimeData.SelectedValue = SleepTimeString[index];


            TgLedRegion region = _currentLed.RegionList[ID];


            // Each effect button's Tag holds the boxed effect id byte set in
            // CreateLedEffectButton. The id is unboxed to look up the caption key again.
            foreach (object child in this.wpContent.Children)
            {
                if (child is LedEffectButton)
                {
                    LedEffectButton button = child as LedEffectButton;
                    LangKey langKey = region.GetLanguageId((byte)button.Tag);
                    button.Content = LangLibrary.Language.GetText(langKey);
                }
            }

        }

        /// <summary>
        /// Rebuilds the effect button grid from the region's EffectList, in list order, with one
        /// 68×70 button per effect. The order here fixes the positions that SetEffectButtonState
        /// uses for scrolling.
        /// </summary>
        private void CreateLedEffectButton()
        {
            TgLedRegion region = _currentLed.RegionList[ID];

            int count = 0;
            // Clearing first means calling this again replaces the buttons rather than adding a
            // second set.
            this.wpContent.Children.Clear();

            foreach (byte effectId in region.EffectList)
            {
                //当效果为winlight时去掉
                if (effectId == 18)
                {
                    continue;
                }
                LedEffectButton effectButton = new LedEffectButton();
                effectButton.Width = 68;
                effectButton.Height = 70;
                effectButton.Foreground = new SolidColorBrush(Color.FromRgb(0xff, 0xff, 0xff));
                LangKey langKey = region.GetLanguageId(effectId);
                effectButton.Content = LangLibrary.Language.GetText(langKey);
                effectButton.VerticalContentAlignment = VerticalAlignment.Bottom;
                effectButton.Padding = new Thickness(0, 0, 0, 5);
                // The effect id stays in Tag as a byte, and btnLedEffect_Click,
                // SetEffectButtonState and LanguageChanged read it back from there.
                effectButton.Tag = effectId;
                effectButton.Click += new RoutedEventHandler(btnLedEffect_Click);
                effectButton.ToolTips = LangLibrary.Language.GetText(LangKey.EffectLocked);
                // Ids of 0x80 and above show the tips image, with the EffectLocked tooltip set
                // above; lower ids hide it.
                if (effectId >= 0x80)
                {
                    effectButton.ShowTipsImage = Visibility.Visible;
                }
                else
                {
                    effectButton.ShowTipsImage = Visibility.Hidden;
                }
                // Image file names come from region.GetEffcetImage. Every button starts in the
                // Normal state until SetEffectButtonState marks the active one.
                effectButton.TipsImage = new BitmapImage(new Uri(Global.ASSEMBLY_RESOURCE("/Images/Unstorability_Normal.png")));
                effectButton.NormalImage = new BitmapImage(new Uri(Global.ASSEMBLY_RESOURCE
                    (string.Format("/Images/LedEffect/{0}_Normal.png", region.GetEffcetImage(effectId)))));
                effectButton.PressedImage = new BitmapImage(new Uri(Global.ASSEMBLY_RESOURCE
                    (string.Format("/Images/LedEffect/{0}_Pressed.png", region.GetEffcetImage(effectId)))));

                this.wpContent.Children.Add(effectButton);
                count++;
            }
        }

        /// <summary>
        /// Returns true when at least one other LED device has a region at index ID whose
        /// EffectList contains this region's active effect. This means there is a device the effect
        /// can be copied to. Devices without that many regions are skipped.
        /// </summary>
        private bool IsEffectSyncedEnable()
        {
            bool result = false;
            ProfileLedParam param = _currentProfile.LedParams[ID];
            foreach (DeviceBase device in Global.AllDevices)
            {
                if (result) { break; }
                if (_currentDevice == device) { continue; }
                ILed led = device as ILed;
                if (led == null) { continue; }
                if (ID >= led.RegionList.Count) { continue; }
                foreach (byte id in led.RegionList[ID].EffectList)
                {
                    if (id == param.ActiveEffect)
                    {
                        result = true;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Switches the region to the clicked effect. Clicking the effect that is already active
        /// does nothing.
        /// </summary>
        private void btnLedEffect_Click(object sender, RoutedEventArgs e)
        {
            byte effectId = Convert.ToByte((sender as LedEffectButton).Tag);
            ProfileLedParam param = _currentProfile.LedParams[ID];

            if (effectId != param.ActiveEffect)
            {
                param.ActiveEffect = effectId;

                // The effect is stopped before the parameters change and started again after
                // LedEffectChanged has run.
                BelteTor.LedController.StopLedEffect();
                // Picking an effect here ends syncing for this region. Each other LED device then
                // gets its own selected profile's effect back through SetLedEffectByProfile.
                if (BelteTor.LedController.IsLedSynced[ID] == true) //按键灯效未同步，同步关闭。
                {
                    BelteTor.LedController.IsLedSynced[ID] = false;

                    foreach (DeviceBase device in Global.AllDevices)
                    {
                        ILed led = device as ILed;
                        if (led != null && device != _currentDevice)
                        {
                            led.SetLedEffectByProfile(device.sel_profile_id);
                        }
                    }
                }
                // Listeners receive the region's RegionId and the new effect id, for example to
                // call SetEffectButtonState.
                if (LedEffectChanged != null)
                {
                    LedEffectChanged(param.RegionId, effectId);
                }
                BelteTor.LedController.StartLedEffect(null, null);
            }
        }

        /// <summary>
        /// Re-evaluates the synced button after the active effect or the device list changes.
        /// </summary>
        public override void SetSyncedButton()
        {
            btnSynced.IsEnabled = IsEffectSyncedEnable();
        }
        /// <summary>
        /// Setting Value only moves the slider: brightness and speed are sent to the device on
        /// mouse release, not on value change.
        /// </summary>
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
        /// <summary>
        /// Marks the button whose Tag equals effect as the selected one: disabled, secondary colour
        /// and pressed image. It scrolls that button into view, and all other buttons return to
        /// enabled, white and normal.
        /// </summary>
        public override void SetEffectButtonState(byte effect)
        {
            int j = 0;
            TgLedRegion region = _currentLed.RegionList[ID];
            // Relies on every child being a LedEffectButton, as CreateLedEffectButton ensures; any
            // other element would throw InvalidCastException.
            foreach (LedEffectButton button in this.wpContent.Children)
            {
                j++;
                byte effectid = Convert.ToByte(button.Tag);
                if (effect == effectid)
                {
                    button.IsEnabled = false;
                    button.Foreground = new SolidColorBrush(Global.COLOR_SECONDARY);
                    button.NormalImage = new BitmapImage(new Uri(Global.ASSEMBLY_RESOURCE
        (string.Format("/Images/LedEffect/{0}_Pressed.png", region.GetEffcetImage(effect)))));
                    button.PressedImage = new BitmapImage(new Uri(Global.ASSEMBLY_RESOURCE
                        (string.Format("/Images/LedEffect/{0}_Pressed.png", region.GetEffcetImage(effect)))));

                    // columnNumber is ceil(j / 4), the line of four buttons the selected one sits
                    // in. For example, the 9th button gives 9 / 4 = 2 with remainder 1, so 3.
                    int columnNumber = j / 4;
                    if (j % 4 != 0)
                    {
                        columnNumber++;
                    }
                    if (columnNumber > 1)
                    {
                        double availHeight = scroller.ActualHeight > 100 ? scroller.ActualHeight : 250;
                        if (columnNumber * wpContent.ItemHeight > availHeight)
                            scroller.ScrollToVerticalOffset(columnNumber * wpContent.ItemHeight - availHeight);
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
                    button.IsEnabled = true;
                    button.Foreground = new SolidColorBrush(Color.FromRgb(0xff, 0xff, 0xff));
                    button.NormalImage = new BitmapImage(new Uri(Global.ASSEMBLY_RESOURCE
                        (string.Format("/Images/LedEffect/{0}_Normal.png", region.GetEffcetImage(effectid)))));
                    button.PressedImage = new BitmapImage(new Uri(Global.ASSEMBLY_RESOURCE
                        (string.Format("/Images/LedEffect/{0}_Pressed.png", region.GetEffcetImage(effectid)))));
                }
            }
        }

        /// <summary>
        /// Copies this region's ProfileLedParam into the same region index of every other LED
        /// device's current profile that has that region, then marks the region as synced. The
        /// button stays disabled until SetSyncedButton or Loaded enables it again.
        /// </summary>
        private void btnSynced_Click(object sender, RoutedEventArgs e)
        {
            foreach (DeviceBase device in Global.AllDevices)
            {
                ILed led = device as ILed;
                if (device != _currentDevice && led != null && ID < led.RegionList.Count)
                {
                    // Copy is called on the target device's parameter object with this device's
                    // object as the source.
                    device.CurrentProfile.LedParams[ID].Copy(_currentProfile.LedParams[ID]);
                }
            }
            BelteTor.LedController.IsLedSynced[ID] = true;
            btnSynced.IsEnabled = false;
            btnTip.Visibility = Visibility.Hidden;
        }


        /// <summary>
        /// Sends a brightness level for the region whose RegionId equals regionId. When synced, it
        /// goes to each LED device's selected profile; otherwise only to this device's. Returns
        /// whether the last write succeeded.
        /// </summary>
        public bool LedBrightnessChanged(byte regionId, byte level)
        {
            bool isSuccess = false;
            // Levels above 9 are capped at 9 before anything is sent.
            if (level > 9)
            {
                level = 9;
            }
            // isSuccess is not reset per device, so a device with no matching region keeps the
            // previous device's result. The loop stops at the first device where it is false, and
            // later devices are not written.
            if (BelteTor.LedController.IsLedSynced[ID])
            {
                foreach (DeviceBase device in Global.AllDevices)
                {
                    if (!device.IsSupportLed)
                    {
                        continue;
                    }

                    foreach (ProfileLedParam param in device.CurrentProfile.LedParams)
                    {
                        if (param.RegionId == regionId)
                        {
                            isSuccess = (device as ILed).SetLedBrigtness(device.sel_profile, regionId, level);
                            break;
                        }
                    }

                    if (!isSuccess)
                    {
                        break;
                    }
                }
            }
            else
            {
                // In the unsynced case the change applies only here, and a WaitForSave
                // notification is shown for 1000 on success.
                isSuccess = _currentLed.SetLedBrigtness(_currentDevice.sel_profile, regionId, level);
                if (isSuccess)
                {
                    _mainWindow.ShowNotification(LangLibrary.Language.GetText(LangKey.HostNoEffect), true, NotificationIndex.WaitForSave, 1000);
                }
            }
            return isSuccess;
        }
        /// <summary>
        /// PreviewMouseUp sends the value once, when the button is released, instead of on every
        /// ValueChanged step during a drag. The region's LedId is passed as the region id.
        /// </summary>
        private void sliderBrightness_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Released)
            {
                Slider slider = sender as Slider;
                LedBrightnessChanged(_currentLed.RegionList[ID].LedId, (byte)slider.Value);
            }
        }
        /// <summary>
        /// Re-sends the region's current effect, flag and colours with a new speed. This goes to
        /// every LED device when synced, otherwise to this one. Nothing is sent when the speed
        /// already equals the new value.
        /// </summary>
        public bool LedSpeedChanged(byte regionId, byte speed)
        {
            bool isSuccess = false;
            if (BelteTor.LedController.IsLedSynced[ID])
            {
                foreach (DeviceBase device in Global.AllDevices)
                {
                    if (!device.IsSupportLed)
                    {
                        continue;
                    }

                    foreach (ProfileLedParam param in device.CurrentProfile.LedParams)
                    {
                        if (regionId == param.RegionId)
                        {
                            // A matching region whose speed already equals the new one leaves
                            // isSuccess unchanged. For the first device that is false, so the loop
                            // then ends.
                            if (param != null && param.Speed != speed)
                            {
                                isSuccess = (device as ILed).SetLedEffect(param.RegionId, param.ActiveEffect, param.Flag, speed, param.ColorList, true);
                                break;
                            }
                            break;
                        }
                    }

                    if (!isSuccess)
                    {
                        break;
                    }
                }
            }
            else
            {
                // In the unsynced case the parameter is looked up by index ID in the current
                // profile, and success shows the WaitForSave notification.
                ProfileLedParam param = _currentProfile.LedParams[ID];
                if (param != null && param.Speed != speed)
                {
                    isSuccess = _currentLed.SetLedEffect(param.RegionId, param.ActiveEffect, param.Flag, speed, param.ColorList, true);
                    if (isSuccess)
                    {
                        _mainWindow.ShowNotification(LangLibrary.Language.GetText(LangKey.HostNoEffect), true, NotificationIndex.WaitForSave, 1000);
                    }
                }
            }
            return isSuccess;
        }
        /// <summary>
        /// Same release-only rule as the brightness slider, here passing the slider's byte value as
        /// the new speed.
        /// </summary>
        private void sliderSpeed_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Released)
            {
                Slider slider = sender as Slider;
                LedSpeedChanged(_currentLed.RegionList[ID].LedId, (byte)slider.Value);
            }
        }
        /// <summary>
        /// Loads a region's saved parameters into the controls. Direction buttons are enabled only
        /// for Wave. Speed is editable only for the listed animated effects. Brightness and sleep
        /// are disabled for effect 0. The sleep position is read back from the device.
        /// </summary>
        public override void SetLedParamControllerState(ProfileLedParam param)
        {
            //方向按钮是否可用
            if (param.ActiveEffect == (byte)LedEffectIndex.Wave)
            {
                btnDrctL2R.IsEnabled = btnDrctR2L.IsEnabled = btnDrctU2D.IsEnabled = btnDrctD2U.IsEnabled = true;
                gdDirection.Visibility = Visibility.Visible;
                // The saved Flag picks which direction button gets the highlighted border.
                SetDirctionButtonState((param.Flag));
            }
            else
            {
                gdDirection.Visibility = Visibility.Hidden;
            }
            //速度滑块是否可用
            gdSpeed.IsEnabled = param.ActiveEffect == (byte)LedEffectIndex.Breating
                || param.ActiveEffect == (byte)LedEffectIndex.Wave
                || param.ActiveEffect == (byte)LedEffectIndex.Shining
                || param.ActiveEffect == (byte)LedEffectIndex.BreatheScroller
                || param.ActiveEffect == (byte)LedEffectIndex.SineWave
                || param.ActiveEffect == (byte)LedEffectIndex.SteadyScroller
                || param.ActiveEffect == (byte)LedEffectIndex.QuickScroller
                || param.ActiveEffect == (byte)LedEffectIndex.BrushScroller
                || param.ActiveEffect == (byte)LedEffectIndex.Raindrop
                || param.ActiveEffect == (byte)LedEffectIndex.BrushScroller
                || param.ActiveEffect == (byte)LedEffectIndex.Flower
                || param.ActiveEffect == (byte)LedEffectIndex.RetroGame
                || param.ActiveEffect == (byte)LedEffectIndex.Ramp
            ;

            // The speed value is shown even when the speed grid is disabled for the current
            // effect.
            sliderSpeed.Value = param.Speed;

            //亮度滑块是否可用
            sliderBrightness.IsEnabled = param.ActiveEffect != 0;
            sliderBrightness.Value = param.Brightness;

            sliderSleepTime.IsEnabled = param.ActiveEffect != 0;
            // Unlike brightness and speed, the sleep position is not taken from param but read
            // from a JmDevice.
            SetSleepSliderValue();
        }

        /// <summary>
        /// Gives the button for flag a 1-pixel border in the theme colour and clears the border of
        /// the other three. The case comments name the direction for each flag.
        /// </summary>
        private void SetDirctionButtonState(byte flag)
        {
            switch (flag)
            {
                case 0://左->右
                    btnDrctL2R.BorderBrush = new SolidColorBrush(Global.COLOR_THEME);
                    btnDrctL2R.BorderThickness = new Thickness(1);
                    btnDrctR2L.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);
                    btnDrctR2L.BorderThickness = new Thickness(0);
                    btnDrctU2D.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);
                    btnDrctU2D.BorderThickness = new Thickness(0);
                    btnDrctD2U.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);
                    btnDrctD2U.BorderThickness = new Thickness(0);
                    break;
                case 1://右->左
                    btnDrctR2L.BorderBrush = new SolidColorBrush(Global.COLOR_THEME);
                    btnDrctR2L.BorderThickness = new Thickness(1);
                    btnDrctL2R.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);
                    btnDrctL2R.BorderThickness = new Thickness(0);
                    btnDrctU2D.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);
                    btnDrctU2D.BorderThickness = new Thickness(0);
                    btnDrctD2U.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);
                    btnDrctD2U.BorderThickness = new Thickness(0);
                    break;
                case 2://上->下
                    btnDrctU2D.BorderBrush = new SolidColorBrush(Global.COLOR_THEME);
                    btnDrctU2D.BorderThickness = new Thickness(1);
                    btnDrctL2R.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);
                    btnDrctL2R.BorderThickness = new Thickness(0);
                    btnDrctR2L.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);
                    btnDrctR2L.BorderThickness = new Thickness(0);
                    btnDrctD2U.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);
                    btnDrctD2U.BorderThickness = new Thickness(0);
                    break;
                case 3://下->上
                    btnDrctL2R.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);
                    btnDrctL2R.BorderThickness = new Thickness(0);
                    btnDrctR2L.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);
                    btnDrctR2L.BorderThickness = new Thickness(0);
                    btnDrctD2U.BorderBrush = new SolidColorBrush(Global.COLOR_THEME);
                    btnDrctD2U.BorderThickness = new Thickness(1);
                    btnDrctU2D.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);
                    btnDrctU2D.BorderThickness = new Thickness(0);
                    break;
                // Any flag other than 0 to 3 gets the same highlight as 0.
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

        /// <summary>
        /// Sends the region's current effect again with direction as its flag, keeping speed and
        /// colours. The highlight and WaitForSave notification change only if the device call
        /// succeeds, and nothing happens when the direction is unchanged.
        /// </summary>
        private void SetLedDirection(byte direction)
        {
            ProfileLedParam param = _currentProfile.LedParams[ID];
            if (param != null && param.Flag != direction)
            {
                if (_currentLed.SetLedEffect(param.RegionId, param.ActiveEffect, direction, param.Speed, param.ColorList, true))
                {
                    SetDirctionButtonState(direction);
                    _mainWindow.ShowNotification(LangLibrary.Language.GetText(LangKey.HostNoEffect), true, NotificationIndex.WaitForSave, 1000);
                }
            }
        }

        /// <summary>
        /// Each direction button passes its LedDirectionList value to SetLedDirection.
        /// </summary>
        private void btnDrctD2U_Click(object sender, RoutedEventArgs e)
        {
            SetLedDirection((byte)LedDirectionList.Down2Up);
        }
        private void btnDrctU2D_Click(object sender, RoutedEventArgs e)
        {
            SetLedDirection((byte)LedDirectionList.Up2Down);
        }
        private void btnDrctR2L_Click(object sender, RoutedEventArgs e)
        {
            SetLedDirection((byte)LedDirectionList.Right2Left);
        }
        private void btnDrctL2R_Click(object sender, RoutedEventArgs e)
        {
            SetLedDirection((byte)LedDirectionList.Left2Right);
        }

        /// <summary>
        /// Both Checked and Unchecked come here. A null IsChecked, the indeterminate state, calls
        /// neither branch.
        /// </summary>
        private void chkMovingMouseLight_CheckeChanged(object sender, RoutedEventArgs e)
        {
            CheckBox checkbox = sender as CheckBox;
            if (checkbox != null && checkbox.IsChecked == true)
            {
                CloseMovingMouseLight(true);
            }
            if (checkbox != null && checkbox.IsChecked == false)
            {
                CloseMovingMouseLight(false);
            }
        }

        /// <summary>
        /// Passes the checkbox state to SetMovingMouseLightClose; devices that are not JmDevice
        /// ignore it.
        /// </summary>
        private void CloseMovingMouseLight(bool LightingState)
        {
            if (_currentDevice is JmDevice)
            {
                ((JmDevice)_currentDevice).SetMovingMouseLightClose(LightingState);
            }
        }
    }
}
