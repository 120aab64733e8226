/*
 * Forwards a list view's right-button mouse-down to a static delegate shared by all instances.
 * Nothing happens when no delegate is assigned.
 */
using System.Windows.Input;

namespace CaldeLor
{
    public class ListViewEventSetter
    {
        public delegate void MouseRightButtonDownEvent(object sender, MouseButtonEventArgs e);
        public static MouseRightButtonDownEvent MouseRightButtonDown;

        public ListViewEventSetter()
        {

        }

        /// <summary>
        /// Passes the sender and args on unchanged, so a listener can inspect which list view was
        /// clicked.
        /// </summary>
        private void Listview_MouseRightButtonDownEvent(object sender, MouseButtonEventArgs e)
        {

            if (MouseRightButtonDown != null)
            {
                MouseRightButtonDown(sender, e);
            }
        }
    }
}
