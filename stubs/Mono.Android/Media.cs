// Stand-in for Mono.Android's camera and media classes. No camera or codec exists here: the camera
// previews nothing, and a "video" is a one-line stand-in file giving its duration and rotation, which the
// recorder writes, the extractor cuts into 100 ms samples, the muxer writes back and the retriever reads.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Android.Content;
using Android.Graphics;
using Android.Hardware;

namespace Android.Media
{
    internal static class StandInVideo
    {
        private const string Magic = "standin-video";

        /// <summary>Writes a new file (unlinking any old one, which may still be open elsewhere).</summary>
        public static void Write(string path, long durationMs, int rotation)
        {
            File.Delete(path);
            File.WriteAllText(path, Magic + " duration=" + durationMs + " rotation=" + rotation + "\n");
        }

        /// <summary>Reads a stand-in video's duration and rotation; false for any other content.</summary>
        public static bool TryRead(string path, out long durationMs, out int rotation)
        {
            var words = (File.ReadLines(path).FirstOrDefault() ?? "").Split(' ', '=');
            durationMs = 0;
            rotation = 0;
            return words.Length == 5 && words[0] == Magic && long.TryParse(words[2], out durationMs) && int.TryParse(words[4], out rotation);
        }
    }

    /// <summary>Records the time between Start and Stop into its output file.</summary>
    public class MediaRecorder : Java.Lang.Object
    {
        private string _outputFile;
        private int _orientationHint;
        private Stopwatch _recording;

        public void SetCamera(Camera c) { }
        public void SetAudioSource(AudioSource audioSource) { }
        public void SetVideoSource(VideoSource videoSource) { }
        public void SetProfile(CamcorderProfile profile) { }
        public void SetOutputFile(string path) => _outputFile = path;
        public void SetOrientationHint(int degrees) => _orientationHint = degrees;
        public void Release() => Reset();

        public void Reset()
        {
            _outputFile = null;
            _orientationHint = 0;
            _recording = null;
        }

        public void Prepare() { }

        public void Start()
        {
            StandInVideo.Write(_outputFile, 0, _orientationHint);
            _recording = Stopwatch.StartNew();
        }

        /// <summary>Throws when not recording, as Android does.</summary>
        public void Stop()
        {
            if (_recording == null) throw new Java.Lang.IllegalStateException("stop called while not recording");
            // Stopping straight after Start still writes a short recording here, whereas Android
            // throws a RuntimeException when no valid data was received before stop.
            StandInVideo.Write(_outputFile, _recording.ElapsedMilliseconds, _orientationHint);
            _recording = null;
        }
    }

    public class CamcorderProfile : Java.Lang.Object
    {
        public static CamcorderProfile Get(int cameraId, CamcorderQuality quality) => new CamcorderProfile();
    }

    public class MediaMetadataRetriever : Java.Lang.Object
    {
        private bool _known;
        private long _durationMs;
        private int _rotation;

        public void SetDataSource(string path) => _known = StandInVideo.TryRead(path, out _durationMs, out _rotation);

        /// <summary>Duration in ms ("0" when unknown) and rotation (null when unknown); nothing else.</summary>
        public string ExtractMetadata(MetadataKey keyCode) =>
            keyCode == MetadataKey.Duration ? (_known ? _durationMs : 0).ToString()
            : keyCode == MetadataKey.VideoRotation && _known ? _rotation.ToString() : null;

        /// <summary>
        /// Always a new blank 160 by 90 bitmap, whatever the time and option, unlike Android, which
        /// decodes a frame of the video.
        /// </summary>
        public Bitmap GetFrameAtTime(long timeUs, Option option) => new Bitmap(160, 90);
        public void Release() { }
    }

    /// <summary>A stand-in video has one video track of 100 ms sync samples; each sample holds its length.</summary>
    public class MediaExtractor : Java.Lang.Object
    {
        private const int SampleMs = 100;
        private bool _known, _selected;
        private long _durationMs;
        private int _index;
        private int SampleCount => (int) ((_durationMs + SampleMs - 1) / SampleMs);
        private bool AtSample => _selected && _index < SampleCount;

        public int TrackCount => _known ? 1 : 0;
        public long SampleTime => AtSample ? _index * SampleMs * 1000L : -1;
        public int SampleTrackIndex => AtSample ? 0 : -1;
        public MediaExtractorSampleFlags SampleFlags => AtSample ? MediaExtractorSampleFlags.Sync : MediaExtractorSampleFlags.None;
        public void SetDataSource(string path) => _known = StandInVideo.TryRead(path, out _durationMs, out _);
        public void SelectTrack(int index) => _selected = true;
        public void Release() { }

        public MediaFormat GetTrackFormat(int index)
        {
            var format = new MediaFormat();
            format.SetString(MediaFormat.KeyMime, "video/avc");
            return format;
        }

        /// <summary>Every sample is a sync sample, so each mode lands on the nearest one.</summary>
        public void SeekTo(long timeUs, MediaExtractorSeekTo mode) =>
            _index = (int) Math.Max(0, Math.Min(SampleCount, Math.Round(timeUs / 1000.0 / SampleMs)));

        public int ReadSampleData(Java.Nio.ByteBuffer byteBuf, int offset)
        {
            if (!AtSample) return -1;
            var bytes = Encoding.ASCII.GetBytes(Math.Min(SampleMs, _durationMs - (long) _index * SampleMs).ToString());
            Array.Copy(bytes, 0, byteBuf.Data, offset, bytes.Length);
            return bytes.Length;
        }

        public bool Advance()
        {
            _index += AtSample ? 1 : 0;
            return AtSample;
        }
    }

