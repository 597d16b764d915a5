// Stand-in for Unity IAP (UnityEngine.Purchasing): initialize a store with products, buy one. The store
// ANSWERS UNPAID: a purchase fails with PaymentDeclined. Test-facing: UnityPurchasing.Buyer decides, per
// product id, whether the buyer pays (default: never); only test code may replace it. When it answers
// true, the product gets a receipt and transaction id and the listener's ProcessPurchase runs. Answers
// come on the next engine frame. EngineHost.Reset puts Buyer back to unpaid.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Only Consumable exists here, whereas Unity IAP also defines NonConsumable and Subscription.
    /// </summary>
    public enum ProductType
    {
        Consumable
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public enum PurchaseFailureReason
    {
        ProductUnavailable,
        PaymentDeclined
    }

    public enum InitializationFailureReason
    {
        NoProductsAvailable
    }

    public interface IPurchasingModule { }

    public sealed class StandardPurchasingModule : IPurchasingModule
    {
        private static readonly StandardPurchasingModule _instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance() { return _instance; }
    }

    public sealed class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }

        public string id { get; private set; }
        public ProductType type { get; private set; }
    }

    public sealed class Product
    {
        internal Product(ProductDefinition definition) { this.definition = definition; }

        public ProductDefinition definition { get; private set; }
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
    }

    public sealed class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> _products = new List<ProductDefinition>();

        private ConfigurationBuilder() { }

        /// <summary>
        /// The modules are ignored and each call returns a new, empty builder, whereas in Unity IAP
        /// the modules supply the store.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            _products.RemoveAll(p => p.id == id);
            _products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public sealed class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }

        public Product purchasedProduct { get; private set; }
    }

    public interface IExtensionProvider { }

    public interface IStoreController
    {
        void InitiatePurchase(string productId);
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public static class UnityPurchasing
    {
        private static readonly Func<string, bool> _unpaid = productId => false;

        // Test-facing (no Unity IAP counterpart): does the buyer pay for this product id?
        public static Func<string, bool> Buyer = _unpaid;

        static UnityPurchasing()
        {
            EngineHost.Resetting += () => Buyer = _unpaid;
        }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Store store = new Store(listener, builder._products);
            EngineHost.Later(() =>
            {
                if (store.Empty) listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                else listener.OnInitialized(store, store);
            });
        }


        private sealed class Store : IStoreController, IExtensionProvider
        {
            private readonly IStoreListener _listener;
            private readonly List<Product> _products = new List<Product>();

            public Store(IStoreListener listener, List<ProductDefinition> definitions)
            {
                _listener = listener;
                foreach (ProductDefinition d in definitions) _products.Add(new Product(d));
            }

            public bool Empty { get { return _products.Count == 0; } }

            public void InitiatePurchase(string productId)
            {
                Product product = _products.Find(p => p.definition.id == productId);
                EngineHost.Later(() =>
                {
                    if (product == null)
                    {
                        _listener.OnPurchaseFailed(new Product(new ProductDefinition(productId, ProductType.Consumable)),
                            PurchaseFailureReason.ProductUnavailable);
                    }
                    else if (!Buyer(productId))
                    {
                        _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    }
                    else
                    {
                        product.transactionID = Guid.NewGuid().ToString("N");
                        product.receipt = "{\"Store\":\"StandInStore\",\"TransactionID\":\"" + product.transactionID
                            + "\",\"Payload\":\"" + productId + "\"}";
                        // The returned result is ignored here, whereas in Unity IAP a Pending
                        // result leaves the transaction open until the app confirms it.
                        _listener.ProcessPurchase(new PurchaseEventArgs(product));
                    }
                });
            }
        }
    }
}
