/*
 * Runs a manual sensor calibration driven by raw mouse packets and, for Esc, keyboard packets. The
 * Calibrate button moves from Ready or Fail to Prepare. A first motion-free left click sends
 * START, turns the mouse filter on and starts the guide animation. Motion packets are then
 * counted, and a second left click either sends COMPLETE and reads FINISHED_PARAM, or sends FAIL
 * when too few arrived. SetUiStutas keeps the single state field, the button, the tip and the red
 * point consistent. Closing while capturing is undone in OnClosed. The caller reads CaliData and
 * TemplateName after DialogResult true.
 */
namespace CaldeLor.WPFWindows
{
    using LangLibrary;
    using BelteTor;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Animation;

    /// <summary>
    /// Interaction logic for SensorCalibratieDlg.xaml
    /// </summary>
    public partial class SensorCalibratieDlg : Window
    {
        private MainWindow _mainWindow;
        /// <summary>
        /// This is tested against ISensorCalibrate before each device command. The command is
        /// skipped when the device does not implement it.
        /// </summary>
        private DeviceBase _currentDevice;
        /// <summary>
        /// This is the minimum number of motion packets between the two clicks. The 0 != checks
        /// elsewhere mean a value of 0 would skip both the count test and the mouse filter.
        /// </summary>
        private readonly int MIN_CALIBRATION_DATA = 10;
        /// <summary>
        /// The storyboard is created here but gets its animations only on the first
        /// StartMouseImageMoveAnimation. StopMouseImageMoveAnimation uses its empty child list to
        /// tell that nothing has run.
        /// </summary>
        private Storyboard _storyboardMouseMove = new Storyboard();

        /// <summary>
        /// This is changed through SetUiStutas, except for the Cancel that OnClosed sets directly.
        /// Its default is Ready, the first enum member.
        /// </summary>
        private CalibrationStutas _caliStutas;
        /// <summary>
        /// This counts motion packets seen in Begin. It is reset at each click that moves from
        /// Prepare to Begin, so only the current attempt counts.
        /// </summary>
        private int _mouseDataCount = 0;

        /// <summary>
        /// These are the ParamLength parameter bytes copied after FINISHED_PARAM. The field is null
        /// until a capture reaches that step, and a later failed attempt leaves the earlier bytes
        /// in place.
        /// </summary>
        public byte[] CaliData;
        public string TemplateName;

        public SensorCalibratieDlg(MainWindow mainWindow, DeviceBase device, string name)
        {
            // InitializeComponent must come first, because InitDialog writes to tbxName and the
            // buttons.
            this.InitializeComponent();

            InitDialog(mainWindow, device, name);
            this.Loaded += SensorCalibratieDlg_Loaded;
            this.Unloaded += SensorCalibratieDlg_Unloaded;
        }

        /// <summary>
        /// Closing during Begin reverses what the first click started: it turns the mouse filter
        /// off, tells the device FAIL and restarts the LED effect. Closing in any other state adds
        /// nothing. Cancel is set before the animation is stopped, so MouseImageMove_Completed will
        /// not replay it.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            if (CalibrationStutas.Begin == _caliStutas)
            {
                if (0 != MIN_CALIBRATION_DATA)
                {
                    DataSource.SetMouseFileter(false);
                }
                _caliStutas = CalibrationStutas.Cancel;
                this.StopMouseImageMoveAnimation();

                ISensorCalibrate iSensorCalibrate = _currentDevice as ISensorCalibrate;
                if (null != iSensorCalibrate)
                {
                    Byte[] buffer = new byte[iSensorCalibrate.ParamLength + 1];
                    SensorCalibrateInterface.SetSensorManualCalibration<ISensorCalibrate>(iSensorCalibrate, MCalibrationCommand.FAIL, buffer);
                }

                LedController.StartLedEffect();
            }
            base.OnClosed(e);
        }