    /// <summary>
    /// Creates its output file at once; Stop writes it with the length of the samples written. Start
    /// throws when no track was added, as Android does.
    /// </summary>
    public class MediaMuxer : Java.Lang.Object
    {
        private readonly string _path;
        private int _tracks, _orientationHint;
        private long _durationMs;
        private bool _started;

        public MediaMuxer(string path, MuxerOutputType format)
        {
            _path = path;
            StandInVideo.Write(path, 0, 0);
        }

        /// <summary>
        /// No state is checked, so tracks can still be added after Start, unlike Android, which
        /// throws IllegalStateException then.
        /// </summary>
        public int AddTrack(MediaFormat format) => _tracks++;
        public void SetOrientationHint(int degrees) => _orientationHint = degrees;
        public void Start() => _started = _tracks > 0 ? true : throw new Java.Lang.IllegalStateException("Failed to start the muxer");
        public void Release() { }

        public void WriteSampleData(int trackIndex, Java.Nio.ByteBuffer byteBuf, MediaCodec.BufferInfo bufferInfo)
        {
            if (!_started || trackIndex < 0 || trackIndex >= _tracks)
            {
                throw new Java.Lang.IllegalStateException("Muxer not started or track " + trackIndex + " unknown");
            }
            long.TryParse(Encoding.ASCII.GetString(byteBuf.Data, bufferInfo.Offset, bufferInfo.Size), out var sampleMs);
            _durationMs += sampleMs;
        }

        public void Stop()
        {
            if (!_started) throw new Java.Lang.IllegalStateException("Muxer is not started");
            _started = false;
            StandInVideo.Write(_path, _durationMs, _orientationHint);
        }
    }

    public sealed class MediaFormat : Java.Lang.Object
    {
        public const string KeyMime = "mime";
        public const string KeyMaxInputSize = "max-input-size";
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        public bool ContainsKey(string name) => _values.ContainsKey(name);
        public string GetString(string name) => _values.TryGetValue(name, out var value) ? value as string : null;
        public int GetInteger(string name) => (int) _values[name];
        public void SetString(string name, string value) => _values[name] = value;
    }

    public sealed class MediaCodec : Java.Lang.Object
    {
        private MediaCodec() { }

        public sealed class BufferInfo : Java.Lang.Object
        {
            public MediaCodecBufferFlags Flags { get; set; }
            public int Offset { get; set; }
            public long PresentationTimeUs { get; set; }
            public int Size { get; set; }
        }
    }

    /// <summary>There is no gallery to refresh; each path is reported scanned at once.</summary>
    public class MediaScannerConnection : Java.Lang.Object
    {
        /// <summary>
        /// Each callback runs at once on the calling thread with a null URI, unlike Android, which
        /// scans in the background and reports the content URI.
        /// </summary>
        public static void ScanFile(Context context, string[] paths, string[] mimeTypes, IOnScanCompletedListener callback) =>
            (paths ?? new string[0]).ToList().ForEach(path => callback?.OnScanCompleted(path, null));

        public interface IOnScanCompletedListener
        {
            void OnScanCompleted(string path, Android.Net.Uri uri);
        }
    }

    [Flags]
    public enum MediaCodecBufferFlags { None = 0, KeyFrame = 1, SyncFrame = 1, CodecConfig = 2, EndOfStream = 4 }
    [Flags]
    public enum MediaExtractorSampleFlags { None = 0, Sync = 1, Encrypted = 2 }
    public enum MediaExtractorSeekTo { PreviousSync = 0, NextSync = 1, ClosestSync = 2 }
    public enum MuxerOutputType { Mpeg4 = 0, Webm = 1 }
    public enum MetadataKey { Duration = 9, VideoWidth = 18, VideoHeight = 19, VideoRotation = 24 }
    public enum Option { PreviousSync = 0, NextSync = 1, ClosestSync = 2, Closest = 3 }
    public enum AudioSource { Default = 0, Mic = 1, Camcorder = 5 }
    public enum VideoSource { Default = 0, Camera = 1, Surface = 2 }
    public enum CamcorderQuality { Low = 0, High = 1, Q480p = 4, Q720p = 5, Q1080p = 6 }
}

namespace Android.Hardware
{
    public enum CameraFacing { Back = 0, Front = 1 }

    /// <summary>A camera that previews nothing; it keeps its parameters.</summary>
    public class Camera : Java.Lang.Object
    {
        private Parameters _parameters = new Parameters();

        private Camera() { }

        public static Camera Open(int cameraId) => new Camera();
        /// <summary>
        /// The same Parameters object is returned every time, so changes to it take effect without
        /// SetParameters, unlike Android, which hands out a fresh copy on each call.
        /// </summary>
        public Parameters GetParameters() => _parameters;
        public void SetParameters(Parameters @params) => _parameters = @params;
        public void SetPreviewTexture(SurfaceTexture surfaceTexture) { }
        public void SetDisplayOrientation(int degrees) { }
        public void StartPreview() { }
        public void StopPreview() { }
        public void Lock() { }
        public void Unlock() { }
        public void Release() { }

        public class Parameters : Java.Lang.Object
        {
            public const string FocusModeContinuousVideo = "continuous-video";
            public string FocusMode { get; set; } = "auto";
            public bool IsZoomSupported => true;
            public int MaxZoom => 10;
            public int Zoom { get; set; }
        }
    }
}

namespace Android.Hardware.Camera2
{
    public class CameraManager : Java.Lang.Object
    {
        /// <summary>
        /// Always the two ids "0" and "1", unlike Android, which lists the cameras the device has.
        /// </summary>
        public string[] GetCameraIdList() => new[] { "0", "1" };
    }
}

namespace Android.Net
{
    public abstract class Uri : Java.Lang.Object { }
}
