/*
 * SQLite-mapped record of one highlight video, holding local and cloud locations side by side and
 * preferring the cloud one when it is set.
 */
using System;
using SynoNo.Core.Enums;
using SynoNo.Core.Models;
using SynoNo.Core.Extensions;
using SQLite;

namespace SynoNo.Data.PersistenceModels
{
    public class Highlight : BindableModel
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public DateTimeOffset CreatedOnUtc { get; set; }
        /// <summary>
        /// Falls back to the app-relative path when the cloud thumbnail URL is null, empty or
        /// whitespace; VideoUrl below follows the same rule.
        /// </summary>
        public string ThumbImage => !CloudThumbUrl.IsNullOrWhiteSpace() ? CloudThumbUrl : AppRelativeThumbImagePath;
        public string VideoUrl => !CloudUrl.IsNullOrWhiteSpace() ? CloudUrl : AppRelativeVideoPath;
        public string AppRelativeThumbImagePath { get; set; }
        public string AppRelativeVideoPath { get; set; }

        public bool IsProcessing { get; set; }
        
        public string CloudUrl { get; set; }
        public HighlightType Mode { get; set; }
        public string Name { get; set; }
        public int? OrganisationId { get; set; }
        public int? TeamId { get; set; }
        public string Organisation { get; set; } //denormalization so we can display without complexities of lookup
        /// <summary>
        /// Converts the stored offset to the device's local time on each read.
        /// </summary>
        public DateTime CreateDate => CreatedOnUtc.LocalDateTime;
        public Int64 FileSizeBytes { get; set; }
        public Int32? CloudId { get; set; }
        public bool WasSavedToGallery { get; set; }
        public string TeamName { get; set; }
        public string TagsCsv { get; set; }
        public DateTime? UploadStartedOnUtc { get; set; }
        public string CloudThumbUrl { get; set; }

        /// <summary>
        /// True only when an upload began within the last two minutes; e.g. started 90 seconds ago
        /// gives true, 3 minutes ago gives false, and null gives false.
        /// </summary>
        public bool IsUploadInProgress() => UploadStartedOnUtc.HasValue &&
                                            UploadStartedOnUtc > DateTime.UtcNow.AddMinutes(-2);
    }
}
