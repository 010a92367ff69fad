// Stand-in for Unity IAP (namespace UnityEngine.Purchasing), the billing service: it answers
// unpaid. Every product the builder names is offered at a price from the plain list below, and
// every purchase is declined (PaymentDeclined) unless a test sets StandInPays.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable }
    public enum PurchaseProcessingResult { Complete }
    public enum InitializationFailureReason { PurchasingUnavailable }
    public enum PurchaseFailureReason { PaymentDeclined }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension { }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public class IDs
    {
        /// <summary>
        /// Store-specific ids are dropped in this stub, and each product takes its own id as its
        /// store id in Initialize. Unity IAP's IDs maps an id per store.
        /// </summary>
        public void Add(string id, params string[] stores) { }
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<string> productIds = new List<string>();
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            productIds.Add(id);
            return this;
        }
    }

    public class ProductDefinition
    {
        public string id, storeSpecificId;
    }

    public class ProductMetadata
    {
        public string localizedPriceString;
    }

    public class Product
    {
        public ProductDefinition definition;
        public ProductMetadata metadata;
        public bool availableToPurchase;
    }

    public class ProductCollection
    {
        public Product[] all;
        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct;
    }

    public static class UnityPurchasing
    {
        static readonly string[] prices = { "$0.99", "$1.99", "$4.99", "$9.99", "$19.99", "$49.99" };

        /// <summary>Off: every purchase is declined. Only a test may turn it on.</summary>
        public static bool StandInPays;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Product[] products = builder.productIds.Select((id, i) => new Product
            {
                definition = new ProductDefinition { id = id, storeSpecificId = id },
                metadata = new ProductMetadata { localizedPriceString = prices[i % prices.Length] },
                availableToPurchase = true,
            }).ToArray();
            Store store = new Store(listener, new ProductCollection { all = products });
            // The listener hears OnInitialized before Initialize returns, with no store contacted.
            // In Unity IAP, initialization completes later and asynchronously.
            listener.OnInitialized(store, store);
        }

        class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            readonly IStoreListener listener;
            public ProductCollection products { get; }

            public Store(IStoreListener listener, ProductCollection products)
            {
                this.listener = listener;
                this.products = products;
            }

            public void InitiatePurchase(Product product)
            {
                // The answer arrives inside the InitiatePurchase call itself, not later from a
                // store as in Unity IAP.
                if (StandInPays) listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
                else listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            }

            public T GetExtension<T>() where T : IStoreExtension => (T)(object)this;

            // Nothing was ever paid here, so there is nothing to restore.
            public void RestoreTransactions(Action<bool> callback) => callback(true);
        }
    }
}
