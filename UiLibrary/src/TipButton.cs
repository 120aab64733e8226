using System.Windows;

namespace UiLibrary
{
    /// <summary>
    /// The small round tip mark beside a setting; the pages show and hide it.
    /// </summary>
    public class TipButton : ImageButtonBase
    {
        static TipButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TipButton), new FrameworkPropertyMetadata(typeof(TipButton)));
        }
    }
}
