/*
 * Checks the rules of the edit-highlight page on a started phone. Saving needs an organisation and
 * a non-blank name, choosing another organisation clears the team, and a late team answer for an
 * organisation no longer chosen is dropped. The team picker keeps one team ticked. Saving uploads
 * only for a real organisation while online and exports to the gallery once, deleting asks first,
 * and a missing video alerts and leaves. Each test stores data before launch with the
 * EditHighlightTests helpers and then waits on view model properties, because loading and
 * navigation run asynchronously.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CommonServiceLocator;
using SynoNo.Core.Enums;
using SynoNo.Data.Managers;
using SynoNo.Data.PersistenceModels;
using SynoNo.Data.Stores;
using SynoNo.Pages.ManageHighlight;
using SynoNo.Pages.Modal;
using SynoNo.Pages.Organisation;
using SynoNo.Pages.Picker;
using SynoNo.Pages.Video;
using SynoNo.ViewModels.ManageHighlight;
using SynoNo.ViewModels.Modal;
using Plugin.MediaManager.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;
using static SynoNo.Tests.Jobs.EditHighlightTests;

namespace SynoNo.Tests.Rules
{
    public class EditHighlightRulesTests
    {
        /// <summary>
        /// Id 102 is left out on purpose: the tests that choose it find it through search and then
        /// see it stored.
        /// </summary>
        private static readonly Organisation[] _organisations =
        {
            new Organisation { Id = 101, Name = "Riverside Rugby Club" },
            new Organisation { Id = 103, Name = "Hillside Hockey Club" }
        };

        [Fact]
        public async Task SaveNeedsOrganisationAndName_AndAnotherOrganisationClearsTheTeam_ItsLateTeamsAnswerIsDropped()
        {
            await using var phone = await Phone.StartAsync(beforeLaunch: _ =>
            {
                Phone.Store(_organisations);
                var clip = Clip(1, "Big hit", HighlightType.UserActionRequired, 101, "Riverside Rugby Club");
                (clip.TeamId, clip.TeamName) = (1, "1st XV");
                Phone.Store(clip);
            });
            var edit = await Open<EditHighlight>(phone, 1);
            var vm = (EditHighlightViewModel) edit.BindingContext;
            var save = Phone.Find<Button>(edit).Single(b => b.Text == "Save");
            // The stored team shows at once and Save is enabled; team picking waits until the
            // organisation list and team data have loaded.
            Assert.Equal(("1st XV", 1, true), (vm.Team, vm.TeamPkId, save.IsEnabled));
            await Phone.WaitUntil(() => vm.CanPickTeam && vm.Organisations != null);

            // A whitespace-only name counts as empty, so neither the view model nor the button
            // allows saving.
            vm.Name = " ";
            Assert.False(vm.CanSave || save.IsEnabled);
            vm.Name = "Big hit";
            // The action sheet is answered with the other organisation, and any confirmation with
            // true.
            phone.Answer = d => d is ActionSheetArguments ? "Hillside Hockey Club" : (object) true;
            vm.SelectOrganisationCommand.Execute(null);
            await Phone.WaitUntil(() => vm.OrganisationId == 103 && !vm.CanPickTeam);
            // Changing the organisation clears both the team name and the team id, but the name is
            // still set, so Save stays enabled.
            Assert.Equal(("Hillside Hockey Club", null, null, true), (vm.Organisation, vm.Team, vm.TeamPkId, save.IsEnabled));

            phone.Answer = d => d is ActionSheetArguments ? "Cancel" : (object) true;
            vm.SelectOrganisationCommand.Execute(null);
            // Each organisation choice shows a sheet starting Highlight for, so a second one means
            // the Cancel answer has been handled; the organisation stays 103.
            await Phone.WaitUntil(() => phone.Dialogs.Count(d => d.StartsWith("Highlight for")) == 2);
            Assert.Equal(103, vm.OrganisationId);

            vm.OrganisationId = 101; // its teams answer comes after the next choice, and is dropped
            // Choosing no organisation straight after 101. After the wait CanPickTeam is still
            // false, so the teams answer for 101 changed nothing.
            vm.OrganisationId = null;
            await Task.Delay(1000);
            Assert.False(vm.CanPickTeam);
        }

        [Fact]
        public async Task AddClubOrSchool_FindsTheOrganisation_AndReturnsToEdit()
        {
            await using var phone = await Phone.StartAsync(beforeLaunch: _ =>
            {
                Phone.Store(_organisations);
                Phone.Store(Clip(1, "Intercept", HighlightType.UserActionRequired));
            });
            var vm = (EditHighlightViewModel) (await Open<EditHighlight>(phone, 1)).BindingContext;
            await Phone.WaitUntil(() => vm.Organisations != null);
            // The clip has no organisation yet, so it can't be saved.
            Assert.False(vm.CanSave);
            phone.Answer = d => d is ActionSheetArguments ? "Add club or school" : (object) true;
            vm.SelectOrganisationCommand.Execute(null);

            var find = await phone.WaitForPage<FindOrganisation>();
            var search = Phone.Find<dotMorten.Xamarin.Forms.AutoSuggestBox>(find).Single();
            // Typing into the box's inner entry starts a search; once suggestions arrive, the
            // first is selected through the inner list view.
            Phone.Find<Entry>(search).Single().Text = "Hillcrest";
            await Phone.WaitUntil(() => search.ItemsSource?.Cast<object>().Any() == true);
            Phone.Find<ListView>(search).Single().SelectedItem = search.ItemsSource.Cast<object>().First();

            await phone.WaitForPage<EditHighlight>();
            // The same view model now holds the chosen organisation and its id, and saving is
            // allowed. The organisation row is stored asynchronously, hence the wait.
            Assert.Equal(("Hillcrest High School", 102, true), (vm.Organisation, vm.OrganisationId, vm.CanSave));
            await Phone.WaitUntil(() => ServiceLocator.Current.GetInstance<IOrganisationStore>().All().Any(o => o.Id == 102));
        }

        [Fact]
        public async Task TeamPicker_KeepsOneTeamTicked_EvenForTeamsWithoutAServerId()
        {
            await using var phone = await Phone.StartAsync(beforeLaunch: _ =>
            {
                Phone.Store(_organisations);
                Phone.Store(Clip(1, "Step", HighlightType.UserActionRequired, 101, "Riverside Rugby Club"));
            });
            var vm = (EditHighlightViewModel) (await Open<EditHighlight>(phone, 1)).BindingContext;
            var teamManager = ServiceLocator.Current.GetInstance<ITeamManager>();
            // Waits until team loading has stored the one Touch team for organisation 101 before a
            // second team is added beside it.
            await Phone.WaitUntil(() => teamManager.AllTeamsForSport(101, "Touch").Length == 1);
            // A second team the server lists by its external id only, as it lists "Social".
            ServiceLocator.Current.GetInstance<ITeamStore>().Add(new Team
            {
                OrganisationId = 101, Sport = "Touch", Grade = "Mixed", TeamName = "Social B", ExternalTeamId = 55004, SortOrder = 4
            });

            // Picking goes through the sport page and then the team page, each waiting for its
            // list to load.
            vm.SelectTeamCommand.Execute(null);
            var sports = (SelectSportViewModel) (await phone.WaitForPage<SelectSport>()).BindingContext;
            await Phone.WaitUntil(() => sports.Sports != null);
            sports.OnSportSelectedCommand.Execute("Touch");
            var teams = (SelectTeamViewModel) (await phone.WaitForPage<SelectTeam>()).BindingContext;
            await Phone.WaitUntil(() => teams.Teams != null);
            teams.OnTeamSelectedCommand.Execute(teams.Teams.SelectMany(g => g).Single(t => t.TeamName == "Social B"));
            // Social B is left as the only ticked team, although it has only an ExternalTeamId.
            Assert.Equal(new[] { "Social B" }, teams.Teams.SelectMany(g => g).Where(t => t.IsSelected).Select(t => t.TeamName));
            teams.OkCommand.Execute(null);

            await phone.WaitForPage<EditHighlight>();
            Assert.Equal("Social B", vm.Team);
        }

        [Fact]
        public async Task Save_UploadsOnlyForARealOrganisationOnline_AndExportsOnce()
        {
            await using var phone = await Phone.StartAsync(beforeLaunch: _ =>
            {
                Phone.Store(_organisations);
                var exported = Clip(1, "Offline save", HighlightType.UserActionRequired, 101, "Riverside Rugby Club");
                exported.WasSavedToGallery = true;
                Phone.Store(exported, Clip(2, "Not a club", HighlightType.UserActionRequired, 0, "Not sport related"));
            });
            var manager = ServiceLocator.Current.GetInstance<IHighlightManager>();
            var edit = await Open<EditHighlight>(phone, 1);
            // Offline, Save still makes highlight 1 kept but starts no upload.
            Connectivity.SetNetworkAccess(NetworkAccess.None);
            Phone.Tap(edit, "Save");
            await Phone.WaitUntil(() => manager.GetHighlight(1).Mode == HighlightType.Kept);
            Connectivity.SetNetworkAccess(NetworkAccess.Internet);

            // Back online, highlight 2 is saved, but its organisation id 0 means it is not
            // uploaded either.
            Phone.Tap(await Open<EditHighlight>(phone, 2), "Save");
            await Phone.WaitUntil(() => manager.GetHighlight(2).WasSavedToGallery);
            await phone.WaitForPage<OrganisationHighlights>();
            var gallery = Path.Combine(Phone.Documents, "sdcard", "DCIM", "SynoNo");
            // Only h2.mp4 is in the gallery, because highlight 1 was already marked
            // WasSavedToGallery and is not exported again.
            Assert.Equal(new[] { "h2.mp4" }, Directory.GetFiles(gallery).Select(Path.GetFileName));
            Assert.All(new[] { manager.GetHighlight(1), manager.GetHighlight(2) },
                h => Assert.True(h.Mode == HighlightType.Kept && h.UploadStartedOnUtc == null && h.CloudId == null));
            Assert.Empty(await History(phone));
        }

        [Fact]
        public async Task SavingAnUploadedOne_UpdatesTheServerCopy_DeleteAsksThenRemovesItFilesAndRow()
        {
            await using var phone = await Phone.StartAsync(beforeLaunch: _ =>
            {
                Phone.Store(_organisations);
                Phone.Store(Clip(1, "Gone", HighlightType.Kept, 101, "Riverside Rugby Club"));
            });
            var share = (ManageAndShareViewModel) (await Open<ManageAndShare>(phone, 1)).BindingContext;
            // Sharing uploads the highlight, which gives one server history entry for the later
            // save to update.
            share.ShareCommand.Execute(null);
            await Phone.WaitUntil(() => !share.IsSharing);
            Assert.Single(await History(phone));
            share.EditCommand.Execute(null);
            var edit = await phone.WaitForPage<EditHighlight>();
            ((EditHighlightViewModel) edit.BindingContext).Name = "Renamed";
            Phone.Tap(edit, "Save");
            await Phone.WaitUntil(() => phone.Shown is ManageAndShare && share.Name == "Renamed");
            // Saving the rename updates that same entry rather than adding another.
            Assert.Equal("Renamed", (await History(phone)).Single().GetProperty("Name").GetString());

            // Answering false to the confirmation keeps the highlight. With Answer back to null,
            // the second confirmation, from the edit page, lets the delete go ahead.
            phone.Answer = d => false;
            share.DeleteCommand.Execute(null);
            await Phone.WaitUntil(() => phone.Dialogs.Contains("Delete Highlight?: Are you sure you want to delete this highlight? It can not be recovered."));
            phone.Answer = null;
            share.EditCommand.Execute(null);
            Phone.Tap(await phone.WaitForPage<EditHighlight>(), "Delete");

            await phone.WaitForPage<OrganisationHighlights>();
            // Both deletes asked for confirmation; the second removed the row, the files in the
            // video folder and the server entry.
            Assert.Equal(2, phone.Dialogs.Count(d => d.StartsWith("Delete Highlight?")));
            Assert.Null(ServiceLocator.Current.GetInstance<IHighlightManager>().GetHighlight(1));
            Assert.Empty(Directory.GetFiles(Path.Combine(Phone.Documents, "HighlightVideo")));
            Assert.Empty(await History(phone));
        }

        [Fact]
        public async Task MissingFile_AlertsAndLeaves_LandscapeOpensTheFullScreenPlayer_BackOnAStillFrame()
        {
            await using var phone = await Phone.StartAsync(beforeLaunch: _ =>
            {
                Phone.Store(_organisations);
                Phone.Store(Clip(1, "Here", HighlightType.UserActionRequired), Clip(2, "Lost", HighlightType.UserActionRequired));
                // Highlight 2's video is removed so that opening it finds nothing to play.
                File.Delete(Path.Combine(Phone.Documents, "HighlightVideo", "h2.mp4"));
            });
            // Opening highlight 2 raises the missing-file alert and returns to the highlights
            // page.
            await Open<Page>(phone, 2);
            await Phone.WaitUntil(() => phone.Dialogs.Contains("File missing: Unable to play file as it is missing."));
            await phone.WaitForPage<OrganisationHighlights>();

            var edit = await Open<EditHighlight>(phone, 1);
            var vm = (EditHighlightViewModel) edit.BindingContext;
            await Phone.WaitUntil(() => vm.PlayerStatus == MediaPlayerStatus.Paused); // opened on a still frame
            // Landscape on the edit page opens the full-screen player with a file URL to highlight
            // 1's video; portrait brings back the edit page.
            DeviceDisplay.SetOrientation(DisplayOrientation.Landscape);
            var player = await phone.WaitForPage<FullScreenPlayer>();
            Assert.Equal("file://" + Path.Combine(Phone.Documents, "HighlightVideo", "h1.mp4"), ((ViewModels.Video.FullScreenPlayerViewModel) player.BindingContext).VideoPath);
            DeviceDisplay.SetOrientation(DisplayOrientation.Portrait);
            await phone.WaitForPage<EditHighlight>();
            await Phone.WaitUntil(() => vm.PlayerStatus == MediaPlayerStatus.Paused); // on a still frame again
            // After a seek on the shared media manager, the Time label on the edit page reflects
            // the player's position.
            await Plugin.MediaManager.CrossMediaManager.Current.Seek(System.TimeSpan.FromMilliseconds(4500));
            Assert.StartsWith("04:50", edit.FindByName<Label>("Time").Text);
        }
    }
}
