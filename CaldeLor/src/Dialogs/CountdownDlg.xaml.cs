/*
 * Counts down from a given number while centred over the main window, and shows the name of the
 * stop hot key next to a tip. A 500 ms DispatcherTimer lowers the number on every odd tick, so it
 * drops about once per second. When the number reaches zero, a worker thread posts a shrink
 * animation to the dispatcher, and the animation's completion sets DialogResult to false.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using BelteTor;
using UiLibrary;
using ToolLibrary;

namespace CaldeLor.Dialogs
{
    /// <summary>
    /// CountdownDlg.xaml 的交互逻辑
    /// </summary>
    public partial class CountdownDlg : Window
    {
        /// <summary>
        /// DispatcherTimer raises Tick on the UI thread, so TimeCycle can update tbCountdown
        /// directly.
        /// </summary>
        private DispatcherTimer _timer = new DispatcherTimer();

        private int _countDownTime;
        private int _tickCount;
        private int _hotKeyId;

        public CountdownDlg(int time, int keyId)
        {
            _countDownTime = time;
            _hotKeyId = keyId;
            InitializeComponent();
            InitDialog();
            SourceInitialized += CountdownDlg_SourceInitialized;
            Loaded += CountdownDlg_Loaded;
            Unloaded += CountdownDlg_Unloaded;
        }

        #region 交互事件

        //定时触发
        public void TimeCycle(object sender, EventArgs e)
        {
            _tickCount++;
            // Starting from 3, ticks 1 through 5 give 2, 2, 1, 1, 0, so the dialog stops after 2.5
            // s. A start of 0 or less shows -1 on the first tick and stops.
            if (_tickCount % 2 == 1)
            {
                _countDownTime--;
            }
            tbCountdown.Text = _countDownTime.ToString();
            if (_countDownTime <= 0)
            {
                // The timer is stopped before the close is scheduled so no more ticks change the
                // number during the exit animation.
                _timer.Stop();
                Thread theThread = new Thread(new ThreadStart(ThreadClose));
                theThread.Start();
            }
        }
        #endregion 交互事件

        //SourceInitialized
        private void CountdownDlg_SourceInitialized(object sender, EventArgs e)
        {
            //加载特效
            AnimationEffect.ScaleEasingAnimationShow(this, 0.5, 0.5, 0, 1, 5, new TimeSpan(0, 0, 0, 0, 250), null);
        }

        //初始化dialog
        private void InitDialog()
        {
            // The cast keeps only the low 8 bits of the id.
            string key = KeysOperator.GetKeyString((Byte)_hotKeyId);
            lbxStopTip.Suffix = string.Format(" : {0}", key);
        }

        //窗口加载完成
        private void CountdownDlg_Loaded(object sender, RoutedEventArgs e)
        {
            // Centres on the main window; for example, a main Left of 100 with an ActualWidth of
            // 800 and a dialog Width of 200 gives 100 + 300 = 400.
            Left = Global.MainWndHadle.Left + (Global.MainWndHadle.ActualWidth - Width) / 2;
            Top = Global.MainWndHadle.Top + (Global.MainWndHadle.ActualHeight - Height) / 2;
            tbCountdown.Text = _countDownTime.ToString();

            _timer.Tick += new EventHandler(TimeCycle);
            _timer.Interval = new TimeSpan(0, 0, 0, 0, 500);
            Dispatcher.Invoke(() =>
            {
                _timer.Start();
            });

            Topmost = true;
        }

        //窗口卸载完成
        private void CountdownDlg_Unloaded(object sender, RoutedEventArgs e)
        {
            
        }

        //关闭窗口
        private void ThreadClose()
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Runs on the UI thread; the shrink animation's completion handler ends the
                // dialog.
                TimerEx.Delay(200);
                AnimationEffect.ScaleEasingAnimationShow(this, 0.5, 0.5, 1, 0, 5, new TimeSpan(0, 0, 0, 0, 250), CloseWindowScaleAnimation_Completed);
            }));
        }

        //关闭动画完成
        private void CloseWindowScaleAnimation_Completed(object sender, EventArgs e) 
        {
            // For a window opened with ShowDialog, setting DialogResult closes it and returns
            // false to the caller.
            DialogResult = false;
        }
    }
}
