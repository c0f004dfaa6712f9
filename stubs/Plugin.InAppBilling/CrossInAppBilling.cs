// Stand-in for the app store's in-app billing plugin (Plugin.InAppBilling). No store can be had
// here, so it answers unpaid: it connects, owns no purchase and completes none.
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
        public string Id { get; set; }
        public string PurchaseToken { get; set; }
        public string ProductId { get; set; }
    }

    public class InAppBillingPurchaseException : Exception
    {
        public InAppBillingPurchaseException(string message) : base(message)
        {
        }
    }
}

namespace Plugin.InAppBilling
{
    public class InAppBillingProduct
    {
        public string LocalizedPrice { get; set; }
    }

    public class InAppBillingImplementation
    {
        private readonly Dictionary<string, string> prices = new Dictionary<string, string>();

        public Task<bool> ConnectAsync()
        {
            return Task.FromResult(true);
        }

        public Task DisconnectAsync()
        {
            return Task.CompletedTask;
        }

        public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType)
        {
            return Task.FromResult<IEnumerable<InAppBillingPurchase>>(new List<InAppBillingPurchase>());
        }

        public Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds)
        {
            return Task.FromResult<IEnumerable<InAppBillingProduct>>(productIds.Where(prices.ContainsKey)
                .Select(id => new InAppBillingProduct { LocalizedPrice = prices[id] }).ToList());
        }

        /// <summary>No payment can be made here, so every purchase is refused as the store refuses one.</summary>
        public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string payload)
        {
            throw new InAppBillingPurchaseException("The store could not complete the purchase of " + productId + ".");
        }

        /// <summary>The products the store lists, with their prices, as the store's console sets them.</summary>
        public void SetProduct(string productId, string price)
        {
            prices[productId] = price;
        }
    }

    public static class CrossInAppBilling
    {
        public static InAppBillingImplementation Current { get; } = new InAppBillingImplementation();
    }
}
