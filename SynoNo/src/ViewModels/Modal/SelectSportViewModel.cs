/*
 * Lets the user pick a sport for an organisation, then opens a team picker for that sport. Callers
 * set OrganisationId, and optionally ExistingTeamId, before calling Load. Load fills Sports and
 * clears the loading flag that the constructor sets. Choosing a sport pushes a SelectTeam page and
 * forwards that page's TeamsPicked event to this view model's subscribers. After each forward it
 * pops the navigation stack.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using SynoNo.Core.EventArgs.Team;
using SynoNo.Data.Managers;
using SynoNo.Pages.Picker;
using SynoNo.Services;
using Xamarin.Forms;

namespace SynoNo.ViewModels.Modal
{
	public class SelectSportViewModel : BaseViewModel
	{
		private readonly ITeamManager _teamManager;

		public SelectSportViewModel(
			INavigationService navigationService,
			DialogService dialogService,
			ITeamManager teamManager) : base(navigationService, dialogService)
		{
			_teamManager = teamManager;
			CancelCommand = new Command(async () => await CancelAsync());
			OnSportSelectedCommand = new Command<string>(async x => await OnSportSelectedAsync(x));

			// Stays true until Load has filled Sports.
			IsLoading = true;
		}

		private int? _existingTeamId;

		public int? ExistingTeamId
		{
			get => _existingTeamId;
			set
			{
				if (_existingTeamId == value) return;
				_existingTeamId = value;
				OnPropertyChanged();
			}
		}

		public event EventHandler<TeamsPickedArgs> TeamsPicked;

		private async Task OnSportSelectedAsync(string sport)
		{
			// A null ExistingTeamId is passed on as 0.
			var selectTeams = new SelectTeam(OrganisationId, ExistingTeamId ?? default(int), sport);
			selectTeams.TeamsPicked += (sender, args) =>
			{
				TeamsPicked?.Invoke(sender, args);
				// The pop is not awaited, so the handler returns before navigation finishes.
				NavigationService.PopAsync(true);
			};
			await NavigationService.PushAsync(selectTeams, false, true);
		}

		private Task CancelAsync() => NavigationService.PopAsync(true);

		private Command _cancelCommand;

		public Command CancelCommand
		{
			get => _cancelCommand;
			set
			{
				if (Equals(_cancelCommand, value)) return;
				_cancelCommand = value;
				OnPropertyChanged();
			}
		}

		private Command<string> _onSportSelectedCommand;

		public Command<string> OnSportSelectedCommand
		{
			get => _onSportSelectedCommand;
			set
			{
				if (Equals(_onSportSelectedCommand, value)) return;
				_onSportSelectedCommand = value;
				OnPropertyChanged();
			}
		}

		private int _organisationId;
		public int OrganisationId
		{
			get => _organisationId;
			set
			{
				if (_organisationId == value) return;
				_organisationId = value;
				OnPropertyChanged();
			}
		}

		public void Load()
		{
			// The read is synchronous and uses the current OrganisationId, so that must be set
			// first. The result is copied into a new collection, which replaces Sports and raises
			// a change.
			var sports = _teamManager.AllSports(OrganisationId);
			Sports = new ObservableCollection<string>(sports);
			IsLoading = false;
		}

		private ObservableCollection<string> _sports;

		public ObservableCollection<string> Sports
		{
			get => _sports;
			set
			{
				if (Equals(_sports, value)) return;
				_sports = value;
				OnPropertyChanged();
			}
		}
	}
}
