/*
 * Holds one FocusModeIndex mode. It starts as Holddown, and changes go through the base class's
 * SetValue.
 */
using ToolLibrary;

namespace CaldeLor
{
    public class FocusMode : NotificationBase
    {
        FocusModeIndex _mode;
        public FocusMode()
        {
            Mode = FocusModeIndex.Holddown;
        }
        public FocusModeIndex Mode { get => _mode; set => SetValue(ref _mode, value, true); }
    }
}
