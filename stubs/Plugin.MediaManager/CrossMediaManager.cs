// Stand-in for the Plugin.MediaManager package (media player): a player that keeps its file, status
// and position and raises its events when they change. It decodes nothing and runs no clock, so the
// position moves only by Seek/StepFrame/Stop; Duration is zero unless a caller playing the device sets it.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.MediaManager.Abstractions;
using Plugin.MediaManager.Abstractions.EventArguments;
using Plugin.MediaManager.Abstractions.Implementations;

namespace Plugin.MediaManager
{
    public static class CrossMediaManager
    {
        private static readonly Lazy<MediaManagerImplementation> _current = new Lazy<MediaManagerImplementation>(() => new MediaManagerImplementation());

        public static IMediaManager Current => _current.Value;
    }

    public class MediaManagerImplementation : IMediaManager, IVideoPlayer
    {
        /// <summary>
        /// Length of one frame for StepFrame (30 frames a second).
        /// </summary>
        private static readonly TimeSpan _frame = TimeSpan.FromSeconds(1.0 / 30);

        /// <summary>
        /// How long opening a file takes.
        /// </summary>
        private static readonly TimeSpan _opening = TimeSpan.FromMilliseconds(50);

        private MediaFile _file;

        /// <summary>
        /// Counts the Play, Pause and Stop requests, so an opening overtaken by a later one is dropped.
        /// </summary>
        private int _requests;

        public MediaPlayerStatus Status { get; private set; }

        public TimeSpan Position { get; private set; }

        /// <summary>
        /// Length of the loaded clip; settable by a caller playing the device, as nothing is decoded.
        /// </summary>
        public TimeSpan Duration { get; set; }

        /// <summary>
        /// Last speed asked for through PlaySpeed.
        /// </summary>
        public PlaySpeed Speed { get; private set; }

        public IPlaybackController PlaybackController => this;

        public IVideoPlayer VideoPlayer => this;

        public event EventHandler<StatusChangedEventArgs> StatusChanged;

        public event EventHandler<PlayingChangedEventArgs> PlayingChanged;

        public event EventHandler<MediaFinishedEventArgs> MediaFinished;

        public event EventHandler<MediaFailedEventArgs> MediaFailed;

        /// <summary>
        /// Stops what is loaded and loads the file from the start. As on a phone, the file opens after
        /// the call has returned (a moment later) and only then is Playing reported; a local file that
        /// does not exist fails. A Play, Pause or Stop asked for before then wins over the opening.
        /// </summary>
        public async Task Play(MediaFile file)
        {
            _file = file;
            SetStatus(MediaPlayerStatus.Stopped);
            SetPosition(TimeSpan.Zero);
            var request = ++_requests;
            await Task.Delay(_opening);
            if (request != _requests)
            {
                return;
            }

            if (!CanOpen(file?.Url))
            {
                SetStatus(MediaPlayerStatus.Failed);
                MediaFailed?.Invoke(this, new MediaFailedEventArgs(file, "File not found"));
                return;
            }

            SetStatus(MediaPlayerStatus.Playing);
        }

        /// <summary>
        /// Resumes the loaded file; without one there is nothing to play.
        /// </summary>
        public Task Play()
        {
            _requests++;
            if (_file != null)
            {
                SetStatus(MediaPlayerStatus.Playing);
            }
            return Task.CompletedTask;
        }

        public Task Pause()
        {
            _requests++;
            SetStatus(MediaPlayerStatus.Paused);
            return Task.CompletedTask;
        }

        public Task Stop()
        {
            _requests++;
            SetStatus(MediaPlayerStatus.Stopped);
            SetPosition(TimeSpan.Zero);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Seeking to or past the end of a clip of known length finishes it.
        /// </summary>
        public Task Seek(TimeSpan position)
        {
            if (position < TimeSpan.Zero)
            {
                position = TimeSpan.Zero;
            }

            var finished = Duration > TimeSpan.Zero && position >= Duration;
            SetPosition(finished ? Duration : position);
            if (finished)
            {
                MediaFinished?.Invoke(this, new MediaFinishedEventArgs(_file));
            }
            return Task.CompletedTask;
        }

        public Task PlaySpeed(PlaySpeed speed)
        {
            Speed = speed;
            return Task.CompletedTask;
        }

        public Task StepFrame(int steps) => Seek(Position + TimeSpan.FromTicks(_frame.Ticks * steps));

        private void SetStatus(MediaPlayerStatus status)
        {
            if (Status == status)
            {
                return;
            }

            Status = status;
            StatusChanged?.Invoke(this, new StatusChangedEventArgs(status));
        }

        private void SetPosition(TimeSpan position)
        {
            if (Position == position)
            {
                return;
            }

            Position = position;
            var progress = Duration > TimeSpan.Zero ? position.TotalMilliseconds / Duration.TotalMilliseconds : 0;
            PlayingChanged?.Invoke(this, new PlayingChangedEventArgs(progress, position, Duration));
        }

        /// <summary>
        /// Remote addresses are taken as reachable; local paths and file:// addresses must exist.
        /// </summary>
        private static bool CanOpen(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return false;
            }

            if (Uri.TryCreate(url, UriKind.Absolute, out var uri))
            {
                return !uri.IsFile || File.Exists(uri.LocalPath);
            }
            return File.Exists(url);
        }
    }
}
