/*
 * Shows a scale-animated notice box with a message and a title. OK and Cancel both shrink the
 * window to zero scale and then close it. The text is stored at construction and copied into the
 * controls on Loaded, which also opens the gate for the Enter and Escape shortcuts; starting
 * either close shuts that gate again. A checkbox writes a per-notification setting into Global,
 * keyed by the id given to the constructor.
 */
using System;
using System.Windows;
using UiLibrary;
using LangLibrary;
using System.Windows.Input;
using System.Windows.Controls;

namespace CaldeLor
{
    /// <summary>
    /// WndNoticeMsgBox.xaml 的交互逻辑
    /// </summary>
    public partial class WndNoticeMsgBox : Window
    {
        /// <summary>
        /// Gates the keyboard shortcuts. It is false until Loaded and false again once a close
        /// animation starts, so a repeated Enter or Escape cannot start the closing animation a
        /// second time.
        /// </summary>
        private bool _loadCompleted;
        private string _info;
        private string _title;
        private NotificationIndex _notificationId;

        public WndNoticeMsgBox( string info, string title, NotificationIndex id)
        {
            InitializeComponent();

            InitDialog(info, title, id);

            this.KeyDown += MsgBoxDlg_KeyDown;

            SourceInitialized += MsgBoxDlg_SourceInitialized;
            this.Loaded += MsgBoxDlg_Loaded;
        }

        private void MsgBoxDlg_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (_loadCompleted)
            {
                // Enter and Escape reuse the button handlers with null arguments, which those
                // handlers never read.
                if(e.Key == Key.Return)
                {
                    btnOK_Click(null, null);
                }
                else if(e.Key == Key.Escape)
                {
                    btnCancel_Click(null, null);
                }
            }
        }

        private void MsgBoxDlg_SourceInitialized(object sender, EventArgs e)
        {
            // Scales from 0 to 1 over 150 ms. Both closing handlers pass 1 to 0 with the same
            // duration.
            AnimationEffect.ScaleEasingAnimationShow(this, 0.5, 0.5, 0, 1, 5, new TimeSpan(0, 0, 0, 0, 150), LoadWindowScaleAnimation_Completed);
        }

        void LoadWindowScaleAnimation_Completed(object sender, EventArgs e)
        {
        }

        private void MsgBoxDlg_Loaded(object sender, RoutedEventArgs e)
        {
            tbInfo.Text = _info;
            lbTip.Content = _title;

            // Set only after the text is in place, so a shortcut cannot close the box before its
            // content is shown.
            _loadCompleted = true;
        }

        void InitDialog(string info, string title, NotificationIndex id)
        {
            _info = info;
            _title = title;
            _notificationId = id;

            _loadCompleted = false;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            _loadCompleted = false;

            AnimationEffect.ScaleEasingAnimationShow(this, 0.5, 0.5, 1, 0, 5, new TimeSpan(0, 0, 0, 0, 150), QuitWindowScaleAnimation_Completed);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            _loadCompleted = false;

            AnimationEffect.ScaleEasingAnimationShow(this, 0.5, 0.5, 1, 0, 5, new TimeSpan(0, 0, 0, 0, 150), CloseWindowScaleAnimation_Completed);
        }

        /// <summary>
        /// OK and Cancel differ only in which of these two identical handlers the animation calls
        /// when it ends.
        /// </summary>
        private void QuitWindowScaleAnimation_Completed(object sender, EventArgs e)
        {
            Close();
        }

        private void CloseWindowScaleAnimation_Completed(object sender, EventArgs e)
        {
            Close();
        }

        private void chkbNotRemind_CheckChanged(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = sender as CheckBox;
            if (checkBox != null && checkBox.IsFocused)
            {
                // The stored flag is the inverse of the box, so checking it stores false. The
                // focus test skips changes made while the box is not focused, such as IsChecked
                // being set from code.
                Global.SetNotificationFlag(_notificationId, !(checkBox.IsChecked == true));
            }
        }
    }
}
