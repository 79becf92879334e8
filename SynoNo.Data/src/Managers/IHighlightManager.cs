/*
 * The contract for the highlight lifecycle. It covers queueing clips and processing them into
 * files, reading and editing highlights and their tags, deleting locally and in the cloud,
 * exporting to the gallery, uploading, and cleaning up files.
 */
using SynoNo.Data.Dto;
using SynoNo.Data.PersistenceModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SynoNo.Data.Managers
{
    public interface IHighlightManager
    {
        void AddToQueue(HighlightQueue queue);
        List<Highlight> GetHighlights();
        ICollection<HighlightQueue> GetQueue();
        Task<ProcessVideoQueueResult> ProcessVideoQueueAsync();
        Task<bool> DeleteHighlightAsync(int highlightId);
        Task UpdateAsync(Highlight highlight);
        Highlight GetHighlight(int highlightId);
        Team GetTeamForHighlight(int highlightId);
        void AddTagToHighlight(HighlightTag highlightTag);
        void RemoveTagFromHighlight(HighlightTag highlightTag);
        HighlightTag[] GetHighlightTags(int highlightId);
        Task UploadHighlightAsync(int highlightId);
        void SaveToGallery(int highlightId, Action<bool> callBack);
        void CleanUp();
    }
}
