/*
 * Drives the panel for a device's DPI indicator light. A combo box picks the effect (off, always
 * on or breath), two sliders set speed and brightness, and a third slider picks a sleep timeout
 * from a fixed list. Event handlers are attached in Loaded and detached in Unloaded. Each slider
 * writes to the device only on release, and only after a press and a value change have both set
 * that slider's flags. SelectedDpiLedEffect syncs the controls from the current profile and, when
 * asked, sends the effect. LanguageChanged rebuilds the localized texts that the sleep-time label
 * reads.
 */
namespace CaldeLor.Pages
{
    using BelteTor;
    using LangLibrary;
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// DpiLedModule.xaml 的交互逻辑
    /// </summary>
    public partial class DpiLedModule : ParamModule
    {
        /// <summary>
        /// Pending-write flags for the sleep-time slider: any value change sets the first and a
        /// mouse press sets the second. The release handler writes only when both are set, then
        /// clears them.
        /// </summary>
        private bool _sliderValueChanged = false;
        private bool _sliderMouseDown = false;

        /// <summary>
        /// The speed and brightness sliders use the same pair of flags, and each pair is cleared
        /// only by its own release handler.
        /// </summary>
        private bool _sliderSpeedValueChanged = false;
        private bool _sliderSpeedMouseDown = false;

        private bool _sliderBrightnessValueChanged = false;
        private bool _sliderBrightnessMouseDown = false;

        /// <summary>
        /// Label text for each SleepTimeArray entry, filled by LanguageChanged; the slider position
        /// minus one indexes both arrays.
        /// </summary>
        private string[] SleepTimeString = new string[10];
        /// <summary>
        /// Sleep timeouts in the order the slider shows them, labeled as minutes. The entry 0 is
        /// labeled Never and sits at the last slider position, 8.
        /// </summary>
        private double[] SleepTimeArray = new double[8] { 1, 3, 5, 10, 20, 30, 40, 0 };
        /// <summary>
        /// Serves as the sleep slider's DataContext and holds its current and end labels.
        /// </summary>
        public SleepTimeData sleepTimeData = new SleepTimeData();

        public DpiLedModule(MainWindow mainWindow, DeviceBase device)
        {
            // InitializeComponent must come first because InitControl sets properties on the named
            // sleep slider.
            this.InitializeComponent();
            this.InitControl(mainWindow, device);

            // Event wiring waits for Loaded and is undone in Unloaded, so the static
            // Global.LanguageChanged event does not call this module while it is unloaded.
            this.Loaded += DpiLedModule_Loaded;
            this.Unloaded += DpiLedModule_Unloaded;
        }
        /// <summary>
        /// Read through the device on every access, so it follows whichever profile is current.
        /// </summary>
        protected ProfileBase _currentProfile
        {
            get { return _currentDevice.CurrentProfile; }
        }

        private void DpiLedModule_Loaded(object sender, RoutedEventArgs e)
        {
            //DpiLed
            {
                // This runs before the sleep labels exist and before the sleep ValueChanged
                // handler is attached below. Setting the slider here therefore neither looks up a
                // label nor marks a pending write, and LanguageChanged then sets the label from
                // the slider position.
                SetSleepSliderValue();
            }

            // Builds the combo box items and the sleep-time labels once now, then again on every
            // language switch.
            this.LanguageChanged();
            Global.LanguageChanged += LanguageChanged;
            cmbbDpiLed.SelectionChanged += CmbbDpiLed_SelectionChanged;

            //Speed
            {
                // Passing true makes the handler run even when the slider's own parts have already
                // marked the mouse event handled.
                sliderSpeed.AddHandler(PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(SliderSpeed_PreviewMouseLeftButtonDown), true);
                sliderSpeed.AddHandler(PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(SliderSpeed_PreviewMouseLeftButtonUp), true);
                sliderSpeed.ValueChanged += SliderSpeed_ValueChanged;
            }

            //Brightness
            {
                sliderBrightness.AddHandler(PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(SliderBrightness_PreviewMouseLeftButtonDown), true);
                sliderBrightness.AddHandler(PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(SliderBrightness_PreviewMouseLeftButtonUp), true);
                sliderBrightness.ValueChanged += SliderBrightness_ValueChanged;
            }

            //SleepTime
            {
                sliderSleepTime.AddHandler(PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(SliderSleepTime_PreviewMouseLeftButtonDown), true);
                sliderSleepTime.AddHandler(PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(SliderSleepTime_PreviewMouseLeftButtonUp), true);
                // Arrow keys move the slider without any mouse press, so a key release also leads
                // to the device write.
                sliderSleepTime.AddHandler(PreviewKeyUpEvent, new KeyEventHandler(SliderSleepTime_PreviewKeyUp), true);
                sliderSleepTime.ValueChanged += SliderSleepTime_ValueChanged;
            }
        }

