/*
 * Shows a modal message box with an OK button and, in non-zero modes, a Cancel button. InitDialog
 * stores the text and mode and lays out the buttons, and Loaded copies the text into the controls
 * and enables keyboard handling. Enter and Escape route to the same handlers as the buttons. Each
 * handler starts a closing animation, and its completion callback sets DialogResult to true for OK
 * or false for Cancel, which ends ShowDialog.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using UiLibrary;
using LangLibrary;

namespace CaldeLor.Dialogs
{
    /// <summary>
    /// MsgBoxDlg.xaml 的交互逻辑
    /// </summary>
    public partial class MsgBoxDlg : Window
    {
        /// <summary>
        /// True only from Loaded until a button starts the exit animation. Keys are ignored outside
        /// that window so a repeated Enter cannot restart the exit.
        /// </summary>
        private bool _loadCompleted = false;
        private string _info;
        private string _title;
        /// <summary>
        /// 0 shows OK alone, and any other value shows both OK and Cancel.
        /// </summary>
        private int _mode;

        /// <summary> The modes the callers name (0: the plain message box). </summary>
        public static class MsgType
        {
            public const int Normal = 0;
        }

        public MsgBoxDlg(string info,string title,int mode=0)
        {
            InitializeComponent();
            InitDialog(info, title, mode);
            KeyDown += MsgBoxDlg_KeyDown;
            SourceInitialized += MsgBoxDlg_SourceInitialized;
            Loaded += MsgBoxDlg_Loaded;
        }

        private void MsgBoxDlg_Loaded(object sender, RoutedEventArgs e)
        {
            tbInfo.Text = _info;
            lbTip.Content = _title;
            _loadCompleted = true;
            // Lets the user drag the borderless box by any point. DragMove throws unless the left
            // button is down, hence the check.
            MouseDown += (x, y) =>
            {
                if (y.LeftButton == MouseButtonState.Pressed)
                {
                    this.DragMove();
                }
            };
        }

        private void MsgBoxDlg_KeyDown(object sender, KeyEventArgs e)
        {
            if(_loadCompleted)
            {
                if (e.Key == Key.Return)
                {
                    // The click handlers ignore their arguments, so nulls are passed.
                    this.btnOK_Click(null, null);
                }
                else if (e.Key == Key.Escape)
                {
                    this.btnCancel_Click(null, null);
                }
            }          
        }

        private void MsgBoxDlg_SourceInitialized(object sender, EventArgs e)
        {
            // Starts the opening animation as soon as the window handle exists, before the first
            // render.
            AnimationEffect.ScaleEasingAnimationShow(this, 0.5, 0.5, 0, 1, 5, new TimeSpan(0, 0, 0, 0, 150), new EventHandler(LoadWindowScaleAnimation_Completed));
        }

        private void LoadWindowScaleAnimation_Completed(object sender, EventArgs e)
        {
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
        }

        private void InitDialog(string info, string title, int mode)
        {
            _info = info;
            _title = title;
            _mode = mode;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            if(_mode==0)
            {
                // In mode 0, OK spans all three columns and Cancel is hidden but keeps its layout
                // slot.
                Grid.SetColumn(btnOK, 0);
                Grid.SetColumnSpan(btnOK, 3);
                btnCancel.Visibility = Visibility.Hidden;
            }
            else
            {
                Grid.SetColumn(btnOK, 1);
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Clearing the flag blocks Enter and Escape while the exit animation runs.
            _loadCompleted = false;
            AnimationEffect.ScaleEasingAnimationShow(this, 0.5, 0.5, 1, 0, 5, new TimeSpan(0, 0, 0, 0, 150), new EventHandler(QuitWindowScaleAnimation_Completed));
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            _loadCompleted = false;
            AnimationEffect.ScaleEasingAnimationShow(this, 0.5, 0.5, 1, 0, 5, new TimeSpan(0, 0, 0, 0, 150), new EventHandler(CloseWindowScaleAnimation_Completed));
        }

        private void QuitWindowScaleAnimation_Completed(object sender, EventArgs e)
        {
            // Setting DialogResult closes the window. This is valid only when it was opened with
            // ShowDialog.
            this.DialogResult = true;
        }

        private void CloseWindowScaleAnimation_Completed(object sender, EventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
