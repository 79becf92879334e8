/*
 * Organisation store with a lookup for the most recent organisation.
 */
using SynoNo.Data.PersistenceModels;

namespace SynoNo.Data.Stores
{
    public interface IOrganisationStore : IGenericStore<Organisation>
    {
        Organisation LastOrDefault();
    }
}
