/*
 * Payments through the mobile store (Unity IAP). The store learns every product of the offers
 * (the product a ProductItem's Url names); a purchase is started for the request id the server
 * gave, and a bought product is sent to the server for verification, which credits it. A purchase
 * that fails or is cancelled just ends the store's dialog.
 */
using System.Collections.Generic;
using UnityEngine.Purchasing;

namespace AlveMex.Payment
{
    public class MobilePayments : IPayments, IStoreListener
    {
        private IStoreController _storeController;
        private string _requestId;

        public MobilePayments()
        {
            ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            HashSet<string> productIds = new HashSet<string>();

            foreach (ProductItem[] products in MenuModel.Instance.Products.Values)
            {
                foreach (ProductItem product in products)
                {
                    if (!string.IsNullOrEmpty(product.Url) && productIds.Add(product.Url))
                        builder.AddProduct(product.Url, ProductType.Consumable);
                }
            }

            UnityPurchasing.Initialize(this, builder);
        }

        public void Pay(string requestId, string productId)
        {
            if (_storeController == null)
            {
                DebugLogs.DebuggerLineAdd("Store is not ready, product: " + productId, true, true);
                PlatformsHelper.IsPlatformDialogActive = false;
                return;
            }

            _requestId = requestId;
            _storeController.InitiatePurchase(productId);
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            _storeController = controller;
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            DebugLogs.DebuggerLineAdd("Store init failed: " + error, true, true);
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            Product product = args.purchasedProduct;
            PlatformsHelper.IsPlatformDialogActive = false;

            NetworkConnection.Instance.SendPaymentVerification(new Dictionary<string, object>
            {
                { "request_id", _requestId },
                { "product_id", product.definition.id },
                { "transaction_id", product.transactionID },
                { "receipt", product.receipt }
            });

            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            DebugLogs.DebuggerLineAdd("Payment failed: " + product.definition.id + " " + failureReason, true, true);
            PlatformsHelper.IsPlatformDialogActive = false;
        }
    }
}
