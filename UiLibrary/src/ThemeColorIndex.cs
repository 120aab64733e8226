namespace UiLibrary
{
    /// <summary>
    /// The colour theme (Global.theme.Mode, stored by name under Ini System/Theme). The names after
    /// Light are the spellings other versions of the pages use for the same two themes.
    /// </summary>
    public enum ThemeColorIndex
    {
        Dark = 0,
        Light = 1,

        Black = Dark,
        BlackINK = Dark,
        DARK = Dark,
        DARK_THEME = Dark,
        DarkColor = Dark,
        DarkMode = Dark,
        DeepBlack = Dark,
        Default = Dark,
        Normal = Dark,
        Raven = Dark,
        Red = Dark,
        Theme = Dark,
        ThemeDark = Dark,

        LIGHT = Light,
        Secondary = Light,
        Theme_Light = Light,
        WHITE = Light,
        White = Light,
        WhiteTheme = Light,
    }
}
