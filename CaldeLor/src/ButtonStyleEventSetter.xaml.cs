/*
 * Routes input events from styled controls (text boxes, buttons, radio buttons) to static
 * delegates that any other code can assign. Each private handler has a WPF routed-event signature
 * and checks its delegate for null before invoking it, so an unassigned delegate just drops the
 * event. The delegates are static, so they are shared by every instance of this dictionary.
 * Assigning one with "=" replaces the earlier handler, while "+=" adds a listener.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using System.Security.Policy;

namespace CaldeLor
{
    /// <summary>
    /// Interaction logic for ButtonStyleEventSetter.xaml
    /// </summary>
    public partial class ButtonStyleEventSetter : ResourceDictionary
    {
        /// <summary>
        /// Handler type for text-input previews. Its single static slot below receives the sender
        /// and args unchanged.
        /// </summary>
        public delegate void PreviewTextInputEvent(object sender, TextCompositionEventArgs e);
        public static PreviewTextInputEvent PreviewTextInputEve;
        /// <summary>
        /// One delegate type serves both GotFocus and LostFocus, since both carry plain
        /// RoutedEventArgs.
        /// </summary>
        public delegate void TextBoxFocusChangedEvent(object sender, RoutedEventArgs e);
        public static TextBoxFocusChangedEvent TextBoxGotFocus;
        public static TextBoxFocusChangedEvent TextBoxLostFocus;
        public delegate void TextBoxPreviewMouseDownEvent(object sender, MouseButtonEventArgs e);
        public static TextBoxPreviewMouseDownEvent TextBoxPreviewMouseDown;
        /// <summary>
        /// Two separate static slots share this type, so the "more" button and the delete button
        /// can be routed to different listeners.
        /// </summary>
        public delegate void ButtonStyleClickEvent(object sender, RoutedEventArgs e);
        public static ButtonStyleClickEvent ButtonClick;
        public static ButtonStyleClickEvent BtnDeleteClick;
        public delegate void RadioButtonCheckChangedEvent(object sender, RoutedEventArgs e);
        public static RadioButtonCheckChangedEvent RadioButtonCheckChanged;
        public delegate void AddButtonClickEvent(object sender, RoutedEventArgs e);
        public static AddButtonClickEvent AddButtonClick;

        public ButtonStyleEventSetter()
        {
        }

        /// <summary>
        /// Forwards the preview text input as is, including e. A listener that sets e.Handled
        /// therefore affects the original routed event.
        /// </summary>
        private void TextBox_PreviewTextInputEve(object sender, TextCompositionEventArgs e)
        {
            if (PreviewTextInputEve != null)
            {
                PreviewTextInputEve(sender, e);
            }
        }

        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            if (TextBoxGotFocus != null)
            {
                TextBoxGotFocus(sender, e);
            }
        }
        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (TextBoxLostFocus != null)
            {
                TextBoxLostFocus(sender, e);
            }
        }

        private void TextBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (TextBoxPreviewMouseDown != null)
            {
                TextBoxPreviewMouseDown(sender, e);
            }
        }

        /// <summary>
        /// The "more" button click is published through ButtonClick, not through a delegate named
        /// after the button.
        /// </summary>
        private void btnMore_Click(object sender, RoutedEventArgs e)
        {
            if (ButtonClick != null)
            {
                ButtonClick(sender, e);
            }
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            if (BtnDeleteClick != null)
            {
                BtnDeleteClick(sender, e);
            }
        }

        /// <summary>
        /// One handler serves both checked and unchecked changes. Listeners must read the sender's
        /// state to tell them apart.
        /// </summary>
        private void RadioButton_CheckChanged(object sender, RoutedEventArgs e)
        {
            if(RadioButtonCheckChanged != null)
            {
                RadioButtonCheckChanged(sender, e);
            }
        }

        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            if (AddButtonClick != null)
            {
                AddButtonClick(sender, e);
            }
        }
    }
}
