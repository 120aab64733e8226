/*
 * Shows a topmost notice window for one device, kept out of the taskbar, with a supplied page in
 * its frame. The window is stacked up from the bottom of the primary screen by a slot ID. On
 * Loaded it slides in from the right edge. When the stay time is not -1, the end of that slide
 * starts a background thread that waits out the stay time, then slides the window back out and
 * closes it. The static helpers scan open notices by PageNotice id and device to block duplicates,
 * find a sleep notice, or refresh a DPI or saving notice, restarting timeStart so the countdown
 * begins again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Threading;

using UiLibrary;
using ToolLibrary;
using System.Collections.Generic;
using static CaldeLor.Global;
using BelteTor;

namespace CaldeLor
{
    /// <summary>
    /// WndNotification.xaml 的交互逻辑
    /// </summary>
    public partial class WndNotification:Window
    {
        private MainWindow _mainWindow;

        public DeviceBase SelDevice;
        public Page SubPage;

        private int _screenWidth;
        private int _screenHeight;
        /// <summary>
        /// -1 means the notice stays until the user closes it. Any other value is compared with the
        /// elapsed time that TimerEx.GetTimeCost reports from timeStart.
        /// </summary>
        private int _stayTime;
        public int ID;

        /// <summary>
        /// Set when this notice closes; its stay timer stops on it.
        /// </summary>
        private volatile bool _isClosed = false;
        /// <summary>
        /// Start of the stay countdown, as returned by TimerEx.GetCurrentTime. The timer thread
        /// re-reads it on every poll, so the SetDpiNotice and SetJmFwNotice helpers can move it
        /// forward from the UI thread to extend the stay.
        /// </summary>
        public long timeStart;

        public WndNotification(MainWindow mainWindow, Window[] windows, DeviceBase device, Page page, int stayTime = -1)
        {
            InitializeComponent();

            InitWindow(mainWindow, windows, device, page, stayTime);
            this.Loaded += WndNotification_Loaded;
            this.Unloaded += WndNotification_Unloaded;
            // The timer thread in AnimationShowCompleted stops on this flag, so every way of
            // closing stops it: the button, the checkbox, SetClose or the slide-out.
            this.Closed += (s, e) => _isClosed = true;
        }

        private void WndNotification_Loaded(object sender, RoutedEventArgs e)
        {
            // Only timed notices pass AnimationShowCompleted, so a notice with a stay time of -1
            // never starts the countdown thread.
            if (_stayTime == -1)
            {
                AnimationEffect.AnimationTrans(this, _screenWidth, _screenWidth - this.Width, 200);
            }
            else
            {
                AnimationEffect.AnimationTrans(this, _screenWidth, _screenWidth - this.Width, 200, AnimationShowCompleted);
            }
        }

        private void WndNotification_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        public static bool CheckNoticePage(DeviceBase device, NotificationIndex id, Window[] windows)
        {
            bool ret = true;
            // Every window in the array is cast to WndNotification and its SubPage to PageNotice,
            // so the array must hold only notice windows. Returns true when no notice with the
            // same id and the same device instance is open.
            foreach (WndNotification win in windows)
            {
                if ((win.SubPage as PageNotice).NotificationId == id && win.SelDevice == device)
                {
                    ret = false;
                    break;
                }
            }
            return ret;
        }

        public static WndNotification CheckDisconnectNotice(uint vid, uint pid, Window[] windows)
        {
            WndNotification winNoti = null;
            foreach (WndNotification win in windows)
            {
                // Matches by Vid and Pid rather than by object, so a sleep notice opened for a
                // different DeviceBase instance with the same ids is still found.
                if ((win.SubPage as PageNotice).NotificationId == NotificationIndex.Sleep && win.SelDevice.Vid == vid && win.SelDevice.Pid == pid)
                {
                    winNoti = win;
                    break;
                }
            }
            return winNoti;
        }

        public static void SetDpiNotice(DeviceBase device, Window[] windows, int dpi, int level)
        {
            foreach (WndNotification win in windows)
            {
                if ((win.SubPage as PageNotice).NotificationId == NotificationIndex.Dpi && win.SelDevice == device)
                {
                    // Restarting timeStart makes the running timer thread count the full stay
                    // again from now, so the updated notice stays visible.
                    TimerEx.GetCurrentTime(out win.timeStart);
                    (win.SubPage as PageNoticeDpi).SetDpiNotice(dpi, level);
                    break;
                }
            }
        }

        public static void SetJmFwNotice(DeviceBase device, Window[] windows, string notice)
        {
            foreach (WndNotification win in windows)
            {
                if ((win.SubPage as PageNotice).NotificationId == NotificationIndex.WaitForSave && win.SelDevice == device)
                {
                    TimerEx.GetCurrentTime(out win.timeStart);
                    (win.SubPage as PageNoticeText).SetNotice(notice);
                    break;
                }
            }
        }

        public void SetClose()
        {
            Close();
        }

        void InitWindow(MainWindow mainWindow, Window[] windows, DeviceBase device, Page page, int stayTime)
        {
            _mainWindow = mainWindow;
            SelDevice = device;
            _stayTime = stayTime;

            Topmost = true;
            ShowInTaskbar = false;

            lbTitle.Content = SelDevice.ProductName;

            btnClose.SetResourceReference(OneImageButtonEx.HoverColorProperty, "Theme.Color.SecondBackground");
            btnClose.SetResourceReference(OneImageButtonEx.TipBackColorProperty, "Theme.Color.ThirdBackground");
            btnClose.SetResourceReference(ForegroundProperty, "Theme.Color.Foreground");
            btnClose.SetResourceReference(OneImageButtonEx.TipStringProperty, "LangKey.Close");

            _screenWidth = (int)SystemParameters.PrimaryScreenWidth;
            _screenHeight = (int)SystemParameters.PrimaryScreenHeight;

            // The Loaded slide is given _screenWidth as its start and this same value,
            // _screenWidth minus Width, as its end.
            Left = _screenWidth - Width;
            Top = 0;

            // Takes the lowest ID not used by any window in the array; for example, IDs {0, 2}
            // give 1, so a freed slot is reused.
            ID = 0;
            List<int> usingID = new List<int>();
            foreach (WndNotification win in windows)
            {
                usingID.Add(win.ID);
            }
            while (usingID.Contains(ID))
            {
                ID++;
            }

            // Slots stack upward from 40 above the bottom, with 5 between windows. With a screen
            // height of 1080 and Height 100, ID 0 gives Top 935 and ID 1 gives 830.
            Top = _screenHeight - (Height + 5) * (ID + 1) - 40;
            SubPage = page;
            frame.Navigate(page);
        }

        public void AnimationShowCompleted(object sender, EventArgs e)
        {
            AnimationClock animationClock = sender as AnimationClock;
            if (animationClock != null)
            {
                // Detaching from the clock keeps this handler from running again for the same
                // clock.
                animationClock.Completed -= AnimationShowCompleted;
            }

            new Thread(() =>
            {
                long nFreq = 0;
                long t1;

                TimerEx.QueryPerformanceFrequency(ref nFreq);
                TimerEx.GetCurrentTime(out t1);

                timeStart = t1;
                // Polls every 20 ms rather than sleeping once for the whole stay. A close or a
                // reset of timeStart therefore takes effect within about one poll.
                while (!_isClosed)
                {
                    Thread.Sleep(20);
                    int tValue;
                    TimerEx.GetTimeCost(timeStart, out tValue, false);

                    if (tValue >= _stayTime)
                    {
                        break;
                    }
                }

                // Skipped if the window closed during the wait. Dispatcher.Invoke is needed
                // because the slide-out must run on the window's own thread, not on this
                // background thread.
                if (!_isClosed)
                {
                    Dispatcher.Invoke(() =>
                    {
                        AnimationEffect.AnimationTrans(this, _screenWidth - this.Width, _screenWidth, 200, AnimationHidCompleted);
                    });
                }
            })
            {IsBackground = true }.Start();
        }

        public void AnimationHidCompleted(object sender, EventArgs e)
        {
            AnimationClock animationClock = sender as AnimationClock;
            if (animationClock != null)
            {
                animationClock.Completed -= AnimationHidCompleted;
            }

            Close();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Closing stops this notice's timer thread instead of animating a closed window.
            Close();
        }

        private void chkbNotRemind_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = sender as CheckBox;
            if (checkBox != null && checkBox.IsFocused)
            {
                // Writes false for the notification id of the page now in the frame. If the frame
                // does not hold a PageNotice, the write is skipped, but the notice still closes at
                // once.
                PageNotice page = frame.Content as PageNotice;
                if (page != null)
                {
                    Global.SetNotificationFlag(page.NotificationId, false);
                }

                Close();
            }
        }
    }
}
