/*
 * Highlight store with a lookup for the most recent highlight.
 */
using SynoNo.Data.PersistenceModels;

namespace SynoNo.Data.Stores
{
    public interface IHighlightStore : IGenericStore<Highlight>
    {
        Highlight LastOrDefault();
    }
}
