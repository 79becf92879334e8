/*
 * Gives true when a value's ToString text has a non-blank character. Null, empty or all-whitespace
 * text gives false, and binding back throws.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace SynoNo.Converters
{
    public class IsNotNullOrWhiteSpaceValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !string.IsNullOrWhiteSpace(value?.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
