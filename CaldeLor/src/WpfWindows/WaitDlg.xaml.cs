/*
 * Shows a wait indicator with a spinning image, optionally as a dim overlay covering the main
 * window. InitDialog stores the owner and tips and sets the background and button text before the
 * window loads. Loaded either sizes the window to the owner or collapses it to zero size, records
 * the start time, and starts the rotation. CloseWindow keeps the window up for at least 200 ms
 * after Loaded before closing it.
 */
using System;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Timers;

namespace CaldeLor.WPFWindows
{
    /// <summary>
    /// WaitDlg.xaml 的交互逻辑
    /// </summary>
    public partial class WaitDlg : Window
    {
        /// <summary>
        /// Also becomes Owner, so the dialog stays above the main window. It remains null when no
        /// window is given.
        /// </summary>
        public MainWindow mainWnd;

        private const int DurationTime = 200;
        private long timeStart;

        /// <summary>
        /// True makes the window a visible overlay on mainWnd; false shrinks it to 0×0 at the
        /// screen origin.
        /// </summary>
        bool showDialog = true;

        public WaitDlg()
        {
            InitializeComponent();
            // With no owner, Loaded skips all sizing and the window keeps its XAML size and
            // centred startup position.
            InitDialog(null, string.Empty, true);
			
			SourceInitialized += new EventHandler(WaitDlg_SourceInitialized);
			this.Loaded += new RoutedEventHandler(WaitDlg_Loaded);
            this.ContentRendered += new EventHandler(WaitDlg_ContentRendered);
        }
        public WaitDlg(MainWindow win, string tips, bool _showDialog)
        {
            InitializeComponent();
            InitDialog(win, tips, _showDialog);
			
			SourceInitialized += new EventHandler(WaitDlg_SourceInitialized);
			this.Loaded += new RoutedEventHandler(WaitDlg_Loaded);
            this.ContentRendered += new EventHandler(WaitDlg_ContentRendered);
        }

        private void WaitDlg_SourceInitialized(object sender, EventArgs e)
        {

        }

        private void WaitDlg_Loaded(object sender, RoutedEventArgs e)
        {
            if (null != mainWnd)
            {
                if (showDialog)
                {
                    // The overlay takes the owner's size. With equal widths, the centring offset
                    // below reduces to the owner's Left and Top.
                    this.Width = mainWnd.Width;
                    this.Height = mainWnd.Height;
                    this.Left = mainWnd.Left + (mainWnd.ActualWidth - this.Width) / 2;
                    this.Top = mainWnd.Top + (mainWnd.ActualHeight - this.Height) / 2;
                }
                else
                {
                    this.Width = 0;
                    this.Height = 0;
                    this.Left = 0;
                    this.Top = 0;
                }
            }

            // Start time for the 200 ms minimum used by CloseWindow.
            Global.QueryPerformanceCounter(ref timeStart);

            Global.RoateEasingAnimationShow(this.imgWait, 0, 360, 1, TimeSpan.FromSeconds(1));
        }

        private void WaitDlg_ContentRendered(object sender, EventArgs e)
        {

        }

        private void InitDialog(MainWindow win, string tips, bool _showDialog)
        {
            if (null != win)
            {
                mainWnd = win;
                this.Owner = win;
            }
            showDialog = _showDialog;

            if (showDialog)
            {
                // Black at alpha 0xA0 (160 of 255), which dims what lies behind it to roughly 63%.
                gdMain.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0xA0, 0x00, 0x00, 0x00));
            }
            else
            {
                gdMain.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0xA0, 0x00, 0x00, 0x00));
            }
            tbTips.Text = tips;
            this.ShowInTaskbar = false;
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            btnOK.Content = Global.currentLang.GetString(LANG_INDEX._30_OK);
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        public void CloseWindow()
        {
            long timeNow = 0;
            Global.QueryPerformanceCounter(ref timeNow);
            // Elapsed milliseconds since Loaded. After 50 ms, it waits 150 ms more before closing;
            // no fade is used here.
            int delta = (int)((decimal)(timeNow - timeStart) / Global.timerFrequence * 1000);
            if (DurationTime - delta > 0)
            {
                Global.Delay(DurationTime - delta);
            }

            this.Close();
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
