/*
 * Shows and edits a mouse's DPI stages, switches between the device's default DPI set and a custom
 * one, and sets lift-off distance and report rate; it can also open the system mouse control
 * panel. The constructor reads the XY flag from the device ini and builds the default stage list
 * and slider setup, and Loaded wires the device, mode, language and theme events before
 * InitialByProfileID loads the selected profile and pushes it to the device if the sensor reports
 * different values. SetDPIControls draws one button per stage, and SetDpiButtonState binds those
 * buttons and the shared XYState to the active stage's DpiParam. Slider and text edits reach
 * XYTextChanged. In Default mode it copies the default stages into the custom list and switches
 * dpiMode. In Custom mode it writes the flattened list into the profile and sends it with
 * SetSensorDpi.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Text.RegularExpressions;
using BelteTor;
using System.Collections.Generic;
using System;
using System.Diagnostics;

namespace CaldeLor.Pages
{
    /// <summary>
    /// PageDpi.xaml 的交互逻辑
    /// </summary>
    public partial class PageDpi : NavigationPage
    {
        //最低DPI
        private const double MIN_DPI = 200;
        //最高DPI
        private double MAX_DPI = 18000;
        //滑块DPI最小间隔
        private const int DPI_INTERVAL = 50;
        //左滑块鼠标左键是否按下
        private bool sliderMouseDown = false;
        /// <summary>
        /// Slider value captured on left-button down; the mouse-up handler compares against it so a
        /// click that does not move the thumb sends nothing.
        /// </summary>
        private double mouseDownValue = 0;
        public enum SensorId
        {
            Cunstom = 0,
            Default = 1
        }

        /// <summary>
        /// Full-speed report rates keyed by the bit value used as the rate code (1 &lt;&lt; i); for
        /// example, key 4 gives 250 Hz. InitRateCheckBoxs and chkRate_Click look values up by that
        /// bit.
        /// </summary>
        Dictionary<int, int> dictFullSpeed = new Dictionary<int, int>();
        /// <summary>
        /// High-speed report rates keyed the same way, with seven bits from 1 to 64.
        /// </summary>
        Dictionary<int, int> dictHighSpeed = new Dictionary<int, int>();
        /// <summary>
        /// In the shown code, X is set to 0 when the full-speed list holds the checked rate and 1
        /// when the high-speed list does, and Y holds the checked bit. A rebuilt list re-checks
        /// that box when its X matches.
        /// </summary>
        Point rateSelected = new Point(0, 0);//x:0-wirred,1-wireless;y:rate

        /// <summary>
        /// Single DpiParam bound to the sliders, the XY checkbox and the X/Y labels;
        /// SetDpiButtonState overwrites its X and Y from the active stage, and its events feed
        /// CheckIsXYChanged and XYValueChanged.
        /// </summary>
        DpiParam XYState = new DpiParam();
        /// <summary>
        /// One DpiParam per stage of the default profile, indexed by stage number minus one,
        /// rebuilt by GetDefaultDpiParam.
        /// </summary>
        List<DpiParam> DpiDefaultParams = new List<DpiParam>();
        List<DpiParam> DpiDefaultBackup = new List<DpiParam>();
        /// <summary>
        /// Working copy of the custom stages, indexed like DpiDefaultParams; it is refilled from
        /// the profile's dpiList on profile load and from the default list whenever default values
        /// are adopted.
        /// </summary>
        List<DpiParam> DpiCustomParams = new List<DpiParam>();
        /// <summary>
        /// Holds the Default/Custom selection bound to the two mode checkboxes; its
        /// RadioModeChanged event is handled by DpiModeChanged once Loaded subscribes.
        /// </summary>
        UserMode dpiMode = new UserMode();
        /// <summary>
        /// Bound to the low/high radio buttons; its change event is handled by
        /// LiftedDistanceModeChanged.
        /// </summary>
        LiftedDistance lifted = new LiftedDistance();
        /// <summary>
        /// Border brushes for the stage buttons, indexed by stage number; six entries are added in
        /// InitParameters.
        /// </summary>
        List<Brush> listDpiBtnColor = new List<Brush>();

        /// <summary>
        /// InitParameters must run before InitPage because it reads the XY flag that the default
        /// DpiParams are built with, and InitPage reads the default level count for the combo box.
        /// Event wiring that needs the device's sensor data waits for Loaded.
        /// </summary>
        public PageDpi()
        {
            InitializeComponent();
            InitParameters();
            InitPage();
            this.Loaded += PageDpi_Loaded;
            this.Unloaded += PageDpi_Unloaded;
        }

        /// <summary>
        /// Stage button positions depend on ActualWidth, so every resize rebuilds them; this
        /// handler is only attached in Loaded.
        /// </summary>
        private void PageDpi_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            SetDPIControls(dpiMode.Mode);
        }

        /// <summary>
        /// Casts the current device to TgMouse and takes the sensor's maximum DPI before loading
        /// the profile, so the slider ranges and later clamps use the sensor limit.
        /// </summary>
        private void PageDpi_Loaded(object sender, RoutedEventArgs e)
        {
            TgMouse mouse = Global.currentDevice as TgMouse;

            // MAX_DPI is also the upper clamp in XYTextChanged and tbHexValue_PreviewTextInput.
            MAX_DPI = mouse.sensorParam.maxDpi;
            sliderX.Maximum = MAX_DPI;
            sliderY.Maximum = MAX_DPI;
            sliderXY.Maximum = MAX_DPI;
            //加载配置文件所选配置信息
            InitialByProfileID(mouse.sel_profile, mouse.sel_profile_id);

            LanguageChanged();
            ThemeChanged();

            // Profile switches on the device reload this page through ProfileSelectedChanged.
            mouse.profileChangedDpiPage += new DeviceBase.ProfileSelectedChangedEvent(ProfileSelectedChanged);

            dpiMode.RadioModeChanged += new UserMode.RadioModeChangedEvent(DpiModeChanged);
            // Both mode checkboxes bind to the same UserMode object, so one selection drives both.
            chkbxDefault.DataContext = dpiMode;
            chkbxCustom.DataContext = dpiMode;
            // Attached after InitialByProfileID has set the initial SelectedIndex, so that first
            // selection does not run cmbbxLevel_Changed.
            cmbbxLevel.SelectionChanged += new SelectionChangedEventHandler(cmbbxLevel_Changed);

            //Lifted distance
            lifted.LiftedDistanceModeChanged += new LiftedDistance.LiftedDistanceChangedEvent(LiftedDistanceModeChanged);
            MainWindow.DpiChaned += new MainWindow.DpiChanedEvent(DpiChaned);

            // First draw; if the page has no width yet, SetDPIControls returns and the SizeChanged
            // handler attached next draws later.
            SetDPIControls(dpiMode.Mode);
            this.SizeChanged += new SizeChangedEventHandler(PageDpi_SizeChanged);

            radioLow.DataContext = lifted;
            radioHigh.DataContext = lifted;

            Global.LanguageChanged += new Global.LanguageSelectChangedEvent(LanguageChanged);
            Global.ThemeChanged += new Global.ThemeChangedEvent(ThemeChanged);
        }

        /// <summary>
        /// Detaches the handlers added in Loaded so a later Loaded does not subscribe them a second
        /// time. Removing through a new delegate works because delegates compare equal by target
        /// and method. The null check covers a current device that is not a TgDevice.
        /// </summary>
        private void PageDpi_Unloaded(object sender, RoutedEventArgs e)
        {
            TgDevice tg = Global.currentDevice as TgDevice;

            if (tg != null)
            {
                tg.profileChangedDpiPage -= new DeviceBase.ProfileSelectedChangedEvent(ProfileSelectedChanged);
            }
          
            dpiMode.RadioModeChanged -= new UserMode.RadioModeChangedEvent(DpiModeChanged);
            lifted.LiftedDistanceModeChanged -= new LiftedDistance.LiftedDistanceChangedEvent(LiftedDistanceModeChanged);
            cmbbxLevel.SelectionChanged -= new SelectionChangedEventHandler(cmbbxLevel_Changed);
            MainWindow.DpiChaned -= new MainWindow.DpiChanedEvent(DpiChaned);
            Global.LanguageChanged -= new Global.LanguageSelectChangedEvent(LanguageChanged);
            Global.ThemeChanged -= new Global.ThemeChangedEvent(ThemeChanged);
        }

        /// <summary>
        /// Reapplies localized text. Stage buttons are relabeled in child order as the localized
        /// stage word followed by a 1-based number.
        /// </summary>
        private void LanguageChanged()
        {
            chkbxIsXY.Content = Global.currentLang.GetString(LANG_INDEX.XY指标);
            tbProfile.Text = Global.currentLang.GetString(LANG_INDEX.配置选择);
            chkbxDefault.Content = Global.currentLang.GetString(LANG_INDEX.默认);
            chkbxCustom.Content = Global.currentLang.GetString(LANG_INDEX.自定义);
            lbLevelNumb.Content = Global.currentLang.GetString(LANG_INDEX.级别数);
            lbLifted.Content = Global.currentLang.GetString(LANG_INDEX.抬升);
            radioLow.Content = Global.currentLang.GetString(LANG_INDEX.低);
            radioHigh.Content = Global.currentLang.GetString(LANG_INDEX.高);
            lbReportRate.Content = Global.currentLang.GetString(LANG_INDEX.回报率);
            lbPropertyPage.Content = Global.currentLang.GetString(LANG_INDEX.鼠标属性面板);
            btnPropertyPage.Content = Global.currentLang.GetString(LANG_INDEX.打开);

            // Counts only Button children, so the numbers stay consecutive even if the canvas
            // holds other elements.
            int cnt = 0;
            foreach (UIElement ui in cvDPiButton.Children)
            {
                if (ui.GetType() == typeof(Button))
                {
                    ((Button)ui).Content = string.Format("{0}{1}", Global.currentLang.GetString(LANG_INDEX.阶段), cnt + 1);
                    cnt++;
                }
            }
        }

        /// <summary>
        /// Sets dark or light brushes on every labelled control. The report-rate checkboxes get the
        /// same pair of colors here and again in InitRateCheckBoxs, because that method rebuilds
        /// them.
        /// </summary>
        private void ThemeChanged()
        {
            if (Global.theme.Mode == THEME.Dark)
            {
                tbProfile.Foreground = lbLevelNumb.Foreground
                    = chkbxDefault.Foreground = chkbxCustom.Foreground
                    = chkbxIsXY.Foreground = radioHigh.Foreground = radioLow.Foreground
                    = btnPropertyPage.Foreground = sliderX.Foreground
                    = sliderY.Foreground = sliderXY.Foreground
                    = new SolidColorBrush(Global.color_white);
                lbLifted.Foreground = lbReportRate.Foreground = lbPropertyPage.Foreground
                    = chkbxDefault.BorderBrush = chkbxCustom.BorderBrush
                    = chkbxIsXY.BorderBrush = radioHigh.BorderBrush = radioLow.BorderBrush
                    = sliderXY.BorderBrush = sliderY.BorderBrush = sliderX.BorderBrush
                    = new SolidColorBrush(Global.color_yellow);
                gdMouseProperty.Background = gdReprotRate.Background
                    = gdLiftedGap.Background = gdDpi.Background
                    = new SolidColorBrush(Color.FromArgb(0x40, 0x00, 0x00, 0x00));
                cmbbProfile.Background = cmbbxLevel.Background = sliderX.Background
                    = sliderY.Background = sliderXY.Background
                    = new SolidColorBrush(Color.FromRgb(0x31, 0x31, 0x31));
                cmbbProfile.Foreground = cmbbxLevel.Foreground = new SolidColorBrush(Global.color_white);
                // The property-page button's Tag carries the icon path chosen per theme.
                btnPropertyPage.Tag = "/Images/WindowsLogo.png";
                foreach (var ui in wpReportRate.Children)
                {
                    var chk = ui as CheckBox;
                    if (chk != null)
                    {
                        chk.Foreground = new SolidColorBrush(Global.color_white);
                        chk.BorderBrush = new SolidColorBrush(Global.color_yellow);
                    }
                }
            }
            else
            {
                tbProfile.Foreground = lbLevelNumb.Foreground
                    = chkbxDefault.Foreground = chkbxCustom.Foreground
                    = chkbxIsXY.Foreground
                    = btnPropertyPage.Foreground = radioHigh.Foreground = radioLow.Foreground
                    = sliderX.Foreground = sliderY.Foreground = sliderXY.Foreground
                    = new SolidColorBrush(Global.color_black);
                lbLifted.Foreground = lbReportRate.Foreground = lbPropertyPage.Foreground
                    = chkbxDefault.BorderBrush = chkbxCustom.BorderBrush
                    = chkbxIsXY.BorderBrush = radioHigh.BorderBrush = radioLow.BorderBrush
                    = sliderXY.BorderBrush = sliderY.BorderBrush = sliderX.BorderBrush
                    = new SolidColorBrush(Global.color_purple);
                gdMouseProperty.Background = gdReprotRate.Background
                    = gdLiftedGap.Background = gdDpi.Background
                    = new SolidColorBrush(Color.FromArgb(0x80, 0xE0, 0xE0, 0xE0));
                cmbbProfile.Background = cmbbxLevel.Background = sliderX.Background
                    = sliderY.Background = sliderXY.Background
                    = new SolidColorBrush(Global.color_white);
                cmbbProfile.Foreground = cmbbxLevel.Foreground = new SolidColorBrush(Color.FromRgb(0x31, 0x31, 0x31));
                btnPropertyPage.Tag = "/Images/WindowsLogo_Light.png";

                foreach (var ui in wpReportRate.Children)
                {
                    var chk = ui as CheckBox;
                    if (chk != null)
                    {
                        chk.Foreground = new SolidColorBrush(Global.color_black);
                        chk.BorderBrush = new SolidColorBrush(Global.color_purple);
                    }
                }
            }
        }

        /// <summary>
        /// 任务栏发来消息DPI已改变
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        private void DpiChaned(int x, int y)
        {
            //refresh dpi button state
            foreach (Button btn in cvDPiButton.Children)
            {
                // Handles a DPI change reported from the main window: the stage button whose Tag
                // plus one equals the current profile's activeStage is passed to
                // SetDpiButtonState(object). That call also writes the stage into the profile for
                // the current dpiMode and refreshes the highlight.
                TgMouseProfile profile = Global.currentDevice.CurrentProfile as TgMouseProfile;
                if (Convert.ToInt32(btn.Tag) + 1 == profile.dpiParam.activeStage)
                {
                    SetDpiButtonState((object)btn);
                }
            }
        }

        private void InitParameters()
        {
            // The XY flag is stored in the device ini under section "DPI", key "isXY", with "0"
            // when absent; only "1" turns it on.
            string state = Global.currentDevice.ini.GetValue("DPI", "isXY", "0");
            // int.Parse throws on text that is not an integer.
            XYState.IsXY = (1 == int.Parse(state));
            if (XYState.IsXY)
            {
                // The checkbox row depends on the XY flag; CheckIsXYChanged repeats this placement
                // when the flag changes.
                Grid.SetRow(chkbxIsXY, 2);
            }
            else
            {
                Grid.SetRow(chkbxIsXY, 1);
            }
            GetDefaultDpiParam();
            // Four full-speed codes: 1 → 1000 Hz, 2 → 500, 4 → 250, 8 → 125.
            dictFullSpeed.Add(1, 1000);
            dictFullSpeed.Add(2, 500);
            dictFullSpeed.Add(4, 250);
            dictFullSpeed.Add(8, 125);

            // Seven high-speed codes from 1 → 8000 Hz down to 64 → 125 Hz, each doubling of the
            // code halving the rate.
            dictHighSpeed.Add(1, 8000);
            dictHighSpeed.Add(2, 4000);
            dictHighSpeed.Add(4, 2000);
            dictHighSpeed.Add(8, 1000);
            dictHighSpeed.Add(16, 500);
            dictHighSpeed.Add(32, 250);
            dictHighSpeed.Add(64, 125);

            //按键DPI对应颜色
            listDpiBtnColor.Add(new SolidColorBrush(Color.FromRgb(255, 0, 0)));
            listDpiBtnColor.Add(new SolidColorBrush(Color.FromRgb(0, 0, 255)));
            listDpiBtnColor.Add(new SolidColorBrush(Color.FromRgb(0, 255, 0)));
            listDpiBtnColor.Add(new SolidColorBrush(Color.FromRgb(255, 255, 0)));
            listDpiBtnColor.Add(new SolidColorBrush(Color.FromRgb(0, 255, 255)));
            listDpiBtnColor.Add(new SolidColorBrush(Color.FromRgb(255, 0, 255)));
        }

        /// <summary>
        /// Default returns the device's default profile parameters, and any other mode returns the
        /// current profile's. The result is the profile's own object, so assignments through it
        /// change the profile.
        /// </summary>
        private ProfileDpiParam GetDpiParam(USER_MODE mode)
        {
            if (USER_MODE.Default == mode)
            {
                return ((TgMouseProfile)(Global.currentDevice.profileDefalut)).dpiParam;
            }
            return ((TgMouseProfile)(Global.currentDevice.CurrentProfile)).dpiParam;
        }

        /// <summary>
        /// 获取DPI配置
        /// </summary>
        /// <param name="id">配置的ID</param>
        /// <returns></returns>
        private ProfileDpiParam GetDpiParam(int id)
        {
            // Looks up a profile's DPI parameters by index into obscProfiles;
            // LiftedDistanceModeChanged uses it with sel_profile_id.
            return Global.currentDevice.obscProfiles[id].dpiParam;
        }

        /// <summary>
        /// dpiList is a flat list of X,Y pairs, with stage i at indices 2i and 2i+1; for example,
        /// levelCount 3 reads entries 0 to 5. Each DpiParam also gets its stage index i.
        /// </summary>
        private void GetDefaultDpiParam()
        {
            DpiDefaultParams.Clear();
            ProfileDpiParam defaultParam = GetDpiParam(USER_MODE.Default);
            for (int i = 0; i < defaultParam.levelCount; i++)
            {
                DpiParam p = new DpiParam(XYState.IsXY, defaultParam.dpiList[i * 2], defaultParam.dpiList[i * 2 + 1], i);
                DpiDefaultParams.Add(p);
                DpiDefaultBackup.Add(new DpiParam(p));
            }
        }

        /// <summary>
        /// Runs only after a left-button down on a slider. An unmoved thumb sends nothing.
        /// Otherwise the value is truncated to an integer string and passed to XYTextChanged, with
        /// the slider's Tag as the axis and the active stage index as the stage.
        /// </summary>
        private void Slider_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!sliderMouseDown)
            {
                return;
            }
            // Cleared before calling XYTextChanged, which returns early while this flag is true.
            sliderMouseDown = false;
            Slider slider = sender as Slider;
            double value = slider.Value;
            if (value == mouseDownValue)
            {
                return;
            }
            // The Tag is 0 for X, 1 for Y and 2 for XY, as set in InitPage.
            int mode = Convert.ToInt32(slider.Tag);
            int tag = GetDpiParam(dpiMode.Mode).activeStage - 1;
            XYTextChanged(string.Format("{0}", (int)value), mode, tag);
        }

        /// <summary>
        /// Records the starting value and marks a drag in progress, so text-driven updates in
        /// XYTextChanged are ignored until the button is released.
        /// </summary>
        private void Slider_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Slider slider = sender as Slider;
            mouseDownValue = slider.Value;
            sliderMouseDown = true;
        }

        /// <summary>
        /// All the DPI input controls bind to the one object passed here, which is XYState in
        /// InitPage.
        /// </summary>
        private void SetControlDataContext(DpiParam param)
        {
            chkbxIsXY.DataContext = param;
            sliderXY.DataContext = param;
            sliderX.DataContext = param;
            sliderY.DataContext = param;
            lbX.DataContext = param;
            lbY.DataContext = param;
        }

        /// <summary>
        /// Applies the XY flag to every stage in both lists and saves it to the ini as 1 or 0,
        /// which InitParameters reads on the next construction.
        /// </summary>
        private void CheckIsXYChanged(bool _isXY)
        {
            foreach (DpiParam param in DpiDefaultParams)
            {
                param.IsXY = _isXY;
            }
            foreach (DpiParam param in DpiCustomParams)
            {
                param.IsXY = _isXY;
            }
            Global.currentDevice.ini.SetValue("DPI", "isXY", string.Format("{0}", _isXY ? 1 : 0));
            if (_isXY)
            {
                Grid.SetRow(chkbxIsXY, 2);
            }
            else
            {
                Grid.SetRow(chkbxIsXY, 1);
            }
        }

        /// <summary>
        /// Writes a slider value into the active stage (activeStage is 1-based, hence the minus
        /// one) of the list for the current mode. Axis 0 sets X and axis 1 sets Y; any other axis,
        /// including the XY slider's 2, changes nothing here.
        /// </summary>
        private void XYValueChanged(double value, int mode)
        {
            if (dpiMode.Mode == USER_MODE.Default)
            {
                switch (mode)
                {
                    case 0://DPI X changed
                        DpiDefaultParams[GetDpiParam(USER_MODE.Default).activeStage - 1].X = value;
                        break;
                    case 1://DPI Y changed
                        DpiDefaultParams[GetDpiParam(USER_MODE.Default).activeStage - 1].Y = value;
                        break;
                    default:
                        break;
                }
            }
            else
            {
                switch (mode)
                {
                    case 0://DPI X changed
                        DpiCustomParams[GetDpiParam(USER_MODE.Custom).activeStage - 1].X = value;
                        break;
                    case 1://DPI Y changed
                        DpiCustomParams[GetDpiParam(USER_MODE.Custom).activeStage - 1].Y = value;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Copies the default profile's DPI parameters into the current profile and replaces the
        /// custom stage list with copies of the default stages.
        /// </summary>
        private void RollbackDefaultDpi()
        {
            ProfileDpiParam customParam = GetDpiParam(USER_MODE.Custom);
            ProfileDpiParam defaultParam = GetDpiParam(USER_MODE.Default);
            customParam.Copy(defaultParam);
            DpiCustomParams.Clear();
            foreach (DpiParam d in DpiDefaultParams)
            {
                DpiCustomParams.Add(new DpiParam(d));
            }
        }

        /// <summary>
        /// Accepts only a string of digits and clamps it to the DPI range; for example, "150"
        /// becomes 200, and "25000" becomes 18000 when the sensor maximum is 18000. It ignores
        /// edits for a stage other than the active one and any edit while a slider is being
        /// dragged, then moves the matching slider and stores or sends the values for the current
        /// mode.
        /// </summary>
        private void XYTextChanged(string value, int mode, int tag)
        {
            //检查是否为有效
            if (!Regex.IsMatch(value, "^[0-9]+$"))
            {
                return;
            }
            // The regex has already limited the text to digits, so this conversion only sees
            // numeric text.
            double dpi = Convert.ToDouble(value);
            if (dpi < MIN_DPI)
            {
                dpi = MIN_DPI;
            }
            if (dpi > MAX_DPI)
            {
                dpi = MAX_DPI;
            }
            
            // 如果当前不是同一个dpi级别，直接返=
            if (GetDpiParam(dpiMode.Mode).activeStage - 1 != (byte)tag)
            {
                return;
            }
            // 当左滑块正在被拖动的时候，直接返回
            if (sliderMouseDown)
            {
                return;
            }
            // Only the slider for the edited axis moves, and only when its value differs.
            switch (mode)
            {
                case 0://x
                    if (sliderX.Value != dpi)
                    {
                        sliderX.Value = dpi;
                    }
                    break;
                case 1://y
                    if (sliderY.Value != dpi)
                    {
                        sliderY.Value = dpi;
                    }
                    break;
                case 2://xy
                    if (sliderXY.Value != dpi)
                    {
                        sliderXY.Value = dpi;
                    }
                    break;
                default:
                    break;
            }
            // An edit in Default mode turns the default set into a custom one: the custom list is
            // rebuilt from the default stages, their pairs are written into the current profile,
            // and dpiMode switches to Custom. No SetSensorDpi call is made in this branch.
            if (dpiMode.Mode == USER_MODE.Default)
            {
                List<int> defaultList = new List<int>();
                DpiCustomParams.Clear();
                foreach (DpiParam d in DpiDefaultParams)
                {
                    DpiCustomParams.Add(new DpiParam(d));
                    defaultList.Add((int)d.X);
                    // With XY off, the Y slot repeats X; for example, a stage with X 800 is stored
                    // as the pair 800, 800.
                    defaultList.Add(XYState.IsXY ? (int)d.Y : (int)d.X);
                }
                GetDpiParam(USER_MODE.Custom).CopyDpiList(defaultList);
                dpiMode.Mode = USER_MODE.Custom;
                return;
            }
            else if (dpiMode.Mode == USER_MODE.Custom)
            {
                // Flattens the custom stages into X,Y pairs in stage order and writes them into
                // the current profile. The whole list, the active stage and the level count are
                // then sent to the device with the last argument true.
                List<int> list = new List<int>();
                int i = 0;
                // Comma-joined X values and Y-or-X values; for example, stages of 400 and 800 give
                // "400, 800".
                string dpiStr = "";
                string dpiStrWithoutXY = "";

                foreach (DpiParam d in DpiCustomParams)
                {
                    list.Add((int)d.X);
                    list.Add(XYState.IsXY ? (int)d.Y : (int)d.X);
                    if (dpiStr == "")
                    {
                        dpiStr = string.Format("{0}", d.X);
                    }
                    else
                    {
                        dpiStr += string.Format(", {0}", d.X);
                    }
                    if (dpiStrWithoutXY == "")
                    {
                        dpiStrWithoutXY = string.Format("{0}", XYState.IsXY ? (int)d.Y : (int)d.X);
                    }
                    else
                    {
                        dpiStrWithoutXY += string.Format(", {0}", XYState.IsXY ? (int)d.Y : (int)d.X);
                    }
                    i++;
                }
                // CopyDpiList receives the list in the same pair layout that GetDefaultDpiParam
                // and InitialByProfileID read back.
                GetDpiParam(USER_MODE.Custom).CopyDpiList(list);
                ((TgMouse)(Global.currentDevice)).SetSensorDpi(Global.currentDevice.sel_profile, GetDpiParam(USER_MODE.Custom).activeStage, GetDpiParam(USER_MODE.Custom).dpiList, GetDpiParam(USER_MODE.Custom).levelCount, true);
            }
        }

        /// <summary>
        /// Binds the profile combo box to the device, and gives the three sliders the same minimum,
        /// a step of 50 and an axis Tag. It hooks XYState's events and text input, fills the level
        /// combo box from the default level count, and collapses layout columns according to
        /// lift-off support.
        /// </summary>
        private void InitPage()
        {
            // 绑定鼠标当前配置
            cmbbProfile.DataContext = Global.currentDevice;

            sliderX.Minimum = MIN_DPI;
            sliderX.Interval = DPI_INTERVAL;
            sliderX.SmallChange = 50;
            sliderX.LargeChange = 50;
            sliderX.TickFrequency = 50;
            // The Tag values 0, 1 and 2 are the axis codes read by Slider_PreviewMouseLeftButtonUp
            // and XYTextChanged.
            sliderX.Tag = 0;
            sliderX.PreviewMouseLeftButtonDown += Slider_PreviewMouseLeftButtonDown;
            sliderX.PreviewMouseLeftButtonUp += Slider_PreviewMouseLeftButtonUp;

            sliderY.Minimum = MIN_DPI;
            sliderY.Interval = DPI_INTERVAL;
            sliderY.SmallChange = 50;
            sliderY.LargeChange = 50;
            sliderY.TickFrequency = 50;
            sliderY.Tag = 1;
            sliderY.PreviewMouseLeftButtonDown += Slider_PreviewMouseLeftButtonDown;
            sliderY.PreviewMouseLeftButtonUp += Slider_PreviewMouseLeftButtonUp;

            sliderXY.Minimum = MIN_DPI;
            sliderXY.Interval = DPI_INTERVAL;
            sliderXY.SmallChange = 50;
            sliderXY.LargeChange = 50;
            sliderXY.TickFrequency = 50;
            sliderXY.Tag = 2;
            sliderXY.PreviewMouseLeftButtonDown += Slider_PreviewMouseLeftButtonDown;
            sliderXY.PreviewMouseLeftButtonUp += Slider_PreviewMouseLeftButtonUp;

            //绑定事件与控件
            XYState.CheckIsXYChanged += new DpiParam.CheckIsXYChangedEvent(CheckIsXYChanged);
            XYState.XYValueChanged += new DpiParam.XYValueChangedEvent(XYValueChanged);
            SetControlDataContext(XYState);

            // Text input routed through TextBoxEventSetter reaches tbHexValue_PreviewTextInput,
            // which filters digits and handles Enter.
            TextBoxEventSetter.PreviewTextInputEve += new TextBoxEventSetter.PreviewTextInputEvent(tbHexValue_PreviewTextInput);

            List<string> list = new List<string>();
            // For example, levelCount 4 gives the items "1" to "4"; SelectedIndex = levelCount - 1
            // maps back to these, and cmbbxLevel_Changed maps the index back by adding one.
            int num = GetDpiParam(USER_MODE.Default).levelCount;
            for (int i = 0; i < num; i++)
            {
                list.Add(string.Format("{0}", i + 1));
            }
            cmbbxLevel.ItemsSource = list;

            wpReportRate.ItemWidth = 85;
            wpReportRate.ItemHeight = 35;

            // Without lift-off support, the first two columns of the sensor grid collapse to zero
            // width. With it, the report-rate grid gets a 20-pixel first column and the
            // mouse-property grid's third column collapses.
            if (!((TgMouse)(Global.currentDevice)).sensorParam.supportLifted)
            {
                gdSensorProperty.ColumnDefinitions[0].Width = new GridLength(0, GridUnitType.Pixel);
                gdSensorProperty.ColumnDefinitions[1].Width = new GridLength(0, GridUnitType.Pixel);
            }
            else
            {
                gdReprotRate.ColumnDefinitions[0].Width = new GridLength(20, GridUnitType.Pixel);
                gdMouseProperty.ColumnDefinitions[2].Width = new GridLength(0, GridUnitType.Pixel);
            }
        }

        /// <summary>
        /// Reloads the page state from the newly selected profile and redraws the stage buttons for
        /// the resulting mode.
        /// </summary>
        private void ProfileSelectedChanged(byte profileID, int selectedId, int oldId)
        {
            InitialByProfileID(profileID, selectedId);
            SetDPIControls(dpiMode.Mode);
        }

        /// <summary>
        /// The mode comes from the current profile's isDefault flag. The custom list is rebuilt
        /// from the profile's dpiList pairs, and activeStage is clamped into the default profile's
        /// stage range. The device's reported stage and DPI list are then compared with the profile
        /// for the chosen mode, and the profile values are sent when either differs. The level box,
        /// lift-off mode and report-rate boxes are updated last.
        /// </summary>
        private void InitialByProfileID(byte sel_profile, int selectedId)
        {
            DeviceBase device = Global.currentDevice;
            if (device == null)
            {
                return;
            }
            ProfileDpiParam defaultParam = GetDpiParam(USER_MODE.Default);
            ProfileDpiParam customParam = GetDpiParam(USER_MODE.Custom);
            dpiMode.Mode = customParam.isDefault ? USER_MODE.Default : USER_MODE.Custom;

            //设置page下的dpi属性
            DpiCustomParams.Clear();
            // dpiList.Count / 2 stages; an odd trailing entry is not read.
            for (int i = 0; i < customParam.dpiList.Count / 2; i++)
            {
                DpiParam p = new DpiParam(XYState.IsXY, customParam.dpiList[i * 2], customParam.dpiList[i * 2 + 1], i);
                DpiCustomParams.Add(p);
            }

            // For example, activeStage 0 becomes 1, and 7 becomes 5 when the default profile has 5
            // levels.
            if (0 >= customParam.activeStage)
            {
                customParam.activeStage = 1;
            }
            else if (defaultParam.levelCount < customParam.activeStage)
            {
                customParam.activeStage = (byte)defaultParam.levelCount;
            }

            // Filled by reference from the device with its current active stage and DPI list.
            ProfileDpiParam hidDpi = new ProfileDpiParam();
            //判断ini中DPI与dongle中Dpi是否一致
            device.toTgMouse().hidDevice.Get_Sensor_Dpi_Cfg(device.sel_profile, ((TgMouse)(device)).sensorParam.Id, ref hidDpi.activeStage, ref hidDpi.dpiList);
            if (USER_MODE.Default == dpiMode.Mode)
            {
                //检查配置和报告值已对齐
                if (defaultParam.activeStage != hidDpi.activeStage || !defaultParam.CompareDpiList(hidDpi.dpiList))
                {
                    device.toTgMouse().SetSensorDpi(device.sel_profile, defaultParam.activeStage, defaultParam.dpiList, defaultParam.levelCount);
                }
                cmbbxLevel.SelectedIndex = defaultParam.levelCount - 1;
            }
            else
            {
                //检查配置和报告值已对齐
                if (customParam.activeStage != hidDpi.activeStage || !customParam.CompareDpiList(hidDpi.dpiList))
                {
                    device.toTgMouse().SetSensorDpi(device.sel_profile, customParam.activeStage, customParam.dpiList, customParam.levelCount);
                }
                cmbbxLevel.SelectedIndex = customParam.levelCount - 1;
            }

            //1.有线：默认；无线：2K
            //2.抬升高度Tag（1 低，2 默认）
            if (((TgMouse)(Global.currentDevice)).sensorParam.supportLifted)
            {
                // 1 means low and any other value means default, matching the 1/2 written by
                // LiftedDistanceModeChanged.
                if (customParam.liftedDistance == 1)
                {
                    lifted.Mode = LIFTED_DISTANCE.Low;
                }
                else
                {
                    lifted.Mode = LIFTED_DISTANCE.Default;
                }
            }

            //3.0全速度模式（支持）
            InitRateCheckBoxs(customParam.speed == 0, customParam.rate);
        }

        /// <summary>
        /// In Default, it reloads the default stages, mirrors them into the custom list, copies the
        /// default profile into the current one and sends it, setting isDefault only when the send
        /// succeeds. In Custom, it clamps activeStage to the level count and sends the current
        /// profile, clearing isDefault on success. Both branches set the level box with its handler
        /// detached and then redraw the buttons.
        /// </summary>
        private void DpiModeChanged(USER_MODE mode)
        {
            DeviceBase device = Global.currentDevice;
            if (device == null)
            {
                return;
            }
            ProfileDpiParam defaultParam = GetDpiParam(USER_MODE.Default);
            ProfileDpiParam customParam = GetDpiParam(USER_MODE.Custom);
            switch (mode)
            {
                case USER_MODE.Default:
                    {
                        GetDefaultDpiParam();
                        DpiCustomParams.Clear();
                        foreach (DpiParam d in DpiDefaultParams)
                        {
                            DpiCustomParams.Add(new DpiParam(d));
                        }

                        customParam.Copy(defaultParam);
                        // The last argument is false for the default set here and true in the
                        // Custom branch below.
                        if (((TgMouse)(device)).SetSensorDpi(device.sel_profile, defaultParam.activeStage, defaultParam.dpiList, defaultParam.levelCount, false))
                        {
                            customParam.isDefault = true;
                        }
                        // Detached so this programmatic selection does not re-enter
                        // cmbbxLevel_Changed, which can call back into this method.
                        cmbbxLevel.SelectionChanged -= cmbbxLevel_Changed;
                        cmbbxLevel.SelectedIndex = defaultParam.levelCount - 1;
                        cmbbxLevel.SelectionChanged += cmbbxLevel_Changed;
                        break;
                    }
                case USER_MODE.Custom:
                    {
                        int count = customParam.levelCount;
                        // For example, lowering the level count to 3 while stage 5 is active moves
                        // the active stage to 3.
                        if (count < customParam.activeStage)
                        {
                            customParam.activeStage = (byte)count;
                        }

                        if (((TgMouse)(device)).SetSensorDpi(device.sel_profile, customParam.activeStage, customParam.dpiList, customParam.levelCount, true))
                        {
                            customParam.isDefault = false;
                        }
                        cmbbxLevel.SelectionChanged -= cmbbxLevel_Changed;
                        cmbbxLevel.SelectedIndex = customParam.levelCount - 1;
                        cmbbxLevel.SelectionChanged += cmbbxLevel_Changed;
                        break;
                    }
            }
            SetDPIControls(mode);
        }

        /// <summary>
        /// Acts only when the sensor supports lift-off. It stores 1 for low or 2 otherwise in the
        /// selected profile's parameters, looked up by sel_profile_id, and sends that value with
        /// the sensor Id.
        /// </summary>
        private void LiftedDistanceModeChanged(LIFTED_DISTANCE mode)
        {
            //防止鼠标无线无法支持此功能，此时isChecked=false
            if (((TgMouse)(Global.currentDevice)).sensorParam.supportLifted)
            {
                ProfileDpiParam customParam = GetDpiParam(Global.currentDevice.sel_profile_id);
                if (mode == LIFTED_DISTANCE.Low)
                {
                    customParam.liftedDistance = 1;
                }
                else
                {
                    customParam.liftedDistance = 2;
                }
                ((TgMouse)(Global.currentDevice)).Set_Sensor_Lifted_Setting(Global.currentDevice.sel_profile, ((TgMouse)(Global.currentDevice)).sensorParam.Id, customParam.liftedDistance);
            }
        }

        /// <summary>
        /// 根据用户模式和鼠标支持的DPI阶段数，设置DPI控件的位置和数量
        /// </summary>
        /// <param name="mode"></param>
        private void SetDPIControls(USER_MODE mode)
        {
            // Before layout the width is 0, and the position arithmetic below depends on it, so
            // nothing is drawn until SizeChanged or a later call.
            if (this.ActualWidth == 0)
            {
                return;
            }
            // The button area takes the page width minus 320 pixels, and the stage buttons are
            // recreated from scratch on each call.
            gdDpiButton.Width = this.ActualWidth - 320;
            cvDPiButton.Children.Clear();
            ProfileDpiParam customParam = GetDpiParam(USER_MODE.Custom);
            ProfileDpiParam _dpiParam = GetDpiParam(mode);

            // The number of buttons follows the given mode's level count, while their spacing
            // below uses the default profile's level count.
            int num = _dpiParam.levelCount;
            for (int i = 0; i < num; i++)
            {
                Button b = new Button();
                Style s = this.FindResource("DpiButtonStyle") as Style;
                b.Style = s;
                b.Tag = i;
                // Border color by stage index from the six entries in listDpiBtnColor.
                b.BorderBrush = listDpiBtnColor[i];
                b.HorizontalAlignment = HorizontalAlignment.Center;
                b.Background = new SolidColorBrush(Color.FromRgb(0x2B, 0x2B, 0x2B));
                b.Foreground = new SolidColorBrush(Color.FromRgb(0xFF, 0xFF, 0xFF));
                b.Content = string.Format("{0}{1}", Global.currentLang.GetString(LANG_INDEX.阶段), i + 1);
                b.Click += DpiBtn_Click;
                cvDPiButton.Children.Add(b);

                // 绘制按钮
                int levelCount = Global.currentDevice.profileDefalut.dpiParam.levelCount;
                // For n default levels and width W, the step is (W - 100n)/(n - 1) + 100. For
                // example, W = 900 and n = 5 give a step of 200, placing buttons at 0, 200, 400,
                // 600 and 800.
                double left = ((gdDpiButton.Width - levelCount * 100) / (levelCount - 1) + 100) * i;
                Canvas.SetLeft(b, left);
            }
            // Highlights the mode's active stage (1-based, hence the minus one) and binds the new
            // buttons.
            SetDpiButtonState(_dpiParam.activeStage - 1);
        }

        /// <summary>
        /// A click on the already active stage does nothing. In Default mode, the clicked stage is
        /// stored in the current profile and dpiMode switches to Custom. In Custom mode, it is
        /// stored, highlighted and sent to the device.
        /// </summary>
        private void DpiBtn_Click(object sender, RoutedEventArgs e)
        {
            Button b = sender as Button;
            int _tag = Convert.ToInt32(b.Tag);

            ProfileDpiParam customParam = GetDpiParam(dpiMode.Mode);
            if ((byte)(_tag + 1) != customParam.activeStage)
            {
                if (dpiMode.Mode == USER_MODE.Default)
                {
                    GetDpiParam(USER_MODE.Custom).activeStage = (byte)(_tag + 1);
                    dpiMode.Mode = USER_MODE.Custom;
                }
                else
                {
                    customParam.activeStage = (byte)(_tag + 1);
                    SetDpiButtonState(_tag);
                    ((TgMouse)(Global.currentDevice)).SetSensorDpi(Global.currentDevice.sel_profile, customParam.activeStage, customParam.dpiList, customParam.levelCount, dpiMode.Mode == USER_MODE.Custom);
                }
            }
        }

        /// <summary>
        /// Takes the stage from the button's Tag, stores it as the 1-based activeStage of the
        /// current mode's profile, then refreshes the highlight through the int overload.
        /// </summary>
        private void SetDpiButtonState(object sender)
        {
            int tag = Convert.ToInt32((sender as Button).Tag);
            GetDpiParam(dpiMode.Mode).activeStage = (byte)(tag + 1);
            SetDpiButtonState(tag);
        }

        /// <summary>
        /// 当按钮DPI选择后，改变按钮的颜色
        /// </summary>
        /// <param name="id"></param>
        private void SetDpiButtonState(int id)
        {
            // Walks the buttons in child order. The index i addresses both stage lists, so each
            // list needs at least as many entries as there are buttons. The matching button is
            // highlighted and its stage made editable, and every other stage is made read-only.
            int i = 0;
            foreach (Button b in cvDPiButton.Children)
            {
                if (Convert.ToInt32(b.Tag) == id)
                {
                    b.Background = new SolidColorBrush(Color.FromRgb(0xFB, 0xC9, 0x3E));
                    b.Foreground = new SolidColorBrush(Color.FromRgb(0x55, 0x1F, 0x7F));
                    DpiDefaultParams[i].IsReadOnly = false;
                    DpiCustomParams[i].IsReadOnly = false;
                }
                else
                {
                    b.Background = new SolidColorBrush(Color.FromRgb(0x2B, 0x2B, 0x2B));
                    b.Foreground = new SolidColorBrush(Color.FromRgb(0xFF, 0xFF, 0xFF));
                    DpiDefaultParams[i].IsReadOnly = true;
                    DpiCustomParams[i].IsReadOnly = true;
                }
                // Both lists lose the handler first and only the current mode's list gets it back,
                // so an edit raises one XYTextChanged call per stage. Removing a handler that is
                // not attached has no effect.
                DpiDefaultParams[i].XYTextChanged -= XYTextChanged;
                DpiCustomParams[i].XYTextChanged -= XYTextChanged;
                if (dpiMode.Mode == USER_MODE.Default)
                {
                    DpiDefaultParams[i].XYTextChanged += XYTextChanged;
                    b.DataContext = DpiDefaultParams[i];
                }
                else
                {
                    DpiCustomParams[i].XYTextChanged += XYTextChanged;
                    b.DataContext = DpiCustomParams[i];
                }
                i++;
            }

            // Copies the active stage's values into XYState, which moves the bound sliders and
            // labels; id must be a valid index into the lists.
            if (dpiMode.Mode == USER_MODE.Default)
            {
                XYState.X = DpiDefaultParams[id].X;
                XYState.Y = DpiDefaultParams[id].Y;
            }
            else
            {
                XYState.X = DpiCustomParams[id].X;
                XYState.Y = DpiCustomParams[id].Y;
            }
        }

        /// <summary>
        /// The selected index plus one becomes the current profile's level count; for example,
        /// index 2 gives 3 levels. In Default mode this switches dpiMode to Custom. In Custom mode
        /// DpiModeChanged runs directly to clamp the active stage, send the list and redraw.
        /// </summary>
        private void cmbbxLevel_Changed(object sender, RoutedEventArgs e)
        {
            int level = cmbbxLevel.SelectedIndex + 1;
            GetDpiParam(USER_MODE.Custom).levelCount = level;
            if (dpiMode.Mode == USER_MODE.Default)
            {
                dpiMode.Mode = USER_MODE.Custom;
            }
            else
            {
                DpiModeChanged(USER_MODE.Custom);
            }
        }

        /// <summary>
        /// On Enter ("\r"), it parses the box text, clamps it to the DPI range, rewrites the box if
        /// the value was clamped, and moves the slider for that box. A single digit is let through.
        /// Any other input is marked handled, so the box ignores it.
        /// </summary>
        public void tbHexValue_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            string txt = e.Text;
            if (txt == "\r")
            {
                TextBox box = sender as TextBox;
                double value;
                if (!Double.TryParse(box.Text, out value))
                {
                    return;
                }
                if (value < MIN_DPI)
                {
                    value = MIN_DPI;
                    box.Text = string.Format("{0}", value);
                }

                if (value > MAX_DPI)
                {
                    value = MAX_DPI;
                    box.Text = string.Format("{0}", value);
                }
                // Only a box named "tbY" selects 1 (the Y slider); any other name selects 0 (the X
                // slider).
                switch (box.Name == "tbY" ? 1 : 0)
                {
                    case 0:
                        {
                            if (sliderX.Value != value)
                            {
                                sliderX.Value = value;
                            }
                            return;
                        }

                    case 1:
                        {
                            if (sliderY.Value != value)
                            {
                                sliderY.Value = value;
                            }
                            return;
                        }

                    case 2:
                        {
                            if (sliderXY.Value != value)
                            {
                                sliderXY.Value = value;
                            }
                            return;
                        }
                    default:
                        return;
                }
            }
            else if (Regex.IsMatch(txt, "^[0-9]$"))
            {
                e.Handled = false;
            }
            else
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Rebuilds the report-rate checkboxes for the full-speed (four) or high-speed (seven)
        /// list. Each box stands for the bit 1 &lt;&lt; i. A box is checked when its bit equals
        /// rate, or when this list matches rateSelected.X and the bit equals rateSelected.Y. The
        /// boxes are disabled for wireless or Bluetooth devices.
        /// </summary>
        private void InitRateCheckBoxs(bool fullSpeed, byte rate)
        {
            wpReportRate.Children.Clear();

            DeviceBase device = Global.currentDevice;

            if (fullSpeed)
            {
                chkFullSpeed.IsChecked = true;
                chkHighSpeed.IsChecked = false;
                for (int i = 0; i < dictFullSpeed.Count; i++)
                {
                    CheckBox chk = new CheckBox();
                    Style s = this.FindResource("chkBase") as Style;
                    chk.Style = s;
                    chk.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                    // A rate of 0 matches no bit, so only rateSelected can check a box then;
                    // chkSpeed_Click relies on this.
                    int _value = 1 << i;
                    if (_value == rate)
                    {
                        chk.IsChecked = true;
                        rateSelected.X = 0;
                        rateSelected.Y = rate;
                    }
                    else
                    {
                        if (rateSelected.X == 0 && _value == rateSelected.Y)
                        {
                            chk.IsChecked = true;
                        }
                    }
                    int value = dictFullSpeed[_value];
                    chk.Content = string.Format("{0}Hz", value);
                    chk.Click += chkRate_Click;
                    chk.IsEnabled = !(device.isWirelessDevice | device.isBTDevice);
                    if (Global.theme.Mode == THEME.Dark)
                    {
                        chk.Foreground = new SolidColorBrush(Global.color_white);
                        chk.BorderBrush = new SolidColorBrush(Global.color_yellow);
                    }
                    else
                    {
                        chk.Foreground = new SolidColorBrush(Global.color_black);
                        chk.BorderBrush = new SolidColorBrush(Global.color_purple);
                    }
                    // Inserting at the front reverses the order, so the full-speed list shows 125,
                    // 250, 500 and 1000 Hz from first to last; chkRate_Click turns a position back
                    // into a bit using this order.
                    wpReportRate.Children.Insert(0, chk);
                }
            }
            else
            {
                chkHighSpeed.IsChecked = true;
                chkFullSpeed.IsChecked = false;
                for (int i = 0; i < dictHighSpeed.Count; i++)
                {
                    CheckBox chk = new CheckBox();
                    Style s = this.FindResource("chkBase") as Style;
                    chk.Style = s;
                    chk.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                    int _value = 1 << i;
                    if (_value == rate)
                    {
                        chk.IsChecked = true;
                        rateSelected.X = 1;
                        rateSelected.Y = rate;
                    }
                    else
                    {
                        if (rateSelected.X == 1 && _value == rateSelected.Y)
                        {
                            chk.IsChecked = true;
                        }
                    }
                    int value = dictHighSpeed[_value];
                    chk.Content = string.Format("{0}HZ", value);
                    chk.Click += chkRate_Click;
                    chk.IsEnabled = !(device.isWirelessDevice | device.isBTDevice);
                    if (Global.theme.Mode == THEME.Dark)
                    {
                        chk.Foreground = new SolidColorBrush(Global.color_white);
                        chk.BorderBrush = new SolidColorBrush(Global.color_yellow);
                    }
                    else
                    {
                        chk.Foreground = new SolidColorBrush(Global.color_black);
                        chk.BorderBrush = new SolidColorBrush(Global.color_purple);
                    }
                    wpReportRate.Children.Insert(0, chk);
                }
            }
        }

        /// <summary>
        /// 全速度和高速度点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkSpeed_Click(object sender, RoutedEventArgs e)
        {
            // Clicking the already selected speed mode would uncheck it; the box is re-checked and
            // nothing else happens. Otherwise, the boxes for the chosen list are rebuilt with rate
            // 0, so a box is only pre-checked if rateSelected belongs to that list.
            CheckBox chk = (CheckBox)sender;
            // 防止发送报文
            if (chk.IsChecked == false)
            {
                chk.IsChecked = true;
                return;
            }

            bool fullSpeed = false;
            if (chk == chkFullSpeed)
            {
                fullSpeed = true;
            }

            InitRateCheckBoxs(fullSpeed, 0);
        }

        /// <summary>
        /// 选择频率点击事件
        /// 发报文设置频率
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkRate_Click(object sender, RoutedEventArgs e)
        {
            // A click that would uncheck the selected box re-checks it and sends nothing.
            // Otherwise every other box is unchecked so one stays selected. The clicked box's
            // position then becomes a bit code, which is stored in rateSelected and sent with
            // SetReportrate.
            CheckBox chk = (CheckBox)sender;
            // 防止发送报文
            if (chk.IsChecked == false)
            {
                chk.IsChecked = true;
                return;
            }

            //单选模式
            int i = 0;
            int num = 0;
            foreach (CheckBox box in wpReportRate.Children)
            {
                if (box != chk)
                {
                    box.IsChecked = false;
                }
                else
                {
                    num = i;
                }
                i++;
            }

            byte spd = 0;
            byte rate = 0;
            DeviceBase device = Global.currentDevice;

            //全速度
            if (chkFullSpeed.IsChecked == true)
            {
                // Subtraction binds tighter than shift, so this is 1 << (Count - num - 1). With
                // four full-speed boxes, position 0 gives 8 (125 Hz) and position 3 gives 1 (1000
                // Hz).
                spd = (byte)(1 << dictFullSpeed.Count - num - 1);
                rate = 0;
                int value = dictFullSpeed[spd];
            }
            //高速度
            else
            {
                spd = (byte)(1 << dictHighSpeed.Count - num - 1);
                // Here rate is the list selector (0 full-speed, 1 high-speed) and spd is the bit
                // code.
                rate = 1;
                int value = dictHighSpeed[spd];
            }
            rateSelected.X = rate;
            rateSelected.Y = spd;
            ((TgMouse)device).SetReportrate(rate, spd);
        }

        /// <summary>
        /// Opens the system mouse properties by running "main.cpl" through RunCmd; the captured
        /// output is not used.
        /// </summary>
        private void btnPropertyPage_Click(object sender, RoutedEventArgs e)
        {
            string cmdOutput = "";
            RunCmd("main.cpl", out cmdOutput);
        }

        /// <summary>
        /// Starts cmd.exe hidden with redirected streams, writes the command line to its input and
        /// reads all of its standard output before waiting for it to exit.
        /// </summary>
        public static void RunCmd(string cmd, out string output)
        {
            // A trailing '&' is removed before "&exit" is appended, so " main.cpl& " becomes
            // "main.cpl&exit". cmd.exe then exits after the command, which lets ReadToEnd return.
            cmd = cmd.Trim().TrimEnd('&') + "&exit";

            using (Process p = new Process())
            {
                p.StartInfo.FileName = "C:\\Windows\\System32\\cmd.exe";
                p.StartInfo.UseShellExecute = false;        //是否使用操作系统shell启动
                p.StartInfo.RedirectStandardInput = true;   //接受来自调用程序的输入信息
                p.StartInfo.RedirectStandardOutput = true;  //由调用程序获取输出信息
                p.StartInfo.RedirectStandardError = true;   //重定向标准错误输出
                p.StartInfo.CreateNoWindow = true;          //不显示程序窗口
                p.Start();//启动程序


                p.StandardInput.WriteLine(cmd);
                p.StandardInput.AutoFlush = true;

                // ReadToEnd returns only once cmd.exe closes its output, which the appended exit
                // brings about.
                output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                p.Close();
            }
        }
    }
}
