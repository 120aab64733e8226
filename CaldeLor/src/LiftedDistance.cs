using ToolLibrary;

namespace CaldeLor
{
    /// <summary>
    /// Keeps the selected LiftedDistanceIndex, starting at Default. A real change raises a Mode
    /// notification and then hands the new value to the LiftedDistanceModeChanged delegate.
    /// </summary>
    public class LiftedDistance : NotificationBase
    {
        public delegate void LiftedDistanceChangedEvent(LiftedDistanceIndex mode);
        public LiftedDistanceChangedEvent LiftedDistanceModeChanged;

        LiftedDistanceIndex _mode;

        public LiftedDistanceIndex Mode
        {
            get
            {
                return _mode;
            }
            set
            {
                // Re-assigning the current value is ignored, so subscribers hear only of actual
                // changes.
                if (value != _mode)
                {
                    _mode = value;
                    NotifyPropertyChanged("Mode");
                    if (null != LiftedDistanceModeChanged) LiftedDistanceModeChanged(value);
                }
            }
        }
        public LiftedDistance()
        {
            // The delegate field is still null here, so this assignment can at most raise the Mode
            // notification.
            Mode = LiftedDistanceIndex.Default;
        }
    }
}
