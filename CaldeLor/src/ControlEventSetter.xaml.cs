/*
 * Relays events from controls styled by this resource dictionary to static delegate fields that
 * screens fill in. The dictionary's markup names the private handlers below. Each handler checks
 * its matching field and, if a screen has set one, calls it with the original sender and event
 * arguments, so the screen sees exactly what the control raised. Because the fields are static,
 * one set of subscribers serves every control using these styles and every instance of the
 * dictionary. An event raised while its field is still null is dropped.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;

namespace CaldeLor
{
    public partial class ControlEventSetter : ResourceDictionary
    {

        #region 控件事件代理 
        /// <summary>
        /// Each delegate type matches the signature of one WPF event, so the relayed arguments keep
        /// their specific type, for example MouseButtonEventArgs with ChangedButton and
        /// ButtonState.
        /// </summary>
        public delegate void ControllerClickEvent(object sender, RoutedEventArgs e);

        public delegate void ControllerMouseRightButtonUpEvent(object sender, MouseButtonEventArgs e);

        public delegate void PreviewTextInputEvent(object sender, TextCompositionEventArgs e);

        public delegate void ScrollChangedEvent(object sender, ScrollChangedEventArgs e);

        public delegate void ListViewButtonFunctionMouseButtonEvent(object sender, MouseButtonEventArgs e);

        public delegate void ListViewMouseButtonEvent(object sender, MouseButtonEventArgs e);

        public delegate void MouseMoveEvent(object sender, MouseEventArgs e);

        public delegate void MouseWheelEvent(object sender, MouseWheelEventArgs e);

        public delegate void MacroVisibleChangeEvent(object sender, RoutedEventArgs e);

        public delegate void PreviewMouseRightButtonDownEvent(object sender, MouseButtonEventArgs e);

        public delegate void PreviewMouseLeftButtonDownEvent(object sender, MouseButtonEventArgs e);

        public delegate void MouseEnterEvent(object sender, MouseEventArgs e);

        public delegate void MouseLeaveEvent(object sender, MouseEventArgs e);
        #endregion

        #region 事件实例
        /// <summary>
        /// Public static slots, one per relayed event. Assigning with = replaces every earlier
        /// subscriber for all screens, while += chains handlers that then run in subscription
        /// order. A null slot means the event is ignored.
        /// </summary>
        public static ControllerClickEvent buttonClick;
        public static ControllerMouseRightButtonUpEvent previewRightButtonUpClick;
        /// <summary>
        /// Both focus slots reuse the click delegate type because they carry plain RoutedEventArgs.
        /// </summary>
        public static ControllerClickEvent tbGetFocus,
                                        tbLostFocus;
        public static PreviewTextInputEvent tbPreviewTextInput;
        public static ScrollChangedEvent scrollChanged;
        public static ListViewButtonFunctionMouseButtonEvent lvBtnFuncMouseButtonEvent;
        public static ListViewMouseButtonEvent lvMouseButtonEvent;
        public static MouseMoveEvent mouseMove,
                                     mouseLeave;
        public static MouseWheelEvent mouseWheel;
        public static MacroVisibleChangeEvent macroVisbleChanged;
        /// <summary>
        /// These two text-input slots are independent of tbPreviewTextInput, and each is called
        /// only from its own handler below.
        /// </summary>
        public static PreviewTextInputEvent PreviewTextInputEve,
                                            PreviewTextDelayInputEvent;
        public static PreviewMouseRightButtonDownEvent PreviewMouseRightButtonDown;
        public static PreviewMouseLeftButtonDownEvent PreviewMouseLeftButtonDown,
                                                      lvDiscription_PreviewMouseLeftButtonDown;
        public static ControllerClickEvent DeviceResetButtonClick, DeviceUpdateButtonClick;
        public static MouseEnterEvent MouseEnter;
        public static MouseLeaveEvent MouseLeave;
        #endregion

        public ControlEventSetter()
        {
        }

        /// <summary>
        /// The sender is the styled control itself, so a single subscriber serves every button
        /// using the style and must tell them apart by sender.
        /// </summary>
        private void btnMore_Click(object sender, RoutedEventArgs e)
        {
            if (buttonClick != null)
            {
                buttonClick(sender, e);
            }
        }

        private void Preview_RightButtonUpClick(object sender, MouseButtonEventArgs e)
        {
            if (previewRightButtonUpClick != null)
            {
                previewRightButtonUpClick(sender, e);
            }
        }

        private void tbDelay_GetFocus(object sender, RoutedEventArgs e)
        {
            if (tbGetFocus != null)
            {
                tbGetFocus(sender, e);
            }
        }

        private void tbDelay_LostFocus(object sender, RoutedEventArgs e)
        {
            if (tbLostFocus != null)
            {
                tbLostFocus(sender, e);
            }
        }

        /// <summary>
        /// The same args object reaches the subscriber, so setting e.Handled to true there stops
        /// the typed text from reaching the text box; this is how input filtering works for this
        /// preview event.
        /// </summary>
        private void tbDelay_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (tbPreviewTextInput != null)
            {
                tbPreviewTextInput(sender, e);
            }
        }

        private void Listview_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (scrollChanged != null)
            {
                scrollChanged(sender, e);
            }
        }

        /// <summary>
        /// This handler and the next both feed lvBtnFuncMouseButtonEvent, so the subscriber can
        /// receive a press and a release through one slot and must check e.ButtonState or
        /// e.ChangedButton to tell them apart.
        /// </summary>
        private void lvBtnFunc_MouseButtonDownUp(object sender, MouseButtonEventArgs e)
        {
            if (lvBtnFuncMouseButtonEvent != null)
            {
                lvBtnFuncMouseButtonEvent(sender, e);
            }
        }

        private void lvBtnFunc_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (lvBtnFuncMouseButtonEvent != null)
            {
                lvBtnFuncMouseButtonEvent(sender, e);
            }
        }

        /// <summary>
        /// Like the pair above, this handler and the next share lvMouseButtonEvent, so the
        /// subscriber distinguishes the events by the button fields of e.
        /// </summary>
        private void Listview_MouseButtonDownUp(object sender, MouseButtonEventArgs e)
        {
            if (lvMouseButtonEvent != null)
            {
                lvMouseButtonEvent(sender, e);
            }
        }

        private void Listview_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (lvMouseButtonEvent != null)
            {
                lvMouseButtonEvent(sender, e);
            }
        }

        private void Listview_MouseMove(object sender, MouseEventArgs e)
        {
            if (mouseMove != null)
            {
                mouseMove(sender, e);
            }
        }

        private void Listview_MouseLeave(object sender, MouseEventArgs e)
        {
            if (mouseLeave != null)
            {
                mouseLeave(sender, e);
            }
        }

        /// <summary>
        /// The preview wheel event tunnels before the list does its own scrolling, so a subscriber
        /// that sets e.Handled prevents the default scroll.
        /// </summary>
        private void ListView_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (mouseWheel != null)
            {
                mouseWheel(sender, e);
            }
        }

        private void macroVisble_Click(object sender, RoutedEventArgs e)
        {
            if (macroVisbleChanged != null)
            {
                macroVisbleChanged(sender, e);
            }
        }

        private void TextBox_PreviewTextInputEve(object sender, TextCompositionEventArgs e)
        {
            if (PreviewTextInputEve != null)
            {
                PreviewTextInputEve(sender, e);
            }
        }

        private void TextBoxDelay_PreviewInputEvent(object sender, TextCompositionEventArgs e)
        {
            if (PreviewTextDelayInputEvent != null)
            {
                PreviewTextDelayInputEvent(sender, e);
            }
        }

        /// <summary>
        /// Preview right- and left-button presses go to separate slots, unlike the paired list
        /// handlers above, so each subscriber receives only one button's presses.
        /// </summary>
        private void Listview_PreviewMouseRightButtonDownEvent(object sender, MouseButtonEventArgs e)
        {
            if (PreviewMouseRightButtonDown != null)
            {
                PreviewMouseRightButtonDown(sender, e);
            }
        }

        private void Listview_PreviewMouseLeftButtonDownEvent(object sender, MouseButtonEventArgs e)
        {
            if (PreviewMouseLeftButtonDown != null)
            {
                PreviewMouseLeftButtonDown(sender, e);
            }
        }

        /// <summary>
        /// Uses its own slot, lvDiscription_PreviewMouseLeftButtonDown, so a subscriber to
        /// PreviewMouseLeftButtonDown never sees these clicks.
        /// </summary>
        private void LvDiscrioption_PreviewMouseLeftButtonDownEvent(object sender, MouseButtonEventArgs e)
        {
            if (lvDiscription_PreviewMouseLeftButtonDown != null)
            {
                lvDiscription_PreviewMouseLeftButtonDown(sender, e);
            }
        }

        /// <summary>
        /// Reset and update have separate slots, so a screen can handle one device action without
        /// the other; both receive the clicked button as sender.
        /// </summary>
        private void DeviceResetButton_Click(object sender, RoutedEventArgs e)
        {
            if (DeviceResetButtonClick != null)
            {
                DeviceResetButtonClick(sender, e);
            }
        }

        private void DeviceUpdateButton_Click(object sender, RoutedEventArgs e)
        {
            if (DeviceUpdateButtonClick != null)
            {
                DeviceUpdateButtonClick(sender, e);
            }
        }

        /// <summary>
        /// MouseEnter and MouseLeave here are the static slots declared above, not inherited
        /// events, since ResourceDictionary is not a UIElement. Scroll bar entry and exit are
        /// relayed through them.
        /// </summary>
        private void Scrollbar_MouseEnterEvent(object sender, MouseEventArgs e)
        {
            if (MouseEnter != null)
            {
                MouseEnter(sender, e);
            }
        }

        private void Scrollbar_MouseLeaveEvent(object sender, MouseEventArgs e)
        {
            if (MouseLeave != null)
            {
                MouseLeave(sender, e);
            }
        }
    }
}
