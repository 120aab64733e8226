/*
 * Shows a borderless popup menu at a given screen point, with one themed 25-pixel button per
 * entry, built from either a dictionary or a list of ContextMenuParam. Clicking a button raises
 * ButtonClick with that button as sender, so the handler reads the entry from its Tag. The window
 * closes after a click or when it loses activation. In both cases a short-lived thread posts the
 * close back to the application dispatcher, which raises ContextMenuClosed with ContextParam and
 * then calls Close.
 */
using BelteTor;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;

namespace CaldeLor.Dialogs
{
    /// <summary>
    /// One menu entry; the list-based constructor turns each one into a button, in list order.
    /// </summary>
    public class ContextMenuParam
    {
        public int ID;
        public string Text;
        public int Tag; //多参数时使用
        public bool IsEnabled;
        /// <summary>
        /// The default tag of -1 makes InitDialog store only the ID on the button, with no combined
        /// parameter object.
        /// </summary>
        public ContextMenuParam(int id, string text, int tag = -1, bool isEnabled = true)
        {
            ID = id;
            Text = text;
            Tag = tag;
            IsEnabled = isEnabled;
        }
    }

    public partial class ContextMenuDlg : Window
    {
        public delegate void ButtonClickEvent(object sender, RoutedEventArgs e);
        public delegate void ContextMenuClosedEvent(object sender);

        /// <summary>
        /// Invoked on the UI thread before the close is scheduled; sender is the clicked Button.
        /// </summary>
        public ButtonClickEvent ButtonClick;
        /// <summary>
        /// Receives ContextParam rather than the window, so callers put whatever they need to
        /// identify the menu in that field.
        /// </summary>
        public ContextMenuClosedEvent ContextMenuClosed;

        //上下文参数
        public object ContextParam = null;  //通用

        /// <summary>
        /// Each dictionary key becomes a button's Tag and each value its text; every entry is
        /// enabled, and no Loaded or Unloaded handlers are attached.
        /// </summary>
        public ContextMenuDlg(Point point, Dictionary<int, string> dictMenue, int _width = 130)
        {
            InitializeComponent();
            SourceInitialized += ContextMenuDlg_SourceInitialized;
            InitDialog(point, dictMenue, _width);
            Deactivated += ContextMenuDlg_Deactivated;
        }

        /// <summary>
        /// obj is copied into a MutiParam only for entries whose Tag is not -1.
        /// </summary>
        public ContextMenuDlg(Point point, List<ContextMenuParam> listParam, object obj = null, int width = 130)
        {
            InitializeComponent();
            InitDialog(point, listParam, obj, width);
            Loaded += ContextMenuDlg_Loaded;
            Unloaded += ContextMenuDlg_Unloaded;
            Deactivated += ContextMenuDlg_Deactivated;
        }

        private void ContextMenuDlg_SourceInitialized(object sender, EventArgs e)
        {
        }

        private void ContextMenuDlg_Loaded(object sender, RoutedEventArgs e)
        {
            
        }

        private void ContextMenuDlg_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Runs on a worker thread and only queues the work; the callback and Close then run on the
        /// dispatcher thread that owns the window.
        /// </summary>
        private void ThreadClose()
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if(ContextMenuClosed != null)
                {
                    ContextMenuClosed(ContextParam);
                }
                Close();
            }));
        }

        private void CloseWindowScaleAnimation_Completed(object sender, EventArgs e)
        {
            Close();
        }

        private void ContextMenuDlg_Deactivated(object sender, EventArgs e)
        {
            // Removing the handler first lets this window schedule at most one close from
            // deactivation.
            Deactivated -= ContextMenuDlg_Deactivated;
            Thread theThread = new Thread(new ThreadStart(ThreadClose));
            theThread.Start();
        }

        //初始化dialog
        private void InitDialog(Point point, Dictionary<int, string> dictMenue, int width = 130)
        {
            Left = point.X;
            Top = point.Y;
            Width = width;

            int count = dictMenue.Count;
            // Each button is 25 pixels high, so four entries give 25 * 4 + 2 = 102.
            Height = 25 * count + 2;

            int i = 0;
            foreach (var item in dictMenue)
            {
                System.Windows.Controls.Button btn = new System.Windows.Controls.Button();
                // Names follow enumeration position: btn0, btn1, and so on.
                btn.Name = string.Format("btn{0}", i);
                btn.Content = dictMenue[item.Key];
                btn.Height = 25;
                btn.Click += Btn_Click;
                // The dictionary key is the value click handlers get back from the sender's Tag.
                btn.Tag = item.Key;
                // Brushes set here are local values, so they take precedence over any Background
                // or Foreground setters in the style applied below.
                btn.Background = Global.theme.Mode == UiLibrary.ThemeColorIndex.Dark ? new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(49, 49, 49)) : new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(240, 240, 240)); ;
                btn.Foreground = Global.theme.Mode == UiLibrary.ThemeColorIndex.Dark ? new System.Windows.Media.SolidColorBrush(Global.COLOR_WHITE) : new System.Windows.Media.SolidColorBrush(Global.COLOR_BLACK);

                // FindResource throws if no resource with this key is reachable from the window.
                Style style = (Style)this.FindResource("ContexMenuButtonStyle");
                btn.Style = style;

                spContexMenu.Children.Add(btn);

                i++;
            }
        }

        private void InitDialog(Point point, List<ContextMenuParam> listParam, object obj = null, int width = 130)
        {
            Left = point.X;
            Top = point.Y;
            Width = width;

            int count = listParam.Count;
            Height = 25 * count + 2;

            int i = 0;
            foreach (var item in listParam)
            {
                System.Windows.Controls.Button btn = new System.Windows.Controls.Button();
                btn.Name = string.Format("btn{0}", i);
                btn.Content = item.Text;
                btn.Height = 25;
                // A disabled entry still takes up its 25 pixels in the height computed above.
                btn.IsEnabled = item.IsEnabled;
                btn.Click += Btn_Click;
                // The Tag type depends on the entry. With ID 7 and Tag 3 it holds MutiParam(7, 3,
                // obj), and with Tag -1 it holds the boxed int 7, so handlers must check which
                // type they received.
                if (-1 != item.Tag)
                {
                    Global.MutiParam mutiParam = new Global.MutiParam(item.ID, item.Tag, obj);
                    btn.Tag = mutiParam;
                }
                else
                {
                    btn.Tag = item.ID;
                }
                btn.Background = Global.theme.Mode == UiLibrary.ThemeColorIndex.Dark ? new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(49, 49, 49)) : new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(240, 240, 240)); ;
                btn.Foreground = Global.theme.Mode == UiLibrary.ThemeColorIndex.Dark ? new System.Windows.Media.SolidColorBrush(Global.COLOR_WHITE) : new System.Windows.Media.SolidColorBrush(Global.COLOR_BLACK);

                Style style = (Style)this.FindResource("ContexMenuButtonStyle");
                btn.Style = style;

                spContexMenu.Children.Add(btn);

                i++;
            }
        }

        //执行功能按钮
        private void Btn_Click(object sender, RoutedEventArgs e)
        {
            if (ButtonClick != null)
            {
                ButtonClick(sender, e);
            }

            // Unsubscribing before the close keeps the deactivation that follows the click from
            // queuing a second close.
            Deactivated -= ContextMenuDlg_Deactivated;
            Thread theThread = new Thread(new ThreadStart(ThreadClose));
            theThread.Start();
        }
    }
}
