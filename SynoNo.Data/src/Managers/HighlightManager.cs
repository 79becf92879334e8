/*
 * Manages each highlight's lifecycle. A clip is queued as a placeholder highlight, turned into
 * video and thumbnail files, edited and tagged, then deleted, exported to the gallery, or uploaded
 * to the cloud API. AddToQueue must run before ProcessVideoQueueAsync, which finds each queue
 * entry's highlight through HighlightId and removes the entry when it is done. Records go through
 * the injected stores, files through IVideoProcessor, and cloud calls through ISportyApi. The
 * upload and update paths map the highlight's local team key to the server's team ids through the
 * team store. The only mutable state in the manager is the _isQueueProcessing flag.
 */
using SynoNo.Api.Client;
using SynoNo.Api.Request;
using SynoNo.Core;
using SynoNo.Core.Abstractions;
using SynoNo.Core.Enums;
using SynoNo.Core.Extensions;
using SynoNo.Data.Abstractions;
using SynoNo.Data.Dto;
using SynoNo.Data.PersistenceModels;
using SynoNo.Data.Stores;
using SynoNo.Extensions;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SynoNo.Data.Managers
{
    public class HighlightManager : IHighlightManager
    {
        #region Private readonly members
        private readonly IHighlightQueueStore _highlightQueueStore;
        private readonly IOrganisationStore _organisationStore;
        private readonly IVideoProcessor _videoProcessor;
        private readonly ISportyApi _sportyApi;
        private readonly ITeamStore _teamStore;
        private readonly IDialogService _dialogService;
        private readonly IHighlightStore _highlightStore;
        private readonly IHighlightTagStore _highlightTagStore;
        #endregion

        #region Properties
        /// <summary>
        /// Set at the start of ProcessVideoQueueAsync and cleared after its loop. A call made while
        /// a run is awaiting therefore returns at once.
        /// </summary>
        private bool _isQueueProcessing;
        #endregion

        #region Constructor
        public HighlightManager(
            IHighlightStore highlightStore,
            IHighlightTagStore highlightTagStore,
            IHighlightQueueStore highlightQueueStore,
            IOrganisationStore organisationStore,
            IVideoProcessor videoProcessor,
            ISportyApi sportyApi,
            ITeamStore teamStore,
            IDialogService dialogService

            )
        {
            _highlightStore = highlightStore;
            _highlightTagStore = highlightTagStore;
            _highlightQueueStore = highlightQueueStore;
            _organisationStore = organisationStore;
            _videoProcessor = videoProcessor;
            _sportyApi = sportyApi;
            _teamStore = teamStore;
            _dialogService = dialogService;
        }
        #endregion

        /// <summary>
        /// Creates a placeholder highlight for the queued clip. The organisation, team and tags are
        /// taken from the most recent highlight, so a new record starts with the last choices.
        /// </summary>
        public void AddToQueue(HighlightQueue queue)
        {
            var org = _organisationStore.LastOrDefault();
            var lastHighlight = _highlightStore.LastOrDefault();
            int? lastOrgId = null;
            string lastOrgName = null;
            // With no highlight yet, the last stored organisation is used. For example, a first
            // highlight gets OrganisationId 5 when organisation 5 is stored. Otherwise the last
            // highlight's organisation is copied, even when it is null.
            if (lastHighlight == null && org != null)
            {
                lastOrgId = org.Id;
                lastOrgName = org.Name;
            }
            else
            {
                lastOrgId = lastHighlight?.OrganisationId;
                lastOrgName = lastHighlight?.Organisation;
            }

            // IsProcessing set to true and the placeholder thumbnail mark the record as pending
            // until ProcessVideoQueueAsync fills in the real video and thumbnail paths.
            Highlight newHighlight = new Highlight()
            {
                OrganisationId = lastOrgId,
                Organisation = lastOrgName,
                TeamId = lastHighlight?.TeamId,
                TeamName = lastHighlight?.TeamName ?? "",
                TagsCsv = "",
                Mode = HighlightType.UserActionRequired,
                CreatedOnUtc = DateTime.UtcNow,
                IsProcessing = true,
                AppRelativeThumbImagePath = "videoplaceholder.png"
            };

            // Add must run before Id is read, because both the queue link and the default name use
            // the highlight's Id.
            _highlightStore.Add(newHighlight);

            queue.HighlightId = newHighlight.Id;
            _highlightQueueStore.Add(queue);

            // The name depends on the Id, so it takes a second write; Id 42 gives "Highlight 42".
            newHighlight.Name = $"Highlight {newHighlight.Id}";
            _highlightStore.Update(newHighlight);

            if (lastHighlight != null)
            {
                // Each tag on the previous highlight is copied as a new link row that points at
                // the new highlight's Id.
                HighlightTag[] lasttags = GetHighlightTags(lastHighlight.Id);

                if (lasttags.Any())
                {
                    var taglist = lasttags
                        .Select(x => new HighlightTag()
                        {
                            TagId = x.TagId,
                            HighlightId = newHighlight.Id,
                            TagName = x.TagName
                        })
                        .ToArray();
                    _highlightTagStore.AddRange(taglist);
                }
            }
        }

        public List<Highlight> GetHighlights()
        {
            return _highlightStore.All()
                .OrderByDescending(x => x.Id)
                .ToList();
        }

        public ICollection<HighlightQueue> GetQueue()
        {
            return _highlightQueueStore.All();
        }

        /// <summary>
        /// Turns each queue entry into finished files, one at a time. It returns the highlights
        /// that were completed and updated.
        /// </summary>
        public async Task<ProcessVideoQueueResult> ProcessVideoQueueAsync()
        {
            var workdone = new ProcessVideoQueueResult();
            // Returns an empty result when a run is already in progress, so the same entries are
            // not handled twice.
            if (_isQueueProcessing)
            {
                return workdone;
            }

            _isQueueProcessing = true;

            ICollection<HighlightQueue> queue = GetQueue();
            foreach (var item in queue)
            {
                Highlight highlightData = _highlightStore
                    .Query(x => x.Id == item.HighlightId)
                    .FirstOrDefault();
                try
                {
                    // Wait for foreground function to finish writing file.
                    int maxWait = 15;
                    int currentWait = 0;
                    // Checks once a second for the clip's last section file, up to 15 times (about
                    // 15 seconds). After that it goes on to CreateHighlightAsync whether or not
                    // the file has appeared.
                    while (!_videoProcessor.FileExists(item.HighlightClipLastSection))
                    {
                        if (currentWait >= maxWait) break;
                        await Task.Delay(1000);
                        currentWait++;
                    }

                    // If no file was created, both the highlight and its queue entry are removed,
                    // so the placeholder leaves the list.
                    var result = await _videoProcessor.CreateHighlightAsync(item);
                    if (!result.fileCreated)
                    {
                        // Failed
                        _highlightStore.Delete(highlightData);
                        _highlightQueueStore.Delete(item);
                    }
                    else
                    {
                        // If the highlight record is gone, only the queue entry is removed.
                        if (highlightData != null)
                        {
                            var floc = result.fileProcessing;
                            var thumbres = _videoProcessor.CreateThumbFromVideo(floc.FullFilePath);
                            // Reading the file size is best effort. If FileInfo throws,
                            // FileSizeBytes keeps its old value and the record is still completed.
                            try
                            {
                                FileInfo fi = new FileInfo(floc.FullFilePath);
                                highlightData.FileSizeBytes = fi.Length;
                            }
                            catch
                            { }
                            highlightData.IsProcessing = false;
                            highlightData.AppRelativeVideoPath = floc.AppRelativeFilePath;
                            highlightData.AppRelativeThumbImagePath = thumbres.thumbFile.AppRelativeFilePath;
                            _highlightStore.Update(highlightData);
                            // Only highlights that were completed and still exist go into the
                            // result.
                            workdone.Highlights.Add(highlightData);
                        }

                        _highlightQueueStore.Delete(item);
                    }
                }
                catch (Exception)
                {
                    // After an exception, the entry and its highlight are dropped only when the
                    // last section file is missing. Otherwise both stay in place for a later run
                    // to try again.
                    if (!_videoProcessor.FileExists(item.HighlightClipLastSection))
                    {
                        _highlightQueueStore.Delete(item);
                        _highlightStore.Delete(highlightData);
                        continue;
                    }
                }
            }

            _isQueueProcessing = false;

            return workdone;
        }

        /// <summary>
        /// Removes a highlight, first from the cloud when it has a CloudId. If the cloud delete
        /// throws, it returns false and leaves everything local untouched. Otherwise it returns
        /// true, even when no highlight had that id.
        /// </summary>
        public async Task<bool> DeleteHighlightAsync(int highlightId)
        {
            Highlight highlight = _highlightStore
                .Query(x => x.Id == highlightId)
                .FirstOrDefault();
            if (highlight != null)
            {
                // Try to delete cloud equivalent too
                if (highlight.CloudId.HasValue)
                {
                    try
                    {
                        await _sportyApi.Highlights.DeleteCloudHighlight(highlight.CloudId.Value);
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }

                // The video and thumbnail files are removed before the record, while their paths
                // can still be read from it.
                var locations = highlight.FileLocations();
                _videoProcessor.DeleteFile(locations.Video.FullFilePath);
                _videoProcessor.DeleteFile(locations.Thumb.FullFilePath);
                _highlightStore.Delete(highlight);
            }

            // The queue entry is looked up on its own, so a queued clip is cleared even when its
            // highlight record was not found.
            var queueitem = _highlightQueueStore
                .Query(x => x.HighlightId == highlightId)
                .FirstOrDefault();
            if (queueitem != null)
                _highlightQueueStore.Delete(queueitem);

            return true;
        }

        /// <summary>
        /// When a cloud copy exists, its name, organisation (0 when null), team and tag ids are
        /// sent to it. The local record is saved whether or not the cloud call succeeds.
        /// </summary>
        public async Task UpdateAsync(Highlight highlight)
        {
            if (highlight.CloudId.HasValue)
            {
                var tagIds = GetHighlightTags(highlight.Id).Select(x => x.TagId).ToArray();
                int? teamId = null, externalId = null;
                if (highlight.TeamId.HasValue)
                {
                    // The highlight's TeamId is the team's local PkId. The request needs the
                    // server's TeamId and ExternalTeamId, which are read from that team row.
                    var team = _teamStore.FirstOrDefault(x => x.PkId == highlight.TeamId.Value);
                    teamId = team.TeamId;
                    externalId = team.ExternalTeamId;
                }
                try
                {
                    await _sportyApi.Highlights.UpdateCloudHighlight(new EditHighlightRequest()
                    {
                        HighlightId = highlight.CloudId.Value,
                        Name = highlight.Name,
                        OrganisationId = highlight.OrganisationId.GetValueOrDefault(),
                        TeamId = teamId,
                        ExternalTeamId = externalId,
                        TagIds = tagIds
                    });
                }
                catch (Exception)
                {
                    // A failed cloud update is ignored; the local copy is still saved.
                }
            }

            _highlightStore.Update(highlight);
        }

        public Highlight GetHighlight(int highlightId)
        {
            return _highlightStore
                .Query(x => x.Id == highlightId)
                .FirstOrDefault();
        }

        /// <summary>
        /// Returns null when the highlight is missing or has no team. Otherwise it returns the team
        /// whose local PkId matches.
        /// </summary>
        public Team GetTeamForHighlight(int highlightId)
        {
            var hl = GetHighlight(highlightId);
            if (hl == null || !hl.TeamId.HasValue) return null;
            return _teamStore.FirstOrDefault(x => x.PkId == hl.TeamId);
        }

        public void AddTagToHighlight(HighlightTag highlightTag)
        {
            _highlightTagStore.Add(highlightTag);
        }

        public void RemoveTagFromHighlight(HighlightTag highlightTag)
        {
            _highlightTagStore.Delete(highlightTag);
        }

        /// <summary>
        /// AddToQueue uses this to copy tags, and the cloud update and upload use it to send tag
        /// ids.
        /// </summary>
        public HighlightTag[] GetHighlightTags(int highlightId)
        {
            return _highlightTagStore.Query(x => x.HighlightId == highlightId).ToArray();
        }

        /// <summary>
        /// Uploads one highlight with its thumbnail and video. It returns silently when the
        /// organisation is 0 or null, when the highlight is already uploaded or uploading, or when
        /// it is not Kept.
        /// </summary>
        public async Task UploadHighlightAsync(int highlightId)
        {
            var highlight = GetHighlight(highlightId);
            if (highlight.OrganisationId == 0) return; // Not logged into an org, so nowhere to send it.

            var tagIds = GetHighlightTags(highlightId).Select(x => x.TagId).ToArray();
            
            // Already uploaded
            if (highlight.CloudId != null)
            {
                return;
            }

            // Already uploading
            if (highlight.IsUploadInProgress())
            {
                return;
            }

            // No organisation to upload to
            if (!highlight.OrganisationId.HasValue)
            {
                return;
            }

            // Only kept highlights are uploaded
            if (highlight.Mode != HighlightType.Kept)
            {
                return;
            }

            // The start time is saved before the request and cleared when the cloud id and URL are
            // stored from the response.
            highlight.UploadStartedOnUtc = DateTime.UtcNow;
            _highlightStore.Update(highlight);


            int? teamId = null, externalId = null;
            Stopwatch sw = new Stopwatch();
            sw.Start();
            if (highlight.TeamId.HasValue)
            {
                var team = _teamStore.FirstOrDefault(x => x.PkId == highlight.TeamId.Value);
                teamId = team.TeamId;
                externalId = team.ExternalTeamId;
            }

            // Both files are resolved from app-relative paths to full paths and sent as data. The
            // creation time goes as a round-trip ("o") UTC string.
            var res = await _sportyApi.Highlights.NewCloudHighlight(new NewHighlightRequest()
            {
                OrganisationId = highlight.OrganisationId.Value,
                Name = highlight.Name,
                TeamId = teamId,
                ExternalTeamId = externalId,
                ThumbnailData = _videoProcessor.GetFileLocation(highlight.AppRelativeThumbImagePath).FullFilePath.PathToBytes(),
                TagIds = tagIds,
                UserCreatedOnUtc = highlight.CreatedOnUtc.UtcDateTime.ToString("o"),
                VideoFileName = Path.GetFileName(highlight.AppRelativeVideoPath),
                VideoData = _videoProcessor.GetFileLocation(highlight.AppRelativeVideoPath).FullFilePath.PathToBytes()
            });
            sw.Stop();
            // Only for the API domain prefix checked here, a toast shows how long the upload took.
            // It is sent to the main thread because this code may resume on another thread.
            if (AppSettings.SportyApiDomain.StartsWith("https://uat"))
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    _dialogService.Toast($"Video took {sw.Elapsed.TotalSeconds} seconds to upload.", false);
                });
            }


            highlight.CloudId = res.HighlightId;
            highlight.CloudUrl = res.VideoUrl;
            highlight.UploadStartedOnUtc = null;

            _highlightStore.Update(highlight);
        }

        /// <summary>
        /// Exports the video to the gallery once. If it was already saved, the method returns
        /// without calling the callback.
        /// </summary>
        public void SaveToGallery(int highlightId, Action<bool> callBack)
        {
            var hl = GetHighlight(highlightId);
            if (hl.WasSavedToGallery) return;

            var floc = _videoProcessor.GetFileLocation(hl.AppRelativeVideoPath);

            _videoProcessor.ExportToGallery(floc.FullFilePath, (success) =>
            {
                if (success)
                {
                    // The highlight is read again inside the callback so the flag is set on the
                    // current stored copy, not the one loaded before the export.
                    hl = GetHighlight(highlightId);
                    hl.WasSavedToGallery = true;
                    _highlightStore.Update(hl);
                }
                callBack?.Invoke(success);
            });
        }

        /// <summary>
        /// Temporary files are deleted only when the queue is empty. Every highlight's video path
        /// is then passed as the keep list for removing orphaned files.
        /// </summary>
        public void CleanUp()
        {
            // Clean temporary files
            var queued = GetQueue().Any();
            if (!queued)
            {
                _videoProcessor.DeleteTempFiles();
            }

            // Clean orphaned
            var files = _highlightStore
                .All()
                .Select(x => x.AppRelativeVideoPath)
                .ToArray();
            _videoProcessor.DeleteOrphanedFiles(files);
        }

        /// <summary>
        /// Uploads each Kept highlight that has no CloudId yet, newest first and one after another.
        /// Each one goes through UploadHighlightAsync's checks.
        /// </summary>
        public async Task UploadAllHighlights()
        {
            var highlights = _highlightStore
                .Query(x => !x.CloudId.HasValue && x.Mode == HighlightType.Kept)
                .OrderByDescending(x => x.Id);
            foreach (var highlight in highlights)
            {
                await UploadHighlightAsync(highlight.Id);
            }
        }
    }
}
