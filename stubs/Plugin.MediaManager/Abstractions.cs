// Stand-in for the Plugin.MediaManager package (media player): the types the app's player pages use,
// written from their call sites.
using System;
using System.Threading.Tasks;
using Plugin.MediaManager.Abstractions.Enums;
using Plugin.MediaManager.Abstractions.EventArguments;
using Plugin.MediaManager.Abstractions.Implementations;

namespace Plugin.MediaManager.Abstractions.Enums
{
    /// <summary>
    /// The package's file type also covers audio; this stub offers only Video.
    /// </summary>
    public enum MediaFileType
    {
        Video
    }

    public enum VideoAspectMode
    {
        AspectFit,
        AspectFill
    }
}

namespace Plugin.MediaManager.Abstractions.Implementations
{
    /// <summary>
    /// A file or address the player is asked to play.
    /// </summary>
    public class MediaFile
    {
        public MediaFile(string url, MediaFileType type)
        {
            Url = url;
            Type = type;
        }

        public string Url { get; }

        public MediaFileType Type { get; }
    }
}

namespace Plugin.MediaManager.Abstractions.EventArguments
{
    public class StatusChangedEventArgs : EventArgs
    {
        public StatusChangedEventArgs(MediaPlayerStatus status)
        {
            Status = status;
        }

        public MediaPlayerStatus Status { get; }
    }

    public class PlayingChangedEventArgs : EventArgs
    {
        public PlayingChangedEventArgs(double progress, TimeSpan position, TimeSpan duration)
        {
            Progress = progress;
            Position = position;
            Duration = duration;
        }

        /// <summary>
        /// Position as a fraction of the duration, 0 to 1.
        /// </summary>
        public double Progress { get; }

        public TimeSpan Position { get; }

        public TimeSpan Duration { get; }
    }

    public class MediaFinishedEventArgs : EventArgs
    {
        public MediaFinishedEventArgs(MediaFile file)
        {
            File = file;
        }

        public MediaFile File { get; }
    }

    public class MediaFailedEventArgs : EventArgs
    {
        public MediaFailedEventArgs(MediaFile file, string description)
        {
            File = file;
            Description = description;
        }

        public MediaFile File { get; }

        public string Description { get; }
    }
}

namespace Plugin.MediaManager.Abstractions
{
    /// <summary>
    /// The package's status also has Loading and Buffering values, which this stub lacks, so code
    /// built against it never meets a buffering or loading state here.
    /// </summary>
    public enum MediaPlayerStatus
    {
        Stopped,
        Paused,
        Playing,
        Failed
    }

    /// <summary>
    /// Playback speed, set through <see cref="IVideoPlayer.PlaySpeed"/>.
    /// </summary>
    public enum PlaySpeed
    {
        Normal,
        SlowMotion
    }

    public interface IPlaybackController
    {
        Task Play();

        Task Pause();
    }

    public interface IVideoPlayer
    {
        Task PlaySpeed(PlaySpeed speed);

        /// <summary>
        /// Moves the position by the given number of frames; negative steps move back.
        /// </summary>
        Task StepFrame(int steps);
    }

    public interface IMediaManager : IPlaybackController
    {
        MediaPlayerStatus Status { get; }

        TimeSpan Position { get; }

        TimeSpan Duration { get; }

        IPlaybackController PlaybackController { get; }

        IVideoPlayer VideoPlayer { get; }

        event EventHandler<StatusChangedEventArgs> StatusChanged;

        event EventHandler<PlayingChangedEventArgs> PlayingChanged;

        event EventHandler<MediaFinishedEventArgs> MediaFinished;

        event EventHandler<MediaFailedEventArgs> MediaFailed;

        Task Play(MediaFile file);

        Task Stop();

        Task Seek(TimeSpan position);
    }
}
