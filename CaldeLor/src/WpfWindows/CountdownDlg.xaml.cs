/*
 * Shows a modal countdown that counts down once per second and then closes itself with a shrinking
 * animation. The constructor stores the start value and hot key, fills the texts, and applies
 * theme colours. Loaded centres the dialog over the main window and starts a half-second
 * DispatcherTimer. When the count reaches zero, the timer stops and the close animation is posted
 * to the UI dispatcher; its completion handler sets DialogResult and closes.
 */
using System;
using System.Data;
using System.Drawing;
using System.Text;
using System.Timers;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

using BelteTor;

namespace CaldeLor.WPFWindows
{
    /// <summary>
    /// CountdownDlg.xaml 的交互逻辑
    /// </summary>
    /// 
    public partial class CountdownDlg : Window
    {
        /// <summary>
        /// Seconds left; it is decremented on every second half-second tick.
        /// </summary>
        private int countDownTime = 0;
        /// <summary>
        /// Tick counter whose parity turns the 500 ms timer into a once-per-second countdown.
        /// </summary>
        private int temp = 0;
        private int hotKeyId = 0;
        /// <summary>
        /// Created during construction, so its ticks run on this window's UI thread.
        /// </summary>
        private DispatcherTimer timer = new DispatcherTimer();

        public CountdownDlg()
        {
            InitializeComponent();

            this.SourceInitialized += new EventHandler(CountdownDlg_SourceInitialized);
            this.Loaded += new RoutedEventHandler(CountdownDlg_Loaded);
            this.Unloaded += new RoutedEventHandler(CountdownDlg_Unloaded);
        }

        /// <summary>
        /// For a start of 3, the value shown is 2 at 0.5 s, 2 at 1.0 s, 1 at 1.5 s, 1 at 2.0 s and
        /// 0 at 2.5 s. Then the timer stops.
        /// </summary>
        public void timeCycle(object sender, EventArgs e)
        {
            temp++;
            if (1 == (temp % 2))
            {
                countDownTime--;
            }
            tbCountdown.Text = countDownTime.ToString();
            if (0 >= countDownTime)
            {
                timer.Stop();

                // The close sequence is handed to a separate thread, which only queues it back
                // onto the UI dispatcher.
                Thread close = new Thread(ThreadClose);
                close.Start();
            }
        }

        /// <summary>
        /// Time and key must be stored before InitDialog, because it reads hotKeyId to build the
        /// stop hint.
        /// </summary>
        public CountdownDlg(int time , int keyId)
        {
            countDownTime = time;
            hotKeyId = keyId;

            InitializeComponent();
            InitDialog();

            this.SourceInitialized += new EventHandler(CountdownDlg_SourceInitialized);
            this.Loaded += new RoutedEventHandler(CountdownDlg_Loaded);
            this.Unloaded += new RoutedEventHandler(CountdownDlg_Unloaded);
        }

        private void CountdownDlg_SourceInitialized(object sender, EventArgs e)
        {
            // The window grows from scale 0 to 1 around its centre over 250 ms.
            Global.ScaleEasingAnimationShow(this, 0.5, 0.5, 0, 1.0, 5, TimeSpan.FromMilliseconds(250));
        }

        private void InitDialog()
        {
            tbTips.Text = Global.currentLang.GetString(LANG_INDEX._64_Countdown_Title);
            // The stored id is narrowed to a byte to look up the key's display name.
            string sKey = BelteTor.KeysOperator.GetKeyString((byte)hotKeyId);
            tbStopTips.Text = string.Format("{0} : {1}", Global.currentLang.GetString(LANG_INDEX._66_Countdown_Stop), sKey);

            temp = 0;

            if (THEME.THEME_DARK == Global.theme.Mode)
            {
                gdMain.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(33, 33, 33));
                tbTips.Foreground = new SolidColorBrush(Global.color_white);
                tbCountdown.Foreground = tbStopTips.Foreground = new SolidColorBrush(Global.color_yellow);
            }
            else
            {
                gdMain.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(240, 240, 240));
                tbTips.Foreground = new SolidColorBrush(Global.color_black);
                tbCountdown.Foreground = tbStopTips.Foreground = new SolidColorBrush(Global.color_purple);
            }
        }

        private void CountdownDlg_Loaded(object sender, RoutedEventArgs e)
        {
            // The dialog's own Width and Height are used to centre it on the main window's actual
            // size.
            this.Left = Global.mainWnd.Left + (Global.mainWnd.ActualWidth - this.Width ) / 2;
            this.Top = Global.mainWnd.Top + (Global.mainWnd.ActualHeight - this.Height) / 2;

            tbCountdown.Text = countDownTime.ToString();

            timer.Tick += new EventHandler(timeCycle);
            timer.Interval = new TimeSpan(0, 0, 0, 0, 500);
            this.Dispatcher.Invoke(new Action(() =>
            {
                timer.Start();
            }));

            this.Topmost = true;
        }

        private void CountdownDlg_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        private void ThreadClose()
        {
            // BeginInvoke runs the delay and animation on the UI thread, which owns this window.
            Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                Global.Delay(200);
                Global.ScaleEasingAnimationShow(this, 0.5, 0.5, 1.0, 0, 5, TimeSpan.FromMilliseconds(250), CloseWindowScaleAnimation_Completed);
            }), null);

        }

        private void CloseWindowScaleAnimation_Completed(object sender, EventArgs e)
        {
            // Setting DialogResult also ends ShowDialog. It is only valid when the window was
            // opened with ShowDialog.
            this.DialogResult = false;
            this.Close();
        }
    }
}
