/*
 * Builds on ImageButton and so inherits its three images and the TipString tooltip. It adds a
 * separate string, ToolTips, plus a corner image and that image's visibility. Its own default
 * style key makes it take the style keyed to LedEffectButton rather than ImageButton's.
 */
using System.Windows;
using System.Windows.Media;

namespace UiLibrary
{
    /// <summary>
    /// A lighting effect button: NormalImage (PressedImage while pressed) with the effect's name as
    /// content, and a small TipsImage in the corner, shown by ShowTipsImage, whose tooltip is
    /// ToolTips.
    /// </summary>
    public class LedEffectButton : ImageButton
    {
        /// <summary>
        /// ToolTips is separate from the inherited TipString, which feeds the button's own tooltip;
        /// nothing in this class binds ToolTips.
        /// </summary>
        public static readonly DependencyProperty ToolTipsProperty =
            DependencyProperty.Register("ToolTips", typeof(string), typeof(LedEffectButton));

        /// <summary>
        /// Defaults to Hidden rather than Collapsed, so the corner image keeps its layout space
        /// while invisible until a page sets it to Visible.
        /// </summary>
        public static readonly DependencyProperty ShowTipsImageProperty =
            DependencyProperty.Register("ShowTipsImage", typeof(Visibility), typeof(LedEffectButton), new PropertyMetadata(Visibility.Hidden));

        public static readonly DependencyProperty TipsImageProperty =
            DependencyProperty.Register("TipsImage", typeof(ImageSource), typeof(LedEffectButton));

        /// <summary>
        /// This override is what makes the type take its own style; without it the ImageButton
        /// style would apply.
        /// </summary>
        static LedEffectButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LedEffectButton), new FrameworkPropertyMetadata(typeof(LedEffectButton)));
        }

        public string ToolTips
        {
            get { return (string)GetValue(ToolTipsProperty); }
            set { SetValue(ToolTipsProperty, value); }
        }

        public Visibility ShowTipsImage
        {
            get { return (Visibility)GetValue(ShowTipsImageProperty); }
            set { SetValue(ShowTipsImageProperty, value); }
        }

        public ImageSource TipsImage
        {
            get { return (ImageSource)GetValue(TipsImageProperty); }
            set { SetValue(TipsImageProperty, value); }
        }
    }
}
