/*
 * Covers the find-organisation page. A search sends nothing for fewer than three characters after
 * trimming, and asks the server for at most ten. Being offline shows an alert and moves on to the
 * highlights. Choosing an organisation already stored keeps one row, and a choice made from the
 * edit page returns to that same edit page with the organisation set. Choose drives the
 * auto-suggest box as a user would: it types into the inner entry and selects from the inner list
 * view once the wanted id is suggested.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using CommonServiceLocator;
using dotMorten.Xamarin.Forms;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using SynoNo.Core;
using SynoNo.Core.Enums;
using SynoNo.Data.PersistenceModels;
using SynoNo.Data.Stores;
using SynoNo.Pages.ManageHighlight;
using SynoNo.Pages.Organisation;
using SynoNo.ViewModels;
using SynoNo.ViewModels.ManageHighlight;
using SynoNo.ViewModels.Organisation;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace SynoNo.Tests.Rules
{
    public class FindOrganisationTests
    {
        [Fact]
        public async Task Search_IgnoresUnderThreeCharacters_AndAsksForAtMostTen()
        {
            // A server with 12 matches for any name, honouring maxitems as the club portal does.
            var requests = new List<string>();
            // A local ASP.NET Core server on port 0 gets a free port from the system, and its
            // address replaces the API domain before the app launches.
            var builder = WebApplication.CreateBuilder();
            builder.WebHost.UseUrls("http://127.0.0.1:0");
            await using var server = builder.Build();
            // Records each name asked for and returns twelve matches cut to maxitems, so getting
            // ten back shows that the app asked for ten.
            server.MapGet("/api/v1/mobile/organisation/findname/{name}", (string name, int maxitems) =>
            {
                requests.Add(name);
                return Results.Json(Enumerable.Range(1, 12).Select(i => new { Id = 300 + i, Name = name + " " + i }).Take(maxitems));
            });
            await server.StartAsync();
            await using var phone = await Phone.StartAsync(beforeLaunch: _ => AppSettings.SportyApiDomain = server.Urls.First() + "/");
            var vm = (FindOrganisationViewModel) (await phone.WaitForPage<FindOrganisation>()).BindingContext;

            await vm.SearchAsync("ab");
            // Two characters, with or without surrounding spaces, send no request and leave
            // Suggestions null.
            await vm.SearchAsync("  ab  ");
            Assert.Empty(requests);
            Assert.Null(vm.Suggestions);

            await vm.SearchAsync("abc");
            Assert.Equal(new[] { "abc" }, requests);
            // Three characters send one request, for the name as typed.
            Assert.Equal(10, vm.Suggestions.Count);
        }

        [Fact]
        public async Task Offline_AlertsThenClosesOnToTheHighlights()
        {
            // With no network at launch, the page alerts, stores no organisation and moves on.
            await using var phone = await Phone.StartAsync(beforeLaunch: _ => Connectivity.SetNetworkAccess(NetworkAccess.None));

            await phone.WaitForPage<OrganisationHighlights>();
            Assert.Contains("Offline: You must have an active internet connection. Please check your connection and try again.", phone.Dialogs);
            Assert.False(ServiceLocator.Current.GetInstance<IOrganisationStore>().Any());
        }

        [Fact]
        public async Task ChoosingAStoredOrganisationAgain_KeepsOneRow()
        {
            await using var phone = await Phone.StartAsync(beforeLaunch: _ =>
                Phone.Store(new Organisation { Id = 101, Name = "Riverside Rugby Club" }));
            await phone.WaitForPage<OrganisationHighlights>();
            var drawer = (MainDrawerViewModel) ((MasterDetailPage) Application.Current.MainPage).Master.BindingContext;
            drawer.AddOrganisationCommand.Execute(null);

            var find = await phone.WaitForPage<FindOrganisation>();
            // Organisation 101 is already stored, so choosing it again must not add a second row.
            await Choose(find, "Riverside", 101);

            await phone.WaitForPage<OrganisationHighlights>();
            Assert.Equal(101, ServiceLocator.Current.GetInstance<IOrganisationStore>().All().Single().Id);
        }

        [Fact]
        public async Task OpenedFromEdit_ChoosingPopsBackToEdit_WithTheOrganisation()
        {
            await using var phone = await Phone.StartAsync(beforeLaunch: p =>
            {
                File.WriteAllBytes(Path.Combine(Phone.Documents, "clip.mp4"), new byte[16]);
                Phone.Store(new Organisation { Id = 101, Name = "Riverside Rugby Club" });
                Phone.Store(new Highlight { Name = "Highlight 1", Mode = HighlightType.UserActionRequired, AppRelativeVideoPath = "clip.mp4" });
                // Answering Add club or school in the sheet makes the edit page open the find
                // page.
                p.Answer = d => d is ActionSheetArguments ? "Add club or school" : (object) true;
            });
            var highlights = await phone.WaitForPage<OrganisationHighlights>();
            var highlight = ServiceLocator.Current.GetInstance<IHighlightStore>().All().Single();
            // The tile tap handler is private, so it is invoked by reflection with the highlight
            // as the tapped item, which opens the edit page.
            typeof(OrganisationHighlights).GetMethod("FlowListView_OnFlowItemTapped", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(highlights, new object[] { null, new ItemTappedEventArgs(null, highlight) });
            var edit = await phone.WaitForPage<EditHighlight>();
            var editVm = (EditHighlightViewModel) edit.BindingContext;

            await Phone.WaitUntil(() => editVm.Organisations != null);
            editVm.SelectOrganisationCommand.Execute(null);
            var find = await phone.WaitForPage<FindOrganisation>();
            await Choose(find, "Hillcrest", 102);

            // The same page instance shows that the find page popped back to the existing edit
            // page rather than pushing a new one.
            Assert.Same(edit, await phone.WaitForPage<EditHighlight>());
            await Phone.WaitUntil(() => editVm.OrganisationId == 102);
            Assert.Equal("Hillcrest High School", editVm.Organisation);
            // The chosen organisation 102 is now stored next to 101.
            Assert.Equal(2, ServiceLocator.Current.GetInstance<IOrganisationStore>().All().Count);
        }

        /// <summary>Types the text into the search box and chooses the suggestion with the id.</summary>
        private static async Task Choose(FindOrganisation find, string text, int id)
        {
            var box = Phone.Find<AutoSuggestBox>(find).Single();
            var vm = (FindOrganisationViewModel) find.BindingContext;
            Phone.Find<Entry>(box).Single().Text = text;
            // Waits until the suggestions hold the wanted id, because the search runs
            // asynchronously after the text changes.
            await Phone.WaitUntil(() => vm.Suggestions?.Any(s => s.Id == id) == true);
            Phone.Find<ListView>(box).Single().SelectedItem = vm.Suggestions.First(s => s.Id == id);
        }
    }
}
