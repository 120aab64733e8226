/*
 * Multi-binding converter that reports whether the first width is strictly greater than the
 * second.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace CaldeLor
{
    /// <summary>
    /// Width的比较器
    /// </summary>
    public class WidthComparisonConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Any other number of inputs gives false.
            if (values.Length == 2)
            {
                // Both values must already be boxed doubles. Ints, strings or unset binding values
                // fail this check and give false.
                if (values[0] is double && values[1] is double)
                {
                    double width1 = (double)values[0];
                    double width2 = (double)values[1];
                    // For example, 120.0 and 100.0 give true, while equal widths give false.
                    return width1 > width2;
                }                
            }
            return false;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
