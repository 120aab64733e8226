using ToolLibrary;

namespace CaldeLor
{
    /// <summary>
    /// Holds one ProfileSwitchIndex mode. It starts as Down, and changes pass through the base
    /// class's SetValue.
    /// </summary>
    public class ProfileSwitchMode : NotificationBase
    {
        ProfileSwitchIndex _mode;
        public ProfileSwitchMode()
        {
            Mode = ProfileSwitchIndex.Down;
        }
        public ProfileSwitchIndex Mode { get => _mode; set => SetValue(ref _mode, value, true); }
    }
}
