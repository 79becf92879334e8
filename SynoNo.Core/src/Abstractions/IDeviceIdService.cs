/*
 * Declares a single read-only string identifier for the current device.
 */
namespace SynoNo.Core.Abstractions
{
    public interface IDeviceIdService
    {
        string Id { get; }
    }
}
