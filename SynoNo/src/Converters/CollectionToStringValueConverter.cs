/*
 * Binding converter that shows a sequence of strings as one comma-separated line; converting back
 * is not supported and throws.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;

namespace SynoNo.Converters
{
    public class CollectionToStringValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything that is not a string sequence, including null, yields an empty string; for
            // example ["a","b"] becomes "a, b".
            var collection = value as IEnumerable<string>;
            return collection != null ? string.Join(", ", collection) : string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
