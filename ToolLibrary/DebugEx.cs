using System.Diagnostics;

namespace ToolLibrary
{
    /// <summary>
    /// Writes one line to an attached debugger.
    /// </summary>
    public static class DebugEx
    {
        public static void DebugString(string value)
        {
            Debugger.Log(0, null, value + "\n");
        }
    }
}
