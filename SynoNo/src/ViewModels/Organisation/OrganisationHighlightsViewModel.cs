/*
 * Drives the highlights list page. It loads highlights from the highlight manager into an
 * unfiltered master list and a bound collection that can be filtered and is padded to ten rows. It
 * also processes the video queue, runs a version check until one succeeds, requests device
 * permissions and shows a one-time rotation-lock warning. The constructor wires the commands and
 * executes InitCommand; the Init override downloads tags when connected. Load reloads highlights,
 * waits a second, processes the queue (which reloads again), then runs the update check on the
 * main thread. Toggling search flips IsSearchVisible and raises ToggledSearch with the new state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using SynoNo.Core;
using SynoNo.Core.Abstractions;
using SynoNo.Core.Enums;
using SynoNo.Core.Extensions;
using SynoNo.Data;
using SynoNo.Data.Managers;
using SynoNo.Data.PersistenceModels;
using SynoNo.Data.Stores;
using SynoNo.Managers;
using SynoNo.Pages.ManageHighlight;
using SynoNo.Pages.Organisation;
using SynoNo.Pages.Video;
using SynoNo.Services;
using Plugin.FirebasePushNotification;
using Plugin.Permissions.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SynoNo.ViewModels.Organisation
{
    // ReSharper disable once ClassTooBig
    public class OrganisationHighlightsViewModel : BaseViewModel
    {
        private readonly IHighlightManager _highlightManager;
        private readonly IPermissionManager _permissionManager;
        private readonly IKeyboardHelper _keyboardHelper;
        private readonly IConnectivity _connectivity;
        private readonly IVersionManager _versionManager;
        private readonly ISettingsStore _settingsStore;
        private readonly ITagManager _tagManager;
        /// <summary>
        /// Unfiltered highlights from the manager. FilterHighlights reads from this list, so
        /// LoadHighlights must have run first.
        /// </summary>
        private List<Highlight> _allHighlights;
        private ObservableCollection<Highlight> _highlights;
        private bool _isUpgrading;
        private string _upgradeMessage;

        public string UpgradeMessage
        {
            get => _upgradeMessage;
            set
            {
                if (string.Equals(_upgradeMessage, value, StringComparison.Ordinal))
                    return;

                _upgradeMessage = value;
                OnPropertyChanged();
            }
        }

        public OrganisationHighlightsViewModel(INavigationService navigationService,
            DialogService dialogService,
            IHighlightManager highlightManager,
            ISettingsStore settingsStore,
            ITagManager tagManager,
            IPermissionManager permissionManager,
            IKeyboardHelper keyboardHelper,
            IConnectivity connectivity,
            IVersionManager versionManager) : base(navigationService, dialogService)
        {
            _highlightManager = highlightManager;
            _settingsStore = settingsStore;
            _tagManager = tagManager;
            _permissionManager = permissionManager;
            _keyboardHelper = keyboardHelper;
            _connectivity = connectivity;
            _versionManager = versionManager;

            // Hides the keyboard, empties the search text, then toggles visibility. Because it
            // toggles rather than hides, it assumes the search bar is open when it runs.
            ClearSearchCommand = new Command(() =>
            {
                _keyboardHelper.HideKeyboard();
                Search = string.Empty;
                ToggleSearch();
            });

            ToggleSearchCommand = new Command(ToggleSearch);

            ProcessQueueCommand = new Command(async () => { await ProcessQueueAsync(); });
            NewHighlightCommand = new Command(async () => { await NewHighlight(); });

            // InitCommand runs during construction, before UpgradeMessage is set.
            InitCommand.Execute(null);

            UpgradeMessage = LanguageResources.ProUpgradeMessage;
        }

        /// <summary>
        /// Runs on a background task that the caller does not await. Camera, microphone and photos
        /// are requested in turn, with a one-second pause after each of the first two. Storage is
        /// requested only on Android, and push registration happens only on physical devices. The
        /// rotation-lock prompt comes last.
        /// </summary>
        public void CheckPermissions()
        {
            Task.Run(async () =>
            {
                await _permissionManager.GetPermissionAsync(Permission.Camera);
                await Task.Delay(1000);
                await _permissionManager.GetPermissionAsync(Permission.Microphone);
                await Task.Delay(1000);
                await _permissionManager.GetPermissionAsync(Permission.Photos);

                if (DeviceInfo.Platform == DevicePlatform.Android)
                    await _permissionManager.GetPermissionAsync(Permission.Storage);

                if (DeviceInfo.DeviceType == DeviceType.Physical)
                    await CrossFirebasePushNotification.Current.RegisterForPushNotifications();

                await RotationLockMessage();
            });
        }

        public event EventHandler<bool> ToggledSearch;

        /// <summary>
        /// Kept highlights open ManageAndShare by Id, and UserActionRequired highlights open
        /// EditHighlight with the object itself. Any other mode falls through without navigating.
        /// </summary>
        public async Task EditAndSharePageAsync(Highlight highlight)
        {
            // Highlights still processing, of Dummy mode, or placeholder rows added by
            // Highlights do nothing when tapped.
            if (highlight.IsProcessing || highlight.Mode == HighlightType.Dummy)
                return;

            if (highlight.Mode == HighlightType.Kept)
                await NavigationService.PushAsync(new ManageAndShare(highlight.Id));
            else if (highlight.Mode == HighlightType.UserActionRequired)
                await NavigationService.PushAsync(new EditHighlight(highlight));
        }

        public void FilterHighlights(string filter)
        {
            // A null or whitespace filter restores the full list.
            if (filter.IsNullOrWhiteSpace())
            {
                Highlights = new ObservableCollection<Highlight>(_allHighlights);
                return;
            }

            // A highlight matches if any of four fields contains the filter, ignoring case. For
            // example, "cup" matches the name "World Cup" or a TagsCsv containing "Cup".
            var filtered = _allHighlights
                .Where(x => x.Name.ContainsCaseInsensitive(filter)
                            || x.TagsCsv.ContainsCaseInsensitive(filter)
                            || x.Organisation.ContainsCaseInsensitive(filter)
                            || x.TeamName.ContainsCaseInsensitive(filter))
                .ToArray();

            Highlights = new ObservableCollection<Highlight>(filtered);
        }

        public ObservableCollection<Highlight> Highlights
        {
            get => _highlights;
            set
            {
                if (Equals(_highlights, value))
                    return;

                // Pads the assigned collection in place with empty Highlight rows up to ten. For
                // example, 3 highlights get 7 blank rows, while 12 highlights get none. The
                // collection is built as a copy, so _allHighlights keeps only real items.
                while (value.Count < 10)
                    value.Add(new Highlight());

                _highlights = value;

                OnPropertyChanged();
            }
        }

        public bool IsVisible()
        {
            // True only while the current navigation page is an OrganisationHighlights page.
            return NavigationService.CurrentIsType<OrganisationHighlights>();
        }

        public void Load()
        {
            // The whole sequence runs on a background task so the caller returns at once.
            Task.Run(async () =>
            {
                LoadHighlights();

                // Delay processing the queue
                await Task.Delay(1000);
                await ProcessQueueAsync();
                
                // The flag is set only when UpdateCheck succeeds, so a failed check, for example
                // while offline, is retried on the next Load.
                if (!_didRunUpdateCheck)
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        try
                        {
                            await _versionManager.UpdateCheck();
                            _didRunUpdateCheck = true;
                        }
                        catch (Exception)
                        {
                            // Swallow, maybe offline
                        }
                    });

            });
        }

        private bool _didRunUpdateCheck = false;

        public void LoadHighlights()
        {
            // Replaces both lists from the manager; any active search text is not reapplied to the
            // new collection.
            _allHighlights = _highlightManager.GetHighlights();
            Highlights = new ObservableCollection<Highlight>(_allHighlights);
        }

        /// <summary>
        /// Skipped if the user opted out permanently or the warning already appeared in this run,
        /// which App.RotationWarningShown tracks. A true result from the dialog stores the
        /// permanent opt-out. Either answer marks the warning as shown.
        /// </summary>
        public async Task RotationLockMessage()
        {
            if (_settingsStore.NeverWarnRotationLock)
                return;

            if (App.RotationWarningShown)
                return;

            if (await DialogService.ConfirmAsync("Important", "Please ensure your screen rotation lock is DISABLED whenever you use SynoNo", "Don't remind me again", "OK"))
            {
                _settingsStore.NeverWarnRotationLock = true;
            }

            App.RotationWarningShown = true;
        }

        private bool _isSearchVisible;

        public bool IsSearchVisible
        {
            get => _isSearchVisible;
            set
            {
                if (_isSearchVisible == value)
                    return;

                _isSearchVisible = value;
                OnPropertyChanged();
            }
        }

        private ICommand _newHighlightCommand;

        public ICommand NewHighlightCommand
        {
            get => _newHighlightCommand;
            set
            {
                if (Equals(_newHighlightCommand, value))
                    return;

                _newHighlightCommand = value;
                OnPropertyChanged();
            }
        }

        private Command _processQueueCommand;

        public Command ProcessQueueCommand
        {
            get => _processQueueCommand;
            set
            {
                if (Equals(_processQueueCommand, value))
                    return;

                _processQueueCommand = value;
                OnPropertyChanged();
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
                if (_canCloseAd == value)
                    return;

                _canCloseAd = value;
                OnPropertyChanged();
            }
        }

        private string _search;

        public string Search
        {
            get => _search;
            set
            {
                if (string.Equals(_search, value, StringComparison.Ordinal))
                    return;

                _search = value;
                OnPropertyChanged();
            }
        }

        public string AdUnitId => AppSettings.AdMobBannerAdId;

        private Command _toggleSearchCommand;

        public Command ToggleSearchCommand
        {
            get => _toggleSearchCommand;
            set
            {
                if (Equals(_toggleSearchCommand, value))
                    return;

                _toggleSearchCommand = value;
                OnPropertyChanged();
            }
        }

        private Command _clearSearchCommand;

        public Command ClearSearchCommand
        {
            get => _clearSearchCommand;
            set
            {
                if (Equals(_clearSearchCommand, value))
                    return;

                _clearSearchCommand = value;
                OnPropertyChanged();
            }
        }

        // Only needed once per run, fetch tags from API
        protected override async Task Init()
        {
            // Runs off the calling thread. Offline runs return without downloading, and failures
            // are swallowed, so the tag sync is simply tried again on a later run.
            await Task.Run(async () =>
            {
                try
                {
                    if (!_connectivity.IsConnected)
                        return;

                    // Sync tag table with API
                    await _tagManager.DownloadTags();
                }
                catch (Exception)
                {
                    // Swallow, not important, will just get next time
                }
            });
        }

        private Task NewHighlight()
        {
            // Pushes a new SynoNoera page.
            return NavigationService.PushAsync(new SynoNoera());
        }

        /// <summary>
        /// Shared by Load and ProcessQueueCommand. The queue is processed first, then the list is
        /// reloaded so processed items show, then CleanUp runs. Any exception skips the remaining
        /// steps silently.
        /// </summary>
        private async Task ProcessQueueAsync()
        {
            try
            {
                await _highlightManager.ProcessVideoQueueAsync();
                LoadHighlights();
                _highlightManager.CleanUp();
            }
            catch (Exception)
            {
                // Swallow for now, not important enough to alert
            }
        }

        private void ToggleSearch()
        {
            // Flips visibility and passes the new state to ToggledSearch subscribers.
            IsSearchVisible = !IsSearchVisible;

            ToggledSearch?.Invoke(this, IsSearchVisible);
        }
    }
}
