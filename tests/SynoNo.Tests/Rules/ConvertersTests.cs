/*
 * Calls each value converter's Convert and checks the value a binding would receive. One test
 * covers the converters that give true or false. The other covers those that format dates, lists,
 * enum values and paths, including the inputs they return unchanged.
 */
using System;
using System.Globalization;
using SynoNo.Converters;
using SynoNo.Core.Enums;
using Xamarin.Forms;
using Xunit;

namespace SynoNo.Tests.Rules
{
    /// <summary>
    /// The value converters the pages bind through.
    /// </summary>
    public class ConvertersTests
    {
        /// <summary>
        /// The target type is object and the culture is invariant, so results don't depend on the
        /// machine's culture.
        /// </summary>
        private static object Convert(IValueConverter converter, object value, object parameter = null) =>
            converter.Convert(value, typeof(object), parameter, CultureInfo.InvariantCulture);

        [Fact]
        public void Comparisons_AndTextTests_GiveTheFlagsThePagesShowBy()
        {
            Assert.Equal(true, Convert(new AreEqualValueConverter(), HighlightType.Kept, "Kept"));
            Assert.Equal(false, Convert(new AreEqualValueConverter(), HighlightType.Dummy, "Kept"));
            Assert.Equal(false, Convert(new InverseBoolValueConverter(), true));
            // A null input counts as false, so its inverse is true.
            Assert.Equal(true, Convert(new InverseBoolValueConverter(), null));
            Assert.Equal(false, Convert(new IsNotNullOrWhiteSpaceValueConverter(), " "));
            Assert.Equal(true, Convert(new IsNullOrWhiteSpaceValueConverter(), null));
        }

        [Fact]
        public void Formatters_WriteDatesListsAndNames_PassOtherValuesThrough()
        {
            var date = new DateTime(2019, 3, 7, 15, 30, 0);
            // The format string comes in as the parameter; 15:30 becomes 03:30 PM through the hh
            // and tt parts.
            Assert.Equal("07 Mar | 03:30 PM", Convert(new CustomFormatterValueConverter(), date, "dd MMM | hh:mm tt"));
            Assert.Equal("03/07/2019", Convert(new ShortDateValueConverter(), date));
            Assert.Equal("x", Convert(new ShortDateValueConverter(), "x"));
            Assert.Equal("a, b", Convert(new CollectionToStringValueConverter(), new[] { "a", "b" }));
            // A collection whose items aren't strings gives an empty string, not a joined list.
            Assert.Equal("", Convert(new CollectionToStringValueConverter(), new[] { 1 }));
            Assert.Equal("User action required", Convert(new HumanizeValueConverter(), HighlightType.UserActionRequired));
            Assert.Equal("2 hours ago", Convert(new HumanizeValueConverter(), DateTime.Now.AddHours(-2)));
            // A value that is neither an enum nor a date comes back unchanged.
            Assert.Equal(3, Convert(new HumanizeValueConverter(), 3));
            Assert.Equal("https://cdn.test/t.jpg", Convert(new RelativePathToFullPathValueConverter(), "https://cdn.test/t.jpg"));
            Assert.Null(Convert(new RelativePathToFullPathValueConverter(), null));
        }
    }
}
