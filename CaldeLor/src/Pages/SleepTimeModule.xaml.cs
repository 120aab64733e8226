/*
 * Shows the device's sleep time as a slider of minute choices with localized labels, and writes a
 * new value to the battery device only when the user lets go of the slider by mouse or key.
 * InitControl fixes the slider to positions 1 to the array length, Loaded builds the label strings
 * through LanguageChanged before attaching the input handlers, and Unloaded detaches them again. A
 * value change and a press must both be seen before a release converts the chosen minutes to
 * seconds and sends them. SetSleepSliderValue moves the slider to the device's reading and clears
 * the change flag, so that move is not sent back.
 */
namespace CaldeLor.Pages
{
    using BelteTor;
    using LangLibrary;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// SleepTimeModule.xaml 的交互逻辑
    /// </summary>
    public partial class SleepTimeModule : ParamModule
    {
        /// <summary>
        /// These two flags form a pair, so a release without a drag, or a change made in code,
        /// sends no command.
        /// </summary>
        private bool _sliderValueChanged = false;
        private bool _sliderMouseDown = false;

        /// <summary>
        /// The array holds ten entries, but only the first SleepTimeArray.Length are filled and
        /// read.
        /// </summary>
        private string[] SleepTimeString = new string[10];
        /// <summary>
        /// Entries are minutes. The last entry, 0, means never and is the slider maximum.
        /// </summary>
        private double[] SleepTimeArray = new double[8] { 1, 3, 5, 10, 20, 30, 40, 0 };
        /// <summary>
        /// The slider's DataContext, holding the left, right and selected labels.
        /// </summary>
        public SleepTimeData sleepTimeData = new SleepTimeData();

        /// <summary>
        /// InitControl must run after InitializeComponent because it configures sliderSleepTime,
        /// which only exists once the XAML is loaded.
        /// </summary>
        public SleepTimeModule(MainWindow mainWindow, DeviceBase device)
        {
            this.InitializeComponent();
            this.InitControl(mainWindow, device);

            this.Loaded += SleepTimeModule_Loaded;
            this.Unloaded += SleepTimeModule_Unloaded;
        }

        private void SleepTimeModule_Loaded(object sender, RoutedEventArgs e)
        {
            // The label strings are built before ValueChanged is attached, because that handler
            // reads them by slider position.
            this.LanguageChanged();
            Global.LanguageChanged += LanguageChanged;

            // Passing true for handledEventsToo lets these handlers still run when the Slider
            // marks the press as handled itself.
            sliderSleepTime.AddHandler(PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(SliderSleepTime_PreviewMouseLeftButtonDown), true);
            sliderSleepTime.AddHandler(PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(SliderSleepTime_PreviewMouseLeftButtonUp), true);
            sliderSleepTime.AddHandler(PreviewKeyUpEvent, new KeyEventHandler(SliderSleepTime_PreviewKeyUp), true);
            sliderSleepTime.ValueChanged += SliderSleepTime_ValueChanged;
        }

        /// <summary>
        /// Each handler added in Loaded is removed here, so a later Loaded does not subscribe the
        /// same handler twice.
        /// </summary>
        private void SleepTimeModule_Unloaded(object sender, RoutedEventArgs e)
        {
            Global.LanguageChanged -= LanguageChanged;

            sliderSleepTime.RemoveHandler(PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(SliderSleepTime_PreviewMouseLeftButtonDown));
            sliderSleepTime.RemoveHandler(PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(SliderSleepTime_PreviewMouseLeftButtonUp));
            sliderSleepTime.RemoveHandler(PreviewKeyUpEvent, new KeyEventHandler(SliderSleepTime_PreviewKeyUp));
            sliderSleepTime.ValueChanged -= SliderSleepTime_ValueChanged;
        }

        #region Init

        /// <summary>
        /// The base class must run first so _currentDevice is set before anything uses it.
        /// </summary>
        protected override void InitControl(MainWindow mainWindow, DeviceBase device)
        {
            /*基类函数需要首先执行*/
            base.InitControl(mainWindow, device);

            // Positions run from 1 to the array length in steps of 1, so position p reads entry p
            // - 1. For example, position 8 is the final 0, never.
            sliderSleepTime.Minimum = 1;
            sliderSleepTime.Maximum = SleepTimeArray.Length;
            sliderSleepTime.Interval = 1;
            sliderSleepTime.SmallChange = 1;
            sliderSleepTime.LargeChange = 1;
            sliderSleepTime.TickFrequency = 1;
            // The XAML bindings read their labels from sleepTimeData through this DataContext.
            sliderSleepTime.DataContext = sleepTimeData;
        }

        #endregion

