/*
 * Shows and edits a mouse's sensor settings: three sensor mode buttons, report rate buttons and
 * feature frames picked by what the device supports. InitPage builds the mode buttons, then the
 * frames, then reads the rate from the device, builds the rate buttons and checks the matching
 * mode; it runs from the constructor and on every load or language change. The mode is derived
 * from the rate code plus two device flags, picking a mode can rewrite the rate, and each mode
 * enables only some rate codes. Click handlers write to the device only when their button has
 * focus, so checks set by code refresh the display. Window width sets how many frames share each
 * of two rows.
 */
using BelteTor;
using LangLibrary;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using ToolLibrary;
using static ToolLibrary.LogHelper;
using static CaldeLor.MainWindow;
using System.Windows.Input;
using System.Linq;

namespace CaldeLor.Pages.PageSensorParam
{
    /// <summary>
    /// PageJmSensorParam.xaml 的交互逻辑
    /// </summary>
    public partial class PageJmSensorParam : NavigationPage
    {
        public override PageIndex PageId
        {
            get { return PageIndex.SensorSetting; }
        }

        /// <summary>
        /// 传感器三种工作模式的参数
        /// 0. 正常  1. 游戏  2. 电竞
        /// </summary>
        private SensorModeParam[] _sensorModeParams = new SensorModeParam[3];



        #region 传感器模式

        /// <summary>
        /// The values 0, 1 and 2 serve as indexes into _sensorModeParams, as the Tag of each mode
        /// button and as the id given to SetModeStatus, which casts it back to this enum, so the
        /// member order must stay as it is.
        /// </summary>
        public enum SensorModeType
        {
            Office,
            Game,
            Esport
        }
        /// <summary>
        /// View model bound as the DataContext of one mode button; the setters raise a change
        /// notice only when the text really differs, so bindings on the button refresh without
        /// redundant updates.
        /// </summary>
        public class SensorModeParam:NotificationBase
        {
            /// <summary>
            /// Plain field with no change notice; it is set once when InitSensorInfor creates the
            /// object, and SensorCheckBox_Checked and MasualSelectModeChanged branch on it.
            /// </summary>
            public SensorModeType Mode;
            private string _modeName;
            private string _modeTips;

            public string ModeName
            {
                get { return _modeName; }
                set
                {
                    if (_modeName != value)
                    {
                        _modeName = value;
                        NotifyPropertyChanged("ModeName");
                    }
                }
            }

            public string ModeTips
            {
                get { return _modeTips; }
                set
                {
                    if (_modeTips != value)
                    {
                        _modeTips = value;
                        NotifyPropertyChanged("ModeTips");
                    }
                }
            }
        }
        #endregion
        /// <summary>
        /// 当前对应速度的回报率选项
        /// </summary>
        protected Dictionary<int, int> _dictFullSpeed = new Dictionary<int, int>();
        /// <summary>
        /// Both dictionaries map a rate code (the key, stored in the profile and used as a rate
        /// button's Tag) to the frequency in Hz shown on that button; the full speed table is used
        /// when the current speed is 0, this one otherwise. Both are taken from the device in
        /// InitModules.
        /// </summary>
        protected Dictionary<int, int> _dictHighSpeed = new Dictionary<int, int>();
        /// <summary>
        /// Feature frames chosen by InitModules; SetModuleStatues places them again whenever the
        /// width class changes, without recreating the module objects.
        /// </summary>
        public List<ParamFrameCollapsible> _modules = new List<ParamFrameCollapsible>();
        /// <summary>
        /// Width classes that set how many frames fit the first row: three for MIN, four for MID,
        /// five for MAX.
        /// </summary>
        public enum WINDOWSTATE
        {
            MIN,
            MID,
            MAX
        }
        /// <summary>
        /// Starts as MIN, the enum's zero value, so the layout done from the constructor uses three
        /// frames per row.
        /// </summary>
        private WINDOWSTATE _currentWinState;
        /// <summary>
        /// InitParam runs before fm is assigned and fm before InitPage, since InitPage reads the
        /// device through fm; Loaded and Unloaded are hooked here so event subscriptions follow the
        /// page's presence in the visual tree.
        /// </summary>
        public PageJmSensorParam(MainWindow mainWindow, DeviceBase device):base()
        {
            InitializeComponent();
            InitParam(mainWindow, device);
            fm = device;
            Loaded += PageJmSensorParam_Loaded;
            Unloaded += PageJmSensorParam_Unloaded;
            InitPage();
        }

