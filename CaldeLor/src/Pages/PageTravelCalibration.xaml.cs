/*
 * Runs a start/stop travel-calibration session on the keyboard device taken from the travel page.
 * The Start button toggles a flag. Starting puts the device into calibration mode and starts a 100
 * ms dispatcher timer. Stopping leaves the mode, shows a success note, saves profiles on one
 * device type and drops the timer. On each tick, a HyOHIDKeyboard is polled for bottom and top
 * readings, which are broadcast through a static delegate. For a TgKeyboard, the tick only
 * subscribes the analysis handler to a static input event. Unloading the page unhooks these
 * handlers and ends any session.
 */
using BelteTor;
using LangLibrary;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CaldeLor.Pages
{
    /// <summary>
    /// PageCalibration.xaml 的交互逻辑
    /// </summary>
    public partial class PageCalibration : Page
    {
        /// <summary>
        /// Lets the very first Start skip ClearUI, while every later Start first clears the colours
        /// left by the previous run.
        /// </summary>
        private bool _isFirstIn = true;
        private DeviceBase _device;

        private PageTravelBase _pageTravel;

        private PageMAFunction _pageMAFunction;
        /// <summary>
        /// These six-slot buffers are passed by ref to GetTravelCalibrationData on each tick and
        /// then handed to HyOHIDCalibrationDataChanged listeners, so listeners receive whatever
        /// arrays the call leaves here.
        /// </summary>
        int[] _travelCalibration_Bottom = new int[6];
        int[] _travelCalibration_Top = new int[6];

        private bool _isStartCalibration = false;      // 用于标志是否已经启动了校准按键
        private System.Windows.Threading.DispatcherTimer _getCalibrationTimer;

        public PageCalibration(PageTravelBase pageTravel, PageMAFunction pageMAFunction)
        {
            InitializeComponent();
            _device = pageTravel.Device;
            _pageTravel = pageTravel;
            _pageMAFunction = pageMAFunction;
            Loaded += PageCalibration_Loaded;
            Unloaded += PageCalibration_Unloaded;
            InitPage();
        }

        private void PageCalibration_Loaded(object sender, RoutedEventArgs e)
        {
            // Resetting the flag before LanguageChanged makes the button read Start whenever the
            // page loads.
            _isStartCalibration = false;
            LanguageChanged();
            Global.LanguageChanged += LanguageChanged;
        }

        private void PageCalibration_Unloaded(object sender, RoutedEventArgs e)
        {
            // Loaded and Unloaded are unhooked as well, so if this same instance is loaded again,
            // neither handler runs and language changes are no longer followed.
            Loaded -= PageCalibration_Loaded;
            Unloaded -= PageCalibration_Unloaded;
            Global.LanguageChanged -= LanguageChanged;

            MainWindow.TgTravelCalibrationInput -= TgTravelCalibrationAnalysis;
            // This runs before the flag is cleared because the stop routine only leaves
            // calibration mode and shows the success note while _isStartCalibration is still true.
            StopGetTravelCalibrationTimer();
            _isStartCalibration = false;
            btnStart.Content = LangLibrary.Language.GetText(LangKey.Start);
        }

        public void LanguageChanged()
        {
            if (_isStartCalibration)
            {
                btnStart.Content = LangLibrary.Language.GetText(LangKey.Stop);
            }
            else
            {
                btnStart.Content = LangLibrary.Language.GetText(LangKey.Start);
            }

            // Non-Chinese text gets a wider button (200 instead of 150) and taller, top-aligned
            // error tips with a 3-unit top margin; the Chinese branch only sets the width and
            // leaves those earlier changes in place.
            if (LangLibrary.Language.LangId == LanguageIndex.Chinese)
            {
                btnStart.Width = 150;
            }
            else
            {
                tbkErrorTips1.Height = tbkErrorTips2.Height = 50;
                spErrorTips2.Height = 50;
                spErrorTips1.Height = 50;
                bdErrorTips1.VerticalAlignment = VerticalAlignment.Top;
                bdErrorTips2.VerticalAlignment = VerticalAlignment.Top;
                Thickness thickness = new Thickness(0, 3, 0, 0);
                bdErrorTips1.Margin = thickness;
                bdErrorTips2.Margin = thickness;
                btnStart.Width = 200;
            }
        }

        public void InitPage()
        {
            _isStartCalibration = false;
        }

        private void btnStart_Click(object sender, RoutedEventArgs e)
        {
            if (_isStartCalibration)
            {
                btnStart.Content = LangLibrary.Language.GetText(LangKey.Start);
                StopGetTravelCalibrationTimer();
            }
            else
            {
                if (!_isFirstIn)
                {
                    ClearUI();
                }

                _isFirstIn = false;
                btnStart.Content = LangLibrary.Language.GetText(LangKey.Stop);
                StartGetTravelCalibrationTimer();
            }

            // The flag flips after the branch, so StopGetTravelCalibrationTimer still sees true
            // and exits the calibration mode.
            _isStartCalibration = !_isStartCalibration;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
        }

        public void StartGetTravelCalibrationTimer()
        {
            // A device without ITravelCalibration gets no mode change and no timer, so pressing
            // the button only swaps its label.
            if (_device is ITravelCalibration)
            {
                ITravelCalibration device = (ITravelCalibration)_device;
                if (device != null)
                {
                    device.EntryTravelCalibrationMode();
                    // A fresh timer is built on each start and discarded on stop; the 100 ms
                    // interval gives about ten polls a second.
                    _getCalibrationTimer = new System.Windows.Threading.DispatcherTimer();
                    _getCalibrationTimer.Tick += new EventHandler(TimeCycle);
                    _getCalibrationTimer.Interval = new TimeSpan(0, 0, 0, 0, 100);
                    Dispatcher.Invoke(new Action(delegate ()
                    {
                        _getCalibrationTimer.Start();
                    }));
                }
            }
        }

        /// <summary>
        /// 停止响应键盘中断数据定时器
        /// </summary>
        public void StopGetTravelCalibrationTimer()
        {
            if (_device is ITravelCalibration)
            {
                ITravelCalibration devTrigger;
                devTrigger = (ITravelCalibration)_device;
                if (devTrigger != null)
                {
                    if (_isStartCalibration)
                    {
                        if (devTrigger.ExitTravelCalibrationMode())
                        {
                            ShowNotification(LangLibrary.Language.GetText(LangKey.TrvaleCalibrationSuccess), true, NotificationIndex.None, 500);
                        }
                    }
                }
            }

            // Profiles are saved on any HyOHIDKeyboard whenever this method runs, including from
            // Unloaded when no session was active.
            if (_device is HyOHIDKeyboard)
            {
                HyOHIDKeyboard hyOHKeyboard = _device as HyOHIDKeyboard;
                if (hyOHKeyboard != null)
                {
                    hyOHKeyboard.SaveProfiles();
                }
            }

            // The null check lets this run safely when no timer was ever started, as on an unload
            // with no session.
            Dispatcher.Invoke(new Action(delegate ()
            {
                if (_getCalibrationTimer != null)
                {
                    _getCalibrationTimer.Stop();
                    _getCalibrationTimer = null;
                }
            }));
        }

        public void TimeCycle(object sender, EventArgs e)
        {
            if (_device is HyOHIDKeyboard)
            {
                HyOHIDKeyboard hyDev = _device as HyOHIDKeyboard;

                if (hyDev != null)
                {
                    hyDev.GetTravelCalibrationData(ref _travelCalibration_Bottom, ref _travelCalibration_Top);
                    PageTravelBase.HyOHIDCalibrationDataChanged?.Invoke(_travelCalibration_Bottom, _travelCalibration_Top);
                }
            }
            else if (_device is TgKeyboard)
            {
                // Removing before adding keeps a single subscription even though this runs on
                // every tick.
                MainWindow.TgTravelCalibrationInput -= TgTravelCalibrationAnalysis;
                MainWindow.TgTravelCalibrationInput += TgTravelCalibrationAnalysis;
            }
        }

        private void Page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Marking Backspace as handled stops later handlers from acting on it while this page
            // has focus.
            if (e.Key == Key.Back)
            {
                e.Handled = true;
            }
        }

        public void TgTravelCalibrationAnalysis(byte[] keyIds)
        {
        }

        public void ClearUI()
        {
            MainWindow.ClearTravelCalibrationColor?.Invoke();
        }


        /// <summary>
        /// By default the note uses WaitForSave for 1000 ms, while the calibration success note
        /// passes None and 500; if no handler is attached to MainWindow.ShowNotication, nothing is
        /// shown.
        /// </summary>
        public void ShowNotification(String note, bool show, NotificationIndex ntfId = NotificationIndex.WaitForSave, double time = 1000)
        {
            MainWindow.ShowNotication?.Invoke(note, show, ntfId, time);
        }
    }
}
