/*
 * Describes the platform file work used by the highlight manager: building a highlight video from
 * a queue entry, making thumbnails, exporting to the gallery, resolving app-relative paths, and
 * deleting files. Results come back as tuples, or through a callback for export.
 */
using SynoNo.Core.Models.Files;
using SynoNo.Data.PersistenceModels;
using System;
using System.Threading.Tasks;

namespace SynoNo.Data.Abstractions
{
    public interface IVideoProcessor
    {
        Task<(bool fileCreated, FileLocation fileProcessing)> CreateHighlightAsync(HighlightQueue queuedItem);
        (bool createThumb, FileLocation thumbFile) CreateThumbFromVideo(string videoFile);
        void ExportToGallery(string videoFile, Action<bool> callBack);
        bool FileExists(string file);
        FileLocation GetFileLocation(string appRelativePath);
        void DeleteTempFiles();
        void DeleteOrphanedFiles(string[] files);
        bool DeleteFile(string filePath);
    }
}
