/*
 * Adds three image properties to the radio base, which already carries the ID, the tip and the two
 * colour brushes. The static constructor points the default style key at this type, so the control
 * takes the style keyed to ImageRadioButton from the assembly's generic theme resources, as
 * ThemeInfo allows, instead of the plain RadioButton style.
 */
using System.Windows;
using System.Windows.Media;

namespace UiLibrary
{
    /// <summary>
    /// A radio drawn as NormalImage, HoverImage while the mouse is over it and CheckedImage while it
    /// is checked: the navigation buttons of the main window.
    /// </summary>
    public class ImageRadioButton : ImageRadioButtonBase
    {
        /// <summary>
        /// None of the three images has default metadata, so each stays null until a style or page
        /// sets it.
        /// </summary>
        public static readonly DependencyProperty NormalImageProperty =
            DependencyProperty.Register("NormalImage", typeof(ImageSource), typeof(ImageRadioButton));

        public static readonly DependencyProperty HoverImageProperty =
            DependencyProperty.Register("HoverImage", typeof(ImageSource), typeof(ImageRadioButton));

        public static readonly DependencyProperty CheckedImageProperty =
            DependencyProperty.Register("CheckedImage", typeof(ImageSource), typeof(ImageRadioButton));

        /// <summary>
        /// Without this override the control would keep the RadioButton style key it inherits
        /// through ImageRadioButtonBase and never get its own template.
        /// </summary>
        static ImageRadioButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ImageRadioButton), new FrameworkPropertyMetadata(typeof(ImageRadioButton)));
        }

        public ImageSource NormalImage
        {
            get { return (ImageSource)GetValue(NormalImageProperty); }
            set { SetValue(NormalImageProperty, value); }
        }

        public ImageSource HoverImage
        {
            get { return (ImageSource)GetValue(HoverImageProperty); }
            set { SetValue(HoverImageProperty, value); }
        }

        public ImageSource CheckedImage
        {
            get { return (ImageSource)GetValue(CheckedImageProperty); }
            set { SetValue(CheckedImageProperty, value); }
        }
    }
}
