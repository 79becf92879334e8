/*
 * Shows the teams of one sport grouped by grade and lets the user mark one of them. LoadTeamsAsync
 * reads the teams for OrganisationId and builds Teams, preselecting any team whose PkId is in
 * SelectedTeamIds, so both properties must be set before it runs. If there are no teams, it alerts
 * and closes the page instead. Tapping a team moves the single selection to it. OK raises
 * TeamsPicked with the first selected team, or with nulls if none is selected, and then pops the
 * page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SynoNo.Api.Client;
using SynoNo.Core.EventArgs.Team;
using SynoNo.Core.Models.Team;
using SynoNo.Data.Dto;
using SynoNo.Data.Managers;
using SynoNo.Data.PersistenceModels;
using SynoNo.Services;
using Xamarin.Forms;
using Team = SynoNo.Data.PersistenceModels.Team;

namespace SynoNo.ViewModels.Modal
{
	public class SelectTeamViewModel : BaseViewModel
	{
		private readonly ISportyApi _sportyApi;
		private readonly ITeamManager _teamManager;

		public SelectTeamViewModel(
			INavigationService navigationService,
			DialogService dialogService,
			ISportyApi sportyApi,
			ITeamManager teamManager) : base(navigationService, dialogService)
		{
			_sportyApi = sportyApi;
			_teamManager = teamManager;
			// Empty by default, so no team starts selected unless a caller supplies ids.
			SelectedTeamIds = new int[0];

			OkCommand = new Command(async () => await OkAsync());
			CancelCommand = new Command(async () => await CancelAsync());
			OnTeamSelectedCommand = new Command<SelectableTeam>(OnTeamSelected);

			IsLoading = true;
		}

		private Command<SelectableTeam> _onTeamSelectedCommand;

		public Command<SelectableTeam> OnTeamSelectedCommand
		{
			get => _onTeamSelectedCommand;
			set
			{
				if (Equals(_onTeamSelectedCommand, value)) return;
				_onTeamSelectedCommand = value;
				OnPropertyChanged();
			}
		}

		private void OnTeamSelected(SelectableTeam team)
		{
			// Clears every team, then marks only those whose Id matches, giving single selection
			// across all grades.
			foreach (var j in Teams.SelectMany(x => x))
			{
				j.IsSelected = false;
				if (j.Id == team.Id)
				{
					j.IsSelected = true;
				}
			}

			// A new list holding the same groups fails the Equals check in the setter, so the
			// change notification fires and the bound view refreshes.
			Teams = Teams.ToList();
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

		private Command _okCommand;

		public Command OkCommand
		{
			get => _okCommand;
			set
			{
				if (Equals(_okCommand, value)) return;
				_okCommand = value;
				OnPropertyChanged();
			}
		}

		private Task OkAsync()
		{
			// If nothing is selected, team is null and the event carries a null Id and TeamName.
			var team = Teams.SelectMany(x => x).Where(x => x.IsSelected).ToArray().FirstOrDefault();
			TeamsPicked?.Invoke(this, new TeamsPickedArgs
			{
				Id = team?.Id,
				TeamName = team?.TeamName
			});

			return NavigationService.PopAsync(true);
		}

		public event EventHandler<TeamsPickedArgs> TeamsPicked;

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

		private ICollection<int> _selectedTeamIds;
		public ICollection<int> SelectedTeamIds
		{
			get => _selectedTeamIds;
			set
			{
				if (Equals(_selectedTeamIds, value)) return;
				_selectedTeamIds = value;
				OnPropertyChanged();
			}
		}

		public async Task LoadTeamsAsync(string sport)
		{
			IsLoading = true;

			var result = _teamManager.AllTeamsForSport(OrganisationId, sport);

			if (result.Any() == false)
			{
				IsLoading = false;
				await DialogService.AlertAsync("No teams", "There are no teams available.", "OK");
				// The short pause comes after the alert closes and before the page is popped.
				await Task.Delay(500);
				await NavigationService.PopAsync(true);
				return;
			}

			// Groups keep the order in which each grade first appears after the sort, and each
			// group is sorted again. For example, teams A (grade U10, order 2), B (U12, order 1)
			// and C (U10, order 3) give U12 [B] and then U10 [A, C].
			var groups = result.OrderBy(x => x.SortOrder)
				.GroupBy(x => x.Grade)
				.Select(grp => new Group<SelectableTeam>(grp.Key, grp.OrderBy(x => x.SortOrder).Select(t => new SelectableTeam
				{
					Id = t.PkId,
					TeamId = t.TeamId,
					ExternalTeamId = t.ExternalTeamId,
					TeamName = t.TeamName,
					Sport = t.Sport,
					IsSelected = SelectedTeamIds.Contains(t.PkId)
				})));

			Teams = new List<Group<SelectableTeam>>(groups);
			IsLoading = false;
		}

		private List<Group<SelectableTeam>> _teams;

		public List<Group<SelectableTeam>> Teams
		{
			get => _teams;
			set
			{
				if (Equals(_teams, value)) return;
				_teams = value;
				OnPropertyChanged();
			}
		}
	}
}
