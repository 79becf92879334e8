using SynoNo.Data.PersistenceModels;

namespace SynoNo.Data.Stores
{
    /// <summary>
    /// Links between highlights and tags.
    /// </summary>
    public interface IHighlightTagStore : IGenericStore<HighlightTag>
    {
    }
}
