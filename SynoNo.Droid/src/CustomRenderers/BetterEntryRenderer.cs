/*
 * Renders BetterEntry on Android as the stock entry, with its native background replaced by a
 * rounded outline. The outline's colour comes from BorderColour and its corner radius from
 * BorderRadius. It is drawn whenever a new element is attached and a native control exists.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using SynoNo.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using EntryExt = Xamarin.Forms.Platform.Android.ViewExtensions;

[assembly: ExportRenderer(typeof(BetterEntry), typeof(SynoNo.Droid.CustomRenderers.BetterEntryRenderer))]

namespace SynoNo.Droid.CustomRenderers
{
    public class BetterEntryRenderer : Xamarin.Forms.Platform.Android.EntryRenderer
    {
        public BetterEntryRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            if (Control == null)
            {
                return;
            }
            // The new element is cast to BetterEntry, because the border properties exist only on
            // that type.
            SetBorder(e.NewElement as BetterEntry);
        }

        private void SetBorder(BetterEntry view)
        {

            var gradientDrawable = new GradientDrawable();
            // The stroke is 2 pixels wide. Replacing the background with this drawable also
            // removes the control's default underline background.
            gradientDrawable.SetStroke(2, view.BorderColour.ToAndroid());
            gradientDrawable.SetCornerRadius(view.BorderRadius);
            Control.SetBackground(gradientDrawable);
        }
    }
}
