using System;
using System.Globalization;
using Humanizer;
using Xamarin.Forms;

namespace SynoNo.Converters
{
    public class HumanizeValueConverter : IValueConverter
    {
        /// <summary>
        /// Dates read relative to now ("2 hours ago"), enums and identifiers as words; anything else
        /// passes through.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                case DateTime date:
                    return date.Humanize(false);
                case Enum e:
                    return e.Humanize();
                case string s:
                    return s.Humanize();
                default:
                    return value;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
