/*
 * Shows a topmost splash window with a spinning wait image for at least two seconds. Loaded
 * records the start time and, 100 ms later on the thread pool, starts the rotation on the UI
 * thread. CloseWindow waits out whatever remains of the two seconds, hides the spinner and fades
 * the window out before closing it.
 */
using System;
using System.Data;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace CaldeLor.WPFWindows
{
    /// <summary>
    /// SplashDlg.xaml 的交互逻辑
    /// </summary>
    public partial class SplashDlg : Window
    {
        /// <summary>
        /// Minimum display time in milliseconds.
        /// </summary>
        private const int DurationTime = 2000;
        /// <summary>
        /// QueryPerformanceCounter ticks recorded in Loaded. CloseWindow depends on it being set
        /// first.
        /// </summary>
        private long timeStart;

        public SplashDlg()
        {
            InitializeComponent();
            InitDialog();

            SourceInitialized += new EventHandler(SplashDlg_SourceInitialized);
            this.Loaded += new RoutedEventHandler(SplashDlg_Loaded);
            this.ContentRendered += new EventHandler(SplashDlg_ContentRendered);
        }

        private void SplashDlg_SourceInitialized(object sender, EventArgs e)
        {
        }

        private void SplashDlg_Loaded(object sender, RoutedEventArgs e)
        {
            Global.QueryPerformanceCounter(ref timeStart);

            Task.Run(() =>
            {
                // The short pause lets Loaded finish before the rotation starts.
                Thread.Sleep(100);
                this.Dispatcher.Invoke(new Action(() =>
                {
                    Global.RoateEasingAnimationShow(this.imgWait, 0, 360, 1, TimeSpan.FromSeconds(1));
                }));
            });
        }

        private void SplashDlg_ContentRendered(object sender, EventArgs e)
        {

        }

        private void InitDialog()
        {
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            btnOK.Content = Global.currentLang.GetString(LANG_INDEX._30_OK);
            Topmost = true;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        public void CloseWindow()
        {
            long timeNow = 0;
            Global.QueryPerformanceCounter(ref timeNow);
            // Converts elapsed ticks to milliseconds. For example, 1.2 s on screen gives delta
            // 1200, so Delay(800) follows. Values of 2000 or more skip the wait.
            int delta = (int)((decimal)(timeNow - timeStart) / Global.timerFrequence * 1000);
            if (DurationTime - delta > 0)
            {
                Global.Delay(DurationTime - delta);
            }

            imgWait.Visibility = Visibility.Hidden;
            // A fade from opacity 1 to 0, after which CloseWindowAnimation_Completed closes the
            // window.
            Global.OpacityAnimationShow(this, 1, 0, 1000, CloseWindowAnimation_Completed);
        }

        private void QuitWindowAnimation_Completed(object sender, EventArgs e)
        {
            this.Close();
        }

        private void CloseWindowAnimation_Completed(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
