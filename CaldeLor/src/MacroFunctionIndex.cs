namespace CaldeLor
{
    /// <summary>
    /// The items of a macro's context menu (their Tag in ContextMenuDlg).
    /// </summary>
    public enum MacroFunctionIndex
    {
        Rename = 0,
        Del = 1,
    }

    /// <summary>
    /// Patterns of the values typed into the pages.
    /// </summary>
    public static class RegexString
    {
        /// <summary> An integer from 1 to 255 </summary>
        public const string Regex1_255 = @"^([1-9]\d?|1\d\d|2[0-4]\d|25[0-5])$";
    }
}
