/*
 * Checks the purchase service against the in-app billing implementation the test phone starts
 * with. A subscription purchase reports false and leaves nothing bought. WasItemPurchased is true
 * only for a product that billing has been told is purchased.
 */
using System;
using System.Threading.Tasks;
using CommonServiceLocator;
using Plugin.InAppBilling;
using SynoNo.Core;
using SynoNo.Core.Abstractions;
using Xunit;

namespace SynoNo.Tests.Jobs
{
    public class PurchaseServiceTests
    {
        [Fact]
        public async Task Subscribing_IsNotCompletedOnTheUnpaidStandIn_SoNothingIsPurchased()
        {
            await using var phone = await Phone.StartAsync();
            var purchases = ServiceLocator.Current.GetInstance<IPurchaseService>();

            Assert.False(await purchases.PurchaseSubscription(InAppProducts.OneMonthSubscription));
            Assert.False(await purchases.WasItemPurchased(InAppProducts.OneMonthSubscription));
        }

        [Fact]
        public async Task WasItemPurchased_FindsOnlyTheProductTheStoreReports()
        {
            await using var phone = await Phone.StartAsync();
            var purchases = ServiceLocator.Current.GetInstance<IPurchaseService>();
            // A fresh random product id for each run, so no product marked purchased elsewhere can
            // match it.
            var product = "test_" + Guid.NewGuid().ToString("N");

            ((InAppBillingImplementation) CrossInAppBilling.Current).SetPurchased(product);

            Assert.True(await purchases.WasItemPurchased(product));
            Assert.False(await purchases.WasItemPurchased(InAppProducts.OneMonthSubscription));
        }
    }
}
