using System.Windows;
using System.Windows.Controls;

namespace UiLibrary
{
    /// <summary>
    /// A DKS preset card: a radio that shows its content above ExplainText, the text of the
    /// preset's language key.
    /// </summary>
    public class DksPersetsButton : RadioButton
    {
        public static readonly DependencyProperty ExplainTextProperty =
            DependencyProperty.Register("ExplainText", typeof(string), typeof(DksPersetsButton));

        static DksPersetsButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DksPersetsButton), new FrameworkPropertyMetadata(typeof(DksPersetsButton)));
        }

        public string ExplainText
        {
            get { return (string)GetValue(ExplainTextProperty); }
            set { SetValue(ExplainTextProperty, value); }
        }
    }
}
