/*
 * Declares a bare view whose only state is a string ad unit identifier, held in a one-way bindable
 * property that defaults to an empty string, plus a closed event for subscribers.
 */
using System;
using Xamarin.Forms;

namespace SynoNo.Controls
{
    public class AdMobView : View
    {
        public static readonly BindableProperty AdUnitIdProperty =
			BindableProperty.Create(nameof(AdUnitId), typeof(string), typeof(AdMobView), string.Empty, BindingMode.OneWay);
		
        public string AdUnitId
        {
            get { return (string)GetValue(AdUnitIdProperty); }
            set
            {
                // Ordinal comparison skips the store and the extra notification when the same text
                // is assigned again; null and the empty default count as different values.
                if (string.Equals(AdUnitId, value, StringComparison.Ordinal))
                    return;

                SetValue(AdUnitIdProperty, value);
                OnPropertyChanged(nameof(AdUnitId));
            }
        }

        public event EventHandler AdClosed;

        public AdMobView()
        {
        }

    }
}
