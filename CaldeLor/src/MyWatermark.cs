/*
 * A TextBox that adds two dependency properties, a watermark text and a brush, for its style
 * template to use. The static constructor points the default style key at this type, so WPF looks
 * for a style keyed to MyWatermark instead of using the TextBox one. The watermark defaults to an
 * empty string.
 */
using LangLibrary;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CaldeLor
{
    public class MyWatermark : TextBox
    {
        /// <summary>定义隐藏文字依赖属性</summary>
        public static readonly DependencyProperty WaterMarkProperty =
            DependencyProperty.Register("WaterMark", typeof(string),
            typeof(MyWatermark), new PropertyMetadata(""));

        /// <summary>
        /// Defaults to light gray. The one brush instance in the metadata is shared by every
        /// control that doesn't set its own.
        /// </summary>
        public static readonly DependencyProperty foreBrushProperty =
            DependencyProperty.Register("foreBrush", typeof(SolidColorBrush),
            typeof(MyWatermark), new PropertyMetadata(new SolidColorBrush
                ((Color)ColorConverter.ConvertFromString("LightGray"))));

        /// <summary>
        /// Without this override the control would render with the plain TextBox style.
        /// </summary>
        static MyWatermark()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MyWatermark),
               new FrameworkPropertyMetadata(typeof(MyWatermark)));
        }

        /// <summary>隐藏文本属性包装器</summary>
        public string WaterMark
        {
            get { return (string)GetValue(WaterMarkProperty); }
            set { SetValue(WaterMarkProperty, value); }
        }

        /// <summary>
        /// Registered under the exact name "foreBrush", so XAML and bindings must use that casing.
        /// </summary>
        public SolidColorBrush foreBrush
        {
            get { return (SolidColorBrush)GetValue(foreBrushProperty); }
            set { SetValue(foreBrushProperty, value); }
        }
    }
}
