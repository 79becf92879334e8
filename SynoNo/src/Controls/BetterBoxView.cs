/*
 * Extends BoxView with three bindable border settings (width, colour and radius) that XAML or code
 * can set or bind. Each setter returns early when the value is unchanged, and otherwise stores it
 * and raises a change notification by property name.
 */
using Xamarin.Forms;

namespace SynoNo.Controls
{
    public class BetterBoxView : BoxView
    {
        /// <summary>
        /// Defaults are width 1, radius 0 and gray colour, so a view with nothing set reads back a
        /// thin, square-cornered gray border.
        /// </summary>
        public static readonly BindableProperty BorderWidthProperty = BindableProperty.Create(
            nameof(BorderWidth),
            typeof(int),
            typeof(BetterEntry),
            1
        );

        public static readonly BindableProperty BorderColourProperty = BindableProperty.Create(
            nameof(BorderColour),
            typeof(Color),
            typeof(BetterEntry),
            Color.Gray
        );

        public static readonly BindableProperty BorderRadiusProperty = BindableProperty.Create(
            nameof(BorderRadius),
            typeof(int),
            typeof(BetterEntry),
            0
        );

        public Color BorderColour
        {
            get => (Color)GetValue(BorderColourProperty);
            set
            {
                // Color equality compares its components, so assigning an identical colour is a
                // no-op and raises no notification.
                if (BorderColour == value)
                {
                    return;
                }

                SetValue(BorderColourProperty, value);
                OnPropertyChanged(nameof(BorderColour));
            }
        }

        public int BorderWidth
        {
            get => (int)GetValue(BorderWidthProperty);
            set
            {
                // Integer equality makes repeated assignments of the same width free, with no
                // store and no notification.
                if (BorderWidth == value)
                {
                    return;
                }

                SetValue(BorderWidthProperty, value);
                OnPropertyChanged(nameof(BorderWidth));
            }
        }

        public int BorderRadius
        {
            get => (int)GetValue(BorderRadiusProperty);
            set
            {
                // The same early return applies to the radius; only a real change reaches
                // SetValue.
                if (BorderRadius == value)
                {
                    return;
                }

                SetValue(BorderRadiusProperty, value);
                OnPropertyChanged(nameof(BorderRadius));
            }
        }
    }
}