        /// <summary>
        /// Rebuilds the whole page through LanguageChanged, so each navigation back here reads the
        /// device again, then subscribes to the shared events; Unloaded removes exactly these
        /// subscriptions, so repeated loads do not stack duplicate handlers.
        /// </summary>
        private void PageJmSensorParam_Loaded(object sender, RoutedEventArgs e)
        {
            LanguageChanged();
            GetCurrentWindowState(WindowWidth);
            Global.LanguageChanged += LanguageChanged;
            SizeChanged += PageJmSensorParam_SizeChanged;
            MainWindow.ReportRateChanged += ReportRateChangedNotification;
            Global.JmDeviceReset += JmDeviceReset;
            // Runs after the rebuild so that, if a rate button matches the profile's rate, the
            // mode buttons and the device's sensor mode flag are synced through the notification
            // path.
            SetSensorModelReportRate();
        }

        /// <summary>
        /// Detaches from the shared Global and MainWindow events so the page stops reacting once it
        /// is off screen and is not kept alive by them.
        /// </summary>
        private void PageJmSensorParam_Unloaded(object sender, RoutedEventArgs e)
        {
            Global.LanguageChanged -= LanguageChanged;
            SizeChanged -= PageJmSensorParam_SizeChanged;
            MainWindow.ReportRateChanged -= ReportRateChangedNotification;
            Global.JmDeviceReset -= JmDeviceReset;
        }
        /// <summary>
        /// Relays out the frames only on a real change, so resize events within one width class do
        /// no work.
        /// </summary>
        public WINDOWSTATE CurrentWinState
        {
            get { return _currentWinState; }
            set
            {
                if (_currentWinState != value)
                {
                    _currentWinState = value;
                    SetModuleStatues();
                }
            }
        }

        private void PageJmSensorParam_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            double width = WindowWidth;
            GetCurrentWindowState(width);
        }

        /// <summary>
        /// Pushes the current profile's stored rate through ReportRateChangedNotification; the
        /// speed argument 0 has no effect there, as that method compares only the rate.
        /// </summary>
        public void SetSensorModelReportRate()
        {
            var profile = fm.CurrentProfile;
            ReportRateChangedNotification(0, profile.DpiParam.Rate);
        }
        /// <summary>
        /// Up to 1200 is MIN, above 1500 up to 1900 is MID, above 1900 is MAX. Widths above 1200 up
        /// to 1500 match no branch and keep the previous class: growing from 1100 to 1400 stays
        /// MIN, shrinking from 1600 to 1400 stays MID.
        /// </summary>
        public void GetCurrentWindowState(double width)
        {
            if (width <= 1200)
            {
                CurrentWinState = WINDOWSTATE.MIN;
            }
            else if (width > 1500 && width <= 1900)
            {
                CurrentWinState = WINDOWSTATE.MID;
            }
            else if (width > 1900)
            {
                CurrentWinState = WINDOWSTATE.MAX;
            }
        }

        #region 页面初始化
        /// <summary>
        /// 整个页面初始化函数
        /// </summary>
        public void InitPage ()
        {
            // Order matters: InitModules ends in InitReportRate, whose mode analysis checks
            // buttons in spModes through SetModeStatus, so the mode buttons must exist first.
            InitSensorInfor();
            InitModules();
        }

