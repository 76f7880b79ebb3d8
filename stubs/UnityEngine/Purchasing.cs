// Stand-in for the app store behind Unity IAP (UnityEngine.Purchasing and its Security part). The
// store answers a frame later, as a real one answers later. Every purchase is unpaid: it fails with
// PaymentDeclined. Only a test's own call to StandInStore.AcceptPaymentsForTest makes purchases go
// through, with a receipt that the CrossPlatformValidator here accepts. Restoring restores nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ExistingPurchasePending,
        ProductUnavailable,
        SignatureInvalid,
        UserCancelled,
        PaymentDeclined,
        DuplicateTransaction,
        Unknown
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown
    }

    public interface IPurchasingModule
    {
    }

    public interface IStoreExtension
    {
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            this.type = type;
        }

        public string id { get; private set; }
        public ProductType type { get; private set; }
    }

    /// <summary>
    /// The store has no prices or titles to give.
    /// </summary>
    public class ProductMetadata
    {
        public decimal localizedPrice { get; internal set; }
        public string localizedPriceString { get; internal set; } = string.Empty;
        public string localizedTitle { get; internal set; } = string.Empty;
        public string localizedDescription { get; internal set; } = string.Empty;
        public string isoCurrencyCode { get; internal set; } = string.Empty;
    }

    public class Product
    {
        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
            metadata = new ProductMetadata();
        }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public string transactionID { get; internal set; }
        public string receipt { get; internal set; }
    }

    public class ProductCollection
    {
        readonly List<Product> all;

        internal ProductCollection(IEnumerable<Product> products)
        {
            all = products.ToList();
        }

        public Product WithID(string id)
        {
            return all.FirstOrDefault(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; private set; }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(IPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>
        /// The store reports ready on the next frame with the products the builder added.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            StandInStore store = new StandInStore(listener, builder.products);
            // OnInitialized comes even when the builder added no products, where Unity IAP reports
            // NoProductsAvailable through OnInitializeFailed.
            EngineLoop.Schedule(() => listener.OnInitialized(store, store));
        }
    }

    public class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        static bool paymentsAccepted;
        static int transactionCounter;

        readonly IStoreListener listener;

        internal StandInStore(IStoreListener listener, IEnumerable<ProductDefinition> definitions)
        {
            this.listener = listener;
            products = new ProductCollection(definitions.Select(d => new Product(d)));
        }

        /// <summary>
        /// For tests only: later purchases are paid.
        /// </summary>
        public static void AcceptPaymentsForTest()
        {
            paymentsAccepted = true;
        }

        public ProductCollection products { get; private set; }

        public void InitiatePurchase(string productId)
        {
            // An id the builder did not add gives a null product here, with no ProductUnavailable
            // failure as Unity IAP reports.
            Product product = products.WithID(productId);
            Debug.Log("Store: purchase of " + productId + (paymentsAccepted ? " paid" : " not paid"));
            EngineLoop.Schedule(() =>
            {
                if (!paymentsAccepted)
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                product.transactionID = "T" + (++transactionCounter);
                product.receipt = JsonSerializer.Serialize(new Dictionary<string, string>
                {
                    { "Store", "StandInStore" },
                    { "TransactionID", product.transactionID },
                    { "ProductId", productId },
                    { "BundleId", Application.identifier },
                });
                // The returned Complete or Pending is ignored; Unity IAP keeps a Pending purchase
                // open and delivers it again until it is confirmed.
                listener.ProcessPurchase(new PurchaseEventArgs(product));
            });
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            return (T)(object)this;
        }

        public void RestoreTransactions(Action<bool> callback)
        {
            Debug.Log("Store: restore asked, nothing to restore");
            EngineLoop.Schedule(() => callback(true));
        }
    }
}

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception
    {
        public IAPSecurityException(string message) : base(message)
        {
        }
    }

    public interface IPurchaseReceipt
    {
        string productID { get; }
        string transactionID { get; }
    }

    class StandInReceipt : IPurchaseReceipt
    {
        public string productID { get; set; }
        public string transactionID { get; set; }
    }

    /// <summary>
    /// Accepts a receipt that the store issued for this app and rejects any other.
    /// </summary>
    public class CrossPlatformValidator
    {
        readonly string bundleId;

        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
            // The key and certificate arguments are ignored; Unity IAP's validator uses them to
            // check receipt signatures.
            bundleId = appBundleId;
        }

        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            Dictionary<string, string> fields;
            try
            {
                fields = JsonSerializer.Deserialize<Dictionary<string, string>>(unityIAPReceipt ?? string.Empty);
            }
            catch (JsonException)
            {
                throw new IAPSecurityException("Receipt is not valid JSON");
            }
            string store, bundle, product, transaction;
            if (fields == null || !fields.TryGetValue("Store", out store) || store != "StandInStore"
                || !fields.TryGetValue("BundleId", out bundle) || bundle != bundleId
                || !fields.TryGetValue("ProductId", out product) || !fields.TryGetValue("TransactionID", out transaction))
            {
                throw new IAPSecurityException("Receipt was not issued for this app");
            }
            return new IPurchaseReceipt[] { new StandInReceipt { productID = product, transactionID = transaction } };
        }
    }

    /// <summary>
    /// Generated key holders of Unity IAP; the stand-in store signs nothing, so the keys are empty.
    /// </summary>
    public static class GooglePlayTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }

    public static class AppleTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }
}