        /// <summary>
        /// The device and global events are hooked only while the dialog is loaded. Text and
        /// colours are then reapplied in case the language or theme changed after construction.
        /// </summary>
        private void SensorCalibratieDlg_Loaded(object sender, RoutedEventArgs e)
        {
            MainWindow.MouseCalibrateDataArrived += MouseDataArrived;
            MainWindow.KbdDataArrived += KeyboardDataArrived;
            Global.LanguageChanged += LanguageChanged;
            Global.ThemeChanged += ThemeChanged;
            this.LanguageChanged();
            this.ThemeChanged();
        }

        private void SensorCalibratieDlg_Unloaded(object sender, RoutedEventArgs e)
        {
            // Unhooks everything attached in Loaded, so events stop reaching the dialog once it is
            // unloaded.
            MainWindow.MouseCalibrateDataArrived -= MouseDataArrived;
            MainWindow.KbdDataArrived -= KeyboardDataArrived;
            Global.LanguageChanged -= LanguageChanged;
            Global.ThemeChanged -= ThemeChanged;
        }

        /// <summary>
        /// SetUiStutas is rerun with the current state so that the state-dependent tip and button
        /// text are read in the new language. For Succeeded and Fail, it overrides the button text
        /// set on the line above.
        /// </summary>
        private void LanguageChanged()
        {
            this.btnClose.TipString = Global.CurrentLang.GetString(LangIndex.TIP_CLOSE);
            this.btnCalibrate.Content = Global.CurrentLang.MergeString(LangIndex.PICK_POSITION, LangIndex.SENSOR_CALIBRATION);
            this.SetUiStutas(_caliStutas);
        }

        private void ThemeChanged()
        {
            // The dark branch uses a fixed 52,52,52 grey for the grid and text box. The light
            // branch uses only the global colours.
            if (Global.theme.Mode == UiLibrary.ThemeColorIndex.ThemeDark)
            {
                this.gdMain.Background = new SolidColorBrush(Color.FromRgb(52, 52, 52));
                this.btnCalibrate.Foreground = new SolidColorBrush(Global.COLOR_THEME);
                this.btnCalibrate.Background = new SolidColorBrush(Global.COLOR_BLACK);
                this.tbxName.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
                this.tbxName.Background = new SolidColorBrush(Color.FromRgb(52, 52, 52));
            }
            else
            {
                this.gdMain.Background = new SolidColorBrush(Global.COLOR_WHITE);
                this.btnCalibrate.Foreground = new SolidColorBrush(Global.COLOR_SECONDARY);
                this.btnCalibrate.Background = new SolidColorBrush(Global.COLOR_WHITE);
                this.tbxName.Foreground = new SolidColorBrush(Global.COLOR_BLACK);
                this.tbxName.Background = new SolidColorBrush(Global.COLOR_WHITE);
            }
        }


        /// <summary>
        /// This runs from the constructor, before Loaded. LanguageChanged here runs while
        /// _caliStutas still holds its default, Ready, and SetUiStutas then sets Ready explicitly.
        /// </summary>
        private void InitDialog(MainWindow mainWindow, DeviceBase device, string name)
        {
            _mainWindow = mainWindow;
            _currentDevice = device;
            this.tbxName.Text = name;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            // These are resource references rather than copied values, so the close button follows
            // swaps of those theme resources without ThemeChanged handling it.
            this.btnClose.SetResourceReference(UiLibrary.OneImageButtonEx.HoverColorProperty, "Theme.Color.SecondBackground");
            this.btnClose.SetResourceReference(UiLibrary.ImageButtonBase.TipBackColorProperty, "Theme.Color.ThirdBackground");
            this.btnClose.SetResourceReference(Control.ForegroundProperty, "Theme.Color.Foreground");

            this.LanguageChanged();
            this.ThemeChanged();

            this.SetUiStutas(CalibrationStutas.Ready);
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // DialogResult is set only after the 250 ms scale animation completes.
            UiLibrary.AnimationEffect.ScaleEasingAnimationShow(this, 0.5, 0.5, 1, 0, 5, TimeSpan.FromMilliseconds(250), CloseWindowScaleAnimation_Completed);
        }

        private void QuitWindowScaleAnimation_Completed(object sender, EventArgs e)
        {
            // TemplateName is set only on this confirm path. Closing with the close button or Esc
            // gives DialogResult false and leaves it unset.
            this.TemplateName = this.tbxName.Text;
            this.DialogResult = true;
        }