        private void DpiLedModule_Unloaded(object sender, RoutedEventArgs e)
        {
            // Mirrors every subscription made in Loaded. Each RemoveHandler below builds a new
            // delegate, which still matches the one added because delegate equality compares
            // target and method.
            Global.LanguageChanged -= LanguageChanged;
            cmbbDpiLed.SelectionChanged -= CmbbDpiLed_SelectionChanged;

            //Speed
            sliderSpeed.RemoveHandler(PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(SliderSpeed_PreviewMouseLeftButtonDown));
            sliderSpeed.RemoveHandler(PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(SliderSpeed_PreviewMouseLeftButtonUp));
            sliderSpeed.ValueChanged -= SliderSpeed_ValueChanged;
            //Brightness
            sliderBrightness.RemoveHandler(PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(SliderBrightness_PreviewMouseLeftButtonDown));
            sliderBrightness.RemoveHandler(PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(SliderBrightness_PreviewMouseLeftButtonUp));
            sliderBrightness.ValueChanged -= SliderBrightness_ValueChanged;
            //SleepTime
            sliderSleepTime.RemoveHandler(PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(SliderSleepTime_PreviewMouseLeftButtonDown));
            sliderSleepTime.RemoveHandler(PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(SliderSleepTime_PreviewMouseLeftButtonUp));
            sliderSleepTime.RemoveHandler(PreviewKeyUpEvent, new KeyEventHandler(SliderSleepTime_PreviewKeyUp));
            sliderSleepTime.ValueChanged -= SliderSleepTime_ValueChanged;
        }

        #region Init

        protected override void InitControl(MainWindow mainWindow, DeviceBase device)
        {
            /*基类函数需要首先执行*/
            base.InitControl(mainWindow, device);

            // Gives eight positions, 1 through SleepTimeArray.Length, one per timeout. Position 4,
            // for example, is index 3 and picks 10.
            sliderSleepTime.Minimum = 1;
            sliderSleepTime.Maximum = SleepTimeArray.Length;
            sliderSleepTime.Interval = 1;
            sliderSleepTime.SmallChange = 1;
            sliderSleepTime.LargeChange = 1;
            sliderSleepTime.TickFrequency = 1;
            sliderSleepTime.DataContext = sleepTimeData;
        }

        #endregion

        /// <summary>
        /// Selects the combo box entry matching the profile's stored effect, with unknown values
        /// falling back to Off. It passes false, so the controls are synced without sending
        /// anything to the device.
        /// </summary>
        public override void SetByProfile()
        {
            #region DpiLedEffect

            switch ((LedEffectIndex)_currentDevice.CurrentProfile.DpiParam.DpiLed.Effect)
            {
                case LedEffectIndex.Off:
                    cmbbDpiLed.SelectedIndex = 0;
                    break;

                case LedEffectIndex.AlwaysOn:
                    cmbbDpiLed.SelectedIndex = 1;
                    break;

                case LedEffectIndex.Breath:
                    cmbbDpiLed.SelectedIndex = 2;
                    break;

                default:
                    cmbbDpiLed.SelectedIndex = 0;
                    break;
            }
            SelectedDpiLedEffect(cmbbDpiLed.SelectedIndex, false);

            #endregion
        }

        #region Events

        //SleepTime
        private void SliderSleepTime_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Requiring both flags means a click that leaves the value alone sends nothing, and a
            // drag sends a single command on release.
            if (_sliderValueChanged && _sliderMouseDown)
            {
                _sliderValueChanged = false;
                _sliderMouseDown = false;

                // The slider position is 1-based while the array index is 0-based.
                int index = (int)(sender as Slider).Value - 1;
                double sleepTime = SleepTimeArray[index];

                // Only a JmDevice gets a sleep-time command here; for other devices the flags are
                // cleared and nothing is sent.
                if (_currentDevice is JmDevice jm)
                {
                    // Example: position 4 gives 10, which is sent as the byte 60. Never sends 0,
                    // and the largest entry, 40, gives 240, which still fits in a byte.
                    jm.SetLedSleepTime(_currentDevice.CurrentProfile.ProfileId, 0, (byte)(sleepTime * 6));
                }
            }
        }

