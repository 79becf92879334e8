using System.Linq;
using System.Threading.Tasks;
using CommonServiceLocator;
using Plugin.LatestVersion;
using SynoNo.Data.Stores;
using SynoNo.Managers;
using SynoNo.Pages.Organisation;
using Xamarin.Forms.Internals;
using Xunit;

namespace SynoNo.Tests.Rules
{
    /// <summary>
    /// The installed version is 1.0.0; the store's is set on the store stand-in. The app is left on
    /// Find organisation, which runs no check of its own.
    /// </summary>
    public class VersionManagerTests
    {
        private const string Required = "Update required: You must update the application before you can continue to use it.";

        private static readonly LatestVersionImplementation _store = (LatestVersionImplementation) CrossLatestVersion.Current;

        [Fact]
        public async Task NewerMajor_AlertsUpdateRequired_AndOpensTheStore_EveryCheck()
        {
            await using var phone = await Phone.StartAsync();
            await Settle(phone);
            var manager = ServiceLocator.Current.GetInstance<IVersionManager>();
            var opened = _store.StoreOpenCount;
            try
            {
                _store.LatestVersionNumber = "2.0.0";
                await manager.UpdateCheck();
                await manager.UpdateCheck();
            }
            finally
            {
                _store.LatestVersionNumber = "1.0.0";
            }

            Assert.Equal(new[] { Required, Required }, Updates(phone));
            Assert.Equal(opened + 2, _store.StoreOpenCount);
            Assert.False(ServiceLocator.Current.GetInstance<IVersionStore>().Any());
        }

        [Fact]
        public async Task NewerMinor_PromptsPerVersion_UntilIgnored_SameOrOlderVersionNeverPrompts()
        {
            var ok = true;
            await using var phone = await Phone.StartAsync(beforeLaunch: p =>
                p.Answer = d => d is AlertArguments a && a.Title == "Update available" ? ok : (object) true);
            await Settle(phone);
            var manager = ServiceLocator.Current.GetInstance<IVersionManager>();
            var versions = ServiceLocator.Current.GetInstance<IVersionStore>();
            var opened = _store.StoreOpenCount;
            try
            {
                await manager.UpdateCheck();
                Assert.Empty(Updates(phone));

                _store.LatestVersionNumber = "1.1.0";
                await manager.UpdateCheck();
                Assert.Equal(opened + 1, _store.StoreOpenCount);
                ok = false;
                await manager.UpdateCheck();
                await manager.UpdateCheck();
                Assert.Equal(2, Updates(phone).Length);
                Assert.True(versions.FirstOrDefault(v => v.VersionNumber == "1.1.0").HasIgnored);

                // An older store version is no update.
                _store.LatestVersionNumber = "0.9.0";
                await manager.UpdateCheck();
            }
            finally
            {
                _store.LatestVersionNumber = "1.0.0";
            }

            Assert.Equal(2, Updates(phone).Length);
            Assert.Equal(opened + 1, _store.StoreOpenCount);
            Assert.Equal(new[] { "1.1.0" }, versions.All().Select(v => v.VersionNumber));
        }

        /// <summary>
        /// Waits for Find organisation, then a little longer, so that a check still pending in the
        /// app a previous test left on its highlights (the store stand-in is shared) is over.
        /// </summary>
        private static async Task Settle(Phone phone)
        {
            await phone.WaitForPage<FindOrganisation>();
            await Task.Delay(1500);
        }

        private static string[] Updates(Phone phone) => phone.Dialogs.Where(d => d.StartsWith("Update")).ToArray();
    }
}
