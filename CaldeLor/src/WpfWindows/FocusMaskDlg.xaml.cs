/*
 * Covers the primary screen with a dimmed mask that has a round hole following the mouse. The hole
 * is drawn as a path geometry: a full-screen rectangle plus a circle, with the circle cut out by
 * the default even-odd fill. Callers push cursor positions through mouseMoveEvent or
 * FocusDiamChange, which queue them under a lock. A background thread started in Loaded drains the
 * queue and rebuilds the geometry on the UI thread for each point. Unloaded turns the mouse filter
 * back off, restores the cursor, stops the thread through the exit flag and disposes the screen
 * Graphics.
 */
using BelteTor;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Timers;

namespace CaldeLor.WPFWindows
{
    /// <summary>
    /// FocusMaskDlg.xaml 的交互逻辑
    /// </summary>
    public partial class FocusMaskDlg : Window
    {
        /// <summary>
        /// Graphics for the whole screen, used only to read DpiX/DpiY when converting cursor pixels
        /// to WPF units.
        /// </summary>
        Graphics graphics = Graphics.FromHwnd(IntPtr.Zero);
        /// <summary>
        /// Cursor positions in 96-DPI units, produced by callers and consumed by the drawing
        /// thread. Access goes through lock(queuePt).
        /// </summary>
        Queue<System.Drawing.Point> queuePt = new Queue<System.Drawing.Point>();

        int diam;
        int opacity;

        /// <summary>
        /// Set by Unloaded to end the drawing loop.
        /// </summary>
        bool exit;

        int scWidth;
        int scHeight;

        /// <summary>
        /// Makes Exit close the window at most once.
        /// </summary>
        bool isClosing = false;

        public FocusMaskDlg()
        {
            // InitDialog runs before InitializeComponent; it only sets fields and does not touch
            // any XAML controls.
            InitDialog(Global.FocusOpcaticy, Global.FocusDiam);
            InitializeComponent();
            this.SourceInitialized += new EventHandler(FocusMaskDlg_SourceInitialized);
            this.Loaded += new RoutedEventHandler(FocusMaskDlg_Loaded);
            this.Unloaded += new RoutedEventHandler(FocusMaskDlg_Unloaded);
        }
        public FocusMaskDlg(int _opacity, int _diam)
        {
            InitDialog(_opacity, _diam);
            InitializeComponent();
            this.SourceInitialized += new EventHandler(FocusMaskDlg_SourceInitialized);
            this.Loaded += new RoutedEventHandler(FocusMaskDlg_Loaded);
            this.Unloaded += new RoutedEventHandler(FocusMaskDlg_Unloaded);
        }

        private void FocusMaskDlg_SourceInitialized(object sender, EventArgs e)
        {

        }

        private void FocusMaskDlg_Loaded(object sender, RoutedEventArgs e)
        {
            this.Left = 0;
            this.Top = 0;

            Rect r = SystemParameters.WorkArea;
            this.Width = scWidth = (int)SystemParameters.PrimaryScreenWidth;
            this.Height = scHeight = (int)SystemParameters.PrimaryScreenHeight;
            this.WindowState = WindowState.Maximized;
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // Hides the mouse pointer until Unloaded resets the override.
            System.Windows.Input.Mouse.OverrideCursor = Cursors.None;

            BelteTor.Win32.POINT pt = new BelteTor.Win32.POINT();
            BelteTor.Win32.GetCursorPos(out pt);
            // Converts physical pixels to device-independent units. At 144 DPI, X 1500 becomes
            // 1000.
            pt.X = (int)(96.0 * pt.X / graphics.DpiX);
            pt.Y = (int)(96.0 * pt.Y / graphics.DpiY);

            // The arc starts at the hole's left edge with radius diam/2 and ends 1 unit below.
            // With the large-arc and sweep flags set, it traces an almost complete circle near the
            // cursor. With diam 200 at (500,400), it starts at (400,400).
            string geometryStr = string.Format("M 0,0 H{0} V{1} H0 Z M {2},{3} A {4},{4} 0 1 1 {5},{6} Z", scWidth, scHeight, pt.X - diam / 2, pt.Y, diam / 2, pt.X - diam / 2, pt.Y + 1);
            // Maps 0..100 to 0.2..0.95; for example, 50 gives 0.575.
            pathMask.Opacity = 0.2 + opacity / 100.0 * 0.75;
            pathMask.Data = Geometry.Parse(geometryStr);
            pathMask.Visibility = Visibility.Visible;

            exit = false;

            // A background thread, so it does not keep the process alive.
            Thread t = new Thread(new ThreadStart(ThradDrawLine))
            {
                IsBackground = true
            };
            t.Start();
        }

        private void FocusMaskDlg_Unloaded(object sender, RoutedEventArgs e)
        {
            DataSource.SetMouseFileter(false);
            System.Windows.Input.Mouse.OverrideCursor = null;
            exit = true;
            graphics.Dispose();
        }

        public void mouseMoveEvent()
        {
            BelteTor.Win32.POINT pt = new BelteTor.Win32.POINT();
            BelteTor.Win32.GetCursorPos(out pt);
            lock (queuePt) queuePt.Enqueue(new System.Drawing.Point((int)(96.0 * pt.X / graphics.DpiX), (int)(96.0 * pt.Y / graphics.DpiY)));
        }

        /// <summary>
        /// The new diameter is used at the next redraw. Queuing the current cursor position forces
        /// that redraw even when the mouse has not moved.
        /// </summary>
        public void FocusDiamChange(int _diam)
        {
            diam = _diam;
            BelteTor.Win32.POINT pt = new BelteTor.Win32.POINT();
            BelteTor.Win32.GetCursorPos(out pt);
            lock (queuePt) queuePt.Enqueue(new System.Drawing.Point((int)(96.0 * pt.X / graphics.DpiX), (int)(96.0 * pt.Y / graphics.DpiY)));
        }

        public void Exit()
        {
            if (isClosing) return;
            isClosing = true;

            this.Close();
        }

        private void CloseWindowScaleAnimation_Completed(object sender, EventArgs e)
        {
            this.Close();
        }
       /// <summary>
       /// Polls about every millisecond. Dispatcher.Invoke blocks until each geometry is applied,
       /// so redraws happen in queue order.
       /// </summary>
       private void ThradDrawLine()
        {
            while (!exit)
            {
                if (0 < queuePt.Count)
                {
                    System.Drawing.Point pt;
                    lock (queuePt) pt = queuePt.Dequeue();
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        // The same path as in Loaded, with the arc ending at the start X ({2}) one
                        // unit lower.
                        string geometryStr = string.Format("M 0,0 H{0} V{1} H0 Z M {2},{3} A {4},{4} 0 1 1 {2},{5} Z", scWidth, scHeight, pt.X - diam / 2, pt.Y, diam / 2,  pt.Y + 1);
                        pathMask.Data = Geometry.Parse(geometryStr);
                    }), null);
                }
                else
                {
                    Thread.Sleep(1);
                }
            }
        }


        private void InitDialog( int _opacity, int _diam)
        {
            opacity = _opacity;
            diam = _diam;
            isClosing = false;

            // Switched on here and back off in Unloaded, so each window pairs one true with one
            // false.
            DataSource.SetMouseFileter(true);
        }

    }
}
