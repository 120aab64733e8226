/*
 * Asks for one line of text, prefilled with the caller's value and optionally showing a custom
 * tip. OK rejects empty input, stores the text in Info, plays a closing animation and then sets
 * DialogResult to true. Cancel animates out with false and leaves Info at its initial value.
 * Pressing Enter in the text box accepts non-empty text at once, without the animation.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LangLibrary;
using ToolLibrary;
using UiLibrary;

namespace CaldeLor.Dialogs
{
    /// <summary>
    /// NewMacroDlg.xaml 的交互逻辑
    /// </summary>
    public partial class NewMacroDlg : Window
    {
        /// <summary>
        /// Holds the initial text until a successful accept, then the entered text. Callers read it
        /// after ShowDialog returns true.
        /// </summary>
        public string Info;

        public NewMacroDlg(string info,string tips="")
        {
            InitializeComponent();
            InitWindow(info, tips);
            SourceInitialized += NewMacroDlg_SourceInitialized;
            Loaded += NewMacroDlg_Loaded;
            Unloaded += NewMacroDlg_Unloaded;
        }

        private void NewMacroDlg_SourceInitialized(object sender, EventArgs e)
        {
            AnimationEffect.ScaleEasingAnimationShow(this, 0.5, 0.5, 0, 1, 5, new TimeSpan(0, 0, 0, 0, 150), null);
        }

        private void NewMacroDlg_Loaded(object sender, RoutedEventArgs e)
        {
            
        }

        private void NewMacroDlg_Unloaded(object sender, RoutedEventArgs e)
        {
            
        }

        private void InitWindow(string _info, string _tips)
        {
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // A null or empty tip keeps the label text defined in the layout.
            if (_tips!=null && _tips.Length>0)
            {
                lbTip.Content = _tips;
            }
            // Focusing and selecting all lets typing replace the prefilled text directly.
            tbInfo.Focus();
            Info = _info;
            tbInfo.Text = Info;
            tbInfo.SelectAll();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Empty input keeps the dialog open and returns focus. Whitespace-only text is
            // accepted.
            if(tbInfo.Text=="")
            {
                tbInfo.Focus();
                return;
            }
            Info = tbInfo.Text;
            AnimationEffect.ScaleEasingAnimationShow(this, 0.5, 0.5, 1, 0, 5, new TimeSpan(0, 0, 0, 0, 150), new EventHandler(QuitWindowScaleAnimation_Completed));
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            AnimationEffect.ScaleEasingAnimationShow(this, 0.5, 0.5, 1, 0, 5, new TimeSpan(0, 0, 0, 0, 150), new EventHandler(CloseWindowScaleAnimation_Completed));
        }

        private void QuitWindowScaleAnimation_Completed(object sender, EventArgs e)
        {
            this.DialogResult = true;
        }

        private void CloseWindowScaleAnimation_Completed(object sender, EventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// Enter commits directly by setting DialogResult, skipping the exit animation. Empty text
        /// is ignored and the dialog stays open.
        /// </summary>
        private void tbInfo_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key==Key.Return)
            {
                TextBox tb = sender as TextBox;
                if(tb.Text!="")
                {
                    Info = tb.Text;
                    this.DialogResult = true;
                }                
            }
        }
    }
}
