/*
 * Checks three ways out of the full-screen player, using one organisation and one kept highlight
 * whose video file exists. Each player is pushed through the same navigation service on top of the
 * organisation highlights page. The test waits for that page, or for the next page, before it
 * pushes again, so the stack is back to a single page between parts. The parts cover turning to
 * landscape and back upright, a video path that points at no file, and the close control with the
 * OpenSynoNoera action.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using CommonServiceLocator;
using Plugin.MediaManager.Forms;
using SynoNo.Core.Enums;
using SynoNo.Data.PersistenceModels;
using SynoNo.Pages.Organisation;
using SynoNo.Pages.Video;
using SynoNo.Services;
using SynoNo.Tests.Jobs;
using Xamarin.Essentials;
using Xunit;

namespace SynoNo.Tests.Rules
{
    /// <summary>
    /// Where closing the full-screen player leads, and what turning the phone upright closes.
    /// </summary>
    public class FullScreenPlayerRulesTests
    {
        [Fact]
        public async Task Close_FollowsTheAction_PortraitClosesWithoutEdit_MissingFileLeaves()
        {
            await using var phone = await Phone.StartAsync(beforeLaunch: _ =>
            {
                PhoneParts.Put("HighlightVideo/kept.mp4");
                Phone.Store(new Organisation { Id = 101, Name = "Harbour City Rugby Club" });
                Phone.Store(new Highlight { Name = "Try", Mode = HighlightType.Kept, AppRelativeVideoPath = "HighlightVideo/kept.mp4" });
            });
            // The highlights page is kept so that its navigation stack can be counted after the
            // later parts.
            var highlights = await phone.WaitForPage<OrganisationHighlights>();
            var navigation = ServiceLocator.Current.GetInstance<INavigationService>();
            // This is an absolute path under the documents folder; the same path with a suffix is
            // used later for a file that was never put.
            var video = Phone.Documents + "/HighlightVideo/kept.mp4";

            // The action is OpenEditHighlight, yet turning upright below returns straight to the
            // highlights page.
            await navigation.PushAsync(new FullScreenPlayer(video, 1, VideoPlayerCloseAction.OpenEditHighlight));
            var player = await phone.WaitForPage<FullScreenPlayer>();
            DeviceDisplay.SetOrientation(DisplayOrientation.Landscape);
            // A HeightRequest of -1 is Xamarin.Forms' unset value, so in landscape the video view
            // has no fixed height.
            Assert.Equal(-1, Phone.Find<VideoView>(player).Single().HeightRequest);
            DeviceDisplay.SetOrientation(DisplayOrientation.Portrait);
            await phone.WaitForPage<OrganisationHighlights>();

            // Nothing exists at the ".gone" path, so the player cannot play it.
            await navigation.PushAsync(new FullScreenPlayer(video + ".gone", 1, VideoPlayerCloseAction.Pop));
            // The player alerts about the missing file before it leaves, even though its close
            // action is only Pop.
            await Phone.WaitUntil(() => phone.Dialogs.Contains("File missing: Unable to play file as it is missing."));
            await phone.WaitForPage<OrganisationHighlights>();
            // Only the highlights page is left, so the failed player removed itself and pushed
            // nothing.
            Assert.Single(highlights.Navigation.NavigationStack);

            await navigation.PushAsync(new FullScreenPlayer(video, 1, VideoPlayerCloseAction.OpenSynoNoera));
            // Tapping the player's element with this text closes it, and the OpenSynoNoera action
            // decides the next page.
            Phone.Tap(await phone.WaitForPage<FullScreenPlayer>(), "\uf00d");
            await phone.WaitForPage<SynoNoera>();
            // The count is two, the highlights page and SynoNoera, so the player was removed from
            // the stack.
            Assert.Equal(2, highlights.Navigation.NavigationStack.Count);
        }
    }
}
