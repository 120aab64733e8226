/*
 * Shows a themed, localized modal message with an OK button and, for any mode other than 0, a
 * Cancel button, reporting OK as DialogResult true and Cancel as false. The info/title/mode
 * constructor sets the button text, layout and colors at once. The message and title are copied
 * into the controls on Loaded, which also centers the dialog over Global.mainWnd and turns on
 * keyboard handling. Return and Escape reuse the click handlers, and each close path plays a
 * scale-out animation and closes only in its completion callback.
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
    /// MsgBoxDlg.xaml 的交互逻辑
    /// </summary>
    public partial class MsgBoxDlg : Window
    {
        /// <summary>
        /// Set only after Loaded has filled in the text, and cleared again by either button
        /// handler, so Return or Escape does nothing before the dialog is ready and cannot start a
        /// second closing animation once a close has begun.
        /// </summary>
        private bool loadCompleted;
        private string info;
        private string title;
        private int mode;

        public MsgBoxDlg()
        {
            InitializeComponent();

            SourceInitialized += MsgBoxDlg_SourceInitialized;
            Loaded += MsgBoxDlg_Loaded;
        }

        /// <summary>
        /// Mode 0 gives a single OK button and any other value also shows Cancel; InitDialog must
        /// run after InitializeComponent because it uses the named controls.
        /// </summary>
        public MsgBoxDlg(string _info, string _title, int _mode = 0)
        {
            info = _info;
            title = _title;
            mode = _mode;
            loadCompleted = false;

            InitializeComponent();

            InitDialog();

            KeyDown += new KeyEventHandler(MsgBoxDlg_KeyDown);
            SourceInitialized += this.MsgBoxDlg_SourceInitialized;
            Loaded += this.MsgBoxDlg_Loaded;
        }

        void MsgBoxDlg_KeyDown(object sender, KeyEventArgs e)
        {
            if (!loadCompleted)
                return;

            if (e.Key == Key.Return)
                this.btnOK_Click(null, null);
            else if (e.Key == Key.Escape)
                this.btnCancel_Click(null, null);
        }

        private void MsgBoxDlg_SourceInitialized(object sender, EventArgs e)
        {
            Global.ScaleEasingAnimationShow(this, 0.5, 0.5, 0.0f, 1.0f, 5, new TimeSpan(0, 0, 0, 0, 150), LoadWindowScaleAnimation_Completed);
        }

        private void LoadWindowScaleAnimation_Completed(object sender, EventArgs e)
        {
        }

        private void MsgBoxDlg_Loaded(object sender, RoutedEventArgs e)
        {
            // Centers over the main window: with mainWnd.Left 100, ActualWidth 800 and Width 400,
            // Left becomes 100 + (800 - 400) / 2 = 300. This relies on the dialog's Width and
            // Height being set explicitly, since unset they are NaN.
            Left = Global.mainWnd.Left + (Global.mainWnd.ActualWidth - this.Width) / 2;
            Top = Global.mainWnd.Top + (Global.mainWnd.ActualHeight - Height) / 2;

            tbInfo.Text = info;
            lbTips.Content = title;

            loadCompleted = true;
        }

        private void InitDialog()
        {
            btnOK.Content = Global.currentLang.GetString(LANG_INDEX.B_OK);
            btnCancel.Content = Global.currentLang.GetString(LANG_INDEX.B_CANCEL);

            if (mode == 0)
            {
                // OK starts at column 0 and spans three columns, so it fills the row alone; Hidden
                // keeps Cancel's layout slot but makes it invisible and unable to take input.
                Grid.SetColumn(btnOK, 0);
                Grid.SetColumnSpan(btnOK, 3);

                btnCancel.Visibility = Visibility.Hidden;
            }
            else
                Grid.SetColumn(btnOK, 1);

            ThemeChanged();
        }

        private void ThemeChanged()
        {
            if (Global.theme.Mode == THEME.MODE_BLACK)
            {
                gdMain.Background = new SolidColorBrush(Color.FromRgb(0x1A, 0x1A, 0x1A));

                tbInfo.Foreground = lbTips.Foreground = new SolidColorBrush(Global.color_yellow);

                btnOK.Background = btnCancel.Background = new SolidColorBrush(Color.FromRgb(0x43, 0x43, 0x43));

                btnOK.Foreground = btnCancel.Foreground = new SolidColorBrush(Global.color_white);
            }
            else
            {
                gdMain.Background = new SolidColorBrush(Global.color_white);

                tbInfo.Foreground = lbTips.Foreground = new SolidColorBrush(Global.color_black);

                btnOK.Background = btnCancel.Background = new SolidColorBrush(Color.FromRgb(0xD0, 0xD0, 0xD0));

                btnOK.Foreground = btnCancel.Foreground = new SolidColorBrush(Global.color_black);
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            loadCompleted = false;
            Global.ScaleEasingAnimationShow(this, 0.5, 0.5, 1.0f, 0.0f, 5, new TimeSpan(0, 0, 0, 0, 150), QuitWindowScaleAnimation_Completed);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            loadCompleted = false;
            Global.ScaleEasingAnimationShow(this, 0.5, 0.5, 1.0f, 0.0f, 5, new TimeSpan(0, 0, 0, 0, 150), CloseWindowScaleAnimation_Completed);
        }
        private void QuitWindowScaleAnimation_Completed(object sender, EventArgs e)
        {
            // DialogResult can only be set on a window opened with ShowDialog; true tells the
            // caller that OK was chosen.
            this.DialogResult = true;

            Close();
        }

        private void CloseWindowScaleAnimation_Completed(object sender, EventArgs e)
        {
            this.DialogResult = false;

            Close();
        }
    }
}
