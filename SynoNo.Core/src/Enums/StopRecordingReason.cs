/*
 * Why recording stopped; None is the default value.
 */
namespace SynoNo.Core.Enums
{
    public enum StopRecordingReason
    {
        None, Quit, SaveHighlight
    }
}
