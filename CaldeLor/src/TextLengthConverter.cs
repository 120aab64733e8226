/*
 * One-way binding converter that yields true when a string is longer than MaxLength.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace CaldeLor
{    public class TextLengthConverter : IValueConverter
    {    
        /// <summary>
        /// Can be set per converter instance in XAML. The comparison is strict: with 20, a
        /// 21-character string gives true and a 20-character one gives false.
        /// </summary>
        public int MaxLength { get; set; }= 20;
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Any value that is not a string becomes null here and falls through to false.
                string text = value as string;
                return !string.IsNullOrEmpty(text) && text.Length > MaxLength;                              
            }
            catch (Exception)
            {
                return false;
            }
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