        /// <summary>
        /// 初始化传感器三种模式的内容
        /// </summary>
        public void InitSensorInfor()
        {
            // Recreated on each call so names and tips come out in the current language; the
            // Office and Esport names join two texts, while the Game name uses one.
            _sensorModeParams[0] = new SensorModeParam()
            {
                Mode = SensorModeType.Office,
                ModeName = string.Format("{0}{1}", LangLibrary.Language.GetText(LangKey.Normal), LangLibrary.Language.GetText(LangKey.Mode)),
                ModeTips = LangLibrary.Language.GetText(LangKey.SensorNormalModeTips)
            };
            _sensorModeParams[1] = new SensorModeParam()
            {
                Mode = SensorModeType.Game,
                ModeName = LangLibrary.Language.GetText(LangKey.Game),
                ModeTips = LangLibrary.Language.GetText(LangKey.SensorGameModeTips)
            };
            _sensorModeParams[2] = new SensorModeParam()
            {
                Mode = SensorModeType.Esport,
                ModeName = string.Format("{0}{1}", LangLibrary.Language.GetText(LangKey.Esport), LangLibrary.Language.GetText(LangKey.Mode)),
                ModeTips =LangLibrary.Language.GetText(LangKey.SensorEstportModeTips)
            };



            // Cleared because InitPage runs more than once; without it every language change or
            // load would add three more buttons.
            spModes.Children.Clear();
            for (int i = 0; i < _sensorModeParams.Length; i++)
            {
                RadioButton radioBtn = new RadioButton();
                // The Tag equals the array index and so the SensorModeType value, which
                // SetModeStatus matches against its id.
                radioBtn.Tag = i; 
                radioBtn.Style =(Style)FindResource("SensorModeCheckBoxStyle");
                radioBtn.Width = 285;
                radioBtn.Height = 100;
                // Only buttons after the first get a left margin, leaving 16 pixels between
                // neighbours.
                if (i != 0)
                {
                    radioBtn.Margin = new Thickness(16, 0, 0, 0);
                }
                radioBtn.DataContext = _sensorModeParams[i];

                // No button is checked here; the checked one is chosen later by SetModeStatus once
                // the rate is known.
                radioBtn.Checked += SensorCheckBox_Checked;
                spModes.Children.Add(radioBtn);
            }
        }

