/*
 * Asks for one line of text in a themed, localized modal dialog and hands back the accepted text
 * through the public info field with DialogResult true, while cancelling returns false. Either
 * constructor sets the prompt, buttons and colors right after InitializeComponent, and the second
 * also pre-fills and selects the given text. SourceInitialized starts a scale-in animation, and
 * Loaded centers the dialog over Global.mainWnd. OK refuses empty text; OK and Cancel play a
 * scale-out animation and close in its callback, while Return in the box closes directly.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using BelteTor;

namespace CaldeLor.WPFWindows
{
    /// <summary>
    /// NewMacroDlg.xaml 的交互逻辑
    /// </summary>
    public partial class NewMacroDlg : Window
    {
        /// <summary>
        /// Holds the accepted text, which callers read after the dialog closes with DialogResult
        /// true. It is copied from the box only on a non-empty OK or Return.
        /// </summary>
        public string info;
        public int mode;

        public NewMacroDlg()
        {
            InitializeComponent();

            InitWindow();

            SourceInitialized += this.NewMacroDlg_SourceInitialized;
            Loaded += this.NewMacroDlg_Loaded;
            Unloaded += this.NewMacroDlg_Unloaded;
        }

        public NewMacroDlg(string _info, string _tips = "")
        {
            InitializeComponent();

            InitWindow(_info, _tips);

            SourceInitialized += this.NewMacroDlg_SourceInitialized;
            Loaded += this.NewMacroDlg_Loaded;
            Unloaded += this.NewMacroDlg_Unloaded;
        }
       
        private void NewMacroDlg_SourceInitialized(object sender, EventArgs e)
        {
            Global.ScaleEasingAnimationShow(this, 0.5, 0.5, 0.0f, 1.0f, 5, new TimeSpan(0, 0, 0, 0, 150), null);
        }

        private void NewMacroDlg_Loaded(object sender, RoutedEventArgs e)
        {
            Left = Global.mainWnd.Left + (Global.mainWnd.ActualWidth - this.Width) / 2;
            Top = Global.mainWnd.Top + (Global.mainWnd.ActualHeight - this.Height) / 2;
        }

        private void NewMacroDlg_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Picks brushes by Global.theme.Mode. Unlike MsgBoxDlg, it also colors the text box
        /// background, and the light theme gives the prompt a purple foreground.
        /// </summary>
        private void ThemeChanged()
        {
            if (Global.theme.Mode == THEME.MODE_BLACK)
            {
                gdMain.Background = new SolidColorBrush(Color.FromRgb(0x1A, 0x1A, 0x1A));

                lbTips.Foreground = new SolidColorBrush(Global.color_yellow);

                tbInfo.Background = new SolidColorBrush(Color.FromRgb(0x2B, 0x2B, 0x2B));
                tbInfo.Foreground = new SolidColorBrush(Global.color_white);

                btnOK.Background = btnCancel.Background = new SolidColorBrush(Color.FromRgb(0x43, 0x43, 0x43));

                btnOK.Foreground = btnCancel.Foreground = new SolidColorBrush(Global.color_white);
            }
            else
            {
                gdMain.Background = new SolidColorBrush(Color.FromRgb(0xF0, 0xF0, 0xF0));

                lbTips.Foreground = new SolidColorBrush(Global.color_purple);

                tbInfo.Background = new SolidColorBrush(Color.FromRgb(0xE0, 0xE0, 0xE0));
                tbInfo.Foreground = new SolidColorBrush(Global.color_black);

                btnOK.Background = btnCancel.Background = new SolidColorBrush(Color.FromRgb(0xD0, 0xD0, 0xD0));

                btnOK.Foreground = btnCancel.Foreground = new SolidColorBrush(Global.color_black);
            }
        }

        private void InitWindow()
        {
            // Keeps the dialog out of the taskbar; the center-screen start position holds only
            // until Loaded moves the window over Global.mainWnd.
            this.ShowInTaskbar = false;
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            tbInfo.Focus();

            info = "";
            lbTips.Content = Global.currentLang.GetString(LANG_INDEX.MACRO_11);

            btnOK.Content = Global.currentLang.GetString(LANG_INDEX.B_OK);
            btnCancel.Content = Global.currentLang.GetString(LANG_INDEX.B_CANCEL);

            ThemeChanged();
        }

        private void InitWindow(string _info, string _tips)
        {
            // An empty _tips falls back to the localized default prompt, so callers can pass only
            // the initial text.
            if (_tips != "")
                lbTips.Content = _tips;
            else
                lbTips.Content = Global.currentLang.GetString(LANG_INDEX.MACRO_11);

            tbInfo.Focus();

            info = _info;
            tbInfo.Text = info;
            // Selecting the pre-filled text lets the first keystroke replace it while still
            // allowing edits.
            tbInfo.SelectAll();

            btnOK.Content = Global.currentLang.GetString(LANG_INDEX.B_OK);
            btnCancel.Content = Global.currentLang.GetString(LANG_INDEX.B_CANCEL);

            ThemeChanged();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Empty text keeps the dialog open and returns focus to the box instead of closing.
            if (tbInfo.Text == "")
            {
                tbInfo.Focus();
                return;
            }

            info = tbInfo.Text;

            // Setting DialogResult and calling Close are left to the animation callback, so info
            // is captured before the shrink starts.
            Global.ScaleEasingAnimationShow(this, 0.5, 0.5, 1.0f, 0.0f, 5, new TimeSpan(0, 0, 0, 0, 150), QuitWindowScaleAnimation_Completed);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Global.ScaleEasingAnimationShow(this, 0.5, 0.5, 1.0f, 0.0f, 5, new TimeSpan(0, 0, 0, 0, 150), CloseWindowScaleAnimation_Completed);
        }

        private void QuitWindowScaleAnimation_Completed(object sender, EventArgs e)
        {
            this.DialogResult = true;

            Close();
        }

        private void CloseWindowScaleAnimation_Completed(object sender, EventArgs e)
        {
            this.DialogResult = false;

            Close();
        }

        /// <summary>
        /// Return with non-empty text accepts at once, setting info and DialogResult true and
        /// closing without the shrink animation; with empty text nothing happens and the dialog
        /// stays open.
        /// </summary>
        private void tbInfo_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Return)
            {
                TextBox tb = sender as TextBox;

                if (tb.Text != "")
                {
                    info = tb.Text;
                    this.DialogResult = true;

                    Close();
                }

                return;
            }
        }
    }
}
