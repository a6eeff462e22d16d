// Stand-in for Unity's in-app purchasing service (UnityEngine.Purchasing), a billing service that
// answers unpaid: UnityPurchasing.Initialize hands the listener a StandInStore at once, which knows
// the configured products with no receipt, no catalogue text and no price; every purchase fails
// with PaymentDeclined. Only a test's own call, StandInStore.SellForTest, makes the store sell a
// product: its purchases then succeed with a receipt the store issued, the only kind of receipt
// the stand-in CrossPlatformValidator accepts. Not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable
    }

    public enum PurchaseProcessingResult
    {
        Complete
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ExistingPurchasePending,
        ProductUnavailable,
        SignatureInvalid,
        UserCancelled,
        PaymentDeclined
    }

    /// <summary>What the store reports to the game: initialization, purchases and purchase failures.</summary>
    public partial interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    /// <summary>The initialized store: its products and purchases.</summary>
    public partial interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    /// <summary>A store-specific extension, got through IExtensionProvider.</summary>
    public partial interface IStoreExtension
    {
    }

    /// <summary>Gives the store-specific extensions.</summary>
    public partial interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    /// <summary>The Apple store's extension: restoring earlier purchases.</summary>
    public partial interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    /// <summary>The store module; the stand-in has one.</summary>
    public partial class StandardPurchasingModule
    {
        private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        private StandardPurchasingModule() { }

        public static StandardPurchasingModule Instance() { return instance; }
    }

    /// <summary>Collects the products the game configures before initializing.</summary>
    public partial class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        private ConfigurationBuilder() { }

        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }

        /// <summary>Adds a product; its store-specific id is the id itself.</summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition(id, id, type));
            return this;
        }
    }

    /// <summary>Starts the store.</summary>
    public static partial class UnityPurchasing
    {
        /// <summary>Calls the listener's OnInitialized at once with a new StandInStore holding the configured products.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            StandInStore store = new StandInStore(listener, builder.products);
            listener.OnInitialized(store, store);
        }
    }

    public partial class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }

        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }
    }

    public partial class ProductMetadata
    {
        public ProductMetadata(string priceString, string title, string description)
        {
            localizedPriceString = priceString;
            localizedTitle = title;
            localizedDescription = description;
        }

        public string localizedPriceString { get; private set; }
        public string localizedTitle { get; private set; }
        public string localizedDescription { get; private set; }
    }

    public partial class Product
    {
        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
            metadata = new ProductMetadata(string.Empty, string.Empty, string.Empty);
            availableToPurchase = true;
        }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get; private set; }
        public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }
        public string receipt { get; internal set; }
    }

    public partial class ProductCollection
    {
        private readonly List<Product> products;

        internal ProductCollection(List<Product> products) { this.products = products; }

        /// <summary>The product of that id, or null.</summary>
        public Product WithID(string id) { return products.Find(p => p.definition.id == id); }
    }

    public partial class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }

        public Product purchasedProduct { get; private set; }
    }

    /// <summary>
    /// The stand-in store: the controller and extension provider UnityPurchasing.Initialize hands
    /// the listener. Unpaid: a purchase fails unless a test called SellForTest for the product.
    /// </summary>
    public sealed partial class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        /// <summary>Receipts this store issued, by receipt text: the product's store-specific id.</summary>
        internal static readonly Dictionary<string, string> issuedReceipts = new Dictionary<string, string>();

        private readonly IStoreListener listener;
        private readonly List<Product> productList = new List<Product>();
        private readonly HashSet<string> sold = new HashSet<string>();

        internal StandInStore(IStoreListener listener, List<ProductDefinition> definitions)
        {
            this.listener = listener;
            foreach (ProductDefinition d in definitions) { productList.Add(new Product(d)); }
            products = new ProductCollection(productList);
        }

        public ProductCollection products { get; private set; }

        /// <summary>
        /// TEST-ONLY host call, never made by the game or the example: from now on the store takes
        /// payment for this product, so its purchase succeeds with a receipt issued by this store.
        /// </summary>
        public void SellForTest(string productId) { sold.Add(productId); }

        /// <summary>Fails with PaymentDeclined, unless a test made the store sell the product: then it issues a receipt and calls ProcessPurchase.</summary>
        public void InitiatePurchase(Product product)
        {
            if (product == null || !sold.Contains(product.definition.id))
            {
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }
            string receipt = "{\"Store\":\"StandInStore\",\"TransactionID\":\"" + Guid.NewGuid().ToString("N") + "\",\"Payload\":\"" + product.definition.storeSpecificId + "\"}";
            issuedReceipts[receipt] = product.definition.storeSpecificId;
            product.receipt = receipt;
            listener.ProcessPurchase(new PurchaseEventArgs(product));
        }

        public T GetExtension<T>() where T : IStoreExtension { return this is T extension ? extension : default(T); }

        /// <summary>Delivers every product holding a receipt to ProcessPurchase again, then calls back with true.</summary>
        public void RestoreTransactions(Action<bool> callback)
        {
            foreach (Product p in productList.ToArray())
            {
                if (p.hasReceipt) { listener.ProcessPurchase(new PurchaseEventArgs(p)); }
            }
            callback(true);
        }
    }
}
