/*
 * Runs the main window of a device configuration program. ShowSplash shows a splash, builds the
 * window's pages from a helper thread and then starts LED effects, battery polling and device
 * monitoring. Each device gets a list of pages whose positions match the navigation buttons, and
 * LoadCurrentPage swaps them in frameMain. WndProc receives raw HID reports, keyboard and mouse
 * strokes passed by WM_COPYDATA, device arrival and removal, power and session messages and the
 * program's own UM_ messages. It sends each one to a handler that updates the device's profile and
 * raises the matching static delegate. A background thread drains QueueHyOHIDPhyModeChanged under
 * HyLock and applies only the newest physical-mode change on the UI thread.
 */
using CaldeLor.Dialogs;
using CaldeLor.Pages;
using CaldeLor.Pages.Settings;
using BelteTor;
using LangLibrary;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Messaging;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using ToolLibrary;
using UiLibrary;
using Application = System.Windows.Application;
using ContextMenu = System.Windows.Controls.ContextMenu;
using MenuItem = System.Windows.Controls.MenuItem;
using MessageBox = System.Windows.MessageBox;
using System.Windows.Forms;

namespace CaldeLor
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : WindowEx
    {
            #region 定义变量
            /// <summary>
            /// Created by the first InitialTray call and reused on later calls; LanguageChanged
            /// skips the tray texts while it is still null.
            /// </summary>
            private NotifyIcon _notifyIcon = null;
            /// <summary>
            /// Replaced whenever the device set changes (UpdateDeviceStatus, HyPhysicModeWorker);
            /// LoadCurrentPage navigates to whichever instance this field holds at that moment.
            /// </summary>
            public PageHome HomePage = null;
            /// <summary>
            /// Target of PageIndex.Settings in LoadCurrentPage; built in InitDialog with the
            /// current device, which may be null, and rebuilt by HyPhysicModeWorker.
            /// </summary>
            public PageSettings SettingsPage = null;
            public WndWait _wndWait = null;
            /// <summary>
            /// Non-null while the focus mask overlay is open, and the mouse and keyboard procs use
            /// it as a mode switch. While it is set, only functions 211 and 4 reach DataSource,
            /// wheel input resizes the mask, and other keys call Exit on it and reset the field to
            /// null.
            /// </summary>
            private FocusMaskDlg _winFocusMask = null;
            private bool _isFocusOn = false;
            /// <summary>
            /// Recomputed by device checks, device switches and LoadCurrentPage, which sets it from
            /// whether the device it is given is null; it therefore follows the last page that was
            /// loaded.
            /// </summary>
            public bool IsDeviceReady = false;
            /// <summary>
            /// Set through SetUpdateStatus. While true, LED effects are not restarted and a request
            /// to start battery polling stops it instead.
            /// </summary>
            private bool _isUpdating = false;
            /// <summary>
            /// Counts consecutive low-level discharge reports in BatteryCallback. The warning
            /// appears when it passes 3, that is on the fourth report in a row, and any other
            /// report sets it back to 0.
            /// </summary>
            private int _IgnoreTime = 0;
            /// <summary>
            /// Set after every supported keyboard stroke: true only when the mapped key was
            /// LControlKey and the stroke returned 1. A following NumLock stroke that maps to no
            /// key then returns the same 1 (see the end of SupportKeyboardProc).
            /// </summary>
            private bool _isPauseKey = false;
            /// <summary>
            /// Shared with the fade-out thread that ShowNotification_Completed starts. A new
            /// ShowNotification call with show true sets it, which ends that thread's wait without
            /// fading the strip out.
            /// </summary>
            private bool s_showNotification = false;
            /// <summary>
            /// Same role as s_showNotification, for the battery warning strip and its fade-out
            /// thread.
            /// </summary>
            private bool s_showBatteryWarning = false;
            /// <summary>
            /// Set when closing starts from btnClose or UM_CLOSE_DRIVER, both of which have already
            /// removed the raw-input hook. OnClosing then skips the unhook and its own WaitForSave.
            /// </summary>
            private bool _isShowCloseing = false;
            /// <summary>
            /// Filled on the UI thread by HyNotificationProc and drained by the thread started in
            /// StartHyOHIDPhysicModeChangedInterc, which applies only the newest entry and clears
            /// the rest.
            /// </summary>
            public Queue<DevicePhysicModeChanged> QueueHyOHIDPhyModeChanged = new Queue<DevicePhysicModeChanged>();
            /// <summary>
            /// Loop condition of the background thread in HyOHIDPhysicModeChangedIntercFunc, which
            /// polls the queue every 50 ms while this is true.
            /// </summary>
            public bool IsModeInterception = true;
        /// <summary>
        /// Guards QueueHyOHIDPhyModeChanged between the enqueue sites in HyNotificationProc and the
        /// draining thread.
        /// </summary>
        private object HyLock = new object();
            
            /// <summary>
            /// Set by InitRawInput once the HWND exists; OnClosing uses it again to unregister
            /// device notifications.
            /// </summary>
            public static IntPtr Handle;
            /// <summary>
            /// Raised with the corrected virtual key, the HID usage id and the stroke flags for
            /// intercepted keyboard strokes, from both the supported and the unsupported keyboard
            /// procs.
            /// </summary>
            public static KbdDataArrivedEvent KbdDataArrived = null;
            /// <summary>
            /// Receives the 24 stroke bytes reinterpreted as MOUSE_INPUT_DATA, from both mouse
            /// procs.
            /// </summary>
            public static MouseDataArrivedEvent MouseDataArrived = null;
            /// <summary>
            /// Like MouseDataArrived, but SupportMouseProc raises it only for strokes that come
            /// from Global.CurrDevice.
            /// </summary>
            public static MouseCalibrateDataArrivedEvent MouseCalibrateDataArrived = null;
            public static DeviceChangedEvent DeviceChanged = null;
            /// <summary>
            /// Raised with (connected, hasUpdate, update). It gets (false, false, false) when the
            /// server connection is disabled or lost, (true, false, false) when no update exists,
            /// and (true, true, answer) after the user answers the update dialog.
            /// </summary>
            public static CheckSwUpdateEvent CheckSwUpdate = null;
            public static FwDownloadEvent FwDownloadCallback = null;
            /// <summary>
            /// Raised with the new stage's X and Y DPI, and at every call site only when the
            /// reporting device is Global.CurrDevice.
            /// </summary>
            public static DeviceDpiChangedEvent DpiChangedNotification = null;
            /// <summary>
            /// Raised with the X and Y report rate bytes, only for the current device. The Jm path
            /// passes 0 for X.
            /// </summary>
            public static ReportRateChangedEvent ReportRateChanged = null;
            public static LcdChangedEvent LcdChanged = null;
            public static SensorMaterialEvent SensorMaterialChanged = null;
            public static LedParamChangedEvent LedEffectChanged = null;
            /// <summary>
            /// Raised with a region id and an effect id. The Hy paths pass region 0x01 for the main
            /// effect and 0x04 for the side LED; the other handlers pass the profile's region id.
            /// </summary>
            public static LedParamChangedEvent LedEffectNotification = null;
            /// <summary>
            /// Raised with a region id and a brightness. The Hy paths use 0x01 and 0x04 like
            /// LedEffectNotification, and BacklitNotificationProc passes the profile's region id.
            /// </summary>
            public static LedParamChangedEvent LedBrightnessChanged = null;
            public static LedParamChangedEvent LedSpeedChanged = null;
            public static LedParamChangedEvent HyDeviceLedReverseChanged = null;
            public static HyDeviceParamChangedEvent HyDeviceTravelModeChanged = null;
            /// <summary>
            /// Raised with the status and brightness bytes of an LCD switch report, for any device
            /// that has an LCD and the switch, not only the current one.
            /// </summary>
            public static LcdStatusChangedEvent LcdStatusChanged = null;
            /// <summary>
            /// Receives the 3-bit report-rate index taken from byte 4 of a HyOHID change report.
            /// </summary>
            public static HyOHIDReportRateSwitch HyOHIDReportRateChanged = null;
            /// <summary>
            /// Raised from MainWindow_SizeChanged whenever the window becomes minimized, whether by
            /// btnMin's animation or by the system.
            /// </summary>
            public static MainwindowMiniSizeEvent MainWindowSizeMiniChanged = null;
            /// <summary>
            /// Receives the key ids carried by a TgDevice calibration report (see
            /// TravelCalibrationNotification).
            /// </summary>
            public static TgTravelCalibrationEvent TgTravelCalibrationInput = null;
            public static ClearTravelCalibrationColorEvent ClearTravelCalibrationColor = null;
            /// <summary>
            /// MainWindow_Loaded attaches this window's ShowNotification to it, and
            /// MainWindow_Unloaded removes it again.
            /// </summary>
            public static ShowNoticationEvent ShowNotication = null;
            #endregion 定义变量

            #region 定义消息返回类型

            public delegate IntPtr KbdDataArrivedEvent(int vk, int usageId, ushort flags);
            public delegate IntPtr MouseDataArrivedEvent(MOUSE_INPUT_DATA data);
            public delegate IntPtr MouseCalibrateDataArrivedEvent(MOUSE_INPUT_DATA data);
            public delegate void DeviceChangedEvent();
            public delegate void CheckSwUpdateEvent(bool connected,bool hasUpdate, bool update);
            public delegate void FwDownloadEvent(int id);
            public delegate void DeviceDpiChangedEvent(int dpi, int dpiY);
            public delegate void ReportRateChangedEvent(byte dpi,byte dpiY);
            public delegate void LcdChangedEvent(byte activeId);
            public delegate void SensorMaterialEvent(byte glassFlag);
            public delegate bool LedParamChangedEvent(byte regionId, byte papram);
            public delegate void HyDeviceParamChangedEvent(byte param);
            public delegate void LcdStatusChangedEvent(byte status, byte bright);
            public delegate void HyOHIDReportRateSwitch(byte rate);
            public delegate void MainwindowMiniSizeEvent();
            public delegate void TgTravelCalibrationEvent(byte[] keyIds);
            public delegate void ClearTravelCalibrationColorEvent();
            /// <summary>
            /// Same defaults as ShowNotification, which returns at once for WaitForSave, so a call
            /// made with the default id shows nothing.
            /// </summary>
            public delegate void ShowNoticationEvent(string note, bool show, NotificationIndex ntfId = NotificationIndex.WaitForSave, double time = 1000);

            #endregion 定义消息返回类型

            #region 数据结构
            /// <summary>
            /// What DataSource.ParseRawInputHidData makes of a WM_INPUT report; WndProc
            /// dispatches on it.
            /// </summary>
            private enum HidDataType : int
            {
                Debug = -1,
                None = 0,
                Vendor = 1,
                Notification = 2,
                JmNotification = 3,
                HyNotification = 4,
                AlexsaNotification = 5,
                KeyBoardInputData = 6,
                MouseInputData = 7,
                HyOHIDNotification = 8,
                QfNotification = 9,
            }

            /// <summary>
            /// One queued physical-mode change. ModeIndex is the byte value of the device's new
            /// DeviceMode and is matched against 0, 1 and 2 in HyPhysicModeWorker; where this class
            /// creates one, Flag is 0.
            /// </summary>
            public struct DevicePhysicModeChanged
            {
                public byte ModeIndex;
                public byte Flag;
                public DeviceBase Device;

                public DevicePhysicModeChanged(byte modeIndex, byte flag, DeviceBase device)
                {
                    ModeIndex = modeIndex;
                    Flag = flag;
                    Device = device;
                }
            }

            /// <summary>
            /// Layout of the UM_LAST_SW_VER WM_COPYDATA payload. It is declared unsafe for its
            /// fixed 256-byte buffer, which sits inline, so Marshal.PtrToStructure reads the whole
            /// block and WndProc copies Data out through its address.
            /// </summary>
            public unsafe struct VersionInfo
            {
                public int SwVersion;
                public int SwVersionEx;
                public fixed byte Data[256];
            }
            #endregion 数据结构

            /// <summary>
            /// Wires the lifecycle, frame and drag handlers before ShowSplash. ShowSplash blocks in
            /// splash.ShowDialog until the helper thread has run InitDialog and shown the window,
            /// so the constructor returns only after the UI is built.
            /// </summary>
            public MainWindow()
            {
                InitializeComponent();

                SourceInitialized += MainWindow_SourceInitialized;
                Loaded += MainWindow_Loaded;
                Unloaded += MainWindow_Unloaded;
                ContentRendered += MainWindow_ContentRendered;
                Deactivated += MainWindow_Deactivated;
                SizeChanged += MainWindow_SizeChanged;
                PreviewKeyDown += MainWindow_PreviewKeyDown;
                frameMain.Navigating += FrameMain_Navigating;
                frameMain.ContentRendered += FrameMain_ContentRendered;
                gdSystemBtnArea.MouseLeftButtonDown += WindowDragArea_MouseDown;
                gdBannerArea.MouseLeftButtonDown += WindowDragArea_MouseDown;

                ShowSplash();
            }

        /// <summary>
        /// Marks Tab as handled, including when it arrives as a system key with Alt held, so Tab
        /// does not move keyboard focus between controls.
        /// </summary>
        void MainWindow_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (((e.Key == System.Windows.Input.Key.System) ? e.SystemKey : e.Key) == System.Windows.Input.Key.Tab)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Turns any maximize into a normal-state window that fills the work area, the same size
        /// btnMax_Click sets. btnMax_Click decides by size, not by WindowState, so its restore
        /// branch still applies afterwards.
        /// </summary>
        void MainWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (WindowState == WindowState.Maximized)
            {
                WindowState = WindowState.Normal;
                var workingArea = SystemParameters.WorkArea;
                Left = 0;
                Top = 0;
                Width = workingArea.Width;
                Height = workingArea.Height;

                btnMax.SetResourceReference(ImageButton.NormalImageProperty, "Theme.System.NormalSize");
                btnMax.SetResourceReference(ImageButtonBase.TipStringProperty, "LangKey.Restore");
            }
            else if (WindowState == WindowState.Minimized)
            {
                // Reached after MinimizedScaleAnimation_Completed or after a minimize by the
                // system.
                MainWindowSizeMiniChanged?.Invoke();
            }
        }

        /// <summary>
        /// 窗体资源已建立
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void MainWindow_SourceInitialized(object sender, EventArgs e)
        {
            var hwndSource = (HwndSource)PresentationSource.FromVisual(this);
            hwndSource.CompositionTarget.RenderMode = RenderMode.SoftwareOnly;
            // InitRawInput needs the HWND, which exists only from SourceInitialized on; without it
            // no WM_INPUT or device-change messages would reach WndProc.
            this.InitRawInput();
            // Opening scale animation from 0 to 1 over 250 ms; NormalSize_Completed then fixes the
            // 1200x800 size and the centring margin.
            this.ScaleEasingAnimationShow(0.5, 0.5, 0, 1,5,new TimeSpan(0,0,0,0,250), NormalSize_Completed);
            
            // A TgService.temp left in the temp directory is copied over TgService.exe in the app
            // directory, replacing any existing file, and deleted. This happens before
            // Global.StartService runs. The temp directory itself is removed only when it is
            // empty.
            string tempPath= string.Format("{0}\\TgService.temp", Global.TempDirectory);
            if (File.Exists(tempPath))
            {
                string newPath = string.Format("{0}\\TgService.exe", Global.AppDirectory);
                File.Copy(tempPath, newPath, true); 
                File.Delete(tempPath);
            }
            DirectoryInfo di = new DirectoryInfo(Global.TempDirectory);
            if (di.Exists)
            {
                if (di.GetFileSystemInfos().Length == 0)
                {
                    Directory.Delete(Global.TempDirectory);
                }
            }

            // The executing assembly's short name is what StartService receives.
            Global.StartService(System.Reflection.Assembly.GetExecutingAssembly().GetName().Name.ToString());
            // Starts the background thread that drains QueueHyOHIDPhyModeChanged.
            this.StartHyOHIDPhysicModeChangedInterc();
        }

        /// <summary>
        /// Both the system-button area and the banner act as the title bar. DragMove needs the left
        /// button held down, which the MouseLeftButtonDown subscription ensures.
        /// </summary>
        private void WindowDragArea_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        /// <summary>
        /// UI资源已确认加载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void MainWindow_Loaded(object sender, RoutedEventArgs e)      
        {
            // With -min on the command line, the window goes straight to the tray once it has
            // loaded.
            if (Global.CmdLine.Contains("-min"))
            {
                this.InitialTray();
            }
            
            Title = String.Format("CaldeLor");
            // These subscriptions are removed in MainWindow_Unloaded. ShowNotication is static, so
            // until then it keeps a reference to this instance.
            Global.LanguageChanged += LanguageChanged;
            Global.BatteryCallback += BatteryCallback;
            MainWindow.ShowNotication += ShowNotification;    
        }

        /// <summary>
        /// 窗口已关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            Global.LanguageChanged -= LanguageChanged;
            Global.BatteryCallback -= BatteryCallback;
            MainWindow.ShowNotication -= ShowNotification;      
        }

        /// <summary>
        /// Hides the window, then shows the splash modally while a helper thread builds the UI. The
        /// thread only marshals with Dispatcher.Invoke: InitDialog, closing the splash, then
        /// showing and activating this window. All of these run on the UI thread, which meanwhile
        /// pumps inside splash.ShowDialog. When ShowDialog returns the pages exist, so LED effects
        /// and battery polling can start, and device monitoring starts last.
        /// </summary>
        private void ShowSplash()
        {
            DataSource.InitOsdDialog();
            this.Hide();
            Global.CheckDfu();
            
            var splash = new Dialogs.SplashDlg();
            Thread mythread = new Thread(() =>
             {
                 this.Dispatcher.Invoke(new Action(() =>
                 {
                     InitDialog();
                 }));
                 splash.Dispatcher.Invoke(new Action(() =>
                 {
                     splash.CloseWindow();
                 }));

                 this.Dispatcher.Invoke(new Action(() =>
                 {
                     this.Show();
                     this.Activate();
                 }));
             })
            { IsBackground = true};
            mythread.SetApartmentState(ApartmentState.STA);
            mythread.Start();
            splash.ShowDialog();

            // Skipped while an update is flagged through SetUpdateStatus or when InitDialog found
            // no device.
            if (IsDeviceReady && !_isUpdating)
            {
                LedController.StartLedEffect(Global.AllDevices, Global.CurrDevice);
                SetGetBatteryThread(true);
            }

            Global.StartMonitorDevice();
        }

        #region 窗口显示状态已更改
        /// <summary>
        /// 窗口显示状态已更改
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainWindow_ContentRendered(object sender, EventArgs e)
        {

        }

        #endregion 窗口显示状态已更改

        /// <summary>
        /// 语言选择改变事件
        /// </summary>
        private void LanguageChanged()
        {
            // Only the tray texts are refreshed here. They are plain strings, while the button
            // tooltips use resource references, so they must be read again on each language
            // change.
            if (_notifyIcon != null)
            {
                _notifyIcon.BalloonTipText = LangLibrary.Language.GetText(LangKey.NotifyString);
                _notifyIcon.Text = String.Format("LANBERIO {0}",LangLibrary.Language.GetText(LangKey.Tray));
            }
        }

        /// <summary>
        /// Closes the tray context menu when the window loses activation. notifyIcon_MouseClick
        /// activates the main window when it opens the menu, so a click elsewhere dismisses it.
        /// </summary>
        private void MainWindow_Deactivated(object sender, EventArgs e)
        {
            var cm = (ContextMenu)FindResource("NotifyIconMenu");
            if (cm.IsOpen == true)
            {
                cm.IsOpen = false;
            }
        }

        /// <summary>
        /// Cancels Back, Forward and Refresh in frameMain, so only new navigations, such as the
        /// Navigate calls in this class, go through.
        /// </summary>
        private void FrameMain_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            if (e.NavigationMode != NavigationMode.New) 
            {
                e.Cancel = true;
            }
        }

        private void FrameMain_ContentRendered(object sender, EventArgs e)
        {
            var myframe = sender as Frame;
            if (myframe != null)
            {
                var page = myframe.Content as NavigationPage;
                if (page != null)
                {
                    if(IsDeviceReady)
                    {
                        
                    }
                }
            }
        }
        /// <summary>
        /// Runs once on the UI thread from ShowSplash. It styles the four title-bar buttons through
        /// resource references, so theme and language changes apply without code, and checks for
        /// devices. It then builds the home and settings pages, the navigation buttons and, when
        /// there is a current device, the device pages, and opens the home page.
        /// </summary>
        public void InitDialog()
        {

            Global.MainWndHadle = this;
            // 设置居中显示
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.btnSetting.DataContext = Global.updateInfo;
            this.btnSetting.SetResourceReference(OneImageButtonEx.HoverColorProperty, "Theme.Color.SecondBackground");
            this.btnSetting.SetResourceReference(ImageButtonBase.TipBackColorProperty, "Theme.Color.ThirdBackground");
            this.btnSetting.SetResourceReference(ForegroundProperty, "Theme.Color.Foreground");
            // SetResourceReference takes the key returned by GetKeyString, so the tooltip text
            // follows later language changes without this line running again.
            this.btnSetting.SetResourceReference(ImageButtonBase.TipStringProperty, LangLibrary.Language.GetKeyString(LangKey.Setting));

            this.btnMin.SetResourceReference(OneImageButtonEx.HoverColorProperty, "Theme.Color.SecondBackground");
            this.btnMin.SetResourceReference(ImageButtonBase.TipBackColorProperty, "Theme.Color.ThirdBackground");
            this.btnMin.SetResourceReference(ForegroundProperty, "Theme.Color.Foreground");
            this.btnMin.SetResourceReference(ImageButtonBase.TipStringProperty, LangLibrary.Language.GetKeyString(LangKey.PanelMini));

            this.btnMax.SetResourceReference(OneImageButtonEx.HoverColorProperty, "Theme.Color.SecondBackground");
            this.btnMax.SetResourceReference(ImageButtonBase.TipBackColorProperty, "Theme.Color.ThirdBackground");
            this.btnMax.SetResourceReference(ForegroundProperty, "Theme.Color.Foreground");
            this.btnMax.SetResourceReference(ImageButtonBase.TipStringProperty, LangLibrary.Language.GetKeyString(LangKey.PanelMax));

            this.btnClose.SetResourceReference(OneImageButtonEx.HoverColorProperty, "Theme.Color.SecondBackground");
            this.btnClose.SetResourceReference(ImageButtonBase.TipBackColorProperty, "Theme.Color.ThirdBackground");
            this.btnClose.SetResourceReference(ForegroundProperty, "Theme.Color.Foreground");
            this.btnClose.SetResourceReference(ImageButtonBase.TipStringProperty, LangLibrary.Language.GetKeyString(LangKey.PanelClose));

            this.btnRecord.Tag = "/Images/Stop_Record.png";
            // Record-button presses are forwarded to the current device's macro page (see the
            // BtnRecord_Preview handlers).
            this.btnRecord.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(this.BtnRecord_PreviewMouseLeftButtonDown);
            this.btnRecord.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(this.BtnRecord_PreviewMouseLeftButtonUp);

            // 设备连接
            IsDeviceReady = (Global.CheckDevice() > 0);
            this.HomePage = new PageHome(this, IsDeviceReady);
            // Global.CurrDevice may be null here when no device was found; the settings page is
            // built either way.
            this.SettingsPage= new PageSettings(this, Global.CurrDevice);
            CreateNavigateButton();
            // CreateSubPage builds pages for every usable device in Global.AllDevices, not only
            // the current one, so it runs only when at least a current device exists.
            if (Global.CurrDevice != null)
            {
                
                CreateSubPage();
            }
            // SetCurrentPage also calls LoadCurrentPage, which recomputes IsDeviceReady from
            // whether CurrDevice is null.
            SetCurrentPage(PageIndex.Home,Global.CurrDevice);
            LanguageChanged();
        }

        /// <summary>
        /// Clears spNavigate and adds one button per page slot, IDs 0 to 15. The ID is used as a
        /// PageIndex to index NavigationPage.PageStringKey, the theme image keys and each device's
        /// ObscPages, so the button order must match the slot order CreateSubPage fills ObscPages
        /// in.
        /// </summary>
        public void CreateNavigateButton()
        {
            this.spNavigate.Children.Clear();
            for (int i = 0; i < 16; i++)
            {
                ImageRadioButton btnRadio = null;
                if (i == 16)
                {
                    btnRadio = new ImageTipRadioButton();
                    btnRadio.DataContext = Global.updateInfo;
                }
                else
                {
                    btnRadio = new ImageRadioButton();
                }
                btnRadio.ID = i;
                btnRadio.Width = 56;
                btnRadio.Height = 56;
                btnRadio.SetResourceReference(BackgroundProperty, "Theme.Color.ThirdBackground");
                btnRadio.SetResourceReference(ForegroundProperty, "Theme.Color.Foreground");
                // NavigationPage.PageStringKey needs an entry for each of the 16 slots.
                btnRadio.SetResourceReference(ImageRadioButtonBase.TipStringProperty, LangLibrary.Language.GetKeyString(NavigationPage.PageStringKey[i]));
                // (PageIndex)i formats as the enum member's name, giving keys such as
                // Theme.Navigate.<name> and Theme.Navigate.<name>.Pressed; a slot with no named
                // member formats as the bare number.
                btnRadio.SetResourceReference(ImageRadioButton.NormalImageProperty, string.Format("Theme.Navigate.{0}", (PageIndex)i));
                btnRadio.SetResourceReference(ImageRadioButton.HoverImageProperty, string.Format("Theme.Navigate.{0}", (PageIndex)i));
                btnRadio.SetResourceReference(ImageRadioButton.CheckedImageProperty, string.Format("Theme.Navigate.{0}.Pressed", (PageIndex)i));

                // title 鼠标指向时的边框颜色
                btnRadio.SetResourceReference(ImageRadioButtonBase.BorderHoverColorProperty, "Theme.Color.Secondary");
                btnRadio.SetResourceReference(ImageRadioButtonBase.BackCheckedColorProperty, "Theme.Color.Main");
                btnRadio.IsEnabled = true;
                btnRadio.TipVerticalOffset = 16;
                btnRadio.TipPlacement = System.Windows.Controls.Primitives.PlacementMode.Right;
                btnRadio.Margin = new Thickness(0d, 6, 0d, 0d);
                // Checked also fires when SetNavigateButtonStatus or HyPhysicModeWorker set
                // IsChecked from code; the handler tells user clicks apart by focus.
                btnRadio.Checked += (sender, e) => { NavigateRadioButton_Checked(sender, e); };
                this.spNavigate.Children.Add(btnRadio);
            }
        }

        /// <summary>
        /// Loads a page only for a user click: a button checked from code has no focus and is
        /// ignored. The helper thread posts LoadCurrentPage back with Invoke, which waits until
        /// this handler has returned. LoadCurrentPage, unlike SetCurrentPage, leaves the button
        /// visibility as it is.
        /// </summary>
        private void NavigateRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            var radio = sender as ImageRadioButton;
            if (radio != null)
            {
                if(radio.IsFocused)
                {
                    Thread thread = new Thread(() =>
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                            {
                                LoadCurrentPage((PageIndex)radio.ID, Global.CurrDevice);
                            }));
                        
                    });
                    thread.Start();
                }
            } 
        }

        /// <summary>
        /// Checks the button whose ID equals pageId and sets which buttons show. With no usable
        /// device (null, driver functions unsupported, or inactive) only IDs 0 and 16 stay visible
        /// and IsEnabled is left untouched, so buttons that HyPhysicModeWorker disabled stay
        /// disabled. With a usable device every button is re-enabled first.
        /// </summary>
        private void SetNavigateButtonStatus(PageIndex pageId, DeviceBase device)
        {
            if (device == null || device.IsSupportDriverFunc == false|| device.IsActive==false)
            {
                foreach (ImageRadioButton btn in this.spNavigate.Children)
                {
                    btn.IsChecked = (btn.ID == (int)pageId);
                    btn.Visibility = (btn.ID == 0 || btn.ID == 16) ? Visibility.Visible : Visibility.Collapsed;
                } 
            }
            else
            {
                foreach (ImageRadioButton btn in this.spNavigate.Children)
                {
                    btn.IsEnabled = true;
                    btn.IsChecked = (btn.ID == (int)pageId);
                    if (device.ObscPages.Count > 0)
                    {
                        // A slot shows when the device has a page at that index; a null entry
                        // hides its button. This indexes ObscPages by button ID, so the list needs
                        // an entry for every button.
                        btn.Visibility = (btn.ID == 0 || btn.ID == 16 || device.ObscPages[btn.ID] != null) ? Visibility.Visible : Visibility.Collapsed;
                    }
                    else
                    {
                        btn.Visibility = (btn.ID == 0 || btn.ID == 16) ? Visibility.Visible : Visibility.Collapsed;
                    }
                }
            }
            
        }
        /// <summary>
        /// Builds the page list of every device in Global.AllDevices that supports driver
        /// functions, is active and has no pages yet. Devices that already have pages keep them, so
        /// a later call only adds pages for newcomers. Position in ObscPages is the page slot: a
        /// block that appended no entry, or two, would move every later page onto the wrong
        /// navigation button.
        /// </summary>
        public void CreateSubPage()
        {
            foreach (DeviceBase device in Global.AllDevices)
            {
                 if (device.IsSupportDriverFunc==false|| device.IsActive == false || device.ObscPages.Count > 0)
                {
                    continue;
                }
               
                // Slot 0 is the home slot. LoadCurrentPage navigates to HomePage for it and never
                // reads this entry, so it stays null.
                device.ObscPages.Add(null);
                {
                    // Key-travel slot. The page class depends on the device family and on the
                    // travel interfaces it implements; any other device gets null, which hides the
                    // button.
                    if (device is ITravel)
                    {
                        if (device is AlexsaDevice)
                        {
                            device.ObscPages.Add(new PageKeyTravelAlexsa(this, device));
                        }
                        else if (device is HyDevice)
                        {
                            device.ObscPages.Add(new PageStrokeHy(this, device));
                        }
                        else if (device is HyOHIDDevice)
                        {
                            // For HyOHIDDevice the tests nest: IHighPrecisionTravel together with
                            // ITravelAdvance gives PageMainTravel, IHighPrecisionTravel alone
                            // gives PageStrokeHyOHIDV2, and every other HyOHIDDevice gets
                            // PageStrokeHyOHID.
                            if (device is IHighPrecisionTravel)
                            {
                                if (device is ITravelAdvance)
                                {
                                    device.ObscPages.Add(new PageMainTravel(this, device));
                                }
                                else
                                {
                                    device.ObscPages.Add(new PageStrokeHyOHIDV2(this, device));
                                }
                            }
                            else
                            {
                                device.ObscPages.Add(new PageStrokeHyOHID(this, device));
                            }

                        }
                        else if (device is TgDevice)
                        {
                            if (device is ITravelAdvance)
                            {
                                device.ObscPages.Add(new PageMainTravel(this, device));
                            }
                            else
                            {
                                device.ObscPages.Add(new PageTgTravel(this, device));
                            }
                        }
                        else
                        {
                            device.ObscPages.Add(null);
                        }
                    }
                    else
                    {
                        device.ObscPages.Add(null);
                    }
                }
                {
                    // Function slot. The tests run top to bottom, so a device that matches two
                    // families gets the first page listed; TgDevice and CommonDevice share
                    // PageFunctionWelveren.
                    if (device is TgDevice || device is CommonDevice)
                    {
                        device.ObscPages.Add(new PageFunctionWelveren(this, device));
                    }
                    else if (device is JmDevice)
                    {
                        if (device is JmMouse)
                        {
                            device.ObscPages.Add(new PageFunctionJm(this, device));
                        }
                        else if (device is JmKeyboard)
                        {
                            device.ObscPages.Add(new PageFunctionJmKeyboard(this, device));
                        }
                    }
                    else if (device is QfDevice)
                    {
                        device.ObscPages.Add(new PageFunctionQf(this, device));
                    }
                    else if (device is AlexsaDevice)
                    {
                        device.ObscPages.Add(new PageFunctionAlexsa(this, device));
                    }
                    else if (device is LdDevice)
                    {
                        device.ObscPages.Add(new PageFunctionLd(this, device));
                    }
                    else if (device is HyDevice)
                    {
                        device.ObscPages.Add(new PageFunctionHy(this, device));
                    }
                    else if (device is HyOHIDDevice)
                    {
                        device.ObscPages.Add(new PageFunctionHyOHID(this, device));
                    }
                    else
                    {
                        device.ObscPages.Add(null);
                    }
                }

                {
                    // Key-binding slot: a HyDevice or HyOHIDDevice that is ITravel, or a TgDevice
                    // with any of the three ITgTravel interfaces, gets a page.
                    if (device is HyDevice && device is ITravel)
                    {
                        device.ObscPages.Add(new PageKeyBindingHy(this, device));
                    }
                    else if (device is HyOHIDDevice && device is ITravel)
                    {
                        device.ObscPages.Add(new PageKeyBindingHyOHID(this, device));
                    }
                    else if (device is TgDevice && (device is ITgTravel
                        || device is ITgTravelV2
                        || device is ITgTravelV3))
                    {
                        device.ObscPages.Add(new PageKeyBindingMainTg(this, device));
                    }
                    else
                    {
                        device.ObscPages.Add(null);
                    }
                }
               
                // 灵敏度：
                if (device.IsSupportDpi)
                {
                    // DPI slot, filled only for a device that reports IsSupportDpi; a JmDevice
                    // with IJmFPSEsport gets the V2 page.
                    if (device is TgDevice)
                    {
                        device.ObscPages.Add(new PageDpiTg(this, device));
                    }
                    else if (device is JmDevice)
                    {
                        if (device is IJmFPSEsport)
                        {
                            device.ObscPages.Add(new PageDpiJmV2(this, device));
                        }
                        else
                        {
                            device.ObscPages.Add(new PageDpiJm(this, device));
                        }
                    }
                    else if(device is QfDevice)
                    {
                        device.ObscPages.Add(new PageDpiQf(this, device));
                    }
                    else if(device is LdDevice)
                    {
                        device.ObscPages.Add(new PageDpiLd(this, device));
                    }
                }
                else
                {
                    device.ObscPages.Add(null);
                }

                // Sensor-parameter slot, decided by the IJmFPSEsport interface alone, whatever the
                // family.
                if (device is  IJmFPSEsport)
                {
                    device.ObscPages.Add(new Pages.PageSensorParam.PageJmSensorParam(this, device));
                }
                else
                {
                    device.ObscPages.Add(null);
                }

                // 彩灯
                if (device.IsSupportLed)
                {
                    // LED slot. Families without their own page fall through to PageLedWelveren,
                    // where most other slots fall back to null.
                    if (device is AlexsaDevice)
                    {
                        device.ObscPages.Add(new PageLedAlexsa(this, device));
                    }
                    else if (device is JmDevice)
                    {
                        if (device is JmMouse)
                        {
                            device.ObscPages.Add(new PageLedJm(this, device));
                        }
                        else if (device is JmKeyboard)
                        {
                            device.ObscPages.Add(new PageLedJmKeyboard(this, device));
                        }
                    }
                    else if (device is QfDevice)
                    {
                        device.ObscPages.Add(new PageLedQf(this, device));
                    }
                    else if (device is HyDevice)
                    {
                        device.ObscPages.Add(new PageLedHy(this, device));
                    }
                    else if (device is HyOHIDDevice)
                    {
                        device.ObscPages.Add(new PageLedHyOHID(this, device));
                    }
                    else
                    {
                        device.ObscPages.Add(new PageLedWelveren(this, device));
                    }
                }
                else
                {
                    device.ObscPages.Add(null);
                }

                //屏幕
                if (device.HasLcd)
                {
                    // LCD slot: HasLcd is not enough on its own; the device must also be ILcd, or
                    // IJmLcd without IWireless.
                    if (device is ILcd)
                    {
                        device.ObscPages.Add(new PageLcd(this, device));
                    }
                    else if (device is IJmLcd && !(device is IWireless))
                    {
                        device.ObscPages.Add(new PageLcdJm(this, device));
                    }
                    else
                    {
                        device.ObscPages.Add(null);
                    }
                }
                else
                {
                    device.ObscPages.Add(null);
                }

                {
                    // 能量
                    if (device is JmDevice || device is QfDevice)
                    {
                        // Energy slot. A JmMouse gets PageEnergyJmV2 when IsSupportSetSleep is
                        // false and PageEnergyJm when it is true, and a JmKeyboard gets null. In
                        // this list a QfDevice also gets null. A TgDevice gets PageEnergyTg when
                        // it is IBattery with ReportId 0x0A, or when it is ITgKbdBattery.
                        if (device is JmDevice)
                        {
                            var jmDevice = device as JmDevice;
                            if (jmDevice is JmMouse)
                            {
                                if (!((JmDeviceBase)jmDevice).IsSupportSetSleep)
                                {
                                    device.ObscPages.Add(new PageEnergyJmV2(this, device));
                                }
                                else
                                {
                                    device.ObscPages.Add(new PageEnergyJm(this, device));
                                }
                            }
                            else if (jmDevice is JmKeyboard)
                            {
                                device.ObscPages.Add(null);
                            }
                        }
                        else
                        {
                            device.ObscPages.Add(null);
                        }
                    }
                    else if (device is TgDevice && device is IBattery && (((TgDevice)device).ReportId == 0x0A))
                    {
                        device.ObscPages.Add(new PageEnergyTg(this, device));
                    }
                    else if (device is TgDevice && device is ITgKbdBattery)
                    {
                        device.ObscPages.Add(new PageEnergyTg(this, device));
                    }
                    else
                    {
                        device.ObscPages.Add(null);
                    }
                }
                // 宏
                if (device is JmDevice)
                {
                    // Macro slot: every device gets a page here. QfDevice shares PageMacroJm, and
                    // unmatched families get PageMacroWelveren.
                    device.ObscPages.Add(new PageMacroJm(this, device));
                }
                else if (device is QfDevice)
                {
                    device.ObscPages.Add(new PageMacroJm(this, device));
                }
                else if (device is LdDevice)
                {
                    device.ObscPages.Add(new PageMacroLd(this, device));
                }
                else if (device is HyDevice || device is HyOHIDDevice)
                {
                    device.ObscPages.Add(new PageMacroHy(this, device));
                }
                else if (device is AlexsaDevice)
                {
                    device.ObscPages.Add(new PageMacroAlexsa(this, device));
                }
                else
                {
                     device.ObscPages.Add(new PageMacroWelveren(this, device));
                }
                // The slot after the macro slot is never filled in this list, so its button stays
                // hidden.
                device.ObscPages.Add(null);

                // Text
                if (device is HyDevice || device is HyOHIDDevice)
                {
                    // Text slot: HyDevice, HyOHIDDevice and JmKeyboard get null, and every other
                    // device gets PageText.
                    device.ObscPages.Add(null);
                }
                else if (device is JmKeyboard)
                {
                    device.ObscPages.Add(null);
                }
                else
                {
                    device.ObscPages.Add(new PageText(this, device));
                }
               

                // 光敏校正
                if (device.IsSupportSensorCalibrate)
                {
                    // Sensor-calibration slot, filled only for IsSupportSensorCalibrate;
                    // ISensorCalibrateV2 picks the V2 page.
                    if(device is ISensorCalibrateV2)
                    {
                        device.ObscPages.Add(new PageSensorCalibrationV2(this,device));
                    }
                    else
                    {
                        device.ObscPages.Add(new PageSensorCalibration(this,device));
                    }

                }
                else
                {
                    device.ObscPages.Add(null);
                }

                //占位
                device.ObscPages.Add(null);
                // With one entry from each block above, these trailing nulls bring the list to 16
                // entries, indices 0 to 15, one per button made by CreateNavigateButton.
                device.ObscPages.Add(null);
                device.ObscPages.Add(null);
            }
        }
        /// <summary>
        /// Builds the same slot layout for a single device. Unlike the overload above, it does not
        /// test IsSupportDriverFunc, only that the device is active and has no pages yet.
        /// </summary>
        public void CreateSubPage(DeviceBase device)
        {
            if (device.ObscPages.Count == 0 && device.IsActive)
            {
                device.ObscPages.Add(null);
                {
                    if (device is ITravel)
                    {
                        if (device is AlexsaDevice)
                        {
                            device.ObscPages.Add(new PageKeyTravelAlexsa(this, device));
                        }
                        else if (device is HyDevice)
                        {
                            device.ObscPages.Add(new PageStrokeHy(this, device));
                        }
                        else if (device is HyOHIDDevice)
                        {
                            if (device is IHighPrecisionTravel)
                            {
                                if (device is ITravelAdvance)
                                {
                                    device.ObscPages.Add(new PageMainTravel(this, device));
                                }
                                else
                                {
                                    device.ObscPages.Add(new PageStrokeHyOHIDV2(this, device));
                                }
                            }
                            else
                            {
                                device.ObscPages.Add(new PageStrokeHyOHID(this, device));
                            }

                        }
                        else if (device is TgDevice)
                        {
                            if (device is ITravelAdvance)
                            {
                                device.ObscPages.Add(new PageMainTravel(this, device));
                            }
                            else
                            {
                                device.ObscPages.Add(new PageTgTravel(this, device));
                            }
                        }
                        else
                        {
                            device.ObscPages.Add(null);
                        }
                    }
                    else
                    {
                        device.ObscPages.Add(null);
                    }
                }
                {
                    if (device is TgDevice || device is CommonDevice)
                    {
                        device.ObscPages.Add(new PageFunctionWelveren(this, device));
                    }
                    else if (device is JmDevice)
                    {
                        if (device is JmMouse)
                        {
                            device.ObscPages.Add(new PageFunctionJm(this, device));
                        }
                        else if (device is JmKeyboard)
                        {
                            device.ObscPages.Add(new PageFunctionJmKeyboard(this, device));
                        }
                    }
                    else if (device is QfDevice)
                    {
                        device.ObscPages.Add(new PageFunctionQf(this, device));
                    }
                    else if (device is AlexsaDevice)
                    {
                        device.ObscPages.Add(new PageFunctionAlexsa(this, device));
                    }
                    else if (device is LdDevice)
                    {
                        device.ObscPages.Add(new PageFunctionLd(this, device));
                    }
                    else if (device is HyDevice)
                    {
                        device.ObscPages.Add(new PageFunctionHy(this, device));
                    }
                    else if( device is HyOHIDDevice)
                    {
                        device.ObscPages.Add(new PageFunctionHyOHID(this, device));
                    }
                    else
                    {
                        device.ObscPages.Add(null);
                    }
                }

                {
                    if (device is HyDevice && device is ITravel)
                    {
                        device.ObscPages.Add(new PageKeyBindingHy(this, device));
                    }
                    else if(device is HyOHIDDevice && device is ITravel)
                    {
                        device.ObscPages.Add(new PageKeyBindingHyOHID(this, device));
                    }
                    else if (device is TgDevice && (device is ITgTravel
                        || device is ITgTravelV2
                        || device is ITgTravelV3))
                    {
                        device.ObscPages.Add(new PageKeyBindingMainTg(this, device));
                    }
                    else
                    {
                        device.ObscPages.Add(null);
                    }
                }

                // 灵敏度：
                if (device.IsSupportDpi)
                {
                    if (device is TgDevice)
                    {
                        device.ObscPages.Add(new PageDpiTg(this, device));
                    }
                    else if (device is JmDevice)
                    {
                        if (device is IJmFPSEsport)
                        {
                            device.ObscPages.Add(new PageDpiJmV2(this, device));
                        }
                        else
                        {
                            device.ObscPages.Add(new PageDpiJm(this, device));
                        }
                    }
                    else if (device is QfDevice)
                    {
                        device.ObscPages.Add(new PageDpiQf(this, device));
                    }
                    else if (device is LdDevice)
                    {
                        device.ObscPages.Add(new PageDpiLd(this, device));
                    }
                }
                else
                {
                    device.ObscPages.Add(null);
                }

                if (device is IJmFPSEsport)
                {
                    device.ObscPages.Add(new Pages.PageSensorParam.PageJmSensorParam(this, device));             
                }
                else
                {
                    device.ObscPages.Add(null);
                }

                // 彩灯
                if (device.IsSupportLed)
                {
                    if (device is AlexsaDevice)
                    {
                        device.ObscPages.Add(new PageLedAlexsa(this, device));
                    }
                    else if (device is JmDevice)
                    {
                        if (device is JmMouse)
                        {
                            device.ObscPages.Add(new PageLedJm(this, device));
                        }
                        else if (device is JmKeyboard)
                        {
                            device.ObscPages.Add(new PageLedJmKeyboard(this, device));
                        }
                    }
                    else if (device is QfDevice)
                    {
                        device.ObscPages.Add(new PageLedQf(this, device));
                    }
                    else if (device is HyDevice)
                    {
                        device.ObscPages.Add(new PageLedHy(this, device));
                    }
                    else if(device is HyOHIDDevice)
                    {
                        device.ObscPages.Add(new PageLedHyOHID(this, device));
                    }
                    else
                    {
                        device.ObscPages.Add(new PageLedWelveren(this, device));
                    }
                }
                else
                {
                    device.ObscPages.Add(null);
                }

                //屏幕
                if (device.HasLcd)
                {
                    if (device is ILcd)
                    {
                        device.ObscPages.Add(new PageLcd(this, device));
                    }
                    else if (device is IJmLcd && !(device is IWireless))
                    {
                        device.ObscPages.Add(new PageLcdJm(this, device));
                    }
                    else
                    {
                        device.ObscPages.Add(null);
                    }
                }
                else
                {
                    device.ObscPages.Add(null);
                }

               
                    // 能量
                    if (device is JmDevice || device is QfDevice)
                    {
                        // Unlike the list built for all devices, the Jm and Qf branch here
                        // requires IBattery, and a QfDevice with a battery gets PageEnergyJm.
                        if (device is IBattery)
                        {
                            if (device is JmDevice)
                            {
                                var jmDevice = device as JmDevice;
                                if (jmDevice is JmMouse)
                                {
                                    if (!((JmDeviceBase)jmDevice).IsSupportSetSleep)
                                    {
                                        device.ObscPages.Add(new PageEnergyJmV2(this, device));
                                    }
                                    else
                                    {
                                        device.ObscPages.Add(new PageEnergyJm(this, device));
                                    }
                                }
                                else if (jmDevice is JmKeyboard)
                                {
                                    device.ObscPages.Add(null);
                                }
                            }
                            else
                            {
                                device.ObscPages.Add(new PageEnergyJm(this, device));
                            }
                        }
                        else
                        {
                            device.ObscPages.Add(null);
                        }
                    }
                    else if (device is TgDevice && device is IBattery && (((TgDevice)device).ReportId == 0x0A))
                    {
                        device.ObscPages.Add(new PageEnergyTg(this, device));
                    }
                    else if (device is TgDevice && device is ITgKbdBattery)
                    {
                        device.ObscPages.Add(new PageEnergyTg(this, device));
                    }
                    else
                    {
                        device.ObscPages.Add(null);
                    }

                // 宏
                if (device is JmDevice)
                {
                    device.ObscPages.Add(new PageMacroJm(this, device));
                }
                else if (device is QfDevice)
                {
                    device.ObscPages.Add(new PageMacroJm(this, device));
                }
                else if (device is LdDevice)
                {
                    device.ObscPages.Add(new PageMacroLd(this, device));
                }
                else if (device is HyDevice || device is HyOHIDDevice)
                {
                    device.ObscPages.Add(new PageMacroHy(this, device));
                }
                else if (device is AlexsaDevice)
                {
                    device.ObscPages.Add(new PageMacroAlexsa(this, device));
                }
                else
                {
                    device.ObscPages.Add(new PageMacroWelveren(this, device));
                }
                device.ObscPages.Add(null);

                // Text
                if (device is HyDevice || device is HyOHIDDevice)
                {
                    device.ObscPages.Add(null);
                }
                else if (device is JmKeyboard)
                {
                    device.ObscPages.Add(null);
                }
                else
                {
                    device.ObscPages.Add(new PageText(this, device));
                }


                // 光敏校正
                if (device.IsSupportSensorCalibrate)
                {
                    if (device is ISensorCalibrateV2)
                    {
                        device.ObscPages.Add(new PageSensorCalibrationV2(this, device));
                    }
                    else
                    {
                        device.ObscPages.Add(new PageSensorCalibration(this, device));
                    }

                }
                else
                {
                    device.ObscPages.Add(null);
                }

                //占位
                device.ObscPages.Add(null);
                // This overload appends four trailing nulls where the one above appends three, so
                // its list has 17 entries; only indices 0 to 15 have a navigation button.
                device.ObscPages.Add(null);
                device.ObscPages.Add(null);
                device.ObscPages.Add(null);
            }
        }
        /// <summary>
        /// Forwards to the home page, and does nothing before InitDialog has created it.
        /// </summary>
        public void RefreshDeviceInfo(DeviceBase device)
        {
            if(HomePage!=null)
            {
                HomePage.RefreshDeviceInfo(device);
            }
        }
        #region 按钮相关
        /// <summary>
        /// Forwards the record button's mouse events to the current device's macro page, cast to
        /// PageMacro; nothing is forwarded when that slot is null.
        /// </summary>
        private void BtnRecord_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (Global.CurrDevice.ObscPages[(int)PageIndex.Macro] != null)
            {
                (Global.CurrDevice.ObscPages[(int)PageIndex.Macro] as PageMacro).btnRecord_PreviewMouseLeftButtonUp(sender, e);
            }
        }

        private void BtnRecord_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (Global.CurrDevice.ObscPages[(int)PageIndex.Macro] != null)
            {
                (Global.CurrDevice.ObscPages[(int)PageIndex.Macro] as PageMacro).btnRecord_PreviewMouseLeftButtonDown(sender, e);
            }
        }

        #endregion 按钮相关

        #region RawInput模块
        /// <summary>
        /// Runs from SourceInitialized because it needs the HWND. It registers for USB
        /// device-interface notifications, stores VirtualFunctionCallback as DataSource's callback
        /// before the raw-input hook is registered, and adds WndProc as a window hook so WM_INPUT,
        /// WM_COPYDATA and the UM_ messages reach this class.
        /// </summary>
        private void InitRawInput()
        {

            var windowHelper = new WindowInteropHelper(this);
            Handle = windowHelper.Handle;

            Win32API.UsbHidCtrl.RegisterDevNotification(Handle, Win32API.UsbHidCtrl.GUID_DEVINTERFACE_USB_DEVICE);

            DataSource.callbackFunc = VirtualFunctionCallback;
            DataSource.RegisterRawInputHook(Handle);            
            var hwndSource = HwndSource.FromHwnd(Handle);
            hwndSource.AddHook(this.WndProc);            
        }

        /// <summary>
        /// Marshals to the UI thread with a blocking Invoke. The memory behind pParam therefore
        /// only has to stay valid for the length of this call.
        /// </summary>
        public void VirtualFunctionCallback(IntPtr pParam)
        {
            this.Dispatcher.Invoke(new ThreadStart(() =>
            {
                VirtualFunctionProc(pParam);
            }));
        }

        /// <summary>
        /// Carries out, on a key's press, the functions that need the program: 208 opens the
        /// program and 209 the file named in Context, 210 types the text whose ID is the first
        /// data byte, 211 opens the focus mask (any other key closes it, see the mouse and
        /// keyboard procs).
        /// </summary>
        private unsafe void VirtualFunctionProc(IntPtr pParam)
        {
            // Bit 8 of keyParam marks a press (0x0100 in the callers), so releases and null
            // pointers return at once and each function runs on the press only.
            var vParam = (VirtualFunctionParam*)pParam;
            if (vParam == null || ((vParam->keyParam >> 8) & 0x01) != 0x01)
            {
                return;
            }
            // context is read as at most 260 chars and cut at the first NUL; for example a buffer
            // holding "a.exe" followed by zeros gives "a.exe".
            string context = new string(vParam->context, 0, 260).Split('\0')[0];
            switch (vParam->functionId)
            {
                case 208://open app
                    // Only a path containing .exe is started; StartProcess passes it to
                    // Process.Start and its result is not used here.
                    if (context.Contains(".exe"))
                    {
                        StartProcess(context);
                    }
                    break;
                case 209://open file
                    // UseShellExecute lets the shell open the file with the program associated
                    // with its type.
                    Process.Start(new ProcessStartInfo() { FileName = context, UseShellExecute = true });
                    break;
                case 210://text
                    // Types the first text whose ID equals the first data byte; when none matches
                    // nothing is sent.
                    foreach (TextBase text in DeviceBase.ObscTexts)
                    {
                        if (text.ID == vParam->param[0])
                        {
                            // SendKeys reads + ^ % ~ ( ) { } [ ] as commands, so each is wrapped
                            // in braces to be typed literally; for example "a+b" becomes "a{+}b".
                            SendKeys.SendWait(System.Text.RegularExpressions.Regex.Replace(text.Text, @"[+^%~(){}\[\]]", "{$0}"));
                            break;
                        }
                    }
                    break;
                case 211://focus mask
                    // A second 211 press while the mask is open changes nothing here; the mask
                    // stays until a mouse or keyboard proc calls Exit on it and clears the field.
                    if (_winFocusMask == null)
                    {
                        _winFocusMask = new FocusMaskDlg(Global.FocusOpcaticy, Global.FocusDiam);
                        _winFocusMask.Show();
                    }
                    break;
            }
        }

        protected override void OnKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            // Modifiers must be exactly Alt, so a combination such as Ctrl+Alt+F4 still reaches
            // the base handler.
            if (Keyboard.Modifiers == ModifierKeys.Alt && e.SystemKey == Key.F4)
            {
                // ignore Alt+F4
                e.Handled = true;
            }
            else
            {
                base.OnKeyDown(e);
            }
        }

        /// <summary>
        /// When closing did not start from btnClose or UM_CLOSE_DRIVER, the raw-input hook is
        /// removed here and WaitForSave runs with no owner window. In every case the notification
        /// windows found by title are closed and device notifications are unregistered through the
        /// stored Handle.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            if (_isShowCloseing == false)
            {
                DataSource.UnRegisterRawInputHook();
                Global.WaitForSave(null);            
            }
            var Windows = this.GetNotificationWindow();
            foreach (WndNotification win in Windows)
            {
                if (win != null)
                {
                    win.Close();
                }
            }
            Win32API.UsbHidCtrl.UnregisterDevNotification(Handle);
        }

        /// <summary>
        /// Packs one key binding into the VirtualFunctionParam that DataSource receives: key id,
        /// the Fn flag as 0 or 1, function id, device index, the first 5 data bytes and the context
        /// copied into the fixed char buffer. With a null binding only keyParam, Vid and Pid are
        /// filled and the rest stay zero.
        /// </summary>
        public static unsafe VirtualFunctionParam GetVirtualFunctionParam(BelteTor.ProfileKeyButtonParam btnParam,UInt32 vid,UInt32 pid, int keyParam,bool isFn, int devId)
        {
            VirtualFunctionParam _vParam = new VirtualFunctionParam();
            _vParam = new VirtualFunctionParam();
            if (btnParam != null)
            {
                        _vParam.keyId = btnParam.KeyId;
                        _vParam.isFn = (isFn == true) ? (byte)1 : (byte)0;
                        _vParam.functionId = btnParam.FunctionId;
                        _vParam.devId = devId;
                        // Copies exactly 5 bytes; Marshal.Copy throws if Data holds fewer.
                        Marshal.Copy(btnParam.Data, 0, (IntPtr)_vParam.param, 5);
                        if (btnParam.Context != null)
                        {
                            // No terminating NUL is written. The struct starts zeroed, so the
                            // unused rest of the buffer ends the string that VirtualFunctionProc
                            // cuts at the first NUL.
                            char[] chars = btnParam.Context.ToCharArray();
                            if (chars.Length > 0)
                            {
                                Marshal.Copy(chars, 0, (IntPtr)_vParam.context, chars.Length);
                            }
                        }
            }
                // Filled after the null check, so even a call without a binding carries the press
                // flag, vid and pid.
                _vParam.keyParam = keyParam;
                _vParam.Vid = vid;
                _vParam.Pid = pid;
            return _vParam;

        }
        /// <summary>
        /// Same packing as the overload above, for a KeyButtonParamBase.
        /// </summary>
        public static unsafe VirtualFunctionParam GetVirtualFunctionParam(BelteTor.KeyButtonParamBase btnParam,UInt32 vid,UInt32 pid, int keyParam, bool isFn,int devId)
        {
            VirtualFunctionParam _vParam = new VirtualFunctionParam();
            if (btnParam != null)
            {         
                _vParam.keyId = btnParam.KeyId;
                _vParam.isFn = (isFn == true) ? (byte)1 : (byte)0;
                _vParam.functionId = btnParam.FunctionId;
                _vParam.devId = devId;
                Marshal.Copy(btnParam.Data, 0, (IntPtr)_vParam.param, 5);
                if (btnParam.Context != null)
                {
                    char[] chars = btnParam.Context.ToCharArray();
                    if (chars.Length > 0)
                    {
                        Marshal.Copy(chars, 0, (IntPtr)_vParam.context, chars.Length);
                    }
                }
            }
            _vParam.keyParam = keyParam;
            _vParam.Vid = vid;
            _vParam.Pid = pid;
            
            
            return _vParam;

        }

        /// <summary>
        /// changeType 0 is arrival and 1 removal, as the inline comments mark. For devType 2 it
        /// only calls TerminateFunction and, on arrival of a vid 0x260D device, queries the
        /// software version. Other types go to CheckDeviceArrival or CheckDeviceRemove, and a
        /// result above 0 marks a device as ready.
        /// </summary>
        public void WelverenDeviceChanged(int changeType, UInt32 vid, UInt32 pid,int devType)
        {
            if (2 == devType)
            {
                DataSource.TerminateFunction();
                if (changeType == 0)//device build
                {
                    if (vid == 0x260d)//ld device
                    {
                        // The version query packs the pair as vid << 16 | pid; for example pid
                        // 0x1234 gives 0x260D1234.
                        Global.QuerySwVersion((int)vid << 16 | (int)pid);
                    }
                }
            }
            else
            {
                if (changeType == 0)//device build
                {
                    IsDeviceReady = Global.CheckDeviceArrival(vid, pid, devType) > 0;
                }
                else if (changeType == 1)//device remove
                {
                    IsDeviceReady = (Global.CheckDeviceRemove(vid, pid, devType) > 0);
                }
            }
        }


        #endregion RawInput模块
        /// <summary>
        /// Starts or stops battery polling on the UI thread, invoking synchronously when called
        /// from another thread. A start request while _isUpdating is set stops polling instead.
        /// </summary>
        public void SetGetBatteryThread(bool start)
        {
            if(this.Dispatcher.CheckAccess())
            {
                if (start && !_isUpdating)
                {
                    StartGetBatteryStatus();
                }
                else
                {
                    StopGetBatteryStatus();
                }
            }
            else
            {
                this.Dispatcher.Invoke(new Action(delegate()   
                    {
                        if (start && !_isUpdating)
                        {
                            StartGetBatteryStatus();
                        }
                        else
                        {
                            StopGetBatteryStatus();
                        }
                    }));                
            }
        }
        public void SetUpdateStatus(bool isUpdating)
        {
            _isUpdating = isUpdating;
        }

        /// <summary>
        /// Restarts the battery BackgroundWorker. A busy worker is cancelled and waited for in 20
        /// ms steps first, because RunWorkerAsync throws while the worker is still busy. A new run
        /// starts only when the current device has a battery, and it gets that device as its
        /// argument.
        /// </summary>
        public void StartGetBatteryStatus()
        {
            if (Global.bkgwGetBatteryStatus != null && Global.bkgwGetBatteryStatus.IsBusy)
            {
                Global.bkgwGetBatteryStatus.CancelAsync(); 
                while (Global.bkgwGetBatteryStatus.IsBusy)
                {
                    TimerEx.Delay(20);
                }
            }
            if (Global.CurrDevice != null && Global.CurrDevice.HasBattery)
            {
                Global.bkgwGetBatteryStatus.RunWorkerAsync(Global.CurrDevice);
            }
        }
        /// <summary>
        /// Blocks the caller until the worker is no longer busy, for as long as its DoWork takes to
        /// stop after CancelAsync.
        /// </summary>
        public void StopGetBatteryStatus()
        {
            if (Global.bkgwGetBatteryStatus != null && Global.bkgwGetBatteryStatus.IsBusy)
            {
                Global.bkgwGetBatteryStatus.CancelAsync();
                while (Global.bkgwGetBatteryStatus.IsBusy)
                {
                    TimerEx.Delay(20);
                }
            }
        }
        /// <summary>
        /// Status 0, 1 and 2 are discharge, charge and full, as labelled below; any other status
        /// changes nothing. Only discharge can raise the warning, and only after the level stays at
        /// or below LowLevel on four reports in a row; for example with LowLevel 20, levels 15, 15,
        /// 15, 15 show it on the fourth. The threshold comes from Global.CurrDevice, whichever
        /// device reported.
        /// </summary>
        private void BatteryCallback(DeviceBase device, byte status, byte level)
        {
            switch (status)
            {
                case 0: // discharge
                    {
                        var currDeice = Global.CurrDevice as IBattery;
                        if (currDeice != null)
                        {
                            if (level > currDeice.LowLevel)
                            {
                                _IgnoreTime = 0;
                                ShowBatteryWarning(device, false);
                            }
                            else
                            {

                                _IgnoreTime++;
                                if (_IgnoreTime > 3)
                                {
                                    _IgnoreTime = 0;
                                    ShowBatteryWarning(device, true);
                                }
                            }
                        }
                        else
                        {
                            _IgnoreTime = 0;
                            ShowBatteryWarning(device, false);
                        }
                    }
                    break;

                case 1: // charge 
                    _IgnoreTime = 0;
                    ShowBatteryWarning(device, false);
                    break;

                case 2: // full 
                    {
                        _IgnoreTime = 0;
                        ShowBatteryWarning(device, false);
                    }
                    break;

            }

            
        }
        /// <summary>
        /// With no device ready, only DataSource.InitInterception runs and IsDeviceReady stays
        /// false; otherwise the result of Global.SetCurrentDevice decides it.
        /// </summary>
        public void SetCurrentDevice()
        {
            if (IsDeviceReady==false)
            {
                DataSource.InitInterception();
            }
            else
            {
                IsDeviceReady =Global.SetCurrentDevice()>0;
            }
 
        }
        /// <summary>
        /// Compares the previous and current device lists. The set is unchanged when the counts are
        /// equal and the serial numbers match position by position. If unchanged, the open page is
        /// refreshed in place or reopened for the current device. If changed, the home page and any
        /// missing device pages are rebuilt and home is shown. DeviceChanged is raised in both
        /// cases.
        /// </summary>
        public void UpdateDeviceStatus()
        {
            // 检查设备是否发生变化
            bool isSame = false;
            if (Global.PreviousDevices.Count == Global.AllDevices.Count)
            {
                isSame = true;
                int id = 0;
                foreach (var p in Global.PreviousDevices)
                {
                    // Compared position by position, so the same devices listed in a different
                    // order count as a change.
                    if (p.SerialNumber.CompareTo(Global.AllDevices[id].SerialNumber) != 0)
                    {
                        isSame = false;
                        break;
                    }
                    id++;
                }
            }

            if (isSame)
            {
                if (IsDeviceReady)
                {
                    if (!_isUpdating)
                    {
                        LedController.StartLedEffect(Global.AllDevices, Global.CurrDevice);
                    }

                    // 有时候切换到另外设备的灯光界面（插上两个设备的情况下）
                    var page = frameMain.Content as NavigationPage;
                    if (page != null)
                    {
                        if(Global.CurrDevice==page.CurrentDevice)
                        {
                            if (Global.CurrDevice.IsActive == false)
                            {
                                SetCurrentPage(PageIndex.Home, Global.CurrDevice);
                            }
                            else
                            {
                                // Same device, still active: the page re-reads its parameters and
                                // the buttons are set again for its page id.
                                page.InitParam(this, Global.CurrDevice);
                                SetNavigateButtonStatus(page.PageId, Global.CurrDevice);
                            }
                        }
                        else
                        {
                            // The frame shows another device's page, so the same page id is opened
                            // for the current device; an LCD page falls back to home instead.
                            SetCurrentPage(page.PageId == PageIndex.Lcd ? PageIndex.Home : page.PageId, Global.CurrDevice);
                        }
                    }
                }
            }
            else
            {
                //创建窗口
                HomePage = new PageHome(this, IsDeviceReady);
                // A current HyOHIDDevice that does not yet support driver functions gets no pages
                // here; HyPhysicModeWorker builds them when its mode change arrives. For other
                // devices CreateSubPage only adds pages that are missing.
                if (Global.CurrDevice is HyOHIDDevice)
                {
                    if ((Global.CurrDevice as HyOHIDDevice).IsSupportDriverFunc)
                    {
                        this.CreateSubPage();
                    }
                }
                else
                {
                    this.CreateSubPage();
                }
                
                if (IsDeviceReady)
                {
                        if (!_isUpdating)
                        {
                            LedController.StartLedEffect(Global.AllDevices, Global.CurrDevice);
                        }
                    SetCurrentPage(PageIndex.Home,Global.CurrDevice);
                }
                else
                {
                    SetCurrentPage(PageIndex.Home, null);
                }

                // ClearNotification keeps sleep notices open and closes the other notification
                // windows.
                this.ClearNotification();
            }

            if (DeviceChanged != null)
            {
                DeviceChanged();
            }
        }
        /// <summary>
        /// Only shows a message when the current device cannot be configured: driver functions
        /// unsupported, or an inactive JmMouse or JmKeyboard. The id argument appears only in the
        /// debug line.
        /// </summary>
        public void ChoosingDevice(int id)
        {
            Global.DebugString(string.Format("<---------- ChoosingDevice, sGlobal.currentDevice={0}, id={1}, sel_dev={2}", Global.CurrDevice, id, Global.SelectedDeviceId));
            if (Global.CurrDevice != null)
            {
                if (Global.CurrDevice.IsSupportDriverFunc == false)
                {
                    this.ShowNotification(LangLibrary.Language.GetText(LangKey.UnsupportDriver), true, NotificationIndex.None);
                }
                else if (!Global.CurrDevice.IsActive)
                {
                    if (Global.CurrDevice is JmMouse)
                    {
                        this.ShowNotification(LangLibrary.Language.GetText(LangKey.MouseNotEnabledDevice), true, NotificationIndex.None);
                    }
                    else if (Global.CurrDevice is JmKeyboard)
                    {
                        this.ShowNotification(LangLibrary.Language.GetText(LangKey.KbNotEnabledDevice), true, NotificationIndex.None);
                    }
                }
            }
        }
        #region 顶部菜单部分 相关函数
        /// <summary>
        /// 设置(~)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSetting_Click(object sender, RoutedEventArgs e)
        {
            // gdMaskDisable covers the main window while WndSettings is open. ShowDialog blocks
            // here, so the mask hides again when the dialog closes.
            this.gdMaskDisable.Visibility = Visibility.Visible;
            var wnd = new WndSettings(this, Global.CurrDevice);
            wnd.Owner = this;
            wnd.ShowDialog();
            this.gdMaskDisable.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// 最小化(-)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnMin_Click(object sender, RoutedEventArgs e)
        {
            // Shrinks the window over 250 ms first. MinimizedScaleAnimation_Completed then
            // minimizes it and resets the scale to 1 with a zero-length animation, so the window
            // comes back full size.
            this.ScaleEasingAnimationShow(0, 1, 1, 0, 5, new TimeSpan(0, 0, 0, 0, 250), this.MinimizedScaleAnimation_Completed);
        }


        /// <summary>
        /// Collects the windows titled "WndNotification" among the application's windows. ToArray
        /// takes a snapshot, so windows that open or close during the loop do not disturb it; a
        /// notification window with any other title is not found.
        /// </summary>
        private Window[] GetNotificationWindow()
        {
            List<Window> windows = new List<Window>();
            // 跨线程获取Window实例，无法用linq
            foreach (Window win in (Application.Current.Windows.Cast<Window>()).ToArray())
            {
                if (win.Title == "WndNotification")
                {
                    windows.Add(win);
                }
            }
            return windows.ToArray();
        }

        /// <summary>
        /// 自定义Debug
        /// </summary>
        private void MsgboxTest()
        {
            var mythread = new Thread(() =>
                    this.Dispatcher.Invoke(new Action(() =>
                            {
                                var dlg = new Dialogs.MsgBoxDlg("Test.....", "warning", (int)MsgButton.YesNo)
                                {
                                    Topmost = true,
                                    Owner = this
                                };
                                dlg.ShowDialog();
                            })));
            mythread.Start();
        }

        /// <summary>
        /// 最大化(口)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnMax_Click(object sender, RoutedEventArgs e)
        {
            // Toggles by size: any size other than the work area fills the work area, otherwise
            // the window returns to 1200x800, centred. For example a 1920x1040 work area gives
            // Left 360 and Top 120.
            var workingArea = SystemParameters.WorkArea;
            if (this.Width != workingArea.Width || this.Height != workingArea.Height)
            {
                // The window is hidden while Left, Top, Width and Height change one at a time, and
                // shown again afterwards.
                this.Visibility = Visibility.Hidden;
                Left = 0;
                Top = 0;
                Width = workingArea.Width;
                Height = workingArea.Height;
                this.btnMax.SetResourceReference(ImageButton.NormalImageProperty, "Theme.System.NormalSize");
                this.btnMax.SetResourceReference(ImageButtonBase.TipStringProperty, "LangKey.Restore");

                this.Visibility = Visibility.Visible;
            }
            else
            {
                this.Left = (workingArea.Width - 1200) / 2.0;
                this.Top = (workingArea.Height - 800) / 2.0;
                this.Width = 1200;
                this.Height = 800;
                this.btnMax.SetResourceReference(ImageButton.NormalImageProperty, "Theme.System.Maximized");
                this.btnMax.SetResourceReference(ImageButtonBase.TipStringProperty, "LangKey.Maximize");

            }
        }

        /// <summary>
        /// 关闭(X)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // With exit mode Exit, the hook is removed, WaitForSave runs with this window as
            // owner, and the close animation ends in Close; _isShowCloseing tells OnClosing these
            // steps are done. Any other exit mode sends the window to the tray.
            if (Global.exitMode.Mode == ExitModeIndex.Exit)
            {
                _isShowCloseing = true;
                DataSource.UnRegisterRawInputHook();
                Global.WaitForSave(this);
                this.ScaleEasingAnimationShow(0.5, 0.5, 1, 0, 5, new TimeSpan(0, 0, 0, 0, 250), this.CloseWindowScaleAnimation_Completed);
            }
            else
            {
                InitialTray();
            }
        }

        #endregion 顶部菜单部分 相关函数

        #region 动画结束
        private void MinimizedScaleAnimation_Completed(object sender, EventArgs e)
        {
            WindowState = WindowState.Minimized;
            this.ScaleEasingAnimationShow(0.5, 0.5, 0, 1, 5, new TimeSpan(0, 0, 0, 0, 0), null);
        }

        /// <summary>
        /// Hides the window after the tray animation and resets its scale. A JmDevice is sent
        /// SetPcDriverState(false), and NomalTrayScaleAnimation_Completed sends true when the
        /// window comes back from the tray.
        /// </summary>
        private void MinimizedTrayScaleAnimation_Completed(object sender, EventArgs e)
        {
            this.Visibility = Visibility.Hidden;
            this.ScaleEasingAnimationShow(0.5, 0.5, 0, 1, 5, new TimeSpan(0, 0, 0, 0, 0), null);
            if (Global.CurrDevice is JmDevice)
            {
                ((JmDeviceBase)Global.CurrDevice).SetPcDriverState(false);
            }
        }

        private void NomalTrayScaleAnimation_Completed(object sender, EventArgs e)
        {
            WindowState = WindowState.Normal;
            if (Global.CurrDevice is JmDevice)
            {
                ((JmDeviceBase)Global.CurrDevice).SetPcDriverState(true);
            }
        }

        private void CloseWindowScaleAnimation_Completed(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Sets the 1200x800 size after the opening animation and centres it through Margin; for
        /// example a 1920x1040 work area gives margins of 360, 120, 360 and 120. Global.UpdateNote
        /// runs after that.
        /// </summary>
        private void NormalSize_Completed(object sender, EventArgs e)
        {
            Width = 1200;
            Height = 800;
            var workingArea = SystemParameters.WorkArea;
            Margin = new Thickness((workingArea.Width - 1200) / 2.0, (workingArea.Height - 800) / 2.0,
                (workingArea.Width - 1200) / 2.0, (workingArea.Height - 800) / 2.0);
            Global.UpdateNote(this);
        }

        /// <summary>
        /// Fills the work area and clears the centring Margin that NormalSize_Completed set.
        /// </summary>
        private void Maximized_Completed(object sender, EventArgs e)
        {
            var workingArea = SystemParameters.WorkArea;
            Margin = new Thickness(0);
            Left = 0;
            Top = 0;
            Width = workingArea.Width;
            Height = workingArea.Height;
        }
        #endregion 动画结束

        #region page navigate相关函数

        /// <summary>
        /// Sets the navigation buttons before loading, so the checked button matches the new page.
        /// LoadCurrentPage on its own, as used for user clicks, leaves the buttons unchanged.
        /// </summary>
        public void SetCurrentPage(PageIndex pageId, DeviceBase device)
        {
            {
                SetNavigateButtonStatus(pageId, device);

                LoadCurrentPage(pageId, device);
            }
        }

        /// <summary>
        /// 页面载入
        /// </summary>
        /// <param name="pageId"></param>
        private void LoadCurrentPage(PageIndex pageId, DeviceBase device)
        {
            // IsDeviceReady follows the device passed in. When a page is already shown, that
            // page's UnloadPage receives NavigatePageFunc and the target page to continue with.
            // When the frame is empty, the target is navigated to and loaded directly.
            IsDeviceReady = (device == null) ? false : true;
            var page = frameMain.Content as NavigationPage;
            if (page != null)
            {
                
                if (pageId == 0)
                {
                    //主页 判断直接跳
                    if (page is PageHome)
                    {
                        // Already on a PageHome: navigate to the HomePage field, which may hold a
                        // newer instance, and reload it without unloading first.
                        frameMain.Navigate(this.HomePage);
                        HomePage.LoadPage();
                    }
                    else
                    {
                        page.UnloadPage(NavigatePageFunc,this.HomePage);
                    }
                    
                }
                else if (pageId == PageIndex.Settings)
                {
                    if (page is PageSettings)
                    {
                        frameMain.Navigate(this.SettingsPage);
                        HomePage.LoadPage();
                    }
                    else
                    {
                        page.UnloadPage(NavigatePageFunc,this.SettingsPage);
                    }
                    
                }
                else
                {
                    // A device with no pages stays on the current page. A null slot is still
                    // handed on, and NavigatePageFunc ignores it.
                    if (device.ObscPages.Count > 0)
                    {
                        page.UnloadPage(NavigatePageFunc, device.ObscPages[(int)pageId]);
                    }
                }

            }
            else
            {
                if (pageId == 0)
                {
                    frameMain.Navigate(this.HomePage);
                    HomePage.LoadPage();
                }
                else
                {
                    frameMain.Navigate(device.ObscPages[(int)pageId]);
                    device.ObscPages[(int)pageId].LoadPage();
                }
            }
        }

        /// <summary>
        /// Ignores a null page, so a slot without a page leaves the frame as it is; otherwise it
        /// navigates first and then loads.
        /// </summary>
        public void NavigatePageFunc(FrameSubPage page)
        {
            if (page != null)
            {
                frameMain.Navigate(page);
                page.LoadPage();
            }
        }

        #endregion page navigate相关函数

        #region 功能页面操作
        /// <summary>
        /// Opens the first page worth using for the current device. HyOHIDDevice, HyDevice, and
        /// TgDeviceBase devices that are ITravel open the key-travel page, and the rest open the
        /// function page. Nothing happens with no ready device, or with one that is inactive or
        /// lacks driver support.
        /// </summary>
        public void GotoFunctionPage()
        {
            if (this.IsDeviceReady)
            {
                if ((Global.CurrDevice.IsSupportDriverFunc == false) || (Global.CurrDevice.IsActive == false))
                {
                    return;
                }
                if (Global.CurrDevice is HyOHIDDevice || Global.CurrDevice is HyDevice)
                {
                    this.SetCurrentPage(PageIndex.KeyTravel, Global.CurrDevice);
                }
                else if (Global.CurrDevice is TgDeviceBase)
                {
                    if(Global.CurrDevice is ITravel)
                    {
                        this.SetCurrentPage(PageIndex.KeyTravel, Global.CurrDevice);
                    }
                    else
                    {
                        this.SetCurrentPage(PageIndex.Function, Global.CurrDevice);
                    }
                    
                }
                else
                {
                    this.SetCurrentPage(PageIndex.Function, Global.CurrDevice);
                }
            }

        }
        #endregion 功能页面操作

        #region 托盘
        /// <summary>
        /// Starts the tray animation, whose completion hides the window, then creates the icon once
        /// and shows it. On the first run a balloon tip shows for 3000 ms and FirstRun is stored as
        /// 0. On any exception the icon is hidden and the window closed before the exception is
        /// rethrown.
        /// </summary>
        private void InitialTray()
        {
            try
            {
                this.ScaleEasingAnimationShow(1, 1, 1, 0, 5, new TimeSpan(0, 0, 0, 0, 250), this.MinimizedTrayScaleAnimation_Completed);
              
                if (_notifyIcon == null)
                {
                        _notifyIcon = new NotifyIcon();
                        _notifyIcon.BalloonTipText = LangLibrary.Language.GetText(LangKey.NotifyString);
                        _notifyIcon.Text = String.Format("LANBERIO {0}", LangLibrary.Language.GetText(LangKey.Tray));

                        System.ComponentModel.Component component = new System.ComponentModel.Component();
                        // 加载图标文件 
                        _notifyIcon.Icon = new Icon(String.Format("{0}\\appico.ico", Global.AppDirectory));
                        _notifyIcon.MouseClick += new System.Windows.Forms.MouseEventHandler(this.notifyIcon_MouseClick);
                }

                _notifyIcon.Visible = true;
                if (Global.IsFirstRun)
                {
                    _notifyIcon.ShowBalloonTip(3000);
                    Global.IsFirstRun = false;
                    Global.Ini.SetValue("System", "FirstRun", "0");
                }
            }
            catch (Exception)
            {
                _notifyIcon.Visible = false;
                this.Close();
                throw;
            }
        }
        /// <summary>
        /// A left click makes the window visible, grows it back over 250 ms and hides the icon;
        /// NomalTrayScaleAnimation_Completed then sets the normal state. A right click relabels
        /// MenuExit in the current language each time, opens the WPF menu and activates the main
        /// window, so losing activation closes it again (MainWindow_Deactivated).
        /// </summary>
        private void notifyIcon_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                this.Visibility = Visibility.Visible;
                this.ScaleEasingAnimationShow(1, 1, 0, 1, 5, new TimeSpan(0, 0, 0, 0, 250), this.NomalTrayScaleAnimation_Completed);
                if (_notifyIcon != null)
                {
                    _notifyIcon.Visible = false;
                }
            }
            // Context menu
            else if (e.Button == MouseButtons.Right)
            {
                var contextMenu = (ContextMenu)FindResource("NotifyIconMenu");
                foreach (var x in contextMenu.Items)
                {
                    if (x.GetType() == typeof(System.Windows.Controls.MenuItem))
                    {
                        if (((System.Windows.Controls.MenuItem)x).Name == "MenuExit")
                        {
                            ((System.Windows.Controls.MenuItem)x).Header = LangLibrary.Language.GetText(LangKey.NotifyExit);
                        }
                    }
                }
                contextMenu.IsOpen = true;
                Application.Current.MainWindow.Activate();
            }
        }
        /// <summary>
        /// Closes without the exit animation. _isShowCloseing is still false on this path, so
        /// OnClosing unhooks raw input and waits for saving.
        /// </summary>
        private void MenuExit_OnClick(object sender, EventArgs e)
        {
            _notifyIcon.Visible = false;
            this.Close();
        }
        #endregion // 托盘

        private void btnRecord_Click(object sender, RoutedEventArgs e)
        {
        }

        #region 消息处理
        /// <summary>
        /// Window hook for this window's messages. WM_INPUT goes to the HID handlers unless
        /// Global.IsResetting. WM_COPYDATA carries an intercepted stroke (UM_DATA) or the latest
        /// software version (UM_LAST_SW_VER). WM_DEVICECHANGE feeds device arrival and removal,
        /// session-end and power messages reset device state, and the UM_ messages cover device
        /// switching, server state, firmware download and driver shutdown. For WM_COPYDATA the
        /// return value goes back to the sender.
        /// </summary>
        private unsafe IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            IntPtr result = IntPtr.Zero;

            if (msg == DataSource.WM_INPUT)
            {
                if (!Global.IsResetting)
                {
                    var riDevice = new RIDevice();
                    // Keyboard and mouse input get no handling here; HyOHID's notifications go to
                    // HyNotificationProc with the Hy ones.
                    var dataType = (HidDataType)DataSource.ParseRawInputHidData(lParam, (int)&riDevice);
                    if (dataType == HidDataType.Vendor)
                    {
                        this.DealWithHidDataFunction(riDevice);
                    }
                    else if (dataType == HidDataType.Notification)
                    {
                        this.NotificationProc(riDevice);

                    }
                    else if (dataType == HidDataType.JmNotification)
                    {
                        this.JmNotificationProc(riDevice);
                    }
                    else if (dataType == HidDataType.HyNotification)
                    {
                        this.HyNotificationProc(riDevice);
                    }
                    else if (dataType == HidDataType.HyOHIDNotification)
                    {
                        this.HyNotificationProc(riDevice);
                    }
                    else if (dataType == HidDataType.AlexsaNotification)
                    {
                        this.AlexsaNotificationProc(riDevice);
                    }
                    else if (dataType == HidDataType.KeyBoardInputData || dataType == HidDataType.MouseInputData)
                    {

                    }
                    else if (dataType == HidDataType.QfNotification)
                    {
                        this.QfNotificationProc(riDevice);
                    }
                }
            }
            else if (msg == Win32.WM_COPYDATA)
            {
                // dwData selects the payload type and lpData points to it. WM_COPYDATA data is
                // valid only while the message is processed, so the 24 stroke bytes are copied
                // into a managed array at once.
                var cds = (COPYDATASTRUCT)Marshal.PtrToStructure(lParam, typeof(COPYDATASTRUCT));
                if (Win32.UM_DATA == (int)cds.dwData)
                {
                    var interception = (InterceptionData)Marshal.PtrToStructure(cds.lpData, typeof(InterceptionData));
                    var data = new byte[24];
                    Marshal.Copy((IntPtr)interception.stoke, data, 0, 24);
                    // tgId is an index into Global.AllDevices. A negative value sends the stroke
                    // to the NotSupport procs; an index past the end returns 1 with handled set.
                    int tgId=interception.tgId;
                    if (tgId >= 0)
                    {
                        if (tgId < Global.AllDevices.Count)
                        {
                            // HyDevice, HyOHIDDevice and JmKeyboard strokes go to the NotSupport
                            // procs even with a valid index. Type 0 is a mouse stroke and type 1 a
                            // keyboard stroke.
                            if (Global.AllDevices[tgId] is HyDevice || Global.AllDevices[tgId] is HyOHIDDevice
                                || Global.AllDevices[tgId] is JmKeyboard)
                            {
                                if (interception.type == 0)
                                {
                                    result = NotSupportMouseProc(interception, data, ref handled);
                                }
                                else if (interception.type == 1)
                                {
                                    result = NotSupportKeyboardProc(wParam, data, ref handled);
                                    // For these devices a keyboard stroke returns 1, replacing the
                                    // 2 that NotSupportKeyboardProc returns; on the negative-index
                                    // path below the 2 is kept.
                                    result = (IntPtr)1;
                                }
                            }
                            else
                            {
                                if (interception.type == 0)
                                {
                                    result = SupportMouseProc(tgId, interception, data, ref handled);
                                }
                                else if (interception.type == 1)
                                {
                                    result = SupportKeyboardProc(tgId, interception, data, wParam, ref handled);
                                }
                            }
                        }
                        else
                        {
                            handled = true;
                            result = (IntPtr)1;
                        }

                    }
                    else
                    {
                        if (interception.type == 0)
                        {
                            result = NotSupportMouseProc(interception, data, ref handled);
                        }
                        else if (interception.type == 1)
                        {
                            result = NotSupportKeyboardProc(wParam, data, ref handled);
                        }
                    }
                }
                else if (Win32.UM_LAST_SW_VER == (int)cds.dwData)
                {
                    // Global.CheckOnlineUpdate decides from the version pair and the 256-byte
                    // block copied out of the message.
                    var sVerInfo = (VersionInfo)Marshal.PtrToStructure(cds.lpData, typeof(VersionInfo));
                    var data = new byte[256];
                    Marshal.Copy((IntPtr)sVerInfo.Data, data, 0, 256);
                    if (Global.CheckOnlineUpdate(sVerInfo.SwVersion, sVerInfo.SwVersionEx, data))
                    {
                        // The helper thread's Invoke can run only after WndProc has returned, so
                        // the sender of WM_COPYDATA is not kept waiting while the update dialog is
                        // open; Yes reports (true, true, true) and starts the update.
                        var mythread = new Thread(() =>
                        {
                            this.Dispatcher.Invoke(new ThreadStart(() =>
                                {
                                    {
                                        var wnd_1 = new WndConfirm(LangLibrary.Language.GetText(LangKey.SwUpdateMsgTitle), 
                                        LangLibrary.Language.GetText(LangKey.SwUpdateMsg), (int)MsgButton.YesNo);
                                        wnd_1.ShowInTaskbar = false;
                                        wnd_1.Owner = this;
                                        bool? wnd_result = wnd_1.ShowDialog();
                                        if (wnd_result == true)
                                        {
                                            if (CheckSwUpdate != null)
                                            {
                                                CheckSwUpdate(true, true, true);
                                            }                                            
                                            Global.StartSwUpdate();
                                        }
                                        else
                                        {
                                            if (CheckSwUpdate != null)
                                            {
                                                CheckSwUpdate(true, true,false);
                                            }
                                        }
                                    }
                                }));
                        });
                        mythread.IsBackground = true;
                        mythread.Start();

                    }
                    else
                    {
                        if (CheckSwUpdate != null)
                        {
                            CheckSwUpdate(true, false, false);
                        }
                    }
                }
            }
            else if (msg == Win32.WM_DEVICECHANGE)
            {
                // Only arrival and removal-complete events are handled; other DBT_ values pass
                // through untouched.
                if (wParam.ToInt32() == (int)Win32.DeviceChangeFlag.DBT_DEVICEARRIVAL ||
               wParam.ToInt32() == (int)Win32.DeviceChangeFlag.DBT_DEVICEREMOVECOMPLETE)
                {
                    Win32API.UsbHidCtrl.DEV_BROADCAST_HDR* p = (Win32API.UsbHidCtrl.DEV_BROADCAST_HDR*)lParam.ToPointer();

                    //判断设备类型
                    if (p != null)
                    {
                        // The header is checked first. Only for a device-interface broadcast is
                        // the same pointer, cast to DEV_BROADCAST_HANDLE, handed to GetDevPath to
                        // read the path.
                        Win32API.UsbHidCtrl.DEV_BROADCAST_HANDLE* hdr = (Win32API.UsbHidCtrl.DEV_BROADCAST_HANDLE*)p;
                        if (hdr != null && p->dbch_devicetype == (int)Win32API.UsbHidCtrl.DeviceType.DeviceInterface)
                        {
                            var devicePath =  Win32API.UsbHidCtrl.GetDevPath(hdr);
                            var vid = Win32API.UsbHidCtrl.GetUsbVid(devicePath);
                            var pid = Win32API.UsbHidCtrl.GetUsbPid(devicePath);
                            // devVP packs the pair as vid << 16 | pid, the form Global.AllVidPid
                            // is searched in; for example vid 0x1234 and pid 0x5678 give
                            // 0x12345678.
                            var devVP = vid << 16 | pid;
                            // 9741 equals 0x260D, the vid WelverenDeviceChanged also tests. Known
                            // pairs and 0x260D:0xFFFA are passed on with type 0, and all others
                            // with type 2. The wireless notifications use type 1.
                            if (Global.AllVidPid.Contains(devVP)
                                || (vid == 9741 && pid == 0xfffa)
                                )
                            {
                                if (wParam.ToInt32() == (int)Win32.DeviceChangeFlag.DBT_DEVICEREMOVECOMPLETE)
                                {
                                    Global.WaitForDeviceRemove(this, vid, pid, 0);
                                }
                                else if (wParam.ToInt32() == (int)Win32.DeviceChangeFlag.DBT_DEVICEARRIVAL)
                                {
                                    Global.WaitForDeviceArrival(this, vid, pid, 0 );
                                }
                            }
                            else
                            {
                                if (wParam.ToInt32() == (int)Win32.DeviceChangeFlag.DBT_DEVICEREMOVECOMPLETE)
                                {
                                    Global.WaitForDeviceRemove(this, vid, pid, 2);
                                }
                                else if (wParam.ToInt32() == (int)Win32.DeviceChangeFlag.DBT_DEVICEARRIVAL)
                                {
                                    Global.WaitForDeviceArrival(this, vid, pid, 2);
                                }
                            }
                        }
                    }

                }
            }
            else if (msg == 0x0011) // WM_QUERYENDSESSION
            {
                // At session end the current device's profile monitor stops, DataSource's running
                // function is ended and every device is freed. handled stays false, so default
                // processing still answers the query.
                var curDev = Global.CurrDevice;
                if (curDev != null)
                {
                    curDev.StopProfileMonitor();
                }
                DataSource.TerminateFunction();
                foreach (DeviceBase dev in Global.AllDevices)
                {
                    dev.Free();
                }

            }
            else if (msg == Win32.WM_POWERBROADCAST)
            {
                // On suspend, every device's Fn flag and previous HID button flag are cleared, and
                // Welveren devices get SetKeyFnStatus(0), so no Fn state carries over the sleep.
                if (Win32.PBT_APMSUSPEND == (int)wParam)
                {
                    DataSource.TerminateFunction();
                    foreach (DeviceBase dev in Global.AllDevices)
                    {
                        dev.IsFnButtonPressed = false;
                        dev.PreHidButtonFlag = 0;
                        if (dev.IsWelverenDevice)
                        {
                            (dev as TgDeviceBase).SetKeyFnStatus(0);
                        }
                    }
                }
                else if (Win32.PBT_APMRESUMEAUTOMATIC == (int)wParam)
                {
                    // Automatic resume does the same reset and first puts each device back into
                    // driver mode.
                    DataSource.TerminateFunction();
                    foreach (DeviceBase dev in Global.AllDevices)
                    { 
                        dev.SetDeviceMode( DeviceMode.Driver);
                        dev.IsFnButtonPressed = false;
                        dev.PreHidButtonFlag = 0;
                        if (dev.IsWelverenDevice)
                        {
                            (dev as TgDeviceBase).SetKeyFnStatus(0);
                        }
                    }
                }
            }
            else if (msg == Win32.UM_DEVICE_SWITCH)
            {
                // wParam selects the device for Global.SwitchDevice. The helper thread posts the
                // work back, so it runs after WndProc returns, and then shows the home page for
                // the new current device.
                var mythread = new Thread(() =>
                {
                    this.Dispatcher.Invoke(new Action(() =>
                        {
                            int id = Global.SwitchDevice((int)wParam);
                            IsDeviceReady = (id > 0);
                            SetCurrentPage(PageIndex.Home, Global.CurrDevice);
                        }));
                });
                mythread.Start();
            }
            else if (msg == Win32.UM_SERVER_CONNECTED)
            {
                // The argument is 0 here; the LD path in WelverenDeviceChanged passes vid << 16 |
                // pid instead.
                Global.QuerySwVersion(0);
            }
            else if (msg == Win32.UM_SERVER_CONNECT_DISABLE)
            {
                // A disabled connection and a lost connection (the next case) are reported alike,
                // as (false, false, false).
                if (CheckSwUpdate != null)
                {
                    CheckSwUpdate(false, false, false);
                }
            }
            else if (msg == Win32.UM_SERVER_DISCONNECTED)
            {
                if (CheckSwUpdate != null)
                {
                    CheckSwUpdate(false, false, false);
                }
            }
            else if (msg == Win32.UM_FW_DOWNLOAD_FINISHED)
            {
                if (FwDownloadCallback != null)
                {
                    FwDownloadCallback(wParam.ToInt32());
                }
            }
            else if (msg == Win32.UM_CLOSE_DRIVER)
            {
                // Shuts down in this order: mark closing so OnClosing skips its unhook and save
                // wait, stop battery polling and the LED effect, unhook raw input, sleep 500 ms on
                // the UI thread, then animate and close. No WaitForSave runs on this path.
                _isShowCloseing = true;
                this.StopGetBatteryStatus();
                LedController.StopLedEffect();
                DataSource.UnRegisterRawInputHook();
                System.Threading.Thread.Sleep(500);
                this.ScaleEasingAnimationShow(0.5, 0.5, 1, 0, 5, new TimeSpan(0, 0, 0, 0, 250), this.CloseWindowScaleAnimation_Completed);
            }

            return result;
        }
        #endregion 消息处理

        #region RawInput消息处理过程
        /// <summary>
        /// Acts only while the focus mask is open and the binding is function 4. A first data byte
        /// of 1 grows the diameter by 10 up to 540, and 0xFF shrinks it by 10 down to 20; each new
        /// value is written to the ini file. For example 535 + 10 is clamped to 540. The type
        /// argument is not used.
        /// </summary>
        private void DealWithWheelData(ProfileKeyButtonParam param, int type)
        {
            if (_winFocusMask != null)
            {
                if ((int)param.FunctionId == 4)
                {
                    if (param.Data[0] == 1)//向上滚动
                    {
                        Global.FocusDiam += 10;
                        if (Global.FocusDiam > 540)
                        {
                            Global.FocusDiam = 540;
                        }
                        _winFocusMask.FocusDiamChange(Global.FocusDiam);
                        Global.Ini.SetValue("System", "FocusDiam", Global.FocusDiam.ToString());
                        return;
                    }
                    if (param.Data[0] == 0xff)//向下滚动
                    {
                        Global.FocusDiam -= 10;
                        if (Global.FocusDiam < 20)
                        {
                            Global.FocusDiam = 20;
                        }
                        _winFocusMask.FocusDiamChange(Global.FocusDiam);
                        Global.Ini.SetValue("System", "FocusDiam", Global.FocusDiam.ToString());
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// keyParam 266 and 267 resize an open focus mask like data bytes 1 and 0xFF in the
        /// overload above. With no mask open, DataSource.DealWithWheel gets 1 for 266, 0 for 267
        /// and 1 for any other value.
        /// </summary>
        private void DealWithWheelData(int keyParam)
        {
            if (_winFocusMask != null)
            {
                if (keyParam == 266)
                {
                    Global.FocusDiam += 10;
                    if (Global.FocusDiam > 540)
                    {
                        Global.FocusDiam = 540;
                    }
                    _winFocusMask.FocusDiamChange(Global.FocusDiam);
                    Global.Ini.SetValue("System", "FocusDiam", Global.FocusDiam.ToString());
                    return;

                }
                if (keyParam == 267)
                {
                    Global.FocusDiam -= 10;
                    if (Global.FocusDiam < 20)
                    {
                        Global.FocusDiam = 20;
                    }
                    _winFocusMask.FocusDiamChange(Global.FocusDiam);
                    Global.Ini.SetValue("System", "FocusDiam", Global.FocusDiam.ToString());
                    return;

                }
            }
            else
            {
                byte param = 1;
                if (keyParam == 266)
                {
                    param = 1;
                }
                else if (keyParam == 267)
                {
                    param = 0;
                }
                DataSource.DealWithWheel(param);
            }
        }

        /// <summary>
        /// HID数据中包括监听数据
        /// </summary>
        /// <param name="riDevice"></param>
        private unsafe void DealWithHidDataFunction(RIDevice riDevice)
        {
            {
                // Handles a vendor HID report. It finds the device the report belongs to and
                // decodes the key with that device's GetHidKeyParam. For a mouse or keyboard with
                // a profile, it packs the key's normal or Fn binding and hands it to DataSource
                // together with the callback that leads to VirtualFunctionProc.
                int devId = riDevice.devId;
                if (devId >= 0 && devId < Global.AllDevices.Count)
                {
                    var hidDataP = riDevice.HidData.data;
                    //接收器左右键为 4 / 64 / 77
                    if ((hidDataP[1] == 0x04 && hidDataP[2] == 0x00) || hidDataP[1] == 0x00)
                    {
                        // For a wireless device, the reporting index can belong to another device
                        // on the same receiver. The loop walks each device's PreHidButtonFlag: 0
                        // advances id, 64 on a keyboard or 77 on a mouse at id picks id and
                        // advances, and any other non-zero flag picks id and stops. For example,
                        // flags 0, 64, 0 with a keyboard at index 1 pick index 1.
                        if (Global.AllDevices[devId].IsWirelessDevice)
                        {
                            int id = 0;
                            var preHidKeyList = new List<int>();
                            foreach (DeviceBase device in Global.AllDevices)
                            {
                                preHidKeyList.Add(device.PreHidButtonFlag);
                            }
                            int newId = devId;
                            foreach (var pFlag in preHidKeyList)
                            {
                                if (pFlag == 0)
                                {
                                    id++;
                                }
                                else if (pFlag == 64)
                                {
                                    if (Global.AllDevices[id].DevType == BelteTor.DeviceType.KeyBoard)
                                    {
                                        newId = id;
                                        id++;
                                    }
                                }
                                else if (pFlag == 77)
                                {
                                    if (Global.AllDevices[id].DevType == BelteTor.DeviceType.Mouse)
                                    {
                                        newId = id;
                                        id++;
                                    }
                                }
                                else
                                {
                                    newId = id;
                                    break;
                                }
                            }
                            if (newId < Global.AllDevices.Count)
                            {
                                devId = newId;
                            }
                        }
                    }
                    var cur_device = Global.AllDevices[devId];

                    // The copy skips the report's first byte, so tmp holds count - 1 bytes and
                    // ends with one zero byte.
                    var tmp = new byte[(int)riDevice.HidData.count];
                    Marshal.Copy((IntPtr)(&hidDataP[1]), tmp, 0, (int)riDevice.HidData.count - 1);
                    var hidKeyParam = cur_device.GetHidKeyParam(tmp);
                    int wCode = hidKeyParam.KeyId;
                    // A negative KeyId means the report decodes to no key, and it is ignored.
                    if (wCode >= 0)
                    {
                        // 0x0100 marks a press and 0 a release, the same bit VirtualFunctionProc
                        // tests.
                        int keyParam = hidKeyParam.IsKeyDown ? 0x0100 : 0x00;
                        if (cur_device.DevType == DeviceType.Mouse)
                        {
                            var profile = cur_device.CurrentProfile;
                            if (profile != null)
                            {
                                bool isFnMode = Global.IsFnMode();
                                if ((keyParam >> 8) == 1)
                                {
                                    //匹配方式为按下
                                    if (cur_device.IsSupportLed)
                                    {
                                        // On a press, a TgDevice with LEDs marks the key down and
                                        // restarts the reactive effect at step 0 unless the key is
                                        // already marked; on release it clears the mark and moves
                                        // the effect to step 2.
                                        if (cur_device is TgDevice)
                                        {
                                            if ((cur_device as TgDevice).MainRegion.LedDynamic.KeyDown[wCode] == 0)
                                            {
                                                (cur_device as TgDevice).MainRegion.LedDynamic.KeyDown[wCode] = 1;
                                                (cur_device as TgDevice).MainRegion.LedDynamic.ReactiveParams[0].Step = 0;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    if (cur_device.IsSupportLed)
                                    {
                                        if (cur_device is TgDevice)
                                        {
                                            (cur_device as TgDevice).MainRegion.LedDynamic.KeyDown[wCode] = 0;
                                            (cur_device as TgDevice).MainRegion.LedDynamic.ReactiveParams[0].Step = 2;
                                        }
                                    }

                                    // On release, a function-10 binding whose first data byte is
                                    // 64 or 77 is read from the normal layer even in Fn mode.
                                    if (profile.ButtonsParam[wCode].FunctionId == 10)
                                    {
                                        if (profile.ButtonsParam[wCode].Data[0] == 64 || profile.ButtonsParam[wCode].Data[0] == 77)
                                        {
                                            isFnMode = false;
                                        }
                                    }
                                }
                                // IsKyeBindingFn takes 0 for mice and 1 for keyboards; a true
                                // result picks the Fn layer just as Fn mode does. Mouse bindings
                                // are indexed directly by the decoded key id.
                                bool isKeyBindingFn = DataSource.IsKyeBindingFn(profile.ButtonsParam[wCode].KeyId, 0);
                                VirtualFunctionParam Param = GetVirtualFunctionParam(isFnMode == true || isKeyBindingFn==true ?
                                    profile.FnButtonsParam[wCode] : profile.ButtonsParam[wCode], riDevice.vid, riDevice.pid, keyParam, isFnMode, devId);
                                DataSource.SetMouseVirturalFunction((int)&Param, DataSource.callbackFunc);
                            }
                        }
                        else if (cur_device.DevType == DeviceType.KeyBoard)
                        {
                            ProfileKeyButtonParam _param = null;
                            bool isFnMode = Global.IsFnMode();
                            bool isKeyBindingFn = DataSource.IsKyeBindingFn(wCode, 1);
                            //判断选择的按键范围是否在_kernelParam中
                            if (cur_device.CurrentProfile != null)
                            {
                                // Keyboard bindings are searched by KeyId in the chosen layer
                                // rather than indexed, so a key without a binding in that layer
                                // does nothing.
                                foreach (var p in isFnMode == true || isKeyBindingFn == true ? cur_device.CurrentProfile.FnButtonsParam : cur_device.CurrentProfile.ButtonsParam)
                                {
                                    if (p.KeyId == wCode)
                                    {
                                        _param = p;
                                        break;
                                    }
                                }

                                if (_param != null)
                                {
                                    // Unlike the mouse branch, this Fn override applies on press
                                    // and release alike, but only while Fn mode is on.
                                    if (isFnMode == true)
                                    {
                                            if (_param.FunctionId == 10)
                                            {
                                                if (_param.Data[0] == 64 || _param.Data[0] == 77)
                                                {
                                                    isFnMode = false;
                                                }
                                            }
                                    }
                                    VirtualFunctionParam Param = GetVirtualFunctionParam(_param, riDevice.vid, riDevice.pid, keyParam, isFnMode, devId);
                                    DataSource.SetKeyboardVirturalFunction((int)&Param, DataSource.callbackFunc);
                                }
                            }
                        }
                    }
                }
            }
            
        }

        /// <summary>
        /// Driver和设备之间服务信息（状态变化之类的通知）
        /// </summary>
        /// <param name="riDevice"></param>
        private unsafe void NotificationProc(RIDevice riDevice)
        {
            // Dispatches a notification report on its second byte, hidDataP[1]; each handler reads
            // its own fields from hidDataP[2] on, and codes without a case are ignored. Code 11
            // drives the virtual wheel directly with bytes 3 and 2.
            int devId = riDevice.devId;
            if (devId < 0)
            {
                return;
            }
            var hidDataP = riDevice.HidData.data;

            if ((hidDataP[1]) == 1)
            {
                //Dpi改变
                DpiNotificationProc(devId, hidDataP);
            }
            else if (hidDataP[1] == 2)
            {
                //配置改变
                ProfileNotificationProc(devId, hidDataP);
            }
            else if (hidDataP[1] == 3)
            {
                //灯光亮度改变
                BacklitNotificationProc(devId, hidDataP);
            }
            else if (hidDataP[1] == 4)
            {
                //灯光显示改变
                LigntModeNotificationProc(devId, hidDataP);
            }
            else if (hidDataP[1] == 7)
            {
                //无线连接状态改变
                WirelessNotificationProc(devId, hidDataP);
            }
            else if (hidDataP[1] == 10)
            {
                //报告率改变
                ReportRateNotificationProc(devId, hidDataP);
            }
            else if (hidDataP[1] == 11)
            {
                //鼠标滚轮
                DataSource.VirtualMouseWheel(hidDataP[3], hidDataP[2]);
            }
            else if (hidDataP[1] == 12)
            {
                //WIN锁状态改变
                WinLockNotificationProc(devId, hidDataP);
            }
            else if (hidDataP[1] == 14)
            {
                //Gif状态改变
                GifNotificationProc(devId, hidDataP);
            }
            else if (hidDataP[1] == 15)
            {
                //灯光效果改变
                LightngModeChangedNotificationProc(devId, hidDataP);
            }
            else if (hidDataP[1] == 16)
            {
                //灯光效果改变
                LightngModeResetNotificationProc(devId, hidDataP);
            }
            else if(hidDataP[1] == 17)
            {
                //性能模式切换
                PerformanceStatusChangedNotificationProc(devId, hidDataP);
            }
            //LCD开关状态变化
            else if(hidDataP[1] == 18)
            {
                LcdStatusChangedNotification(devId,hidDataP);
            }
            //灯效开关状态变化
            else if(hidDataP[1] == 19)
            {
                LedStatusChangedNotification(devId, hidDataP);
            }
            //光敏板材改变
            else if(hidDataP[1] == 20)
            {
                GlassSurfaceChangedNotification(devId, hidDataP);
            }
            //碳轴按键校准状态变化
            else if(hidDataP[1] == 0x22)
            {
                TravelCalibrationNotification(devId, hidDataP);
            }
            else if (hidDataP[1] == 0x17)
            {
                SOCDModeNotificationProc(hidDataP);
            }
        }

        /// <summary>
        /// 接收Dpi改变的通知
        /// </summary>
        /// <param name="devId"></param>
        /// <param name="data"></param>
        private unsafe void DpiNotificationProc(int devId, byte* data)
        {
            // Syncs the active DPI stage with a DPI the device reports. A change the program made
            // itself (IsManualSetDpi) is acknowledged once and dropped. Otherwise the reported
            // pair is looked up among the stages, and a match becomes the active stage and is
            // saved. Listeners and the popup are told only when the stage number changed.
            if (devId < Global.AllDevices.Count)
            {
                var device = Global.AllDevices[devId];
                var idpiDevice = device as IDpi;
                if (idpiDevice != null)
                {
                    // 刷新DPI相关值
                    if (device.IsManualSetDpi)
                    {
                        device.IsManualSetDpi = false;
                        return;
                    }
                    else
                    {
                        if (device.IsSupportNotification)
                        {
                            // X and Y are big-endian in bytes 2-3 and 4-5; for example bytes 0x03
                            // 0x20 give 800.
                            int dpi1 = (int)data[2] << 8 | (int)data[3];
                            int dpi2 = (int)data[4] << 8 | (int)data[5];

                            ProfileDpiParam dpiParam = device.CurrentProfile.DpiParam;
                            // DpiValueList holds an X and a Y per stage, and ActiveStage is
                            // 1-based, so stage 2 reads entries 2 and 3.
                            int stage1 = dpiParam.DpiValueList[((dpiParam.ActiveStage - 1) * 2)];
                            int stage2 = dpiParam.DpiValueList[((dpiParam.ActiveStage - 1) * 2) + 1];

                            // A pair equal to the active stage skips the search and only drops one
                            // pending temporary-DPI entry (the else below).
                            if (dpi1 != stage1 || dpi2 != stage2)
                            {
                                int stage = 0;
                                for (; stage < dpiParam.LevelCount; stage++)
                                {
                                    int mydpi1 = dpiParam.DpiValueList[(stage * 2)];
                                    int mydpi2 = dpiParam.DpiValueList[(stage * 2) + 1];
                                    if (mydpi1 == dpi1 && mydpi2 == dpi2)
                                    {
                                        break;
                                    }
                                }
                                // stage equal to LevelCount means no stage has this pair, and the
                                // report is ignored; a match while a temporary-DPI entry is queued
                                // consumes that entry instead of saving.
                                if (stage < dpiParam.LevelCount)
                                {
                                    if (idpiDevice.IsTemporaryDpi.Count > 0)
                                    {
                                        idpiDevice.IsTemporaryDpi.Dequeue();//临时提高DPI返回的设备通知，不保存
                                        return;
                                    }
                                    Byte preStage = dpiParam.ActiveStage;
                                    // The loop's stage is 0-based and ActiveStage is 1-based,
                                    // hence the + 1.
                                    dpiParam.ActiveStage = (byte)(stage + 1);
                                    Byte newStage = dpiParam.ActiveStage;
                                    idpiDevice.SaveSensorDpiParam(dpiParam.ActiveStage, dpiParam.DpiValueList, dpiParam.LevelCount);
                                    if (preStage != newStage)
                                    {
                                        if (DpiChangedNotification != null)
                                        {
                                            if (Global.CurrDevice == device)
                                            {
                                                DpiChangedNotification(dpi1, dpi2);
                                            }
                                        }
                                        if (Global.CheckNotificationFlag(NotificationIndex.Dpi))
                                        {
                                            var windows = this.GetNotificationWindow();
                                            // When CheckNoticePage is true a new popup opens with
                                            // 3000; otherwise SetDpiNotice updates the open
                                            // notification windows in place.
                                            if (WndNotification.CheckNoticePage(device, NotificationIndex.Dpi, windows))
                                            {
                                                var page = new PageNoticeDpi(dpi1, dpiParam.ActiveStage);
                                                var wnd = new WndNotification(this, windows, device, page, 3000);
                                                wnd.Show();
                                            }
                                            else
                                            {
                                                WndNotification.SetDpiNotice(device, windows, dpi1, dpiParam.ActiveStage);
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                if (idpiDevice.IsTemporaryDpi.Count > 0)
                                {
                                    idpiDevice.IsTemporaryDpi.Dequeue();
                                }
                            }


                        }
                    }
                }
            }
        }

        private unsafe void ProfileNotificationProc(int devId, byte* data)
        {
            // A profile change the program made itself is dropped once. A device report selects a
            // profile only when it supports notifications and an on-board profile has that ID.
            if (devId < Global.AllDevices.Count)
            {
                var device = Global.AllDevices[devId];
                if (device.IsManualSetProfile)
                {
                    device.IsManualSetProfile = false;
                    return;
                }
                {
                    if (device.IsSupportNotification)
                    {
                        // Byte 2 is the 1-based profile number; for example 2 selects the profile
                        // whose ID is 1.
                        int profileId = data[2] - 1;
                        {
                            if (device.sel_profile_id != profileId)
                            {
                                foreach (var profile in device.ObscProfiles)
                                {
                                    if (profile.IsOnBoard && profileId == profile.ID)
                                    {
                                        device.sel_profile_id = profileId;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        private unsafe void BacklitNotificationProc(int devId, byte* data)
        {
            // Brightness from byte 2 applies to LED entry 0 of the current profile. It is saved
            // and raised only when it differs from the stored value, so a repeated report does
            // nothing.
            if (devId < Global.AllDevices.Count)
            {
                var device = Global.AllDevices[devId];

                if (device.IsSupportNotification)
                {
                    var ledDevice = device as ILed;
                    int id = 0; //LED分区ID，n分区设置为n-1
                    var ledParam = device.CurrentProfile.LedParams[id];
                    byte brightness = data[2];
                    if (ledDevice != null && ledParam != null && ledParam.Brightness != brightness)
                    {
                        ledDevice.SaveBrightnessParam(device.sel_profile, ledParam.RegionId, brightness);                        
                        if (LedBrightnessChanged != null && Global.CurrDevice == device)
                        {
                            LedBrightnessChanged(ledParam.RegionId, brightness);
                        }
                    }
                }
            }
        }

        private unsafe void LigntModeNotificationProc(int devId, byte* data)
        {
            // Two firmware paths. For IsJxFirmware the reported effect in byte 2 is applied at
            // once. Otherwise a program-made change is dropped once; the same effect with new
            // colours replaces the colour list, and a different effect replaces the effect. Both
            // skip effect 0x12 and stored effects of 128 and above, and listeners are told only
            // when SetLedEffect succeeds.
            if (devId < Global.AllDevices.Count)
            {
                var device = Global.AllDevices[devId];

                if (device.IsJxFirmware)
                {
                    int regionId = 0;//LED分区ID，n分区设置为n-1
                    if (device.CurrentProfile.LedParams != null && device.CurrentProfile.LedParams.Count > 0)
                    {
                        var led_para = device.CurrentProfile.LedParams[regionId];//LED分区参数数组索引，0分区参数为点光
                        var led_dev = Global.AllDevices[devId] as ILed;
                        if (led_para != null && led_dev != null)
                        {
                            byte activeEffect = data[2];
                            if (activeEffect != 0x12 && led_para.ActiveEffect < 128)
                            {
                                led_para.ActiveEffect = activeEffect;
                                {
                                    byte regin_id = led_para.RegionId;
                                    {
                                        if (led_dev.SetLedEffect(regin_id, led_para.ActiveEffect, led_para.Flag, led_para.Speed, led_para.ColorList))
                                        {
                                            if (LedEffectNotification != null && Global.CurrDevice == device)
                                            {
                                                LedEffectNotification(led_para.RegionId, led_para.ActiveEffect);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (device.IsManualSetLed)
                    {
                        device.IsManualSetLed = false;
                        return;
                    }

                    if (device.IsSupportNotification)
                    {
                        var led_dev = Global.AllDevices[devId] as ILed;
                        if (led_dev != null)
                        {
                            int regionId = 0; //LED分区ID，n分区设置为n-1
                            var led_para = device.CurrentProfile.LedParams[regionId];//LED分区参数数组索引，0分区参数为点光
                            var regin_id = led_para.RegionId;
                            if (led_para != null)
                            {
                                byte activeEffect = data[2];
                                byte colorNum = data[5];
                                if (led_para.ActiveEffect == activeEffect)
                                {
                                    if (activeEffect != 0x12 && led_para.ActiveEffect < 128)
                                    {
                                        var colorList = new List<byte>();
                                        if (colorNum != 0)
                                        {
                                            for (int i = 0; i < colorNum; i++)
                                            {
                                                // Byte 5 counts the colours, and colour i sits at
                                                // bytes 6 + 3i to 8 + 3i; for example the second
                                                // colour is at bytes 9, 10 and 11.
                                                colorList.Add(data[(i * 3) + 6]);
                                                colorList.Add(data[(i * 3) + 7]);
                                                colorList.Add(data[(i * 3) + 8]);
                                            }
                                        }
                                        // An unchanged colour list does nothing, so identical
                                        // reports do not resend the effect.
                                        if (led_para.ColorList.SequenceEqual(colorList) == false)
                                        {
                                            led_para.ColorList = new List<byte>(colorList);
                                            {
                                                if (led_dev.SetLedEffect(regin_id, led_para.ActiveEffect, led_para.Flag, led_para.Speed, led_para.ColorList))
                                                {
                                                    if (LedEffectNotification != null && Global.CurrDevice == device)
                                                    {
                                                        LedEffectNotification(led_para.RegionId, led_para.ActiveEffect);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    if (activeEffect != 0x12 && led_para.ActiveEffect < 128)
                                    {
                                        led_para.ActiveEffect = activeEffect;
                                        {
                                            if (led_dev.SetLedEffect(regin_id, led_para.ActiveEffect, led_para.Flag, led_para.Speed, led_para.ColorList))
                                            {
                                                if (LedEffectNotification != null && Global.CurrDevice == device)
                                                {
                                                    LedEffectNotification(led_para.RegionId, led_para.ActiveEffect);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        private unsafe void WirelessNotificationProc(int devId, byte* data)
        {
            // devId indexes Global.WirelessDongles here, not AllDevices. Byte 2 is 1 for connect
            // and 2 for disconnect, and bytes 4-5 hold the big-endian pid of the paired device.
            // The TgDongle and TgRTDongle blocks below do the same steps.
            if (devId < Global.WirelessDongles.Count)
            {
                TgDongle tgRadio = Global.WirelessDongles[devId] as TgDongle;
                TgRTDongle osdRadio = Global.WirelessDongles[devId] as TgRTDongle;
                if (tgRadio != null)
                {
                    if (data[2] == 1)//connected
                    {
                        int pid = ((int)data[4] << 8) | (int)data[5];

                        foreach (var param in tgRadio.ConnectParam)
                        {
                            if (param.Pid == pid)
                            {
                                // Only a pair recorded with status 0 triggers arrival handling;
                                // this method itself only ever writes status 0.
                                if (param.Status == 0)//disconnected
                                {
                                    Global.DebugString(String.Format("========> connect, pid=0x{0:X4}, status={1}", pid, param.Status));
                                    if (Global.CheckNotificationFlag(NotificationIndex.Sleep))
                                    {
                                        var windows = this.GetNotificationWindow();
                                        var wnd = WndNotification.CheckDisconnectNotice((uint)param.Vid, (uint)pid, windows);
                                        if (wnd != null)
                                        {
                                            wnd.SetClose();
                                        }
                                    }
                                    Global.WaitForDeviceArrival(this, (uint)param.Vid, (uint)pid, 1);
                                }
                                break;
                            }
                        }

                    }
                    else if (data[2] == 2)
                    {//disconnected
                        int pid = ((int)data[4] << 8) | (int)data[5];
                        int j = 0;
                        foreach (var param in tgRadio.ConnectParam)
                        {
                            if (param.Pid == pid)
                            {
                                ConnectParameter cp = new ConnectParameter();
                                cp.Status = 0;
                                cp.Vid = param.Vid;
                                cp.Pid = param.Pid;
                                // The entry is replaced by index j instead of being changed
                                // through the loop variable.
                                tgRadio.ConnectParam[j] = cp;
                                Global.DebugString(String.Format("<======== disconnect, pid=0x{0:X4}, status={1}", pid, param.Status));
                                if (Global.CheckNotificationFlag(NotificationIndex.Sleep))
                                {
                                    DeviceBase _device = null;
                                    foreach (var device in Global.AllDevices)
                                    {
                                        if (device.Vid == param.Vid && device.Pid == param.Pid && device is IWireless)
                                        {
                                            _device = device;
                                            break;
                                        }
                                    }
                                    if (_device != null)
                                    {
                                        var windows = this.GetNotificationWindow();
                                        if (WndNotification.CheckNoticePage(_device, NotificationIndex.Sleep, windows))
                                        {
                                            var page = new PageNoticeText(_device is IMouse ? LangLibrary.Language.GetText(LangKey.PopupSleepMouse) : LangLibrary.Language.GetText(LangKey.PopupSleepKb),
                                                NotificationIndex.Sleep);
                                            // The sleep notice gets -1 where DPI popups pass 3000;
                                            // reconnecting closes it through CheckDisconnectNotice
                                            // and SetClose.
                                            var wnd = new WndNotification(this, windows, _device, page, -1);
                                            wnd.Show();
                                        }
                                    }
                                }
                                Global.WaitForDeviceRemove(this, (uint)param.Vid, (uint)pid, 1);
                                break;
                            }
                            j++;
                        }
                    }
                }
                if (osdRadio != null)
                {
                    if (data[2] == 1)//connected
                    {
                        
                        int pid = ((int)data[4] << 8) | (int)data[5];

                        foreach (var param in osdRadio.ConnectParam)
                        {
                            if (param.Pid == pid)
                            {
                                if (param.Status == 0)//disconnected
                                {
                                    Global.DebugString(String.Format("========> connect, pid=0x{0:X4}, status={1}", pid, param.Status));
                                    if (Global.CheckNotificationFlag(NotificationIndex.Sleep))
                                    {
                                        var windows = this.GetNotificationWindow();
                                        var wnd = WndNotification.CheckDisconnectNotice((uint)param.Vid, (uint)pid, windows);
                                        if (wnd != null)
                                        {
                                            wnd.SetClose();
                                        }
                                    }
                                    Global.WaitForDeviceArrival(this, (uint)param.Vid, (uint)pid, 1);
                                }
                                break;
                            }
                        }

                    }
                    else if (data[2] == 2)
                    {//disconnected
                        int pid = ((int)data[4] << 8) | (int)data[5];
                        int j = 0;
                        foreach (var param in osdRadio.ConnectParam)
                        {
                            if (param.Pid == pid)
                            {
                                ConnectParameter cp = new ConnectParameter();
                                cp.Status = 0;
                                cp.Vid = param.Vid;
                                cp.Pid = param.Pid;
                                osdRadio.ConnectParam[j] = cp;
                                Global.DebugString(String.Format("<======== disconnect, pid=0x{0:X4}, status={1}", pid, param.Status));
                                if (Global.CheckNotificationFlag(NotificationIndex.Sleep))
                                {
                                    DeviceBase _device = null;
                                    foreach (var device in Global.AllDevices)
                                    {
                                        if (device.Vid == param.Vid && device.Pid == param.Pid && device is IWireless)
                                        {
                                            _device = device;
                                            break;
                                        }
                                    }
                                    if (_device != null)
                                    {
                                        var windows = this.GetNotificationWindow();
                                        if (WndNotification.CheckNoticePage(_device, NotificationIndex.Sleep, windows))
                                        {
                                            var page = new PageNoticeText(_device is IMouse ? LangLibrary.Language.GetText(LangKey.PopupSleepMouse) : LangLibrary.Language.GetText(LangKey.PopupSleepKb),
                                                NotificationIndex.Sleep);
                                            var wnd = new WndNotification(this, windows, _device, page, -1);
                                            wnd.Show();
                                        }
                                    }
                                }
                                Global.WaitForDeviceRemove(this, (uint)param.Vid, (uint)pid, 1);
                                break;
                            }
                            j++;
                        }
                    }
                }
            }
        }

        private unsafe void ReportRateNotificationProc(int devId, byte* data)
        {
            // Bytes 2 and 3 are saved as the X and Y report rates on an IDpi device and raised for
            // the current device; no program-made-change check happens here.
            if (devId < Global.AllDevices.Count)
            {
                var device = Global.AllDevices[devId];

                if (device.IsSupportNotification)
                {
                    var rateX = data[2];
                    var rateY = data[3];
                    var dpiDevice = device as IDpi;
                    if (dpiDevice != null)
                    {
                        dpiDevice.SaveReportrateParam(rateX, rateY);
                        if (ReportRateChanged != null && Global.CurrDevice == device)
                        {
                            ReportRateChanged(rateX, rateY);
                        }
                    }
                }
            }
        }

        private unsafe void JMReportRateNotificationProc(int devId, byte* data)
        {
            // The report carries no rate. It is read back from the JmMouse with GetReportRate and
            // saved as Y, with X set to 0.
            if (devId < Global.AllDevices.Count)
            {
                var device = Global.AllDevices[devId];

                if (device.IsSupportNotification)
                {
                    byte param = 0;
                    if ((device as JmMouse).GetReportRate(ref param))
                    {
                        var dpiDevice = Global.AllDevices[devId] as IDpi;
                        if (dpiDevice != null)
                        {
                            dpiDevice.SaveReportrateParam(0, param);
                            if (ReportRateChanged != null && Global.CurrDevice == Global.AllDevices[devId])
                            {
                                ReportRateChanged(0, param);
                            }
                        }
                    }
                }
            }
        }

        private unsafe void WinLockNotificationProc(int devId, byte* data)
        {
            // Only for TgKeyboard. Byte 2 equal to 1 turns Win lock on and byte 3 equal to 1 turns
            // Mac mode on. A Win lock change shows its message, and a Mac mode change shows one
            // only when Win lock did not change. An open function page of the current device is
            // then refreshed through LanguageChanged.
            if (devId < Global.AllDevices.Count)
            {
                var device = Global.AllDevices[devId] as TgKeyboard;
                if (device != null)
                {
                    var profileCount = device.ObscProfiles.Count;
                    bool isWinLockChanged = false;

                    bool isMacModeChanged = false;
                    if (device.IsWinLock != (data[2] == 1))
                    {
                        device.IsWinLock = data[2] == 1;
                        isWinLockChanged = true;
                    }
                    if (device.IsMacMode != (data[3] == 1))
                    {
                        device.IsMacMode = data[3] == 1;
                        isMacModeChanged = true;
                    }
                    Global.DebugString(string.Format("IsWinLock={0}, IsMacMode={1}",device.IsWinLock,device.IsMacMode));
                    for (int i = 0; i < profileCount; i++)
                    {
                        // Every profile is rewritten through a clone, SetWinMacStatus and Copy,
                        // even when neither flag changed.
                        var profile = device.Clone(device.ObscProfiles[i]);
                        device.SetWinMacStatus(device.IsWinLock,device.IsMacMode, ref profile);
                        device.ObscProfiles[i].Copy(profile);
                    }

                    if (isWinLockChanged)
                    {
                        if (device.IsWinLock)
                        {
                            ShowNotification(LangLibrary.Language.GetText(LangKey.PopupWinLock), true, NotificationIndex.None);
                        }
                        else
                        {
                            ShowNotification(LangLibrary.Language.GetText(LangKey.PopupWinUnlock), true, NotificationIndex.None);
                        }
                    }
                    else if (isMacModeChanged)
                    {
                        ShowNotification(LangLibrary.Language.GetText(LangKey.MacOsChanged), true, NotificationIndex.None);
                    }

                    if (Global.CurrDevice == device)
                    {
                        var framepage = frameMain.Content;
                        if (Global.CurrDevice.ObscPages[(int)PageIndex.Function] == framepage)
                        {
                            (framepage as PageFunction).LanguageChanged();
                        }
                    }
                }
            }
        }
        private unsafe void GifNotificationProc(int devId, byte* data)
        {
            // Byte 2 is the 1-based GIF slot, stored 0-based on the LCD page's current table; for
            // example 3 becomes 2. This applies only to the current device with a PageLcd.
            if (devId < Global.AllDevices.Count)
            {
                var device = Global.AllDevices[devId];

                if (device.IsSupportNotification)
                {
                    var page = device.ObscPages[(int)PageIndex.Lcd] as PageLcd;
                    if (page != null)
                    {
                        if (Global.CurrDevice == Global.AllDevices[devId])
                        {
                            page.CurrentTable.ActiveId = (byte)(data[2] - 1);
                            if (LcdChanged != null)
                            {
                                LcdChanged(page.CurrentTable.ActiveId);
                            }
                        }
                    }
                }
            }
        }

        private unsafe void LightngModeChangedNotificationProc(int devId, byte* data)
        {
            // Only for IsJxFirmware devices. The report carries no effect: the effect after the
            // stored one is picked with LedInterface.NextLedEffect and applied with the stored
            // flag, speed and colours, and the stored brightness is sent again.
            if (devId < Global.AllDevices.Count)
            {
                var device = Global.AllDevices[devId];

                if (device.IsJxFirmware)
                {
                    int regionId = 0; //LED分区ID，n分区设置为n-1
                    var led_para = device.CurrentProfile.LedParams[regionId];//LED分区参数数组索引，0分区参数为点光
                    var led_dev = Global.AllDevices[devId] as ILed;
                    if (led_para != null && led_dev != null)
                    {
                        var activeEffect = LedInterface.NextLedEffect(led_dev, 0, led_para.ActiveEffect);

                        led_para.ActiveEffect = activeEffect;
                        byte regin_id = led_para.RegionId;
                        var valid = led_dev.SetLedEffect(regin_id, led_para.ActiveEffect, led_para.Flag, led_para.Speed, led_para.ColorList);
                        led_dev.SetLedBrigtness(device.sel_profile, led_para.RegionId, led_para.Brightness);
                        if (valid && LedEffectNotification != null && Global.CurrDevice == device)
                        {
                            LedEffectNotification(led_para.RegionId, led_para.ActiveEffect);
                        }
                    }
                }
            }
        }
        private unsafe void LightngModeResetNotificationProc(int devId, byte* data)
        {
            // Takes the effect from byte 2 and the brightness from byte 3 and sends both. The
            // effect is stored in led_para, but the brightness is not.
            if (devId < Global.AllDevices.Count)
            {
                var device = Global.AllDevices[devId];

                if (device.IsJxFirmware)
                {
                    int regionId = 0; //LED分区ID，n分区设置为n-1
                    var led_para = device.CurrentProfile.LedParams[regionId];//LED分区参数数组索引，0分区参数为点光
                    var led_dev = Global.AllDevices[devId] as ILed;
                    if (led_para != null && led_dev != null)
                    {
                        var ledEffect = data[2];
                        var brightness = data[3];

                        led_para.ActiveEffect = ledEffect;
                        byte regin_id = led_para.RegionId;
                        var valid = led_dev.SetLedEffect(regin_id, led_para.ActiveEffect, led_para.Flag, led_para.Speed, led_para.ColorList);
                        led_dev.SetLedBrigtness(device.sel_profile, led_para.RegionId, brightness);
                        if (valid && LedEffectNotification != null && Global.CurrDevice == device)
                        {
                            LedEffectNotification(led_para.RegionId, led_para.ActiveEffect);
                        }
                    }
                }
            }
        }
        private unsafe void PerformanceStatusChangedNotificationProc(int devId, byte* data)
        {
            // Only for IPerformaceInterface devices; the status byte is stored before the message
            // is shown.
            if (devId < Global.AllDevices.Count)
            {
                var device = Global.AllDevices[devId];
                var dev = device as IPerformaceInterface;
                if (dev != null)
                {
                    // data[2] 0 shows the offline text and any other value the online text. An
                    // open PageLedWelveren is told to refresh.
                    dev.PerformaceStatus = data[2];
                    var text = string.Format("{0} : {1}", LangLibrary.Language.GetText(LangKey.GamingMode),
                        (data[2] == 0) ? LangLibrary.Language.GetText(LangKey.OffLine) : LangLibrary.Language.GetText(LangKey.OnLine));
                    ShowNotification(text, true, NotificationIndex.None);
                    var page = frameMain.Content as PageLedWelveren;
                    if (page != null)
                    {
                        page.PerformanceChanged(true);
                    }
                }
            }
        }
        /// <summary>
        /// data[2] 1 shows the SOCD-on text and any other value the off text. An open
        /// PageFunctionWelveren receives the same boolean.
        /// </summary>
        private unsafe void SOCDModeNotificationProc(byte* data)
        {
            if (data[2] == 0x01)//key optim
            {
                ShowNotification(LangLibrary.Language.GetText(LangKey.SocdOpen), true, NotificationIndex.None);
            }
            else 
            {
                ShowNotification(LangLibrary.Language.GetText(LangKey.SocdClose), true, NotificationIndex.None);
            }
            var page = frameMain.Content as PageFunctionWelveren;
            if (page != null)
            {
                page.SOCDModeChanged(data[2] == 0x01);
            }
        }

        private unsafe void JmNotificationProc(RIDevice riDevice)
        {
            // Byte 1 equal to 0xB8 runs a driver-run key through NotificationJmProgram and then
            // still reaches the checks below. Byte 6 values 1 and 2 are DPI and report-rate
            // changes. Otherwise the byte 5 and byte 6 pair picks a keyboard effect change (0x8A,
            // 0x80) or a profile reset for a JmMouse (0x0A, 0x80) or a JmKeyboard (0x8A, 0x08).
            int devId = riDevice.devId;
            if (devId >= 0)
            {
                var data = riDevice.HidData.data;
                if (data[1] == 0xB8)
                {
                    // keyId is little-endian in bytes 6 and 7; for example 0x05 0x00 gives 5.
                    ushort keyId = (ushort)(data[6] | (data[7] << 8));
                    NotificationJmProgram(keyId);
                }

                if (data[6] == 1)
                {
                    JmDpiNotificationProc(devId, data);
                }
                else if (data[6] == 2)
                {
                    JMReportRateNotificationProc(devId, data);
                }
                //键盘效果模式改变
                else if ((data[5] == 0x8A) && (data[6] == 0x80))
                {
                    if (Global.AllDevices[devId] as JmKeyboard != null)
                    {
                        if (LedEffectChanged != null)
                        {
                            LedEffectChanged(0, 0);
                        }
                    }
                }
                else if ((data[5] == 0x0A) && (data[6] == 0x80))
                {
                    if (Global.AllDevices[devId] as JmMouse != null)
                    {
                        Global.WaitForResetProfile(devId, this, true, true);
                    }
                }
                else if ((data[5] == 0x8A) && (data[6] == 0x08))
                {
                    if (Global.AllDevices[devId] as JmKeyboard != null)
                    {
                        Global.WaitForResetProfile(devId, this, true, true);
                    }
                }
            }
        }
        /// <summary>
        /// Dpi改变
        /// </summary>
        /// <param name="devId"></param>
        /// <param name="data"></param>
        private unsafe void JmDpiNotificationProc(int devId, byte* data)
        {
            // The stage is read back from the mouse with GetSensorDpiStage (0-based), stored as
            // the 1-based ActiveStage and saved. Listeners and the popup get that stage's values
            // only when the number changed; for example sensor stage 1 reads entries 2 and 3.
            if (devId < Global.AllDevices.Count)
            {
                var device = Global.AllDevices[devId];
                var jmDevice = device as JmMouse;
                if (jmDevice != null)
                {
                    // 刷新DPI相关值
                    byte sensorId = 0;
                    if (jmDevice.GetSensorDpiStage(device.CurrentProfile.ProfileId, ref sensorId))
                    {
                        var dpiParam = device.CurrentProfile.DpiParam;
                        Byte preStage = dpiParam.ActiveStage;
                        dpiParam.ActiveStage = (byte)(sensorId + 1);
                        Byte newStage = (byte)(sensorId + 1);
                        (device as IDpi).SaveSensorDpiParam(dpiParam.ActiveStage, dpiParam.DpiValueList, dpiParam.LevelCount);

                        if (preStage != newStage)
                        {
                            int dpiX = dpiParam.DpiValueList[sensorId * 2];
                            int dpiY = dpiParam.DpiValueList[(sensorId * 2) + 1];
                            if (DpiChangedNotification != null)
                            {
                                if (Global.CurrDevice == device)
                                {
                                    DpiChangedNotification(dpiX, dpiY);
                                }
                            }

                            if (Global.CheckNotificationFlag(NotificationIndex.Dpi))
                            {
                                var windows = this.GetNotificationWindow();
                                if (WndNotification.CheckNoticePage(device, NotificationIndex.Dpi, windows))
                                {
                                    var page = new PageNoticeDpi(dpiX, dpiParam.ActiveStage);
                                    var wnd = new WndNotification(this, windows, device, page, 3000);
                                    wnd.Show();
                                }
                                else
                                {
                                    WndNotification.SetDpiNotice(device, windows, dpiX, dpiParam.ActiveStage);
                                }
                            }
                        }
                    }
                }
            }
        }

        private unsafe void QfNotificationProc(RIDevice riDevice)
        {
            // After the range check, the first 10 report bytes are copied into a 17-byte array for
            // the byte[] handlers, which read bytes 6 and 7; the other 7 stay zero.
            int devId = riDevice.devId;
            if ((devId < 0) || (devId >= Global.AllDevices.Count))
            {
                return;
            }
            var device = Global.AllDevices[devId];
            var data = riDevice.HidData.data;
            byte[] param = new byte[17];
            Marshal.Copy((IntPtr)data, param, 0, 10);
            // The Qf mice hold the Jm button records (0x0C for the driver-run keys): their key
            // notice is taken as the Jm one (chosen, JmNotificationProc's 0xB8).
            if (data[1] == 0xB8)
            {
                NotificationJmProgram((ushort)(data[6] | (data[7] << 8)));
                return;
            }
            if (data[6] == 0x01)
            {
                QfDpiNotificationProc(device, param);
            }
            else if (data[6] == 0x20)
            {
                QfLightngModeChangedNotificationProc(device, param);
            }
        }
        private void QfDpiNotificationProc(BelteTor.DeviceBase device, byte[] data)
        {
            // Only for QfMouse. Byte 7 is the 0-based stage. Unlike the Jm and Ld handlers, the
            // new stage is only set on the profile and not saved through SaveSensorDpiParam.
            var qfDevice = device as QfMouse;
            if (qfDevice != null)
            {
                var sensorId = data[7];
                var dpiParam = device.CurrentProfile.DpiParam;
                byte preStage = dpiParam.ActiveStage;
                dpiParam.ActiveStage = (byte)(sensorId + 1);
                Byte newStage = (byte)(sensorId + 1);
                if (preStage != newStage)
                {
                    int dpiX = dpiParam.DpiValueList[sensorId * 2];
                    int dpiY = dpiParam.DpiValueList[(sensorId * 2) + 1];
                    if (DpiChangedNotification != null)
                    {
                        if (Global.CurrDevice == device)
                        {
                            DpiChangedNotification(dpiX, dpiY);
                        }
                    }

                    if (Global.CheckNotificationFlag(NotificationIndex.Dpi))
                    {
                        var windows = this.GetNotificationWindow();
                        if (WndNotification.CheckNoticePage(device, NotificationIndex.Dpi, windows))
                        {
                            var page = new PageNoticeDpi(dpiX, dpiParam.ActiveStage);
                            var wnd = new WndNotification(this, windows, device, page, 3000);
                            wnd.Show();
                        }
                        else
                        {
                            WndNotification.SetDpiNotice(device, windows, dpiX, dpiParam.ActiveStage);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same dispatch on byte 6 as the RIDevice overload, for a report already held as a byte
        /// array.
        /// </summary>
        public void QfNotificationProc(DeviceBase device, byte[] data)
        {
            if (data[6] == 0x01)
            {
                QfDpiNotificationProc(device, data);
            }
            else if (data[6] == 0x20)
            {
                QfLightngModeChangedNotificationProc(device, data);
            }
        }

        private void QfLightngModeChangedNotificationProc(BelteTor.DeviceBase device,byte[] data)
        {
            // Steps the stored effect to the next one with NextLedEffect and tells listeners for
            // the current device. Unlike LightngModeChangedNotificationProc, nothing is sent to
            // the device.
            int regionId = 0; //LED分区ID，n分区设置为n-1
            var led_para = device.CurrentProfile.LedParams[regionId];//LED分区参数数组索引，0分区参数为点光
            var led_dev = device as ILed;
            if (led_para != null && led_dev != null)
            {
                var activeEffect = LedInterface.NextLedEffect(led_dev, 0, led_para.ActiveEffect);

                led_para.ActiveEffect = activeEffect;
                byte regin_id = led_para.RegionId;
                if (LedEffectNotification != null && Global.CurrDevice == device)
                {
                    LedEffectNotification(led_para.RegionId, led_para.ActiveEffect);
                }
            }   
        }

        private unsafe void AlexsaNotificationProc(RIDevice riDevice)
        {
            int devId = riDevice.devId;
            if (devId >= 0)
            {
                var data = riDevice.HidData.data;
                if (data[6] == 1)//dpi
                {

                }
                else if (data[6] == 2)//report rate
                {


                }
                else if (data[6] == 4) //profile
                {

                }
            }
        }

        private unsafe void HyNotificationProc(RIDevice riDevice)
        {
            // Handles change reports for HyDevice and HyOHIDDevice. Bytes 1-3 form a little-endian
            // change mask and bytes 4-5 a 16-bit lock state. Each set bit is handled on its own,
            // so one report can raise several events. HyKeyboard takes the first branch and every
            // other device the second, which handles more bits.
            int devId = riDevice.devId;
            if (devId >= 0 && devId < Global.AllDevices.Count)
            {
                var data = riDevice.HidData.data;
                if (data != null)
                {
                    // For example bytes 0x81 0x00 0x00 give 0x0081, which sets bit 0x0001 (effect)
                    // and bit 0x0080 (travel mode).
                    var changeFlag = data[1] | (data[2] << 8) | (data[3] << 16);
                    var lockState = (short)(data[4] | (data[5] << 8));
                    if (Global.AllDevices[devId] as HyKeyboard != null)
                    {
                        if ((changeFlag & 0x0001) != 0)
                        {
                            var effectid = data[6];
                            // Effect id 0xFF is not passed on.
                            if (LedEffectNotification != null && effectid != 0xff)
                            {
                                LedEffectNotification(0x01, effectid);
                            }
                        }

                        if ((changeFlag & 0x0002) != 0 || (changeFlag & 0x0004) != 0)
                        {
                            var brightness = data[7];
                            if (LedBrightnessChanged != null)
                            {
                                LedBrightnessChanged(0x01, brightness);
                            }
                        }

                        if ((changeFlag & 0x0008) != 0 || (changeFlag & 0x0010) != 0)
                        {
                            var speed = data[8];
                            if (LedSpeedChanged != null)
                            {
                                LedSpeedChanged(0x00, speed);
                            }
                        }
                        if ((changeFlag & 0x0020) != 0 || (changeFlag & 0x4000) != 0)
                        {
                            var keyboard = Global.AllDevices[devId] as HyKeyboard;
                            if (keyboard != null)
                            {
                                var profile = keyboard.Clone(keyboard.CurrentProfile);
                                keyboard.SetWinMacStatus(keyboard.IsWinLock,keyboard.IsMacMode, ref profile);
                                keyboard.CurrentProfile.Copy(profile);
                                ShowNotification(LangLibrary.Language.GetText(LangKey.PopupChangeProfile), true, NotificationIndex.None);

                                if (Global.CurrDevice == keyboard)
                                {
                                    var framepage = frameMain.Content;
                                    if (Global.CurrDevice.ObscPages[(int)PageIndex.Function] == framepage)
                                    {
                                        var page= framepage as PageFunctionHy;
                                        if(page!=null)
                                        {
                                            page.LanguageChanged();
                                        } 
                                    }
                                }
                            }
                        }
                        if ((changeFlag & 0x0040) != 0)
                        {
                            Global.WaitForResetProfile(devId, this, true, true);
                        }
                        if ((changeFlag & 0x0080) != 0)
                        {
                            // Lock-state bit 0x0004 set gives 1, clear gives 0.
                            byte param = (byte)(((lockState & 0x0004) == 0x0004) ? 1 : 0);
                            if(HyDeviceTravelModeChanged!=null)
                            {
                                HyDeviceTravelModeChanged(param);
                            }
                        }
                        if ((changeFlag & 0x0100) != 0)
                        {
                            // The opposite way round to the travel bit: lock-state bit 0x0008 set
                            // gives 0 and clear gives 1.
                            byte param = (byte)(!((lockState & 0x0008) == 0x0008) ? 1 : 0);
                            if (HyDeviceLedReverseChanged != null)
                            {
                                HyDeviceLedReverseChanged(0x00, param);
                            }
                        }


                        if ((changeFlag & 0x0200) != 0)
                        {
                            // Lock-state bit 0x0010 is the Win lock, and each change shows the
                            // matching message.
                            bool isLock = (lockState & 0x0010) == 0x0010;
                            var keyboard = Global.AllDevices[devId] as HyKeyboard;
                            if (keyboard != null)
                            {
                                keyboard.IsWinLock = isLock;
                                if (keyboard.IsWinLock)
                                {
                                    ShowNotification(LangLibrary.Language.GetText(LangKey.PopupWinLock), true, NotificationIndex.None);
                                }
                                else
                                {
                                    ShowNotification(LangLibrary.Language.GetText(LangKey.PopupWinUnlock), true, NotificationIndex.None);
                                }

                                if (Global.CurrDevice == keyboard)
                                {
                                    var framepage = frameMain.Content;
                                    if (Global.CurrDevice.ObscPages[(int)PageIndex.Function] == framepage)
                                    {
                                        (framepage as PageFunction).LanguageChanged();
                                    }
                                }
                            }
                        }
                        if ((changeFlag & 0x0400) != 0)
                        {
                            var device = Global.AllDevices[devId] as HyDevice;
                            if (device != null)
                            {
                                byte preFunc = 0, preParam = 0;
                                // The side LED's (region 0x04) effect is read back from the device
                                // and converted with HySideLedEffectConvertToHyLedEffect before it
                                // is raised.
                                if (device.GetSideLedEffce(device.CurrentProfile.ProfileId, 0x04, ref preFunc, ref preParam))
                                {
                                    byte efftid = HyDeviceBase.HySideLedEffectConvertToHyLedEffect(preFunc);
                                    if (LedEffectNotification != null)
                                    {
                                        LedEffectNotification(0x04, efftid);
                                    }
                                }
                            }
                        }
                        if ((changeFlag & 0x0800) != 0 || (changeFlag & 0x1000) != 0)
                        {
                            if (Global.AllDevices[devId] as HyDevice != null)
                            {
                                var device = Global.AllDevices[devId] as HyDevice;
                                if (device != null)
                                {
                                    byte preFunc = 0, preParam = 0;
                                    if (device.GetSideLedEffce(device.CurrentProfile.ProfileId, 0x04, ref preFunc, ref preParam))
                                    {
                                        if (LedEffectNotification != null)
                                        {
                                            LedBrightnessChanged(0x04, preParam);
                                        }
                                    }
                                }
                            }                           
                        }
                    }
                    else
                    {
                        if ((changeFlag & 0x0001) != 0)
                        {
                            byte param = data[6];
                            if (LedEffectNotification != null && param != 0xFF)
                            {
                                LedEffectNotification(0x01, param);
                            }
                        }

                        if ((changeFlag & 0x0002) != 0 || (changeFlag & 0x0004) != 0)
                        {
                            var brightness = data[7];
                            if (LedBrightnessChanged != null)
                            {
                                if (Global.AllDevices[devId] as HyOHIDDevice != null)
                                {
                                    // HyOHIDDevice brightness is the low nibble of byte 7; for
                                    // example 0x35 gives 5. Other devices pass the whole byte.
                                    brightness = (byte)(data[7]&0x0f);
                                    LedBrightnessChanged(0x01, brightness);
                                }
                                else
                                {
                                    LedBrightnessChanged(0x01, brightness);
                                }

                            }
                        }

                        if ((changeFlag & 0x0008) != 0 || (changeFlag & 0x0010) != 0)
                        {
                            if (Global.AllDevices[devId] as HyOHIDDevice != null)
                            {
                                // Speed comes from the low nibble of byte 10, and only for
                                // HyOHIDDevice; other devices in this branch raise no speed
                                // change.
                                var speed = (byte)(data[10]&0x0f);
                                if (LedSpeedChanged != null)
                                {
                                    LedSpeedChanged(0x00, speed);
                                }

                            }
                        }
                        if ((changeFlag & 0x0020) != 0)
                        {
                            var keyboard = Global.AllDevices[devId] as HyOHIDKeyboard;
                            if (keyboard != null)
                            {
                                var profile = keyboard.Clone(keyboard.CurrentProfile);
                                keyboard.SetWinMacStatus(keyboard.IsWinLock, keyboard.IsMacMode, ref profile);
                                keyboard.CurrentProfile.Copy(profile);
                                ShowNotification(LangLibrary.Language.GetText(LangKey.PopupChangeProfile), true, NotificationIndex.None);

                                if (Global.CurrDevice == keyboard)
                                {
                                    var framepage = frameMain.Content;
                                    if (Global.CurrDevice.ObscPages[(int)PageIndex.Function] == framepage)
                                    {
                                        (framepage as PageFunctionHyOHID).LanguageChanged();
                                    }
                                }
                            }
                        }
                        if ((changeFlag & 0x0040) != 0)
                        {
                            Global.WaitForResetProfile(devId, this, true, true);
                        }
                        if ((changeFlag & 0x0080) != 0)
                        {
                            byte param = (byte)(((lockState & 0x0004) == 0x0004) ? 1 : 0);
                            if (HyDeviceTravelModeChanged != null)
                            {
                                HyDeviceTravelModeChanged(param);
                            }
                        }
                        if ((changeFlag & 0x0100) != 0)
                        {
                            byte param = (byte)(!((lockState & 0x0008) == 0x0008) ? 1 : 0);
                            if (HyDeviceLedReverseChanged != null)
                            {
                                HyDeviceLedReverseChanged(0x00, param);
                            }
                        }


                        if ((changeFlag & 0x0200) != 0)
                        {
                            bool isLock = (lockState & 0x0010) == 0x0010;
                            if (Global.AllDevices[devId] as HyOHIDKeyboard != null)
                            {
                                var hyHidOsdKeyboard = Global.AllDevices[devId] as HyOHIDKeyboard;
                                if (hyHidOsdKeyboard != null)
                                {
                                    hyHidOsdKeyboard.IsWinLock = isLock;
                                    if (hyHidOsdKeyboard.IsWinLock)
                                    {
                                        ShowNotification(LangLibrary.Language.GetText(LangKey.PopupWinLock), true, NotificationIndex.None);
                                    }
                                    else
                                    {
                                        ShowNotification(LangLibrary.Language.GetText(LangKey.PopupWinUnlock), true, NotificationIndex.None);
                                    }

                                    if (Global.CurrDevice == hyHidOsdKeyboard)
                                    {
                                        var framepage = frameMain.Content;
                                        if (Global.CurrDevice.ObscPages[(int)PageIndex.Function] == framepage)
                                        {
                                            (framepage as PageFunction).LanguageChanged();
                                        }
                                    }
                                }
                            }
                        }
                        if ((changeFlag & 0x0400) != 0)
                        {
                            var device = Global.AllDevices[devId] as HyOHIDDevice;
                            if(device!=null)
                            {
                                byte param = 0,preFunc = 0 , preParam =0;
                                if(device.GetSideLedEffce(device.CurrentProfile.ProfileId, 0x04, ref preFunc, ref preParam))
                                {
                                    byte efftid = 0;
                                    if((device as HyOHIDDeviceBase).IsStripLed)
                                    {
                                        // IsStripLed selects the V2 converter for the side effect.
                                        efftid = HyOHIDDeviceBase.HyOHIDSideLedEffectConvertToHyLedEffectV2(preFunc);
                                    }
                                    else
                                    {
                                        efftid = HyOHIDDeviceBase.HySideLedEffectConvertToHyLedEffect(preFunc);
                                    }
                                    
                                    if (LedEffectNotification != null)
                                    {
                                        LedEffectNotification(0x04, efftid);
                                    }
                                }
                            }
                        }
                        if ((changeFlag & 0x0800) != 0 || (changeFlag & 0x1000) != 0)
                        {
                            if (Global.AllDevices[devId] as HyOHIDDevice != null)
                            {
                                var device = Global.AllDevices[devId] as HyOHIDDevice;
                                if (device != null)
                                {
                                    byte preFunc = 0, preParam = 0;
                                    if (device.GetSideLedEffce(device.CurrentProfile.ProfileId, 0x04, ref preFunc, ref preParam))
                                    {
                                        if (LedEffectNotification != null)
                                        {
                                            LedBrightnessChanged(0x04, preParam);
                                        }
                                    }
                                }
                            }
                        }
                        if ((changeFlag & 0x2000) != 0)
                        {
                            var keyboard = Global.AllDevices[devId] as HyOHIDKeyboard;
                            if (keyboard != null)
                            {
                                {
                                    var profile = keyboard.Clone(keyboard.CurrentProfile);
                                    keyboard.SetWinMacStatus(keyboard.IsWinLock, keyboard.IsMacMode, ref profile);
                                    keyboard.CurrentProfile.Copy(profile);
                                    ShowNotification(LangLibrary.Language.GetText(LangKey.PopupChangeProfile), true, NotificationIndex.None);
                                    if (Global.CurrDevice == keyboard)
                                    {
                                        var framepage = frameMain.Content;
                                        if (Global.CurrDevice.ObscPages[(int)PageIndex.Function] == framepage)
                                        {
                                            (framepage as PageFunctionHyOHID).LanguageChanged();
                                        }
                                    }
                                }
                            }
                        }
                        if ((changeFlag & 0x4000) != 0)
                        {
                            if (Global.AllDevices[devId] as HyOHIDKeyboard != null)
                            {
                                var hyHidOsdKeyboard = Global.AllDevices[devId] as HyOHIDKeyboard;
                                if (hyHidOsdKeyboard != null)
                                {
                                    // The report-rate index is the top 3 bits of byte 4; for
                                    // example 0x40 gives 2. Indices below 3 show a modal
                                    // high-poll-rate notice before listeners are told, when that
                                    // notification is enabled.
                                    byte keyId = (byte)(data[4] >> 5);
                                    if ((keyId < 3) && Global.CheckNotificationFlag(NotificationIndex.HighReportRate))
                                    {
                                        var message = LangLibrary.Language.GetText(LangKey.PopHighPollRate);

                                        var wr = new WndNoticeMsgBox(LangLibrary.Language.GetText(LangKey.Notice), message, NotificationIndex.HighReportRate);
                                        wr.Owner = this;
                                        wr.ShowDialog();
                                    }
                                    if (HyOHIDReportRateChanged != null)
                                    {
                                        HyOHIDReportRateChanged(keyId);
                                    }
                                }
                            }
                            else
                            {
                                var keyboard = Global.AllDevices[devId] as HyKeyboard;
                                if (keyboard != null)
                                {
                                    var profile = keyboard.Clone(keyboard.CurrentProfile);
                                    keyboard.SetWinMacStatus(keyboard.IsWinLock, keyboard.IsMacMode, ref profile);
                                    keyboard.CurrentProfile.Copy(profile);
                                    ShowNotification(LangLibrary.Language.GetText(LangKey.PopupChangeProfile), true, NotificationIndex.None);

                                    if (Global.CurrDevice == keyboard)
                                    {
                                        var framepage = frameMain.Content;
                                        if (Global.CurrDevice.ObscPages[(int)PageIndex.Function] == framepage)
                                        {
                                            (framepage as PageFunctionHyOHID).LanguageChanged();
                                        }
                                    }
                                }
                            }
                        }
                        if ((changeFlag & 0x8000) != 0)
                        {
                            int currentProfileId=Thread.CurrentThread.ManagedThreadId;
                            // Bits 2-3 of byte 5 pick the layout: 0x04, 0x00 and 0x08 set
                            // DeviceMode and queue a physical-mode change. For 0x0C nothing is
                            // queued, but KbModeChanged is still raised with the unchanged mode.
                            var currentProLayout = (byte)(data[5] & 0x0c);
                            if (Global.AllDevices[devId] as HyOHIDDevice != null)
                            {
                                var device = Global.AllDevices[devId] as HyOHIDDevice;
                                if (currentProLayout == 0x04)
                                {
                                    device.DeviceMode = HyOHIDDeviceBase.OHIDDeviceMode.NinthSystemLayout;
                                    var param = new DevicePhysicModeChanged(((byte)device.DeviceMode), 0, device);
                                    // Enqueued under HyLock because the draining thread reads and
                                    // clears the queue under the same lock.
                                    lock (HyLock)
                                    {
                                        QueueHyOHIDPhyModeChanged.Enqueue(param);
                                    }
                                }
                                else if (currentProLayout == 0x00)
                                {
                                    device.DeviceMode = HyOHIDDeviceBase.OHIDDeviceMode.Japan;

                                    var param = new DevicePhysicModeChanged(((byte)device.DeviceMode), 0, device);
                                    lock (HyLock)
                                    {
                                        QueueHyOHIDPhyModeChanged.Enqueue(param);
                                    }
                                }
                                else if (currentProLayout == 0x08)
                                {
                                    device.DeviceMode = HyOHIDDeviceBase.OHIDDeviceMode.MacSystemLayout;
                                    var param = new DevicePhysicModeChanged(((byte)device.DeviceMode), 0, device);
                                    lock (HyLock)                              
                                    {
                                        QueueHyOHIDPhyModeChanged.Enqueue(param);
                                    }
                                }
                                if (Global.KbModeChanged != null)
                                {
                                    Global.KbModeChanged((byte)device.DeviceMode);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles reports passed in as bytes, with byte 7 choosing the type. 0xC5 sets a LdMouse's
        /// stage from byte 11, stored 1-based, and saves it, telling listeners and the popup on a
        /// change. 0xB1 is a LdDongle link report: byte 19 equal to 0xFF removes the paired device,
        /// and anything else starts its arrival; both use type 1.
        /// </summary>
        public void LdNotificationProc(BelteTor.DeviceBase device, byte[] data)
        {
            if (data[7] == 0xc5)//sensor dpi
            {
                if (device is LdMouse)
                {
                    // For example byte 11 equal to 2 makes stage 3, which reads entries 4 and 5 of
                    // DpiValueList.
                    byte sensorId = (byte)(data[11] + 1);
                    var dpiParam = device.CurrentProfile.DpiParam;
                    Byte preStage = dpiParam.ActiveStage;
                    dpiParam.ActiveStage = sensorId;
                    Byte newStage = sensorId;
                    (device as IDpi).SaveSensorDpiParam(dpiParam.ActiveStage, dpiParam.DpiValueList, dpiParam.LevelCount);

                    if (preStage != newStage)
                    {
                        int dpiX = dpiParam.DpiValueList[(sensorId - 1) * 2];
                        int dpiY = dpiParam.DpiValueList[((sensorId - 1) * 2) + 1];
                        if (DpiChangedNotification != null)
                        {
                            if (Global.CurrDevice == device)
                            {
                                DpiChangedNotification(dpiX, dpiY);
                            }
                        }

                        if (Global.CheckNotificationFlag(NotificationIndex.Dpi))
                        {
                            var windows = this.GetNotificationWindow();
                            if (WndNotification.CheckNoticePage(device, NotificationIndex.Dpi, windows))
                            {
                                var page = new PageNoticeDpi(dpiX, dpiParam.ActiveStage);
                                var wnd = new WndNotification(this, windows, device, page, 3000);
                                wnd.Show();
                            }
                            else
                            {
                                WndNotification.SetDpiNotice(device, windows, dpiX, dpiParam.ActiveStage);
                            }
                        }
                    }
                }

            }
            else if (data[7] == 0xB1)
            {
                // The paired device is the first LdDevice whose Pid equals the dongle's
                // ConnectablePid[0]; if none is found, a disconnect does nothing.
                var osdRadio = device as LdDongle;
                if (osdRadio != null)
                {
                    if (data[19] == 0xff)//disconnected
                    {
                        LdDevice _device = null;
                        foreach (var dev in Global.AllDevices)
                        {
                            if (dev is LdDevice && dev.Pid == osdRadio.ConnectablePid[0])
                            {
                                _device = dev as LdDevice;
                                break;
                            }
                        }

                        if (_device != null)
                        {
                            var pid = _device.Pid;
                            Global.WaitForDeviceRemove(this, _device.Vid, pid, 1);
                        }
                        
                    }
                    else
                    {
                        var pid = osdRadio.ConnectablePid[0];
                        Global.WaitForDeviceArrival(this, osdRadio.Vid, (uint)pid, 1);
                    }
                }
            }
        }
        /// <summary>
        /// Carries out the program (208), file (209) or text (210) key the 0xB8 notice names, through
        /// VirtualFunctionProc as on a press (keyParam 0x0100). The notice gives the firmware's key
        /// id, so a mouse's buttons are matched through its CorrectKeyId. A Jm or Qf mouse holds only
        /// the normal layer (its Fn-layer keys stay in the profile), so only that layer is its own.
        /// </summary>
        public unsafe void NotificationJmProgram(ushort keyId)
        {
            var jmMouse = Global.CurrDevice as JmMouse;
            var qfMouse = Global.CurrDevice as QfMouse;
            // Other devices search the normal layer, then the Fn layer. break leaves only the
            // inner loop, so each layer runs at most its first match.
            var layers = jmMouse != null || qfMouse != null ? new[] { Global.CurrDevice.ObscKeyButtons }
                : new[] { Global.CurrDevice.ObscKeyButtons, Global.CurrDevice.ObscFnKeyButtons };
            foreach (var layer in layers)
            {
                foreach (var param in layer)
                {
                    int firmwareKeyId = jmMouse != null ? jmMouse.CorrectKeyId(param.KeyId) : qfMouse != null ? qfMouse.CorrectKeyId(param.KeyId) : param.KeyId;
                    if (param.FunctionId >= 208 && param.FunctionId <= 210 && keyId == firmwareKeyId)
                    {
                        // IndexOf gives the device index for devId, or -1 when the current device
                        // is not in Global.AllDevices.
                        var vParam = GetVirtualFunctionParam(param, Global.CurrDevice.Vid, Global.CurrDevice.Pid, 0x0100, layer == Global.CurrDevice.ObscFnKeyButtons, Global.AllDevices.IndexOf(Global.CurrDevice));
                        VirtualFunctionProc((IntPtr)(&vParam));
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when Process.Start returns null, which it does when no new process was
        /// started.
        /// </summary>
        public bool StartProcess(string path)
        {
            return Process.Start(path) == null;
        }

        private unsafe IntPtr SupportMouseProc(int devId, InterceptionData interception, byte[] data, ref bool handled)
        {
            // Handles an intercepted mouse stroke for a configured device. A keyParam of 0 is
            // movement and returns 1 with handled set. For a button, the low byte is mapped to a
            // profile key index and the normal or Fn binding is chosen. A binding that differs
            // from the default profile goes to DataSource; one equal to the default returns 1
            // unless the focus mask is open. The raw stroke then goes to listeners.
            IntPtr result = IntPtr.Zero;
            DeviceBase device = Global.AllDevices[devId];
            var iMouse = Global.AllDevices[devId] as IMouse;
            if (iMouse != null)
            {
                if (interception.keyParam > 0)
                {
                     ProfileBase profile = device.CurrentProfile;                   
                    if (profile == null)
                    {
                        return result;
                    }

                    // An index outside the profile's buttons returns 1 with handled set when no
                    // focus mask is open, and 0 otherwise.
                    int matrix = iMouse.GetKeyIndex(interception.keyParam & 0x00ff);                    
                    ProfileBase fnprofileDefault = device.ProfileDefalut;
                    if (matrix >= profile.ButtonsParam.Count || matrix < 0)
                    {
                        if (_winFocusMask == null)
                        {
                            handled = true;
                            result = (IntPtr)1;
                        }
                        return result;
                    }

                    //是否Fn组合
                    bool isFnMode = Global.IsFnMode();
                    if (isFnMode && profile.ButtonsParam[matrix].FunctionId == 10)
                    {
                        if (profile.ButtonsParam[matrix].Data[0] == 64 || profile.ButtonsParam[matrix].Data[0] == 77)
                        {
                            isFnMode = false;
                        }
                    }

                    // A press records the Fn state per key, so its release uses the same layer
                    // even if Fn changed in between. IsPressed is set only for low bytes below
                    // 0x0A.
                    if (((interception.keyParam >> 8) & 0x01) == 0x01)
                    {
                        iMouse.KeyFnState[matrix] = isFnMode;
                        iMouse.IsPressed[matrix] = (interception.keyParam & 0x00ff) < 0x0a ? true : false;
                    }
                    else
                    {
                        isFnMode = iMouse.KeyFnState[matrix];
                        iMouse.IsPressed[matrix] = false;
                    }

                    var param = (isFnMode == true || DataSource.IsKyeBindingFn(profile.ButtonsParam[matrix].KeyId,0) ==true)? profile.FnButtonsParam[matrix] : profile.ButtonsParam[matrix];

                    // Comparing with the default profile's binding decides whether DataSource has
                    // to run a function for this button.
                    var valParam = fnprofileDefault.ButtonsParam[matrix];
                    if (!param.Compare(valParam))
                    {
                        VirtualFunctionParam Param = GetVirtualFunctionParam(param, interception.vid, interception.pid, interception.keyParam, isFnMode,devId);

                        if (_winFocusMask == null)
                        {
                            DataSource.SetMouseVirturalFunction((int)&Param, DataSource.callbackFunc);
                        }
                        else
                        {
                            // While the focus mask is open, only functions 211 and 4 reach
                            // DataSource.
                            if (param.FunctionId == 211 || param.FunctionId == 4)
                            {
                                DataSource.SetMouseVirturalFunction((int)&Param, DataSource.callbackFunc);
                            }
                        }
                    }
                    else
                    {
                        if (_winFocusMask == null)
                        {
                            handled = true;
                            result = (IntPtr)1;
                        }
                        // Wheel functions 4 and 5 equal to the default still drive the wheel,
                        // through DealWithWheel with their first data byte.
                        if ((int)param.FunctionId == 4 || (int)param.FunctionId == 5)
                        {
                            DataSource.DealWithWheel(param.Data[0]);
                        }
                    }

                    // 光效响应
                    if ((interception.keyParam >> 8) == 1)//按下状态
                    {
                        if (device.IsSupportLed)
                        {
                            if (device is TgDevice)
                            {
                                if ((device as TgDevice).MainRegion.LedDynamic.KeyDown[matrix] == 0)
                                {
                                    (device as TgDevice).MainRegion.LedDynamic.KeyDown[matrix] = 1;
                                    (device as TgDevice).MainRegion.LedDynamic.ReactiveParams[0].Step = 0;
                                    // AreaReactiveParams can be shorter than the button count; an
                                    // index past its end falls back to entry 0.
                                    if (matrix >= (device as TgDevice).MainRegion.LedDynamic.AreaReactiveParams.Count)
                                    {
                                        matrix = 0;
                                    }
                                    (device as TgDevice).MainRegion.LedDynamic.AreaReactiveParams[matrix].Step = 0;
                                }
                            }
                        }
                        // On a press, DealWithWheelData resizes an open focus mask for function 4.
                        DealWithWheelData(param, 0);
                    }
                    else
                    {
                        if (device.IsSupportLed)
                        {
                            if (device is TgDevice)
                            {
                                (device as TgDevice).MainRegion.LedDynamic.KeyDown[matrix] = 0;
                                (device as TgDevice).MainRegion.LedDynamic.ReactiveParams[0].Step = 2;
                                if (matrix >= (device as TgDevice).MainRegion.LedDynamic.AreaReactiveParams.Count)
                                {
                                    matrix = 0;
                                }
                                (device as TgDevice).MainRegion.LedDynamic.AreaReactiveParams[matrix].Step = 1;
                            }
                        }

                        // Releasing any function other than 211 and 4 closes the focus mask.
                        if (_winFocusMask != null)
                        {
                            if (param.FunctionId != 211 && param.FunctionId != 4)
                            {
                                _winFocusMask.Exit();
                                _winFocusMask = null;
                            }
                        }
                    }
                }
                else
                {
                    // Movement also moves the focus mask when it is open.
                    handled=true;
                    result = (IntPtr)1;
                    if (_winFocusMask != null)
                    {
                        _winFocusMask.MousePositionChanged();
                    }
                }

                if (MouseDataArrived != null)
                {
                    MOUSE_INPUT_DATA mouse_input_Data = ToolLibrary.ObjectOperator.ByteToStructure<MOUSE_INPUT_DATA>(data);
                    MouseDataArrived(mouse_input_Data);
                }

                if (MouseCalibrateDataArrived != null )
                {
                    if(device == Global.CurrDevice)
                    {
                        MOUSE_INPUT_DATA mouse_input_Data = ToolLibrary.ObjectOperator.ByteToStructure<MOUSE_INPUT_DATA>(data);
                        MouseCalibrateDataArrived(mouse_input_Data);
                    }
                }
            }
            return result;
        }

        private unsafe IntPtr SupportKeyboardProc(int devId, InterceptionData interception, byte[] data,IntPtr wparam, ref bool handled)
        {
            // Handles an intercepted keyboard stroke for a configured keyboard. The make code
            // becomes a virtual key, is corrected by VirtualKeyCorrection and becomes a HID usage
            // id, which gives the key index. Press and release drive the TgDevice reactive LED
            // steps, and the Fn layer is remembered from a key's first press. A binding that
            // differs from the default and is not function 66 goes to DataSource.
            IntPtr result = IntPtr.Zero;
            DeviceBase device = Global.AllDevices[devId];
            var _wParam = wparam;
            var keyBoardInputdata = ToolLibrary.ObjectOperator.ByteToStructure<KEYBOARD_INPUT_DATA>(data);
            var iKeyboard=Global.AllDevices[devId] as IKeyboard;
            if (device.DevType == BelteTor.DeviceType.KeyBoard && iKeyboard!=null&& device.CurrentProfile != null)
            {
                // isKeyDown comes from the FROM_COM_DRIVER flag and feeds only the key mapping;
                // the press or release decision below tests FLAG_KEYDOWN.
                bool isKeyDown = (keyBoardInputdata.Flags & BelteTor.KeyBoardFlag.FROM_COM_DRIVER) > 0 ? true : false;
                // Make codes 91 to 93 use map type 0 (MAPVK_VK_TO_VSC) and all others map type 3
                // (MAPVK_VSC_TO_VK_EX).
                var mappedKey = BelteTor.Win32.MapVirtualKeyEx((uint)keyBoardInputdata.MakeCode, keyBoardInputdata.MakeCode == 91 || keyBoardInputdata.MakeCode == 92 || keyBoardInputdata.MakeCode == 93 ? (uint)0 : 3, IntPtr.Zero);
                int myCode = (int)mappedKey;
                bool isExtened = false;
                var corVk = BelteTor.KeysOperator.VirtualKeyCorrection(myCode, isKeyDown, keyBoardInputdata.MakeCode, ref isExtened, keyBoardInputdata.Flags);
                // A corrected key of 255 skips all binding work (see the else at the end).
                if (255 != corVk)
                {
                    byte[] temp = new byte[] { };
                    temp = ToolLibrary.ObjectOperator.StructureToByte(isExtened);
                    // The extended-key flag from the correction is written as bytes into the
                    // memory wParam points to.
                    Marshal.Copy(temp, 0, _wParam, temp.Length);
                    int usageId = 0;
                    BelteTor.KeysOperator.ASCallToUsageId((System.Windows.Forms.Keys)corVk, ref usageId, isKeyDown);
                    
                    // With Win lock on, the key whose usage is 0xE3, or 0xE2 in Mac mode, returns
                    // 1 at once. A key index outside the profile returns 0 untouched.
                    var matrix =iKeyboard. GetKeyIndex(usageId);
                   
                    //win & mac开关
                    if (iKeyboard.IsWinLock == true)
                    {
                        if (iKeyboard.IsMacMode == true)
                        {
                            var macMatrix = iKeyboard.GetKeyIndex(0xE2);
                            if (matrix == macMatrix)
                            {
                                return (IntPtr)1;
                            }
                        }
                        else
                        {
                            var winMatrix = iKeyboard.GetKeyIndex(0xE3);
                            if (matrix == winMatrix)
                            {
                                return (IntPtr)1;
                            }
                        }
                    }
                    if (matrix >= device.CurrentProfile.ButtonsParam.Count || matrix < 0)
                    {
                        return result;
                    }
                    {
                        var param = device.CurrentProfile.ButtonsParam[matrix];
                        bool isFnMode = Global.IsFnMode();
                        if (isFnMode)
                        {
                            if (param.FunctionId == 10)
                            {
                                if (param.Data[0] == 64 || param.Data[0] == 77)
                                {
                                    isFnMode = false;
                                }
                            }
                        }

                        int SideId = iKeyboard.GetMatrixId(param.KeyId);
                        //按键响应处理
                        if ((keyBoardInputdata.Flags & BelteTor.KeyBoardFlag.FLAG_KEYDOWN) == 0x00)
                        {
                            // FLAG_KEYDOWN clear is a press, so keyParam becomes 0x0100; a release
                            // sets 0.
                            interception.keyParam = 0x0100;
                            if (device != null)
                            {
                                if (device.IsSupportLed && device is TgDevice)
                                {
                                    // A repeated press of a key already marked 1 sets the mark to
                                    // 2 and does not restart the effects.
                                    if ((device as TgDevice).MainRegion.LedDynamic.KeyDown[SideId] == 0)
                                    {
                                        (device as TgDevice).MainRegion.LedDynamic.KeyDown[SideId] = 1;
                                        (device as TgDevice).MainRegion.LedDynamic.ReactiveParams[0].Step = 0;
                                        (device as TgDevice).MainRegion.LedDynamic.RaindropParams[SideId].Step = 0;
                                        (device as TgDevice).MainRegion.LedDynamic.AreaReactiveParams[SideId].Step = 0;
                                    }
                                    else
                                    {
                                        (device as TgDevice).MainRegion.LedDynamic.KeyDown[SideId] = 2;
                                    }
                                }
                            }
                        }
                        else
                        {
                            interception.keyParam = 0x0000;
                            if (device.IsSupportLed && device is TgDevice)
                            {
                                (device as TgDevice).MainRegion.LedDynamic.KeyDown[SideId] = 0;
                                (device as TgDevice).MainRegion.LedDynamic.ReactiveParams[0].Step = 2;
                                (device as TgDevice).MainRegion.LedDynamic.AreaReactiveParams[SideId].Step = 1;
                            }
                            
                        }
                        // KeyFirstDown keeps the Fn state of the first press. Auto-repeat presses
                        // reuse it, and the release clears it.
                        if (((interception.keyParam >> 8) & 0x01) == 0x01)
                        {
                            if (iKeyboard.KeyFirstDown[matrix] == false)
                            {
                                iKeyboard.KeyFirstDown[matrix] = true;

                                iKeyboard.IsPressed[matrix] = true;
                                iKeyboard.KeyFnState[matrix] = isFnMode;
                            }
                            else
                            {
                                isFnMode = iKeyboard.KeyFnState[matrix];
                            }
                        }
                        else
                        {
                            isFnMode = iKeyboard.KeyFnState[matrix];
                            iKeyboard.KeyFirstDown[matrix] = false;
                            iKeyboard.IsPressed[matrix] = false;
                        }

                        bool isKeyBindingFn = DataSource.IsKyeBindingFn(param.KeyId, 1);
                        param = (isFnMode == true || isKeyBindingFn == true)? device.CurrentProfile.FnButtonsParam[matrix] : device.CurrentProfile.ButtonsParam[matrix];
                        // Function 66 never reaches DataSource even when it differs from the
                        // default; it takes the else branch and returns 1 when no mask is open.
                        var valParam = device.ProfileDefalut.ButtonsParam[matrix];
                        //如果设置功能和默认功能不相等则赋值
                        if ((!param.Compare(valParam)) && param.FunctionId != 66)
                        {
                            VirtualFunctionParam Param = GetVirtualFunctionParam(param, interception.vid, interception.pid, interception.keyParam, isFnMode, devId);
                            // With the focus mask open, functions 211 and 4 are sent, and any
                            // other function closes the mask without running.
                            if (_winFocusMask != null)
                            {
                                if (param.FunctionId == 211 || param.FunctionId == 4)
                                {
                                    DataSource.SetKeyboardVirturalFunction((int)&Param, DataSource.callbackFunc);
                                }
                                else if (param.FunctionId != 211)
                                {
                                    _winFocusMask.Exit();
                                    _winFocusMask = null;
                                }
                            }
                            else
                            {
                                DataSource.SetKeyboardVirturalFunction((int)&Param, DataSource.callbackFunc);
                            }
                        }
                        else
                        {
                            if (_winFocusMask == null)
                            {
                                handled = true;
                                result = (IntPtr)1;
                            }
                            else
                            {
                                if (param.FunctionId != 211 && _winFocusMask.IsActive)
                                {
                                    _winFocusMask.Exit();
                                    _winFocusMask = null;
                                }
                            }
                        }
                        // Called on both press and release, so a function-4 key resizes an open
                        // focus mask on each.
                        DealWithWheelData(param, 1);
                    }

                    if (KbdDataArrived != null)
                    {
                        KbdDataArrived(corVk, usageId, keyBoardInputdata.Flags);
                    }

                    // 特别针对Pause按键的处理
                    _isPauseKey = ((myCode == (int)System.Windows.Forms.Keys.LControlKey) && (IntPtr)1 == result);
                }
                else
                {
                    // For a key that maps to 255, NumLock returns 1 only right after a left-Ctrl
                    // stroke that returned 1, and 0 otherwise; every other key returns 1. Both set
                    // handled.
                    if (myCode == (int)System.Windows.Forms.Keys.NumLock)
                    {
                        handled = true;
                        result = _isPauseKey ? (IntPtr)1 : (IntPtr)0;
                    }
                    else
                    {
                        handled = true;
                        result = (IntPtr)1;
                    } 
                }
            }

            return result;
        }

        private IntPtr NotSupportMouseProc(InterceptionData interception, byte[] data, ref bool handled)
        {
            // Strokes from devices without configured buttons. keyParam 266 and 267 go to
            // DealWithWheelData, and any other button closes the focus mask. Movement returns 0
            // with handled set and moves the mask. The stroke goes to MouseDataArrived whenever a
            // listener is attached.
            IntPtr result = IntPtr.Zero;
            if (interception.keyParam > 0)
            {
                if (interception.keyParam == 266 || interception.keyParam == 267)
                {
                    DealWithWheelData(interception.keyParam);
                }
                else
                {
                    if (_winFocusMask != null)
                    {
                        _winFocusMask.Exit();
                        _winFocusMask = null;
                    }            
                }
            }
            else
            {
                handled = true;
                result = (IntPtr)0;
                if (_winFocusMask != null)
                {
                    _winFocusMask.MousePositionChanged();
                }
            }

            if (MouseDataArrived != null)
            {
                MOUSE_INPUT_DATA mouse_input_Data = ToolLibrary.ObjectOperator.ByteToStructure<MOUSE_INPUT_DATA>(data);
                MouseDataArrived(mouse_input_Data);
            }
            return result;
        }

        private IntPtr NotSupportKeyboardProc(IntPtr wparam, byte[] data, ref bool handled)
        {
            // Maps the stroke the same way as SupportKeyboardProc, writes the extended flag to
            // wParam, raises KbdDataArrived, closes the focus mask and returns 2 with handled set.
            var keyBoardInputdata = ToolLibrary.ObjectOperator.ByteToStructure<KEYBOARD_INPUT_DATA>(data);
            bool isKeyDown = (keyBoardInputdata.Flags & BelteTor.KeyBoardFlag.FROM_COM_DRIVER) > 0 ? true : false;
            var mappedKey = BelteTor.Win32.MapVirtualKeyEx((uint)keyBoardInputdata.MakeCode, keyBoardInputdata.MakeCode == 91 || keyBoardInputdata.MakeCode == 92 || keyBoardInputdata.MakeCode == 93 ? (uint)0 : 3, IntPtr.Zero);
            int myCode = (int)mappedKey;
            bool isExtened = false;
            var corVk = BelteTor.KeysOperator.VirtualKeyCorrection(myCode, isKeyDown, keyBoardInputdata.MakeCode, ref isExtened, keyBoardInputdata.Flags);

            int usageId = 0;
            BelteTor.KeysOperator.ASCallToUsageId((System.Windows.Forms.Keys)corVk, ref usageId, isKeyDown);

            byte[] temp = new byte[] { };
            temp = ToolLibrary.ObjectOperator.StructureToByte(isExtened);
            Marshal.Copy(temp, 0, wparam, temp.Length);
            if (KbdDataArrived != null)
            {
                KbdDataArrived(corVk, usageId, keyBoardInputdata.Flags);
            }
            
            if (_winFocusMask != null)
            {
                _winFocusMask.Exit();
                _winFocusMask = null;
            }
            handled = true;
            IntPtr result = (IntPtr)2;

            return result;
        }
        #endregion RawInput消息处理过程

        #region 通知
        #region  show notification
        /// <summary>
        /// Shows note in the in-window strip, or fades the strip to 0 when show is false. The
        /// default id WaitForSave returns at once, so a call without an id does nothing, and None
        /// shows only the strip. Any other enabled id also opens a popup window.
        /// </summary>
        public void ShowNotification(string note, bool show, NotificationIndex ntfId= NotificationIndex.WaitForSave,double time = 1000)
        {
            // wait for save
            if (ntfId == NotificationIndex.WaitForSave)
            {
                return;
            }

            tbNotification.Text = note;
            s_showNotification = show;

            if (show)
            {
                {
                    // Fades in to opacity 1; ShowNotification_Completed then keeps the strip up
                    // for a while before fading it out.
                    gdNotification.AnimationShowNotification(gdNotification.Opacity, 1, time, ShowNotification_Completed);
                }


                //判断不为空,再弹窗通知
                if (ntfId != NotificationIndex.None && Global.CheckNotificationFlag(ntfId))
                {
                    // The popup always carries the PopupSaveConfig text, not note. An open one for
                    // the current device is updated with SetJmFwNotice instead of opening another.
                    var windows = this.GetNotificationWindow();
                    if (WndNotification.CheckNoticePage(Global.CurrDevice , ntfId, windows))
                    {
                        var page = new PageNoticeText(LangLibrary.Language.GetText(LangKey.PopupSaveConfig), ntfId);
                        var wnd = new WndNotification(this, windows, Global.CurrDevice, page, 3000);
                        wnd.Show();
                    }
                    else
                    {
                        WndNotification.SetJmFwNotice(Global.CurrDevice, windows, LangLibrary.Language.GetText(LangKey.PopupSaveConfig));
                    }
                }
            }
            else
            {
                gdNotification.AnimationShowNotification(gdNotification.Opacity, 0, time);
            }
        }

        /// <summary>
        /// Detaches itself from the clock, then a background thread waits in 20 ms steps until
        /// TimerEx.GetTimeCost reaches 4000. If no new show arrived meanwhile, the strip fades out
        /// over 1000. A new show sets s_showNotification, which ends the wait without fading, and
        /// its own fade-in starts a new wait.
        /// </summary>
        private void ShowNotification_Completed(object sender, EventArgs e)
        {
            var clock = (sender as AnimationClock);
            clock.Completed -= this.ShowNotification_Completed;
            s_showNotification = false;

            var mythread = new Thread(() =>
            {
                long s;
                long nowTime = 0;
                ToolLibrary.TimerEx.QueryPerformanceFrequency(ref nowTime);
                ToolLibrary.TimerEx.GetCurrentTime(out s);
                while (!s_showNotification)
                {
                    Thread.Sleep(20);
                    int k;
                    TimerEx.GetTimeCost(s, out k);
                    if (k >= 4000)
                    {
                        break;
                    }
                }
                if (s_showNotification == false)
                {
                    this.Dispatcher.Invoke(new ThreadStart(() =>
                    {
                        gdNotification.AnimationShowNotification(gdNotification.Opacity, 0, 1000);
                    }));
                }
            });
            mythread.IsBackground = true;
            mythread.Start();
        }
        #endregion // show notification

        #region show battery warning
        /// <summary>
        /// 低电量提醒悬浮窗
        /// </summary>
        /// <param name="show"></param>
        /// <param name="time"></param>
        public void ShowBatteryWarning(DeviceBase device, bool show, double time = 1000)
        {
            // Fades the battery strip in or out. On show, a LowEnergy popup opens only when that
            // notification is enabled, the strip is fully hidden so it is not already on screen,
            // and CheckNoticePage allows it. Hiding animates only when the strip is not already at
            // 0.
            s_showBatteryWarning = show;

            if (show)
            {
                if (Global.CheckNotificationFlag(NotificationIndex.LowEnergy))
                {
                    if (gdBatteryWarning.Opacity == 0)
                    {
                        var windows = this.GetNotificationWindow();
                        if (WndNotification.CheckNoticePage(device, NotificationIndex.LowEnergy, windows))
                        {
                            var page = new PageNoticeText(LangLibrary.Language.GetText(LangKey.LowEnergy), NotificationIndex.LowEnergy);
                            var wnd = new WndNotification(this, windows, device, page, -1);
                            wnd.Show();
                        }
                    }
                }
                gdBatteryWarning.AnimationShowNotification(gdBatteryWarning.Opacity, 1, time);
            }
            else
            {
                if (gdBatteryWarning.Opacity != 0)
                {
                    gdBatteryWarning.AnimationShowNotification(gdBatteryWarning.Opacity, 0, time);
                }
            }
        }

        /// <summary>
        /// Same timed fade-out as ShowNotification_Completed, keyed on s_showBatteryWarning.
        /// </summary>
        private void ShowBatteryWarning_Completed(object sender, EventArgs e)
        {
            var clock = (sender as AnimationClock);
            clock.Completed -= this.ShowBatteryWarning_Completed;
            s_showBatteryWarning = false;

            var thread = new Thread(() =>
            {
                long s;
                ToolLibrary.TimerEx.GetCurrentTime(out s);
                while (!s_showBatteryWarning)
                {
                    Thread.Sleep(20);
                    int k;
                    TimerEx.GetTimeCost(s, out k);
                    if (k >= 4000)
                    {
                        break;
                    }
                }

                if (s_showBatteryWarning == false)
                {
                    this.Dispatcher.Invoke(new ThreadStart(() =>
                    {
                        gdBatteryWarning.AnimationShowNotification(gdBatteryWarning.Opacity, 0, 1000);
                    }));
                }
            })
            { IsBackground = true};
            thread.Start();
        }
        #endregion show battery warning

        #region dlg notification
        /// <summary>
        /// Fades the battery strip out over 200 and closes every notification window except sleep
        /// notices. The SubPage of each WndNotification must be a PageNotice for the cast.
        /// </summary>
        public void ClearNotification()
        {
            gdBatteryWarning.AnimationShowNotification(gdBatteryWarning.Opacity, 0, 200);
            var windows = this.GetNotificationWindow();
            foreach (Window win in windows)
            {
                var child = win as WndNotification;
                if (child != null)
                {
                    if (((PageNotice)child.SubPage).NotificationId != NotificationIndex.Sleep)
                    {
                        win.Close();
                    }
                }
            }
        }
        #endregion //dlg notification
        #endregion 通知

        public  unsafe void LcdStatusChangedNotification(int devId, byte* data)
        {
            // Raised only for devices with an LCD and the LCD switch, and, unlike most handlers,
            // not limited to the current device.
            if (devId < Global.AllDevices.Count)
            {
                //状态
                // data[2]   status
                // data[3]   bright
                var device = Global.AllDevices[devId];
                if (device.IsSupportLcdOpenSwitch && device.HasLcd)
                {
                    byte status = data[2];
                    byte bright = data[3];
                    if (LcdStatusChanged != null)
                    {
                        LcdStatusChanged(status, bright);
                    }
                }
            }
        }
        public  unsafe void LedStatusChangedNotification(int devId, byte* data)
        {
            if (devId < Global.AllDevices.Count)
            {
            }
        }
        public unsafe void GlassSurfaceChangedNotification(int devId, byte* data)
        {
            // The glass flag in byte 2 is stored on ISensorCalibrateV2 devices. The event is
            // raised for the current device whether or not it implements that interface.
            if (devId < Global.AllDevices.Count)
            {
                var device = Global.AllDevices[devId];
                var sensorDevice = device as ISensorCalibrateV2;
                if (sensorDevice != null)
                {
                    sensorDevice.GlassFlag = data[2];
                }              
                {
                    if (SensorMaterialChanged != null && Global.CurrDevice == device)
                    {
                        SensorMaterialChanged(data[2]);
                    }
                }
            }
        }
        public  unsafe void TravelCalibrationNotification(int devId, byte* data)
        {
            
            // Only for TgDevice. Byte 2 counts the key ids, which start at byte 7. Only the first
            // 24 report bytes are copied, so at most 17 ids fit; for example a count of 3 takes
            // bytes 7, 8 and 9.
            if (devId < Global.AllDevices.Count)
            {
               
                var device = Global.AllDevices[devId];
                if(device is TgDevice)
                {
                    var tData = new byte[24];
                    Marshal.Copy((IntPtr)data, tData, 0, 24);
                    var calibrateData = new byte[data[2]];
                    Array.Copy(tData, 7, calibrateData, 0, data[2]);
                    if (TgTravelCalibrationInput != null)
                    {
                        TgTravelCalibrationInput(calibrateData);
                    }                    
                }
            }
        }

        /// <summary>
        /// 物理模式切换监听线程
        /// </summary>
        public void HyOHIDPhysicModeChangedIntercFunc()
        {
            // Polls every 50 ms. When the queue holds entries, it takes the newest, runs
            // HyPhysicModeWorker on the UI thread with a blocking Invoke and then clears the
            // queue, so a burst of changes collapses into the last one.
            while (IsModeInterception)
            {
                if (QueueHyOHIDPhyModeChanged.Count > 0)
                {
                    lock (HyLock)
                    {
                        var param = QueueHyOHIDPhyModeChanged.LastOrDefault();
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            this.HyPhysicModeWorker(param);
                        }));
                        this.QueueHyOHIDPhyModeChanged.Clear();
                    }
                }
                ToolLibrary.TimerEx.Delay(50);
            }
        }
        /// <summary>
        /// Background thread, so it does not keep the process alive after the windows close.
        /// </summary>
        public void StartHyOHIDPhysicModeChangedInterc()
        {
            var thread1 = new Thread(HyOHIDPhysicModeChangedIntercFunc);
            thread1.IsBackground = true;
            thread1.SetApartmentState(ApartmentState.STA);
            thread1.Start();
        }
        
        /// <summary>
        /// 特征值判断执行新配置文件启用
        /// </summary>
        /// <param name="param"></param>
        public void HyPhysicModeWorker(DevicePhysicModeChanged param)
        {
            // Applies a physical-mode change. ModeIndex 0 and 2 enter driver mode: on the first
            // entry (IsFirstInSupportDriver false) the devices and all pages are rebuilt and home
            // is shown; later entries only re-enable the buttons. ModeIndex 0 then sets
            // IsSupportDriverFunc in both cases, but 2 only on the first entry. ModeIndex 1 clears
            // it, keeps only buttons 0 and 1 enabled, and sends any page other than home or key
            // travel back home. The work is posted from a helper thread and closes the wait
            // window; only for a current HyOHIDDevice is that window shown modally meanwhile.
            var device = param.Device as HyOHIDDevice;
            var wnd = new WndWait(this, LangLibrary.Language.GetText(LangKey.TipsReset), true);
            {
                if (param.ModeIndex == 0)
                {
                    var mythread = new Thread(() =>
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            if (!device.IsFirstInSupportDriver)
                            {
                                device.IsFirstInSupportDriver = true;
                                IsDeviceReady = (Global.CheckDevice2() > 0);
                                HomePage = new PageHome(this, IsDeviceReady);
                                SettingsPage = new PageSettings(this, Global.CurrDevice);
                                CreateNavigateButton();
                                CreateSubPage();
                                SetCurrentPage(PageIndex.Home, Global.CurrDevice);
                            }
                            else
                            {
                                if (Global.CurrDevice is HyOHIDDevice)
                                {
                                    foreach (UIElement item in this.spNavigate.Children)
                                    {
                                        var itemR = item as ImageRadioButton;
                                        if (itemR != null)
                                        {
                                            itemR.IsEnabled = true;
                                        }
                                    }
                                }
                            }
                            device.IsSupportDriverFunc = true;
                            wnd.Close();
                        }));
                    })
                    {
                        IsBackground = true
                    };
                    mythread.SetApartmentState(ApartmentState.STA);
                    mythread.Start();
                    if (Global.CurrDevice is HyOHIDDevice)
                    {
                        wnd.ShowDialog();   
                    }
                }
                else if (param.ModeIndex == 1)
                {
                    var mythread = new Thread(() =>
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            device.IsSupportDriverFunc = false;

                            if (Global.CurrDevice is HyOHIDDevice)
                            {
                                foreach (UIElement item in this.spNavigate.Children)
                                {
                                    var itemR = item as ImageRadioButton;
                                    if (itemR != null)
                                    {
                                        if (itemR.ID == 0 || itemR.ID == 1)
                                        {
                                            itemR.IsEnabled = true;
                                        }
                                        else
                                        {
                                            itemR.IsEnabled = false;
                                        }
                                    }
                                }
                            }
                            NavigationPage page = frameMain.Content as NavigationPage;
                            if (page.PageId != 0 && page.PageId != PageIndex.KeyTravel)
                            {
                                foreach (ImageRadioButton btn in this.spNavigate.Children)
                                {
                                    btn.IsChecked = (btn.ID == 0);
                                }
                                LoadCurrentPage(PageIndex.Home, Global.CurrDevice);
                            }
                            wnd.Close();
                        }));
                    })
                    {
                        IsBackground = true
                    };
                    mythread.SetApartmentState(ApartmentState.STA);
                    mythread.Start();
                    if (Global.CurrDevice is HyOHIDDevice)
                    {
                        wnd.ShowDialog();
                    }
                }
                else if (param.ModeIndex == 2)
                {
                    var mythread = new Thread(() =>
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            if (!device.IsFirstInSupportDriver)
                            {
                                device.IsFirstInSupportDriver = true;
                                IsDeviceReady = (Global.CheckDevice2() > 0);
                                HomePage = new PageHome(this, IsDeviceReady);
                                SettingsPage = new PageSettings(this, Global.CurrDevice);
                                CreateNavigateButton();
                                CreateSubPage();

                                device.IsSupportDriverFunc = true;

                                SetCurrentPage(PageIndex.Home, Global.CurrDevice);
                            }
                            else
                            {
                                if (Global.CurrDevice is HyOHIDDevice)
                                {
                                    foreach (UIElement item in this.spNavigate.Children)
                                    {
                                        var itemR = item as ImageRadioButton;
                                        if (itemR != null)
                                        {
                                            itemR.IsEnabled = true;
                                        }
                                    }
                                }
                            }
                            wnd.Close();
                        }));
                    })
                    {
                        IsBackground = true
                    };
                    mythread.SetApartmentState(ApartmentState.STA);
                    mythread.Start();
                    if (Global.CurrDevice is HyOHIDDevice)
                    {
                        wnd.ShowDialog();
                    }
                }
            }
        }

        public void Test()
        {
                
        }
    }
}
