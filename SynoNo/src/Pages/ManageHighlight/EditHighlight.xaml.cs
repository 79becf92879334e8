/*
 * A Xamarin.Forms page for one highlight: it plays the highlight's video clip and lets the user
 * seek, play, pause and add tags. OnAppearing checks that the file exists and then calls
 * SetupVideo, which starts the shared media player and subscribes the player's events.
 * OnDisappearing stops the player and removes those same handlers, so the page must not keep
 * reacting to a player that other pages also use. A drag flag shared by the slider handlers and
 * the position handler keeps the slider under the user's finger from being overwritten. Turning
 * the device to landscape hands playback to the view model's full-screen player.
 */
using System;
using System.Linq;
using SynoNo.ViewModels.ManageHighlight;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.MediaManager;
using Plugin.MediaManager.Abstractions.EventArguments;
using Plugin.MediaManager.Abstractions;
using Plugin.MediaManager.Abstractions.Enums;
using Plugin.MediaManager.Abstractions.Implementations;
using CommonServiceLocator;
using SynoNo.Services;
using SynoNo.Abstractions;
using SynoNo.Extensions;
using SynoNo.Data.PersistenceModels;
using Plugin.MediaManager.Forms;
using System.Timers;
using Device = Xamarin.Forms.Device;
using Xamarin.Essentials;

