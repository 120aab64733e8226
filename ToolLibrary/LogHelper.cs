namespace ToolLibrary
{
    /// <summary>
    /// Imported with using static by the travel and sensor pages; none of them calls a member.
    /// </summary>
    public static class LogHelper
    {
    }
}
