/*
 * Drives the camera page into the full-screen player and checks its controls against the shared
 * media player. Because CrossMediaManager.Current is one instance, the test sets its duration
 * before launch and Dispose sets it back to zero. Turning to landscape opens the camera. The
 * record button stops the recording, and the thumbnail that fades in opens the player.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.Views;
using Flex.Controls;
using Plugin.MediaManager;
using Plugin.MediaManager.Abstractions;
using SynoNo.Controls;
using SynoNo.Data.PersistenceModels;
using SynoNo.Droid;
using SynoNo.Pages.ManageHighlight;
using SynoNo.Pages.Organisation;
using SynoNo.Pages.Video;
using SynoNo.ViewModels.Video;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;
using FormsPlatform = Xamarin.Forms.Platform.Android.Platform;

namespace SynoNo.Tests.Jobs
{
    public class FullScreenPlayerTests : IDisposable
    {
        /// <summary>
        /// Cast to the implementation so the test can set Duration and read Position and Speed
        /// directly.
        /// </summary>
        private readonly MediaManagerImplementation _player = (MediaManagerImplementation) CrossMediaManager.Current;

        public void Dispose()
        {
            _player.Duration = TimeSpan.Zero;
        }

        [Fact]
        public async Task PlayerFromTheCamera_PlaysPausesSeeksSlowsAndClosesToEdit()
        {
            await using var phone = await Phone.StartAsync(beforeLaunch: _ =>
            {
                _player.Stop(); // a fresh phone's player: stopped, at the start, of a clip 10 s long
                _player.Duration = TimeSpan.FromSeconds(10);
                Phone.Store(new Organisation { Id = 101, Name = "Harbour City Rugby Club" });
                PhoneParts.Put("TempVideo/old.mp4");
            });
            await phone.WaitForPage<OrganisationHighlights>();
            await Phone.WaitUntil(() => !File.Exists(Phone.Documents + "/TempVideo/old.mp4")); // after its first queue run
            DeviceDisplay.SetOrientation(DisplayOrientation.Landscape);
            // Landscape opens the camera page, and its native view is reached through the Forms
            // renderer.
            var scene = (ViewGroup) FormsPlatform.GetRenderer(await phone.WaitForPage<SynoNoera>()).View;
            var thumb = scene.FindViewById(Resource.Id.videothumb);
            thumb.Alpha = 0; // as the layout starts it (android:alpha="0"), which the stand-in inflater leaves out
            await Phone.WaitUntil(() => Directory.GetFiles(Phone.Documents + "/TempVideo").Any()); // recording
            // Lets the recording run past one second before it is stopped.
            await Task.Delay(1100);
            scene.FindViewById(Resource.Id.recordBtn).PerformClick();
            // The thumbnail turning fully opaque marks the recording as ready to open.
            await Phone.WaitUntil(() => thumb.Alpha == 1);
            thumb.PerformClick();

            var page = await phone.WaitForPage<FullScreenPlayer>();
            var vm = (FullScreenPlayerViewModel) page.BindingContext;
            await Phone.WaitUntil(() => vm.PlayerStatus == MediaPlayerStatus.Paused);
            await Phone.WaitUntil(() => page.Navigation.NavigationStack.Count == 2); // the camera left below it
            // The video surface is the FlexButton without text. Each click toggles between playing
            // and paused.
            var video = (IButtonController) Phone.Find<FlexButton>(page).First(b => b.Text == null);
            video.SendClicked();
            Assert.Equal(MediaPlayerStatus.Playing, vm.PlayerStatus);
            video.SendClicked();
            Assert.Equal(MediaPlayerStatus.Paused, vm.PlayerStatus);
            await Phone.WaitUntil(() => page.FindByName<Label>("PlayOrPause").Opacity <= 0.1); // the glyph fades on pause
            video.SendClicked();
            Assert.Equal(MediaPlayerStatus.Playing, vm.PlayerStatus);
            video.SendClicked();

            var slider = Phone.Find<BetterSlider>(page).Single();
            var bar = ((ViewGroup) FormsPlatform.GetRenderer(slider).View).GetChildAt(0);
            // A touch down on the native bar marks a drag, so the value set during it becomes a
            // seek on release: 0.5 of the 10 s clip gives 5 s.
            bar.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, 5, 5, MetaKeyStates.None));
            slider.Value = 0.5;
            bar.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Up, 5, 5, MetaKeyStates.None));
            // This value is set after release, so it does not move the player, which stays at 5 s.
            slider.Value = 0.2;
            Assert.Equal(TimeSpan.FromSeconds(5), _player.Position);
            await _player.Seek(TimeSpan.FromMilliseconds(4500));
            Assert.Equal("04:50 / 10:00", page.FindByName<Label>("Time").Text);

            vm.ChangeSpeedCommand.Execute(null);
            // Changing speed turns on slow motion in both the view model and the player, and hides
            // StepBack.
            Assert.Equal((true, PlaySpeed.SlowMotion), (vm.IsSloMo, _player.Speed));
            Assert.False(Phone.Find<Label>(page).Single(l => l.StyleId == "StepBack").IsVisible);

            // Tapping the label with this text leads to the edit page. The stack is again two
            // pages deep.
            Phone.Tap(page, "\uf00d");
            await phone.WaitForPage<EditHighlight>();
            Assert.Equal(2, phone.Shown.Navigation.NavigationStack.Count);
        }
    }
}
