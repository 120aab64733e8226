/*
 * Keeps the selected GestureShowIndex, starting at Button. A real change raises a Mode
 * notification and then passes the new value to the RadioGestureShowChanged delegate.
 */
using ToolLibrary;

namespace CaldeLor
{
    public class GestureShow : NotificationBase
    {
        public delegate void RadioGestureShowChangedEvent(GestureShowIndex mode);
        public RadioGestureShowChangedEvent RadioGestureShowChanged;

        GestureShowIndex _mode;

        public GestureShowIndex Mode
        {
            get
            {
                return _mode;
            }
            set
            {
                // Assigning the current value again does nothing, so neither the notification nor
                // the delegate fires.
                if (value != _mode)
                {
                    _mode = value;
                    NotifyPropertyChanged("Mode");
                    if (null != RadioGestureShowChanged) RadioGestureShowChanged(value);
                }
            }
        }
        public GestureShow()
        {
            // No handler can be attached inside the constructor, so this assignment can at most
            // raise the Mode notification.
            Mode = GestureShowIndex.Button;
        }
    }
}
