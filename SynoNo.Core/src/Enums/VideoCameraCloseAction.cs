/*
 * What to do after the camera closes: nothing, or open the player.
 */
namespace SynoNo.Core.Enums
{
    public enum VideoCameraCloseAction
    {
        Nothing, GoToVideoPlayer
    }
}
