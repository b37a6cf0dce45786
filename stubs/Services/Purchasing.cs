// Stand-in for Unity IAP (UnityEngine.Purchasing): initializing hands the listener a controller
// with the configured products; every purchase comes back unpaid (OnPurchaseFailed) and every
// restore comes back false. Nothing here calls ProcessPurchase: a test calls it itself with
// new PurchaseEventArgs(new Product(id)). UnityPurchasing.PurchaseRequests and RestoreCount
// record what the game asked for.
using System;
using System.Collections;
using System.Collections.Generic;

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
        Complete
    }

    public enum PurchaseFailureReason
    {
        PaymentDeclined
    }

    // No value is needed: the stand-in never fails to initialize.
    public enum InitializationFailureReason
    {
    }

    public class ProductDefinition
    {
        public string id { get; private set; }

        public ProductDefinition(string id)
        {
            this.id = id;
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }
        public bool availableToPurchase { get; private set; }

        public Product(string id)
        {
            definition = new ProductDefinition(id);
            // Every product can be bought here, while in Unity IAP this depends on what the store
            // reports for it.
            availableToPurchase = true;
        }
    }

    public class ProductCollection
    {
        private readonly List<Product> products;

        internal ProductCollection(List<Product> products)
        {
            this.products = products;
        }

        // The product with that id, or null.
        public Product WithID(string id)
        {
            return products.Find(product => product.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }

        public PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }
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

    public interface IStoreConfiguration
    {
    }

    public interface IGooglePlayConfiguration : IStoreConfiguration
    {
        void SetPublicKey(string key);
    }

    public static class GooglePlay
    {
        public const string Name = "GooglePlay";
    }

    // Store-specific ids of one product, written as a collection initializer { id, store }.
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly Dictionary<string, string> idByStore = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (string store in stores)
            {
                idByStore[store] = id;
            }
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return idByStore.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public class ConfigurationBuilder : IGooglePlayConfiguration
    {
        internal readonly List<Product> products = new List<Product>();
        internal string publicKey;

        /// <summary>
        /// The module is ignored here.
        /// </summary>
        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        /// <summary>
        /// The type and the store ids are ignored: each product is known only by the id given here,
        /// unlike Unity IAP, which keeps both.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            products.Add(new Product(id));
            return this;
        }

        // The builder itself holds the store settings.
        public T Configure<T>() where T : IStoreConfiguration
        {
            return (T)(object)this;
        }

        void IGooglePlayConfiguration.SetPublicKey(string key)
        {
            publicKey = key;
        }
    }

    public static class UnityPurchasing
    {
        // Ids of the products the game tried to buy, in order.
        public static readonly List<string> PurchaseRequests = new List<string>();
        // How many restores the game asked for.
        public static int RestoreCount { get; internal set; }

        public static void Reset() { PurchaseRequests.Clear(); RestoreCount = 0; }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            // The listener hears OnInitialized before Initialize returns, unlike Unity IAP, which
            // answers later once the store has replied.
            var store = new Store(listener, new ProductCollection(builder.products));
            listener.OnInitialized(store, store);
        }
    }

    // The controller and the extensions handed to the listener.
    internal class Store : IStoreController, IExtensionProvider, IAppleExtensions
    {
        private readonly IStoreListener listener;

        public ProductCollection products { get; private set; }

        public Store(IStoreListener listener, ProductCollection products)
        {
            this.listener = listener;
            this.products = products;
        }

        public void InitiatePurchase(Product product)
        {
            UnityPurchasing.PurchaseRequests.Add(product.definition.id);
            listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            return (T)(object)this;
        }

        public void RestoreTransactions(Action<bool> callback)
        {
            UnityPurchasing.RestoreCount++;
            callback(false);
        }
    }
}
