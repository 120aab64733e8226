using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace UiLibrary
{
    /// <summary>
    /// {EmptyStringToBoolEx} as a binding converter: a null or empty string gives false, any other
    /// string true (one way).
    /// </summary>
    public class EmptyStringToBoolEx : MarkupExtension, IValueConverter
    {
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !string.IsNullOrEmpty(value as string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