        //Language
        private void LanguageChanged()
        {
            // The left label comes from the first entry. English uses fixed text, and other
            // languages take the unit word from the language library.
            if (LangLibrary.Language.LangId == LanguageIndex.English)
            {
                if (SleepTimeArray[0] == 0.5)
                {
                    sleepTimeData.MinValue = String.Format("30 sec");
                }
                else
                {
                    sleepTimeData.MinValue = String.Format("{0} min", SleepTimeArray[0]);
                }
            }
            else
            {
                if (SleepTimeArray[0] == 0.5)
                {
                    sleepTimeData.MinValue = String.Format("30 {0}", LangLibrary.Language.GetText(LangKey.Seconds));
                }
                else
                {
                    sleepTimeData.MinValue = String.Format("{0} {1}", SleepTimeArray[0], LangLibrary.Language.GetText(LangKey.Minutes));
                }
            }
            // The right label is "never" because the last entry, 0, sits at the slider maximum.
            sleepTimeData.MaxValue = String.Format("{0}", LangLibrary.Language.GetText(LangKey.Never));

            // Each entry gets its own label: 0 becomes never, 0.5 becomes thirty seconds, and
            // anything else is minutes. For example, 20 in English gives "20 min".
            for (int i = 0; i < SleepTimeArray.Length; i++)
            {
                if (SleepTimeArray[i] == 0)
                {
                    SleepTimeString[i] = String.Format("{0}", LangLibrary.Language.GetText(LangKey.Never));
                }
                else if (SleepTimeArray[i] == 0.5)
                {
                    if (LangLibrary.Language.LangId == LanguageIndex.English)
                    {
                        SleepTimeString[i] = String.Format("30 sec");
                    }
                    else
                    {
                        SleepTimeString[i] = String.Format("30 {0}", LangLibrary.Language.GetText(LangKey.Seconds));
                    }
                }
                else
                {
                    if (LangLibrary.Language.LangId == LanguageIndex.English)
                    {
                        SleepTimeString[i] = String.Format("{0} min", SleepTimeArray[i]);
                    }
                    else
                    {
                        SleepTimeString[i] = String.Format("{0} {1}", SleepTimeArray[i], LangLibrary.Language.GetText(LangKey.Minutes));
                    }
                }
            }
            // The slider must hold a valid position between 1 and the array length, or this
            // indexes outside the filled strings.
            int index = (int)sliderSleepTime.Value - 1;
            sleepTimeData.SelectedValue = SleepTimeString[index];
        }

        /// <summary>
        /// Applying a profile only reads the device value into the slider. Nothing is written back.
        /// </summary>
        public override void SetByProfile()
        {
            this.SetSleepSliderValue();
        }

        //SleepTime
        private void SliderSleepTime_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Both flags are cleared before sending, so one drag sends at most one command.
            if (_sliderValueChanged && _sliderMouseDown)
            {
                _sliderValueChanged = false;
                _sliderMouseDown = false;

                // Subtract 1 to turn the 1-based position into an array index. For example,
                // position 4 gives index 3, which is 10.
                int index = (int)(sender as Slider).Value - 1;
                double sleepTime = SleepTimeArray[index];

                // This uses Global.CurrDevice, not _currentDevice, so the command goes to
                // whichever device is current globally.
                IBattery batDevice = Global.CurrDevice as IBattery;
                if (batDevice != null)
                {
                    // Minutes are sent as seconds. For example, 10 becomes 600, and "never"
                    // becomes 0.
                    var result = BatteryInterface.SetBatteryTime2Sleep(batDevice, Global.CurrDevice.CurrentProfile.ProfileId, (int)(sleepTime * 60));
                    // The waiting notice is shown only for JmDevice, even though the command is
                    // sent to any battery device.
                    if (result && (_currentDevice is JmDevice))
                    {
                        _mainWindow.ShowNotification(LangLibrary.Language.GetText(LangKey.WaitForSaveNotice), true, NotificationIndex.WaitForSave, 1000);
                    }
                }
            }
        }

        private void SliderSleepTime_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _sliderMouseDown = true;
        }

        /// <summary>
        /// A key release after a change is treated like a finished drag, so arrow-key changes reach
        /// the device through the same path. The null event args are never read by the mouse-up
        /// handler.
        /// </summary>
        private void SliderSleepTime_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (_sliderValueChanged)
            {
                _sliderMouseDown = true;
                SliderSleepTime_PreviewMouseLeftButtonUp(sender, null);
            }
        }

        /// <summary>
        /// The label updates on every change, including changes made in code, while the device is
        /// written only on release.
        /// </summary>
        private void SliderSleepTime_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Slider slider = sender as Slider;
            if (slider != null)
            {
                int index = (int)slider.Value - 1;
                sleepTimeData.SelectedValue = SleepTimeString[index];
            }
            _sliderValueChanged = true;
        }

        public void SetSleepSliderValue()
        {
            // The read runs only when this module's device has a battery. A failed read leaves the
            // slider unchanged.
            if (_currentDevice != null && _currentDevice.HasBattery)
            {
                // The read goes through Global.CurrDevice, the same device the release handler
                // writes to.
                IBattery batDevice = Global.CurrDevice as IBattery;
                int sleepTime = 0;
                // The device reports seconds, which are matched against the minute table. For
                // example, 1800 becomes 30, which is position 6.
                var result = BatteryInterface.GetBatteryTime2Sleep(batDevice, Global.CurrDevice.CurrentProfile.ProfileId, ref sleepTime);
                if (result)
                {
                    int i = 0;
                    foreach (var item in SleepTimeArray)
                    {
                        // Seconds are divided as a double, so a value that is not a whole number
                        // of minutes matches nothing. For example, 90 seconds gives 1.5.
                        if (item == sleepTime / 60.0)
                        {
                            break;
                        }
                        i++;
                    }

                    // An unmatched device value leaves the slider where it was.
                    if (i < SleepTimeArray.Length)
                    {
                        sliderSleepTime.Value = i + 1;
                        // Setting Value raises ValueChanged, which sets the change flag. Clearing
                        // it here keeps a later stray release from sending this programmatic
                        // position back.
                        _sliderValueChanged = false;
                    }
                }
            }
        }
    }
}
