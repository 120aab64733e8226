/*
 * Pop-up menu window built as a vertical stack of styled buttons placed at a given point. There is
 * one button per entry of a dictionary or of a ContextMenuParam list. A click first calls
 * buttonClick and then closes the menu; losing focus also closes it. Both close paths detach the
 * Deactivated handler and start a short worker thread. That thread queues ContextMenuClosed and
 * Close onto the application dispatcher, so the close runs on the UI thread after the current
 * event finishes. Each button's Tag carries the item identity for the buttonClick handler to read.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Threading;
using BelteTor;

namespace CaldeLor.WPFWindows
{
    /// <summary>
    /// ContextMenuDlg.xaml 的交互逻辑
    /// </summary>
    public partial class ContextMenuDlg : Window
    {
        public delegate void ButtonClickEvent(object sender, RoutedEventArgs e);
        /// <summary>
        /// Called with the clicked button as sender, before the menu starts closing.
        /// </summary>
        public ButtonClickEvent buttonClick = null;
        public delegate void ContextMenuClosedEvent(object sender);
        /// <summary>
        /// Receives contextParam, which is set only from outside this class.
        /// </summary>
        public ContextMenuClosedEvent ContextMenuClosed = null;
        public object contextParam = null;

        /// <summary>
        /// This constructor adds no buttons and no Deactivated handler, so the menu does not close
        /// on its own.
        /// </summary>
        public ContextMenuDlg()
        {
            InitializeComponent();
        }

        public ContextMenuDlg(Point point, Dictionary<int, string> dictMenue, int _width = 130)
        {
            InitializeComponent();
            SourceInitialized += new EventHandler(ContextMenuDlg_SourceInitialized);
            InitDialog(point, dictMenue, _width);

            Deactivated += new EventHandler(ContextMenuDlg_Deactivated);
        }

        /// <summary>
        /// obj is stored inside each MutiParam tag, not in contextParam.
        /// </summary>
        public ContextMenuDlg(Point point, List<ContextMenuParam> listParam, object obj = null, int _width = 130)
        {
            InitializeComponent();
            InitDialog(point, listParam, obj, _width);
            this.Loaded += new RoutedEventHandler(ContextMenuDlg_Loaded);
            this.Unloaded += new RoutedEventHandler(ContextMenuDlg_Unloaded);

            Deactivated += new EventHandler(ContextMenuDlg_Deactivated);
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
        /// Runs on a worker thread, so the window work is posted to the dispatcher that owns the
        /// window; ContextMenuClosed fires before Close.
        /// </summary>
        private void ThreadClose()
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (null != ContextMenuClosed)
                {
                    ContextMenuClosed(contextParam);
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
            // Detached first so this close path runs at most once, even if the window is
            // deactivated again.
            Deactivated -= new EventHandler(ContextMenuDlg_Deactivated);

            Thread thread = new Thread(new ThreadStart(ThreadClose)); 
            thread.Start();
        }

        private void ThemeChanged()
        {
            if (THEME.STYLE_BLACK == Global.theme.Mode)
            {
                gdMain.Background = new SolidColorBrush(Color.FromRgb(49, 49, 49));
                // The border color is the same in both modes.
                bdMain.BorderBrush = new SolidColorBrush(Color.FromRgb(98, 98, 98));
            }
            else
            {
                gdMain.Background = new SolidColorBrush(Color.FromRgb(240, 240, 240));
                bdMain.BorderBrush = new SolidColorBrush(Color.FromRgb(98, 98, 98));
            }
        }

        private void InitDialog(Point point, Dictionary<int, string> dictMenue, int _width = 130)
        {
            ThemeChanged();

            Left = point.X;
            Top = point.Y;
            this.Width = _width;
            int count = dictMenue.Count;
            // 25 units per button plus 2, e.g. four entries give 102; an empty dictionary gives a
            // window 2 units high.
            this.Height = 25 * count + 2;

            int index = 0;
            foreach (KeyValuePair<int, string> item in dictMenue)
            {
                Button btn = new Button();
                btn.Name = string.Format("btn{0}", index);
                // Same as item.Value; Tag holds the key for the click handler.
                btn.Content = dictMenue[item.Key];
                btn.Height = 25;
                btn.Click += new RoutedEventHandler(Btn_Click);
                btn.Tag = item.Key;

                btn.Background = THEME.STYLE_BLACK == Global.theme.Mode ? new SolidColorBrush(Color.FromRgb(49, 49, 49)) : new SolidColorBrush(Color.FromRgb(240, 240, 240));
                btn.Foreground = THEME.STYLE_BLACK == Global.theme.Mode ? new SolidColorBrush(Global.color_white) :new SolidColorBrush(Global.color_black);

                // FindResource throws if the style key cannot be found.
                Style _style = (Style)this.FindResource("ContexMenuButtonStyle");
                btn.Style = _style;
                spContexMenu.Children.Add(btn);

                ++index;
            }
        }

        private void InitDialog(Point point, List<ContextMenuParam> listParam, object obj = null, int _width = 130)
        {
            ThemeChanged();

            Left = point.X;
            Top = point.Y;
            this.Width = _width;
            int count = listParam.Count;
            this.Height = 25 * count + 2;

            int index = 0;
            foreach (ContextMenuParam item in listParam)
            {
                Button btn = new Button();
                btn.Name = string.Format("btn{0}", index);
                btn.Content = item.text;
                btn.Height = 25;
                btn.IsEnabled = item.isEnabled;
                btn.Click += new RoutedEventHandler(Btn_Click);
                // A tag of -1 means none, and the button's Tag is then the boxed id. Otherwise it
                // is a MutiParam of id, tag and obj, so click handlers must check for both types.
                if (-1 != item.tag)
                {
                    Global.MutiParam param = new Global.MutiParam(item.id, item.tag, obj);
                    btn.Tag = param;
                }
                else
                {
                    btn.Tag = item.id;
                }

                btn.Background = THEME.STYLE_BLACK == Global.theme.Mode ? new SolidColorBrush(Color.FromRgb(49, 49, 49)) : new SolidColorBrush(Color.FromRgb(240, 240, 240));
                btn.Foreground = THEME.STYLE_BLACK == Global.theme.Mode ? new SolidColorBrush(Global.color_white) : new SolidColorBrush(Global.color_black);

                Style _style = (Style)this.FindResource("ContexMenuButtonStyle");
                btn.Style = _style;
                spContexMenu.Children.Add(btn);

                ++index;
            }
        }

        private void Btn_Click(object sender, RoutedEventArgs e)
        {
            if (null != buttonClick)
            {
                buttonClick(sender, e);
            }
            // Detached so a deactivation that may follow the click does not start a second close
            // thread.
            Deactivated -= new EventHandler(ContextMenuDlg_Deactivated);

            Thread thread = new Thread(new ThreadStart(ThreadClose));
            thread.Start();
        }
    }

    /// <summary>
    /// One menu entry; tag defaults to -1, which makes the button's Tag the plain id.
    /// </summary>
    public class ContextMenuParam
    {
        public int id;
        public string text;
        public int tag;
        public bool isEnabled;

        public ContextMenuParam(int _id, string _text, int _tag = -1, bool _isEnabled = true)
        {
            id = _id;
            text = _text;
            tag = _tag;
            isEnabled = _isEnabled;
        }
    }
}
