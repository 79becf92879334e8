/*
 * Renders BetterBoxView on Android with the stock box renderer. Each time the element changes, the
 * base renderer runs first and then ApplyControlSettings is called, so the element's settings
 * reach the native view.
 */
using SynoNo.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using static Xamarin.Forms.Platform.Android.ViewExtensions;
using Android.Widget;
using Android.Views;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Content;

[assembly: ExportRenderer(typeof(BetterBoxView), typeof(SynoNo.Droid.CustomRenderers.BetterBoxViewRenderer))]

namespace SynoNo.Droid.CustomRenderers
{
    public partial class BetterBoxViewRenderer : Xamarin.Forms.Platform.Android.BoxRenderer
    {
        public BetterBoxViewRenderer(Android.Content.Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<BoxView> e)
        {
            // The base call comes first because it sets up the native view that the settings are
            // then applied to.
            base.OnElementChanged(e);

            ApplyControlSettings();
        }
    }
}
