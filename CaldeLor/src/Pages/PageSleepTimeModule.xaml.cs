/*
 * Presents a slider for choosing how long a battery device waits before sleeping, and writes the
 * chosen time to the device. Slider positions 1 to 8 map onto the minute values in SleepTimeArray,
 * and SleepTimeString holds a localized label for each position that is rebuilt on every language
 * change. A write happens only when a left-button press is followed by a value change and then a
 * release, so a drag sends one write instead of one per step. SetSleepSliderValue reads the stored
 * time for the current profile and moves the slider to match. Language, theme and slider handlers
 * are attached on Loaded and detached on Unloaded.
 */
using CaldeLor.Controls;
using BelteTor;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using UiLibrary;

namespace CaldeLor.Pages
{
    public partial class PageSleepTimeModule : PageParamModule
    {
        MainWindow _mainWindow;
        DeviceBase _currentDevice;

        /// <summary>
        /// isMinAble decides whether the minimize button is shown; event handlers are attached
        /// later, in Loaded.
        /// </summary>
        public PageSleepTimeModule(MainWindow mainWindow, DeviceBase device, bool isMinAble = true)
        {
            InitializeComponent();
            InitPage(mainWindow, device, isMinAble);
            Loaded += PageLiftedModule_Loaded;
            Unloaded += PageLiftedModule_Unloaded;
        }

        private void PageLiftedModule_Loaded(object sender, RoutedEventArgs e)
        {
            // Both run once before subscribing so labels and colors are current; LanguageChanged
            // must fill SleepTimeString before the ValueChanged handler below reads it.
            this.LanguageChanged();
            this.ThemeChanged();

            Global.LanguageChanged += LanguageChanged;
            Global.ThemeChanged += ThemeChanged;

            // Passing true for handledEventsToo lets these preview handlers run even when the
            // slider's own parts mark the mouse events handled.
            sliderSleepTime.AddHandler(Slider.PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(SliderSleepTime_PreviewMouseLeftButtonDown), true);
            sliderSleepTime.AddHandler(Slider.PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(SliderSleepTime_PreviewMouseLeftButtonUp), true);
            sliderSleepTime.ValueChanged += SliderSleepTime_ValueChanged;
        }

        private void PageLiftedModule_Unloaded(object sender, RoutedEventArgs e)
        {
            Global.LanguageChanged -= LanguageChanged;
            Global.ThemeChanged -= ThemeChanged;

            // A new delegate for the same method on the same instance compares equal, so these
            // calls remove the handlers added in Loaded.
            sliderSleepTime.RemoveHandler(Slider.PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(SliderSleepTime_PreviewMouseLeftButtonDown));
            sliderSleepTime.RemoveHandler(Slider.PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(SliderSleepTime_PreviewMouseLeftButtonUp));
            sliderSleepTime.ValueChanged -= SliderSleepTime_ValueChanged;
        }

        /// <summary>
        /// A write needs both flags to be true at release: one records a value change since the
        /// last write or profile load, and the other records a press on the slider.
        /// </summary>
        bool _sliderValueChanged = false;
        bool _sliderMouseDown = false;
        /// <summary>
        /// Minutes per slider position, where position n uses entry n-1; 0 stands for never sleep
        /// and sits at the right end.
        /// </summary>
        double[] SleepTimeArray = new double[] { 1, 3, 5, 10, 20, 30, 40, 0 };
        /// <summary>
        /// Only the first SleepTimeArray.Length slots are filled, indexed by the same
        /// position-minus-one rule.
        /// </summary>
        string[] SleepTimeString = new string[10];
        public SleepTimeData sleepTimeData = new SleepTimeData();

