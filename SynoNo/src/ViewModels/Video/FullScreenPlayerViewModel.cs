/*
 * Backs a full-screen video player page. It offers commands to close, step frame by frame and
 * toggle slow motion, and it plays, pauses and seeks through the shared CrossMediaManager
 * instance. VideoStateChanged is raised around player calls so the view can keep its own controls,
 * such as a seek bar, in step. The caller sets OnCloseAction and HighlightId, which decide where
 * CloseAsync navigates. PlayerStatus drives the PlayPause glyph, and VideoPath decides whether
 * FileExists checks the local file system.
 */
using System;
using System.Threading.Tasks;
using SynoNo.Core;
using SynoNo.Core.Abstractions;
using SynoNo.Core.Enums;
using SynoNo.Core.EventArgs.SynoNoera;
using SynoNo.Data.Abstractions;
using SynoNo.Pages.ManageHighlight;
using SynoNo.Pages.Video;
using SynoNo.Services;
using Plugin.MediaManager;
using Plugin.MediaManager.Abstractions;
using Plugin.MediaManager.Abstractions.Enums;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SynoNo.ViewModels.Video
{
    public class FullScreenPlayerViewModel : BaseViewModel
    {
        private readonly IVideoProcessor _videoProcessor;
        /// <summary>
        /// Captured from CrossMediaManager.Current in the constructor and used for speed and frame
        /// stepping. Pause, Play and SeekToStart read CrossMediaManager.Current directly.
        /// </summary>
        private IMediaManager           _mediaManager;
        private PlaySpeed               _speed = PlaySpeed.Normal;

        public FullScreenPlayerViewModel(INavigationService navigationService, IDialogService dialogService, IVideoProcessor videoProcessor) : base(navigationService, dialogService)
        {
            _videoProcessor  = videoProcessor;
            CloseCommand     = new Command(async () => { await CloseAsync(); });
            StepFowardCommand = new Command(async () => { await Step(1); });
            StepBackCommand   = new Command(async () => { await Step(-1); });
            ChangeSpeedCommand = new Command(async () => { await ChangeSpeed(); });
            _mediaManager     = CrossMediaManager.Current;
            InitCommand.Execute(null);
        }

        /// <summary>
        /// Frame-by-frame stepping is offered only on iOS.
        /// </summary>
        public bool CanFrameByFrame => DeviceInfo.Platform == DevicePlatform.iOS;

        public PlaySpeed Speed
        {
            get => _speed;
            set
            {
                if (_speed == value)
                    return;

                _speed = value;
                // IsSloMo is derived from Speed, so its change is announced too.
                OnPropertyChanged(nameof(IsSloMo));
                OnPropertyChanged();

            }
        }

        public bool IsSloMo => Speed == PlaySpeed.SlowMotion;

        /// <summary>
        /// Raises Playing before changing speed. Normal and SlowMotion swap with each other. Any
        /// other speed is left unchanged but is still reapplied to the player.
        /// </summary>
        private async Task ChangeSpeed()
        {
            VideoStateChanged?.Invoke(this, new VideoStateChanged(VideoState.Playing));

            if (Speed == PlaySpeed.Normal)
            {
                Speed = PlaySpeed.SlowMotion;
            }
            else if (Speed == PlaySpeed.SlowMotion)
            {
                Speed = PlaySpeed.Normal;
            }

            await _mediaManager.VideoPlayer.PlaySpeed(Speed);
        }

        public event EventHandler<VideoStateChanged> VideoStateChanged;

        private Command _changeSpeedCommand;

        public Command ChangeSpeedCommand
        {
            get => _changeSpeedCommand;
            set
            {
                if (Equals(_changeSpeedCommand, value))
                    return;

                _changeSpeedCommand = value;
                OnPropertyChanged();
            }
        }

        private Command _stepBackCommand;

        public Command StepBackCommand
        {
            get => _stepBackCommand;
            set
            {
                if (Equals(_stepBackCommand, value))
                    return;

                _stepBackCommand = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Positive steps move forward and negative move back; the Frame state is sent only after
        /// the frame step completes.
        /// </summary>
        private async Task Step(int steps)
        {
            await _mediaManager.VideoPlayer.StepFrame(steps);
            VideoStateChanged?.Invoke(this, new VideoStateChanged(VideoState.Frame));
        }

        private Command _stepFowardCommand;

        public Command StepFowardCommand
        {
            get => _stepFowardCommand;
            set
            {
                if (Equals(_stepFowardCommand, value))
                    return;

                _stepFowardCommand = value;
                OnPropertyChanged();
            }
        }

        private bool _canClose = true;

        public bool CanClose
        {
            get => _canClose;
            set
            {
                if (_canClose == value)
                    return;

                _canClose = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Each of the first two actions pushes its page without animation and then removes the
        /// page beneath it, which is this player, so going back skips the player. Any other action
        /// just pops with animation.
        /// </summary>
        public async Task CloseAsync()
        {
            switch (OnCloseAction)
            {
                    case VideoPlayerCloseAction.OpenEditHighlight:
                    // HighlightId must be set before closing with OpenEditHighlight, because the
                    // edit page is built from it.
                    await NavigationService.PushAsync(new EditHighlight(HighlightId), false, true);
                    NavigationService.RemovePageUnderCurrent();
                    break;
                    case VideoPlayerCloseAction.OpenSynoNoera:
                    await NavigationService.PushAsync(new SynoNoera(), false, true);
                    NavigationService.RemovePageUnderCurrent();
                    break;
                default:
                    await NavigationService.PopAsync(true);
                    break;
            }
        }

        private Command _closeCommand;

        public Command CloseCommand
        {
            get => _closeCommand;
            set
            {
                if (Equals(_closeCommand, value))
                    return;

                _closeCommand = value;
                OnPropertyChanged();
            }
        }

        private string _videoPath;

        public string VideoPath
        {
            get => _videoPath;
            set
            {
                if (string.Equals(_videoPath, value, StringComparison.Ordinal))
                    return;

                _videoPath = value;
                OnPropertyChanged();
            }
        }

        MediaPlayerStatus _playerStatus;

        public MediaPlayerStatus PlayerStatus
        {
            get => _playerStatus;
            set
            {
                if (_playerStatus == value)
                    return;

                _playerStatus = value;

                // PlayPause depends on PlayerStatus, so it is re-announced whenever the status
                // changes.
                OnPropertyChanged(nameof(PlayPause));
                OnPropertyChanged();
            }
        }

        public string PlayPause
        {
            get
            {
                // Only the Playing status selects the first glyph; every other status, including
                // paused or stopped, shows the second.
                return PlayerStatus == MediaPlayerStatus.Playing ? "\uF04C" : "\uF144";
            }
        }

        VideoPlayerCloseAction _onCloseAction;

        public VideoPlayerCloseAction OnCloseAction
        {
            get => _onCloseAction;
            set
            {
                if (_onCloseAction == value)
                    return;

                _onCloseAction = value;
                OnPropertyChanged();
            }
        }

        private int _highlightId;

        public int HighlightId
        {
            get => _highlightId;
            set
            {
                if (_highlightId == value)
                    return;

                _highlightId = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Pushes a new SynoNoera page without waiting on the caller's side.
        /// </summary>
        public async void OpenCamera() => await NavigationService.PushAsync(new SynoNoera(), false, false);

        public void Pause()
        {
            // Send event up hiearchy so we can stop seekbar going also
            VideoStateChanged?.Invoke(this, new VideoStateChanged(VideoState.Paused));
            // The event is raised before the player pauses.
            CrossMediaManager.Current.Pause();
        }

        public void Play()
        {
            VideoStateChanged?.Invoke(this, new VideoStateChanged(VideoState.Playing));
            CrossMediaManager.Current.Play();
        }

        public void SeekToStart()
        {
            // Pauses before seeking, so the player stays on the first frame instead of playing on
            // from the start.
            CrossMediaManager.Current.Pause();
            CrossMediaManager.Current.Seek(TimeSpan.Zero);
        }

        public bool FileExists()
        {
            if (VideoPath.ToLower().StartsWith("http"))
                return true;
            return _videoProcessor.FileExists(VideoPath);
        }

        /// <summary>
        /// Pops without animation, unlike the default CloseAsync path.
        /// </summary>
        public Task Pop() => NavigationService.PopAsync(false);
    }
}
