using SynoNo.Data.PersistenceModels;

namespace SynoNo.Data.Stores
{
    /// <summary>
    /// Purchases made in the app.
    /// </summary>
    public interface IPurchaseStore : IGenericStore<Purchase>
    {
    }
}
