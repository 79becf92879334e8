/*
 * Follows recording from the highlights page. Turning the device to landscape opens the camera
 * page, and a click on its record button ends a recording that has already started. The new
 * highlight takes its organisation, team and tags from the last stored highlight. The camera is
 * then covered by another page and uncovered, and it must record again; turning back to portrait
 * returns to the highlights page. Each orientation change sets both the Android display rotation
 * and the Xamarin.Essentials orientation.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.Views;
using CommonServiceLocator;
using SynoNo.Core.Enums;
using SynoNo.Data.PersistenceModels;
using SynoNo.Data.Stores;
using SynoNo.Droid;
using SynoNo.Pages.Organisation;
using SynoNo.Pages.Video;
using Xamarin.Essentials;
using Xunit;
using FormsPlatform = Xamarin.Forms.Platform.Android.Platform;

namespace SynoNo.Tests.Jobs
{
    public class RecordTests
    {
        [Fact]
        public async Task Landscape_RecordsAHighlightLikeTheLastOne_AgainAfterBeingCovered_PortraitLeaves()
        {
            await using var phone = await Phone.StartAsync(beforeLaunch: _ =>
            {
                Phone.Store(new Organisation { Id = 101, Name = "Harbour City Rugby Club" });
                Phone.Store(new Highlight { Name = "Lineout", Mode = HighlightType.Kept, OrganisationId = 102, Organisation = "Northside Netball", TeamId = 7, TeamName = "Under 12s" });
                Phone.Store(new HighlightTag { HighlightId = 1, TagId = 3, TagName = "Try" });
                // A leftover temporary video that the app's first queue run removes; the test
                // waits for that removal before it rotates.
                PhoneParts.Put("TempVideo/old.mp4");
            });
            var highlights = await phone.WaitForPage<OrganisationHighlights>();
            await Phone.WaitUntil(() => !File.Exists(Phone.Documents + "/TempVideo/old.mp4")); // after its first queue run
            var display = ((Android.App.Activity) Xamarin.Forms.Forms.Context).WindowManager.DefaultDisplay;

            display.Rotation = SurfaceOrientation.Rotation90;
            DeviceDisplay.SetOrientation(DisplayOrientation.Landscape);
            var camera = await phone.WaitForPage<SynoNoera>();
            // A file appearing in TempVideo shows that recording has begun; the delay that follows
            // lets it run before the button click ends it.
            await Phone.WaitUntil(() => Directory.GetFiles(Phone.Documents + "/TempVideo").Any()); // recording
            await Task.Delay(1100);
            ((ViewGroup) FormsPlatform.GetRenderer(camera).View).FindViewById(Resource.Id.recordBtn).PerformClick();

            var store = ServiceLocator.Current.GetInstance<IHighlightStore>();
            // Waits until a second highlight exists and has finished processing, so its video and
            // thumbnail paths are ready to check.
            await Phone.WaitUntil(() => store.All().Count == 2 && !store.All().Last().IsProcessing);
            var made = store.All().Last();
            // The new highlight is named from the count and waits for user action. Its
            // organisation and team come from the stored highlight 1, and that highlight's tag Try
            // is copied to highlight 2.
            Assert.Equal(("Highlight 2", HighlightType.UserActionRequired), (made.Name, made.Mode));
            Assert.Equal((102, "Northside Netball", 7, "Under 12s"), (made.OrganisationId, made.Organisation, made.TeamId, made.TeamName));
            Assert.Equal("Try", ServiceLocator.Current.GetInstance<IHighlightTagStore>().Query(t => t.HighlightId == 2).Single().TagName);
            Assert.True(File.Exists(Path.Combine(Phone.Documents, made.AppRelativeVideoPath)));
            Assert.True(File.Exists(Path.Combine(Phone.Documents, made.AppRelativeThumbImagePath)));

            // Back on the camera after another page covered it, it records again.
            await camera.Navigation.PushAsync(new Xamarin.Forms.ContentPage());
            await camera.Navigation.PopAsync();
            await Task.Delay(1100);
            ((ViewGroup) FormsPlatform.GetRenderer(camera).View).FindViewById(Resource.Id.recordBtn).PerformClick();
            // After the cover and uncover, a third highlight must appear and finish processing.
            await Phone.WaitUntil(() => store.All().Count == 3 && !store.All().Last().IsProcessing);

            display.Rotation = SurfaceOrientation.Rotation0;
            DeviceDisplay.SetOrientation(DisplayOrientation.Portrait);
            await Phone.WaitUntil(() => phone.Shown == highlights);
        }
    }
}
