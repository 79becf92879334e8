// Stand-in for Xamarin.Forms.Platform.Android's Forms.Init: the platform services Xamarin.Forms asks for
// (main thread = the caller's thread, timers, assemblies, sizes), Application's resources and
// in-memory Properties, and the registration of [assembly: ExportRenderer] / [assembly: Dependency].
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
    }

    public static class Forms
    {
        public static bool IsInitialized { get; private set; }
        public static Context Context { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            if (IsInitialized) return;
            Device.PlatformServices = new StandInPlatformServices();
            Device.Info = new StandInDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new StandInSystemResources());
            DependencyService.RegisterSingleton<IDeserializer>(new MemoryDeserializer());
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            Xamarin.Forms.Platform.Android.Platform.SubscribeToDialogs();
            IsInitialized = true;
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    internal sealed class StandInPlatformServices : IPlatformServices
    {
        private static readonly HashSet<Timer> _timers = new HashSet<Timer>();

        public bool IsInvokeRequired => false;
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public string RuntimePlatform => Device.Android;

        /// <summary>There is no UI thread here: the action runs at once on the caller's thread.</summary>
        public void BeginInvokeOnMainThread(Action action) => action();

        public Ticker CreateTicker() => new TimerTicker();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) =>
            size == NamedSize.Micro ? 10 : size == NamedSize.Small || size == NamedSize.Caption ? 12 : size == NamedSize.Default ? 14
            : size == NamedSize.Large ? 22 : size == NamedSize.Title ? 24 : 16;

        public Color GetNamedColor(string name) => Color.Default;
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri);

        /// <summary>
        /// Throws here, where Android hands back the app's isolated storage.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() =>
            throw new NotSupportedException("The Android platform stand-in has no isolated storage");

        /// <summary>
        /// Only logs; Android starts an activity that views the uri.
        /// </summary>
        public void OpenUriAction(Uri uri) => Console.WriteLine("[open uri] " + uri);

        /// <summary>Runs the callback every interval on a timer thread until it returns false.</summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ =>
            {
                if (callback())
                {
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                    return;
                }
                lock (_timers) _timers.Remove(timer);
                timer.Dispose();
            });
            lock (_timers) _timers.Add(timer);
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        public void QuitApplication() => Console.WriteLine("[quit]");

        /// <summary>Nothing is drawn, so native views take no room.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
            new SizeRequest(new Size(0, 0));

        private sealed class TimerTicker : Ticker
        {
            private Timer _timer;

            /// <summary>
            /// Signals every 16 ms on a thread-pool thread. Android's ticker follows display frames
            /// on the UI thread.
            /// </summary>
            protected override void EnableTimer() => _timer = new Timer(_ => SendSignals(-1), null, 16, 16);

            protected override void DisableTimer()
            {
                _timer?.Dispose();
                _timer = null;
            }
        }
    }

    /// <summary>A 1080 x 1920 phone at density 3, held upright.</summary>
    internal sealed class StandInDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 1920);
        public override Size ScaledScreenSize => new Size(360, 640);
        public override double ScalingFactor => 3;
    }

    internal sealed class StandInSystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>Application.Properties saved for the life of the process (the phone's storage here).</summary>
    internal sealed class MemoryDeserializer : IDeserializer
    {
        private static readonly Dictionary<string, object> _saved = new Dictionary<string, object>();

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            lock (_saved) return Task.FromResult<IDictionary<string, object>>(new Dictionary<string, object>(_saved));
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            lock (_saved)
            {
                _saved.Clear();
                foreach (var pair in properties) _saved[pair.Key] = pair.Value;
            }
            return Task.CompletedTask;
        }
    }
}
