/*
 * Negates a bool in both binding directions. Anything that is not a bool, null included, counts as
 * false and so becomes true.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace SynoNo.Converters
{
    public class InverseBoolValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool b && b);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool b && b);
        }
    }
}