namespace SynoNo.Pages.ManageHighlight
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EditHighlight : ContentPage, IRotate
    {
        private DeviceDisplayService _deviceDisplayService;
        /// <summary>
        /// True only between the slider's touch-down and touch-up events; while set, position
        /// updates from the player are ignored and slider moves seek instead.
        /// </summary>
        private bool _isSliding;
        private EditHighlightViewModel _vm;
        /// <summary>
        /// False until the first Playing status after loading, which is paused at once so the clip
        /// opens paused instead of running.
        /// </summary>
        private bool _isVideoLoaded;

        public EditHighlight(Highlight highlight)
		{
            InitializeComponent();
            Init(highlight);
        }

        public EditHighlight(int id)
        {
            InitializeComponent();
            this.SetBackButtonTitle("");
            // If no stored highlight has this id, FirstOrDefault yields null and that null is
            // handed to Init.
            var highlight = CommonServiceLocator.ServiceLocator.Current.GetInstance<Data.Stores.IHighlightStore>().FirstOrDefault(x => x.Id == id);
            Init(highlight);
        }

        private IMediaManager MediaManager
        {
            get
            {
                return CrossMediaManager.Current;
            }
        }

        /// <summary>
        /// All orientations are allowed so that turning to landscape can raise the metrics event
        /// that opens full-screen playback.
        /// </summary>
        public Orientation SupportedOrientation => Orientation.All;
        public void Init(Highlight highlight)
        {
            this.SetBackButtonTitle("");
            _vm = CommonServiceLocator.ServiceLocator.Current.GetInstance<EditHighlightViewModel>();
            _vm.Highlight = highlight;
            _vm.TaggingShown += VmOnTaggingShown;
            BindingContext = _vm;
            _deviceDisplayService = CommonServiceLocator.ServiceLocator.Current.GetInstance<DeviceDisplayService>();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            _vm.InitCommand.Execute(null);
            _deviceDisplayService.SubscribeScreenMetricsChanged(DeviceDisplayOnScreenMetricsChanged);

            // The missing-file check runs before SetupVideo, so no player handlers are subscribed
            // when the page pops.
            if (!_vm.FileExists())
            {
                await DisplayAlert("File missing", "Unable to play file as it is missing.", "OK");
                await _vm.Pop();
                return;
            }

            SetupVideo();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            CrossMediaManager.Current.Stop();
            // The next appearance loads the clip again, which must again stop on a still frame.
            _isVideoLoaded = false;
            CrossMediaManager.Current.StatusChanged -= CurrentOnStatusChanged;
            CrossMediaManager.Current.PlayingChanged -= CurrentOnPlayingChanged;
            CrossMediaManager.Current.MediaFinished -= CurrentOnMediaFinished;
            CrossMediaManager.Current.MediaFailed -= CurrentOnMediaFailed;
            _deviceDisplayService.UnSubscribeScreenMetricsChanged(DeviceDisplayOnScreenMetricsChanged);
        }

        private void CurrentOnMediaFinished(object sender, MediaFinishedEventArgs e)
        {
            // Progress 1 with position equal to duration fills the slider and shows the full
            // length before any rewind.
            UpdateTimeDisplay(1, CrossMediaManager.Current.Duration, CrossMediaManager.Current.Duration);

            // The player is shared, so only a finished file whose URL is this page's video rewinds
            // here.
            if (e.File != null && e.File.Url == _vm.VideoPath)
            {
                MediaManager.Pause();
                MediaManager.Seek(TimeSpan.Zero);
                // The handler is called directly with progress 0 so the slider and time text reset
                // to the start without waiting for a player event.
                CurrentOnPlayingChanged(this, new PlayingChangedEventArgs(0, TimeSpan.Zero, MediaManager.Duration));
            }
        }

        private void CurrentOnPlayingChanged(object sender, PlayingChangedEventArgs e)
        {
            // While the user drags, the player's own position reports would pull the slider back
            // under the finger.
            if (_isSliding) return;
            
            // Player events may arrive off the UI thread, so the controls are updated on the main
            // thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                var position = e.Position;
                if (DeviceInfo.Platform == DevicePlatform.Android)
                {
                    // On Android only, positions of .93 s or more past a whole second are rounded
                    // up to the next whole second, e.g. 4.95 s shows as 5 s.
                    if (position.Milliseconds >= 930)
                        position = TimeSpan.FromSeconds(Math.Ceiling(position.TotalSeconds));
                }

                UpdateTimeDisplay(e.Progress, e.Duration, position);
            });
        }

        private void CurrentOnStatusChanged(object sender, StatusChangedEventArgs e)
        {
            _vm.PlayerStatus = e.Status;

            // Play in SetupVideo is how the clip is loaded; its first Playing status is turned
            // into a pause, and later statuses pass through.
            if (!_isVideoLoaded && e.Status == MediaPlayerStatus.Playing)
            {
                _isVideoLoaded = true;
                CrossMediaManager.Current.Pause();
            }
        }

        private async void DeviceDisplayOnScreenMetricsChanged(object sender, DisplayInfoChangedEventArgs e)
        {
            if (e.DisplayInfo.Orientation == DisplayOrientation.Landscape)
            {
                await _vm.PlayVideoFullScreenAsync();
            }
        }

        void SetupVideo()
        {
            // Handlers are subscribed after Play, and OnDisappearing removes each one again.
            MediaManager.Play(new MediaFile(_vm.VideoPath, MediaFileType.Video));
            CrossMediaManager.Current.StatusChanged += CurrentOnStatusChanged;
            CrossMediaManager.Current.PlayingChanged += CurrentOnPlayingChanged;
            CrossMediaManager.Current.MediaFinished += CurrentOnMediaFinished;
            CrossMediaManager.Current.MediaFailed += CurrentOnMediaFailed;
            // Progress is the position as a fraction of the duration, e.g. 3 s of 12 s gives 0.25;
            // with a zero duration this double division gives NaN rather than throwing.
            var progress = CrossMediaManager.Current.Position.TotalSeconds / CrossMediaManager.Current.Duration.TotalSeconds;
            UpdateTimeDisplay(progress, CrossMediaManager.Current.Duration, CrossMediaManager.Current.Position);
        }

        private void CurrentOnMediaFailed(object sender, MediaFailedEventArgs e)
        {
           
        }
        
        private void Slider_OnTouchDown(object sender, EventArgs e)
        {
            _isSliding = true;
        }

        private void Slider_OnTouchUp(object sender, EventArgs e)
        {
            _isSliding = false;
        }

        private async void Slider_OnValueChanged(object sender, ValueChangedEventArgs e)
        {
            if (!_isSliding) return;
            
            // The slider value is a fraction of the clip, e.g. 0.25 of a 20 s clip gives 5000 ms,
            // so the seek goes to 5 s.
            var newValue = CrossMediaManager.Current.Duration.TotalMilliseconds * e.NewValue;
            var postion = TimeSpan.FromMilliseconds(newValue);
            await CrossMediaManager.Current.Seek(postion);
            UpdateTimeDisplay(e.NewValue, CrossMediaManager.Current.Duration, postion);
        }

        private void TagSearch_OnQuerySubmitted(object sender, dotMorten.Xamarin.Forms.AutoSuggestBoxQuerySubmittedEventArgs e)
        {
            // Only a suggestion picked from the list adds a tag; free text submitted on its own is
            // ignored.
            if (e.ChosenSuggestion != null)
            {
                var autoBox = (dotMorten.Xamarin.Forms.AutoSuggestBox)sender;
                if (e.ChosenSuggestion is Data.PersistenceModels.Tag suggestion)
                {
                    _vm.AddTag(suggestion.Id, suggestion.Name);
                    // Clearing the box is a programmatic change, so the text-changed handler does
                    // not start a search for it.
                    autoBox.Text = "";
                }
            }
        }

        private async void TagSearch_OnTextChanged(object sender, dotMorten.Xamarin.Forms.AutoSuggestBoxTextChangedEventArgs e)
        {
            // Only typing by the user starts a search, not text set from code.
            if (e.Reason == dotMorten.Xamarin.Forms.AutoSuggestionBoxTextChangeReason.UserInput)
            {
                var autoBox = (dotMorten.Xamarin.Forms.AutoSuggestBox)sender;
                await _vm.SearchTagsAsync(autoBox.Text);
            }
        }

        void UpdateTimeDisplay(double progress, TimeSpan duration, TimeSpan position)
        {
            Slider.Value = progress;
            // Only seconds and hundredths are shown, e.g. 4.5 s shows as 04:50.
            Time.Text = string.Format("{0:ss\\:ff} / {1:ss\\:ff}", position, duration);
        }

        private void Video_OnClicked(object sender, EventArgs e)
        {
            // A faded play/pause button is brought back and playback paused, so the first tap on a
            // faded control only shows it.
            if (PlayOrPause.Opacity <= .1)
            {
                PlayOrPause.Opacity = 1;
                MediaManager.PlaybackController.Pause();
                return;
            }

            if (_vm.PlayerStatus != MediaPlayerStatus.Playing)
            {
                MediaManager.PlaybackController.Play();
                // Three seconds after playback starts, the button fades over 2 ms; returning false
                // runs the timer once.
                Device.StartTimer(TimeSpan.FromSeconds(3), () =>
                {
                    PlayOrPause.FadeTo(0, 2, Easing.BounceOut);
                    return false;
                });
                return;
            }

            MediaManager.PlaybackController.Pause();
        }

        private async void VmOnTaggingShown(object sender, EventArgs e)
        {
            // The short delay lets the tagging view appear before focus is requested.
            await System.Threading.Tasks.Task.Delay(200);

            Device.BeginInvokeOnMainThread(() =>
            {
                // Unfocus comes before Focus so the focus request is made again even when the box
                // already has focus.
                TagSearch.Unfocus();
                TagSearch.Focus();
            });
        }
    }
}
