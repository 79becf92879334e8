/*
 * Playback states, including a Frame state beside playing, paused and stopped.
 */
namespace SynoNo.Core.Enums
{
    public enum VideoState
    {
        Playing, Paused, Stopped, Frame
    }
}
