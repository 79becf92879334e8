/*
 * Buys subscriptions and checks whether they are owned, through Plugin.InAppBilling. Each call
 * connects to the billing service, does one operation, and always disconnects in a finally block,
 * including after an early return. Exceptions are caught, so callers only ever get true or false.
 */
using System.Linq;
using System.Threading.Tasks;
using SynoNo.Core.Abstractions;
using Plugin.InAppBilling;
using Plugin.InAppBilling.Abstractions;

namespace SynoNo.Services
{
    public class PurchaseService : IPurchaseService
    {
        public async Task<bool> PurchaseSubscription(string productId)
        {
            InAppBillingPurchase purchase = null;
            var billing = CrossInAppBilling.Current;
            try
            {
                // The connection is opened for the subscription item type; if it fails, the method
                // returns false and the finally block still disconnects.
                var connected = await billing.ConnectAsync(ItemType.Subscription);
                if (!connected)
                    return false;
                purchase = await billing.PurchaseAsync(productId, ItemType.Subscription, "YOUR_DEVELOPER_PAYLOAD");
                // Returns true once PurchaseAsync finishes without throwing.
                return true;
            }
            catch (InAppBillingPurchaseException)
            {
            }
            catch (System.Exception)
            {
            }
            finally
            {
                // Runs on every path, including the early false return and any caught exception.
                await billing.DisconnectAsync();
            }
            return false;
        }

        public async Task<bool> WasItemPurchased(string productId)
        {
            var billing = CrossInAppBilling.Current;
            try
            {
                // This connect call passes no item type, unlike PurchaseSubscription.
                var connected = await billing.ConnectAsync();
                if (!connected)
                {
                    //Couldn't connect
                    return false;
                }

                //check purchases
                var purchases = await billing.GetPurchasesAsync(ItemType.Subscription);

                //check for null just to be safe
                if (purchases?.Any(p => p.ProductId == productId) == true)
                {                    
                    return true;
                }

                return false;
            }
            catch (InAppBillingPurchaseException)
            {
            }
            catch (System.Exception)
            {
            }
            finally
            {
                await billing.DisconnectAsync();
            }
            return false;
        }

        public Task<bool> GetSubscriptions()
        {
            throw new System.NotImplementedException();
        }
    }
}
