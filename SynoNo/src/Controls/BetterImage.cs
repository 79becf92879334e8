/*
 * Image subclass carrying bindable border width, colour and radius, which default to 1, gray and
 * 0; it only stores these values and leaves drawing them to whatever reads them.
 */
using Xamarin.Forms;

namespace SynoNo.Controls
{
    public class BetterImage : Image
    {
        /// <summary>
        /// Registered one-way, so bound values flow from source to control only; the getters below
        /// read through GetValue and cast to the type each was registered with.
        /// </summary>
        public static readonly BindableProperty BorderWidthProperty =
            BindableProperty.Create("BorderWidth", typeof(int), typeof(BetterEntry), 1, BindingMode.OneWay);
        public static readonly BindableProperty BorderColourProperty =
            BindableProperty.Create("BorderColour", typeof(Color), typeof(BetterEntry), Color.Gray, BindingMode.OneWay);
        public static readonly BindableProperty BorderRadiusProperty =
            BindableProperty.Create("BorderRadius", typeof(int), typeof(BetterEntry), 0, BindingMode.OneWay);

        public Color BorderColour
        {
            get
            {
                return (Color)GetValue(BorderColourProperty);

            }
            set
            {
                // Equal values return early, so reassigning the current colour neither stores it
                // again nor raises a change notification; the width and radius setters follow the
                // same pattern.
                if (BorderColour == value)
                    return;

                SetValue(BorderColourProperty, value);
                OnPropertyChanged(nameof(BorderColour));
            }
        }

        public int BorderWidth
        {
            get
            {
                return (int)GetValue(BorderWidthProperty);
            }
            set
            {
                if (BorderWidth == value)
                    return;

                SetValue(BorderWidthProperty, value);
                OnPropertyChanged(nameof(BorderWidth));
            }
        }

        public int BorderRadius
        {
            get
            {
                return (int)GetValue(BorderRadiusProperty);
            }
            set
            {
                if (BorderRadius == value)
                    return;

                SetValue(BorderRadiusProperty, value);
                OnPropertyChanged(nameof(BorderRadius));
            }
        }
    }
}
