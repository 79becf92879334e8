using SynoNo.Data.PersistenceModels;

namespace SynoNo.Data.Stores
{
    /// <summary>
    /// Queued clips waiting to become highlights.
    /// </summary>
    public interface IHighlightQueueStore : IGenericStore<HighlightQueue>
    {
    }
}
