using SynoNo.Data.PersistenceModels;

namespace SynoNo.Data.Stores
{
    /// <summary>
    /// Tags downloaded from the service.
    /// </summary>
    public interface ITagStore : IGenericStore<Tag>
    {
    }
}
