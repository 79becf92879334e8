/*
 * Converts bound paths one way only, resolving them through the IVideoProcessor that
 * DependencyService supplies; ConvertBack throws.
 */
using System;
using System.Globalization;
using SynoNo.Core.Extensions;
using SynoNo.Data.Abstractions;
using Xamarin.Forms;

namespace SynoNo.Converters
{
    public class RelativePathToFullPathValueConverter : IValueConverter
    {
        /// <summary>
        /// An app-relative path becomes its full path on this device; URLs and blanks pass through.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var path = value as string;
            // && binds tighter than ||. An http or https URL passes through, while a relative path
            // (not an absolute URI) and a file: URI (IsFile is true) both go on to be resolved.
            if (path.IsNullOrWhiteSpace() || Uri.TryCreate(path, UriKind.Absolute, out var uri) && !uri.IsFile)
            {
                return value;
            }

            return DependencyService.Get<IVideoProcessor>().GetFileLocation(path).FullFilePath;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
