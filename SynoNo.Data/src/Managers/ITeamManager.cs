/*
 * Lists sports and teams for an organisation and refreshes or seeds its local team cache.
 */
using SynoNo.Data.PersistenceModels;
using System.Threading.Tasks;

namespace SynoNo.Data.Managers
{
    public interface ITeamManager
    {
        string[] AllSports(int orgId);

        Team[] AllTeamsForSport(int orgId, string sport);

        Task DownloadTeams(int orgId);

        Task SeedTeams(int orgId);
        Team GetTeam(int id);
    }
}
