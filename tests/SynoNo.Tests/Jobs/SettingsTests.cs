/*
 * Opens settings from the drawer and runs its commands in turn: version, terms link, test data,
 * the UAT/Prod switch and the admin page. The switch changes the static AppSettings API domain and
 * the HTTP wrapper's base URL. The share format is saved before launch, and the finally block
 * restores both values for the tests that follow.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using CommonServiceLocator;
using SynoNo.Api.Client;
using SynoNo.Core;
using SynoNo.Data.Stores;
using SynoNo.Pages;
using SynoNo.Pages.Organisation;
using SynoNo.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace SynoNo.Tests.Jobs
{
    public class SettingsTests
    {
        [Fact]
        public async Task Settings_FromTheDrawer_ShowsVersion_OpensTerms_RunsAdminCommands()
        {
            var shareFormat = AppSettings.ShareFormat;
            await using var phone = await Phone.StartAsync(beforeLaunch: _ =>
                Phone.Store(new SynoNo.Data.PersistenceModels.Organisation { Id = 101, Name = "Riverside Rugby Club" }));
            try
            {
                await phone.WaitForPage<OrganisationHighlights>();
                var drawer = (MainDrawerViewModel) ((MasterDetailPage) Application.Current.MainPage).Master.BindingContext;
                drawer.SettingsCommand.Execute(null);
                var settings = await phone.WaitForPage<Settings>();
                var vm = (SettingsViewModel) settings.BindingContext;
                Assert.Equal("1.0.0", vm.Version);

                vm.TermsCommand.Execute(null);
                Assert.Equal(new Uri("https://www.videoapp.example/terms"), Browser.LastUri);

                // The test command adds three highlights, named Highlight 1 to 3, and then reports
                // success in a dialog.
                vm.TestCommand.Execute(null);
                Assert.Equal(new[] { "Highlight 1", "Highlight 2", "Highlight 3" },
                    ServiceLocator.Current.GetInstance<IHighlightStore>().All().Select(h => h.Name).OrderBy(n => n));
                await Phone.WaitUntil(() => phone.Dialogs.Contains("Success: Test data created"));

                // Offline, so nothing reaches the server the switch points at.
                Connectivity.SetNetworkAccess(NetworkAccess.None);
                // Before the switch the text offers UAT -> Prod. Afterwards the domain points at
                // production and the text flips.
                Assert.Equal("UAT -> Prod", vm.UatProdText);
                vm.UatProdCommand.Execute(null);
                Assert.Equal("https://www.clubsite.example/", AppSettings.SportyApiDomain);
                Assert.Equal("Prod -> UAT", vm.UatProdText);
                var http = ServiceLocator.Current.GetInstance<IHttpWrapper>();
                // Reads the private _baseUrl field by reflection to show that the HTTP wrapper
                // already uses the new domain.
                Assert.Equal(AppSettings.SportyApiDomain,
                    typeof(HttpWrapper).GetField("_baseUrl", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(http));

                vm.JadenCommand.Execute(null);
                await phone.WaitForPage<TestPage>();
            }
            finally
            {
                // Points the API back at this phone's server, whichever domain the switch left
                // set.
                AppSettings.SportyApiDomain = phone.ServerUrl;
                AppSettings.ShareFormat = shareFormat;
            }
        }
    }
}
