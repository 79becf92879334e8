/*
 * Backs the side drawer by listing stored organisations and offering commands to open settings, to
 * add an organisation through the FindOrganisation page, and to delete one after confirmation.
 * LoadOrgs rebuilds the Organisations collection from IOrganisationStore at construction through
 * InitCommand, after each delete, and whenever a FindOrganisationViewModel sends
 * OrganisationsChanged over IMessageHub. Replacing the collection also refreshes
 * OrganisationListHeight. Only the settings, add and delete commands are assigned here; the other
 * command properties stay null unless set from outside. Dispose removes the hub registrations,
 * after which messages no longer trigger reloads.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using SynoNo.Core;
using SynoNo.Core.Abstractions;
using SynoNo.Core.Enums;
using SynoNo.Data.PersistenceModels;
using SynoNo.Data.Stores;
using SynoNo.Pages;
using SynoNo.Pages.Organisation;
using SynoNo.Services;
using SynoNo.ViewModels.Organisation;
using Plugin.FirebasePushNotification;
using Xamarin.Forms;

namespace SynoNo.ViewModels
{
    public class MainDrawerViewModel : BaseViewModel, IDisposable

    {
        private readonly IOrganisationStore _organisationStore;
	    private readonly IMessageHub _messageHub;

        private Command           _usernameHitCommand;
        private Command           _settingsCommand;
        private Command           _changeEmailCommand;
        private Command           _changePasswordCommand;
        private Command           _loginCommand;
        private bool              _isLoggedIn;
        private Command           _addOrganisationCommand;
        private Command<SynoNo.Data.PersistenceModels.Organisation> _deleteOrganisationCommand;
        private Command           _logoutCommand;
        private bool              _isAuthProvider;
        private string            _userName = "";
        private ObservableCollection<SynoNo.Data.PersistenceModels.Organisation> _organisations;

        /// <summary>
        /// The commands are assigned before InitCommand runs. Init here is synchronous, so
        /// Organisations is already filled when Execute returns, before the hub subscription is
        /// made.
        /// </summary>
        public MainDrawerViewModel(INavigationService navigationService, DialogService dialogService, IOrganisationStore organisationStore, IMessageHub messageHub) : base(navigationService, dialogService)
        {
            _organisationStore = organisationStore;
	        _messageHub = messageHub;

            SettingsCommand = new Command(async () => { await SettingsAsync(); });
            DeleteOrganisationCommand = new Command<SynoNo.Data.PersistenceModels.Organisation>(async org => { await DeleteOrganisationAsync(org); });
            AddOrganisationCommand = new Command(async () => { await AddOrganisationAsync(); });
            InitCommand.Execute(null);
            // The handler runs for messages on the OrganisationsChanged key whose sender type is
            // FindOrganisationViewModel. The registration stays in place until Dispose removes it.
            messageHub.Subscribe<FindOrganisationViewModel>(this, MessagingKeys.OrganisationsChanged, OrganisationsChanged);
        }

        public Command UsernameHitCommand
        {
            get => _usernameHitCommand;
            set
            {
                if (Equals(_usernameHitCommand, value)) return;
                _usernameHitCommand = value;
                OnPropertyChanged();
            }
        }

        public Command SettingsCommand
        {
            get => _settingsCommand;
            set
            {
                if (Equals(_settingsCommand, value)) return;
                _settingsCommand = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Pushes a new Settings page on each invocation. The two boolean flags are passed to
        /// INavigationService.PushAsync unchanged.
        /// </summary>
        private Task SettingsAsync()
        {
            var page = new Settings();
            return NavigationService.PushAsync(page, false, true);
        }

        public Command ChangeEmailCommand
        {
            get => _changeEmailCommand;
            set
            {
                if (Equals(_changeEmailCommand, value)) return;
                _changeEmailCommand = value;
                OnPropertyChanged();
            }
        }


        public Command ChangePasswordCommand
        {
            get => _changePasswordCommand;
            set
            {
                if (Equals(_changePasswordCommand, value)) return;
                _changePasswordCommand = value;
                OnPropertyChanged();
            }
        }

        public Command LoginCommand
        {
            get => _loginCommand;
            set
            {
                if (Equals(_loginCommand, value)) return;
                _loginCommand = value;
                OnPropertyChanged();
            }
        }

        public bool IsLoggedIn
        {
            get => _isLoggedIn;
            set
            {
                if (_isLoggedIn == value) return;
                _isLoggedIn = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The sender is ignored, and the whole list is reloaded from the store rather than
        /// patched.
        /// </summary>
        private void OrganisationsChanged(FindOrganisationViewModel sender)
        {
            LoadOrgs();
        }

        /// <summary>
        /// Nothing is reloaded when this push completes. The list picks up any new organisation
        /// only through the OrganisationsChanged message.
        /// </summary>
        private async Task AddOrganisationAsync()
        {
            await NavigationService.PushAsync(new FindOrganisation(false), false, true);
        }


        public Command AddOrganisationCommand
        {
            get => _addOrganisationCommand;
            set
            {
                if (Equals(_addOrganisationCommand, value)) return;
                _addOrganisationCommand = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Cancel returns with the store untouched. On confirm, the organisation is deleted and the
        /// list is rebuilt from the store, so the drawer shows what the store now holds rather than
        /// a local removal. The argument must be non-null because its Name is read for the prompt.
        /// </summary>
        private async Task DeleteOrganisationAsync(SynoNo.Data.PersistenceModels.Organisation organisation)
        {
            if (!(await DialogService.ConfirmAsync("Confirm Delete", $"Are you sure you would like to delete {organisation.Name}?", "Delete", "Cancel")))
                return;

            _organisationStore.Delete(organisation);
            LoadOrgs();
        }
        

        public Command<SynoNo.Data.PersistenceModels.Organisation> DeleteOrganisationCommand
        {
            get => _deleteOrganisationCommand;
            set
            {
                if (Equals(_deleteOrganisationCommand, value)) return;
                _deleteOrganisationCommand = value;
                OnPropertyChanged();
            }
        }


        public Command LogoutCommand
        {
            get => _logoutCommand;
            set
            {
                if (Equals(_logoutCommand, value)) return;
                _logoutCommand = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Loads the list synchronously and hands back an already completed task.
        /// </summary>
        protected override Task Init()
        {
            LoadOrgs();
            return Task.FromResult(0);
        }

        public bool IsAuthProvider
        {
            get => _isAuthProvider;
            set
            {
                if (_isAuthProvider == value) return;
                _isAuthProvider = value;
                OnPropertyChanged();
            }
        }


        public string UserName
        {
            get => _userName;
            set
            {
                if (string.Equals(_userName, value, StringComparison.Ordinal)) return;
                _userName = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The query keeps only rows whose Id is greater than zero. The array snapshot is wrapped
        /// in a brand new collection, so the setter always sees a different reference and raises
        /// both notifications. For example, deleting one of three organisations takes the height
        /// from 165 to 110.
        /// </summary>
        private void LoadOrgs()
        {
            var orgCollection = _organisationStore.Query(x => x.Id > 0).ToArray();
            Organisations = new ObservableCollection<SynoNo.Data.PersistenceModels.Organisation>(orgCollection);
        }

        /// <summary>
        /// Each organisation adds 55, so four organisations give 220. Before any load,
        /// Organisations is null and the height is 0.
        /// </summary>
        public int OrganisationListHeight => (Organisations?.Count ?? 0) * 55;

        public ObservableCollection<SynoNo.Data.PersistenceModels.Organisation> Organisations
        {
            get => _organisations;
            set
            {
                if (Equals(_organisations, value)) return;
                _organisations = value;
                // The height is derived from this collection, so it is notified together with it.
                // Adding to or removing from the same collection instance does not pass through
                // this setter and does not refresh the height.
                OnPropertyChanged(nameof(OrganisationListHeight));
                OnPropertyChanged();
            }
        }

	    /// <summary>
	    /// Removes this instance's registrations from the hub. After this, OrganisationsChanged
	    /// messages no longer reload the list.
	    /// </summary>
	    public void Dispose()
	    {
	        _messageHub.UnSubscribe<FindOrganisationViewModel>(this, MessagingKeys.OrganisationsChanged);
	        _messageHub.UnSubscribe<object>(this, MessagingKeys.LoginChanged);
	    }
    }
}
