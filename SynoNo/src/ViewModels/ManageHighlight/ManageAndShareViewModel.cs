/*
 * Backs the screen for a single saved highlight. Load reads the highlight through
 * IHighlightManager into bindable properties and lists the other kept highlights. The commands
 * then act on HighlightId and VideoPath, so Load must run before any of them. Highlights that
 * belong to an organisation are shared as a link, uploading the video first if it has no CloudId,
 * while others are shared as a local file. Each property setter raises PropertyChanged only when
 * the value actually changes.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using SynoNo.Core;
using SynoNo.Core.Abstractions;
using SynoNo.Core.Enums;
using SynoNo.Core.Extensions;
using SynoNo.Data.Managers;
using SynoNo.Extensions;
using SynoNo.Managers;
using SynoNo.Pages.ManageHighlight;
using SynoNo.Pages.Video;
using SynoNo.Services;
using Xamarin.Forms;

namespace SynoNo.ViewModels.ManageHighlight
{
    public class ManageAndShareViewModel : BaseViewModel
    {
        private readonly IConnectivity _connectivity;
        private readonly IHighlightManager _highlightManager;
        private readonly IPermissionManager _permissionManager;
        private readonly IShareService _shareService;

        private DateTime _createDate;
        private Command _deleteCommand;
        private Command _editCommand;
        private int _highlightId;
        private ObservableCollection<Data.PersistenceModels.Highlight> _highlights;
        private bool _isSharing;
        private string _name;
        private Command _openCommand;
        private string _organisation;
        private Command _playVideoCommand;
        private Command _saveToGalleryCommand;
        private Command _selectHighlightCommand;
        private Command _shareCommand;
        private string _tags;
        private string _team;
        private string _videoPath;
        private string _videoThumbnail;

        public ManageAndShareViewModel(
            INavigationService navigationService,
            IDialogService dialogService,
            IHighlightManager highlightManager,
            IShareService shareService,
            IConnectivity connectivity,
            IPermissionManager permissionManager) : base(navigationService, dialogService)
        {
            _highlightManager = highlightManager;
            _shareService = shareService;
            _connectivity = connectivity;
            _permissionManager = permissionManager;

            PlayVideoCommand = new Command(async () =>
            {
                await PlayVideoAsync(false);
            });

            EditCommand = new Command(async () => { await EditAsync(); });
            OpenCommand = new Command(() => { Device.OpenUri(new Uri(VideoPath.ToLocalIfNeeded())); });
            DeleteCommand = new Command(async () => { await DeleteAsync(); });
            ShareCommand = new Command(async () => { await ShareAsync(); });
        }

        public DateTime CreateDate
        {
            get => _createDate;
            set
            {
                // This equality guard, like the ones in the other setters, stops bindings from
                // getting redundant change notifications.
                if (DateTime.Equals(_createDate, value)) return;
                _createDate = value;
                OnPropertyChanged();
            }
        }

        public Command DeleteCommand
        {
            get => _deleteCommand;
            set
            {
                if (Equals(_deleteCommand, value)) return;
                _deleteCommand = value;
                OnPropertyChanged();
            }
        }

        public string DownloadIcon => "downloadwhite.png";

        public Command EditCommand
        {
            get => _editCommand;
            set
            {
                if (Equals(_editCommand, value)) return;
                _editCommand = value;
                OnPropertyChanged();
            }
        }

        public int HighlightId
        {
            get => _highlightId;
            set
            {
                if (_highlightId == value) return;
                _highlightId = value;
                OnPropertyChanged();
            }
        }

        public ObservableCollection<Data.PersistenceModels.Highlight> Highlights
        {
            get => _highlights;
            set
            {
                if (Equals(_highlights, value)) return;
                _highlights = value;
                OnPropertyChanged();
            }
        }

        public bool IsSharing
        {
            get => _isSharing;
            set
            {
                if (_isSharing == value) return;
                _isSharing = value;
                OnPropertyChanged();
            }
        }

        public string Name
        {
            get => _name;
            set
            {
                // The comparison is ordinal, so a change only in letter case still counts as a
                // change.
                if (string.Equals(_name, value, StringComparison.Ordinal)) return;
                _name = value;
                OnPropertyChanged();
            }
        }

        public Command OpenCommand
        {
            get => _openCommand;
            set
            {
                if (Equals(_openCommand, value)) return;
                _openCommand = value;
                OnPropertyChanged();
            }
        }

        public string Organisation
        {
            get => _organisation;
            // Organisation, Team and Tags have private setters, so only Load fills them.
            private set
            {
                if (string.Equals(_organisation, value, StringComparison.Ordinal)) return;
                _organisation = value;
                OnPropertyChanged();
            }
        }

        public Command PlayVideoCommand
        {
            get => _playVideoCommand;
            set
            {
                if (Equals(_playVideoCommand, value)) return;
                _playVideoCommand = value;
                OnPropertyChanged();
            }
        }

        public Command SaveToGalleryCommand
        {
            get => _saveToGalleryCommand;
            set
            {
                if (Equals(_saveToGalleryCommand, value)) return;
                _saveToGalleryCommand = value;
                OnPropertyChanged();
            }
        }

        public Command SelectHighlightCommand
        {
            get => _selectHighlightCommand;
            set
            {
                if (Equals(_selectHighlightCommand, value)) return;
                _selectHighlightCommand = value;
                OnPropertyChanged();
            }
        }

        public Command ShareCommand
        {
            get => _shareCommand;
            set
            {
                if (Equals(_shareCommand, value)) return;
                _shareCommand = value;
                OnPropertyChanged();
            }
        }

        public string Tags
        {
            get => _tags;
            private set
            {
                if (string.Equals(_tags, value, StringComparison.Ordinal)) return;
                _tags = value;
                OnPropertyChanged();
            }
        }

        public string Team
        {
            get => _team;
            private set
            {
                if (string.Equals(_team, value, StringComparison.Ordinal)) return;
                _team = value;
                OnPropertyChanged();
            }
        }

        public string VideoPath
        {
            get => _videoPath;
            set
            {
                if (string.Equals(_videoPath, value, StringComparison.Ordinal)) return;
                _videoPath = value;
                OnPropertyChanged();
            }
        }

        public string VideoThumbnail
        {
            get => _videoThumbnail;
            set
            {
                if (string.Equals(_videoThumbnail, value, StringComparison.Ordinal)) return;
                _videoThumbnail = value;
                OnPropertyChanged();
            }
        }

        public void Load(int highlightId)
        {
            var highlight = _highlightManager.GetHighlight(highlightId);
            if (highlight == null)
            {
                // When the highlight no longer exists, the page is popped without being awaited,
                // and the existing properties stay as they were.
                NavigationService.PopAsync();
                return;
            }

            var (video, thumbnail) = highlight.FileLocations();

            // HighlightId is set before the filter below, which reads it to leave the current
            // highlight out of the list.
            HighlightId = highlightId;
            VideoThumbnail = thumbnail.FullFilePath;
            VideoPath = video.FullFilePath;
            Name = highlight.Name;
            Organisation = highlight.Organisation;
            Team = highlight.TeamName;
            Tags = highlight.TagsCsv;
            CreateDate = highlight.CreateDate;


            // For kept highlights with ids 1, 2 and 3, loading id 2 lists 1 and 3; highlights in
            // any other mode are left out.
            var highlights = _highlightManager.GetHighlights().Where(x =>
                x.Mode == HighlightType.Kept &&
                x.Id != HighlightId);
            Highlights = new ObservableCollection<Data.PersistenceModels.Highlight>(highlights);
        }

        public async Task PlayVideoAsync(bool wasRotated)
        {
            await NavigationService.PushAsync(new FullScreenPlayer(VideoPath, HighlightId, VideoPlayerCloseAction.Pop,
                !wasRotated));
        }

        public async Task SelectHighlightAsync(int id)
        {
            IsLoading = true;
            // Load runs on a thread-pool thread, so its property updates, and any pop it triggers,
            // happen off the UI thread.
            await Task.Run(() => { Load(id); });
            IsLoading = false;
        }

        public async Task ShareAsync(Data.PersistenceModels.Highlight highlight, bool fileMode = false)
        {
            if (!fileMode)
            {
                // Link mode builds the URL by putting CloudId into AppSettings.ShareFormat, so
                // CloudId must be set before this call.
                var uri = string.Format(AppSettings.ShareFormat, highlight.CloudId);
                await _shareService.ShareUriAsync(
                    highlight.Name,
                    uri,
                    $"{highlight.Organisation} video highlight",
                    $"Check out this {AppSettings.TrimmedVideoLength} second video highlight for {highlight.Organisation} ");
            }
            else
            {
                try
                {
                    // File mode shares the local video file, and any exception is shown to the
                    // user as an alert.
                    await _shareService.ShareFileAsync(highlight.Name, highlight.FileLocations().Video.FullFilePath);
                }
                catch (Exception ex)
                {
                    await DialogService.AlertAsync("Oops", ex.Message, "OK");
                }
            }
        }

        async Task DeleteAsync()
        {
            var confirm = await DialogService.ConfirmAsync("Delete Highlight?",
                "Are you sure you want to delete this highlight? It can not be recovered.", "Delete", "Cancel");
            if (!confirm)
                return;

            IsLoading = true;
            // Waits briefly after IsLoading is set, before the delete starts.
            await Task.Delay(100);
            await ErrorWrapperAsync(async () =>
            {
                // The page is popped only after the delete has finished.
                await _highlightManager.DeleteHighlightAsync(HighlightId);
                await NavigationService.PopAsync();
            });
        }

        private async Task EditAsync()
        {
            // The highlight is read again from the manager instead of being built from the bound
            // properties.
            var highlight = _highlightManager.GetHighlight(HighlightId);

            await NavigationService.PushAsync(new EditHighlight(highlight));
        }

        private async Task ShareAsync()
        {
            // While a share is running, further taps return at once.
            if(IsSharing)
                return;
            IsSharing = true;
            var high = _highlightManager.GetHighlight(HighlightId);
            // A positive OrganisationId selects link sharing, so a highlight with OrganisationId 0
            // is shared as a file.
            if (high.OrganisationId > 0)
                await UploadAndShareUrl(high);
            else
                await ShareAsync(high, true);
            IsSharing = false;
        }

        private async Task UploadAndShareUrl(Data.PersistenceModels.Highlight high)
        {
            // A highlight that already has a CloudId is shared straight away, with no upload.
            if (high.CloudId != null)
            {
                await ErrorWrapperAsync(() => ShareAsync(high, false));
            }
            else
            {
                await ErrorWrapperAsync(async () =>
                {
                    if (!_connectivity.IsConnected)
                    {
                        await DialogService.AlertAsync("Offline",
                            "You must have an active internet connection to upload this clip for sharing.", "OK");
                        return;
                    }

                    if (high.IsUploadInProgress())
                    {
                        await DialogService.AlertAsync("Upload in progress",
                            "The video is uploading...", "OK");
                        return;
                    }

                    // The upload works on the stored record, so the highlight is read again to see
                    // whether it now has a CloudId.
                    await _highlightManager.UploadHighlightAsync(HighlightId);
                    high = _highlightManager.GetHighlight(HighlightId);

                    // A missing CloudId after the upload means no link can be made, so the user is
                    // told and nothing is shared.
                    if (high.CloudId == null)
                    {
                        await DialogService.AlertAsync("Upload pending",
                            "The video has not yet been uploaded, please check your network connection and try again.",
                            "OK");
                        return;
                    }

                    await ShareAsync(high, false);
                });
            }
        }
    }
}
