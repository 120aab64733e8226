/*
 * Shows and edits a device's DPI LED settings: effect mode in a combo box, plus speed, brightness
 * and LED sleep time sliders. InitPage sets the device and the sleep slider's 1-based range. The
 * Loaded handler then reads the sleep time from the hardware, fills localized texts and colors,
 * and only afterwards subscribes the UI handlers; Unloaded removes them all again. Slider values
 * are written to the device only on a left-button release, and only when that slider's press flag
 * and its value-changed flag are both set. Effect changes go through SelectedDpiLedEffect, which
 * also decides which sliders are enabled.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.Generic;
using BelteTor;
using static LangLibrary.LangIndex;
using static UiLibrary.ThemeColorIndex;

namespace CaldeLor.Pages
{
    /// <summary>
    /// PageDpiLed.xaml 的互動邏輯
    /// </summary>
    public partial class PageDpiLed : PageParamModule
    {
        #region Variable

        /// <summary>
        /// 睡眠時間組合 String Array
        /// </summary>
        string[] SleepTimeString = new string[10];

        /// <summary>
        /// 睡眠時間組合 Double Array
        /// </summary>
        double[] SleepTimeArray = new double[] { 1, 3, 5, 10, 20, 30, 40, 0 };

        /// <summary>
        /// 睡眠時間 Data
        /// </summary>
        public SleepTimeData sleepTimeData = new SleepTimeData();

        /// <summary>
        /// Main window used to show the "setting saved" notification and as owner of the
        /// high-brightness warning dialog.
        /// </summary>
        MainWindow _mainWindow = null;

        /// <summary>
        /// 目前裝置
        /// </summary>
        BelteTor.DeviceBase _currentDevice = null;

        /// <summary>
        /// 目前使用的設定檔
        /// </summary>
        protected ProfileBase _currentProfile
        {
            get
            {
                // Reads straight from the device on every access, so it needs InitPage to have
                // stored a non-null device first.
                return _currentDevice.CurrentProfile;
            }
        }

        /// <summary>
        /// Slider值改變了
        /// </summary>
        bool _sliderValueChanged = false;

        /// <summary>
        /// Slider鼠標點下
        /// </summary>
        bool _sliderMouseDown = false;

        /// <summary>
        /// 速度Slider值改變了
        /// </summary>
        bool _sliderSpeedValueChanged = false;

        /// <summary>
        /// 速度Slider鼠標點下
        /// </summary>
        bool _sliderSpeedMouseDown = false;

        /// <summary>
        /// 亮度Slider值改變了
        /// </summary>
        bool _sliderBrightnessValueChanged = false;

        /// <summary>
        /// 亮度Slider鼠標點下
        /// </summary>
        bool _sliderBrightnessMouseDown = false;

        #endregion

        /// <summary>
        /// PageDpiLed
        /// </summary>
        /// <param name="mainWindow">主視窗</param>
        /// <param name="device">裝置</param>
        public PageDpiLed(MainWindow mainWindow, DeviceBase device, bool isMinAble = true)
        {
            // Must run before InitPage, because InitPage configures the named controls that
            // InitializeComponent creates.
            InitializeComponent();
            InitPage(mainWindow, device, isMinAble);

            // Handlers are attached in Loaded and detached in Unloaded rather than here, so a page
            // that is unloaded and loaded again is neither left subscribed to the global events
            // nor subscribed twice.
            this.Loaded += PageLiftedModule_Loaded;
            this.Unloaded += PageLiftedModule_Unloaded;
        }

        /// <summary>
        /// 頁面已被Loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PageLiftedModule_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs before the ValueChanged handlers are attached, so setting the initial slider
            // position does not mark the sleep slider as changed. LanguageChanged, called next,
            // reads sliderSleepTime.Value and so depends on this order.
            SetSleepSliderValue();
            LanguageChanged();
            ThemeChanged();
            Global.LanguageChanged += LanguageChanged;
            Global.ThemeChanged += ThemeChanged;
            cmbbDpiLed.SelectionChanged += CmbbDpiLed_SelectionChanged;

            // AddHandler with handledEventsToo set to true makes the handler run even when part of
            // the slider has already marked the mouse event as handled, so the press and release
            // flags are still recorded.
            sliderSpeed.AddHandler(UIElement.PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(SliderSpeed_PreviewMouseLeftButtonDown), true);
            sliderSpeed.AddHandler(UIElement.PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(SliderSpeed_PreviewMouseLeftButtonUp), true);
            sliderSpeed.ValueChanged += new RoutedPropertyChangedEventHandler<double>(SliderSpeed_ValueChanged);

            sliderBrightness.AddHandler(UIElement.PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(SliderBrightness_PreviewMouseLeftButtonDown), true);
            sliderBrightness.AddHandler(UIElement.PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(SliderBrightness_PreviewMouseLeftButtonUp), true);
            sliderBrightness.ValueChanged += new RoutedPropertyChangedEventHandler<double>(SliderBrightness_ValueChanged);

            sliderSleepTime.AddHandler(UIElement.PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(SliderSleepTime_PreviewMouseLeftButtonDown), true);
            sliderSleepTime.AddHandler(UIElement.PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(SliderSleepTime_PreviewMouseLeftButtonUp), true);
            sliderSleepTime.ValueChanged += new RoutedPropertyChangedEventHandler<double>(SliderSleepTime_ValueChanged);
        }

        /// <summary>
        /// 頁面已被Unloaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PageLiftedModule_Unloaded(object sender, RoutedEventArgs e)
        {
            Global.LanguageChanged -= LanguageChanged;
            Global.ThemeChanged -= ThemeChanged;
            cmbbDpiLed.SelectionChanged -= CmbbDpiLed_SelectionChanged;

            // A new delegate built over the same method and instance compares equal to the one
            // that was added, so RemoveHandler and -= detach the original subscriptions.
            sliderSpeed.RemoveHandler(UIElement.PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(SliderSpeed_PreviewMouseLeftButtonDown));
            sliderSpeed.RemoveHandler(UIElement.PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(SliderSpeed_PreviewMouseLeftButtonUp));
            sliderSpeed.ValueChanged -= new RoutedPropertyChangedEventHandler<double>(SliderSpeed_ValueChanged);

            sliderBrightness.RemoveHandler(UIElement.PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(SliderBrightness_PreviewMouseLeftButtonDown));
            sliderBrightness.RemoveHandler(UIElement.PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(SliderBrightness_PreviewMouseLeftButtonUp));
            sliderBrightness.ValueChanged -= new RoutedPropertyChangedEventHandler<double>(SliderBrightness_ValueChanged);

            sliderSleepTime.RemoveHandler(UIElement.PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(SliderSleepTime_PreviewMouseLeftButtonDown));
            sliderSleepTime.RemoveHandler(UIElement.PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(SliderSleepTime_PreviewMouseLeftButtonUp));
            sliderSleepTime.ValueChanged -= new RoutedPropertyChangedEventHandler<double>(SliderSleepTime_ValueChanged);
        }

        #region Slider Events

        /// <summary>
        /// Slider滑鼠按鍵鬆開
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SliderSleepTime_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The value is sent only if a left-button press began on this slider and the value
            // moved afterwards. A click with no change, or a change with no press, sends nothing,
            // and both flags are cleared before the write.
            if (_sliderValueChanged && _sliderMouseDown)
            {
                _sliderValueChanged = false;
                _sliderMouseDown = false;

                // Slider positions run from 1 to SleepTimeArray.Length, so subtracting 1 gives the
                // array index. For example, position 4 gives index 3, which is 10 minutes and is
                // sent as the raw value 60. Position 8 gives 0, which is sent as 0 and is shown as
                // the close option.
                int index = (int)(sender as Slider).Value - 1;
                double time = SleepTimeArray[index];
                // Only a JmDevice gets the sleep time written. For any other device, releasing the
                // slider just clears the flags.
                if (_currentDevice is JmDevice jmDevice)
                {
                    // The slider index is turned back into the minutes value from SleepTimeArray
                    // and scaled by 6 to the raw device value before it is sent.
                    jmDevice.SetLedSleepTime(_currentDevice.CurrentProfile.ProfileId, 0, (byte)(time * 6));
                }
            }
        }

        /// <summary>
        /// Slider滑鼠按鍵按下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SliderSleepTime_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marks that a drag or click started on the sleep slider; the release handler checks
            // and clears this flag.
            _sliderMouseDown = true;
        }

        /// <summary>
        /// Slider的數值已更改 !
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SliderSleepTime_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Slider slider = sender as Slider;
            if (slider != null)
            {
                // Casting to int truncates, so a fractional position such as 3.7 shows the text
                // for index 2. The text goes to sleepTimeData, which the slider uses as its
                // DataContext.
                int index = (int)slider.Value - 1;
                sleepTimeData.SelectedValue = SleepTimeString[index];
            }
            // The flag is raised on every value change, including changes made in code after the
            // handlers are attached.
            _sliderValueChanged = true;
        }

        #endregion
        #region Init

        /// <summary>
        /// 初始化設定
        /// </summary>
        void InitPage(MainWindow mainWindow, DeviceBase devie, bool isMinAble)
        {
            _mainWindow = mainWindow;
            _currentDevice = devie;

            // The slider works on 1-based positions into SleepTimeArray rather than on minutes, so
            // each step selects the next entry. The minimum of 1 also keeps the index computed
            // from Value at 0 or above.
            sliderSleepTime.Minimum = 1;
            sliderSleepTime.Maximum = SleepTimeArray.Length;
            sliderSleepTime.Interval = 1;
            sliderSleepTime.SmallChange = 1;
            sliderSleepTime.LargeChange = 1;
            sliderSleepTime.TickFrequency = 1;
            // Binding source for the sleep slider's minimum, maximum and selected-value texts,
            // which LanguageChanged and SliderSleepTime_ValueChanged fill in.
            sliderSleepTime.DataContext = sleepTimeData;

            btnMin.Tag = $"/Images/Minimized.png";
            btnMin.DataContext = this;
            btnTip.DataContext = this;
            // Hidden, unlike Collapsed, keeps the button's layout space while making it invisible.
            IsMinSizeAble = (isMinAble) ? Visibility.Visible : Visibility.Hidden;
        }
        #endregion

        #region Language / Theme

        /// <summary>
        /// 語系更動
        /// </summary>
        void LanguageChanged()
        {
            //狀態列定位名稱
            lbTitle.Content = Global.CurrentLang.MergeString("DPI", Global.CurrentLang.GetString(DpiLed));
            lbDpiLedMode.Content = Global.CurrentLang.GetString(LEDMode) + " :";
            lbBrightness.Content = Global.CurrentLang.GetString(Brightness) + " :";
            lbSpeed.Content = Global.CurrentLang.GetString(Speed) + " :";
            lbSleepTime.Content = Global.CurrentLang.GetString(SleepTime) + " :";
            btnTip.ToolTip = Global.CurrentLang.GetString(DpiLed);
            btnTip.Visibility = Visibility.Visible;

            // The combo box is filled and synced only for devices that report DPI LED support; the
            // device is then used through IDpiLed.
            if (_currentDevice.IsSupportDpiLed)
            {
                IDpiLed dpiLedDevice = _currentDevice as IDpiLed;
                List<string> arrDpiItems = new List<string>();
                int count = 0;
                // The combo items follow the order of the device's DpiLedEffect list. The
                // SelectedIndex mapping below uses fixed positions (off 0, BreathingA 1,
                // SteadyModeA 2), so the list is expected to be in that order.
                foreach (LedEffectIndex item in dpiLedDevice.DpiLedEffect)
                {
                    string str = Global.CurrentLang.GetString(TgLedRegion.EffectLanguageId((byte)item));
                    arrDpiItems.Add(str);
                    count++;
                }

                // Replacing ItemsSource on every language change rebuilds the item texts in the
                // new language.
                cmbbDpiLed.ItemsSource = arrDpiItems;
                //設定選值
                switch ((LedEffectIndex)_currentDevice.CurrentProfile.DpiParam.DpiLed.Effect)
                {
                    case LedEffectIndex.off:
                        cmbbDpiLed.SelectedIndex = 0;
                        break;
                    case LedEffectIndex.BreathingA:
                        cmbbDpiLed.SelectedIndex = 1;
                        break;
                    case LedEffectIndex.SteadyModeA:
                        cmbbDpiLed.SelectedIndex = 2;
                        break;
                    default:
                        cmbbDpiLed.SelectedIndex = 0;
                        break;
                }
                // Passing false refreshes the slider values and enabled states from the profile
                // without sending anything to the device. The combo box assignments above are also
                // ignored by CmbbDpiLed_SelectionChanged, because the dropdown is closed.
                SelectedDpiLedEffect(cmbbDpiLed.SelectedIndex, false);
            }

            #region sleepTime

            // English uses fixed "min" and "sec" suffixes; other languages take the localized
            // Minute or Second word. With the current array the minimum label becomes "1 min".
            if (Global.CurrentLang.LangKey == "EN")
            {
                if (SleepTimeArray[0] == 0.5)
                    sleepTimeData.MinValue = string.Format(@"30 sec");
                else
                    sleepTimeData.MinValue = string.Format(@"{0} min", SleepTimeArray[0]);
            }
            else
            {
                if (SleepTimeArray[0] == 0.5)
                    sleepTimeData.MinValue = string.Format(@"30 {0}", Global.CurrentLang.GetString(Second));
                else
                    sleepTimeData.MinValue = string.Format(@"{0} {1}", SleepTimeArray[0], Global.CurrentLang.GetString(Minute));
            }
            // The maximum label is always the close text, which matches the last array entry being
            // 0.
            sleepTimeData.MaxValue = string.Format(@"{0}", Global.CurrentLang.GetString(SleepTime_Close));


            // Builds one display string per array entry: 0 becomes the close text, 0.5 becomes 30
            // seconds, and any other value becomes that number of minutes. For example, 20 gives
            // "20 min" in English.
            for (int i = 0; i < SleepTimeArray.Length; i++)
            {
                if (SleepTimeArray[i] == 0)
                    SleepTimeString[i] = string.Format(@"{0}", Global.CurrentLang.GetString(SleepTime_Close));
                else if (SleepTimeArray[i] == 0.5)
                {
                    if (Global.CurrentLang.LangKey == "EN")
                    {
                        SleepTimeString[i] = string.Format(@"30 sec");
                    }
                    else
                    {
                        SleepTimeString[i] = string.Format(@"30 {0}", Global.CurrentLang.GetString(Second));
                    }
                }
                else
                {
                    if (Global.CurrentLang.LangKey == "EN")
                    {
                        SleepTimeString[i] = string.Format(@"{0} min", SleepTimeArray[i]);
                    }
                    else
                    {
                        SleepTimeString[i] = string.Format(@"{0} {1}", SleepTimeArray[i], Global.CurrentLang.GetString(Minute));
                    }
                }
            }
            // Refreshes the shown selection in the new language. Without this line the
            // old-language text would stay until the slider moved.
            int selectedIndex = (int)sliderSleepTime.Value - 1;
            sleepTimeData.SelectedValue = SleepTimeString[selectedIndex];
            #endregion
        }

        /// <summary>
        /// 更換主題
        /// </summary>
        void ThemeChanged()
        {
            Brush temp;
            // Dark mode uses the theme color for the title and slider borders, white text and dark
            // gray backgrounds. Any other mode uses the secondary color, black text and white
            // backgrounds.
            if (Global.theme.Mode == UiLibrary.ThemeColorIndex.Dark)
            {
                // The same brush instance is reused for the title foreground and both slider
                // borders.
                lbTitle.Foreground = temp = new SolidColorBrush(Global.COLOR_THEME);
                sliderSpeed.BorderBrush = sliderBrightness.BorderBrush = temp;

                cmbbDpiLed.Foreground = sliderBrightness.Foreground = sliderSpeed.Foreground = lbDpiLedMode.Foreground 
                    = lbBrightness.Foreground = lbSpeed.Foreground = lbSleepTime.Foreground = sliderSleepTime.Foreground = btnTip.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
                // Tag carries a background color as a hex string rather than a Brush.
                btnTip.Tag = $"#313131";
                btnTip.BorderBrush = new SolidColorBrush(System.Windows.Media.Color.FromRgb(0xE0, 0xE0, 0xE0));

                cmbbDpiLed.Background = sliderBrightness.Background = sliderSpeed.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(0x31, 0x31, 0x31));
                sliderSleepTime.BorderBrush = new SolidColorBrush(Global.COLOR_THEME);
            }
            else
            {
                lbTitle.Foreground = temp = new SolidColorBrush(Global.COLOR_SECONDARY);
                sliderSpeed.BorderBrush = sliderBrightness.BorderBrush = temp;

                lbDpiLedMode.Foreground = lbBrightness.Foreground = lbSpeed.Foreground = lbSleepTime.Foreground 
                    = sliderSleepTime.Foreground = btnTip.Foreground = new SolidColorBrush(Global.COLOR_BLACK);
                btnTip.Tag = $"#F0F0F0";
                btnTip.BorderBrush = cmbbDpiLed.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(0x31, 0x31, 0x31));
                cmbbDpiLed.Background = sliderBrightness.Background = sliderSpeed.Background = new SolidColorBrush(Global.COLOR_WHITE);
                sliderSleepTime.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);
            }
        }

        #endregion
        /// <summary>
        /// 依照硬體設定來設定Slider數值
        /// </summary>
        public void SetSleepSliderValue()
        {
            // Starts at 0 so that a failed read, or a device that is not a JmDevice, matches the 0
            // entry and puts the slider on the close position.
            byte value = 0;

            if (_currentDevice is JmDevice jmDevice)
            {
                if (jmDevice.GetLedSleepTime(_currentProfile.ProfileId, 0, ref value))
                {
                    // Converts the raw device value back to minutes, the reverse of the ×6 used
                    // when writing. Integer division on the byte means raw 60 becomes 10, while
                    // raw 64 also becomes 10.
                    value /= 6;
                }
            }

            int count = 0;
            // Linear search for the entry equal to the minutes value. For example, 10 minutes
            // stops at count 3.
            foreach (double item in SleepTimeArray)
            {
                if (item == value)
                    break;
                count++;
            }

            // When no entry matches (for example 2 minutes), count equals the array length and the
            // slider keeps its current position.
            if (count < SleepTimeArray.Length)
            {
                // Adds 1 because slider positions are 1-based, so count 3 becomes position 4.
                sliderSleepTime.Value = count + 1;
            }
        }

        #region DpiLed Events

        /// <summary>
        /// LED灯光模式 ComboBox選項改變
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CmbbDpiLed_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cmb = sender as ComboBox;
            // Acts only while the dropdown list is open, so SelectedIndex assignments made by the
            // page itself (and selection changes made while the list is closed) do not send an
            // effect command.
            if (cmb != null && cmb.IsDropDownOpen == true && cmb.SelectedIndex > -1)
            {
                SelectedDpiLedEffect(cmb.SelectedIndex);
            }
        }
        #endregion

        #region Slider Event

        /// <summary>
        /// Slider速度 滑鼠按鈕鬆開
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SliderSpeed_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_sliderSpeedValueChanged && _sliderSpeedMouseDown)
            {
                _sliderSpeedValueChanged = false;
                _sliderSpeedMouseDown = false;


                // The slider value is cast straight to a byte for the speed command, with no
                // scaling.
                double value = (sender as Slider).Value;
                if (_currentDevice is IDpiLed dpiLedDevice)
                {
                    DpiLedInterface.SetDpiLedSpeed(dpiLedDevice, _currentDevice.CurrentProfile, (byte)value);
                    // The saved notification is shown after the call, whatever SetDpiLedSpeed
                    // returns.
                    _mainWindow.ShowNotification(Global.CurrentLang.GetString(SettingSaved), true, NotificationIndex.WaitForSave, 1000);
                }
            }
        }

        /// <summary>
        /// Slider速度 滑鼠按鈕點下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SliderSpeed_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _sliderSpeedMouseDown = true;
        }

        /// <summary>
        /// Slider速度 數值已更改
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SliderSpeed_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            _sliderSpeedValueChanged = true;
        }

        /// <summary>
        /// Slider亮度 滑鼠按鈕鬆開
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SliderBrightness_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Follows the same press-and-change rule as the other sliders before writing to the
            // device.
            if (_sliderBrightnessValueChanged && _sliderBrightnessMouseDown)
            {
                _sliderBrightnessValueChanged = false;
                _sliderBrightnessMouseDown = false;
                Slider slider = sender as Slider;
                double value = slider.Value;
                if (_currentDevice is IDpiLed dpiLedDevice)
                {
                    // Scales the slider's 0–10 steps to a 0–255 byte. For example, 10 gives 255,
                    // and 5 gives 127.5, which the cast truncates to 127. SelectedDpiLedEffect
                    // rounds 127 back to 5.
                    if (DpiLedInterface.SetDpiLedBrightness(dpiLedDevice, _currentDevice.CurrentProfile, (byte)(value * 255 / 10)))
                    {
                        // At full brightness on a wireless device, a modal warning is shown when
                        // the HighEnergy notification flag check passes. ShowDialog blocks, so the
                        // saved notification appears only after the dialog closes.
                        if (value == slider.Maximum)
                        {
                            if (_currentDevice is BelteTor.IWireless && Global.CheckNotificationFlag(NotificationIndex.HighEnergy))
                            {
                                WndNoticeMsgBox wndNoticeMsgBox = new WndNoticeMsgBox(Global.CurrentLang.GetString(IllumConsumeEnable), Global.CurrentLang.GetString(warning), NotificationIndex.HighEnergy);
                                wndNoticeMsgBox.Owner = _mainWindow;
                                wndNoticeMsgBox.ShowDialog();
                            }
                        }
                        _mainWindow.ShowNotification(Global.CurrentLang.GetString(SettingSaved), true, NotificationIndex.WaitForSave, 1000);
                    }
                }
            }
        }

        /// <summary>
        /// Slider亮度 滑鼠按鈕按下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SliderBrightness_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _sliderBrightnessMouseDown = true;
        }

        /// <summary>
        /// Slider亮度 數值已更改
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SliderBrightness_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            _sliderBrightnessValueChanged = true;
        }
        #endregion

        /// <summary>
        /// 依照Profile來設定UI值
        /// </summary>
        public override void SetByProfile()
        {
            // Re-syncs the UI after the current profile changes, using the same effect-to-index
            // mapping as LanguageChanged and again without sending a command.
            switch ((LedEffectIndex)_currentDevice.CurrentProfile.DpiParam.DpiLed.Effect)
            {
                case LedEffectIndex.off:
                    cmbbDpiLed.SelectedIndex = 0;
                    break;
                case LedEffectIndex.BreathingA:
                    cmbbDpiLed.SelectedIndex = 1;
                    break;
                case LedEffectIndex.SteadyModeA:
                    cmbbDpiLed.SelectedIndex = 2;
                    break;
                default:
                    cmbbDpiLed.SelectedIndex = 0;
                    break;
            }
            SelectedDpiLedEffect(cmbbDpiLed.SelectedIndex, false);
        }

        #region Method

        /// <summary>
        /// 選擇的DpiLED效果
        /// </summary>
        /// <param name="selectedId"> 選值 </param>
        public void SelectedDpiLedEffect(int selectedId, bool setCmd = true)
        {
            // Does nothing for devices that do not implement IDpiLed. The combo index is turned
            // into an effect byte, and then the slider states and values are taken from the
            // current profile.
            if (_currentDevice is IDpiLed dpiLedDevice)
            {
                ProfileBase info = _currentDevice.CurrentProfile;

                // The default profile's effect is kept only when selectedId is outside 0–2; in
                // that case the enabled states of the speed and brightness sliders are left as
                // they were.
                byte temp = _currentDevice.ProfileDefalut.DpiParam.DpiLed.Effect;

                switch (selectedId)
                {
                    case 0:
                        temp = 0;
                        // Off disables both sliders; index 1 enables only brightness, and index 2
                        // enables only speed.
                        sliderSpeed.IsEnabled = sliderBrightness.IsEnabled = false;
                        break;
                    case 1:
                        temp = 1;
                        sliderSpeed.IsEnabled = false;
                        sliderBrightness.IsEnabled = true;
                        break;
                    case 2:
                        temp = 2;
                        sliderSpeed.IsEnabled = true;
                        sliderBrightness.IsEnabled = false;
                        break;
                }
                //設定Slider的值
                sliderSpeed.Value = info.DpiParam.DpiLed.Speed;
                // Reverses the 0–255 brightness byte into 0–10 slider steps. For example, 127 × 10
                // / 255 is about 4.98, which rounds to 5.
                sliderBrightness.Value = Math.Round(info.DpiParam.DpiLed.Brightness * 10 / 255f, 0);

                // The sleep time slider can be used only while the chosen effect is not off.
                sliderSleepTime.IsEnabled = temp != 0;

                if (setCmd)
                {
                    // Sends the new effect together with the profile's stored brightness and
                    // speed, not values read from the sliders.
                    if (DpiLedInterface.SetDpiLedEffect(dpiLedDevice, info, temp, info.DpiParam.DpiLed.Brightness, info.DpiParam.DpiLed.Speed))
                    {
                        _mainWindow.ShowNotification(Global.CurrentLang.GetString(SettingSaved), true, NotificationIndex.WaitForSave, 1000);
                    }
                }
            }
        }

        #endregion

        #region Size Event

        /// <summary>
        /// 設定一般模式下的大小
        /// </summary>
        public override void SetNormalSize(double normalHeight)
        {
            // Adds 20 to the height given by the caller. The height is stored even while
            // minimized, and the page is resized only when it is not minimized.
            _normalHeight = normalHeight + 20;
            if (!_isMinSize)
            {
                Height = _normalHeight;
            }
        }
        /// <summary>
        /// 縮小/放大視窗
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnMin_Click(object sender, RoutedEventArgs e)
        {
            SwitchSize();

            // After SwitchSize, IsMinSize reflects the new state. btnTip's opacity is animated
            // from 1 to 0 when the page is minimized and from 0 to 1 when it is expanded.
            if (IsMinSize)
            {
                UiLibrary.AnimationEffect.OpacityAnimationShow(btnTip, 1, 0, 200);
            }
            else
            {
                UiLibrary.AnimationEffect.OpacityAnimationShow(btnTip, 0, 1, 200);
            }
        }
        #endregion
    }
}
