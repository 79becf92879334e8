/*
 * Holds a file's full path and its app-relative path, and derives the folder that contains it.
 */
using System.IO;
using SynoNo.Core.Extensions;

namespace SynoNo.Core.Models.Files
{
    public class FileLocation
    {
        public string FullFilePath { get; set; }

        public string AppRelativeFilePath { get; set; }

        /// <summary>
        /// A blank path gives "" rather than being passed to Path.GetDirectoryName.
        /// </summary>
        public string FullFileDirectory => FullFilePath.IsNullOrWhiteSpace() ? "" : Path.GetDirectoryName(FullFilePath);
    }
}
