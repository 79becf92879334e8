/*
 * Android implementation of IVideoProcessor, registered as a Forms dependency. It turns queued
 * highlights into trimmed clips and thumbnails through AndroidVideo, and copies clips into a
 * public DCIM folder. It also resolves app-relative paths and removes temporary and orphaned video
 * files under the app's personal folder.
 */
using System;
using System.Linq;
using SynoNo.Core;
using SynoNo.Core.Extensions;
using SynoNo.Core.Models.Files;
using SynoNo.Data.Abstractions;
using SynoNo.Data.PersistenceModels;
using SynoNo.Droid.Utils;
using Android.Media;
using System.IO;
using System.Threading.Tasks;

[assembly: Xamarin.Forms.Dependency(typeof(SynoNo.Droid.VideoProcessing.VideoProcessor))]

namespace SynoNo.Droid.VideoProcessing
{
    public class VideoProcessor : IVideoProcessor
    {
        public async Task<(bool fileCreated, FileLocation fileProcessing)> CreateHighlightAsync(
            HighlightQueue queuedItem)
        {
            // The clip is cut to its last RequestedHighlightLength seconds. TrimVideo deletes the
            // source clip once the trim succeeds.
            return await AndroidVideo.TrimVideo(queuedItem.HighlightClipLastSection,
                    queuedItem.RequestedHighlightLength, false);
        }

        public (bool createThumb, FileLocation thumbFile) CreateThumbFromVideo(string videoFile)
        {
            var fileLocation = AndroidVideo.GetThumb(videoFile);
            // Success is always reported as true; a failure in GetThumb surfaces as an exception
            // instead.
            return (true, fileLocation);
        }

        public void ExportToGallery(string videoFile, Action<bool> callBack)
        {
            var picturesDirectory =
                Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDcim)
                    ?.ToString();
            // Copies go into a SynoNo folder under the public DCIM directory.
            var galleryDir = picturesDirectory + "/" + "SynoNo";
            if (!Directory.Exists(galleryDir))
            {
                Directory.CreateDirectory(galleryDir);
            }

            var fileName = Path.GetFileName(videoFile);
            try
            {
                var newFile = Path.Combine(galleryDir, fileName);
                // Copy does not overwrite, so exporting a file whose name already exists in the
                // folder throws and reports false through the callback.
                File.Copy(videoFile, newFile);

                // The scan makes the new copy appear in gallery apps.
                MediaScannerConnection.ScanFile(Plugin.CurrentActivity.CrossCurrentActivity.Current.AppContext,
                    new[] { newFile }, null, null);

                callBack?.Invoke(true);
            }
            catch (Exception)
            {
                callBack?.Invoke(false);
            }
        }

        public bool FileExists(string file)
        {
            if (File.Exists(file.RemoveLocalIfNeeded())) return true;
            return false;
        }

        public FileLocation GetFileLocation(string appRelativePath)
        {
            var location = new FileLocation {AppRelativeFilePath = appRelativePath};

            location.FullFilePath = Path.Combine(AndroidVideo.GetMyDocumentsPath(),appRelativePath);

            return location;
        }

        public void DeleteTempFiles()
        {
            string path =Path.Combine(AndroidVideo.GetMyDocumentsPath(), AppSettings.TempVideoFolderName);

            if (!Directory.Exists(path)) return;
            DirectoryInfo di = new DirectoryInfo(path);
            foreach (var file in di.GetFiles())
            {
                try
                {
                    // Each file's failure is swallowed on its own, so one undeletable file does
                    // not stop the others.
                    file.Delete();
                }
                catch { }
            }
        }

        public void DeleteOrphanedFiles(string[] relFilePaths)
        {
            // Deletes the highlight videos that no highlight row names; thumbnails share the folder
            // and are left alone.
            var path = Path.Combine(AndroidVideo.GetMyDocumentsPath(), AppSettings.HighlightVideoFolderName);
            if (!Directory.Exists(path)) return;
            // Kept paths are rebuilt as full paths so they match Directory.GetFiles output
            // exactly. With an empty list, every .mp4 in the folder is deleted.
            var kept = relFilePaths.Where(x => !x.IsNullOrWhiteSpace()).Select(x => GetFileLocation(x).FullFilePath);
            foreach (var file in Directory.GetFiles(path, "*.mp4").Except(kept))
            {
                DeleteFile(file);
            }
        }


        public bool DeleteFile(string filePath)
        {
            try
            {
                File.Delete(filePath);
                return true;
            }
            catch
            {
                // A failed delete returns false instead of throwing.
                return false;
            }
        }
    }
}
