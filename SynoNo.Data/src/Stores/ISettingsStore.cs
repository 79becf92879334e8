/*
 * Persists whether the rotation lock warning is suppressed.
 */
namespace SynoNo.Data.Stores
{
    public interface ISettingsStore
    {
        bool NeverWarnRotationLock { get; set; }
    }
}
