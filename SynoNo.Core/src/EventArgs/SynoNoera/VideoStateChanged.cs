/*
 * Event data that reports a new playback state, which the constructor sets.
 */
using SynoNo.Core.Enums;

namespace SynoNo.Core.EventArgs.SynoNoera
{
    public class VideoStateChanged : System.EventArgs
    {
        public VideoStateChanged(VideoState state)
        {
            VideoState = state;
        }

        public VideoState VideoState { get; set; }
    }
}
