// Stand-in for the Unity IAP store, a billing service that is not rebuilt here. Its catalogue (product id to price,
// in one currency) is filled by the host, as the store's console would be. Every answer comes on the next frame.
// A purchase answers unpaid: only a test's own call sets StoreConsole.pays.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }

    public enum InitializationFailureReason { NoProductsAvailable }

    public enum PurchaseFailureReason { PaymentDeclined }

    public enum PurchaseProcessingResult { Complete }

    public static class AppleAppStore { public const string Name = "AppleAppStore"; }

    public static class GooglePlay { public const string Name = "GooglePlay"; }

    public static class StoreConsole
    {
        public static string currency = "USD";
        public static readonly Dictionary<string, decimal> prices = new Dictionary<string, decimal>();
        public static bool pays;
        public static readonly HashSet<string> owned = new HashSet<string>();   // the paid non-consumables

        internal static void Answer(Action answer) => Host.Each(() => { answer(); return true; });
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    // A product's ids on other stores: this store sells every product under its own id.
    public class IDs : IEnumerable
    {
        readonly Dictionary<string, string> idByStore = new Dictionary<string, string>();
        public void Add(string id, string store) => idByStore[store] = id;
        public IEnumerator GetEnumerator() => idByStore.GetEnumerator();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        /// <summary>
        /// The module is ignored here; in Unity IAP it decides which store the products are
        /// configured for.
        /// </summary>
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition { id = id, storeSpecificId = id, type = type });
            return this;
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs) => AddProduct(id, type);
    }

    public class ProductDefinition
    {
        public string id, storeSpecificId;
        public ProductType type;
    }

    public class ProductMetadata
    {
        public string isoCurrencyCode;
        public decimal localizedPrice;
    }

    public class Product
    {
        public ProductDefinition definition;
        public ProductMetadata metadata;
        public bool availableToPurchase;
    }

    public class ProductCollection
    {
        public Product[] all { get; internal set; }
        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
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

    public interface IStoreExtension { }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder) => StoreConsole.Answer(() =>
        {
            var store = new Store(listener, builder.products);
            if (store.products.all.Any(p => p.availableToPurchase))
                listener.OnInitialized(store, store);
            else
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
        });
    }

    // One listener's connection: the products it added, in their order; those the catalogue lacks are not available.
    class Store : IStoreController, IExtensionProvider, IAppleExtensions
    {
        readonly IStoreListener listener;
        public ProductCollection products { get; } = new ProductCollection();

        internal Store(IStoreListener listener, List<ProductDefinition> definitions)
        {
            this.listener = listener;
            products.all = definitions.Select(d => new Product
            {
                definition = d,
                availableToPurchase = StoreConsole.prices.ContainsKey(d.id),
                metadata = new ProductMetadata { isoCurrencyCode = StoreConsole.currency, localizedPrice = StoreConsole.prices.GetValueOrDefault(d.id) },
            }).ToArray();
        }

        public void InitiatePurchase(Product product) => StoreConsole.Answer(() =>
        {
            if (!StoreConsole.pays)
            {
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }
            // Only non-consumables are kept for a restore here; Unity IAP on Apple also restores
            // subscriptions.
            if (product.definition.type == ProductType.NonConsumable)
                StoreConsole.owned.Add(product.definition.id);
            listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
        });

        public T GetExtension<T>() where T : IStoreExtension => (T)(object)this;

        // Hands the owned non-consumables back to ProcessPurchase, then says it is done.
        public void RestoreTransactions(Action<bool> callback) => StoreConsole.Answer(() =>
        {
            foreach (var product in products.all.Where(p => StoreConsole.owned.Contains(p.definition.id)))
                listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
            // The callback always reports success here, even when nothing is owned; in Unity IAP
            // it gets false when the restore fails.
            callback(true);
        });
    }
}