        private void InitPage(MainWindow mainWindow, DeviceBase device, bool isMinAble)
        {
            _mainWindow = mainWindow;
            _currentDevice = device;

            btnMin.Tag = "/Images/Minimized.png";
            btnMin.DataContext = this;
            btnTip.DataContext = this;

            IsMinSizeAble = isMinAble ? Visibility.Visible : Visibility.Hidden;

            // Minimum 1, Maximum equal to the array length and a step of 1 keep every value a
            // whole position, so Value - 1 always falls inside SleepTimeArray.
            sliderSleepTime.Minimum = 1;
            sliderSleepTime.Maximum = SleepTimeArray.Length;
            sliderSleepTime.Interval = 1;
            sliderSleepTime.SmallChange = 1;
            sliderSleepTime.LargeChange = 1;
            sliderSleepTime.TickFrequency = 1;

            sliderSleepTime.DataContext = sleepTimeData;
        }

        public override void SetByProfile()
        {
            this.SetSleepSliderValue();
        }

        private void LanguageChanged()
        {
            lbTitle.Content = Global.CurrentLang.GetString(LangLibrary.LangIndex.lb_SleepingTime);
            btnTip.ToolTip = Global.CurrentLang.GetString(LangLibrary.LangIndex.tip_SleepingTime);

            // The minimum label shows the first entry; an entry of 0.5 minutes is shown as 30
            // seconds, and any other entry as its minute count, with fixed English units for EN
            // and localized units otherwise.
            if (Global.CurrentLang.LangKey == "EN")
            {
                if (SleepTimeArray[0] == 30d / 60)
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
                if (SleepTimeArray[0] == 30d / 60)
                {
                    sleepTimeData.MinValue = string.Format("30 {0}", Global.CurrentLang.GetString(LangLibrary.LangIndex.lb_second));
                }
                else
                {
                    sleepTimeData.MinValue = string.Format("{0} {1}", SleepTimeArray[0], Global.CurrentLang.GetString(LangLibrary.LangIndex.lb_minute));
                }
            }
            // The maximum label is the never-sleep text because the last entry is 0.
            sleepTimeData.MaxValue = string.Format("{0}", Global.CurrentLang.GetString(LangLibrary.LangIndex.op_neverSleep));

            // For example, an entry of 10 gives "10 min" in English, and an entry of 0 gives the
            // never-sleep text.
            for (int i = 0; i < SleepTimeArray.Length; i++)
            {
                if (SleepTimeArray[i] == 0)
                {
                    SleepTimeString[i] = string.Format("{0}", Global.CurrentLang.GetString(LangLibrary.LangIndex.op_neverSleep));
                }
                else if (SleepTimeArray[i] == 30d / 60)
                {
                    if (Global.CurrentLang.LangKey == "EN")
                    {
                        SleepTimeString[i] = string.Format("30 sec");
                    }
                    else
                    {
                        SleepTimeString[i] = string.Format("30 {0}", Global.CurrentLang.GetString(LangLibrary.LangIndex.lb_second));
                    }
                }
                else
                {
                    if (Global.CurrentLang.LangKey == "EN")
                    {
                        SleepTimeString[i] = string.Format("{0} min", SleepTimeArray[i]);
                    }
                    else
                    {
                        SleepTimeString[i] = string.Format("{0} {1}", SleepTimeArray[i], Global.CurrentLang.GetString(LangLibrary.LangIndex.lb_minute));
                    }
                }
            }
            // Refreshes the shown selection in the new language; slider value 1 reads slot 0.
            int index = (int)(sliderSleepTime.Value) - 1;
            sleepTimeData.SelectedValue = SleepTimeString[index];
        }

        private void ThemeChanged()
        {
            if (Global.theme.Mode == ThemeColorIndex.Light)
            {
                // One chained assignment gives the title and the slider border the same brush.
                this.lbTitle.Foreground = this.sliderSleepTime.BorderBrush = new SolidColorBrush(Global.COLOR_THEME);
                this.sliderSleepTime.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
                this.btnTip.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
                // Tag carries a hex color string for the tip button that differs between the two
                // themes.
                btnTip.Tag = "#313131";
                btnTip.BorderBrush = new SolidColorBrush(Color.FromRgb(224, 224, 224));
            }
            else
            {
                this.lbTitle.Foreground = this.sliderSleepTime.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);
                this.sliderSleepTime.Foreground = new SolidColorBrush(Global.COLOR_BLACK);
                this.btnTip.Foreground = new SolidColorBrush(Global.COLOR_BLACK);
                btnTip.Tag = "#F0F0F0";
                btnTip.BorderBrush = new SolidColorBrush(Color.FromRgb(49, 49, 49));
            }
        }

