// Stand-in for the Xam.Plugin.LatestVersion package (the app store's version look-up): the store's
// latest version is the installed one, "1.0.0" (VersionTracking.CurrentVersion on the device stand-in),
// unless a caller sets LatestVersionNumber. OpenAppInStore only counts that it was asked.
using System;
using System.Threading;
using System.Threading.Tasks;
using Plugin.LatestVersion.Abstractions;

namespace Plugin.LatestVersion.Abstractions
{
    public interface ILatestVersion
    {
        Task<string> GetLatestVersionNumber();

        Task OpenAppInStore();
    }
}

namespace Plugin.LatestVersion
{
    public static class CrossLatestVersion
    {
        private static readonly Lazy<LatestVersionImplementation> _current = new Lazy<LatestVersionImplementation>(() => new LatestVersionImplementation());

        public static ILatestVersion Current => _current.Value;
    }

    public class LatestVersionImplementation : ILatestVersion
    {
        private int _storeOpenCount;

        /// <summary>
        /// Version the store offers; settable by a caller playing the store.
        /// </summary>
        public string LatestVersionNumber { get; set; } = "1.0.0";

        /// <summary>
        /// How many times the app asked to open its store page.
        /// </summary>
        public int StoreOpenCount => _storeOpenCount;

        public Task<string> GetLatestVersionNumber() => Task.FromResult(LatestVersionNumber);

        public Task OpenAppInStore()
        {
            Interlocked.Increment(ref _storeOpenCount);
            return Task.CompletedTask;
        }
    }
}