        /// <summary>
        /// Fires for user clicks and for IsChecked set by code alike; it swaps in the detailed tips
        /// text for the chosen mode, but sends settings to the device only when the button has
        /// focus.
        /// </summary>
        private void SensorCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton radioBtn = sender as RadioButton;
            if (radioBtn != null)
            {
                SensorModeParam mode;
                mode = radioBtn.DataContext as SensorModeParam;
                if (mode != null)
                {
                    if (mode.Mode == SensorModeType.Office)
                    {
                        sensorModeTips.Content = LangLibrary.Language.GetText(LangKey.SensorNormalModeDetailTips);
                    }
                    else if (mode.Mode == SensorModeType.Game)
                    {
                        sensorModeTips.Content = LangLibrary.Language.GetText(LangKey.SensorGameModeDetailTips);
                    }
                    else if (mode.Mode == SensorModeType.Esport)
                    {
                        sensorModeTips.Content = LangLibrary.Language.GetText(LangKey.SensorEstportModeDetailTips);
                    }
                }
                // A clicked RadioButton takes keyboard focus in WPF, while SetModeStatus checks
                // buttons without focusing them, so the device is not rewritten while the page
                // only shows a state it just read.
                if (radioBtn.IsFocused)
                {
                    MasualSelectModeChanged(mode);
                }
            }
        }

        /// <summary>
        /// init sensor mode tips while the language is changed
        /// </summary>
        public void LanguageChanged()
        {
            // Rebuilds the whole page, not just the texts, so it also reads the report rate and
            // mode from the device again.
            InitPage();
        }

        /// <summary>
        /// Current DpiParam
        /// </summary>
        protected new ProfileDpiParam _currentDpi { 
            get
            {
                // Looked up on each access, so it follows whichever profile is current, and Speed
                // or Rate set through it change that profile's DpiParam object.
                return fm.CurrentProfile.DpiParam; 
            }
        }
        /// <summary>
        /// init function modules
        /// </summary>
        public void InitModules()
        {
            // Each call creates new frames for the features the device reports; the order of the
            // checks below is the order the frames appear in.
            List<ParamFrameCollapsible> modules = new List<ParamFrameCollapsible>();
            // The sensor adjust frame needs both the sensor's support flag and the device's
            // visibility flag; the lifted frame is left out when sensor calibration is supported.
            if ((fm as IDpi).SensorParam.IsSupportSensorAdjust && (fm as JmMouse).IsSensorAdjustVisible)
            {
                modules.Add(new MotionSyncFrame((MainWindow)_mainWnd, fm, true, false));
            }
            if (fm.IsSupportLifted && !fm.IsSupportSensorCalibrate)
            {
                modules.Add(new LiftedFrame((MainWindow)_mainWnd, fm, true, false));
            }
            if (fm.IsSupprotLongDistanceMode)
            {
                modules.Add(new LongDistanceFrame((MainWindow)_mainWnd, fm, true, false));
            }
            if (fm.IsSupportResponseTime)
            {
                modules.Add(new ResponeseTimeFrame((MainWindow)_mainWnd, fm, true, false));
            }
            if (fm is IAngleSnapping)
            {
                modules.Add(new AngleSnappingFrame((MainWindow)_mainWnd, fm, true, false));
            }
            if (fm is IRippleControl)
            {
                modules.Add(new RippleControlFrame((MainWindow)_mainWnd, fm, true, false));
            }
            // The second row gets height 160 only beyond three frames; SetModuleStatues sets this
            // again with the limit of the current width class.
            if (modules.Count <= 3)
            {
                rdModule.Height = new GridLength(0);
            }
            else
            {
                rdModule.Height = new GridLength(160);
            }
            _modules = modules;
            SetModuleStatues();

            // The rate option tables are fetched here, and InitReportRate must run after this
            // because it builds the buttons from these dictionaries.
            var mouse= fm as IMouse;
            _dictFullSpeed = mouse.DictFullSpeed;
            _dictHighSpeed= mouse.DictHighSpeed;
            InitReportRate();
        }

        public void SetModuleStatues()
        {
            // Both rows are emptied and every Frame recreated, so the same module pages are hosted
            // in fresh Frame objects each time the layout changes.
            spFrame.Children.Clear();
            spFrame2.Children.Clear();
            for (int i = 0; i < _modules.Count; i++)
            {
                Frame frame = new Frame();
                frame.Width = 358;
                frame.Height = 150;
                frame.Navigate(_modules[i]);

                frame.SetResourceReference(BackgroundProperty, "Theme.Color.Region.Translucent");

                // In MIN the first three frames go to spFrame and the rest to spFrame2; every
                // third frame drops its right margin as a row end. With five modules, index 2 ends
                // row one with no margin, indexes 3 and 4 go to row two, and the row gets height
                // 160 because 5 is more than 3.
                if (CurrentWinState == WINDOWSTATE.MIN)
                {
                    if ((i + 1) % 3 == 0)
                    {
                        frame.Margin = new Thickness(0, 0, 0, 0);
                    }
                    else
                    {
                        frame.Margin = new Thickness(0, 0, 12, 0);
                    }
                    if (i <= 2)
                    {
                        spFrame.Children.Add(frame);
                    }
                    else if (i > 2)
                    {
                        spFrame2.Children.Add(frame);
                    }
                    // Set inside the loop, so with no modules this is skipped and the height from
                    // InitModules stands.
                    if (_modules.Count <= 3)
                    {
                        rdModule.Height = new GridLength(0);
                    }
                    else
                    {
                        rdModule.Height = new GridLength(160);

                    }
                }
                else if (CurrentWinState == WINDOWSTATE.MID)
                {
                    // Same scheme with four per row: index 3 ends row one, indexes from 4 on go to
                    // spFrame2, and the second row opens only beyond four modules.
                    if ((i + 1) % 4 == 0)
                    {
                        frame.Margin = new Thickness(0, 0, 0, 0);
                    }
                    else
                    {
                        frame.Margin = new Thickness(0, 0, 10, 0);
                    }
                    if (i <= 3)
                    {
                        spFrame.Children.Add(frame);
                    }
                    else if (i > 3)
                    {
                        spFrame2.Children.Add(frame);
                    }
                    if (_modules.Count <= 4)
                    {
                        rdModule.Height = new GridLength(0);
                    }
                    else
                    {
                        rdModule.Height = new GridLength(160);
                    }
                }
                else
                {
                    // MAX uses five per row: indexes 0 to 4 fill spFrame and the second row opens
                    // only beyond five modules.
                    if ((i + 1) % 5 == 0)
                    {
                        frame.Margin = new Thickness(0, 0, 0, 0);
                    }
                    else
                    {
                        frame.Margin = new Thickness(0, 0, 10, 0);
                    }
                    if (i <= 4)
                    {
                        spFrame.Children.Add(frame);
                    }
                    else if (i > 4)
                    {
                        spFrame2.Children.Add(frame);
                    }
                    if (_modules.Count <= 5)
                    {
                        rdModule.Height = new GridLength(0);
                    }
                    else
                    {
                        rdModule.Height = new GridLength(160);

                    }
                }
            }
        }
        /// <summary>
        /// 回报率模式
        /// </summary>
        public void InitReportRate()
        {
            // Starts from the profile's stored speed and rate and lets the device overwrite both
            // through the ref arguments; the results are then stored back into the current
            // profile.
            byte speed = _currentDpi.Speed, rate = _currentDpi.Rate;
            (fm as IDpi).GetReportRate(_currentProfile.ProfileId, ref speed, ref rate);
            _currentDpi.Speed = speed;
            _currentDpi.Rate = rate;
            // A rate of 0 counts as unset: the default profile's rate is written to the device,
            // and only if that write succeeds is it stored in the profile; otherwise the rate
            // stays 0.
            if (_currentDpi.Rate == 0)
                if((fm as JmMouse).SetReportrate(_currentProfile.ProfileId, _currentDpi.Speed, fm.ProfileDefalut.DpiParam.Rate, true))
                    _currentDpi.Rate = fm.ProfileDefalut.DpiParam.Rate;
            // Speed 0 selects the full speed table, any other speed the high speed table.
            var IsFullSpeed = (_currentDpi.Speed == 0) ? true : false;

            Dictionary<int, int> dictReportRate=new Dictionary<int, int>();
            if (IsFullSpeed)
            {
                // The chosen table is copied, so the loop below works on a snapshot of the
                // device's dictionary.
                dictReportRate = new Dictionary<int, int>(_dictFullSpeed);
            }
            else
            {
                dictReportRate = new Dictionary<int, int>(_dictHighSpeed);
            }

            // Cleared because InitReportRate runs on every InitPage.
            wpContent.Children.Clear();
            foreach(var item in dictReportRate)
            {
                RadioButton radios = new RadioButton();
                radios.Style = (Style)FindResource("ReportRateRadioBtnStyle");
                radios.SetResourceReference(ForegroundProperty, "Theme.Color.FontColor");
                radios.Width = 100;
                radios.Height = 30; 
                // The key goes in Tag and the Hz value in the label; handlers and notifications
                // find buttons by comparing Tag with a rate code.
                radios.Content = $"{item.Value}Hz";
                radios.Tag = item.Key;
                // IsChecked is set before the Checked handler is attached, so marking the current
                // rate does not fire ReportRateRadioButton_Checked.
                if (item.Key == _currentDpi.Rate)
                {
                    radios.IsChecked = true;
                }
                radios.Checked += ReportRateRadioButton_Checked;
                wpContent.Children.Add(radios);
            }
            // Works out the mode from the rate just read and checks the matching mode button.
            AnalysisSensorMode(_currentDpi.Rate);
        }
        /// <summary>
        /// Acts only for a focused button, that is a user click, and does not send a rate of 0.
        /// After the device accepts the new rate, the mode is worked out again, since a rate change
        /// can change which mode applies.
        /// </summary>
        private void ReportRateRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton radioBtn = sender as RadioButton;
            if (radioBtn != null)
            {
                if (radioBtn.IsFocused)
                {
                    var rate = int.Parse(radioBtn.Tag.ToString());
                    if (rate != 0)
                    {
                        var mouse = fm as JmMouse;
                        var profile = fm.CurrentProfile;
                        if (mouse != null && mouse.SetReportrate(profile.ProfileId, _currentDpi.Speed, (byte)rate, true))
                        {
                            AnalysisSensorMode((byte)rate);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 驱动初始化回报率时，分析当前的传感器模式，已做对应处理
        /// </summary>
        /// <param name="rate"></param>
        private void AnalysisSensorMode(byte rate)
        {
            // Reads the device state for a rate and checks the matching mode button, writing to
            // the device only in the last branch. Rates with a nonzero high nibble give Game or
            // Esport, told apart by the sleep time flag: 0x40 & 0xf0 is 0x40, so sleep time on
            // gives Esport (2) and off gives Game (1).
            JmMouse mouse = fm as JmMouse;
            ProfileBase profile = fm.CurrentProfile;
            IDpi idpi = fm as IDpi;
            //高速度时，游戏和电竞一样，可做电竞和游戏切换
            if ((rate & 0xf0) != 0)
            {
                if (mouse != null && mouse.GetSensorSleepTimeEnabled(out bool isEnableSleepTime))
                {
                    SetModeStatus(isEnableSleepTime ? 2 : 1);
                }
            }
            else if ((rate & 0x0f) == 0x01)
            {
                // A rate whose high nibble is 0 and low nibble is 1, such as 0x01, can be any
                // mode: a set sensor mode flag gives Office, otherwise the sleep time flag picks
                // Esport or Game.
                bool getSensorMode = false;
                if (mouse.GetSensorMode(profile, idpi.SensorParam.Id, ref getSensorMode))
                {
                    if (getSensorMode)
                    {
                        SetModeStatus(0);
                    }
                    else if (mouse.GetSensorSleepTimeEnabled(out bool isEnableSleepTime))
                    {
                        SetModeStatus(isEnableSleepTime ? 2 : 1);
                    }
                }
            }
            else if (mouse != null)
            {
                // Any other rate, such as 0x02, leads only to Office or Game: with the sensor mode
                // flag clear, sleep time is turned off on the device and Game is shown.
                bool getSensorMode = false;
                if (mouse.GetSensorMode(profile, idpi.SensorParam.Id, ref getSensorMode))
                {
                    if (getSensorMode)
                    {
                        SetModeStatus(0);
                    }
                    else
                    {
                        mouse.SetSensorSleepTimeEnabled(profile, idpi.SensorParam.Id,false);
                        SetModeStatus(1);
                    }
                }
            }
        }
        /// <summary>
        /// Same branch logic as AnalysisSensorMode, but it also writes the sensor mode flag so the
        /// device matches the mode shown: true for Office, false for Game and Esport. It is reached
        /// through ReportRateChangedNotification.
        /// </summary>
        private void SetSensorModeReportNoticfication(byte rate)
        {
            JmMouse mouse = fm as JmMouse;
            ProfileBase profile = fm.CurrentProfile;
            IDpi idpi = fm as IDpi;
            //高速度时，游戏和电竞一样，可做电竞和游戏切换
            if ((rate & 0xf0) != 0)
            {
                if (mouse != null && mouse.GetSensorSleepTimeEnabled(out bool isEnableSleepTime))
                {
                    // For high-nibble rates the flag is forced to false, since Office mode
                    // disables those rate buttons.
                    mouse.SetSensorMode(profile, idpi.SensorParam.Id, false);
                    SetModeStatus(isEnableSleepTime ? 2 : 1);
                }
            }
            else if ((rate & 0x0f)==0x01)
            {
                bool getSensorMode = false;
                if (mouse.GetSensorMode(profile, idpi.SensorParam.Id, ref getSensorMode))
                {
                    if (getSensorMode)
                    {
                        mouse.SetSensorMode(profile, idpi.SensorParam.Id, true);
                        SetModeStatus(0);
                    }
                    else if (mouse.GetSensorSleepTimeEnabled(out bool isEnableSleepTime))
                    {
                        mouse.SetSensorMode(profile, idpi.SensorParam.Id, false);
                        SetModeStatus(isEnableSleepTime ? 2 : 1);
                    }
                }
            }
            else if (mouse != null)
            {
                bool getSensorMode = false;
                if (mouse.GetSensorMode(profile, idpi.SensorParam.Id, ref getSensorMode))
                {
                    if (getSensorMode)
                    {
                        mouse.SetSensorMode(profile, idpi.SensorParam.Id, true);

                        SetModeStatus(0);
                    }
                    else
                    {
                        mouse.SetSensorSleepTimeEnabled(profile, idpi.SensorParam.Id, false);
                        mouse.SetSensorMode(profile, idpi.SensorParam.Id, false);
                        SetModeStatus(1);
                    }
                }
            }
        }
        /// <summary>
        /// id must be 0, 1 or 2, the SensorModeType value and mode button Tag. Rate buttons are
        /// enabled for the mode first, then the matching mode button is checked, which fires
        /// SensorCheckBox_Checked to update the tips; this does not focus the button, so the
        /// handler's device write is skipped unless that button already had focus.
        /// </summary>
        public void SetModeStatus(int id)
        {
            AnalysisReportRateStatues((SensorModeType)id);
            foreach(var item in spModes.Children)
            {
                if(item is RadioButton)
                {
                    RadioButton radio = (RadioButton)item;
                    if (id == int.Parse(radio.Tag.ToString()))
                    {
                        radio.IsChecked = true;
                    }
                }
            }
        }

        /// <summary>
        /// Handles a user's mode choice: writes the sensor mode and sleep time flags, moves the
        /// report rate into the mode's range when needed, checks the matching rate button, then
        /// enables only the rates the mode allows.
        /// </summary>
        public void MasualSelectModeChanged(SensorModeParam modeParam)
        {
            ProfileBase profile = fm.CurrentProfile;
            IDpi idpi = fm as IDpi;
            JmMouse mouse = fm as JmMouse;
            if (modeParam.Mode == SensorModeType.Office)
            {
                mouse.SetSensorMode(profile, idpi.SensorParam.Id, true);

                mouse.SetSensorSleepTimeEnabled(profile, idpi.SensorParam.Id, false);

                // Office disables high-nibble rates, so a rate such as 0x40 (0x40 & 0xf0 = 0x40)
                // is replaced by 0x01 first.
                if ((_currentDpi.Rate & 0xf0) != 0)
                {
                    if (mouse.SetReportrate(profile.ProfileId, _currentDpi.Speed, 0x01, true))
                    {
                        foreach (var item in wpContent.Children)
                        {
                            // Checking the new rate button fires ReportRateRadioButton_Checked,
                            // but focus stays on the clicked mode button, so the rate is not sent
                            // a second time.
                            if (byte.Parse(((RadioButton)item).Tag.ToString()) == 0x01)
                            {
                                ((RadioButton)item).IsChecked = true;
                                break;
                            }
                        }
                    }
                }

                AnalysisReportRateStatues(SensorModeType.Office);
            }
            else if (modeParam.Mode == SensorModeType.Game)
            {
                mouse.SetSensorMode(profile, idpi.SensorParam.Id, false);

                mouse.SetSensorSleepTimeEnabled(profile, idpi.SensorParam.Id, false);

                // Game moves a rate with a zero high nibble, such as 0x02, to 0x01; rates with a
                // nonzero high nibble are kept.
                if ((_currentDpi.Rate & 0xf0) == 0)
                {
                    if (mouse.SetReportrate(profile.ProfileId, _currentDpi.Speed, 0x01, true))
                    {
                        foreach (var item in wpContent.Children)
                        {
                            if (byte.Parse(((RadioButton)item).Tag.ToString()) == 0x01)
                            {
                                ((RadioButton)item).IsChecked = true; 
                                break;
                            }
                        }
                    }
                }

                AnalysisReportRateStatues(SensorModeType.Game);

            }
            else if (modeParam.Mode == SensorModeType.Esport)
            {
                mouse.SetSensorMode(profile, idpi.SensorParam.Id, false);
                mouse.SetSensorSleepTimeEnabled(profile, idpi.SensorParam.Id, true);


                // Esport wants a high nibble of 0x40: for 0x41, 0x41 & 0xf0 = 0x40 and the rate
                // stays; for 0x01 the result is 0x00, so 0x40 is sent.
                if ((_currentDpi.Rate & 0xf0) != 0x40)
                {
                    if (mouse.SetReportrate(profile.ProfileId, _currentDpi.Speed, 0x40, true))
                    {
                        foreach (var item in wpContent.Children)
                        {
                            if (byte.Parse(((RadioButton)item).Tag.ToString()) == 0x40)
                            {
                                ((RadioButton)item).IsChecked = true; 
                                break;
                            }
                        }
                    }
                }
                AnalysisReportRateStatues(SensorModeType.Esport);


            }
        }
        /// <summary>
        /// 回报率发生改变的通知
        /// </summary>
        /// <param name="speed"></param>
        /// <param name="rate"></param>
        public void ReportRateChangedNotification(byte speed, byte rate)
        {
            // Checks the rate button whose Tag equals the reported rate, after syncing the sensor
            // mode for that rate; if no button holds that code, neither the page nor the device is
            // changed.
            foreach (var item in wpContent.Children)
            {
                if (item != null)
                {
                   // Tag holds the boxed int key from InitReportRate, so the unboxing cast to int
                   // matches it, and the byte rate is widened for the compare.
                   if ((int)((RadioButton)item).Tag == rate)
                   {
                        // The mode is synced first; checking the button afterwards fires
                        // ReportRateRadioButton_Checked, which does nothing unless the button has
                        // focus.
                        SetSensorModeReportNoticfication(rate);
                        ((RadioButton)item).IsChecked = true;
                        break;
                   }
                }
            }
        }
        /// <summary>
        /// Works out the mode for a rate without touching the page, returning Office when the
        /// device reads fail. For rates with a nonzero high nibble or low nibble 1, the sensor mode
        /// flag and then the sleep time flag decide; for other rates only Office or Game can
        /// result, and Game also turns sleep time off on the device.
        /// </summary>
        public SensorModeType GetCurrentMouseMode(byte rate)
        {
            SensorModeType type = SensorModeType.Office;
            JmMouse mouse = fm as JmMouse;
            ProfileBase profile = fm.CurrentProfile;
            IDpi idpi = fm as IDpi;
            if ((rate & 0xf0) != 0 || (rate & 0x0f) == 0x01)
            {
                bool getSensorMode = false;
                if (mouse.GetSensorMode(profile, idpi.SensorParam.Id, ref getSensorMode))
                {
                    if (getSensorMode)
                    {
                        type = SensorModeType.Office;

                    }
                    else if (mouse.GetSensorSleepTimeEnabled(out bool isEnableSleepTime))
                    {
                        if (isEnableSleepTime)
                        {
                           type= SensorModeType.Esport;
                        }
                        else
                        {
                            type = SensorModeType.Game;
                        }
                    }
                }
            }
            else if (mouse != null)
            {
                bool getSensorMode = false;
                if (mouse.GetSensorMode(profile, idpi.SensorParam.Id, ref getSensorMode))
                {
                    if (getSensorMode)
                    {
                        type = SensorModeType.Office;
                    }
                    else
                    {

                        mouse.SetSensorSleepTimeEnabled(profile, idpi.SensorParam.Id, false);
                        type = SensorModeType.Game;
                    }
                }
            }
            return type;
        }

        /// <summary>
        /// Enables each rate button by the mode's rule: Office allows only a zero high nibble, Game
        /// allows all, Esport allows a nonzero high nibble or low nibble 1. For example 0x40 is off
        /// in Office and on in Esport, while 0x02 is on in Office and off in Esport.
        /// </summary>
        public void AnalysisReportRateStatues(SensorModeType modeType)
        {
            foreach (var item in wpContent.Children)
            {
                if (item is RadioButton)
                {
                    RadioButton radio = (RadioButton)item;
                    var rate = int.Parse(radio.Tag.ToString());
                    if (modeType == SensorModeType.Office)
                    {
                        if ((rate & 0xf0) != 0)
                            radio.IsEnabled = false;
                        else
                            radio.IsEnabled = true;
                    }
                    else if (modeType == SensorModeType.Game)
                    {
                        radio.IsEnabled = true;
                    }
                    else if (modeType == SensorModeType.Esport)
                    {
                        if ((rate & 0xf0) != 0 || (rate & 0x0f) == 0x01)
                        {
                            radio.IsEnabled = true;
                        }
                        else
                        {
                            radio.IsEnabled = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reflects a device reset: checks the rate button holding the default profile's rate, then
        /// sets the device's sensor mode flag to false and shows Game.
        /// </summary>
        public void JmDeviceReset()
        {
            JmMouse mouse = fm as JmMouse;
            ProfileBase profile = fm.CurrentProfile;

            ProfileBase profileDefault = fm.ProfileDefalut;
            // Dispatcher.Invoke runs the block on the page's UI thread and waits for it, which the
            // button access needs if the reset event is raised on another thread.
            this.Dispatcher.Invoke(() =>
            {
                foreach (var item in wpContent.Children)
                {
                    if (item is RadioButton)
                    {
                        // Checking here fires ReportRateRadioButton_Checked, which sends nothing
                        // unless that button has focus; this method itself writes no rate to the
                        // device.
                        if ((int)((RadioButton)item).Tag == profileDefault.DpiParam.Rate)
                        {
                            ((RadioButton)item).IsChecked = true;
                        }
                    }
                }
                // A false sensor mode flag selects Game, matching the button checked by
                // SetModeStatus(1).
                mouse.SetSensorMode(profile, (fm as IDpi).SensorParam.Id, false);
                SetModeStatus(1);
            });
        }

        #endregion
    }

}
