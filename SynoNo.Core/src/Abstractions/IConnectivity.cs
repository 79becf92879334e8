/*
 * Declares connectivity checks: an internet access test, a connected flag and a Wi-Fi flag.
 */
namespace SynoNo.Core.Abstractions
{
    public interface IConnectivity
    {
        bool HasInternetAccess();
        bool IsConnected { get; }
        bool IsWifi { get; }
    }
}
