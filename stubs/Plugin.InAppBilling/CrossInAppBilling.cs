// Stand-in for the Plugin.InAppBilling package (the store's billing service): answers UNPAID. It has no
// purchases and no purchase attempt completes (PurchaseAsync throws InAppBillingPurchaseException, as the
// user never finishes paying). Stand-in-only member: the public SetPurchased, which only a test's own call
// uses to record a purchase that GetPurchasesAsync then reports.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.InAppBilling.Abstractions;

namespace Plugin.InAppBilling.Abstractions
{
    public enum ItemType
    {
        InAppPurchase,
        Subscription
    }

    public class InAppBillingPurchase
    {
        public string ProductId { get; set; }

        public ItemType ItemType { get; set; }
    }

    public class InAppBillingPurchaseException : Exception
    {
        public InAppBillingPurchaseException(string message) : base(message)
        {
        }
    }

    public interface IInAppBilling
    {
        Task<bool> ConnectAsync(ItemType itemType = ItemType.InAppPurchase);

        Task DisconnectAsync();

        Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType);

        Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string payload);
    }
}

namespace Plugin.InAppBilling
{
    public static class CrossInAppBilling
    {
        private static readonly Lazy<InAppBillingImplementation> _current = new Lazy<InAppBillingImplementation>(() => new InAppBillingImplementation());

        public static IInAppBilling Current => _current.Value;
    }

    public class InAppBillingImplementation : IInAppBilling
    {
        private readonly List<InAppBillingPurchase> _purchases = new List<InAppBillingPurchase>();

        public Task<bool> ConnectAsync(ItemType itemType = ItemType.InAppPurchase) => Task.FromResult(true);

        public Task DisconnectAsync() => Task.CompletedTask;

        public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType)
        {
            lock (_purchases)
            {
                return Task.FromResult<IEnumerable<InAppBillingPurchase>>(_purchases.Where(x => x.ItemType == itemType).ToList());
            }
        }

        /// <summary>
        /// The payment is never completed here.
        /// </summary>
        public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string payload)
        {
            throw new InAppBillingPurchaseException($"Purchase of {productId} was not completed.");
        }

        /// <summary>
        /// Stand-in only, for a test's own call: records a purchase of the product.
        /// </summary>
        public void SetPurchased(string productId, ItemType itemType = ItemType.Subscription)
        {
            lock (_purchases)
            {
                _purchases.Add(new InAppBillingPurchase { ProductId = productId, ItemType = itemType });
            }
        }
    }
}
