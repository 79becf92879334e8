/*
 * Compares the installed app version with the latest published version reported by the
 * latest-version plugin and prompts for an update. A newer major version shows an alert and then
 * opens the store. A newer minor version asks once per version string, and a refusal is stored in
 * the version store so that version is not offered again. Version records are created the first
 * time a public version number is seen on the minor path.
 */
using System;
using System.Threading.Tasks;
using SynoNo.Core;
using SynoNo.Core.Abstractions;
using SynoNo.Data.Stores;
using Plugin.LatestVersion;
using Plugin.LatestVersion.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Version = SynoNo.Data.PersistenceModels.Version;

namespace SynoNo.Managers
{
    public class VersionManager : IVersionManager
    {
        private readonly ILatestVersion _publicVersionTracker;
        private readonly IDialogService _dialogService;
        private readonly IVersionStore _versionStore;
        private readonly System.Version _currentVersion;

        public VersionManager(ILatestVersion publicVersionTracker, IDialogService dialogService, IVersionStore versionStore)
        {
            _publicVersionTracker = publicVersionTracker;
            _dialogService = dialogService;
            _versionStore = versionStore;
            // Parsed once at construction; System.Version.Parse throws on text that is not dotted
            // numbers, so construction fails rather than the later check.
            _currentVersion = System.Version.Parse(VersionTracking.CurrentVersion);
        }

        /// <summary>
        /// Equal versions need nothing; a higher public major version forces an update; any other
        /// higher public version goes down the minor path, and an older one needs nothing.
        /// </summary>
        public async Task UpdateCheck()
        {
            var currentPublicVersionNumber = await _publicVersionTracker.GetLatestVersionNumber();
            // Store text that is not dotted numbers also throws here, and the exception propagates
            // to the caller of UpdateCheck.
            var parsedPublicVersion = System.Version.Parse(currentPublicVersionNumber);

            // Version equality compares every component, so 1.2 and 1.2.0 differ: 1.2 has a build
            // number of -1, which makes 1.2.0 compare greater and take the minor path.
            if (_currentVersion == parsedPublicVersion)
            {
                //we are all good
            }
            else if (parsedPublicVersion.Major > _currentVersion.Major)
            {
                // For example, installed 1.9.3 against public 2.0.0 comes here, while 1.9.3
                // against 1.10.0 falls through to the minor path.
                await HandleMajorUpgrade(currentPublicVersionNumber);
            }
            else if (parsedPublicVersion > _currentVersion)
            {
                await HandleMinorUpgrade(currentPublicVersionNumber);
            }
        }

        private bool HasIgnored(string publicVersionNumber)
        {
            // Records are matched on the raw public version string, not on the parsed value.
            var result = _versionStore.FirstOrDefault(x => x.VersionNumber == publicVersionNumber);
            if (result == null)
            {
                // A first sighting adds a record that is not ignored; this is what lets Ignore
                // later find and update it without a null check.
                _versionStore.Add(new Version()
                {
                    VersionNumber = publicVersionNumber
                });
                return false;
            }

            return result.HasIgnored;
        }

        private async Task HandleMinorUpgrade(string versionNumber)
        {
            if (HasIgnored(versionNumber))
            {
                return;
            }

            // A true result means OK was chosen; any other answer records the refusal for this
            // version.
            var result = await _dialogService.ConfirmAsync("Update available", $"A new update is available ({versionNumber}), click OK to update now.", "OK", "Ignore");
            if (result)
            {
                await OpenInAppStoreAsync();
            }
            else
            {
                Ignore(versionNumber);
            }
        }

        private void Ignore(string versionNumber)
        {
            var result = _versionStore.FirstOrDefault(x => x.VersionNumber == versionNumber);
            result.HasIgnored = true;
            _versionStore.Update(result);
        }

        private async Task HandleMajorUpgrade(string versionNumber)
        {
            // The major path never consults the ignore record, so this alert appears on every
            // check until the app is updated.
            await _dialogService.AlertAsync("Update required", "You must update the application before you can continue to use it.", "OK");
            await OpenInAppStoreAsync();
        }

        public async Task OpenInAppStoreAsync()
        {
            // Android opens the store listing through the plugin; every other platform opens the
            // iOS store URI built from AppSettings.IosAppId.
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                await CrossLatestVersion.Current.OpenAppInStore();
            }
            else
            {
                Device.OpenUri(new Uri($"itms-apps://itunes.apple.com/app/id{AppSettings.IosAppId}"));
            }
        }

    }
}
