/*
 * A draggable confirmation window that shows a message with either a single OK button or OK and
 * Cancel. OK sets DialogResult to true and Cancel sets it to false, each after a 150 ms shrink
 * animation. Enter and Escape trigger the same actions, but only after Loaded and only until one
 * of them has started.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BelteTor;
using UiLibrary;

namespace CaldeLor.Dialogs
{
    public partial class WndConfirm : Window
    {
        /// <summary>
        /// Gates the keyboard shortcuts; it is cleared as soon as either action starts, so a second
        /// key press cannot restart the animation.
        /// </summary>
        bool loadCompleted = false;

        string info;
        string confirmString;
        int mode;   //0-确定 1-确定&取消

        public WndConfirm(string info, string confirm, int mode = 0)
        {
            InitializeComponent();
            InitDialog(info, confirm, mode);
            KeyDown += ConfirmDlg_KeyDown;
            SourceInitialized += ConfirmDlg_SourceInitialized;
            Loaded += ConfirmDlg_Loaded;
        }

        //加载窗口
        private void ConfirmDlg_Loaded(object sender, RoutedEventArgs e)
        {
            tbInfo.Text = info;
            loadCompleted = true;
            // DragMove throws unless the left button is down, which is why the button state is
            // checked first.
            MouseDown += (x, y) =>
            {
                if (y.LeftButton == MouseButtonState.Pressed)
                {
                    DragMove();
                }
            };
        }

        private void ConfirmDlg_KeyDown(object sender, KeyEventArgs e)
        {
            if (loadCompleted)
            {
                if (e.Key == Key.Return)
                {
                    btnOK_Click(null, null);
                }
                else if(e.Key == Key.Escape)
                {
                    // Escape also works in single-button mode, where Cancel is hidden, and returns
                    // false.
                    btnCancel_Click(null, null);
                }
            }
        }

        //SourceInitialized
        private void ConfirmDlg_SourceInitialized(object sender, EventArgs e)
        {
            //加载特效
            AnimationEffect.ScaleEasingAnimationShow(this, 0.5, 0.5, 0, 1, 5, new TimeSpan(0, 0, 0, 0, 150), LoadWindowScaleAnimation_Completed);
        }

        //加载结束动画
        private void LoadWindowScaleAnimation_Completed(object sender, EventArgs e)
        {
            
        }

        //初始化dialog
        private void InitDialog(string info, string confirm, int mode)
        {
            this.info = info;
            confirmString = confirm;
            this.mode = mode;

            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            // An empty string keeps the OK text defined in XAML; any other value, including null,
            // replaces it.
            if (confirmString != "")
            {
                btnOK.Content = confirmString;
            }

            //按钮的响应方式
            if (this.mode == 0)
            {
                // Any mode other than 0 uses the two-button layout. In mode 0, OK spans all three
                // columns and Cancel is hidden but keeps its layout slot.
                Grid.SetColumn(btnOK, 0);
                Grid.SetColumnSpan(btnOK, 3);
                btnCancel.Visibility = Visibility.Hidden;
            }
            else
            {
                Grid.SetColumn(btnOK, 1);
            }
        }

        //确定
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            loadCompleted = false;
            AnimationEffect.ScaleEasingAnimationShow(this, 0.5, 0.5, 1, 0, 5, new TimeSpan(0, 0, 0, 0, 150), QuitWindowScaleAnimation_Completed);
        }

        //取消
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            loadCompleted = false;
            AnimationEffect.ScaleEasingAnimationShow(this, 0.5, 0.5, 1, 0, 5, new TimeSpan(0, 0, 0, 0, 150), CloseWindowScaleAnimation_Completed);
        }

        //退出动画完成
        private void QuitWindowScaleAnimation_Completed(object sender, EventArgs e)
        {
            // For a window opened with ShowDialog, setting DialogResult closes it; true here and
            // false below let the caller tell the two actions apart.
            DialogResult = true;
        }

        //退出动画完成
        private void CloseWindowScaleAnimation_Completed(object sender, EventArgs e)
        {
            DialogResult = false;
        }
    }
}
