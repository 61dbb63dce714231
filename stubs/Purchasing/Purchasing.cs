// Stand-in for Unity IAP (UnityEngine.Purchasing): a billing service that is not rebuilt. It reports
// initialized with the products the builder declared; every purchase answers unpaid (failed,
// payment declined). Only a test's own call to PayNextPurchaseForTest makes the next purchase pay,
// and then ProcessPurchase receives the product with a receipt and a transaction id.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
    public enum PurchaseProcessingResult { Complete, Pending }

    public interface IPurchasingModule { }
    public interface IExtensionProvider { }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
        void ConfirmPendingPurchase(Product product);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
        public string id { get; }
        public ProductType type { get; }
    }

    /// <summary>The stand-in store lists every product at one test price.</summary>
    public class ProductMetadata
    {
        public decimal localizedPrice { get; } = 0.99m;
        public string isoCurrencyCode { get; } = "USD";
        public string localizedPriceString { get; } = "$0.99";
    }

    public class Product
    {
        internal Product(ProductDefinition definition) { this.definition = definition; }
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; } = new ProductMetadata();
        public bool hasReceipt => receipt != null;
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
    }

    public class ProductCollection
    {
        private readonly List<Product> _products;
        internal ProductCollection(IEnumerable<Product> products) { _products = products.ToList(); }
        public Product[] all => _products.ToArray();
        public Product WithID(string id) => _products.FirstOrDefault(p => p.definition.id == id);
        /// <summary>
        /// There are no per-store ids here, so a store-specific id is looked up as the product id
        /// itself.
        /// </summary>
        public Product WithStoreSpecificID(string id) => WithID(id);
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
        public Product purchasedProduct { get; }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> Products = new List<ProductDefinition>();

        /// <summary>
        /// Both module arguments are ignored in this stub.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            Products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public abstract class UnityPurchasing
    {
        private static bool _payNext;

        /// <summary>For a test's own call only: the next purchase is paid.</summary>
        public static void PayNextPurchaseForTest() => _payNext = true;

        /// <summary>The store answers on the next frame, as a store's SDK calls back later.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            // Initialization always succeeds with every declared product, and OnInitializeFailed
            // is never called. Unity IAP reports a failure when purchasing is unavailable or the
            // store offers no products.
            var controller = new StandInStoreController(listener, builder.Products.Select(d => new Product(d)));
            EngineLoop.Post(() => listener.OnInitialized(controller, controller));
        }

        internal static bool TakePayment()
        {
            var paid = _payNext;
            _payNext = false;
            return paid;
        }
    }

    public class StandInStoreController : IStoreController, IExtensionProvider
    {
        private readonly IStoreListener _listener;

        internal StandInStoreController(IStoreListener listener, IEnumerable<Product> products)
        {
            _listener = listener;
            this.products = new ProductCollection(products);
        }

        public ProductCollection products { get; }

        /// <summary>The transactions the game confirmed, in order.</summary>
        public List<string> ConfirmedTransactions { get; } = new List<string>();

        public void InitiatePurchase(string productId)
        {
            var product = products.WithID(productId);
            if (product == null)
            {
                EngineLoop.Post(() => _listener.OnPurchaseFailed(new Product(new ProductDefinition(productId, ProductType.Consumable)), PurchaseFailureReason.ProductUnavailable));
                return;
            }
            if (!UnityPurchasing.TakePayment())
            {
                EngineLoop.Post(() => _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
                return;
            }
            product.transactionID = Guid.NewGuid().ToString("N");
            product.receipt = JsonConvert.SerializeObject(new Dictionary<string, string>
            {
                { "Store", "StandInStore" }, { "TransactionID", product.transactionID },
                // Shaped as a store's payload: the purchase and its (absent) signature.
                { "Payload", JsonConvert.SerializeObject(new Dictionary<string, string> { { "json", productId + ":" + product.transactionID }, { "signature", "" } }) }
            });
            // The PurchaseProcessingResult that the listener returns is discarded, so Complete and
            // Pending behave alike here. In Unity IAP, Pending leaves the transaction open until
            // ConfirmPendingPurchase.
            EngineLoop.Post(() => _listener.ProcessPurchase(new PurchaseEventArgs(product)));
        }

        public void ConfirmPendingPurchase(Product product)
        {
            ConfirmedTransactions.Add(product.transactionID);
            product.receipt = null;
            product.transactionID = null;
        }
    }
}
