// Stand-in for the Unity engine's in-app purchasing (UnityEngine.Purchasing and .Extension), with only what
// Purchaser uses. The store knows the products the ConfigurationBuilder holds and answers every purchase
// unpaid: InitiatePurchase always ends in OnPurchaseFailed, and restoring answers false. The answers come at
// the next frame, as a store's would come later.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing.Extension
{
    public interface IPurchasingModule { }
}

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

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
    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }
    public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }

    public class ProductDefinition
    {
        public string id { get; }
        public string storeSpecificId { get; }
        public ProductType type { get; }
        public ProductDefinition(string id, string storeSpecificId, ProductType type) { this.id = id; this.storeSpecificId = storeSpecificId; this.type = type; }
    }
    public class ProductMetadata
    {
        public string localizedPriceString { get; }
        public ProductMetadata(string localizedPriceString) { this.localizedPriceString = localizedPriceString; }
    }
    public class Product
    {
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        public bool availableToPurchase { get; }
        public Product(ProductDefinition definition, ProductMetadata metadata, bool availableToPurchase) { this.definition = definition; this.metadata = metadata; this.availableToPurchase = availableToPurchase; }
    }
    public class ProductCollection
    {
        readonly List<Product> list;
        internal ProductCollection(List<Product> list) { this.list = list; }
        public Product WithID(string id) => list.Find(p => p.definition.id == id);
    }
    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }
        public PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
    }

    public class IDs : IEnumerable
    {
        internal readonly Dictionary<string, string> ids = new Dictionary<string, string>();
        public void Add(string id, params string[] stores) { foreach (var s in stores) ids[s] = id; }
        public IEnumerator GetEnumerator() => ids.GetEnumerator();
    }
    public static class GooglePlay { public const string Name = "GooglePlay"; }
    public static class MacAppStore { public const string Name = "MacAppStore"; }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        /// <summary>
        /// The modules are ignored: there is one store, whichever module is passed.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            // The store-specific id is always the GooglePlay entry, whatever the platform, or the
            // plain product id when there is no such entry. Unity picks the entry for the store it
            // is running against.
            string specific = storeIDs != null && storeIDs.ids.TryGetValue(GooglePlay.Name, out var s) ? s : id;
            products.Add(new ProductDefinition(id, specific, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            // Every product is marked available and has an empty price string. In Unity these
            // values come from the store's answer.
            var list = builder.products.ConvertAll(d => new Product(d, new ProductMetadata(""), true));
            var store = new Store(listener, new ProductCollection(list));
            Engine.later.Add(() => listener.OnInitialized(store, store));
        }
    }

    class Store : IStoreController, IExtensionProvider, IAppleExtensions
    {
        readonly IStoreListener listener;
        public ProductCollection products { get; }
        public Store(IStoreListener listener, ProductCollection products) { this.listener = listener; this.products = products; }
        public void InitiatePurchase(Product product) => Engine.later.Add(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
        public T GetExtension<T>() where T : IStoreExtension => this is T t ? t : default;
        public void RestoreTransactions(Action<bool> callback) => Engine.later.Add(() => callback(false));
    }
}
