/*
 * Team store that can delete all teams for one organisation.
 */
using SynoNo.Data.PersistenceModels;

namespace SynoNo.Data.Stores
{
    public interface ITeamStore : IGenericStore<Team>
    {
        void DeleteForOrg(int orgId);
    }
}
