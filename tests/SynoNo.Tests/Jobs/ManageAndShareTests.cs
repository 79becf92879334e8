/*
 * Drives the manage-and-share page end to end on a started phone. A highlight with a real
 * organisation is uploaded and shared as a link built from its cloud id. One whose organisation id
 * is 0 is shared as its local video file and adds nothing to the server history. The page opens on
 * highlight 1, its tiles list other kept highlights, and tapping a tile switches the same view
 * model to that highlight. Clip, Open, TapTile and History come from EditHighlightTests through
 * the static import.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CommonServiceLocator;
using SynoNo.Core;
using SynoNo.Core.Enums;
using SynoNo.Data.Managers;
using SynoNo.Data.PersistenceModels;
using SynoNo.Pages.ManageHighlight;
using SynoNo.ViewModels.ManageHighlight;
using Xamarin.Essentials;
using Xunit;
using static SynoNo.Tests.Jobs.EditHighlightTests;

namespace SynoNo.Tests.Jobs
{
    public class ManageAndShareTests
    {
        [Fact]
        public async Task ManageAndShare_SharesTheUploadedLink_OrTheFileWithoutARealOrganisation()
        {
            await using var phone = await Phone.StartAsync(beforeLaunch: _ =>
            {
                var tryTime = Clip(1, "Try time", HighlightType.Kept, 101, "Riverside Rugby Club");
                tryTime.TagsCsv = "Try,Tackle";
                Phone.Store(new Organisation { Id = 101, Name = "Riverside Rugby Club" });
                Phone.Store(tryTime,
                    Clip(2, "Backyard", HighlightType.Kept, 0, "Not sport related"),
                    Clip(3, "Unsaved", HighlightType.UserActionRequired));
            });
            var page = await Open<ManageAndShare>(phone, 1);
            var vm = (ManageAndShareViewModel) page.BindingContext;
            Assert.Equal(("Try time", "Riverside Rugby Club", "Try,Tackle"), (vm.Name, vm.Organisation, vm.Tags));
            // Highlight 3 is stored but not listed; it is the only one still needing user action.
            Assert.Equal(new[] { 2 }, vm.Highlights.Select(h => h.Id));

            vm.ShareCommand.Execute(null);
            var manager = ServiceLocator.Current.GetInstance<IHighlightManager>();
            // Sharing runs in the background, so the test waits for IsSharing to turn false before
            // reading the cloud id the upload stored.
            await Phone.WaitUntil(() => !vm.IsSharing);
            var cloudId = manager.GetHighlight(1).CloudId;
            // The server history holds exactly one entry, and its HighlightId is the cloud id the
            // manager now has for highlight 1.
            Assert.Equal(cloudId, (await History(phone)).Single().GetProperty("HighlightId").GetInt32());
            var link = Assert.IsType<ShareTextRequest>(Share.LastRequest);
            Assert.Equal(string.Format(AppSettings.ShareFormat, cloudId), link.Uri);

            TapTile(page, vm.Highlights.Single());
            await Phone.WaitUntil(() => vm.Name == "Backyard");
            Assert.Equal(new[] { 1 }, vm.Highlights.Select(h => h.Id));
            vm.ShareCommand.Execute(null);
            // The second share waits for a file request rather than a text one, and the history
            // check that follows shows it uploaded nothing.
            await Phone.WaitUntil(() => Share.LastRequest is ShareFileRequest);
            Assert.Equal(Path.Combine(Phone.Documents, "HighlightVideo", "h2.mp4"), ((ShareFileRequest) Share.LastRequest).File.FullPath);
            Assert.Single(await History(phone));
        }
    }
}
