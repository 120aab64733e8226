using System.Windows;
using System.Windows.Media;

namespace UiLibrary
{
    /// <summary>
    /// An image button with one image (NormalImage) whose background turns HoverColor while the
    /// mouse is over it: the system buttons of the windows.
    /// </summary>
    public class OneImageButtonEx : ImageButton
    {
        public static readonly DependencyProperty HoverColorProperty =
            DependencyProperty.Register("HoverColor", typeof(Brush), typeof(OneImageButtonEx));

        static OneImageButtonEx()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(OneImageButtonEx), new FrameworkPropertyMetadata(typeof(OneImageButtonEx)));
        }

        public Brush HoverColor
        {
            get { return (Brush)GetValue(HoverColorProperty); }
            set { SetValue(HoverColorProperty, value); }
        }
    }
}
