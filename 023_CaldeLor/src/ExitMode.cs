using ToolLibrary;

namespace CaldeLor
{
    /// <summary>
    /// Holds the exit behaviour and reports each real change through ExitModeChanged.
    /// </summary>
    public class ExitMode : NotificationBase
    {
        public delegate void ExitModeChangedEvent(ExitModeIndex mode);
        public ExitModeChangedEvent ExitModeChanged;

        ExitModeIndex _mode;

        public ExitModeIndex Mode
        {
            get
            {
                return _mode;
            }
            set
            {
                // An unchanged value raises neither the notification nor the callback.
                if (value != _mode)
                {
                    _mode = value;
                    NotifyPropertyChanged("Mode");
                    if (null != ExitModeChanged) ExitModeChanged(value);
                }
            }
        }
        public ExitMode()
        {
            Mode = ExitModeIndex.Minimised;
        }
    }
}
