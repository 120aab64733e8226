/*
 * Shows a mouse settings panel whose title, tooltip and button text follow the current language
 * and whose colours follow the dark or light theme. The constructor stores the window and device
 * and prepares the buttons; Loaded then applies the language and theme and subscribes to the
 * shared change events, and Unloaded removes those subscriptions. The property-page button runs
 * main.cpl through a hidden cmd.exe to open the Windows mouse settings. The size toggle and
 * profile binding are overridden with empty bodies, so the minimize button changes no height here
 * and only fades the tip button according to the size state held in the base class.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using BelteTor;
using UiLibrary;
using LangLibrary;
using CaldeLor.Global;
using System.Diagnostics;

namespace CaldeLor.Pages
{
    /// <summary>
    /// 鼠标属性页面
    /// </summary>
    public partial class PageMouseProperty : PageParamModule
    {
        MainWindow _mainWindow;
        DeviceBase _currentDevice;

        public PageMouseProperty(MainWindow mainWindow, DeviceBase device, bool isMinAble = true)
        {
            // InitializeComponent has to run before InitPage, because InitPage sets Tag,
            // DataContext and Visibility on btnMin and btnTip, which exist only after the XAML is
            // loaded.
            this.InitializeComponent();

            InitPage(mainWindow, device, isMinAble);

            // Language and theme handlers are attached on Loaded rather than here, so that a page
            // which is unloaded and loaded again is subscribed once per load.
            Loaded += new RoutedEventHandler(PageLiftedModule_Loaded);
            Unloaded += new RoutedEventHandler(PageLiftedModule_Unloaded);
        }

        #region 加载函数

        private void PageLiftedModule_Loaded(object sender, RoutedEventArgs e)
        {
            // Applying the current language and theme before subscribing makes the page reflect
            // any change that happened while it was unloaded.
            LanguageChanged();

            ThemeChanged();

            Global.Global.LanguageChanged += LanguageChanged;
            Global.Global.ThemeChanged += ThemeChanged;
        }

        private void PageLiftedModule_Unloaded(object sender, RoutedEventArgs e)
        {
            // Detaching the same handlers that Loaded attached stops the shared events from
            // calling into a page that is off screen and avoids a second subscription on the next
            // load.
            Global.Global.LanguageChanged -= LanguageChanged;
            Global.Global.ThemeChanged -= ThemeChanged;
        }

        #endregion

        #region 发送命令

        private void InitPage(MainWindow mainWindow, DeviceBase devie, bool isMinAble)
        {
            _mainWindow = mainWindow;
            _currentDevice = devie;

            this.btnMin.Tag = "/Images/Minimized.png";

            // With the page as DataContext, bindings on both buttons resolve against this page's
            // IsMinSizeAble and IsTipVisible.
            this.btnMin.DataContext = this;
            this.btnTip.DataContext = this;

            // Hidden here also disables the base SwitchSize, which acts only while IsMinSizeAble
            // is Visible.
            IsMinSizeAble = isMinAble ? Visibility.Visible : Visibility.Hidden;

            this.btnTip.Visibility = Visibility.Hidden;
        }

        #endregion

        #region 和当前配置绑定

        public override void SetByProfile()
        {
        }

        #endregion

        #region 语系和界面变化

        void LanguageChanged()
        {
            this.lbTitle.Content = Global.Global.CurrentLang.GetString(LangLibrary.LangIndex.MOUSE_LIFT);

            this.btnTip.ToolTip = Global.Global.CurrentLang.GetString(LangLibrary.LangIndex.MOUSE_LIFT);
            this.btnPropertyPage.Content = Global.Global.CurrentLang.GetString(LangLibrary.LangIndex.DEVICE_PAGE);
        }

        void ThemeChanged()
        {
            // Both branches assign the same set of properties, so switching themes back and forth
            // leaves no values from the other mode.
            if (Global.Global.theme.Mode == ThemeColorIndex.DARK)
            {
                this.lbTitle.Foreground = new SolidColorBrush(Global.Global.COLOR_THEME);
                this.btnPropertyPage.Foreground = this.btnTip.Foreground = new SolidColorBrush(Global.Global.COLOR_WHITE);
                this.btnTip.Tag = "#313131";
                this.btnTip.BorderBrush = new SolidColorBrush(Color.FromRgb(224, 224, 224));
                this.btnPropertyPage.Tag = "/Images/WindowsLogo.png";
            }
            else
            {
                this.lbTitle.Foreground = new SolidColorBrush(Global.Global.COLOR_SECONDARY);
                this.btnPropertyPage.Foreground = this.btnTip.Foreground = new SolidColorBrush(Global.Global.COLOR_BLACK);
                this.btnTip.Tag = "#F0F0F0";
                this.btnTip.BorderBrush = new SolidColorBrush(Color.FromRgb(49, 49, 49));
                this.btnPropertyPage.Tag = "/Images/WindowsLogo_Light.png";
            }
        }

        #endregion

        #region 命令行
        protected void RunCmd(string cmd, out string output)
        {
            // Surrounding spaces and trailing ampersands are stripped so that exactly one
            // separator precedes exit; for example "main.cpl &" becomes "main.cpl&exit". The
            // appended exit makes cmd.exe terminate, which lets the output read below finish.
            cmd = cmd.Trim().TrimEnd('&') + "&exit";

            using (Process p = new Process())
            {
                // The shell starts with no window and redirected streams, and the command line is
                // then fed to it through standard input.
                p.StartInfo.FileName = @"C:\Windows\System32\cmd.exe";
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.RedirectStandardInput = true;
                p.StartInfo.RedirectStandardOutput = true;
                p.StartInfo.RedirectStandardError = true;
                p.StartInfo.CreateNoWindow = true;

                p.Start();
                // ReadToEnd on the next lines blocks until cmd.exe closes its output, which
                // happens once the appended exit has run.
                p.StandardInput.WriteLine(cmd);

                p.StandardInput.AutoFlush = true;

                // 获取cmd窗口的输出信息
                output = p.StandardOutput.ReadToEnd();

                // 等待程序执行完退出进程
                p.WaitForExit();
                p.Close();
            }
        }

        #endregion

        #region 按钮动作

        private void btnPropertyPage_Click(object sender, RoutedEventArgs e)
        {
            string output;

            // main.cpl is the Windows mouse control panel applet; the captured output is not used.
            RunCmd("main.cpl", out output);
        }

        /// <summary>
        /// 大小变换
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnMin_Click(object sender, RoutedEventArgs e)
        {
            // SwitchSize is overridden below with an empty body, so IsMinSize keeps whatever
            // SetMinSize last stored, and that value alone decides the fade direction.
            SwitchSize();

            if (IsMinSize)
            {
                AnimationEffect.OpacityAnimationShow(btnTip, 1, 0, 200);
            }
            else
            {
                AnimationEffect.OpacityAnimationShow(btnTip, 0, 1, 200);
            }
        }

        /// <summary>
        /// Empty override: on this page the base height animation and the collapsed flag toggle do
        /// not run.
        /// </summary>
        public override void SwitchSize()
        {
        }

        #endregion

    }
}
