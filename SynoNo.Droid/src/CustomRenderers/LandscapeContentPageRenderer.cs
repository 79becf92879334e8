/*
 * Maps the LandscapeContentPage type to this renderer, so that page is drawn by the standard
 * Android page renderer.
 */
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(SynoNo.Views.LandscapeContentPage), typeof(SynoNo.Droid.CustomRenderers.LandscapeContentPageRenderer))]

namespace SynoNo.Droid.CustomRenderers
{
    /// <summary>
    /// Adds no behavior beyond PageRenderer.
    /// </summary>
    public class LandscapeContentPageRenderer : PageRenderer
    {
        /// <summary>
        /// The context goes straight to the PageRenderer base constructor.
        /// </summary>
        public LandscapeContentPageRenderer(Context context) : base(context)
        {
        }
    }
}
