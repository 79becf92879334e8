/*
 * Drives the screen for editing one recorded highlight video. Assigning Highlight fills in the
 * name, organisation, team, video and thumbnail sources, title and tag list. Choosing an
 * organisation clears the team and starts a background check of whether that organisation has
 * teams, which enables team picking. Tags added or removed are written to the highlight manager at
 * once. Saving copies the edits onto the stored highlight, marks it kept, may save it to the
 * gallery or start an upload, then pops the page. SelectOrganisationAsync needs Organisations,
 * which Init fills.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using SynoNo.Api.Client;
using SynoNo.Core;
using SynoNo.Core.Abstractions;
using SynoNo.Core.Enums;
using SynoNo.Core.EventArgs.FindOrg;
using SynoNo.Core.EventArgs.Team;
using SynoNo.Core.Extensions;
using SynoNo.Core.Models.Files;
using SynoNo.Data.Abstractions;
using SynoNo.Data.Managers;
using SynoNo.Data.PersistenceModels;
using SynoNo.Data.Stores;
using SynoNo.Extensions;
using SynoNo.Pages.Modal;
using SynoNo.Pages.Organisation;
using SynoNo.Pages.Video;
using SynoNo.Services;
using Plugin.MediaManager;
using Plugin.MediaManager.Abstractions;
using Plugin.MediaManager.Abstractions.Enums;
using Xamarin.Forms;

namespace SynoNo.ViewModels.ManageHighlight
{
    using Organisation = SynoNo.Data.PersistenceModels.Organisation;

    public class EditHighlightViewModel : BaseViewModel
    {
        private readonly IHighlightManager _highlightManager;
        private readonly IOrganisationStore _organisationStore;
        private readonly SynoNo.Api.Client.ISportyApi _sportyApi;
        private readonly ITagManager _tagManager;
        private readonly IConnectivity _connectivity;
        private readonly ITeamManager _teamManager;
        private readonly IMessageHub _messageHub;
        private readonly IVideoProcessor _videoProcessor;

        /// <summary>
        /// Raised only when tagging mode opens, after the navigation bar is hidden.
        /// </summary>
        public event EventHandler TaggingShown;

        private bool _isTagging;
        public bool IsTagging
        {
            get => _isTagging;
            set
            {
                if (_isTagging == value)
                {
                    return;
                }

                _isTagging = value;
                OnPropertyChanged(nameof(IsTagging));
            }
        }

        /// <summary>
        /// Holds the tags added in the current tagging session; ToggleTaggingMode clears it on both
        /// open and close, and RemoveTag leaves it untouched.
        /// </summary>
        private ObservableCollection<HighlightTag> _tempTags = new ObservableCollection<HighlightTag>();
        public ObservableCollection<HighlightTag> TempTags
        {
            get => _tempTags;
            set
            {
                if (Equals(_tempTags, value)) return;
                _tempTags = value;
                OnPropertyChanged(nameof(TempTags));
            }
        }

        /// <summary>
        /// Opening hides the navigation bar and raises TaggingShown; closing shows the bar again.
        /// Either way TempTags starts empty.
        /// </summary>
        void ToggleTaggingMode(bool isTagging)
        {
            IsTagging = isTagging;
            TempTags.Clear();
            if (isTagging)
            {
                NavigationService.SetHasNavigationBar(false);
                TaggingShown?.Invoke(this, EventArgs.Empty);
                
            }
            else
            {
                NavigationService.SetHasNavigationBar(true);
            }
        }

        private Command _openTaggingCommand;
        public Command OpenTaggingCommand
        {
            get => _openTaggingCommand;
            set
            {
                if (Equals(_openTaggingCommand, value)) return;
                _openTaggingCommand = value;
                OnPropertyChanged(nameof(OpenTaggingCommand));
            }
        }

        private Command _closeTaggingCommand;
        public Command CloseTaggingCommand
        {
            get => _closeTaggingCommand;
            set
            {
                if (Equals(_closeTaggingCommand, value)) return;
                _closeTaggingCommand = value;
                OnPropertyChanged(nameof(CloseTaggingCommand));
            }
        }

        public async Task PlayVideoFullScreenAsync()
        {
            // Uses the current VideoPath, which is either a cloud URL or a local path, so
            // Highlight must be set first.
            await NavigationService.PushAsync(new FullScreenPlayer(VideoPath, Highlight.Id, VideoPlayerCloseAction.Pop), false, true);
        }

        private IMediaManager MediaManager => CrossMediaManager.Current;

        private Command _removeTagCommand;
        public Command RemoveTagCommand
        {
            get => _removeTagCommand;
            set
            {
                if (Equals(_removeTagCommand, value)) return;
                _removeTagCommand = value;
                OnPropertyChanged(nameof(RemoveTagCommand));
            }
        }

        /// <summary>
        /// Runs on the thread pool. The entry with Id -1 is appended last, so it shows at the end
        /// of the action sheet, and SelectOrganisationAsync knows it by that Id.
        /// </summary>
        protected override Task Init() => Task.Run(() =>
        {
            Organisations = _organisationStore.All();
            Organisations.Add(new Organisation { Id = -1, Name = "Add club or school" });
        });

        /// <summary>
        /// Fixed 50 units per tag, e.g. 3 tags give 150. It is 0 before Highlight has set Tags.
        /// Changes to the list don't notify this value, so the Tags setter, AddTag and RemoveTag
        /// raise it themselves.
        /// </summary>
        public int TagListHeight
        {
            get
            {
                if (Tags == null) return 0;
                return Tags.Count * 50;
            }
        }

        private Command _selectTeamCommand;
        public Command SelectTeamCommand
        {
            get => _selectTeamCommand;
            set
            {
                if (Equals(_selectTeamCommand, value)) return;
                _selectTeamCommand = value;
                OnPropertyChanged(nameof(SelectTeamCommand));
            }
        }

        private async Task SelectTeamAsync()
        {
            // Teams are scoped to an organisation, so team picking stops here without one.
            if (!OrganisationId.HasValue)
            {
                await DialogService.AlertAsync(
                    "Organisation required",
                    "Please select an organisation first.",
                    "OK"
                    );

                return;
            }

            // Passes the current team id, or 0 when none is set.
            var selectTeamsPage = new SelectSport(
                OrganisationId.Value,
                TeamPkId ?? 0
                );

            // The handler is attached to each new page instance.
            selectTeamsPage.TeamsPicked += SelectTeamsPageOnTeamsPicked;

            await NavigationService.PushAsync(selectTeamsPage, false, true);
        }

        /// <summary>
        /// Sets only the team fields; OrganisationId is not touched, so they are not cleared again.
        /// </summary>
        private void SelectTeamsPageOnTeamsPicked(object sender, TeamsPickedArgs e)
        {
            TeamPkId = e.Id;
            Team = e.TeamName;
        }

        private int? _teamPkId;
        public int? TeamPkId
        {
            get => _teamPkId;
            set
            {
                if (_teamPkId == value) return;
                _teamPkId = value;
                OnPropertyChanged(nameof(TeamPkId));
            }
        }

        private async Task SelectOrganisationAsync()
        {
            var names = Organisations.Select(x => x.Name).ToArray();

            var selection = await DialogService.ActionSheetAsync(
                "Highlight for",
                "Cancel",
                null,
                names
            );

            // The choice is matched back by name, so Cancel or any text that isn't an organisation
            // name leaves the selection as it was. If two organisations share a name, First takes
            // the earlier one.
            var hasOrg = Organisations.Any(x => x.Name == selection);

            if (hasOrg)
            {
                var org = Organisations.First(x => x.Name == selection);

                // The -1 entry opens the organisation search page instead; its handler sets the
                // result later.
                if (org.Id == -1)
                {
                    var findOrg = new FindOrganisation(true);
                    findOrg.SelectedOrganisation += FindOrgOnSelectedOrganisation;
                    await NavigationService.PushAsync(findOrg, false, true);
                }
                else
                {
                    // The name is set before the id because the OrganisationId setter clears the
                    // team whenever the id changes.
                    Organisation = org.Name;
                    OrganisationId = org.Id;
                }
            }
        }

        private void FindOrgOnSelectedOrganisation(object sender, SelectedOrganisation e)
        {
            Organisation = e.OrganisationName;
            OrganisationId = e.OrganisationId;
        }

        public string AdUnitId
        {
            get
            {
                return AppSettings.AdMobBannerAdId;
            }
        }

        /// <summary>
        /// Starts true.
        /// </summary>
        private bool _canCloseAd = true;
        public bool CanCloseAd
        {
            get => _canCloseAd;
            set
            {
                if (_canCloseAd == value) return;
                _canCloseAd = value;
                OnPropertyChanged(nameof(CanCloseAd));
            }
        }

        private Command _selectOrganisationCommand;
        public Command SelectOrganisationCommand
        {
            get => _selectOrganisationCommand;
            set
            {
                if (Equals(_selectOrganisationCommand, value)) return;
                _selectOrganisationCommand = value;
                OnPropertyChanged(nameof(SelectOrganisationCommand));
            }
        }

        private async Task SaveHighlightAsync()
        {
            IsLoading = true;

            // Reloads the stored highlight by id and copies the bound edits onto it, rather than
            // saving the bound Highlight object.
            var highlight = _highlightManager.GetHighlight(Highlight.Id);  
            highlight.Organisation = Organisation;
            highlight.OrganisationId = OrganisationId;
            highlight.TeamId = TeamPkId;
            // A missing team is stored as an empty name.
            highlight.TeamName = Team ?? "";
            highlight.Name = Name;

            // Moving out of UserActionRequired means the page is titled "Edit Highlight" when the
            // highlight is next assigned.
            highlight.Mode = HighlightType.Kept;

            // Joins tag names in list order, e.g. "goal" and "assist" give "goal,assist"; no tags
            // give "".
            highlight.TagsCsv = string.Join(",", Tags.Select(x => x.TagName)) ?? "";

            await _highlightManager.UpdateAsync(highlight);

            try
            {
                // Gallery saving runs only for a highlight not yet marked as saved there.
                if (!highlight.WasSavedToGallery)
                {
                    _highlightManager.SaveToGallery(Highlight.Id, (o) => { });
                }
            } catch (Exception e)
            {

            }

            // Upload starts only when the highlight has no cloud id, no upload is running, the
            // device is connected and the organisation id is positive. A null id compares false
            // here.
            if (highlight.CloudId == null && !highlight.IsUploadInProgress() && _connectivity.IsConnected
                && OrganisationId > 0)
            {
                try
                {
                    _highlightManager.UploadHighlightAsync(highlight.Id);
                }
                catch (Exception e)
                {

                }
            }

            // IsLoading is reset only after the pop completes.
            await NavigationService.PopAsync(true);

            IsLoading = false;
        }

        private bool _isAdVisible;
        public bool IsAdVisible
        {
            get => _isAdVisible;
            set
            {
                if (_isAdVisible == value) return;
                _isAdVisible = value;
                OnPropertyChanged(nameof(IsAdVisible));
            }
        }

        private ICollection<Organisation> _organisations;
        public ICollection<Organisation> Organisations
        {
            get => _organisations;
            set
            {
                if (Equals(_organisations, value)) return;
                _organisations = value;
                OnPropertyChanged(nameof(Organisations));
            }
        }

        private async Task DeleteHighlightAsync()
        {
            // Nothing is deleted unless the user confirms.
            var confirm = await DialogService.ConfirmAsync(
                    "Delete Highlight?",
                    "Are you sure you want to delete this highlight? It can not be recovered.",
                    "Delete",
                    "Cancel"
                    );

            if (!confirm) return;

            var result = await _highlightManager.DeleteHighlightAsync(Highlight.Id);

            // On success the page is popped; on failure the user stays on it and sees an alert.
            if (result)
            {
                await NavigationService.PopAsync(true);
            }
            else
            {
                await DialogService.AlertAsync(
                    "Error",
                    "Unable to delete the video, please try again.",
                    "OK"
                    );
            }
        }

        private Command _deleteHighlightCommand;
        public Command DeleteHighlightCommand
        {
            get => _deleteHighlightCommand;
            set
            {
                if (Equals(_deleteHighlightCommand, value)) return;
                _deleteHighlightCommand = value;
                OnPropertyChanged(nameof(DeleteHighlightCommand));
            }
        }

        private Command _saveHighlightCommand;
        public Command SaveHighlightCommand
        {
            get => _saveHighlightCommand;
            set
            {
                if (Equals(_saveHighlightCommand, value)) return;
                _saveHighlightCommand = value;
                OnPropertyChanged(nameof(SaveHighlightCommand));
            }
        }

        /// <summary>
        /// Needs an organisation and a non-blank name. Both of those setters raise this property.
        /// </summary>
        public bool CanSave => OrganisationId.HasValue && !Name.IsNullOrWhiteSpace();

        /// <summary>
        /// Any change clears Team and TeamPkId. For this reason the Highlight setter assigns the
        /// team after the organisation, or the stored team would be wiped.
        /// </summary>
        private int?_organisationId;
        public int? OrganisationId
        {
            get => _organisationId;
            set
            {
                if (_organisationId == value) return;
                Team = null;
                TeamPkId = null;
                _organisationId = value;
                OnPropertyChanged(nameof(CanSave));
                OnPropertyChanged(nameof(OrganisationId));

                // Only a positive id asks the server about teams; null, 0 or the -1 entry turn
                // team picking off at once.
                if (value != null && value > 0)
                {
                    UpdateCanPickTeam(value.Value);
                }
                else
                {
                    CanPickTeam = false;
                }
            }
        }

        private bool _canPickTeam;
        public bool CanPickTeam
        {
            get => _canPickTeam;
            set
            {
                if (_canPickTeam == value) return;
                _canPickTeam = value;
                OnPropertyChanged(nameof(CanPickTeam));
            }
        }

        private void UpdateCanPickTeam(int orgId)
        {
            // This call is fire-and-forget, so OrganisationId returns at once and CanPickTeam is
            // set later, off the UI thread. A response for an organisation no longer chosen is
            // dropped; offline (no response) no team can be picked, and errors are shown.
            Task.Run(() => ErrorWrapperAsync(async () => {
                var response = await _sportyApi.Teams.Any(orgId);
                if (OrganisationId != orgId) return;
                CanPickTeam = response?.HasTeams ?? false;
                if (CanPickTeam)
                {
                    // Teams are downloaded locally only when the server reports some, so the team
                    // picker has data to show.
                    await _teamManager.DownloadTeams(orgId);
                }
            }));
            }

        private string _organisation;
        public string Organisation
        {
            get => _organisation;
            set
            {
                if (string.Equals(_organisation, value, StringComparison.Ordinal)) return;
                _organisation = value;
                OnPropertyChanged(nameof(Organisation));
            }
        }

        private string _team;
        public string Team
        {
            get => _team;
            set
            {
                if (string.Equals(_team, value, StringComparison.Ordinal)) return;
                _team = value;
                OnPropertyChanged(nameof(Team));
            }
        }

        private string _name;
        public string Name
        {
            get => _name;
            set
            {
                if (string.Equals(_name, value, StringComparison.Ordinal)) return;
                _name = value;
                OnPropertyChanged(nameof(CanSave));
                OnPropertyChanged(nameof(Name));
            }
        }

        private Highlight _highlight;

        /// <summary>
        /// A snapshot loaded once in the constructor; SearchTagsAsync matches only against it.
        /// </summary>
        private SynoNo.Data.PersistenceModels.Tag[] _allTags;
        private bool _isUpgrading;

        public Highlight Highlight
        {
            get => _highlight;
            set
            {
                if (Equals(_highlight, value)) return;
                // Name, organisation and team are assigned before _highlight. The team comes after
                // OrganisationId because that setter clears the team fields.
                Name = value.Name;
                Organisation = value.Organisation;
                OrganisationId = value.OrganisationId;
                Team = value.TeamName;
                TeamPkId = value.TeamId;
                var (file, thumb) = value.FileLocations();
                // The cloud thumbnail URL wins when present; otherwise the local thumbnail path is
                // used.
                VideoThumbnail = value.CloudThumbUrl.IsNullOrWhiteSpace() ? thumb.FullFilePath : value.CloudThumbUrl;
                // The cloud video URL wins when present; otherwise the local file path goes
                // through ToLocalIfNeeded.
                VideoPath = value.CloudUrl.IsNullOrWhiteSpace() ? file.FullFilePath.ToLocalIfNeeded() : value.CloudUrl;
                // Must be stored before the tag lookup, which reads Highlight.Id through the
                // property.
                _highlight = value;
                OnPropertyChanged(nameof(Highlight));
                var tags = _highlightManager.GetHighlightTags(Highlight.Id);
                Tags = new ObservableCollection<HighlightTag>(tags);
                // A highlight awaiting a user decision gets the "Save or Delete" title; every
                // other mode gets "Edit Highlight".
                if (value.Mode == HighlightType.UserActionRequired)
                {
                    Title = "Save or Delete";
                }
                else
                {
                    Title = "Edit Highlight";
                }
            }
        }

        private string _videoPath;
        public string VideoPath
        {
            get => _videoPath;
            set
            {
                if (string.Equals(_videoPath, value, StringComparison.Ordinal)) return;
                _videoPath = value;
                OnPropertyChanged("VideoPath");
            }
        }

        private string _videoThumbnail;
        public string VideoThumbnail
        {
            get => _videoThumbnail;
            set
            {
                if (string.Equals(_videoThumbnail, value, StringComparison.Ordinal)) return;
                _videoThumbnail = value;
                OnPropertyChanged(nameof(VideoThumbnail));
            }
        }

        public bool FileExists()
        {
            // Any path starting with "http" in any case, including https, counts as present
            // without a check; other paths go to the video processor.
            if (VideoPath.ToLower().StartsWith("http")) return true;

            return _videoProcessor.FileExists(VideoPath);
        }

        public Task Pop()
        {
            return NavigationService.PopAsync(false);
        }

        /// <summary>
        /// Also raises PlayPause, which is derived from this status.
        /// </summary>
        private MediaPlayerStatus _playerStatus;
        public MediaPlayerStatus PlayerStatus
        {
            get => _playerStatus;
            set
            {
                if (_playerStatus == value) return;
                _playerStatus = value;
                OnPropertyChanged(nameof(PlayPause));
                OnPropertyChanged(nameof(PlayerStatus));
            }
        }

        /// <summary>
        /// Returns one fixed glyph for Playing and the other for every other status.
        /// </summary>
        public string PlayPause
        {
            get
            {
                if (PlayerStatus == MediaPlayerStatus.Playing)
                {
                    return "\uF04C";
                }
                else
                {
                    return "\uF144";
                }
            }
        }

        /// <summary>
        /// Case-insensitive prefix match over the snapshot, e.g. "go" matches "Goal" and
        /// "GOALKEEPER". An empty search matches every tag. Runs on the thread pool and replaces
        /// the whole suggestion collection.
        /// </summary>
        public Task SearchTagsAsync(string search) => Task.Run(() =>
        {
            var matches = _allTags
                .Where(x => x.Name.StartsWith(search, StringComparison.InvariantCultureIgnoreCase))
                .ToArray();

            TagSuggestions = new ObservableCollection<SynoNo.Data.PersistenceModels.Tag>(matches);
        });

        private ObservableCollection<SynoNo.Data.PersistenceModels.Tag> _tagSuggestions;
        public ObservableCollection<SynoNo.Data.PersistenceModels.Tag> TagSuggestions
        {
            get => _tagSuggestions;
            set
            {
                if (Equals(_tagSuggestions, value)) return;
                _tagSuggestions = value;
                OnPropertyChanged(nameof(TagSuggestions));
            }
        }

        /// <summary>
        /// Duplicates are checked by tag name, not id, so an existing name is ignored. A new tag
        /// goes into Tags and TempTags and is stored right away, not on Save; Save then writes the
        /// CSV from Tags.
        /// </summary>
        public void AddTag(int tagId, string tagName)
        {
            HighlightTag temp = new HighlightTag { HighlightId = Highlight.Id, TagId = tagId, TagName = tagName };
            var hasTag = Tags.Any(x => x.TagName == tagName);
            if (hasTag) return;

            Tags.Add(temp);
            TempTags.Add(temp);
            // The listed tag is the stored row itself, so RemoveTag deletes that row.
            _highlightManager.AddTagToHighlight(temp);

            OnPropertyChanged(nameof(TagListHeight));
        }

        public void RemoveTag(HighlightTag tag)
    {
            // A null command parameter is ignored.
            if (tag is null) return;
            
            // Removed from the visible list and from the store, but not from TempTags.
            Tags.Remove(tag);
            _highlightManager.RemoveTagFromHighlight(tag);

            OnPropertyChanged(nameof(TagListHeight));
        }

        /// <summary>
        /// Replaced as a whole by the Highlight setter; AddTag and RemoveTag change it in place.
        /// </summary>
        private ObservableCollection<HighlightTag> _tags;
        public ObservableCollection<HighlightTag> Tags
        {
            get => _tags;
            set
            {
                if (Equals(_tags, value)) return;
                _tags = value;
                OnPropertyChanged(nameof(TagListHeight));
                OnPropertyChanged(nameof(Tags));
            }
        }

        public EditHighlightViewModel(
            INavigationService navigationService,
            DialogService dialogService,
            IHighlightManager highlightManager,
            IOrganisationStore organisationStore,
            ISportyApi sportyApi,
            ITagManager tagManager,
            IConnectivity connectivity,
            ITeamManager teamManager,
            IMessageHub messageHub,
            IVideoProcessor videoProcessor
            )
            : base(navigationService, dialogService)
        {
            _highlightManager = highlightManager;
            _organisationStore = organisationStore;
            _sportyApi = sportyApi;
            _tagManager = tagManager;
            _connectivity = connectivity;
            _teamManager = teamManager;
            _messageHub = messageHub;
            _videoProcessor = videoProcessor;
            // Each async command wraps its method in a lambda. RemoveTagCommand takes the
            // HighlightTag as its parameter.
            DeleteHighlightCommand = new Command(async () => await DeleteHighlightAsync());
            SaveHighlightCommand = new Command(async () => await SaveHighlightAsync());
            SelectOrganisationCommand = new Command(async () => await SelectOrganisationAsync());
            SelectTeamCommand = new Command(async () => await SelectTeamAsync());
            RemoveTagCommand = new Command<HighlightTag>(RemoveTag);
            CloseTaggingCommand = new Command(() => ToggleTaggingMode(false));
            OpenTaggingCommand = new Command(() => ToggleTaggingMode(true));
            // All tags are read once, synchronously, when the view model is built.
            _allTags = _tagManager.AllTags().ToArray();
            // Starts empty so the suggestion binding has a list before the first search.
            TagSuggestions = new ObservableCollection<Data.PersistenceModels.Tag>();
        }
    }
}
