/*
 * Holds one ExtendFunctionIndex mode. It starts as Program, and every change goes through the base
 * class's SetValue.
 */
using ToolLibrary;

namespace CaldeLor
{
    public class ExtendFunction : NotificationBase
    {
        ExtendFunctionIndex _mode;
        public ExtendFunction()
        {
            Mode = ExtendFunctionIndex.Program;
        }
        public ExtendFunctionIndex Mode { get => _mode; set => SetValue(ref _mode, value, true); }
    }
}
