/*
 * Shows the sensor's lift-off distance on a three-step slider and writes the user's choice back to
 * the device. On load and in SetByProfile, the stored profile value maps to a mode and a slider
 * position: 3 → Low → 1, 1 → Default → 2, 2 → High → 3. Mouse and value events on the slider set
 * two flags, and a release after both were set turns the position into a new Mode, which the
 * mode-changed handler maps back and sends to the device.
 */
using BelteTor;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LangLibrary;

namespace CaldeLor.Pages
{
    /// <summary>
    /// LiftedModule.xaml 的交互逻辑
    /// </summary>
    public partial class LiftedModule : ParamModule
    {
        /// <summary>
        /// Set by ValueChanged and cleared only on a commit at mouse release. Together with
        /// _sliderLiftedMouseDown, it makes a release that follows a press and a move count as a
        /// user choice.
        /// </summary>
        private bool _sliderLiftedValueChanged = false;
        private bool _sliderLiftedMouseDown = false;

        /// <summary>
        /// Its LiftedDistanceModeChanged event drives the device write in LiftedDistanceModeChanged
        /// below.
        /// </summary>
        private LiftedDistance _liftedDistance = new LiftedDistance();

        public LiftedModule(MainWindow mainWindow, DeviceBase device)
        {
            InitializeComponent();
            InitControl(mainWindow, device);

            Loaded += LiftedModule_Loaded;
            Unloaded += LiftedModule_Unloaded;

            // Caps the slider at 3 so that positions 1 to 3 line up with Low, Default and High.
            if (device is ILiftedThreeJm)
            {
                sliderLifted.Maximum = 3.0;
            }
        }

        private void LiftedModule_Loaded(object sender, RoutedEventArgs e)
        {
            // Mode and slider are set before the handlers below are attached, so this initial sync
            // causes no device write and sets no value-change flag. A stored value other than 1, 2
            // or 3 leaves both unchanged.
            if (_currentDevice.CurrentProfile.DpiParam.SensorParam.LiftedDistance == 3)
            {
                this._liftedDistance.Mode = LiftedDistanceIndex.Low;
                this.sliderLifted.Value = 1;
            }
            else if (_currentDevice.CurrentProfile.DpiParam.SensorParam.LiftedDistance == 2)
            {
                this._liftedDistance.Mode = LiftedDistanceIndex.High;
                this.sliderLifted.Value = 3;
            }
            else if (_currentDevice.CurrentProfile.DpiParam.SensorParam.LiftedDistance == 1)
            {
                this._liftedDistance.Mode = LiftedDistanceIndex.Default;
                this.sliderLifted.Value = 2;
            }
            this._liftedDistance.LiftedDistanceModeChanged += LiftedDistanceModeChanged;

            // Passing true for handledEventsToo makes these handlers run even when the slider
            // marks the mouse event as handled.
            this.sliderLifted.AddHandler(PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(SliderLifted_PreviewMouseLeftButtonDown), true);
            this.sliderLifted.AddHandler(PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(SliderLifted_PreviewMouseLeftButtonUp), true);
            this.sliderLifted.ValueChanged += SliderLifted_ValueChanged;
        }

        private void LiftedModule_Unloaded(object sender, RoutedEventArgs e)
        {
            this._liftedDistance.LiftedDistanceModeChanged -= LiftedDistanceModeChanged;

            this.sliderLifted.RemoveHandler(PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(SliderLifted_PreviewMouseLeftButtonDown));
            this.sliderLifted.RemoveHandler(PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(SliderLifted_PreviewMouseLeftButtonUp));
            this.sliderLifted.ValueChanged -= SliderLifted_ValueChanged;
        }

        public override void SetByProfile()
        {
            // The handler is detached while the profile value is copied into Mode and the slider,
            // so this sync is not sent back to the device as a user change.
            this._liftedDistance.LiftedDistanceModeChanged -= LiftedDistanceModeChanged;
            if (_currentDevice.CurrentProfile.DpiParam.SensorParam.LiftedDistance == 3)
            {
                this._liftedDistance.Mode = LiftedDistanceIndex.Low;
                this.sliderLifted.Value = 1;
            }
            else if (_currentDevice.CurrentProfile.DpiParam.SensorParam.LiftedDistance == 2)
            {
                this._liftedDistance.Mode = LiftedDistanceIndex.High;
                this.sliderLifted.Value = 3;
            }
            else if (_currentDevice.CurrentProfile.DpiParam.SensorParam.LiftedDistance == 1)
            {
                this._liftedDistance.Mode = LiftedDistanceIndex.Default;
                this.sliderLifted.Value = 2;
            }
            // Reattached only while loaded. When the page is unloaded, the Loaded handler attaches
            // the handler itself, and attaching it here as well would subscribe it twice.
            if (IsLoaded)
            {
                this._liftedDistance.LiftedDistanceModeChanged += LiftedDistanceModeChanged;
            }
        }

        private void SliderLifted_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Commits only when both a press and a value change happened. For example, dragging
            // from 2 to 3 and releasing sets Mode to High, while a click with no move does
            // nothing. Any value other than 1, 2 or 3 leaves Mode unchanged.
            if (_sliderLiftedValueChanged && _sliderLiftedMouseDown)
            {
                _sliderLiftedValueChanged = false;
                _sliderLiftedMouseDown = false;
                Slider slider = sender as Slider;
                if (slider.Value == 1)
                {
                    this._liftedDistance.Mode = LiftedDistanceIndex.Low;
                }
                else if (slider.Value == 2)
                {
                    this._liftedDistance.Mode = LiftedDistanceIndex.Default;
                }
                else if (slider.Value == 3)
                {
                    this._liftedDistance.Mode = LiftedDistanceIndex.High;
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
            // Only ILiftedJm devices are written. The mode maps back to the stored code (Low → 3,
            // High → 2, anything else → 1), and the notification appears only when the device call
            // reports success.
            var drvDevice = _currentDevice as ILiftedJm;
            if (drvDevice != null)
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
                    _currentDevice.CurrentProfile.DpiParam.SensorParam.LiftedDistance = 1;
                }
                if (BelteTor.LiftedInterface.SetSensorLiftedSetting(drvDevice, _currentDevice.CurrentProfile.DpiParam.SensorParam.LiftedDistance))
                {
                    _mainWindow.ShowNotification(LangLibrary.Language.GetText(LangKey.ModifyProfileSuccessTip), true, NotificationIndex.WaitForSave, 1000);
                }
            }
        }

    }
}
