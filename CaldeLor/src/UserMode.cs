using ToolLibrary;

namespace CaldeLor
{
    /// <summary>
    /// Keeps the selected UserModeIndex, starting at Default. A real change raises a Mode
    /// notification and then passes the new value to the RadioModeChanged delegate.
    /// </summary>
    public class UserMode : NotificationBase
    {
        public delegate void RadioModeChangedEvent(UserModeIndex mode);
        public RadioModeChangedEvent RadioModeChanged;

        UserModeIndex _mode;

        public UserModeIndex Mode
        {
            get
            {
                return _mode;
            }
            set
            {
                // Setting the same value again is ignored, so subscribers hear only of actual
                // changes.
                if (value != _mode)
                {
                    _mode = value;
                    NotifyPropertyChanged("Mode");
                    if (null != RadioModeChanged) RadioModeChanged(value);
                }
            }
        }
        public UserMode()
        {
            // The delegate cannot be subscribed yet, so only the Mode notification can fire here.
            Mode = UserModeIndex.Default;
        }
    }
}
