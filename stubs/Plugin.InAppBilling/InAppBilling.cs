// Stand-in for the store billing plug-in (Plugin.InAppBilling), which needs a phone's store: the
// members the app calls. It answers unpaid: a purchase returns nothing bought, unless a test's own
// call has handed it a purchase.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Plugin.InAppBilling
{
    public enum ItemType
    {
        InAppPurchase,
        Subscription
    }

    public enum PurchaseError
    {
        AppStoreUnavailable,
        BillingUnavailable,
        PaymentInvalid,
        PaymentNotAllowed,
        UserCancelled,
        GeneralError
    }

    public class InAppBillingPurchaseException : Exception
    {
        public InAppBillingPurchaseException(PurchaseError error, string message = null) : base(message ?? error.ToString())
        {
            PurchaseError = error;
        }

        public PurchaseError PurchaseError { get; }
    }

    public class InAppBillingPurchase
    {
        public string Id { get; set; }
        public string ProductId { get; set; }
        public string PurchaseToken { get; set; }
        public string Payload { get; set; }
        public bool AutoRenewing { get; set; }
        public DateTime TransactionDateUtc { get; set; }
    }

    public interface IInAppBilling
    {
        bool InTestingMode { get; set; }
        Task<bool> ConnectAsync();
        Task DisconnectAsync();
        Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType);
        Task<bool> AcknowledgePurchaseAsync(string purchaseToken);
    }

    public class InAppBillingImplementation : IInAppBilling
    {
        static readonly Queue<InAppBillingPurchase> _handedPurchases = new Queue<InAppBillingPurchase>();

        /// <summary>
        /// For a test's own call only: the next purchase of the product returns this one.
        /// </summary>
        public static void HandOver(InAppBillingPurchase purchase) => _handedPurchases.Enqueue(purchase);

        public bool InTestingMode { get; set; }
        public List<string> AcknowledgedTokens { get; } = new List<string>();

        /// <summary>
        /// Always reports a connection here, whereas the plug-in connects to the phone's billing
        /// service and can answer false.
        /// </summary>
        public Task<bool> ConnectAsync() => Task.FromResult(true);

        public Task DisconnectAsync() => Task.CompletedTask;

        public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType)
        {
            var purchase = _handedPurchases.Count > 0 && _handedPurchases.Peek().ProductId == productId ? _handedPurchases.Dequeue() : null;
            Console.WriteLine($"[billing] {itemType} {productId}: {(purchase == null ? "nothing bought" : "purchase " + purchase.Id)}");
            return Task.FromResult(purchase);
        }

        public Task<bool> AcknowledgePurchaseAsync(string purchaseToken)
        {
            // This stub only records the token and answers true; the plug-in sends the
            // acknowledgement to the store.
            AcknowledgedTokens.Add(purchaseToken);
            return Task.FromResult(true);
        }
    }

    public static class CrossInAppBilling
    {
        static readonly Lazy<IInAppBilling> _implementation = new Lazy<IInAppBilling>(() => new InAppBillingImplementation());

        /// <summary>
        /// This is fixed at true here; in the plug-in it depends on whether the running platform
        /// has a billing implementation.
        /// </summary>
        public static bool IsSupported => true;

        public static IInAppBilling Current => _implementation.Value;
    }
}
