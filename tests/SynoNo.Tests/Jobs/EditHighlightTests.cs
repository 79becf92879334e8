/*
 * Walks a highlight that needs action through the edit page. The test chooses the organisation,
 * picks a team through the sport and team pickers, adds two tags and removes one, then saves.
 * Saving should mark the row Kept with those choices, copy the video to the gallery and upload it.
 * The test checks this on the local row, the gallery file and the server's history. The helpers
 * are shared with other tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;
using CommonServiceLocator;
using DLToolkit.Forms.Controls;
using Plugin.MediaManager.Abstractions;
using SynoNo.Core.Abstractions;
using SynoNo.Core.Enums;
using SynoNo.Data.Managers;
using SynoNo.Data.PersistenceModels;
using SynoNo.Pages.ManageHighlight;
using SynoNo.Pages.Modal;
using SynoNo.Pages.Organisation;
using SynoNo.Pages.Picker;
using SynoNo.ViewModels.ManageHighlight;
using SynoNo.ViewModels.Modal;
using SynoNo.ViewModels.Organisation;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace SynoNo.Tests.Jobs
{
    public class EditHighlightTests
    {
        [Fact]
        public async Task EditHighlight_PicksOrganisationTeamAndTag_SaveKeepsExportsAndUploads()
        {
            await using var phone = await Phone.StartAsync(beforeLaunch: _ =>
            {
                Phone.Store(new Organisation { Id = 101, Name = "Riverside Rugby Club" });
                Phone.Store(Clip(1, "Highlight 1", HighlightType.UserActionRequired));
            });
            // The tag search later draws on the tag manager, so the test waits until it holds
            // tags.
            await Phone.WaitUntil(() => ServiceLocator.Current.GetInstance<ITagManager>().AllTags().Any());
            var edit = await Open<EditHighlight>(phone, 1);
            var vm = (EditHighlightViewModel) edit.BindingContext;
            // A highlight cannot be saved before an organisation is chosen.
            Assert.Equal(("Save or Delete", "Highlight 1", false), (vm.Title, vm.Name, vm.CanSave));
            // Selection starts only once the video has loaded and paused and the organisations are
            // ready.
            await Phone.WaitUntil(() => vm.PlayerStatus == MediaPlayerStatus.Paused && vm.Organisations != null);

            vm.SelectOrganisationCommand.Execute(null);
            await Phone.WaitUntil(() => vm.CanPickTeam && vm.CanSave);
            // The recorded dialog names the one stored organisation next to the option to add a
            // club or school. After it is chosen, both team picking and saving are enabled.
            Assert.Equal("Highlight for: Riverside Rugby Club | Add club or school", phone.Dialogs.Last());
            await Phone.WaitUntil(() => ServiceLocator.Current.GetInstance<ITeamManager>().AllTeamsForSport(101, "Rugby").Length == 2);
            vm.SelectTeamCommand.Execute(null);
            var sports = (SelectSportViewModel) (await phone.WaitForPage<SelectSport>()).BindingContext;
            await Phone.WaitUntil(() => sports.Sports?.Contains("Rugby") == true);
            sports.OnSportSelectedCommand.Execute("Rugby");
            var teams = (SelectTeamViewModel) (await phone.WaitForPage<SelectTeam>()).BindingContext;
            await Phone.WaitUntil(() => teams.Teams != null);
            // Teams come grouped, so the groups are flattened to find U16 A. OkCommand then
            // confirms it and returns to the edit page.
            teams.OnTeamSelectedCommand.Execute(teams.Teams.SelectMany(g => g).Single(t => t.TeamName == "U16 A"));
            teams.OkCommand.Execute(null);
            await phone.WaitForPage<EditHighlight>();
            Assert.Equal("U16 A", vm.Team);

            // Tagging opens through the StackLayout tap gesture bound to OpenTaggingCommand.
            Phone.Find<StackLayout>(edit).SelectMany(s => s.GestureRecognizers).OfType<TapGestureRecognizer>()
                .Single(t => t.Command == vm.OpenTaggingCommand).Command.Execute(null);
            var tagBox = edit.FindByName<dotMorten.Xamarin.Forms.AutoSuggestBox>("TagSearch");
            Phone.Find<Entry>(tagBox).Single().Text = "tr";
            await Phone.WaitUntil(() => vm.TagSuggestions.Any());
            Phone.Find<ListView>(tagBox).Single().SelectedItem = vm.TagSuggestions.Single(t => t.Name == "Try");
            // A second search adds Turnover, so two tags are listed before one is removed.
            Phone.Find<Entry>(tagBox).Single().Text = "tu";
            await Phone.WaitUntil(() => vm.TagSuggestions.Any(t => t.Name == "Turnover"));
            Phone.Find<ListView>(tagBox).Single().SelectedItem = vm.TagSuggestions.Single(t => t.Name == "Turnover");
            vm.CloseTaggingCommand.Execute(null);
            var tagList = (ITemplatedItemsView<Cell>) Phone.Find<ListView>(edit).Single(l => l.ItemsSource == vm.Tags);
            // Removal goes through this row's Remove context action, which leaves only Try.
            var turnover = tagList.TemplatedItems.Single(c => ((HighlightTag) c.BindingContext).TagName == "Turnover");
            ((IMenuItemController) turnover.ContextActions.Single(m => m.Text == "Remove")).Activate();
            Assert.Equal("Try", ((HighlightTag) Assert.Single(tagList.TemplatedItems).BindingContext).TagName);
            Phone.Tap(edit, "Save");

            await phone.WaitForPage<OrganisationHighlights>();
            var manager = ServiceLocator.Current.GetInstance<IHighlightManager>();
            // Saving returns to the list. The upload and the gallery copy finish later, so the
            // test waits for both.
            await Phone.WaitUntil(() => manager.GetHighlight(1).CloudId != null && manager.GetHighlight(1).WasSavedToGallery);
            var row = manager.GetHighlight(1);
            Assert.Equal((HighlightType.Kept, 101, "U16 A", "Try"), (row.Mode, row.OrganisationId, row.TeamName, row.TagsCsv));
            Assert.Equal("Try", Assert.Single(manager.GetHighlightTags(1)).TagName);
            Assert.True(File.Exists(Path.Combine(Phone.Documents, "sdcard", "DCIM", "SynoNo", "h1.mp4")));
            var uploaded = (await History(phone)).Single();
            // On the server, U16 A is team 1002.
            Assert.Equal(("Highlight 1", 101, 1002), (uploaded.GetProperty("Name").GetString(),
                uploaded.GetProperty("OrganisationId").GetInt32(), uploaded.GetProperty("TeamId").GetInt32()));
        }

        /// <summary>A highlight row with a small video and thumbnail file, as a used phone holds them.</summary>
        internal static Highlight Clip(int id, string name, HighlightType mode, int? organisationId = null, string organisation = null)
        {
            // Files are named after the id, so ids must differ within one test.
            Directory.CreateDirectory(Path.Combine(Phone.Documents, "HighlightVideo"));
            File.WriteAllBytes(Path.Combine(Phone.Documents, "HighlightVideo", $"h{id}.mp4"), new byte[] { 0, 0, 0, 24, 102, 116, 121, 112 });
            File.WriteAllBytes(Path.Combine(Phone.Documents, "HighlightVideo", $"h{id}.jpg"), new byte[] { 255, 216, 255, 224 });
            // TagsCsv and TeamName start as empty strings, not null.
            return new Highlight
            {
                Id = id, Name = name, Mode = mode, OrganisationId = organisationId, Organisation = organisation,
                CreatedOnUtc = DateTimeOffset.UtcNow, AppRelativeVideoPath = $"HighlightVideo/h{id}.mp4",
                AppRelativeThumbImagePath = $"HighlightVideo/h{id}.jpg", TagsCsv = "", TeamName = ""
            };
        }

        /// <summary>Taps the highlight's tile on the highlights list, as FlowListView raises it.</summary>
        internal static async Task<T> Open<T>(Phone phone, int highlightId) where T : Page
        {
            var list = await phone.WaitForPage<OrganisationHighlights>();
            var vm = (OrganisationHighlightsViewModel) list.BindingContext;
            await Phone.WaitUntil(() => vm.Highlights?.Any(h => h.Id == highlightId) == true);
            TapTile(list, vm.Highlights.First(h => h.Id == highlightId));
            // T is the page the highlight's mode leads to, for example EditHighlight for
            // UserActionRequired.
            return await phone.WaitForPage<T>();
        }

        internal static void TapTile(Page page, object item)
        {
            var list = Phone.Find<FlowListView>(page).Single();
            // FlowListView keeps its FlowItemTapped handlers in a non-public field. Reading that
            // field by reflection and invoking it raises the event the way the list does.
            var tapped = (EventHandler<ItemTappedEventArgs>) typeof(FlowListView)
                .GetField(nameof(FlowListView.FlowItemTapped), BindingFlags.Instance | BindingFlags.NonPublic).GetValue(list);
            tapped(list, new ItemTappedEventArgs(null, item));
        }

        /// <summary>What the server holds for this phone (its history, as JSON).</summary>
        internal static async Task<JsonElement[]> History(Phone phone)
        {
            using var http = new HttpClient();
            // Sends the device id the app itself uses, so the history read is this phone's.
            http.DefaultRequestHeaders.Add("DeviceId", ServiceLocator.Current.GetInstance<IDeviceIdService>().Id);
            // ServerUrl is joined by plain concatenation, so it must end with a slash.
            var json = await http.GetStringAsync(phone.ServerUrl + "api/v2/synono/highlight/history");
            return JsonDocument.Parse(json).RootElement.EnumerateArray().ToArray();
        }
    }
}