        /// <summary>
        /// In a window shown with ShowDialog, setting DialogResult closes it, which leads to
        /// OnClosed.
        /// </summary>
        private void CloseWindowScaleAnimation_Completed(object sender, EventArgs e)
        {
            this.DialogResult = false;
        }

        private void btnCalibrate_Click(object sender, RoutedEventArgs e)
        {
            // The button acts only in Ready or Fail (start a new attempt) and in Succeeded
            // (confirm). In Prepare and Begin it is collapsed to height 0.
            if (CalibrationStutas.Ready == _caliStutas || CalibrationStutas.Fail == _caliStutas)
            {
                // Prepare waits for the first motion-free left click, which ParseMouseData
                // handles.
                this.SetUiStutas(CalibrationStutas.Prepare);
                // The blink starts only after the state is Prepare, because
                // OpacityAnimation_Completed keeps the chain going only in that state.
                this.SetRedPointOpacityAnimation();
            }
            else if (CalibrationStutas.Succeeded == _caliStutas)
            {
                // This is the same closing animation as the close button, but its callback is the
                // confirming one.
                UiLibrary.AnimationEffect.ScaleEasingAnimationShow(this, 0.5, 0.5, 1, 0, 5, TimeSpan.FromMilliseconds(250), QuitWindowScaleAnimation_Completed);
            }
        }

        /// <summary>
        /// While in Prepare, each 800 ms fade reverses direction, making the red point blink. In
        /// any other state a 20 ms fade to 0 ends the chain without a callback.
        /// </summary>
        private void OpacityAnimation_Completed(object sender, EventArgs e)
        {
            UIElement obj = redPoint;
            if (CalibrationStutas.Prepare == _caliStutas)
            {
                double targetFrom, targetTo;

                // Opacity below 0.5 counts as faded out. After the 20 ms starter leaves opacity at
                // 1, the next fade runs from 1 to 0, then 0 to 1, and so on.
                if (obj.Opacity < 0.5)
                {
                    targetFrom = 0.0;
                    targetTo = 1.0;
                }
                else
                {
                    targetFrom = 1.0;
                    targetTo = 0.0;
                }
                UiLibrary.AnimationEffect.OpacityAnimationShow(obj, targetFrom, targetTo, 800, OpacityAnimation_Completed);
            }
            else
            {
                UiLibrary.AnimationEffect.OpacityAnimationShow(obj, 0, 0, 20);
            }
        }

        private void SetRedPointOpacityAnimation()
        {
            UIElement obj = redPoint;
            // A 1-to-1 fade of 20 ms only serves to start the blink chain through its completion
            // callback.
            UiLibrary.AnimationEffect.OpacityAnimationShow(obj, 1, 1, 20, OpacityAnimation_Completed);
        }

        private void StartMouseImageMoveAnimation()
        {
            if (null == _storyboardMouseMove)
            {
                _storyboardMouseMove = new Storyboard();
            }
            // The storyboard is built only once, so the Completed handler is attached only once.
            // Later calls just restart it.
            if (0 == _storyboardMouseMove.Children.Count)
            {
                DoubleAnimationUsingKeyFrames xMoveKeyAnimation = new DoubleAnimationUsingKeyFrames();
                DoubleAnimationUsingKeyFrames yMoveKeyAnimation = new DoubleAnimationUsingKeyFrames();

                // There are 11 key frames, 600 ms apart, so one pass takes 6600 ms. The maximum
                // values 380 and 200 keep the 40 px image inside the 420x240 canvas (420-40,
                // 240-40).
                double[] xData = { 0, 380, 0, 380, 0, 380, 304, 228, 152, 76, 0 };
                double[] yData = { 0, 0, 100, 100, 200, 200, 0, 200, 0, 200, 0 };
                int count = xData.Length;

                // The duration equals the last key time, 600 × 11, so the final frame is reached
                // exactly as the pass ends.
                xMoveKeyAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(count * 600));
                yMoveKeyAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(count * 600));

