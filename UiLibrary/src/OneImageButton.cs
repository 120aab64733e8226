namespace UiLibrary
{
    /// <summary>
    /// The one-image button the windows place in XAML; the pages set its HoverColor, tip and image
    /// through OneImageButtonEx and ImageButton.
    /// </summary>
    public class OneImageButton : OneImageButtonEx
    {
    }
}
