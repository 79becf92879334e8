/*
 * File and media helpers for highlight videos. They build fresh paths for temporary recordings,
 * highlight clips and JPEG thumbnails under the app's personal folder, creating folders as needed.
 * TrimVideo reads a video's duration and keeps its final `length` seconds by handing the range to
 * VideoTrimmer. VideoTrimmer writes the result to a new highlight path. GetThumb saves a frame
 * from the video as a JPEG highlight file.
 */
using System;
using Java.Lang;
using System.Threading.Tasks;
using Android.Media;
using Environment = System.Environment;
using System.IO;
using SynoNo.Core;
using SynoNo.Core.Models.Files;
using Exception = System.Exception;

namespace SynoNo.Droid.Utils
{
    public class AndroidVideo
    {
        /// <summary>
        /// create a new temporary video file name
        /// </summary>
        /// <returns></returns>
        public static string GetNewTempVideoFile(bool create)
        {
            var dir = Path.Combine(GetMyDocumentsPath(), AppSettings.TempVideoFolderName);
            if (!Directory.Exists(dir))
                Directory.CreateDirectory(dir);

            // Names go down to the millisecond, so a new recording never takes the last one's path.
            string tmpVideo = Path.Combine(dir, DateTime.Now.ToString("yyMMdd_HHmmssfff") + ".mp4");

            if (create)
                File.Create(tmpVideo, 1).Dispose();
            return tmpVideo;
        }

        /// <summary>
        /// get the app relative path for a new video
        /// and the full file path as well
        /// </summary>
        /// <returns></returns>
        public static FileLocation GetNewVideoHighlightFile()
        {
            var file = new FileLocation();

            // The relative path is stored together with the full path, so callers can save the
            // short form and rebuild the full one later against the documents folder.
            file.AppRelativeFilePath = "HighlightVideo/" + DateTime.Now.ToString("yyMMdd_HHmmssfff") + ".mp4";

            file.FullFilePath = Path.Combine(AndroidVideo.GetMyDocumentsPath(), file.AppRelativeFilePath);
            if (!Directory.Exists(file.FullFileDirectory))
                Directory.CreateDirectory(file.FullFileDirectory);

            return file;
        }

        public static string GetMyDocumentsPath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        }

        public static FileLocation GetNewJpgPhotoHighlightFileLocation()
        {
            var location = new FileLocation();
            // Thumbnails use a GUID name rather than a timestamp, so two made within the same
            // millisecond still get distinct files.
            location.AppRelativeFilePath = "HighlightVideo/" + Guid.NewGuid().ToString() + ".jpg";
            location.FullFilePath = Path.Combine(GetMyDocumentsPath(), location.AppRelativeFilePath);
            if (!Directory.Exists(location.FullFileDirectory))
                Directory.CreateDirectory(location.FullFileDirectory);

            return location;
        }

        public static async Task<(bool, FileLocation)> TrimVideo(
            string videoUrl
            , int length, bool saveToCameraRoll)
        {
            VideoTrimmer trimmer = new VideoTrimmer();
            long durationMs = GetDurationMs(videoUrl);
            
            // `length` is in seconds and the duration is in milliseconds. For example, a length of
            // 30 gives 30000. A 45000 ms video is then trimmed from 15000 to 45000, while a 20000
            // ms video is kept whole from 0.
            int dif = (length * 1000);
            FileLocation fileLocation;
            if (durationMs > dif)
            {
                long startPoint = (durationMs - dif);
                fileLocation = trimmer.Trim(startPoint, durationMs, videoUrl, true);
            }
            else
            {
                fileLocation = trimmer.Trim(0, durationMs, videoUrl, true);
            }

            // Reports false when the trim failed; all the work runs synchronously before the task is
            // returned.
            return await Task.FromResult((fileLocation != null, fileLocation));
        }

        public static  FileLocation GetThumb(string videoFile)
        {
            MediaMetadataRetriever mmr = new MediaMetadataRetriever();
            mmr.SetDataSource(videoFile);
            // The time is given in microseconds, so this takes the sync frame closest to one
            // second into the video. It is saved below as a JPEG at quality 80.
            var image = mmr.GetFrameAtTime(1000000, Option.ClosestSync);
            var thumb = GetNewJpgPhotoHighlightFileLocation();
            using (FileStream stream = new FileStream(thumb.FullFilePath, FileMode.Create))
            {
                image.Compress(Android.Graphics.Bitmap.CompressFormat.Jpeg,80, stream);
                stream.Flush();
            }
            image.Recycle();
            mmr.Release();
            
            return thumb;
        }

        public static long GetDurationMs(string filePath)
        {
            MediaMetadataRetriever mmr = new MediaMetadataRetriever();
            mmr.SetDataSource(filePath);
            // Duration metadata comes back as a string of milliseconds.
            var value = long.Parse(mmr.ExtractMetadata(MetadataKey.Duration));
            mmr.Release();

            return value;
        }
    }
}
