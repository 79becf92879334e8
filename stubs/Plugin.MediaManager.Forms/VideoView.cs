// Stand-in for the Plugin.MediaManager.Forms package: the view the player pages place in their XAML.
// Nothing renders video here; the view only keeps the properties the XAML sets.
using Plugin.MediaManager.Abstractions.Enums;
using Xamarin.Forms;

namespace Plugin.MediaManager.Forms
{
    /// <summary>
    /// Surface that shows the shared player's video.
    /// </summary>
    public class VideoView : View
    {
        public static readonly BindableProperty AspectModeProperty =
            BindableProperty.Create(nameof(AspectMode), typeof(VideoAspectMode), typeof(VideoView), VideoAspectMode.AspectFit);

        /// <summary>
        /// How the video fills the view.
        /// </summary>
        public VideoAspectMode AspectMode
        {
            get => (VideoAspectMode)GetValue(AspectModeProperty);
            set => SetValue(AspectModeProperty, value);
        }
    }
}