        private void SliderSleepTime_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _sliderMouseDown = true;
        }

        private void SliderSleepTime_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (_sliderValueChanged)
            {
                // Sets the press flag so the release handler's check passes; that handler does not
                // read the null event args.
                _sliderMouseDown = true;
                SliderSleepTime_PreviewMouseLeftButtonUp(sender, null);
            }
        }

        private void SliderSleepTime_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Slider slider = sender as Slider;
            if (slider != null)
            {
                int index = (int)slider.Value - 1;
                // The label updates on every change, including changes made in code, while the
                // device is written only on mouse or key release.
                sleepTimeData.SelectedValue = SleepTimeString[index];
            }
            _sliderValueChanged = true;
        }

        //Language
        private void LanguageChanged()
        {
            // The combo box items come from the device's own DpiLedEffect list, and each effect
            // becomes localized text through its language id.
            if (_currentDevice.IsSupportDpiLed)
            {
                IDpiLed dpiLed = _currentDevice as IDpiLed;
                List<string> leds = new List<string>();
                int i = 0;
                foreach (LedEffectIndex effect in dpiLed.DpiLedEffect)
                {
                    var type = TgLedRegion.EffectLanguageId((byte)effect);
                    var content = LangLibrary.Language.GetText(type);
                    leds.Add(content);
                    i++;
                }
                // Once the items are replaced, the selection is set again below from the profile.
                // CmbbDpiLed_SelectionChanged ignores these code-made changes because the
                // drop-down is closed.
                this.cmbbDpiLed.ItemsSource = leds;

                #region DpiLedEffect
                // Uses a fixed index mapping, so the items from DpiLedEffect are expected in the
                // order Off, AlwaysOn, Breath.
                switch ((LedEffectIndex)_currentDevice.CurrentProfile.DpiParam.DpiLed.Effect)
                {
                    case LedEffectIndex.Off:
                        cmbbDpiLed.SelectedIndex = 0;
                        break;

                    case LedEffectIndex.AlwaysOn:
                        cmbbDpiLed.SelectedIndex = 1;
                        break;

                    case LedEffectIndex.Breath:
                        cmbbDpiLed.SelectedIndex = 2;
                        break;

                    default:
                        cmbbDpiLed.SelectedIndex = 0;
                        break;
                }
                SelectedDpiLedEffect(cmbbDpiLed.SelectedIndex, false);

                #endregion
            }

            //Language
            {
                //Field TimeTrigger
                {
                    // English gets unit text built here, while other languages take the unit word
                    // from the language library.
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
                    // The slider's far end is the last SleepTimeArray entry, 0, so its end label
                    // is Never.
                    sleepTimeData.MaxValue = String.Format("{0}", LangLibrary.Language.GetText(LangKey.Never));

                    // Rebuilds every label so the text for the current position switches language
                    // at once; in English, for example, 20 becomes "20 min".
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
                    // Uses the current slider position rather than reading the device, so a
                    // language switch changes only the text, not the setting.
                    int index = (int)sliderSleepTime.Value - 1;
                    sleepTimeData.SelectedValue = SleepTimeString[index];
                }
            }
        }

        /// <summary>
        /// Reads the stored sleep time from a JmDevice and moves the slider to the matching
        /// position.
        /// </summary>
        public void SetSleepSliderValue()
        {
            byte sleepTime = 0;
            // sleepTime stays 0 when the device is not a JmDevice or the read fails. 0 matches the
            // Never entry, which puts the slider at position 8.
            if (_currentDevice is JmDevice jm &&
                jm.GetLedSleepTime(_currentProfile.ProfileId, 0, out sleepTime))
            {
                // Undoes the factor of 6 used when writing. Byte division truncates, so both 60
                // and 65 become 10, which is position 4.
                sleepTime /= 6;
            }

            int i = 0;
            foreach (var item in SleepTimeArray)
            {
                if (item == sleepTime)
                {
                    break;
                }
                i++;
            }

            // A value with no matching entry leaves i equal to the array length, and the slider
            // stays where it was.
            if (i < SleepTimeArray.Length)
            {
                sliderSleepTime.Value = i + 1;
            }
        }

        //DpiLed
        private void CmbbDpiLed_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox comboBox = sender as ComboBox;
            // IsDropDownOpen limits device writes to a choice made from the open list. Selections
            // set in code, as in SetByProfile and LanguageChanged, pass through without sending
            // anything.
            if (comboBox != null && comboBox.IsDropDownOpen && comboBox.SelectedIndex > -1)
            {
                SelectedDpiLedEffect(comboBox.SelectedIndex, true);
            }
        }

        //Speed
        private void SliderSpeed_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_sliderSpeedValueChanged && _sliderSpeedMouseDown)
            {
                _sliderSpeedValueChanged = false;
                _sliderSpeedMouseDown = false;

                // The slider value is sent as a byte with any fraction dropped.
                double value = (sender as Slider).Value;
                IDpiLed dpiLed = _currentDevice as IDpiLed;
                if (dpiLed != null)
                {
                    var result = DpiLedInterface.SetDpiLedSpeed(dpiLed, _currentDevice.CurrentProfile, (byte)(value));
                    // The save notice is shown without checking the result, whereas the brightness
                    // path shows it only on success.
                    _mainWindow.ShowNotification(LangLibrary.Language.GetText(LangKey.WaitForSaveNotice), true, NotificationIndex.WaitForSave, 1000);
                }
            }
        }

        private void SliderSpeed_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _sliderSpeedMouseDown = true;
        }

        private void SliderSpeed_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            _sliderSpeedValueChanged = true;
        }

        //Brightness
        private void SliderBrightness_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_sliderBrightnessValueChanged && _sliderBrightnessMouseDown)
            {
                _sliderBrightnessValueChanged = false;
                _sliderBrightnessMouseDown = false;

                Slider slider = sender as Slider;
                double value = slider.Value;
                IDpiLed dpiLed = _currentDevice as IDpiLed;
                if (dpiLed != null)
                {
                    // Scales the slider value by 255/10, so 10 sends 255 and 5 sends 127 once the
                    // cast drops the fraction.
                    bool ret = DpiLedInterface.SetDpiLedBrightness(dpiLed, _currentDevice.CurrentProfile, (byte)(value * 255 / 10));
                    if (ret)
                    {
                        // At the slider's maximum on a wireless device, and only while the
                        // high-energy notification flag allows it, a modal warning is shown before
                        // the save notice.
                        if (value == slider.Maximum && _currentDevice is IWireless&&Global.CheckNotificationFlag(NotificationIndex.HighEnergy))
                        {
                            new WndNoticeMsgBox(LangLibrary.Language.GetText(LangKey.HighEnergyConsumptionNotice), LangLibrary.Language.GetText(LangKey.Warning), NotificationIndex.HighEnergy) { Owner = _mainWindow }.ShowDialog();
                        }
                        _mainWindow.ShowNotification(LangLibrary.Language.GetText(LangKey.WaitForSaveNotice), true, NotificationIndex.WaitForSave, 1000);
                    }
                }
            }
        }

        private void SliderBrightness_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _sliderBrightnessMouseDown = true;
        }

        private void SliderBrightness_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            _sliderBrightnessValueChanged = true;
        }
        #endregion

        /// <summary>
        /// Maps combo index 0, 1 and 2 to effect values 0, 1 and 2, and enables only the sliders
        /// that effect uses: brightness for AlwaysOn, speed for Breath, neither for Off. Any other
        /// index keeps the default profile's effect and leaves the enable states unchanged. With
        /// setCmd set, the effect is sent along with the profile's stored brightness and speed.
        /// </summary>
        public void SelectedDpiLedEffect(int selectedId, bool setCmd = true)
        {
            IDpiLed dpiLed = _currentDevice as IDpiLed;
            if (dpiLed != null)
            {
                ProfileBase currentProfile = _currentDevice.CurrentProfile;
                byte effect = _currentDevice.ProfileDefalut.DpiParam.DpiLed.Effect;
                switch (selectedId)
                {
                    case 0: //Off
                        effect = 0;
                        sliderSpeed.IsEnabled = sliderBrightness.IsEnabled = false;
                        break;

                    case 1: //AlwaysOn
                        effect = 1;
                        sliderSpeed.IsEnabled = false;
                        sliderBrightness.IsEnabled = true;
                        break;

                    case 2: //Breath
                        effect = 2;
                        sliderSpeed.IsEnabled = true;
                        sliderBrightness.IsEnabled = false;
                        break;
                }
                // Setting these values in code raises ValueChanged and sets the speed and
                // brightness changed flags, but nothing is written until a press and a release on
                // that slider.
                sliderSpeed.Value = currentProfile.DpiParam.DpiLed.Speed;
                // Inverts the brightness write scale: a stored 127 gives 4.98, which rounds to 5.
                // The f suffix keeps the division in floating point so it is not truncated.
                sliderBrightness.Value = Math.Round((currentProfile.DpiParam.DpiLed.Brightness * 10 / 255f), 0);
                // The sleep timer can be changed only while some light effect is on.
                sliderSleepTime.IsEnabled = (effect != 0);

                if (setCmd)
                {
                    // A stored brightness of 0 is raised to 25 in the profile before AlwaysOn is
                    // sent, and the slider shows it as 1 because 25 * 10 / 255 is 0.98.
                    if (selectedId == 1 && 0 == currentProfile.DpiParam.DpiLed.Brightness)
                    {
                        currentProfile.DpiParam.DpiLed.Brightness = 25;
                        sliderBrightness.Value = Math.Round((currentProfile.DpiParam.DpiLed.Brightness * 10 / 255f), 0);
                    }

                    var result = DpiLedInterface.SetDpiLedEffect(dpiLed, currentProfile, effect, currentProfile.DpiParam.DpiLed.Brightness, currentProfile.DpiParam.DpiLed.Speed);
                    if (result)
                    {
                        _mainWindow.ShowNotification(LangLibrary.Language.GetText(LangKey.WaitForSaveNotice), true, NotificationIndex.WaitForSave, 1000);
                    }
                }
            }
        }
    }
}