        private void SliderSleepTime_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A release without a prior press on the slider, or with no value change since the
            // last write, writes nothing, so a click that leaves the slider in place sends
            // nothing.
            if (!_sliderValueChanged || !_sliderMouseDown)
            {
                return;
            }
            // Both flags are cleared before the write so the next drag starts fresh.
            _sliderValueChanged = false;
            _sliderMouseDown = false;
            int index = (int)((sender as Slider).Value) - 1;
            // For example, slider position 4 gives index 3, which is 10 minutes and is sent as 600
            // seconds; position 8 sends 0 seconds for never sleep.
            double sleepTime = SleepTimeArray[index];

            if (Global.CurrDevice is IBattery device)
            {
                // The notification appears only when the write returns true and this page's device
                // is a JmDevice; a failed write shows nothing.
                if (BatteryInterface.SetBatteryTime2Sleep(device, Global.CurrDevice.CurrentProfile.ProfileId, (int)(sleepTime * 60)))
                {
                    if (_currentDevice is JmDevice)
                    {
                        _mainWindow.ShowNotification(Global.CurrentLang.GetString(LangLibrary.LangIndex.Tip_WriteEffectSettingSuccess), true, NotificationIndex.WaitForSave, 1000);
                    }
                }
            }
        }

        private void SliderSleepTime_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _sliderMouseDown = true;
        }

        private void SliderSleepTime_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (sender is Slider slider)
            {
                // Updates the label while the thumb moves, before any write happens at release.
                int index = (int)(slider.Value) - 1;
                sleepTimeData.SelectedValue = SleepTimeString[index];
            }
            // This is also set by programmatic changes, which is why SetSleepSliderValue clears it
            // afterwards.
            _sliderValueChanged = true;
        }

        public void SetSleepSliderValue()
        {
            if (_currentDevice != null && _currentDevice.HasBattery)
            {
                // The battery check uses _currentDevice, while the read goes to Global.CurrDevice
                // and its current profile.
                IBattery device = Global.CurrDevice as IBattery;
                int LastTime2Sleep = 0;
                if (BatteryInterface.GetBatteryTime2Sleep(device, Global.CurrDevice.CurrentProfile.ProfileId, out LastTime2Sleep))
                {
                    int index = 0;
                    // Converts the device's seconds to minutes and looks for an exact match; for
                    // example, 1200 seconds is 20 minutes, found at index 4, so the slider moves
                    // to position 5.
                    foreach (double item in SleepTimeArray)
                    {
                        if (item == (LastTime2Sleep / 60d))
                        {
                            break;
                        }
                        index++;
                    }
                    // If no entry matches, index ends at the array length and the slider is left
                    // unchanged.
                    if (index < SleepTimeArray.Length)
                    {
                        sliderSleepTime.Value = (index + 1);
                        // Setting Value raises ValueChanged once the handlers are attached, which
                        // sets the flag; clearing it stops a later click without movement from
                        // writing the loaded value back.
                        _sliderValueChanged = false;
                    }
                }
            }
        }

        private void btnMin_Click(object sender, RoutedEventArgs e)
        {
            SwitchSize();
            // The tip button fades out over a duration of 200 when the page is minimized after
            // SwitchSize, and fades back in otherwise.
            if (IsMinSize)
            {
                AnimationEffect.OpacityAnimationShow(btnTip, 1.0, 0, 200, null);
            }
            else
            {
                AnimationEffect.OpacityAnimationShow(btnTip, 0, 1.0, 200, null);
            }
        }
    }
}
