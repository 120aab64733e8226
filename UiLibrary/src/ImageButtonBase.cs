using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace UiLibrary
{
    /// <summary>
    /// A button that shows TipString in a tip on TipBackColor while the mouse is over it.
    /// </summary>
    public class ImageButtonBase : Button
    {
        public static readonly DependencyProperty TipStringProperty =
            DependencyProperty.Register("TipString", typeof(string), typeof(ImageButtonBase));

        public static readonly DependencyProperty TipBackColorProperty =
            DependencyProperty.Register("TipBackColor", typeof(Brush), typeof(ImageButtonBase), new PropertyMetadata(SystemColors.InfoBrush));

        public ImageButtonBase()
        {
            var tip = CreateTip(this);
            tip.SetBinding(BackgroundProperty, new Binding("TipBackColor") { Source = this });
            ToolTip = tip;
        }

        public string TipString
        {
            get { return (string)GetValue(TipStringProperty); }
            set { SetValue(TipStringProperty, value); }
        }

        public Brush TipBackColor
        {
            get { return (Brush)GetValue(TipBackColorProperty); }
            set { SetValue(TipBackColorProperty, value); }
        }

        /// <summary>
        /// The tip of the image buttons and radios: the owner's TipString in its Foreground. It
        /// does not open while TipString is empty.
        /// </summary>
        internal static ToolTip CreateTip(Control owner)
        {
            var tip = new ToolTip();
            tip.SetBinding(ContentControl.ContentProperty, new Binding("TipString") { Source = owner });
            tip.SetBinding(Control.ForegroundProperty, new Binding("Foreground") { Source = owner });
            owner.ToolTipOpening += (sender, e) =>
            {
                if (string.IsNullOrEmpty(tip.Content as string))
                {
                    e.Handled = true;
                }
            };
            return tip;
        }
    }
}
