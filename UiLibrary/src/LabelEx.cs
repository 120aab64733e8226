using System.Windows;
using System.Windows.Controls;

namespace UiLibrary
{
    /// <summary>
    /// A label that shows Prefix before its content (e.g. "Pen" before the pen size) and Suffix
    /// after it (e.g. " : F9" after the stop tip).
    /// </summary>
    public class LabelEx : Label
    {
        public static readonly DependencyProperty PrefixProperty =
            DependencyProperty.Register("Prefix", typeof(string), typeof(LabelEx));

        public static readonly DependencyProperty SuffixProperty =
            DependencyProperty.Register("Suffix", typeof(string), typeof(LabelEx));

        static LabelEx()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LabelEx), new FrameworkPropertyMetadata(typeof(LabelEx)));
        }

        public string Prefix
        {
            get { return (string)GetValue(PrefixProperty); }
            set { SetValue(PrefixProperty, value); }
        }

        /// <summary> Text shown after the content </summary>
        public string Suffix
        {
            get { return (string)GetValue(SuffixProperty); }
            set { SetValue(SuffixProperty, value); }
        }
    }
}
