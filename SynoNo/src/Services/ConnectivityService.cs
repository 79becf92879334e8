/*
 * Reports whether the device can reach the internet and whether any active connection profile is
 * WiFi, using Xamarin.Essentials.
 */
using System.Linq;
using SynoNo.Core.Abstractions;
using Xamarin.Essentials;
using Connectivity = Xamarin.Essentials.Connectivity;

namespace SynoNo.Services
{
    public class ConnectivityService : IConnectivity
    {
        public bool HasInternetAccess()
        {
            // Only full internet access counts, so local-only or constrained access returns false.
            return Connectivity.NetworkAccess == NetworkAccess.Internet;
        }

        /// <summary>
        /// True whenever any active profile is WiFi, even if that network has no internet access.
        /// </summary>
        public bool IsWifi => Connectivity.ConnectionProfiles.Contains(ConnectionProfile.WiFi);

        public bool IsConnected => HasInternetAccess();
    }
}
