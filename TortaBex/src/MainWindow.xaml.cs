/*
 * Drives a single-window firmware updater for one HID device. On load, settings passed in as
 * application properties pick the language, theme and device name, and the matching dat file
 * supplies the product picture, product id, firmware data and target version. FindDeice then looks
 * for the device in boot mode or normal mode, and either starts an update at once or shows the
 * current and new versions. Windows device-change messages, hooked in OnSourceInitialized, keep
 * the view current, while Btn_Update_Click starts the upgrade through JmDevice and report packets
 * return through UpgradeHandler on the UI thread. UpdateState and the static flags bConnected,
 * bUpdating and bUpdated are shared by these paths and decide which view each event redraws, and
 * all visible text is read by key from an ini copy written to the temp folder in the constructor.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using UsbLibrary;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using static TortaBex.UpdateRules;


namespace TortaBex
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Set whenever a normal-mode device is found or lost. WndProc redraws the connected view
        /// only when this changes from false to true, so a second arrival while already connected
        /// changes nothing. Being static, it is shared by every window instance.
        /// </summary>
        public static bool bConnected = false;
        /// <summary>
        /// bUpdated and bUpdating are set by UpdatedControllorSet and UpdatingControllorSet and
        /// cleared by DeviceRemovedSet; the language handler reads them to decide which status
        /// texts to reload.
        /// </summary>
        public static bool bUpdated = false;
        /// <summary>
        /// Written by WndProc while UpdateState is STATE_UPDATING: true for a removal message,
        /// false for an arrival message that still finds no normal device.
        /// </summary>
        public static bool bRemoveInupdate = false;
        /// <summary>
        /// The same record as bRemoveInupdate, written by WndProc when no flash is running and the
        /// finished state is not showing.
        /// </summary>
        public static bool bRemoveNormal = false;
        public static bool bUpdating = false;
        /// <summary>
        /// Result of CompareVerion for the device last read. Besides choosing the view in
        /// FindDeice, Btn_Update_Click reuses it to redraw the device view when several devices
        /// block an update.
        /// </summary>
        public static bool needUpdate = false;

        /// <summary>
        /// CN is the default value, so language stays CN when the Language property is neither CN
        /// nor EN.
        /// </summary>
        public enum LANGUAGE
        {
            CN,
            EN
        }

        /// <summary>
        /// Cast straight from the Theme property's integer, so 0 is Lanberio and 1 is Wrangler. Any
        /// other number gives an unnamed value that SetTheme ignores and that DeviceRemovedSet
        /// treats like Wrangler.
        /// </summary>
        public enum AppTheme
        {
            Lanberio,
            Wrangler
        }

        /// <summary>
        /// Version texts that are appended to the NewVersion and NowVersion ini prefixes. They stay
        /// null until FindDeice or WndProc reads a device.
        /// </summary>
        public static string NewVerNum = null;
        public static string NewVer = null;
        public static string NowVerNum = null;
        public static string LanguageType = null;
        /// <summary>
        /// Progress as reported by the flasher callbacks. WndProc checks it to tell a removal
        /// during flashing from a real unplug, and to show the finished view when the device
        /// returns.
        /// </summary>
        private UPDATE_STATE UpdateState = UPDATE_STATE.STATE_NORMAL;
        /// <summary>
        /// Both temp paths are fixed names in the user's temp folder, so each run overwrites the
        /// same files.
        /// </summary>
        private static string tempHexPath = string.Format("{0}tempHex.txt", Path.GetTempPath());
        private static string tempIniPath = string.Format("{0}tempIni.ini", Path.GetTempPath());
        /// <summary>
        /// Filled in OnSourceInitialized and zero until then, so RegisterUsbEvents cannot be called
        /// earlier.
        /// </summary>
        public IntPtr wpfHwnd = IntPtr.Zero;
        private LANGUAGE language;
        private AppTheme theme;
        /// <summary>
        /// Stays null when the settings are missing or no dat file matches the device name.
        /// SetInitW, FindDeice and WndProc check for null before using it.
        /// </summary>
        private AnalysisDatFile _analysisDatFile = null;
        private ButtonParam btnCloseParam    = new ButtonParam();
        private ButtonParam btnUpdateParam   = new ButtonParam();
        /// <summary>
        /// Settings copied from the application properties by GetDeviceInfo.
        /// </summary>
        private ProfileHelper.CmdInfo cmdInfo;
        public UpdateRules.Version NowVersion;
        public UpdateRules.Version NewVersion;
        public static IntPtr dfuHandle = IntPtr.Zero;

        /// <summary>
        /// InitWindow writes the ini copy here, before Loaded fires, because every later text
        /// lookup through GetIniData reads that file. The device message hook is added later, in
        /// OnSourceInitialized.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            InitWindow();
            this.Loaded += MainWindow_Loaded;
            this.Closing += MainWindow_Closing;
            this.KeyDown += MainWindow_KeyDown;
        }

        /// <summary>
        /// Holding Left Alt together with X enables the update button even when the version check
        /// disabled it. Handled is left false, so the key keeps routing to other handlers.
        /// </summary>
        private void MainWindow_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftAlt)
                && System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.X))
            {
                Btn_Update.IsEnabled = true;
                e.Handled = false;
                return;
            }
        }

        /// <summary>
        /// The order matters. GetDeviceInfo sets language, theme and the dat file; SetProLang needs
        /// the language; SetInitW and FindDeice need the dat file; noticeFontSet needs the language
        /// again.
        /// </summary>
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The item order matches the indexes SetProLang selects: 0 for Chinese and 1 for
            // English.
            ComBox_Language.Items.Add("简体中文");
            ComBox_Language.Items.Add("ENGLISH");

            GetDeviceInfo();
            SetProLang();            
            SetInitW();
            FindDeice();  
            noticeFontSet();
        }
        /// <summary>
        /// Each theme sets a title colour, a logo, accent colours for the status texts and a button
        /// style taken from the window's resources. FindResource throws if the style key is
        /// missing. Any other theme value leaves the XAML defaults in place.
        /// </summary>
        public void SetTheme(AppTheme theme)
        {
            if (theme == AppTheme.Lanberio)
            {
                // An alpha of 255 * 1 makes the colour fully opaque.
                TitleCanvas.Background = new SolidColorBrush(Color.FromArgb(
                    (byte)(255 * 1), 251, 201, 62));
                ImgLogo.Source = new BitmapImage(new Uri("pack://application:,,,/TortaBex;component/Resources/logo.png", UriKind.RelativeOrAbsolute));
                lblittleTips.Background = new SolidColorBrush(Color.FromArgb(
                    (byte)(255 * 1), 108, 54, 118));
                Label_Devname.Foreground = new SolidColorBrush(Color.FromArgb(
                    (byte)(255 * 1), 108, 54, 118));
                Label_Percent.Foreground = Progress.Foreground = Label_UpdateStates.Foreground = Label_UpdatedNotcie.Foreground =
                    Labe_NoUpdateNotice.Foreground = Label_NewVer.Foreground = new SolidColorBrush(Color.FromArgb(
                    (byte)(255 * 1), 251, 201, 62));
                Tbk_Notice2.Foreground = Tbk_Notice1.Foreground = Tbk_Notice3.Foreground = new SolidColorBrush(Color.FromArgb(
                    (byte)(255 * 1), 251, 201, 62));
                // Both buttons share one style, so changing the resource restyles both.
                var styleTe = this.FindResource("ButtonStyle") as Style;
                Btn_Update.Style = Btn_Close.Style = styleTe;
            }
            else if (theme == AppTheme.Wrangler)
            {
                TitleCanvas.Background = new SolidColorBrush(Color.FromArgb(
                    (byte)(255 * 1), 193,104,255));
                ImgLogo.Source = new BitmapImage(new Uri("pack://application:,,,/TortaBex;component/Resources/wrangler.png", UriKind.RelativeOrAbsolute));
                lblittleTips.Background = new SolidColorBrush(Colors.Black);
                Label_Devname.Foreground = new SolidColorBrush(Colors.Black);
                Label_Percent.Foreground = Progress.Foreground = Label_UpdateStates.Foreground = Label_UpdatedNotcie.Foreground =
                   Labe_NoUpdateNotice.Foreground =Label_NewVer.Foreground =
                    new SolidColorBrush(Color.FromArgb(
                    (byte)(255 * 1), 193, 104, 255));
                Tbk_Notice2.Foreground = Tbk_Notice1.Foreground = Tbk_Notice3.Foreground = new SolidColorBrush(Color.FromArgb(
                    (byte)(255 * 1), 193, 104, 255));
                var style = this.FindResource("ButtonStyle_1") as Style;
                Btn_Update.Style = Btn_Close.Style = style;
            }
        }

        /// <summary>
        /// The companion app's settings arrive as application properties. Four entries means no
        /// device path was given, and five adds DevPath. Any other count leaves cmdInfo at its
        /// defaults and _analysisDatFile null, and SetInitW and FindDeice then skip the dat file.
        /// </summary>
        public void GetDeviceInfo()
        {
            if (App.Current.Properties.Count == 4)
            {
                // Reading a missing key with the indexer gives null, and ToString on it throws, so
                // all four keys are expected whenever the count is four.
                cmdInfo.Language = Application.Current.Properties["Language"].ToString();
                cmdInfo.DeviceName = Application.Current.Properties["DeviceName"].ToString();
                // int.Parse throws a FormatException if Theme or AutoUpdate is not a whole number,
                // which stops the load.
                cmdInfo.Theme = int.Parse(Application.Current.Properties["Theme"].ToString());
                int autoUpdate = int.Parse(Application.Current.Properties["AutoUpdate"].ToString());
                // Values other than 0 and 1 leave AutoUpdate as it was.
                if (autoUpdate == 0)
                {
                    cmdInfo.AutoUpdate = false;
                }
                else if (autoUpdate == 1)
                {
                    cmdInfo.AutoUpdate = true;
                }
                // An unknown language code leaves language unchanged, which is CN at start.
                if (cmdInfo.Language == "CN")
                {
                    language = LANGUAGE.CN;
                }
                else if(cmdInfo.Language == "EN")
                {
                    language = LANGUAGE.EN;
                }
                theme = (AppTheme)cmdInfo.Theme;
                SetTheme(theme);
                var datFileName = string.Empty;
                // FindDatFile searches by device name and passes the file path back through the
                // ref argument. When it returns false, the dat file stays null and the window
                // later shows the disconnected view.
                if (ProfileHelper.FindDatFile(cmdInfo.DeviceName, ref datFileName))
                {
                    _analysisDatFile = new AnalysisDatFile(datFileName);
                }
            }
            else if (App.Current.Properties.Count == 5)
            {
                cmdInfo.Language = Application.Current.Properties["Language"].ToString();
                cmdInfo.DeviceName = Application.Current.Properties["DeviceName"].ToString();
                cmdInfo.Theme = int.Parse(Application.Current.Properties["Theme"].ToString());
                int autoUpdate = int.Parse(Application.Current.Properties["AutoUpdate"].ToString());
                // DevPath is what FindDeice opens as a fallback when the normal version read
                // returns 0.
                cmdInfo.DevPath = Application.Current.Properties["DevPath"].ToString();
                if (autoUpdate == 0)
                {
                    cmdInfo.AutoUpdate = false;
                }
                else if (autoUpdate == 1)
                {
                    cmdInfo.AutoUpdate = true;
                }
                if (cmdInfo.Language == "CN")
                {
                    language = LANGUAGE.CN;
                }
                else if (cmdInfo.Language == "EN")
                {
                    language = LANGUAGE.EN;
                }
                theme = (AppTheme)cmdInfo.Theme;
                SetTheme(theme);
                var datFileName = string.Empty;
                if (ProfileHelper.FindDatFile(cmdInfo.DeviceName, ref datFileName))
                {
                    _analysisDatFile = new AnalysisDatFile(datFileName);
                }
            }
        }

        /// <summary>
        /// Sizes the product picture to a fixed width of 180 and a height that keeps the dat
        /// image's aspect ratio, then puts the device name, with underscores turned into spaces,
        /// before the localized title.
        /// </summary>
        public void SetInitW()
        {
            if (_analysisDatFile == null)
                return;
            var device_Image = new ImageBrush();
            device_Image.ImageSource = _analysisDatFile.FileParam.DeviceImgSource;
            // The 1.0 makes the division floating-point. For example, a 400 by 200 image gives a
            // ratio of 2.0, so the grid becomes 180 by 90.
            var ratio = _analysisDatFile.FileParam.ImgWidth / (_analysisDatFile.FileParam.ImgHeight * 1.0);
            gridProduct.Width = 180;
            gridProduct.Height = gridProduct.Width / ratio;
            gridProduct.Background = device_Image;
            if (language == LANGUAGE.CN)
            {
                // A device name such as A_B is shown as "A B" followed by the TitleText entry.
                Label_Devname.Content = $"{cmdInfo.DeviceName.Replace("_", " ")} {GetIniData("SimpleChinese", "TitleText")}";
            }
            else
            {
                Label_Devname.Content = $"{cmdInfo.DeviceName.Replace("_", " ")} {GetIniData("English", "TitleText")}";
            }
        }

        /// <summary>
        /// Undoes the registration made in OnSourceInitialized when the window closes.
        /// </summary>
        void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            UnregisterUsbEvents();
        }

        private void InitWindow()
        {
            UpdateState = UPDATE_STATE.STATE_NORMAL;
            CreateIniTempFile();
        }

        /// <summary>
        /// Selects the combo entry for the current language and loads the button and notice texts
        /// in that language.
        /// </summary>
        public void SetProLang()
        {
            if (language == LANGUAGE.CN)
            {
                ComBox_Language.SelectedIndex = 0;
                GetIniFile(language);
            }
            else if (language == LANGUAGE.EN)
            {
                ComBox_Language.SelectedIndex = 1;
                GetIniFile(language);
            }
        }

        /// <summary>
        /// Maps the thread culture to the combo item text. A culture name containing zh-CN gives
        /// the Chinese item and one containing en-US gives ENGLISH; any other culture, such as
        /// en-GB, gives an empty string.
        /// </summary>
        public string GetSystemLanguage()
        {
            string strLanguage = "";
            string sysLan = System.Threading.Thread.CurrentThread.CurrentCulture.Name;
            if (sysLan.Contains("zh-CN"))
                strLanguage = "简体中文";
            else if(sysLan.Contains("en-US"))
                strLanguage = "ENGLISH";
            return strLanguage;
        }

        /// <summary>
        /// Lets the borderless window be dragged. The press point is measured from the title
        /// element's origin and must fall within gridRoot's current width and height.
        /// </summary>
        protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);

            System.Windows.Point rp = e.GetPosition(title);

            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                if (rp.X >= 0 && rp.X < gridRoot.ActualWidth && rp.Y >= 0 && rp.Y < gridRoot.ActualHeight)
                {
                    DragMove();
                }
            }
        }


        /// <summary>
        /// Runs once on load. A device already in boot mode starts an update straight away through
        /// a simulated click. A normal-mode device starts one too when AutoUpdate is on; otherwise
        /// its version is read and compared. With no dat file, or no device found, the disconnected
        /// view is shown.
        /// </summary>
        public void FindDeice()
        {

            if (_analysisDatFile == null)
            {
                MainWindow.bConnected = false;
                DeviceRemovedSet();
                return;
            }
            // Boot-mode devices are found from the firmware data rather than from the product id.
            var idBoot = JmDevice.FindBootDevices(_analysisDatFile.FileParam.FwData);
            if (idBoot.Length != 0)
            {
                // Raising the Click event runs Btn_Update_Click, which searches for the boot
                // device again before it flashes.
                Btn_Update.RaiseEvent(new RoutedEventArgs(Button.ClickEvent)); //触发点击事件
            }
            else
            {
                // Normal mode is matched on the fixed id 260D together with the dat file's Pid.
                var idNormal = JmDevice.FindHidDevicesByDefaultDeviceId("260D", _analysisDatFile.FileParam.Pid);
                if (idNormal.Length != 0)
                {
                    // With AutoUpdate on, no version check is done. The update starts even if the
                    // device already has the dat file's version, and bConnected is not set here.
                    if (cmdInfo.AutoUpdate)
                    {
                        Btn_Update.RaiseEvent(new RoutedEventArgs(Button.ClickEvent)); //触发点击事件                       
                        return;
                    }

                    MainWindow.bConnected = true;
                    // Only the first matching device is read.
                    var tempVer = JmDevice.GetVersion(idNormal[0]);
                    // A version of 0 is taken as a failed read. OpenDevice on the DevPath from the
                    // settings then fills tempVer through its ref argument.
                    if (tempVer == 0)
                    {
                        Guid guid = Win32Usb.HIDGuid;
                        Win32Usb.OpenDevice(cmdInfo.DevPath, ref tempVer);
                    }
                    // Bits 16 to 23 and bits 8 to 15 print as decimal, and the low byte prints as
                    // two hex digits. For example, 0x0001020A gives 1.2.0A. The top byte is
                    // dropped.
                    NowVerNum = string.Format("{0}.{1}.{2:X2}", ((tempVer & 0x00FF0000) >> 16), (((tempVer & 0x0000FF00) >> 8)),
                        ((tempVer & 0x000000FF)));
                  
                    // NewVerNum is built with VersionToString from the dat file's version, while
                    // NowVerNum keeps the string made above.
                    NewVersion = GetVersionInt(_analysisDatFile.FileParam.Version);                 
                    NewVerNum = VersionToString(NewVersion);
                    NowVersion = GetVersionHex(tempVer);
                    // needUpdate decides in DeviceBhave whether the update button is enabled or
                    // the up-to-date notice is shown.
                    needUpdate = CompareVerion(NowVersion, NewVersion);
                    DeviceBhave(_analysisDatFile.FileParam.DeviceName, needUpdate);
                  
                }
                else
                {
                    MainWindow.bConnected = false;
                    DeviceRemovedSet();
                }
            }
        }


        /// <summary>
        /// Called from WndProc when a device message leaves no normal device outside an update. It
        /// hides the progress and version views and disables the button. Unlike DeviceRemovedSet,
        /// it leaves the status picture, its colour and the update flags as they were.
        /// </summary>
        public void NoDeviceConnectedSet()
        {
            Label_Percent.Visibility = Visibility.Hidden;
            Label_UpdatedNotcie.Visibility = Visibility.Hidden;
            Label_UpdateStates.Visibility = Visibility.Hidden;
            Progress.Visibility = Visibility.Hidden;
            Btn_Update.IsEnabled = false;

            if (language == LANGUAGE.CN)
            {
                Label_DevStates.Content = GetIniData("SimpleChinese", "DeviceDisconnected");
                Label_DevStates.FontFamily = new FontFamily("SimHei");
                Label_DevStates.FontSize = 18;
                Tbk_NoDevNotice.Text = GetIniData("SimpleChinese", "DeviceDisconnectedNotice");
                TBKFontSet(Tbk_NoDevNotice, "SimHei", 14, "normal");
            }
            else if(language == LANGUAGE.EN)
            {
                Label_DevStates.Content = GetIniData("English", "DeviceDisconnected");
                Tbk_NoDevNotice.Text = GetIniData("English", "DeviceDisconnectedNotice");
                Label_DevStates.FontFamily = new FontFamily("Microsoft YaHei");
                Label_DevStates.FontSize = 10;
                FontSet(Label_DevStates, "Microsoft YaHei", 17, "Bold");
                TBKFontSet(Tbk_NoDevNotice, "Microsoft YaHei", 12, "normal");
            }
            Label_NowVer.Visibility = Visibility.Hidden;
            Label_NewVer.Visibility = Visibility.Hidden;
            Labe_NoUpdateNotice.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Joins the bytes as decimal numbers separated by dots. For example, {1, 2, 10} gives
        /// 1.2.10, and an empty array gives an empty string.
        /// </summary>
        public string arrayToString(byte[] strArray)
        {
            StringBuilder result = new StringBuilder();
            for (int i = 0; i < strArray.Length; i++)
            {
                if (i > 0)
                {
                    result.Append(".");
                }
                result.Append(strArray[i]);
            }
            return result.ToString();
        }

        /// <summary>
        /// The weight text is upper-cased and matched by substring, so normal, Normal and BOLD all
        /// work. Text containing neither word leaves the weight as it was.
        /// </summary>
        public void FontSet(Control control, string fontName, double fontSize, string fontWeight)
        {
            control.FontFamily = new FontFamily(fontName);
            control.FontSize = fontSize;
            fontWeight = fontWeight.ToUpper();
            if (fontWeight.Contains("NORMAL"))
            {
                control.FontWeight = FontWeights.Normal;
            
            }
            else if (fontWeight.Contains("BOLD"))
            {
                control.FontWeight = FontWeights.Bold;
            }
        }

        /// <summary>
        /// Header of the Win32 DEV_BROADCAST_DEVICEINTERFACE record that lParam points to for
        /// device-interface notifications. WndProc reads only dbcc_devicetype, the second field,
        /// which every broadcast header has at the same offset.
        /// </summary>
        public unsafe struct DEV_BROADCAST_DEVICEINTERFACE
        {
            public uint dbcc_size;
            public uint dbcc_devicetype;
            public uint dbcc_reserved;
            public Guid dbcc_classguid;
            /// <summary>
            /// A fixed buffer, which is why the struct and WndProc are marked unsafe.
            /// </summary>
            public fixed byte dbcc_name[256];
        }

        /// <summary>
        /// Win32 values: the WM_DEVICECHANGE message, and its DBT_DEVICEARRIVAL and
        /// DBT_DEVICEREMOVECOMPLETE event codes carried in wParam.
        /// </summary>
        public static class DEVICE_FLAG
        {
            public const int WM_DEVICECHANGE = 0x0219;
            public const int DEVICE_ARRIVAL = 0x8000;//已添加新装置，但是还不能使用。
            public const int DEVICE_REMOVECOMPLETE = 0x8004;//已移除了一个装置。
        }

        /// <summary>
        /// The window handle first exists here. The hook is added before RegisterUsbEvents so that
        /// notifications sent to wpfHwnd reach WndProc, and registering needs wpfHwnd to be set
        /// already.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            wpfHwnd = new WindowInteropHelper(this).Handle;
            (PresentationSource.FromVisual(this) as HwndSource)?.AddHook(new HwndSourceHook(WndProc));
            RegisterUsbEvents();
        }

        /// <summary>
        /// Arrival and removal of a HID interface redraw the connection state. While flashing, the
        /// device leaves and comes back in its boot loader, so a removal then is only noted. After a
        /// successful flash the device's return shows the finished state; otherwise its version
        /// is read again and compared with the dat file's.
        /// </summary>
        private unsafe IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // lParam is checked for zero before the cast dereferences it. Only device-interface
            // broadcasts go on, and nothing is done while the dat file is missing. Returning zero
            // with handled untouched leaves the message to normal WPF processing.
            if (msg != DEVICE_FLAG.WM_DEVICECHANGE || lParam == IntPtr.Zero || _analysisDatFile == null
                || ((DEV_BROADCAST_DEVICEINTERFACE*)lParam)->dbcc_devicetype != DEVTYP_DEVICEINTERFACE)
                return IntPtr.Zero;
            int eventType = wParam.ToInt32();
            // Other device-change event codes are ignored.
            if (eventType != DEVICE_FLAG.DEVICE_ARRIVAL && eventType != DEVICE_FLAG.DEVICE_REMOVECOMPLETE)
                return IntPtr.Zero;
            // The broadcast's device name is not compared. The product is searched again on every
            // interface arrival or removal, so the outcome depends only on whether it is still
            // present.
            var idNormal = JmDevice.FindHidDevicesByDefaultDeviceId("260D", _analysisDatFile.FileParam.Pid);
            if (idNormal.Length == 0)
            {
                bConnected = false;
                if (UpdateState == UPDATE_STATE.STATE_UPDATING)
                {
                    // During flashing, a missing device is expected, so the screen is left alone
                    // and only the removal is recorded.
                    bRemoveInupdate = eventType == DEVICE_FLAG.DEVICE_REMOVECOMPLETE;
                }
                else if (UpdateState != UPDATE_STATE.STATE_UPDATED)
                {
                    bRemoveNormal = eventType == DEVICE_FLAG.DEVICE_REMOVECOMPLETE;
                    NoDeviceConnectedSet();
                }
            }
            else if (!bConnected)
            {
                bConnected = true;
                if (UpdateState == UPDATE_STATE.STATE_UPDATED)
                {
                    // The device coming back after a successful flash shows the finished view
                    // rather than new version numbers.
                    UpdatedControllorSet();
                }
                else if (UpdateState != UPDATE_STATE.STATE_UPDATING)
                {
                    // Unlike FindDeice, this read has no DevPath fallback, and its text comes from
                    // VersionToString.
                    NowVersion = GetVersionHex(JmDevice.GetVersion(idNormal[0]));
                    NowVerNum = VersionToString(NowVersion);
                    NewVersion = GetVersionInt(_analysisDatFile.FileParam.Version);
                    NewVerNum = VersionToString(NewVersion);
                    needUpdate = CompareVerion(NowVersion, NewVersion);
                    DeviceConnectedSet(needUpdate);
                }
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// The external flasher's progress (HsUpdateParam), reported from its output thread.
        /// </summary>
        public void UpdateFwProcessChanged(HsUpdateParam.RETURN_FLAG flag, int scale)
        {
            // Invoke runs the body on the UI thread, which owns the controls, and blocks the
            // calling thread until the body finishes.
            this.Dispatcher.Invoke((Action)(() =>
            {
                Label_Percent.Content = scale + "%";
                Progress.Value = scale;
                // FLAG_COMPLETE still counts as updating. Only FLAG_SUCCESS shows the finished
                // view, and any flag not listed marks the update as failed.
                if (flag == HsUpdateParam.RETURN_FLAG.FLAG_READY)
                    UpdateState = UPDATE_STATE.STATE_FW_READY;
                else if (flag == HsUpdateParam.RETURN_FLAG.FLAG_UPDATING || flag == HsUpdateParam.RETURN_FLAG.FLAG_COMPLETE)
                    UpdateState = UPDATE_STATE.STATE_UPDATING;
                else if (flag == HsUpdateParam.RETURN_FLAG.FLAG_SUCCESS)
                {
                    UpdateState = UPDATE_STATE.STATE_UPDATED;
                    UpdatedControllorSet();
                }
                else
                    UpdateState = UPDATE_STATE.STATE_FILED;
            }));
        }


        /// <summary>
        /// The Win32 DBT_DEVTYP_DEVICEINTERFACE value, compared with dbcc_devicetype in WndProc.
        /// </summary>
        public const int DEVTYP_DEVICEINTERFACE = 5;
        /// <summary>
        /// Notification handle returned by RegisterUsbEvents and released by UnregisterUsbEvents.
        /// </summary>
        private IntPtr h_Notification;
        public delegate void UpdateProDel(int step);
        /// <summary>
        /// Progress callback for the JmDevice upgrade. Btn_Update_Click adds UpdateProStep to it,
        /// and UpgradeDataHandler calls it with each percent.
        /// </summary>
        public UpdateProDel UpdateProgress;
        private void BtnMin_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Closes Application.Current.MainWindow, while Btn_Close_Click closes this window. Closing
        /// this window raises Closing, which unregisters the USB notifications.
        /// </summary>
        private void BtnExit_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.MainWindow.Close();
        }

        private void Btn_Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// An update is started only when exactly one boot device, or else exactly one normal
        /// device, is found. With several boot devices the user is asked to remove them. With
        /// several normal devices, or none, nothing starts, and the screen returns to its device
        /// view.
        /// </summary>
        private void Btn_Update_Click(object sender, RoutedEventArgs e)
        {
            // The progress view is shown and the button disabled before the search. Because of
            // this, the branches that start nothing must redraw the device view themselves.
            UpdatingControllorSet();

            var hidBoot = JmDevice.FindBootDevices(_analysisDatFile.FileParam.FwData);

            // The null checks guard the boot search; a single boot device is flashed in preference
            // to any normal one.
            if (hidBoot != null && hidBoot.Length == 1)
            {
                Progress.Minimum = 0;
                Progress.Maximum = 100;
                Progress.Value = 0;
                // A handler is added on each start, so UpgradeDataHandler can forward the
                // percentages to the progress bar.
                UpdateProgress += new UpdateProDel(UpdateProStep);
                // Set before the start, so that a removal reported while the device restarts is
                // treated as part of the flash.
                UpdateState = UPDATE_STATE.STATE_UPDATING;
                // The firmware bytes come from the dat file, and each report packet is passed to
                // UpgradeHandler.
                JmDevice.UsbUpgrade_Start(_analysisDatFile.FileParam.FwData, UpgradeHandler, 10000);
            }
            else if (hidBoot != null && hidBoot.Length > 1)
            {
                // Nothing is flashed. The progress view stays on screen with the button disabled,
                // and bUpdating stays true.
                MessageBox.Show("Multiple Dongle! Please remove.");
            }
            else
            {                
                var hid = JmDevice.FindHidDevicesByDefaultDeviceId("260d", _analysisDatFile.FileParam.Pid);
                if (hid.Length == 1)
                {
                    Progress.Minimum = 0;
                    Progress.Maximum = 100;
                    Progress.Value = 0;
                    UpdateProgress += new UpdateProDel(UpdateProStep);
                    UpdateState = UPDATE_STATE.STATE_UPDATING;
                    JmDevice.UsbUpgrade_Start(_analysisDatFile.FileParam.FwData, UpgradeHandler, 10000);
                }
                else
                {
                    // Clears the flag set by UpdatingControllorSet, because no flash is running.
                    bUpdating = false;
                    if (hid.Length == 0)
                    {
                        // No device at all: the full disconnected view replaces the progress view.
                        DeviceRemovedSet();
                    }
                    else
                    {
                        Label_DevStates.Visibility = Visibility.Visible;
                        Image_DevStates.Visibility = Visibility.Visible;
                        // Several normal devices: the device view is redrawn with the last stored
                        // version comparison.
                        DeviceBhave(_analysisDatFile.FileParam.DeviceName, needUpdate);
                    }
                }
            }
        }
        /// <summary>
        /// UpgradeStateOf reads the packet: a download report gives the percent in byte 2, a result
        /// report success or failure. Any other packet is ignored.
        /// </summary>
        private void UpgradeDataHandler(byte[] command)
        {
            switch (UpgradeStateOf(command))
            {
                case UPDATE_STATE.STATE_UPDATING:
                    {
                        // Byte 2 holds the percent. For example, a packet with 42 at index 2 shows
                        // 42% and moves the bar to 42.
                        Label_Percent.Content = command[2].ToString() + "%";
                        UpdateProgress(command[2]);
                        UpdateState = UPDATE_STATE.STATE_UPDATING;
                        break;
                    }
                case UPDATE_STATE.STATE_UPDATED:
                    {
                        Label_Percent.Content = "100%";
                        // Only the bar and the state change here. The finished view appears when
                        // WndProc sees the device return while UpdateState is STATE_UPDATED.
                        UpdateProgress(100);
                        UpdateState = UPDATE_STATE.STATE_UPDATED;
                        break;
                    }
                case UPDATE_STATE.STATE_FILED:
                    {
                        if (language == LANGUAGE.CN)
                        {
                            // The failure text is fixed in code rather than read from the ini
                            // file.
                            Label_UpdateStates.Content = "升级失败";
                        }
                        else
                        {
                            Label_UpdateStates.Content = "Update Failed";
                        }
                        UpdateState = UPDATE_STATE.STATE_FILED;
                        break;
                    }
                default:
                    return;
            }
        }
        /// <summary>
        /// Called by JmDevice with each report packet. Invoke hands the packet to
        /// UpgradeDataHandler on the UI thread and waits for it to finish.
        /// </summary>
        public void UpgradeHandler(byte[] command)
            => this.Dispatcher.Invoke((Action)(() => UpgradeDataHandler(command)));

        /// <summary>
        /// FileMode.Create replaces any file already at the path.
        /// </summary>
        private static void CreateTempFile(byte[] tempFile, string tempPath)
        {
            var listByte = tempFile;
            FileStream fs = new FileStream(tempPath, FileMode.Create, FileAccess.Write);
            fs.Write(listByte, 0, listByte.Length);
            fs.Close();
        }
        /// <summary>
        /// Writes the LANGUAGE resource text to tempIniPath using Encoding.Default, the platform's
        /// default encoding. Every GetIniData call reads this copy, so it must be written before
        /// any text is loaded.
        /// </summary>
        public static void CreateIniTempFile()
        {
            string str = TortaBex.Properties.Resources.LANGUAGE;
            CreateTempFile(System.Text.Encoding.Default.GetBytes(str), tempIniPath);
           
        }
        /// <summary>
        /// Each call creates a new IniOperate on the temp copy. The section names used in this file
        /// are SimpleChinese and English.
        /// </summary>
        public static string GetIniData(string language,string key)
        {
            IniOperate iniDta = new IniOperate(tempIniPath);
            return iniDta.IniReadValue(language, key);
        }

        /// <summary>
        /// Loads the texts that do not depend on the device state: the two buttons, the up-to-date
        /// notice and the four notice blocks.
        /// </summary>
        public void GetIniFile(LANGUAGE lan)
        {
            string sec = "";
            if (lan == LANGUAGE.CN)
            {
                sec = "SimpleChinese";
            }
            else if(lan == LANGUAGE.EN)
            {
                sec = "English";
            }

            Btn_Update.Content = GetIniData(sec, "BtnUpdate");
            Btn_Close.Content = GetIniData(sec, "BtnCancel1");
            Labe_NoUpdateNotice.Content = GetIniData(sec, "VersionCompareView");
            Tbk_Notice1.Text = GetIniData(sec, "Notice1");
            Tbk_Notice2.Text = GetIniData(sec, "Notice2");
            Tbk_Notice3.Text = GetIniData(sec, "Notice3");
            Tbk_Notice4.Text = GetIniData(sec, "Notice4");
        }

        /// <summary>
        /// Font size of the four notice blocks: 15 for Chinese and 14 for English.
        /// </summary>
        public void noticeFontSet()
        {
            if (language == LANGUAGE.CN)
            {
                TBKFontSet(Tbk_Notice1, "Microsoft YaHei", 15, "normal");
                TBKFontSet(Tbk_Notice2, "Microsoft YaHei", 15, "normal");
                TBKFontSet(Tbk_Notice3, "Microsoft YaHei", 15, "normal");
                TBKFontSet(Tbk_Notice4, "Microsoft YaHei", 15, "normal");
            }
            else if (language == LANGUAGE.EN)
            {
                TBKFontSet(Tbk_Notice1, "Microsoft YaHei", 14, "normal");
                TBKFontSet(Tbk_Notice2, "Microsoft YaHei", 14, "normal");
                TBKFontSet(Tbk_Notice3, "Microsoft YaHei", 14, "normal");
                TBKFontSet(Tbk_Notice4, "Microsoft YaHei", 14, "normal");
            }
        }

        /// <summary>
        /// Uses the same weight matching as FontSet. It is needed because TextBlock is not a
        /// Control.
        /// </summary>
        public void TBKFontSet(TextBlock textBlock, string fontName, double fontSize, string fontWeight)
        {
            textBlock.FontFamily = new FontFamily(fontName);
            textBlock.FontSize = fontSize;
            fontWeight = fontWeight.ToUpper();
            if (fontWeight.Contains("NORMAL"))
            {
                textBlock.FontWeight = FontWeights.Normal;
            }
            else if (fontWeight.Contains("BOLD"))
            {
                textBlock.FontWeight = FontWeights.Bold;
            }
        }

        /// <summary>
        /// Shows the connected view, from FindDeice and from Btn_Update_Click when several devices
        /// are found. When needUpdate is false, the button ends up disabled and the up-to-date
        /// notice is shown; otherwise the button stays enabled. The version labels combine the ini
        /// prefixes with NowVerNum and NewVerNum, so those must be set first.
        /// </summary>
        public void DeviceBhave(string devicename, bool needUpdate)
        {
            Btn_Update.IsEnabled = true;
            Tbk_NoDevNotice.Visibility = Visibility.Hidden;
            Label_NewVer.Visibility = Visibility.Visible;
            Label_NowVer.Visibility = Visibility.Visible;
            Label_Percent.Visibility = Visibility.Hidden;
            Label_UpdatedNotcie.Visibility = Visibility.Hidden;
            Label_UpdateStates.Visibility = Visibility.Hidden;
            Progress.Visibility = Visibility.Hidden;

            if (!needUpdate)
            {
                ImageBrush imageB = new ImageBrush();
                imageB.ImageSource = new BitmapImage(new Uri("pack://application:,,,/TortaBex;component/Resources/DeviceConnectedNoUp.bmp"));
                imageB.Stretch = Stretch.Fill;
                Image_DevStates.Source = imageB.ImageSource;
                // Pure green marks a connected device, whether or not an update is needed.
                Label_DevStates.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(0, 255, 0));
                Label_DevStates.Margin = new Thickness(0, 13, 0, 0);
                Labe_NoUpdateNotice.Visibility = Visibility.Visible;
                Btn_Update.IsEnabled = false;
            }
            else
            {
                ImageBrush imageB = new ImageBrush();
                imageB.ImageSource = new BitmapImage(new Uri("pack://application:,,,/TortaBex;component/Resources/DeviceConnected.bmp"));
                imageB.Stretch = Stretch.Fill;
                Image_DevStates.Source = imageB.ImageSource;
                Labe_NoUpdateNotice.Visibility = Visibility.Hidden;
                Label_DevStates.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(0, 255, 0));
                Btn_Update.IsEnabled = true;
            }
            if(language == LANGUAGE.CN)
            {
                Label_DevStates.Content = GetIniData("SimpleChinese", "DeviceConnected");
                Labe_NoUpdateNotice.Content = GetIniData("SimpleChinese", "VersionCompareView");
                Label_NowVer.Content = GetIniData("SimpleChinese", "NowVersion") + NowVerNum;
                Label_NewVer.Content = GetIniData("SimpleChinese", "NewVersion") + NewVerNum;
                FontSet(Label_NowVer, "SimHei", 14, "normal");
                FontSet(Label_NewVer, "SimHei", 14, "normal");
                FontSet(Label_DevStates, "SimHei", 20, "bold");
                FontSet(Labe_NoUpdateNotice, "SimHei", 14, "normal");
                Labe_NoUpdateNotice.Margin = new Thickness(0, -10, 0, 0);
            }
            else if(language == LANGUAGE.EN)
            {
                Label_DevStates.Content = GetIniData("English", "DeviceConnected");
                Labe_NoUpdateNotice.Content = GetIniData("English", "VersionCompareView");
                Label_NowVer.Content = GetIniData("English", "NowVersion") + NowVerNum;
                Label_NewVer.Content = GetIniData("English", "NewVersion") + NewVerNum;
                FontSet(Label_DevStates, "Microsoft YaHei", 17, "BOLD");
                FontSet(Label_NowVer, "Microsoft YaHei", 13, "NOAMAL");
                FontSet(Label_NewVer, "Microsoft YaHei", 13, "NOAMAL");
                FontSet(Labe_NoUpdateNotice, "Microsoft YaHei", 13, "normal");
                Labe_NoUpdateNotice.Margin = new Thickness(-5, -10, 0, 0);
            }
        }

        /// <summary>
        /// Registers wpfHwnd for HID interface notifications, which then arrive in WndProc as
        /// WM_DEVICECHANGE. This must run after wpfHwnd is set.
        /// </summary>
        public void RegisterUsbEvents()
        {
            h_Notification = Win32Usb.RegisterForUsbEvents(wpfHwnd, Win32Usb.HIDGuid);
        }

        public void UnregisterUsbEvents()
        {
            Win32Usb.UnregisterForUsbEvents(h_Notification);
        }

        /// <summary>
        /// Full disconnected view. It clears both update flags, disables the button, hides the
        /// versions and progress, and shows the red status text, the no-device notice and a picture
        /// chosen by theme.
        /// </summary>
        public void DeviceRemovedSet()
        {
            bUpdated = false;
            bUpdating = false;
            Btn_Update.IsEnabled = false;
            Label_NewVer.Visibility = Visibility.Hidden;
            Label_NowVer.Visibility = Visibility.Hidden;
            Label_Percent.Visibility = Visibility.Hidden;
            Label_UpdatedNotcie.Visibility = Visibility.Hidden;
            Label_UpdateStates.Visibility = Visibility.Hidden;
            Labe_NoUpdateNotice.Visibility = Visibility.Hidden;
            Progress.Visibility = Visibility.Hidden;

            Label_DevStates.Visibility = Visibility.Visible;
            Image_DevStates.Visibility = Visibility.Visible;
            Label_DevStates.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 0, 0));
            Label_DevStates.Margin = new Thickness(5, 25, 0, 0);
            Label_NoDevNotice.Visibility = Visibility.Visible;
            Tbk_NoDevNotice.Visibility = Visibility.Visible;

            ImageBrush imageB = new ImageBrush();

            // Lanberio uses one picture. Every other theme value, including out-of-range ones,
            // uses the Wrangler picture.
            if (theme == AppTheme.Lanberio)
            {
                imageB.ImageSource = new BitmapImage(new Uri("pack://application:,,,/TortaBex;component/Resources/DeviceDisconnected.bmp"));
            }
            else
            {
                imageB.ImageSource = new BitmapImage(new Uri("pack://application:,,,/TortaBex;component/Resources/DeviceDisconnected_W.bmp"));
            }
            imageB.Stretch = Stretch.Fill;
            Image_DevStates.Source = imageB.ImageSource;
            if (language == LANGUAGE.CN)
            {
                Label_DevStates.Content = GetIniData("SimpleChinese", "DeviceDisconnected");
                Tbk_NoDevNotice.Text = GetIniData("SimpleChinese", "DeviceDisconnectedNotice");
                TBKFontSet(Tbk_NoDevNotice, "SimHei", 14, "normal");
            }
            else if(language == LANGUAGE.EN)
            {
                Label_DevStates.Content = GetIniData("English", "DeviceDisconnected");
                Tbk_NoDevNotice.Text = GetIniData("English", "DeviceDisconnectedNotice");
                TBKFontSet(Tbk_NoDevNotice, "Microsoft YaHei", 12, "normal");
            }
        }

        /// <summary>
        /// Connected view used by WndProc when a device arrives. Like DeviceBhave, it enables the
        /// button only when needUpdate is true, and it also resets the close button text that
        /// UpdatedControllorSet changes.
        /// </summary>
        public void DeviceConnectedSet(bool needUpdate)
        {
            bUpdated = false;
            bUpdated = false;
            Label_DevStates.Visibility = Visibility.Visible;
            Label_NewVer.Visibility = Visibility.Visible;
            Label_NowVer.Visibility = Visibility.Visible;
            Image_DevStates.Visibility = Visibility.Visible;
            Label_NoDevNotice.Visibility = Visibility.Hidden;
            Progress.Visibility = Visibility.Hidden;
            Label_Percent.Visibility = Visibility.Hidden;
            if (!needUpdate)
            {
                ImageBrush imageB = new ImageBrush();
                imageB.ImageSource = new BitmapImage(new Uri("pack://application:,,,/TortaBex;component/Resources/DeviceConnectedNoUp.bmp"));
                imageB.Stretch = Stretch.Fill;
                Image_DevStates.Source = imageB.ImageSource;
                Label_DevStates.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(0, 255, 0));
                Labe_NoUpdateNotice.Visibility = Visibility.Visible;
                Btn_Update.IsEnabled = false;
            }
            else
            {
                ImageBrush imageB = new ImageBrush();
                imageB.ImageSource = new BitmapImage(new Uri("pack://application:,,,/TortaBex;component/Resources/DeviceConnected.bmp"));
                imageB.Stretch = Stretch.Fill;
                Image_DevStates.Source = imageB.ImageSource;
                Label_DevStates.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(0, 255, 0));
                Labe_NoUpdateNotice.Visibility = Visibility.Hidden;
                Btn_Update.IsEnabled = true;
            }
            if (language == LANGUAGE.CN)
            {
                Label_DevStates.Content = GetIniData("SimpleChinese", "DeviceConnected");
                Label_NewVer.Content = GetIniData("SimpleChinese", "NewVersion") + NewVerNum;
                Label_NowVer.Content = GetIniData("SimpleChinese", "NowVersion") + NowVerNum;
                FontSet(Label_NowVer, "SimHei", 14, "normal");
                FontSet(Label_NewVer, "SimHei", 14, "normal");
                FontSet(Labe_NoUpdateNotice, "SimHei", 14, "normal");
                Labe_NoUpdateNotice.Margin = new Thickness(0, -10, 0, 0);
                FontSet(Label_DevStates, "SimHei", 20, "bold");
                Btn_Close.Content = GetIniData("SimpleChinese", "BtnCancel1");
            }
            else if(language == LANGUAGE.EN)
            {
                Label_DevStates.Content = GetIniData("English", "DeviceConnected");
                Label_NewVer.Content = GetIniData("English", "NewVersion") + NewVerNum;
                Label_NowVer.Content = GetIniData("English", "NowVersion") + NowVerNum;
                FontSet(Label_NowVer, "Microsoft YaHei", 13, "normal");
                FontSet(Label_NewVer, "Microsoft YaHei", 13, "normal");
                FontSet(Labe_NoUpdateNotice, "Microsoft YaHei", 13, "normal");
                Labe_NoUpdateNotice.Margin = new Thickness(-5, -10, 0, 0);
                FontSet(Label_DevStates, "Microsoft YaHei", 17, "bold");
                Btn_Close.Content = GetIniData("English", "BtnCancel1");
            }
        }

        /// <summary>
        /// Switches to the progress view and sets bUpdating, so the language handler reloads the
        /// in-progress text.
        /// </summary>
        public void UpdatingControllorSet()
        {
            bUpdated = false;
            bUpdating = true;
            Label_DevStates.Visibility = Visibility.Hidden;
            Label_NewVer.Visibility = Visibility.Hidden;
            Label_NowVer.Visibility = Visibility.Hidden;
            Label_NoDevNotice.Visibility = Visibility.Hidden;
            Image_DevStates.Visibility = Visibility.Hidden;
            Progress.Visibility = Visibility.Visible;
            Label_Percent.Visibility = Visibility.Visible;
            Labe_NoUpdateNotice.Visibility = Visibility.Hidden;
            Label_UpdatedNotcie.Visibility = Visibility.Hidden;
            Label_UpdateStates.Visibility = Visibility.Visible;
            Btn_Update.IsEnabled = false;

            if (language == LANGUAGE.CN)
            {
                Label_UpdateStates.Content = GetIniData("SimpleChinese", "UpdateNotice1");
                FontSet(Label_UpdateStates, "SimHei", 14, "normal");
            }
            else if(language == LANGUAGE.EN)
            {

                Label_UpdateStates.Content = GetIniData("English", "UpdateNotice1");
                FontSet(Label_UpdateStates, "Microsoft YaHei", 14, "normal");
            }
        }

        /// <summary>
        /// Sets the progress bar on the UI thread. When called from UpgradeDataHandler, which
        /// already runs there, Invoke runs the delegate at once.
        /// </summary>
        void UpdateProStep(int step)
        {
            this.Dispatcher.Invoke(new UpdateProDel(s =>
            {
                Progress.Value = s;
            }), new object[] { step });
        }

        /// <summary>
        /// Finished view. It clears bUpdating, sets bUpdated, shows the completion notice, reuses
        /// Label_UpdateStates for the completion text and switches the close button to BtnCancel2.
        /// The progress bar and percent keep their last values.
        /// </summary>
        public void UpdatedControllorSet()
        {
            bUpdating = false;
            bUpdated = true;
            Label_UpdatedNotcie.Visibility = Visibility.Visible;
            Label_NewVer.Visibility = Visibility.Hidden;
            Label_NowVer.Visibility = Visibility.Hidden;
            Labe_NoUpdateNotice.Visibility = Visibility.Hidden;
            Btn_Update.IsEnabled = false;
            ImageBrush imageB = new ImageBrush();
            if (language == LANGUAGE.CN)
            {
                Label_UpdatedNotcie.Content = GetIniData("SimpleChinese", "UpdateVersionCom");
                Label_UpdateStates.Content = GetIniData("SimpleChinese", "UpdateNotice2");
                FontSet(Label_UpdatedNotcie, "SimHei", 14, "normal");
                Btn_Close.Content = GetIniData("SimpleChinese", "BtnCancel2");
            }
            else if(language == LANGUAGE.EN)
            {
                Label_UpdatedNotcie.Content = GetIniData("English", "UpdateVersionCom");
                Label_UpdateStates.Content = GetIniData("English", "UpdateNotice2");
                FontSet(Label_UpdatedNotcie, "Microsoft YaHei", 14, "normal");
                Btn_Close.Content = GetIniData("English", "BtnCancel2");
            }
        }

        /// <summary>
        /// Reloads every visible text in the chosen language from the ini copy, and uses the static
        /// flags to pick the right status texts. When no device is connected, the title shows only
        /// TitleText, without the device name.
        /// </summary>
        private void ComBox_Language_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int index = ComBox_Language.SelectedIndex;
            string str = ComBox_Language.SelectedItem.ToString();
            // Upper-casing only matters for ENGLISH; the Chinese text is unchanged by it.
            str = str.ToUpper();
            if (str.Contains("简体中文"))
            {
                language = LANGUAGE.CN;
                GetIniFile(language);
                FontSet(Label_DevStates, "SimHei", 20, "BOLD");

                if (bConnected)
                {
                    Label_DevStates.Content = GetIniData("SimpleChinese", "DeviceConnected");
                    Label_Devname.Content = $"{cmdInfo.DeviceName.Replace("_", " ")} {GetIniData("SimpleChinese", "TitleText")}";
                }
                else
                {
                    Label_DevStates.Content = GetIniData("SimpleChinese", "DeviceDisconnected");
                    Label_Devname.Content = $"{GetIniData("SimpleChinese", "TitleText")}";
                }
                // NowVerNum and NewVerNum are null before any device is read, and concatenating
                // null leaves just the prefix.
                Label_NowVer.Content = GetIniData("SimpleChinese", "NowVersion") + NowVerNum;
                Label_NewVer.Content = GetIniData("SimpleChinese", "NewVersion") + NewVerNum;

                Tbk_NoDevNotice.Text = GetIniData("SimpleChinese", "DeviceDisconnectedNotice");
                TBKFontSet(Tbk_NoDevNotice, "SimHei", 14, "normal");
                FontSet(Label_NowVer, "SimHei", 14, "normal");
                FontSet(Label_NewVer, "SimHei", 14, "normal");
                FontSet(Labe_NoUpdateNotice, "SimHei", 14, "normal");
                Labe_NoUpdateNotice.Margin = new Thickness(0, -10, 0, 0);
                Labe_NoUpdateNotice.Content = GetIniData("SimpleChinese", "VersionCompareView");
              
                // After a finished flash, the completion notice and status text are reloaded in
                // the new language.
                if (bUpdated)
                {
                    Label_UpdatedNotcie.Content = GetIniData("SimpleChinese", "UpdateVersionCom");
                    Label_UpdateStates.Content = GetIniData("SimpleChinese", "UpdateNotice2");
                    FontSet(Label_UpdateStates, "SimHei", 14, "normal");
                }
                // While flashing, the status line shows the in-progress text again.
                if (bUpdating)
                {
                    Label_UpdateStates.Content = GetIniData("SimpleChinese", "UpdateNotice1");
                }
        
                FontSet(Btn_Update, "SimHei", 15, "normal");
                FontSet(Btn_Close, "SimHei", 15, "normal");
            }
            else if (str.Contains("ENGLISH"))
            {
                language = LANGUAGE.EN;
                GetIniFile(language);
                FontSet(Label_DevStates, "Microsoft YaHei", 17, "BOLD");

                if (bConnected)
                {
                    Label_DevStates.Content = GetIniData("English", "DeviceConnected");
                    Label_Devname.Content =  $"{cmdInfo.DeviceName.Replace("_", " ")} {GetIniData("English", "TitleText") }";
                }
                else
                {
                    Label_DevStates.Content = GetIniData("English", "DeviceDisconnected");
                    Label_Devname.Content = $"{GetIniData("English", "TitleText")}";
                }
                Label_NowVer.Content = GetIniData("English", "NowVersion") + NowVerNum ;
                Label_NewVer.Content = GetIniData("English", "NewVersion") + NewVerNum;

                Tbk_NoDevNotice.Text = GetIniData("English", "DeviceDisconnectedNotice");
                TBKFontSet(Tbk_NoDevNotice, "Microsoft YaHei", 12, "normal");

                
                FontSet(Label_DevStates, "Microsoft YaHei", 17, "BOLD");
                FontSet(Label_NowVer, "Microsoft YaHei", 13, "NOAMAL");
                FontSet(Label_NewVer, "Microsoft YaHei", 13, "NOAMAL");
                FontSet(Labe_NoUpdateNotice, "Microsoft YaHei", 13, "normal");
                Labe_NoUpdateNotice.Margin = new Thickness(-5, -10, 0, 0);
                Labe_NoUpdateNotice.Content = GetIniData("English", "VersionCompareView");
                if (bUpdated)
                {
                    Label_UpdatedNotcie.Content = GetIniData("English", "UpdateVersionCom");
                    Label_UpdateStates.Content = GetIniData("English", "UpdateNotice2");
                    FontSet(Label_UpdateStates, "Microsoft YaHei", 14, "normal");
                    Labe_NoUpdateNotice.Visibility = Visibility.Hidden;
                }
                if(bUpdating)
                {
                    Label_UpdateStates.Content = GetIniData("English", "UpdateNotice1");
                }
                // Button fonts differ by language: SimHei 15 for Chinese and Microsoft YaHei 14
                // for English.
                FontSet(Btn_Update, "Microsoft YaHei", 14, "normal");
                FontSet(Btn_Close, "Microsoft YaHei", 14, "normal");
            }

        }
    }
}
