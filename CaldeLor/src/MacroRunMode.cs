using ToolLibrary;

namespace CaldeLor
{
    /// <summary>
    /// Holds one MacroRunIndex mode. It starts as None, and changes are made through the base
    /// class's SetValue.
    /// </summary>
    public class MacroRunMode : NotificationBase
    {
        MacroRunIndex _mode;
        public MacroRunMode() {
            Mode = MacroRunIndex.None;
        }
        public MacroRunIndex Mode { get => _mode; set => SetValue(ref _mode, value, true); }
    }
}
