/*
 * A modal message dialog shows an info string with an OK button and, unless mode is 0, a Cancel
 * button. It scales in once the window source is created and scales out before closing. The result
 * is set only in the close animation's callback: true for OK, false for Cancel. Enter and Escape
 * act as the two buttons, but only while _loadCompleted is set, which lasts from Loaded until a
 * close animation starts.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using UiLibrary;

namespace CaldeLor.WPFWindows
{
    /// <summary>
    /// ConfirmDlg.xaml 的交互逻辑
    /// </summary>
    public partial class ConfirmDlg : Window
    {
        /// <summary>
        /// This flag gates the keyboard shortcuts. It is false until Loaded and goes back to false
        /// as soon as a close animation starts, so a repeated Enter or Escape cannot start a second
        /// close.
        /// </summary>
        private bool _loadCompleted;
        private string _info;
        private string _confirmString;
        private int _mode;

        public ConfirmDlg(string info, string confirm, int mode = 0)
        {
            _info = info;
            _confirmString = confirm;
            _mode = mode;
            _loadCompleted = false;
            InitializeComponent();

            InitDialog();

            this.KeyDown += ConfirmDlg_KeyDown;
            this.SourceInitialized += ConfirmDlg_SourceInitialized;
            this.Loaded += ConfirmDlg_Loaded;
        }

        private void ConfirmDlg_KeyDown(object sender, KeyEventArgs e)
        {
            if (!_loadCompleted) return;

            if (e.Key == Key.Enter)
            {
                // Passing nulls works because both click handlers ignore their arguments.
                btnOK_Click(null, null);
            }
            else if (e.Key == Key.Escape)
            {
                btnCancel_Click(null, null);
            }
        }

        private void ConfirmDlg_SourceInitialized(object sender, EventArgs e)
        {
            UiLibrary.AnimationEffect.ScaleEasingAnimationShow(this, 0.5, 0.5, 0.0, 1.0, 5, new TimeSpan(0, 0, 0, 0, 150), LoadWindowScaleAnimation_Completed);
        }

        private void LoadWindowScaleAnimation_Completed(object sender, EventArgs e)
        {

        }

        private void ConfirmDlg_Loaded(object sender, RoutedEventArgs e)
        {
            tbInfo.Text = _info;
            _loadCompleted = true;
        }

        private void InitDialog()
        {
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            imgWarning.Source = new BitmapImage(new Uri(Global.ASSEMBLY_RESOURCE("/images/Warning_Yellow.png")));

            bdrMain.BorderBrush = new SolidColorBrush(Global.COLOR_THEME);

            // Only an exactly empty confirm string falls back to the localized "sure" label; any
            // other value is shown as given.
            if (_confirmString == "")
            {
                btnOK.Content = Global.CurrentLang.GetString(LangLibrary.LangIndex.sure);
            }
            else
            {
                btnOK.Content = _confirmString;
            }
            btnCancel.Content = Global.CurrentLang.GetString(LangLibrary.LangIndex.cancel);

            // Mode 0 is a single-button notice: OK spans all three columns and Cancel is
            // collapsed. Any other mode puts OK in column 1 and keeps Cancel visible.
            if (_mode == 0)
            {
                Grid.SetColumn(btnOK, 0);
                Grid.SetColumnSpan(btnOK, 3);
                btnCancel.Visibility = Visibility.Collapsed;
            }
            else
            {
                Grid.SetColumn(btnOK, 1);
            }

            ThemeChanged();
        }

        /// <summary>
        /// This runs from InitDialog, so the colors follow Global.theme as it is at construction:
        /// dark gets an RGB 26 grid and an RGB 67 Cancel button, light gets a white grid and an RGB
        /// 208 Cancel button.
        /// </summary>
        private void ThemeChanged()
        {
            if (Global.theme.Mode == UiLibrary.ThemeColorIndex.Dark)
            {
                gdMain.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(26, 26, 26));

                tbInfo.Foreground = new SolidColorBrush(Global.COLOR_THEME);
                btnOK.Background = new SolidColorBrush(Global.COLOR_THEME);
                btnCancel.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(67, 67, 67));
                btnOK.Foreground = new SolidColorBrush(Global.COLOR_SECONDARY);
                btnCancel.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
            }
            else
            {
                gdMain.Background = new SolidColorBrush(Global.COLOR_WHITE);

                tbInfo.Foreground = new SolidColorBrush(Global.COLOR_BLACK);
                btnOK.Background = new SolidColorBrush(Global.COLOR_THEME);
                btnCancel.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(208, 208, 208));
                btnOK.Foreground = new SolidColorBrush(Global.COLOR_SECONDARY);
                btnCancel.Foreground = new SolidColorBrush(Global.COLOR_SECONDARY);
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            _loadCompleted = false;
            // This runs the opening animation in reverse (1.0 to 0.0 instead of 0.0 to 1.0) with
            // the same 150 ms duration. DialogResult is set only in the completion callback, so
            // the window stays open until the animation ends.
            UiLibrary.AnimationEffect.ScaleEasingAnimationShow(this, 0.5, 0.5, 1.0, 0.0, 5, new TimeSpan(0, 0, 0, 0, 150), QuitWindowScaleAnimation_Completed);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            _loadCompleted = false;
            UiLibrary.AnimationEffect.ScaleEasingAnimationShow(this, 0.5, 0.5, 1.0, 0.0, 5, new TimeSpan(0, 0, 0, 0, 150), CloseWindowScaleAnimation_Completed);
        }

        private void QuitWindowScaleAnimation_Completed(object sender, EventArgs e)
        {
            // Setting DialogResult on a window shown with ShowDialog closes it and returns true to
            // the caller.
            this.DialogResult = true;
        }

        private void CloseWindowScaleAnimation_Completed(object sender, EventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
