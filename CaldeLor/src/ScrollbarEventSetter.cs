/*
 * Forwards scrollbar mouse-enter and mouse-leave events to static delegates shared by all
 * instances. Each event is dropped when its delegate is null.
 */
using System.Windows.Input;

namespace CaldeLor
{
    public class ScrollbarEventSetter
    {
        public delegate void MouseEnterEvent(object sender, MouseEventArgs e);
        public static MouseEnterEvent MouseEnter;
        public delegate void MouseLeaveEvent(object sender, MouseEventArgs e);
        public static MouseLeaveEvent MouseLeave;

        public ScrollbarEventSetter()
        {

        }

        /// <summary>
        /// Passes the sender through, so a listener can tell which scrollbar the pointer entered.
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
