/*
 * Lets the user pick how long a battery device waits before sleeping, using a stepped slider whose
 * positions 1 to N map to a list of minute values, with 0 meaning never. SleepTimeData holds the
 * min, max and selected labels that the slider's bindings show. Loading reads the device's current
 * time into the slider, builds the labels for the current language and attaches the handlers.
 * Dragging only updates the label; the device write happens on mouse-up or key-up after a change.
 */
namespace CaldeLor.Pages
{
    /// <summary>
    /// Starts with English placeholder labels that LanguageChanged replaces once the module loads;
    /// each setter raises a change notice with its own property name.
    /// </summary>
    public class SleepTimeData : ToolLibrary.NotificationBase
    {
        public SleepTimeData()
        {
            _minValue = "1 min";
            _maxValue = "Never";
            _selectedValue = "1 min";
        }

        private string _minValue;
        public string MinValue
        {
            get
            {
                return _minValue;
            }
            set
            {
                _minValue = value;
                NotifyPropertyChanged("MinValue");
            }
        }

        private string _maxValue;
        public string MaxValue
        {
            get
            {
                return _maxValue;
            }
            set
            {
                _maxValue = value;
                NotifyPropertyChanged("MaxValue");
            }
        }

        private string _selectedValue;
        public string SelectedValue
        {
            get
            {
                return _selectedValue;
            }
            set
            {
                _selectedValue = value;
                NotifyPropertyChanged("SelectedValue");
            }
        }
    }

    public partial class BatteryManageModule : ParamModule
    {
        /// <summary>
        /// Holds one label per SleepTimeArray entry at the same index, and its ten slots cover the
        /// longest list used here.
        /// </summary>
        string[] SleepTimeString = new string[10];
        /// <summary>
        /// Sleep times in minutes, one per slider position; 0 is shown as never and sent as 0
        /// seconds. InitControl swaps in a seven-entry list for TgDevice and for QfDevice.
        /// </summary>
        double[] SleepTimeArray = new double[] { 1, 3, 5, 10, 20, 30, 40, 0 };
        public SleepTimeData sleepTimeData = new SleepTimeData();
        /// <summary>
        /// _sliderValueChanged marks a change not yet sent and _sliderMouseDown marks a press on
        /// the slider; the mouse-up handler writes only when both are set.
        /// </summary>
        private bool _sliderValueChanged ;
        private bool _sliderMouseDown ;
        public BatteryManageModule(MainWindow mainWindow, BelteTor.DeviceBase device)
        {
            InitializeComponent();
            InitControl(mainWindow, device);

            this.Loaded += BatteryManageModule_Loaded;
            this.Unloaded += BatteryManageModule_Unloaded;
        }

        private void BatteryManageModule_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // The slider is set before ValueChanged is attached, so the value read from the device
            // is not flagged as a pending change or written back. LanguageChanged then fills the
            // labels for that position.
            SetSleepSliderValue();
            LanguageChanged();
            Global.LanguageChanged += LanguageChanged;
            // Passing true delivers these events even when parts of the slider have already marked
            // them handled.
            sliderSleepTime.AddHandler(System.Windows.UIElement.PreviewMouseLeftButtonDownEvent, new System.Windows.Input.MouseButtonEventHandler(this.SliderSleepTime_PreviewMouseLeftButtonDown), true);
            sliderSleepTime.AddHandler(System.Windows.UIElement.PreviewMouseLeftButtonUpEvent, new System.Windows.Input.MouseButtonEventHandler(this.SliderSleepTime_PreviewMouseLeftButtonUp), true);
            sliderSleepTime.AddHandler(System.Windows.UIElement.PreviewKeyUpEvent, new System.Windows.Input.KeyEventHandler(this.SliderSleepTime_PreviewKeyUp), true);
            sliderSleepTime.ValueChanged += SliderSleepTime_ValueChanged;
        }

