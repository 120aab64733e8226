using System;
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
                    NotifyPropertyChanged("IsMin");
                    NotifyPropertyChanged("IsExit");
                    if (null != ExitModeChanged) ExitModeChanged(value);
                }
            }
        }
        /// <summary>
        /// The radios' state as their EmptyStringToBoolEx binding reads it: the mode's name while
        /// it is the mode, else empty.
        /// </summary>
        public string IsMin { get { return _mode == ExitModeIndex.Minimised ? _mode.ToString() : string.Empty; } }
        public string IsExit { get { return _mode == ExitModeIndex.Exit ? _mode.ToString() : string.Empty; } }

        /// <summary> Sets Mode from a radio's CommandParameter (Minimised or Exit) </summary>
        public ModeCommand Command { get; }

        public ExitMode()
        {
            Command = new ModeCommand(mode => Mode = (ExitModeIndex)Enum.Parse(typeof(ExitModeIndex), mode));
            Mode = ExitModeIndex.Minimised;
        }
    }
}
