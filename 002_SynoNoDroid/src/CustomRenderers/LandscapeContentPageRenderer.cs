using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace SynoNo.Droid.CustomRenderers
{
    /// <summary>
    /// Adds no behavior beyond PageRenderer.
    /// </summary>
    public class LandscapeContentPageRenderer : PageRenderer
    {
        public LandscapeContentPageRenderer(Context context) : base(context)
        {
        }
    }
}
