/*
 * What to do after the video player closes: pop or open another screen.
 */
namespace SynoNo.Core.Enums
{
    public enum VideoPlayerCloseAction
    {
        Pop,
        OpenEditHighlight,
        OpenSynoNoera
    }
}
