/*
 * Plays one video full screen. The constructor fills a view model from the service locator with
 * the path, highlight id, close action and close flag, then sizes the video view for the platform.
 * On appearing, the page hooks the shared media player's status, progress and finished events,
 * starts the file, and subscribes to screen metric and view model state changes. On disappearing,
 * it pauses and removes those same five handlers, so the two methods must stay paired. Progress
 * events and slider drags both feed UpdateTimeDisplay, and _isSliding keeps them from writing over
 * each other.
 */
using System;
using CommonServiceLocator;
using SynoNo.Abstractions;
using SynoNo.Core;
using SynoNo.Core.EventArgs.SynoNoera;
using SynoNo.Core.Extensions;
using SynoNo.Services;
using SynoNo.ViewModels.Video;
using Plugin.MediaManager;
using Plugin.MediaManager.Abstractions;
using Plugin.MediaManager.Abstractions.EventArguments;
using Plugin.MediaManager.Abstractions.Implementations;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SynoNo.Extensions;
using SynoNo.Core.Enums;

namespace SynoNo.Pages.Video
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FullScreenPlayer : ContentPage, IRotate
    {
        readonly FullScreenPlayerViewModel _vm;
        readonly DeviceDisplayService _deviceDisplayService;
        /// <summary>
        /// Set on slider touch-down and cleared on touch-up. While it is true, progress events skip
        /// the display update, only then do slider value changes seek, and the fade timer keeps
        /// waiting.
        /// </summary>
        bool _isSliding;
        /// <summary>
        /// Set the first time the player reports Playing, and that same event pauses playback. So
        /// the video starts and stops once on opening instead of running on. Nothing shown resets
        /// it, so this happens once per page instance.
        /// </summary>
        bool _isVideoLoaded;

        public FullScreenPlayer(string videoPath, int highlightId, Core.Enums.VideoPlayerCloseAction closeAction, bool canClose = true)
        {
            InitializeComponent();

            this.SetHasNavigationBar(false);

            // Sent before the view model is set up. Receivers get this page through IRotate, whose
            // SupportedOrientation is All.
            MessagingCenter.Send<IRotate>(this, MessagingKeys.ChangeRotation);
            _vm = ServiceLocator.Current.GetInstance<FullScreenPlayerViewModel>();
            // This string is what SetupVideo plays and what CurrentOnMediaFinished compares
            // against the finished file's Url, so both must see the same value.
            _vm.VideoPath = videoPath.ToLocalIfNeeded();
            _vm.OnCloseAction = closeAction;
            _vm.HighlightId = highlightId;
            _vm.CanClose = canClose;
            BindingContext = _vm;

            _deviceDisplayService = ServiceLocator.Current.GetInstance<DeviceDisplayService>();

            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                if (DeviceDisplay.MainDisplayInfo.Orientation == DisplayOrientation.Portrait)
                {
                    // Width in device-independent units times 9/16 gives a 16:9 box. For example,
                    // 1080 px at density 3 gives 360 × 0.5625 = 202.5.
                    videoView.HeightRequest = (DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density) * 0.5625;
                }
            }                
            else
            {
                videoView.HorizontalOptions = LayoutOptions.FillAndExpand;
                videoView.VerticalOptions = LayoutOptions.FillAndExpand;
            }


        }

        public Orientation SupportedOrientation { get; } = Orientation.All;

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            SetupVideo();

            _deviceDisplayService.SubscribeScreenMetricsChanged(DeviceDisplayOnScreenMetricsChanged);

            _vm.VideoStateChanged += VmOnVideoStateChanged;

            // The check runs after SetupVideo has already started playback and hooked the events.
            // A missing file shows an alert and then pops.
            if (!_vm.FileExists())
            {
                await DisplayAlert("File missing", "Unable to play file as it is missing.", "OK");

                await _vm.Pop();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            _vm.Pause();

            // These handlers sit on the shared CrossMediaManager.Current. If they stayed attached,
            // they would keep calling into this page, and a later OnAppearing would add them a
            // second time.
            CrossMediaManager.Current.StatusChanged -= CurrentOnStatusChanged;
            CrossMediaManager.Current.PlayingChanged -= CurrentOnPlayingChanged;
            CrossMediaManager.Current.MediaFinished -= CurrentOnMediaFinished;

            _deviceDisplayService.UnSubscribeScreenMetricsChanged(DeviceDisplayOnScreenMetricsChanged);

            _vm.VideoStateChanged -= VmOnVideoStateChanged;
        }

        private void CurrentOnMediaFinished(object sender, MediaFinishedEventArgs e)
        {
            try
            {
                // Progress 1 with position equal to duration leaves the slider at its end and the
                // label showing the full length.
                UpdateTimeDisplay(1, CrossMediaManager.Current.Duration, CrossMediaManager.Current.Duration);

                // Finished events for any other file leave this page alone. Only this page's video
                // is paused and sent back to the start.
                if (e.File.Url == _vm.VideoPath)
                {
                    _vm.Pause();
                    _vm.SeekToStart();
                }
            }
            catch (Exception)
            {
            }
        }

        private void CurrentOnPlayingChanged(object sender, PlayingChangedEventArgs e)
        {
            if (_isSliding) return;

            // Label and slider are UI elements, so the update is marshalled to the main thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                var position = e.Position;

                // On Android, a position whose millisecond part is 930 or more is rounded up to the
                // next whole second, dropping the milliseconds. For example, 4.95 s shows as 5 s.
                if (DeviceInfo.Platform == DevicePlatform.Android && position.Milliseconds >= 930)
                {
                    position = TimeSpan.FromSeconds(Math.Ceiling(position.TotalSeconds));
                }

                UpdateTimeDisplay(e.Progress, e.Duration, position);
            });

        }

        private void CurrentOnStatusChanged(object sender, StatusChangedEventArgs e)
        {
            // Every status is copied to the view model. Video_OnClicked reads it to choose between
            // play and pause.
            _vm.PlayerStatus = e.Status;

            if (!_isVideoLoaded && e.Status == MediaPlayerStatus.Playing)
            {
                _isVideoLoaded = true;
                CrossMediaManager.Current.Pause();
            }
        }

        private void DeviceDisplayOnScreenMetricsChanged(object sender, DisplayInfoChangedEventArgs e)
        {
            // Turning upright closes the player. A pending OpenEditHighlight close is changed to a
            // plain Pop first, so rotating never opens Edit.
            if (e.DisplayInfo.Orientation == DisplayOrientation.Portrait)
            {
                if (_vm.OnCloseAction == VideoPlayerCloseAction.OpenEditHighlight)
                {
                    _vm.OnCloseAction = VideoPlayerCloseAction.Pop;
                }
                _vm.CloseCommand.Execute(null);
                return;
            }

            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                // -1 clears the portrait height set in the constructor, letting the view size
                // itself to the landscape layout.
                videoView.HeightRequest = -1;
                videoView.WidthRequest = -1;
                
            }

        }

        private void HidePlayerControls()
        {
            // Runs when the view model reports Stopped or Paused.
            PlayOrPause.FadeTo(0.0, 250, Easing.BounceOut);
        }

        private void SetupVideo()
        {
            CrossMediaManager.Current.StatusChanged += CurrentOnStatusChanged;
            CrossMediaManager.Current.PlayingChanged += CurrentOnPlayingChanged;
            CrossMediaManager.Current.MediaFinished += CurrentOnMediaFinished;
            CrossMediaManager.Current.Play(new MediaFile(_vm.VideoPath, Plugin.MediaManager.Abstractions.Enums.MediaFileType.Video));

            // The value is a 0–1 fraction. For example, 30 s into a 120 s video gives 0.25.
            var progress = CrossMediaManager.Current.Position.TotalSeconds / CrossMediaManager.Current.Duration.TotalSeconds;
            UpdateTimeDisplay(progress, CrossMediaManager.Current.Duration, CrossMediaManager.Current.Position);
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

            // The slider value is read as a fraction of the duration. For example, 0.25 of 120 s
            // gives 30000 ms.
            var newMilliSecondsPosition = CrossMediaManager.Current.Duration.TotalMilliseconds * e.NewValue;    
            var newPosition = TimeSpan.FromMilliseconds(newMilliSecondsPosition);
            await CrossMediaManager.Current.Seek(newPosition);

            // Passing false stops the slider's value from being written back while the user is
            // dragging it.
            UpdateTimeDisplay(e.NewValue, CrossMediaManager.Current.Duration, newPosition, false);
        }

        private void UpdateTimeDisplay(double progress, TimeSpan duration, TimeSpan position, bool updateSliderValue = true)
        {
            if (updateSliderValue)
            {
                Slider.Value = progress;
            }

            // Only seconds and hundredths are shown, so minutes are dropped. For example, 65.5 s
            // shows as 05:50.
            Time.Text = string.Format("{0:ss\\:ff} / {1:ss\\:ff}", position, duration);
        }

        private void Video_OnClicked(object sender, EventArgs e)
        {
            // A faded-out control on a running player: the first tap reveals the control and
            // pauses.
            if (PlayOrPause.Opacity <= 0.1 && _vm.PlayerStatus == MediaPlayerStatus.Playing)
            {
                PlayOrPause.Opacity = 1;
                _vm.Pause();
                return;
            }

            // Failed, Paused or Stopped resumes playback. Any other status falls through to the
            // pause at the end.
            if (_vm.PlayerStatus == MediaPlayerStatus.Failed ||
                _vm.PlayerStatus == MediaPlayerStatus.Paused ||
                _vm.PlayerStatus == MediaPlayerStatus.Stopped)
            {
                _vm.Play();
                // After 3 s the control fades out over 2 ms. Returning true while sliding repeats
                // the timer, so the fade waits until the drag has ended.
                Device.StartTimer(TimeSpan.FromSeconds(3), () => 
                {
                    if (_isSliding)
                    {
                        return true;
                    }
                    PlayOrPause.FadeTo(0.0, 2, Easing.BounceOut);
                    return false;
                });
                return;
            }

            _vm.Pause();
        }

        private void VmOnVideoStateChanged(object sender, VideoStateChanged e)
        {
            if (e.VideoState == VideoState.Stopped || e.VideoState == VideoState.Paused)
            {
                HidePlayerControls();
            }
           
        }
    }
}
