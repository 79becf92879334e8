using Android.Graphics.Drawables;
using SynoNo.Controls;
using Xamarin.Forms.Platform.Android;

namespace SynoNo.Droid.CustomRenderers
{
    public partial class BetterBoxViewRenderer
    {
        /// <summary>
        /// Borders the box the way BetterEntryRenderer borders an entry: a stroke of BorderWidth in
        /// BorderColour with BorderRadius corners, filled with the box's background colour.
        /// </summary>
        private void ApplyControlSettings()
        {
            // Only a BetterBoxView carries border settings.
            if (!(Element is BetterBoxView view))
            {
                return;
            }

            var gradientDrawable = new GradientDrawable();
            gradientDrawable.SetColor(view.BackgroundColor.ToAndroid());
            gradientDrawable.SetStroke(view.BorderWidth, view.BorderColour.ToAndroid());
            gradientDrawable.SetCornerRadius(view.BorderRadius);
            SetBackground(gradientDrawable);
        }
    }
}
