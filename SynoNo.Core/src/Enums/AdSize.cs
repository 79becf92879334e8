/*
 * Ad size options; Full is the only value.
 */
namespace SynoNo.Core.Enums
{
    public enum AdSize
    {
        Full
    }
}
