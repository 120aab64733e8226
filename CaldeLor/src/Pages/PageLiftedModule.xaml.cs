/*
 * Shows a slider for the current device's sensor lift-off distance, where value 1 means Low and 2
 * means Default. On load it copies the profile's value into both the slider and a LiftedDistance
 * mode object, then attaches global language/theme handlers and slider mouse handlers. When the
 * mouse is released after a press during which the slider value changed, the mode is set from the
 * slider. The mode-changed handler then writes 1 or 2 to the profile and sends it to the device,
 * but only for devices that implement ILiftedJm. Unloaded detaches every handler that Loaded
 * attached.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using BelteTor;
using LangLibrary;
using UiLibrary;

namespace CaldeLor.Pages
{
    public partial class PageLiftedModule : PageParamModule
    {
        MainWindow _mainWindow;
        readonly LiftedDistance _liftedDistance = new LiftedDistance();
        DeviceBase _currentDevice;
        /// <summary>
        /// Set by ValueChanged and cleared only when a mouse release applies the mode.
        /// </summary>
        bool _sliderLiftedValueChanged;
        /// <summary>
        /// Set on a left-button press over the slider and cleared together with
        /// _sliderLiftedValueChanged.
        /// </summary>
        bool _sliderLiftedMouseDown;
        public PageLiftedModule(MainWindow mainWindow, DeviceBase device, bool isMinAble = true)
        {
            InitializeComponent();
            InitPage(mainWindow, device, isMinAble);
            Loaded += PageLiftedModule_Loaded;
            Unloaded += PageLiftedModule_Unloaded;
        }

        void PageLiftedModule_Loaded(object sender, RoutedEventArgs e)
        {
            LanguageChanged();
            ThemeChanged();
            Global.LanguageChanged += LanguageChanged;
            Global.ThemeChanged += ThemeChanged;

            // Only a stored value of exactly 2 maps to Default; any other value, such as 0 or 3,
            // maps to Low. The mode is set before this page subscribes to
            // LiftedDistanceModeChanged, so this assignment reaches no handler on this page.
            _liftedDistance.Mode = _currentDevice.CurrentProfile.DpiParam.SensorParam.LiftedDistance == 2 ? LiftedDistanceIndex.Default : LiftedDistanceIndex.Low;
            // ValueChanged is attached only after this assignment, so loading the stored value
            // does not set _sliderLiftedValueChanged.
            sliderLifted.Value = _currentDevice.CurrentProfile.DpiParam.SensorParam.LiftedDistance;
            _liftedDistance.LiftedDistanceModeChanged += LiftedDistanceModeChanged;

            // Passing true for handledEventsToo lets these handlers run even when the slider's own
            // parts mark the mouse events as handled.
            sliderLifted.AddHandler(PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(SliderLifted_PreviewMouseLeftButtonDown), true);
            sliderLifted.AddHandler(PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(SliderLifted_PreviewMouseLeftButtonUp), true);
            sliderLifted.ValueChanged += SliderLifted_ValueChanged;
        }

        void PageLiftedModule_Unloaded(object sender, RoutedEventArgs e)
        {
            Global.LanguageChanged -= LanguageChanged;
            Global.ThemeChanged -= ThemeChanged;
            _liftedDistance.LiftedDistanceModeChanged -= LiftedDistanceModeChanged;
            // A new delegate for the same instance and method compares equal, so this removes the
            // handler added in Loaded.
            sliderLifted.RemoveHandler(PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(SliderLifted_PreviewMouseLeftButtonDown));
            sliderLifted.RemoveHandler(PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(SliderLifted_PreviewMouseLeftButtonUp));
            sliderLifted.ValueChanged -= SliderLifted_ValueChanged;
        }

        void InitPage(MainWindow mainWindow, DeviceBase devie, bool isMinAble)
        {
            _mainWindow = mainWindow;
            _currentDevice = devie;

            btnMin.Tag = "/Images/Minimized.png";
            btnMin.DataContext = this;
            btnTip.DataContext = this;
            // Hidden keeps the minimize button's layout space, unlike Collapsed.
            IsMinSizeAble = isMinAble ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// Reloads the slider and mode from the active profile, using the same 2-to-Default mapping
        /// as Loaded.
        /// </summary>
        public override void SetByProfile()
        {
            _liftedDistance.Mode = _currentDevice.CurrentProfile.DpiParam.SensorParam.LiftedDistance == 2 ? LiftedDistanceIndex.Default : LiftedDistanceIndex.Low;
            sliderLifted.Value = _currentDevice.CurrentProfile.DpiParam.SensorParam.LiftedDistance;
        }

        void LanguageChanged()
        {
            lbTitle.Content = Global.CurrentLang.GetString(LangIndex.Lifted);
            btnTip.ToolTip = Global.CurrentLang.GetString(LangIndex.BottomAndHeightWarning);
        }

        void ThemeChanged()
        {
            // One brush is shared by the title text and the slider border.
            Brush b;
            if (Global.theme.Mode == ThemeColorIndex.Black)
            {
                lbTitle.Foreground = b = new SolidColorBrush(Global.COLOR_THEME);
                sliderLifted.BorderBrush = b;
                sliderLifted.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
                btnTip.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
                btnTip.Tag = "#313131";
                btnTip.BorderBrush = new SolidColorBrush(Color.FromRgb(224, 224, 224));
            }
            else
            {
                lbTitle.Foreground = b = new SolidColorBrush(Global.COLOR_SECONDARY);
                sliderLifted.BorderBrush = b;
                sliderLifted.Foreground = new SolidColorBrush(Global.COLOR_BLACK);
                btnTip.Foreground = new SolidColorBrush(Global.COLOR_BLACK);
                btnTip.Tag = "#F0F0F0";
                btnTip.BorderBrush = new SolidColorBrush(Color.FromRgb(49, 49, 49));
            }
        }

        void SliderLifted_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The mode is applied only when a press occurred and the value changed. A plain click
            // that leaves the value unchanged does nothing.
            if (_sliderLiftedValueChanged && _sliderLiftedMouseDown)
            {
                _sliderLiftedValueChanged = false;
                _sliderLiftedMouseDown = false;
                Slider currentSlider = sender as Slider;
                // Slider values other than 1 or 2 leave the mode unchanged.
                if (currentSlider.Value == 1)
                    _liftedDistance.Mode = LiftedDistanceIndex.Low;
                else if (currentSlider.Value == 2)
                    _liftedDistance.Mode = LiftedDistanceIndex.Default;
            }
        }

        void SliderLifted_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _sliderLiftedMouseDown = true;
        }

        void SliderLifted_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            _sliderLiftedValueChanged = true;
        }

        /// <summary>
        /// Maps Low to 1 and every other mode to 2, stores that in the profile, and sends it to the
        /// device. For example, dragging the slider to 1 and releasing stores 1 and sends 1.
        /// </summary>
        void LiftedDistanceModeChanged(LiftedDistanceIndex mode)
        {
            if (_currentDevice is ILiftedJm)
            {
                if (mode == LiftedDistanceIndex.Low)
                    _currentDevice.CurrentProfile.DpiParam.SensorParam.LiftedDistance = 1;
                else
                    _currentDevice.CurrentProfile.DpiParam.SensorParam.LiftedDistance = 2;

                // The saving notification is shown only when the send call returns true.
                if (LiftedInterface.SetSensorLiftedSetting((ILiftedJm)_currentDevice, _currentDevice.CurrentProfile.DpiParam.SensorParam.LiftedDistance))
                    _mainWindow.ShowNotification(Global.CurrentLang.GetString(LangIndex.ParamSaving), true, NotificationIndex.WaitForSave, 1000);
            }
        }

        /// <summary>
        /// After toggling the size, fades btnTip out if the page is now minimized, or back in if it
        /// is not.
        /// </summary>
        void btnMin_Click(object sender, RoutedEventArgs e)
        {
            SwitchSize();
            if (IsMinSize)
                AnimationEffect.OpacityAnimationShow(btnTip, 1, 0, 200, null);
            else
                AnimationEffect.OpacityAnimationShow(btnTip, 0, 1, 200, null);
        }
    }
}
