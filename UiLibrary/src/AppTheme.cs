using System.Windows.Media;

namespace UiLibrary
{
    /// <summary>
    /// Fixed brushes of the settings pages. ThemeColor1, the page background, is transparent so the
    /// window's theme background shows through in either theme.
    /// </summary>
    public static class AppTheme
    {
        public static readonly Brush ThemeColor1 = Brushes.Transparent;
    }
}
