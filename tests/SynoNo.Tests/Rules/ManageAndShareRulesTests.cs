/*
 * Drives the manage-and-share page, opened on highlight 1, through its share and play commands,
 * using helpers imported from EditHighlightTests. The share test steps through three highlights:
 * one shared with no network, one whose upload has just started, and one that already has a cloud
 * id, whose first share throws and second share succeeds. Share.LastRequest and the dialog list
 * show what reached the share sheet. The play test checks that the play command and turning to
 * landscape both open the full-screen player on the highlight chosen from a tile, and that only
 * the first allows closing.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using SynoNo.Core;
using SynoNo.Core.Enums;
using SynoNo.Data.PersistenceModels;
using SynoNo.Pages.ManageHighlight;
using SynoNo.Pages.Video;
using SynoNo.ViewModels.ManageHighlight;
using SynoNo.ViewModels.Video;
using Xamarin.Essentials;
using Xunit;
using static SynoNo.Tests.Jobs.EditHighlightTests;

namespace SynoNo.Tests.Rules
{
    public class ManageAndShareRulesTests
    {
        [Fact]
        public async Task Share_AlertsOfflineInProgressAndAFailedShare_AndSharesAnUploadedLinkWithoutUploadingAgain()
        {
            await using var phone = await Phone.StartAsync(beforeLaunch: _ =>
            {
                Phone.Store(new Organisation { Id = 101, Name = "Riverside Rugby Club" });
                var uploading = Clip(2, "Uploading", HighlightType.Kept, 101, "Riverside Rugby Club");
                // A start time of now means IsUploadInProgress is true, so sharing it must wait.
                uploading.UploadStartedOnUtc = DateTime.UtcNow;
                var uploaded = Clip(3, "Uploaded", HighlightType.Kept, 101, "Riverside Rugby Club");
                // CloudId 77 marks this highlight as uploaded, and the shared link is built from
                // this id.
                uploaded.CloudId = 77;
                Phone.Store(Clip(1, "Offline", HighlightType.Kept, 101, "Riverside Rugby Club"), uploading, uploaded);
            });
            var page = await Open<ManageAndShare>(phone, 1);
            var vm = (ManageAndShareViewModel) page.BindingContext;
            // This reference proves later that the first two shares sent nothing to the share
            // sheet.
            var before = Share.LastRequest;

            // The network is cut only for the offline highlight and restored before the next
            // share, so the second alert comes from the upload state alone.
            Connectivity.SetNetworkAccess(NetworkAccess.None);
            vm.ShareCommand.Execute(null);
            await Phone.WaitUntil(() => !vm.IsSharing);
            Connectivity.SetNetworkAccess(NetworkAccess.Internet);
            // Tapping a tile switches the page's current highlight, which the wait below confirms.
            TapTile(page, vm.Highlights.Single(h => h.Id == 2));
            await Phone.WaitUntil(() => vm.HighlightId == 2);
            vm.ShareCommand.Execute(null);
            await Phone.WaitUntil(() => !vm.IsSharing);
            Assert.Same(before, Share.LastRequest);
            // The last two dialogs are the offline alert and then the upload-in-progress alert, in
            // that order.
            Assert.Equal(new[]
            {
                "Offline: You must have an active internet connection to upload this clip for sharing.",
                "Upload in progress: The video is uploading..."
            }, phone.Dialogs.Skip(phone.Dialogs.Count - 2));

            TapTile(page, vm.Highlights.Single(h => h.Id == 3));
            await Phone.WaitUntil(() => vm.HighlightId == 3);
            // NextError makes the next share throw, and its message appears as an Error dialog.
            Share.NextError = new InvalidOperationException("No share sheet");
            vm.ShareCommand.Execute(null);
            await Phone.WaitUntil(() => phone.Dialogs.Contains("Error: No share sheet") && !vm.IsSharing);
            // The second share has no error armed and shares the link.
            vm.ShareCommand.Execute(null);
            await Phone.WaitUntil(() => !vm.IsSharing);
            // The link is AppSettings.ShareFormat filled with CloudId 77, sent as a text request
            // with a URI.
            Assert.Equal(string.Format(AppSettings.ShareFormat, 77), Assert.IsType<ShareTextRequest>(Share.LastRequest).Uri);
            // Empty server history shows that sharing an uploaded highlight did not upload it
            // again.
            Assert.Empty(await History(phone));
        }

        [Fact]
        public async Task ThePictureAndLandscape_PlayTheShownHighlightFullScreen()
        {
            await using var phone = await Phone.StartAsync(beforeLaunch: _ =>
            {
                Phone.Store(new Organisation { Id = 101, Name = "Riverside Rugby Club" });
                Phone.Store(Clip(1, "Kept", HighlightType.Kept, 101, "Riverside Rugby Club"),
                    Clip(2, "Chosen", HighlightType.Kept, 101, "Riverside Rugby Club"));
            });
            var page = await Open<ManageAndShare>(phone, 1);
            var vm = (ManageAndShareViewModel) page.BindingContext;
            // With highlight 1 open, the tile list holds only the other highlight.
            TapTile(page, vm.Highlights.Single());
            await Phone.WaitUntil(() => vm.Name == "Chosen");
            // This is the file URI expected for highlight 2's video under HighlightVideo.
            var video = "file://" + Path.Combine(Phone.Documents, "HighlightVideo", "h2.mp4");

            vm.PlayVideoCommand.Execute(null);
            var player = (FullScreenPlayerViewModel) (await phone.WaitForPage<FullScreenPlayer>()).BindingContext;
            // When the command opens the player, the player can be closed.
            Assert.Equal((video, true), (player.VideoPath, player.CanClose));
            player.CloseCommand.Execute(null);
            await phone.WaitForPage<ManageAndShare>();
            // Closing returns to the page still on highlight 2 rather than the one it opened with.
            Assert.Equal((2, "Chosen"), (vm.HighlightId, vm.Name)); // back on the chosen highlight

            DeviceDisplay.SetOrientation(DisplayOrientation.Landscape);
            player = (FullScreenPlayerViewModel) (await phone.WaitForPage<FullScreenPlayer>()).BindingContext;
            // When landscape opens the player, the player cannot be closed, and turning upright
            // again leaves it.
            Assert.Equal((video, false), (player.VideoPath, player.CanClose));
            DeviceDisplay.SetOrientation(DisplayOrientation.Portrait);
            await phone.WaitForPage<ManageAndShare>();
        }
    }
}
