/*
 * Starts the phone while the store reports a newer version and answers the update prompt with no.
 * It checks the prompt text, and that the version store keeps one row for that version, marked as
 * ignored. The finally block resets the reported version for the other tests.
 */
using System.Linq;
using System.Threading.Tasks;
using CommonServiceLocator;
using Plugin.LatestVersion;
using SynoNo.Data.PersistenceModels;
using SynoNo.Data.Stores;
using SynoNo.Pages.Organisation;
using Xamarin.Forms.Internals;
using Xunit;

namespace SynoNo.Tests.Jobs
{
    public class VersionCheckTests
    {
        [Fact]
        public async Task NewerStoreVersion_OnTheHighlights_Prompts_IgnoreIsRemembered()
        {
            var store = (LatestVersionImplementation) CrossLatestVersion.Current;
            await using var phone = await Phone.StartAsync(beforeLaunch: p =>
            {
                Phone.Store(new Organisation { Id = 101, Name = "Riverside Rugby Club" });
                store.LatestVersionNumber = "1.1.0";
                // Every dialog is answered yes except the update prompt, which gets false, meaning
                // ignore.
                p.Answer = d => !(d is AlertArguments a && a.Title == "Update available");
            });
            try
            {
                await phone.WaitForPage<OrganisationHighlights>();
                var versions = ServiceLocator.Current.GetInstance<IVersionStore>();
                await Phone.WaitUntil(() => versions.FirstOrDefault()?.HasIgnored == true);

                Assert.Contains("Update available: A new update is available (1.1.0), click OK to update now.", phone.Dialogs);
                Assert.Equal("1.1.0", versions.All().Single().VersionNumber);
            }
            finally
            {
                store.LatestVersionNumber = "1.0.0";
            }
        }
    }
}
