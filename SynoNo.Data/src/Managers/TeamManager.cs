/*
 * Keeps a local team cache for each organisation and answers sport and team lookups from it.
 * SeedTeams downloads only when nothing is stored for the organisation. DownloadTeams replaces
 * that organisation's rows and leaves other organisations alone.
 */
using SynoNo.Api.Client;
using SynoNo.Data.PersistenceModels;
using SynoNo.Data.Stores;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace SynoNo.Data.Managers
{
    public class TeamManager : ITeamManager
    {
        private readonly ISportyApi _sportyApi;
        private readonly ITeamStore _teamStore;

        public TeamManager(
            ISportyApi sportyApi,
            ITeamStore teamStore)
        {
            _sportyApi = sportyApi;
            _teamStore = teamStore;
        }

        public string[] AllSports(int orgId)
        {
            // Returns each distinct sport once, taken from the organisation's stored teams.
            return _teamStore.Query(x => x.OrganisationId == orgId).GroupBy(x => x.Sport).Select(x => x.Key).ToArray();
        }

        public Team[] AllTeamsForSport(int orgId, string sport)
        {
            return _teamStore.Query(x => x.OrganisationId == orgId && x.Sport == sport).ToArray();
        }


        public async Task DownloadTeams(int orgId)
        {
            var res = await _sportyApi.Teams.Get(orgId);

            // Old rows are deleted before the new list is inserted, so the organisation's cache
            // matches the latest response.
            _teamStore.DeleteForOrg(orgId);
            // Each server team becomes a local row. TeamId keeps the server id and ExternalTeamId
            // keeps the external id, while PkId is the local key.
            var teamlist = res.Teams.Select(x => new Team()
            {
                TeamId = x.Id,
                Sport = x.Sport,
                OrganisationId = orgId,
                Grade = x.Grade,
                TeamName = x.TeamName,
                DisplayName = x.DisplayName,
                SortOrder = x.SortOrder,
                Year = x.Year,
                ExternalTeamId = x.ExternalTeamId
            }).ToArray();

            _teamStore.AddRange(teamlist);

        }

        public Task SeedTeams(int orgId)
        {
            // Downloads only when the organisation has no stored teams. Otherwise it returns a
            // completed task.
            if (!_teamStore.Query(x => x.OrganisationId == orgId).Any())
            {
                return DownloadTeams(orgId);
            }
            return Task.FromResult(0);
        }

        public Team GetTeam(int id)
        {
            // Looks up by local PkId, not by the server TeamId.
            return _teamStore.FirstOrDefault(x => x.PkId == id);
        }
    }
}
