/*
 * Lets the user search organisations by name through the API, store a chosen one locally and then
 * leave the page. SearchAsync needs at least three non-blank characters and a connection, then
 * replaces Suggestions with at most ten results. AddOrganisationAsync stores the organisation only
 * when no stored one has the same Id, broadcasts OrganisationsChanged so other view models can
 * update, and then calls Close. Close either pops back or makes the organisation highlights page
 * the master detail, depending on PopOnClose. Skip stores a fixed placeholder organisation, and
 * OfflineCheckAsync closes the page when there is no connection.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using SynoNo.Api.Client;
using SynoNo.Api.Response;
using SynoNo.Core;
using SynoNo.Core.Abstractions;
using SynoNo.Core.Extensions;
using SynoNo.Data.PersistenceModels;
using SynoNo.Data.Stores;
using SynoNo.Pages.Organisation;
using SynoNo.Services;
using Xamarin.Forms;

namespace SynoNo.ViewModels.Organisation
{
    using Organisation = SynoNo.Data.PersistenceModels.Organisation;

    public class FindOrganisationViewModel : BaseViewModel
    {
        private readonly ISportyApi _sportyApi;
        private readonly IOrganisationStore _organisationStore;
        private readonly IMessageHub _messageHub;
        private readonly IConnectivity _connectivity;

        private ObservableCollection<FindNameResponse> _suggestions;

        public ObservableCollection<FindNameResponse> Suggestions
        {
            get => _suggestions;
            set
            {
                // Equals compares references here, so assigning the same collection instance
                // raises no change notification.
                if (Equals(_suggestions, value))
                    return;

                _suggestions = value;
                OnPropertyChanged();
            }
        }

        public FindOrganisationViewModel(INavigationService navigationService, DialogService dialogService, ISportyApi sportyApi, IOrganisationStore organisationStore, IMessageHub messageHub, IConnectivity connectivity) : base(navigationService, dialogService)
        {
            _sportyApi = sportyApi;
            _organisationStore = organisationStore;
            _messageHub = messageHub;
            _connectivity = connectivity;
            // Only SkipCommand is created here; AddCommand is left unassigned by this class.
            SkipCommand = new Command(async () => { await SkipAsync(); });
        }

        private Command _skipCommand;

        public Command SkipCommand
        {
            get => _skipCommand;
            set
            {
                if (Equals(_skipCommand, value))
                    return;

                _skipCommand = value;
                OnPropertyChanged();
            }
        }

        private async Task SkipAsync()
        {
            // The placeholder has Id 0, so the duplicate check in AddOrganisationAsync stores it
            // once: skipping a second time only closes the page.
            await AddOrganisationAsync(new Organisation { Id = 0, Name = "Not sport related"});
        }

        private bool _popOnClose;

        /// <summary>
        /// Chooses how Close leaves the page: true pops back to the previous page, and false (the
        /// default) replaces the navigation root with the highlights page.
        /// </summary>
        public bool PopOnClose
        {
            get => _popOnClose;
            set
            {
                if (_popOnClose == value)
                    return;

                _popOnClose = value;
                OnPropertyChanged();
            }
        }

        public async Task AddOrganisationAsync(Organisation organisation)
        {
            IsLoading = true;
            // The 200 ms delay runs after IsLoading is set and before any store work.
            await  Task.Delay(200);

            ErrorWrapper(() =>
            {
                // Duplicates are matched by Id alone. For example, adding Id 5 when Id 5 is
                // already stored skips both the add and the message, but the page still closes.
                var org = _organisationStore.FirstOrDefault(x => x.Id == organisation.Id);

                if (org == null)
                {
                    _organisationStore.Add(organisation);

                    // Send message to allow other VMs to update
                    _messageHub.Send(this, MessagingKeys.OrganisationsChanged);
                }

                // Close runs whether or not anything was added.
                Close();
            });
        }

        public void Close()
        {
            // Navigation is marshalled to the main thread because callers can reach Close from
            // async continuations.
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (PopOnClose)
                    await NavigationService.PopAsync(true);
                else
                    NavigationService.SetMasterDetail(new OrganisationHighlights());
            });
        }

        public async Task SearchAsync(string search)
        {
            // Length is checked after trimming. For example, "  ab " trims to length 2 and returns
            // silently, while "abc" goes on. The untrimmed text is what is sent to the API.
            if (search == null || search.Trim().Length < 3)
                return;

            if (!_connectivity.IsConnected)
            {
                await DialogService.AlertNotConnected();
                return;
            }

            await ErrorWrapperAsync(async () =>
            {
                var suggestions = await _sportyApi.Organisation.FindByName(search, 10);
                // A new collection replaces the old one, so the binding sees one property change
                // instead of many item changes.
                Suggestions = new ObservableCollection<FindNameResponse>(suggestions);
            });
        }

        private Command _addCommand;

        public Command AddCommand
        {
            get => _addCommand;
            set
            {
                if (Equals(_addCommand, value))
                    return;

                _addCommand = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// When offline, alerts and then leaves the page by the same PopOnClose rule. When online,
        /// does nothing.
        /// </summary>
        public async Task OfflineCheckAsync()
        {
            if (!_connectivity.IsConnected)
            {
                await DialogService.AlertNotConnected();
                Close();
            }
        }
    }
}
