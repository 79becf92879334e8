using System;
using System.Globalization;
using Xamarin.Forms;

namespace SynoNo.Converters
{
    public class CustomFormatterValueConverter : IValueConverter
    {
        /// <summary>
        /// Formats the value with the parameter as its format, e.g. 'dd MMM | hh:mm tt' for a date.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is IFormattable formattable ? formattable.ToString(parameter?.ToString(), culture) : value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
