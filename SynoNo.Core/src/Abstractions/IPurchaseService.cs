/*
 * Declares asynchronous subscription purchase and past-purchase checks, each keyed by product
 * identifier.
 */
using System.Threading.Tasks;

namespace SynoNo.Core.Abstractions
{
    public interface IPurchaseService
    {
        Task<bool> PurchaseSubscription(string productId);
        Task<bool> WasItemPurchased(string productId);
    }
}
