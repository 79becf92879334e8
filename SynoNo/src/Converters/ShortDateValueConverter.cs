using System;
using System.Globalization;
using Xamarin.Forms;

namespace SynoNo.Converters
{
    public class ShortDateValueConverter : IValueConverter
    {
        /// <summary>
        /// A date becomes its short date text; anything else passes through.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is DateTime date ? date.ToString("d", culture) : value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
