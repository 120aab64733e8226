/*
 * Covers the primary screen with a translucent mask that has a circular hole at the mouse
 * position, and hides the cursor while it is shown. External callers report cursor moves or
 * diameter changes, and each report queues the current cursor position converted from physical
 * pixels to 96-DPI units. A background thread drains the queue and rebuilds the path geometry
 * through the dispatcher. Unloaded restores the cursor, turns the mouse filter back off and sets
 * the flag that ends that thread.
 */
using BelteTor;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Point = System.Windows.Point;

namespace CaldeLor.Dialogs
{
    public partial class FocusMaskDlg : Window
    {
        /// <summary>
        /// _diam is the hole diameter in 96-DPI units. _opacity is mapped to the mask opacity in
        /// Loaded.
        /// </summary>
        private int _diam;
        private int _opacity;
        private bool _exit;
        /// <summary>
        /// Shared between the callers that enqueue points and the drawing thread; every access
        /// locks the queue itself.
        /// </summary>
        private Queue<System.Drawing.Point> queuePt = new Queue<System.Drawing.Point>();
        private int _scWidth;
        private int _scHeight;
        private bool _isClosing = false;

        /// <summary>
        /// A Graphics for the screen, used only for its DpiX and DpiY; it is disposed in Unloaded.
        /// </summary>
        Graphics graphics = Graphics.FromHwnd(IntPtr.Zero);

        public FocusMaskDlg(int opacity, int diam)
        {
            InitDialog(opacity, diam);
            InitializeComponent();
            SourceInitialized += FocusMaskDlg_SourceInitialized;
            Loaded += FocusMaskDlg_Loaded;
            Unloaded += FocusMaskDlg_Unloaded;
        }

        //SourceInitialized
        private void FocusMaskDlg_SourceInitialized(object sender, EventArgs e)
        {
        }

        //初始化dialog
        private void InitDialog(int opacity, int diam)
        {
            _opacity = opacity;
            _diam = diam;
            _isClosing = false;

            ShowInTaskbar = false;

            // Turned on here and turned back off in Unloaded.
            DataSource.SetMouseFileter(true);
        }

        //窗口加载完成
        private void FocusMaskDlg_Loaded(object sender, RoutedEventArgs e)
        {
            Left = 0;
            Top = 0;

            // SystemParameters reports device-independent units, and only the primary screen is
            // covered.
            Width = _scWidth = (int)SystemParameters.PrimaryScreenWidth;
            Height = _scHeight = (int)SystemParameters.PrimaryScreenHeight;

            //窗口最大化
            WindowState = WindowState.Maximized;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            //隐去鼠标
            Mouse.OverrideCursor = Cursors.None;

            //设置遮罩图形
            Win32.POINT ptCursor;
            Win32.GetCursorPos(out ptCursor);

            //Dpi转化
            ptCursor.X = (int)(ptCursor.X * 96.0 / graphics.DpiX);
            // GetCursorPos returns physical pixels; at 144 DPI an X of 1500 becomes 1500 * 96 /
            // 144 = 1000.
            ptCursor.Y = (int)(ptCursor.Y * 96.0 / graphics.DpiY);

            // The first figure is the whole-screen rectangle. The second is a large arc from the
            // circle's leftmost point back to one unit below it, which closes an almost full
            // circle. With the default even-odd fill, the circle becomes a hole. For a diameter of
            // 100 and a cursor at (500,300), the arc runs from (450,300) to (450,301) with radius
            // 50.
            string sGeometry = string.Format("M 0,0 H{0} V{1} H0 Z M {2},{3} A {4},{4} 0 1 1 {5},{6} Z", _scWidth, _scHeight, ptCursor.X - _diam / 2, ptCursor.Y, _diam / 2, ptCursor.X - _diam / 2, ptCursor.Y + 1);
            // Maps _opacity linearly: 0 gives 0.2, 50 gives 0.575 and 100 gives 0.95.
            pathMask.Opacity = 0.2 + (_opacity / 100.0) * 0.75;
            pathMask.Data = Geometry.Parse(sGeometry);
            pathMask.Visibility = Visibility.Visible;

            //开线程绘制
            _exit = false;
            Thread thread = new Thread(ThradDrawLine);
            // A background thread does not keep the process alive if the window is never unloaded.
            thread.IsBackground = true;
            thread.Start();
        }

        //窗口关闭完成
        private void FocusMaskDlg_Unloaded(object sender, RoutedEventArgs e)
        {
            DataSource.SetMouseFileter(false);
            //恢复鼠标
            Mouse.OverrideCursor = null;

            //通知退出线程
            _exit = true;
            graphics.Dispose();
        }

        //鼠标位置改变
        public void MousePositionChanged()
        {
            Win32.POINT ptCursor;
            Win32.GetCursorPos(out ptCursor);

            // Every point is queued, so the drawing thread renders each reported position in
            // order, not only the latest one.
            lock (queuePt)
                queuePt.Enqueue(new System.Drawing.Point((int)(ptCursor.X * 96.0 / graphics.DpiX), (int)(ptCursor.Y * 96.0 / graphics.DpiY)));
        }

        //遮罩图直径改变
        public void FocusDiamChange(int diam)
        {
            // The new diameter is used on the next redraw; queuing the current position forces
            // that redraw even if the mouse has not moved.
            _diam = diam;

            Win32.POINT ptCursor;
            Win32.GetCursorPos(out ptCursor);

            lock (queuePt)
                queuePt.Enqueue(new System.Drawing.Point((int)(ptCursor.X * 96.0 / graphics.DpiX), (int)(ptCursor.Y * 96.0 / graphics.DpiY)));
        }

        //退出
        public void Exit()
        {
            // _isClosing keeps repeated Exit calls from calling Close more than once.
            if (!_isClosing)
            {
                _isClosing = true;
                Close();
            }
        }

        //出场动画完成
        private void CloseWindowScaleAnimation_Completed(object sender, EventArgs e)
        {
            Close();
        }

        //线程:鼠标位置绘制遮罩图
        private void ThradDrawLine()
        {
            // Dequeues under the lock but renders outside it, so callers are not blocked while the
            // UI updates. It sleeps 1 ms when the queue is empty.
            while(!_exit)
            {
                bool hasPt;
                System.Drawing.Point pt = default(System.Drawing.Point);
                lock (queuePt)
                {
                    hasPt = queuePt.Count > 0;
                    if (hasPt)
                        pt = queuePt.Dequeue();
                }
                if(hasPt)
                {
                    // Invoke blocks until the UI thread applies the geometry; _diam is read there
                    // at draw time.
                    Dispatcher.Invoke(() =>
                    {
                        string sGeometry = string.Format("M 0,0 H{0} V{1} H0 Z M {2},{3} A {4},{4} 0 1 1 {2},{5} Z", _scWidth, _scHeight, pt.X - _diam / 2, pt.Y, _diam / 2, pt.Y + 1);
                        pathMask.Data = Geometry.Parse(sGeometry);
                    });
                }
                else
                {
                    Thread.Sleep(1);
                }
            }
        }
    }
}
