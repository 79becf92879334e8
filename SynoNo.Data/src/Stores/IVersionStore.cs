using SynoNo.Data.PersistenceModels;

namespace SynoNo.Data.Stores
{
    /// <summary>
    /// Store versions the user chose to ignore.
    /// </summary>
    public interface IVersionStore : IGenericStore<SynoNo.Data.PersistenceModels.Version>
    {
    }
}
