/*
 * Covers two starts. On a first start the permissions page appears, and accepting it records the
 * permissions preference, opens the find page and finishes the splash activity. A later start with
 * a stored organisation opens the highlights inside the drawer.
 */
using System.Linq;
using System.Threading.Tasks;
using SynoNo.Core;
using SynoNo.Data.PersistenceModels;
using SynoNo.Pages;
using SynoNo.Pages.Organisation;
using Xamarin.Essentials;
using Xunit;

namespace SynoNo.Tests.Jobs
{
    public class FirstStartTests
    {
        [Fact]
        public async Task FirstStart_ShowsPermissions_ThenFindOrganisationOnceGranted()
        {
            await using var phone = await Phone.StartAsync(permissionsDone: false);

            var permissions = Assert.IsType<Permissions>(phone.Shown);
            Phone.Tap(permissions, "Ok, got it");

            var find = await phone.WaitForPage<FindOrganisation>();
            Assert.Equal("Find Club or School", find.Title);
            Assert.True(Preferences.ContainsKey(AppSettings.PermissionsCompleteKey));
            // The most recent splash activity must be finishing once the Forms app has taken over.
            Assert.True(Android.App.StandInActivityManager.Activities.OfType<SynoNo.Droid.SplashActivity>().Last().IsFinishing);
        }

        [Fact]
        public async Task LaterStart_WithAStoredOrganisation_ShowsHighlightsWithTheDrawer()
        {
            await using var phone = await Phone.StartAsync(beforeLaunch: _ =>
                Phone.Store(new Organisation { Id = 101, Name = "Harbour City Rugby Club" }));

            await phone.WaitForPage<OrganisationHighlights>();
            // The drawer is the master of the MasterDetailPage main page.
            Assert.IsType<MainDrawer>(((Xamarin.Forms.MasterDetailPage) Xamarin.Forms.Application.Current.MainPage).Master);
        }
    }
}
