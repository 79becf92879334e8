// Stand-in for the device half of Xamarin.Essentials 1.8.1: an Android phone (a physical device, portrait,
// online on WiFi, version 1.0.0). Members keep the package's shapes, since the shared code is compiled
// against the package. Preferences are kept in memory; Browser and Share record the last request.
// Stand-in-only members, for whoever plays the device's user (the launcher, a test):
// Browser.LastUri, Share.LastRequest, Share.NextError, Connectivity.SetNetworkAccess, DeviceDisplay.SetOrientation.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        /// <summary>
        /// The package's Android start-up call; the stand-in device needs nothing from the activity.
        /// </summary>
        public static void Init(Android.App.Activity activity, Android.OS.Bundle bundle)
        {
        }
    }

    public struct DevicePlatform
    {
        private readonly string _name;

        private DevicePlatform(string name)
        {
            _name = name;
        }

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");

        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");

        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left._name == right._name;

        public static bool operator !=(DevicePlatform left, DevicePlatform right) => left._name != right._name;

        public override bool Equals(object obj) => obj is DevicePlatform other && other._name == _name;

        public override int GetHashCode() => _name == null ? 0 : _name.GetHashCode();

        public override string ToString() => _name ?? string.Empty;
    }

    public enum DeviceType
    {
        Unknown = 0,
        Physical = 1,
        Virtual = 2
    }

    public static class DeviceInfo
    {
        public static DevicePlatform Platform => DevicePlatform.Android;

        public static DeviceType DeviceType => DeviceType.Physical;

        public static Version Version { get; } = new Version(13, 0);
    }

    public static class VersionTracking
    {
        /// <summary>
        /// The stand-in device keeps no version history, so there is nothing to record.
        /// </summary>
        public static void Track()
        {
        }

        public static string CurrentVersion => "1.0.0";
    }

    public static class Preferences
    {
        private static readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public static bool ContainsKey(string key)
        {
            lock (_values)
            {
                return _values.ContainsKey(key);
            }
        }

        public static string Get(string key, string defaultValue)
        {
            lock (_values)
            {
                return _values.TryGetValue(key, out var value) && value is string text ? text : defaultValue;
            }
        }

        public static void Set(string key, string value)
        {
            lock (_values)
            {
                _values[key] = value;
            }
        }

        public static void Set(string key, bool value)
        {
            lock (_values)
            {
                _values[key] = value;
            }
        }

        /// <summary>
        /// Forgets every preference, as a fresh install would.
        /// </summary>
        public static void Clear()
        {
            lock (_values)
            {
                _values.Clear();
            }
        }
    }

    public enum NetworkAccess
    {
        Unknown = 0,
        None = 1,
        Local = 2,
        ConstrainedInternet = 3,
        Internet = 4
    }

    public enum ConnectionProfile
    {
        Unknown = 0,
        Bluetooth = 1,
        Cellular = 2,
        Ethernet = 3,
        WiFi = 4
    }

    public static class Connectivity
    {
        private static volatile NetworkAccess _networkAccess = NetworkAccess.Internet;

        public static NetworkAccess NetworkAccess => _networkAccess;

        /// <summary>
        /// WiFi while there is any network; none once it is switched off.
        /// </summary>
        public static IEnumerable<ConnectionProfile> ConnectionProfiles =>
            _networkAccess == NetworkAccess.None ? new ConnectionProfile[0] : new[] { ConnectionProfile.WiFi };

        /// <summary>
        /// Stand-in only: the device's user switches the network on (Internet) or off (None).
        /// </summary>
        public static void SetNetworkAccess(NetworkAccess networkAccess)
        {
            _networkAccess = networkAccess;
        }
    }

    public enum DisplayOrientation
    {
        Unknown = 0,
        Portrait = 1,
        Landscape = 2
    }

    public struct DisplayInfo
    {
        internal DisplayInfo(double width, double density, DisplayOrientation orientation)
        {
            Width = width;
            Density = density;
            Orientation = orientation;
        }

        public double Width { get; }

        public double Density { get; }

        public DisplayOrientation Orientation { get; }
    }

    public class DisplayInfoChangedEventArgs : EventArgs
    {
        public DisplayInfoChangedEventArgs(DisplayInfo displayInfo)
        {
            DisplayInfo = displayInfo;
        }

        public DisplayInfo DisplayInfo { get; }
    }

    public static class DeviceDisplay
    {
        private const double ShortSide = 1080;
        private const double LongSide = 1920;
        private const double Density = 2.625;

        private static DisplayInfo _mainDisplayInfo = new DisplayInfo(ShortSide, Density, DisplayOrientation.Portrait);

        public static bool KeepScreenOn { get; set; }

        public static DisplayInfo MainDisplayInfo => _mainDisplayInfo;

        public static event EventHandler<DisplayInfoChangedEventArgs> MainDisplayInfoChanged;

        /// <summary>
        /// Stand-in only: the device's user turns the phone; raises MainDisplayInfoChanged when the orientation changes.
        /// </summary>
        public static void SetOrientation(DisplayOrientation orientation)
        {
            if (orientation == _mainDisplayInfo.Orientation)
            {
                return;
            }
            _mainDisplayInfo = new DisplayInfo(orientation == DisplayOrientation.Landscape ? LongSide : ShortSide, Density, orientation);
            MainDisplayInfoChanged?.Invoke(null, new DisplayInfoChangedEventArgs(_mainDisplayInfo));
        }
    }

    public static class Browser
    {
        /// <summary>
        /// Stand-in only: the last address the app asked the browser to open.
        /// </summary>
        public static Uri LastUri { get; private set; }

        public static Task OpenAsync(string uri)
        {
            return OpenAsync(new Uri(uri));
        }

        public static Task OpenAsync(Uri uri)
        {
            LastUri = uri ?? throw new ArgumentNullException(nameof(uri));
            return Task.CompletedTask;
        }
    }

    public class ShareRequestBase
    {
        public string Title { get; set; }
    }

    public class ShareTextRequest : ShareRequestBase
    {
        public string Subject { get; set; }

        public string Text { get; set; }

        public string Uri { get; set; }
    }

    public class ShareFile
    {
        public ShareFile(string fullPath)
        {
            FullPath = fullPath ?? throw new ArgumentNullException(nameof(fullPath));
        }

        public string FullPath { get; set; }
    }

    public class ShareFileRequest : ShareRequestBase
    {
        public ShareFile File { get; set; }
    }

    public static class Share
    {
        /// <summary>
        /// Stand-in only: the last request handed to the share sheet (a ShareTextRequest or a ShareFileRequest).
        /// </summary>
        public static ShareRequestBase LastRequest { get; private set; }

        /// <summary>Stand-in only: an error the next text request fails with (the share sheet cannot open).</summary>
        public static Exception NextError { get; set; }

        public static Task RequestAsync(ShareTextRequest request)
        {
            var error = NextError;
            NextError = null;
            if (error != null) return Task.FromException(error);
            LastRequest = request ?? throw new ArgumentNullException(nameof(request));
            return Task.CompletedTask;
        }

        public static Task RequestAsync(ShareFileRequest request)
        {
            LastRequest = request ?? throw new ArgumentNullException(nameof(request));
            return Task.CompletedTask;
        }
    }
}
