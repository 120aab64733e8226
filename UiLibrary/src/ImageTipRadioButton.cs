using System.Windows;

namespace UiLibrary
{
    /// <summary>
    /// An image radio with a dot that shows while its DataContext (the update info) has
    /// HasSwUpdate set.
    /// </summary>
    public class ImageTipRadioButton : ImageRadioButton
    {
        static ImageTipRadioButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ImageTipRadioButton), new FrameworkPropertyMetadata(typeof(ImageTipRadioButton)));
        }
    }
}
