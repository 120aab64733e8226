/*
 * Shows a three-position slider for the sensor lift setting and keeps it in step with the current
 * profile's SensorParam.LiftedDistance. Stored codes map to slider positions as 3 to Low at 1, 1
 * to Default at 2, and 2 to High at 3, both when the profile is read and when it is written back.
 * A slider change commits only on mouse release after a press and a value change, by setting
 * _liftedDistance.Mode. The handler on that object's LiftedDistanceModeChanged event then stores
 * the code and sends it to ILiftedJm devices.
 */
using BelteTor;
using LangLibrary;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CaldeLor.Pages
{
    public partial class LiftedModuleJm3 : ParamModule
    {
        /// <summary>
        /// Holds the selected mode; its LiftedDistanceModeChanged event carries a mode to the
        /// profile and the device.
        /// </summary>
        private LiftedDistance _liftedDistance = new LiftedDistance();
        /// <summary>
        /// Set on any slider ValueChanged and cleared on a committing release; a commit needs both
        /// this and _sliderLiftedMouseDown to be true.
        /// </summary>
        private bool _sliderLiftedValueChanged = false;
        private bool _sliderLiftedMouseDown = false;

        public LiftedModuleJm3(MainWindow mainWindow, DeviceBase device)
        {
            InitializeComponent();
            InitControl(mainWindow, device);

            Loaded += LiftedModule_Loaded;
            Unloaded += LiftedModule_Unloaded;

            // Only ILiftedThreeJm devices get a maximum of 3 here; other devices keep the maximum
            // the slider was declared with.
            if (device is ILiftedThreeJm)
            {
                sliderLifted.Maximum = 3;
            }
        }

        protected override void InitControl(MainWindow mainWindow, DeviceBase device)
        {
            _mainWindow = mainWindow;
            _currentDevice = device;

            // The labels take the first three LiftedModels entries, so the device must supply at
            // least three.
            lblLow.Content = device.LiftedModels[0];
            lblmiddle.Content = device.LiftedModels[1];
            lblHigh.Content = device.LiftedModels[2];
        }

        private void LiftedModule_Loaded(object sender, RoutedEventArgs e)
        {
            // Mode and slider are set before any handler is attached below, so these values
            // neither mark the slider as changed nor write back. A LiftedDistance outside 1 to 3
            // leaves both untouched.
            if (_currentDevice.CurrentProfile.DpiParam.SensorParam.LiftedDistance==3)
            {
                _liftedDistance.Mode = LiftedDistanceIndex.Low;
                sliderLifted.Value= 1;
            }
            else if (_currentDevice.CurrentProfile.DpiParam.SensorParam.LiftedDistance == 2)
            {
                _liftedDistance.Mode = LiftedDistanceIndex.High;
                sliderLifted.Value = 3;
            }
            else if (_currentDevice.CurrentProfile.DpiParam.SensorParam.LiftedDistance == 1)
            {
                _liftedDistance.Mode = LiftedDistanceIndex.Default;
                sliderLifted.Value = 2;
            }


            _liftedDistance.LiftedDistanceModeChanged += LiftedDistanceModeChanged;
            // Passing true also delivers presses and releases that the slider itself marks as
            // handled.
            sliderLifted.AddHandler(PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(SliderLifted_PreviewMouseLeftButtonDown), true);
            sliderLifted.AddHandler(PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(SliderLifted_PreviewMouseLeftButtonUp), true);
            sliderLifted.ValueChanged += SliderLifted_ValueChanged;
        }

        private void LiftedModule_Unloaded(object sender, RoutedEventArgs e)
        {
            _liftedDistance.LiftedDistanceModeChanged -= LiftedDistanceModeChanged;
            sliderLifted.RemoveHandler(PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(SliderLifted_PreviewMouseLeftButtonDown));
            sliderLifted.RemoveHandler(PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(SliderLifted_PreviewMouseLeftButtonUp));
            sliderLifted.ValueChanged -= SliderLifted_ValueChanged;
        }

        public override void SetByProfile()
        {
            // Detached while the profile values are applied so this refresh does not reach the
            // device write in LiftedDistanceModeChanged. It is reattached only when loaded,
            // matching the subscription that Loaded and Unloaded keep.
            _liftedDistance.LiftedDistanceModeChanged -= LiftedDistanceModeChanged;
            if (_currentDevice.CurrentProfile.DpiParam.SensorParam.LiftedDistance == 3)
            {
                _liftedDistance.Mode = LiftedDistanceIndex.Low;
                sliderLifted.Value = 1;
            }
            else if (_currentDevice.CurrentProfile.DpiParam.SensorParam.LiftedDistance == 2)
            {
                _liftedDistance.Mode = LiftedDistanceIndex.High;
                sliderLifted.Value = 3;
            }
            else if (_currentDevice.CurrentProfile.DpiParam.SensorParam.LiftedDistance == 1)
            {
                _liftedDistance.Mode = LiftedDistanceIndex.Default;
                sliderLifted.Value = 2;
            }
            if (IsLoaded)
            {
                _liftedDistance.LiftedDistanceModeChanged += LiftedDistanceModeChanged;
            }
        }

        private void SliderLifted_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A press with no value change, or a value change with no press, does not commit.
            // Example: drag from 2 to 3 and release, and Mode becomes High, which
            // LiftedDistanceModeChanged stores as code 2.
            if (_sliderLiftedValueChanged == true && _sliderLiftedMouseDown == true)
            {
                _sliderLiftedValueChanged = false;
                _sliderLiftedMouseDown = false;

                var sl = sender as Slider;
                // Only the exact values 1, 2 and 3 select a mode; any other value leaves Mode as
                // it was.
                if (sl.Value == 1)
                {
                    _liftedDistance.Mode = LiftedDistanceIndex.Low;
                }
                else if (sl.Value == 2)
                {
                    _liftedDistance.Mode = LiftedDistanceIndex.Default;
                }
                else if (sl.Value == 3)
                {
                    _liftedDistance.Mode = LiftedDistanceIndex.High;
                }
            }
        }
        private void SliderLifted_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _sliderLiftedMouseDown = true;
        }

        private void SliderLifted_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            _sliderLiftedValueChanged = true;
        }

        private void LiftedDistanceModeChanged(LiftedDistanceIndex mode)
        {
            if (_currentDevice is ILiftedJm jm)
            {
                if (mode == LiftedDistanceIndex.Low)
                {
                    _currentDevice.CurrentProfile.DpiParam.SensorParam.LiftedDistance = 3;
                }
                else if (mode == LiftedDistanceIndex.High)
                {
                    _currentDevice.CurrentProfile.DpiParam.SensorParam.LiftedDistance = 2;
                }
                else
                {
                    // Default and any other mode store code 1.
                    _currentDevice.CurrentProfile.DpiParam.SensorParam.LiftedDistance = 1;
                }

                // The notification appears only when the setting call returns true, but the
                // profile value has already been updated either way.
                if (LiftedInterface.SetSensorLiftedSetting(jm, _currentDevice.CurrentProfile.DpiParam.SensorParam.LiftedDistance))
                {
                    _mainWindow.ShowNotification(LangLibrary.Language.GetText(LangLibrary.LangKey.SavingDevice), true, NotificationIndex.WaitForSave, 1000);
                }
            }
        }
    }
}
