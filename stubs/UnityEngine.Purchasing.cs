// Stand-in for Unity IAP (UnityEngine.Purchasing), not the real store: it offers the products that were
// added, and answers unpaid: every purchase fails. Only a test's own call to PayForTest makes one paid.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        NonConsumable
    }

    public enum PurchaseProcessingResult
    {
        Complete
    }

    public enum PurchaseFailureReason
    {
        PaymentDeclined
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);

        void OnInitializeFailed(InitializationFailureReason error);

        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);

        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }

        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension
    {
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public class ProductDefinition
    {
        public string id;
        public string storeSpecificId;
    }

    public class Product
    {
        public ProductDefinition definition;
        public bool availableToPurchase;
        public string transactionID;
    }

    public class ProductCollection
    {
        public Product[] all;

        public Product WithID(string id)
        {
            return all.FirstOrDefault(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct;
    }

    public static class AppleAppStore
    {
        public const string Name = "AppleAppStore";
    }

    public static class GooglePlay
    {
        public const string Name = "GooglePlay";
    }

    /// <summary>
    /// Product ids by store: Add(id, store).
    /// </summary>
    public class IDs : Dictionary<string, string>
    {
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<Product> products = new List<Product>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            // The store-specific id is always the one registered under GooglePlay, whatever the
            // platform, and a product with no GooglePlay entry makes First throw; Unity IAP uses
            // the id of the store in use.
            var definition = new ProductDefinition { id = id, storeSpecificId = storeIDs.First(p => p.Value == GooglePlay.Name).Key };
            products.Add(new Product { definition = definition, availableToPurchase = true });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        private static Store _store;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            _store = new Store(listener, builder.products.ToArray());
            // OnInitialized runs before Initialize returns, with one object as both controller and
            // extension provider, whereas Unity IAP initializes asynchronously.
            listener.OnInitialized(_store, _store);
        }

        /// <summary>
        /// For a test's own call only: the store reports the product as paid, as a real payment would.
        /// </summary>
        public static void PayForTest(string productId)
        {
            _store.Pay(productId);
        }

        private class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            private readonly IStoreListener _listener;

            public Store(IStoreListener listener, Product[] products)
            {
                _listener = listener;
                this.products = new ProductCollection { all = products };
            }

            public ProductCollection products { get; private set; }

            public void InitiatePurchase(Product product)
            {
                Console.WriteLine("Store: the purchase of " + product.definition.storeSpecificId + " is not paid");
                _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            }

            public void Pay(string productId)
            {
                var product = products.WithID(productId);
                product.transactionID = "test-" + productId;
                _listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
            }

            public T GetExtension<T>() where T : IStoreExtension
            {
                return (T)(object)this;
            }

            public void RestoreTransactions(Action<bool> callback)
            {
                // Reports success at once without replaying any purchase, whereas Unity IAP's
                // Apple restore sends ProcessPurchase for each owned product.
                callback(true);
            }
        }
    }
}
