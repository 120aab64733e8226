using System.Windows;

namespace UiLibrary
{
    /// <summary>
    /// A window without the system frame: the page draws its own title area and its minimize,
    /// maximize and close buttons, and moves the window with DragMove. Its background follows the
    /// theme.
    /// </summary>
    public class WindowEx : Window
    {
        public WindowEx()
        {
            WindowStyle = WindowStyle.None;
            AllowsTransparency = true;
            SetResourceReference(BackgroundProperty, "Theme.Color.SecondBackground");
        }
    }
}
