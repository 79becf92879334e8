using System;
using System.Globalization;
using Xamarin.Forms;

namespace SynoNo.Converters
{
    public class AreEqualValueConverter : IValueConverter
    {
        /// <summary>
        /// True when the value's text equals the parameter's, so an enum compares with its name,
        /// e.g. HighlightType.Kept with "Kept".
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Equals(value?.ToString(), parameter?.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
