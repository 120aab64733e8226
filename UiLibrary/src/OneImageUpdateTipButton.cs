using System.Windows;

namespace UiLibrary
{
    /// <summary>
    /// A one-image button with a dot that shows while its DataContext (the update info) has
    /// HasSwUpdate set: the settings button of the main window.
    /// </summary>
    public class OneImageUpdateTipButton : OneImageButton
    {
        static OneImageUpdateTipButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(OneImageUpdateTipButton), new FrameworkPropertyMetadata(typeof(OneImageUpdateTipButton)));
        }
    }
}