                LinearDoubleKeyFrame[] xData2 = new LinearDoubleKeyFrame[count];
                for (int i = 0; i < count; i++)
                {
                    xData2[i] = new LinearDoubleKeyFrame();
                    // The first frame is at 600 ms, not 0, so the image glides from wherever it
                    // currently sits.
                    xData2[i].KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(600 * (i + 1)));
                    xData2[i].Value = xData[i];
                    xMoveKeyAnimation.KeyFrames.Add(xData2[i]);
                }
                LinearDoubleKeyFrame[] yData2 = new LinearDoubleKeyFrame[count];
                for (int i = 0; i < count; i++)
                {
                    yData2[i] = new LinearDoubleKeyFrame();
                    yData2[i].KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(600 * (i + 1)));
                    yData2[i].Value = yData[i];
                    yMoveKeyAnimation.KeyFrames.Add(yData2[i]);
                }

                // Completed fires once both children finish a pass, and MouseImageMove_Completed
                // then decides whether to replay.
                this._storyboardMouseMove.Completed += MouseImageMove_Completed;
                _storyboardMouseMove.AutoReverse = false;
                Storyboard.SetTarget(xMoveKeyAnimation, this.imgMouse);
                Storyboard.SetTargetProperty(xMoveKeyAnimation, new PropertyPath(Canvas.LeftProperty));
                _storyboardMouseMove.Children.Add(xMoveKeyAnimation);
                Storyboard.SetTarget(yMoveKeyAnimation, this.imgMouse);
                Storyboard.SetTargetProperty(yMoveKeyAnimation, new PropertyPath(Canvas.TopProperty));
                _storyboardMouseMove.Children.Add(yMoveKeyAnimation);
            }

            _storyboardMouseMove.Begin();
        }

        private void StopMouseImageMoveAnimation()
        {
            // This does nothing when the storyboard was never built, for example when the dialog
            // closes before any capture.
            if (null != _storyboardMouseMove && _storyboardMouseMove.Children.Count > 0)
            {
                _storyboardMouseMove.Stop();
                // Stop removes the animated values, and the image is put back at the canvas
                // origin.
                Canvas.SetLeft(imgMouse, 0);
                Canvas.SetTop(imgMouse, 0);
            }
        }

        /// <summary>
        /// Replays the movement while the state stays Begin. Any other state ends the loop.
        /// </summary>
        private void MouseImageMove_Completed(object sender, EventArgs e)
        {
            if (CalibrationStutas.Begin == _caliStutas)
            {
                StartMouseImageMoveAnimation();
            }
        }

        // 设置界面状态
        private void SetUiStutas(CalibrationStutas stutas)
        {
            // Each branch sets the red point opacity, the button height and the tip text, so any
            // state can follow any other. Button Content is set only in Ready, Succeeded and Fail.
            // Cancel matches no branch and changes only the field.
            _caliStutas = stutas;
            if (CalibrationStutas.Ready == _caliStutas)
            {
                redPoint.Opacity = 0.0;
                this.btnCalibrate.Height = 30;
                // The button text is set again here because Succeeded and Fail replace it.
                this.btnCalibrate.Content = Global.CurrentLang.MergeString(LangIndex.PICK_POSITION, LangIndex.SENSOR_CALIBRATION); ;
                this.tbCalibrate.Text = Global.CurrentLang.GetString(LangIndex.CALIBRATION_TIP);
            }
            else if (CalibrationStutas.Prepare == _caliStutas)
            {
                redPoint.Opacity = 1.0;
                this.btnCalibrate.Height = 0;
                this.tbCalibrate.Text = Global.CurrentLang.GetString(LangIndex.CALIBRATION_TIP1);
            }
            else if (CalibrationStutas.Begin == _caliStutas)
            {
                redPoint.Opacity = 0.0;
                this.btnCalibrate.Height = 0;
                this.tbCalibrate.Text = Global.CurrentLang.GetString(LangIndex.CALIBRATION_TIP2);
            }
            else if (CalibrationStutas.Succeeded == _caliStutas)
            {
                redPoint.Opacity = 0.0;
                this.btnCalibrate.Height = 30;
                this.btnCalibrate.Content = Global.CurrentLang.GetString(LangIndex.CALIBRATION_SUCCEEDED);
                this.tbCalibrate.Text = Global.CurrentLang.GetString(LangIndex.CALIBRATION_COMPLETE);
            }
            else if (CalibrationStutas.Fail == _caliStutas)
            {
                redPoint.Opacity = 0.0;
                this.btnCalibrate.Height = 30;
                this.btnCalibrate.Content = Global.CurrentLang.GetString(LangIndex.RECALIBRATION);
                this.tbCalibrate.Text = Global.CurrentLang.GetString(LangIndex.CALIBRATION_FAIL);
            }
        }

        /// <summary>
        /// These are the MainWindow event handlers. They return IntPtr.Zero whatever the packet
        /// holds.
        /// </summary>
        public IntPtr MouseDataArrived(MOUSE_INPUT_DATA data)
        {
            ParseMouseData(data);
            return IntPtr.Zero;
        }

        public IntPtr KeyboardDataArrived(int vk, int usageId, ushort flags)
        {
            ParseKeyboardData(vk, usageId, flags);
            return IntPtr.Zero;
        }

        /// <summary>
        /// Only motion-free packets are checked for a left-button press. In Begin, every packet
        /// with motion counts toward _mouseDataCount.
        /// </summary>
        private void ParseMouseData(MOUSE_INPUT_DATA mouseData)
        {
            int xPos = mouseData.LastX;
            int yPos = mouseData.LastY;

            // A packet is motion when either delta is nonzero. For example, (0,0) with LEFT_DOWN
            // is treated as a click, while (3,0) is only counted in Begin, even if a button flag
            // is set.
            if (!((0 != xPos) || (0 != yPos)))
            {
                // The first left click in Prepare starts capture (Begin). The second left click in
                // Begin ends it with Succeeded or Fail.
                if (0 < (mouseData.ButtonFlags & (ushort)MOUSE_EVENTF.LEFT_DOWN))
                {
                    if (CalibrationStutas.Prepare == _caliStutas)
                    {
                        // The LED effect is stopped for the whole capture and restarted at the
                        // second click, whatever the outcome.
                        LedController.StopLedEffect();
                        // The count is reset before entering Begin, so motion from an earlier
                        // attempt doesn't count.
                        _mouseDataCount = 0;
                        this.SetUiStutas(CalibrationStutas.Begin);

                        ISensorCalibrate iSensorCalibrate = _currentDevice as ISensorCalibrate;
                        if (null != iSensorCalibrate)
                        {
                            // The buffer is ParamLength + 1 bytes. After FINISHED_PARAM, byte 0 is
                            // a status byte and bytes 1..ParamLength are the parameters. For
                            // example, ParamLength 8 gives a 9-byte buffer and 8 bytes of
                            // CaliData.
                            Byte[] buffer = new byte[iSensorCalibrate.ParamLength + 1];
                            SensorCalibrateInterface.SetSensorManualCalibration<ISensorCalibrate>(iSensorCalibrate, MCalibrationCommand.START, buffer);

                            if (0 != MIN_CALIBRATION_DATA)
                            {
                                // The filter is turned on only after START is sent. It is turned
                                // off by the second click or by OnClosed.
                                DataSource.SetMouseFileter(true);
                            }
                        }

                        this.StartMouseImageMoveAnimation();
                    }
                    else if (CalibrationStutas.Begin == _caliStutas)
                    {
                        if (0 != MIN_CALIBRATION_DATA)
                        {
                            // The filter goes off before the outcome is decided, so every exit
                            // from Begin by click leaves it off.
                            DataSource.SetMouseFileter(false);
                        }
                        this.StopMouseImageMoveAnimation();

                        // The count must exceed MIN_CALIBRATION_DATA, so with 10 at least 11
                        // motion packets are needed between the two clicks.
                        if (0 == MIN_CALIBRATION_DATA || _mouseDataCount > MIN_CALIBRATION_DATA)
                        {
                            ISensorCalibrate iSensorCalibrate = _currentDevice as ISensorCalibrate;
                            if (null != iSensorCalibrate)
                            {
                                Byte[] buffer = new byte[iSensorCalibrate.ParamLength + 1];
                                // COMPLETE is sent, then FINISHED_PARAM is read. A false from
                                // either call leaves succeeded false, and the state becomes Fail.
                                bool succeeded = SensorCalibrateInterface.SetSensorManualCalibration<ISensorCalibrate>(iSensorCalibrate, MCalibrationCommand.COMPLETE, buffer);
                                if (succeeded)
                                {
                                    succeeded = SensorCalibrateInterface.GetSensorManualCalibration<ISensorCalibrate>(iSensorCalibrate, MCalibrationCommand.FINISHED_PARAM, ref buffer);
                                    if (succeeded)
                                    {
                                        // CaliData is filled before the status byte is tested, so
                                        // it holds the returned bytes even when the status is not
                                        // 0x01.
                                        CaliData = new byte[iSensorCalibrate.ParamLength];
                                        Buffer.BlockCopy(buffer, 1, CaliData, 0, iSensorCalibrate.ParamLength);
                                        // The status byte 0x01 is the only success value.
                                        succeeded = (buffer[0] == 0x01);
                                        // Logs buffer[0..3], so the buffer needs at least 4 bytes
                                        // here.
                                        Global.DebugString($"data = 0x{buffer[0]:X2}, 0x{buffer[1]:X2}, 0x{buffer[2]:X2}, 0x{buffer[3]:X2}, Mouse Data Count={_mouseDataCount}");
                                    }
                                }

                                this.SetUiStutas(succeeded ? CalibrationStutas.Succeeded : CalibrationStutas.Fail);
                            }
                        }
                        else
                        {
                            // With too few packets, the device is told FAIL and no parameters are
                            // read, so CaliData keeps whatever it held before.
                            ISensorCalibrate iSensorCalibrate = _currentDevice as ISensorCalibrate;
                            if (null != iSensorCalibrate)
                            {
                                Byte[] buffer = new byte[iSensorCalibrate.ParamLength + 1];
                                SensorCalibrateInterface.SetSensorManualCalibration<ISensorCalibrate>(iSensorCalibrate, MCalibrationCommand.FAIL, buffer);
                            }
                            this.SetUiStutas(CalibrationStutas.Fail);
                        }

                        LedController.StartLedEffect();
                    }
                }
            }
            else if (CalibrationStutas.Begin == _caliStutas)
            {
                // Motion packets are counted only in Begin. In Prepare, Ready or after the outcome
                // they are ignored.
                _mouseDataCount++;
            }
        }

        private void ParseKeyboardData(int correctedVKey, int usageId, ushort flags)
        {
            // Virtual-key 0 and 255 are dropped before the usage is checked.
            if (correctedVKey == 255 || correctedVKey == 0)
            {
                return;
            }

            // A packet without the break flag is a press, so releasing Esc does nothing.
            bool isKeyDown = ((flags & (ushort)KEYBOARD_EVENTF.FLAGS_BREAK) != (ushort)KEYBOARD_EVENTF.FLAGS_BREAK);

            if (((int)USB_HID_USAGE_KEYBOARD.Esc == usageId) && isKeyDown)
            {
                // Esc closes with DialogResult false in any state. If a capture is running,
                // OnClosed then sends FAIL and restores the filter and LED effect.
                UiLibrary.AnimationEffect.ScaleEasingAnimationShow(this, 0.5, 0.5, 1, 0, 5, TimeSpan.FromMilliseconds(250), CloseWindowScaleAnimation_Completed);
            }
        }

        /// <summary>
        /// The order is: Ready, then Prepare (button), then Begin (first left click), then
        /// Succeeded or Fail (second left click). From Fail the button retries through Prepare, and
        /// from Succeeded it confirms. Only OnClosed sets Cancel.
        /// </summary>
        enum CalibrationStutas
        {
            Ready,
            Prepare,
            Begin,
            Succeeded,
            Fail,
            Cancel,
        }
    }
}