        private void BatteryManageModule_Unloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            Global.LanguageChanged -= LanguageChanged;
            // RemoveHandler matches by target and method, so these new delegate instances still
            // remove the ones added on load.
            sliderSleepTime.RemoveHandler(System.Windows.UIElement.PreviewMouseLeftButtonDownEvent, new System.Windows.Input.MouseButtonEventHandler(this.SliderSleepTime_PreviewMouseLeftButtonDown));
            sliderSleepTime.RemoveHandler(System.Windows.UIElement.PreviewMouseLeftButtonUpEvent, new System.Windows.Input.MouseButtonEventHandler(this.SliderSleepTime_PreviewMouseLeftButtonUp));
            sliderSleepTime.RemoveHandler(System.Windows.UIElement.PreviewKeyUpEvent, new System.Windows.Input.KeyEventHandler(this.SliderSleepTime_PreviewKeyUp));
            sliderSleepTime.ValueChanged -= SliderSleepTime_ValueChanged;
        }

        protected override void InitControl(MainWindow mainWindow, BelteTor.DeviceBase device)
        {
            base.InitControl(mainWindow, device);
            if(device is BelteTor.TgDevice)
            {
                SleepTimeArray = new double[] { 1, 3, 5, 10, 15, 30, 0 };
            }
            if(device is BelteTor.QfDevice)
            {
                SleepTimeArray = new double[] { 1, 3, 5, 10, 20, 30, 0 };
            }
            sliderSleepTime.Minimum = 1;
            // Maximum equals the list length, so with the default eight entries the slider runs 1
            // to 8 and position 8 means never. The change sizes of 1 keep it on whole positions.
            sliderSleepTime.Maximum = SleepTimeArray.Length;
            sliderSleepTime.Interval = 1;
            sliderSleepTime.SmallChange = 1;
            sliderSleepTime.LargeChange = 1;
            sliderSleepTime.TickFrequency = 1;
            sliderSleepTime.DataContext = sleepTimeData;
        }

        private void LanguageChanged()
        {
            if (LangLibrary.Language.LangId == LangLibrary.LanguageIndex.English)
            {
                // English gets a 115-pixel label column and fixed sec/min text, while other
                // languages use 75 pixels and the localized unit words.
                gdContent.ColumnDefinitions[0].Width = new System.Windows.GridLength(115, System.Windows.GridUnitType.Pixel);
                if(SleepTimeArray[0] == 0.5)
                {
                    sleepTimeData.MinValue = string.Format("30 {0}", "sec");
                }
                else
                {
                    sleepTimeData.MinValue = string.Format("{0} {1}",SleepTimeArray[0], "min");
                }
            }
            else
            {
                gdContent.ColumnDefinitions[0].Width = new System.Windows.GridLength(75, System.Windows.GridUnitType.Pixel);
                if (SleepTimeArray[0] == 0.5)
                {
                    sleepTimeData.MinValue = string.Format("30 {0}", LangLibrary.Language.GetText(LangLibrary.LangKey.Second));
                }
                else
                {
                    sleepTimeData.MinValue = string.Format("{0} {1}", SleepTimeArray[0], LangLibrary.Language.GetText(LangLibrary.LangKey.Minute));
                }
            }
            sleepTimeData.MaxValue = string.Format("{0}", LangLibrary.Language.GetText(LangLibrary.LangKey.Never));


            // With the default list in English, index 3 reads "10 min" and index 7 gets the Never
            // text; a 0.5 entry would read "30 sec".
            for (int i = 0; i < SleepTimeArray.Length; i++)
            {
                if(SleepTimeArray[i] == 0)
                {
                    SleepTimeString[i] = string.Format("{0}", LangLibrary.Language.GetText(LangLibrary.LangKey.Never));
                }
                else if (SleepTimeArray[i] == 0.5)
                {
                    if (LangLibrary.Language.LangId == LangLibrary.LanguageIndex.English)
                    {
                        SleepTimeString[i] = string.Format("30 {0}", "sec");
                    }
                    else
                    {
                        SleepTimeString[i] = string.Format("30 {0}", LangLibrary.Language.GetText(LangLibrary.LangKey.Second));
                    }
                }
                else if(LangLibrary.Language.LangId == LangLibrary.LanguageIndex.English)
                {
                    SleepTimeString[i] = string.Format("{0} {1}", SleepTimeArray[i], "min");
                }
                else
                {
                    SleepTimeString[i] = string.Format("{0} {1}", SleepTimeArray[i], LangLibrary.Language.GetText(LangLibrary.LangKey.Minute));
                }
            }

            // Re-labels the current position in the new language, so position 4 shows
            // SleepTimeString[3].
            var SleepTimeIdex = ((int)(sliderSleepTime.Value)) - 1;
            sleepTimeData.SelectedValue = SleepTimeString[SleepTimeIdex];
        }

        #region 滑动条改变
        private void SliderSleepTime_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // A press without a change, or a change from code without a press, sends nothing.
            // Clearing both flags first means the next write needs a fresh change.
            if ((_sliderValueChanged == true) && (_sliderMouseDown == true))
            {
                _sliderValueChanged = false;
                _sliderMouseDown = false;
                // With the default list, position 5 gives index 4, which is 20 minutes and is sent
                // as 1200 seconds.
                var value = (int)((sender as System.Windows.Controls.Slider).Value) - 1;
                var sleepTime = SleepTimeArray[value];

                if (Global.CurrDevice is BelteTor.IBattery iBattery)
                {
                    // A JmDevice shows the settings-sent notification on success, a TgDevice is
                    // written without it, and other device types send nothing.
                    if (_currentDevice is BelteTor.JmDevice)
                    {
                        if (BelteTor.BatteryInterface.SetBatteryTime2Sleep(iBattery, Global.CurrDevice.CurrentProfile.ProfileId, (int)(sleepTime * 60)) == true)
                        {
                            _mainWindow.ShowNotification(LangLibrary.Language.GetText(LangLibrary.LangKey.SettingsSentSucess), true, NotificationIndex.WaitForSave);
                        }
                    }
                    else if (_currentDevice is BelteTor.TgDevice)
                    {
                        BelteTor.BatteryInterface.SetBatteryTime2Sleep(iBattery, Global.CurrDevice.CurrentProfile.ProfileId, (int)(sleepTime * 60));
                    }
                }
            }
        }

        private void SliderSleepTime_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            _sliderMouseDown = true;
        }

        private void SliderSleepTime_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Keyboard steps reuse the mouse-up path. Setting the press flag lets the call pass
            // the both-flags test, and because that handler never reads its args, null is passed.
            if (_sliderValueChanged == true)
            {
                _sliderMouseDown = true;
                SliderSleepTime_PreviewMouseLeftButtonUp(sender, null);
            }
        }

        /// <summary>
        /// Updates the label on every step. The device write waits for mouse-up or key-up.
        /// </summary>
        private void SliderSleepTime_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
        {
            var slider = sender as System.Windows.Controls.Slider;
            if (slider != null)
            {
                // Slider positions start at 1, so 1 is subtracted to index the label array.
                int sleepTimeIndex = (int)(slider.Value) - 1;
                sleepTimeData.SelectedValue = SleepTimeString[sleepTimeIndex];
            }
            _sliderValueChanged = true;
        }

        public void SetSleepSliderValue()
        {
            // Reads the stored time in seconds, converts it to minutes and looks for an exact
            // match in SleepTimeArray. For example, 1200 seconds becomes 20.0, found at index 4 of
            // the default list, so the slider goes to position 5. A failed read or a time with no
            // match leaves the slider where it is.
            if (_currentDevice != null && _currentDevice.HasBattery == true)
            {
                var getBattery = Global.CurrDevice as BelteTor.IBattery;
                int sleepTime = 0;

                if (BelteTor.BatteryInterface.GetBatteryTime2Sleep(getBattery, Global.CurrDevice.CurrentProfile.ProfileId, ref sleepTime) == true)
                {
                    uint i = 0;
                    foreach (var time in SleepTimeArray)
                    {
                        if (time == sleepTime / 60.0)
                        {
                            break;
                        }
                        i++;
                    }
                    if (i < SleepTimeArray.Length)
                    {
                        sliderSleepTime.Value = (int)(i + 1);
                    }
                }
            }
        }
        #endregion

    }
}
