/*
 * Connects the game to Unity IAP. On Start it registers each name in
 * configureNonConsumableProducts as a non-consumable product and starts store initialization, with
 * itself as the listener. Store callbacks keep the controller and extensions, then report each
 * outcome as a named event on the ScriptActorLink of the same object and to OnPurchase
 * subscribers. A successful purchase is checked with CrossPlatformValidator, and its receipt is
 * saved in PlayerPrefs. HasPurchasedProduct checks the live receipt first and falls back to the
 * saved copy. One instance is exposed through Instance, which is only set in Start.
 */
using CalmScript;
using Localization;
using System;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

/// <summary>
/// Text and icon for one content entry of a product, held in arrays by PurchasingData.ProductData.
/// </summary>
[Serializable]
public class ProductContent
{
    public string text;
    public Sprite icon;
}

[RequireComponent(typeof(ScriptActorLink))]
public class Purchasing : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// successful is true when ProcessPurchase accepts a validated receipt, and false when the
    /// store reports OnPurchaseFailed.
    /// </summary>
    public delegate void OnPurchaseFinished(string id, bool successful);

    [SerializeField]
    private string[] configureNonConsumableProducts;
    [SerializeField]
    private PurchasingData purchasingData;

    /// <summary>
    /// Stays null until OnInitialized runs, so RestoreTransactions and GetProduct test it or the
    /// controller before use.
    /// </summary>
    private IExtensionProvider extensions;
    private IStoreController storeController;
    private ScriptActorLink purchasingActor;

    /// <summary>
    /// Null while nobody is subscribed, which is why it is invoked with ?.Invoke.
    /// </summary>
    private OnPurchaseFinished onFinishedCallback;

    /// <summary>
    /// Subscribers get the product id and whether the purchase completed.
    /// </summary>
    public event OnPurchaseFinished OnPurchase
    {
        add { onFinishedCallback += value; }
        remove { onFinishedCallback -= value; }
    }

    private static Purchasing instance;
    public static Purchasing Instance
    {
        get
        {
            return instance;
        }
    }

    /// <summary>
    /// SetActive(false) takes effect at once, while Destroy waits until the end of the frame, so a
    /// duplicate stops before its Start can run InitPurchasing again or overwrite instance.
    /// </summary>
    private void Awake()
    {
        if (instance != null)
        {
            gameObject.SetActive(false);
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// instance is set only after InitPurchasing is called; the store finishes later through
    /// OnInitialized or OnInitializeFailed.
    /// </summary>
    void Start()
    {
        purchasingActor = GetComponent<ScriptActorLink>();
        DontDestroyOnLoad(gameObject);

        InitPurchasing();
        instance = this;
    }

    private void OnDestroy()
    {
        // The ReferenceEquals check stops a destroyed duplicate from clearing the live instance.
        if (object.ReferenceEquals(instance, this))
        {
            instance = null;
        }
    }

    public void InitPurchasing()
    {
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        if (configureNonConsumableProducts != null)
        {
            for (int i = 0; i < configureNonConsumableProducts.Length; i++)
            {
                builder.AddProduct(configureNonConsumableProducts[i], ProductType.NonConsumable);
            }
        }

        // Initialization is asynchronous, and its result comes back through the IStoreListener
        // methods below.
        UnityPurchasing.Initialize(this, builder);
    }

    /// <summary>
    /// Does nothing before initialization. It sends OnRestoreTransactions at once and
    /// OnRestoreTransactionsFinished when the Apple extension calls back, whatever the result flag
    /// is.
    /// </summary>
    public void RestoreTransactions()
    {
        if (extensions != null)
        {
            Debug.LogFormat("Calling RestoreTransactions");
            purchasingActor.SendEvent("OnRestoreTransactions");

            var apple = extensions.GetExtension<IAppleExtensions>();
            apple.RestoreTransactions((result) =>
            {
                Debug.LogFormat("RestoreTransactions with result {0}", result);
                purchasingActor.SendEvent("OnRestoreTransactionsFinished");
            });
        }
    }

    #region IStoreListener implementation

    /// <summary>
    /// The fields stay null, so afterwards GetProduct returns null and RestoreTransactions does
    /// nothing.
    /// </summary>
    void IStoreListener.OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("Purchasing initialize failed");
        purchasingActor.SendEvent("OnInitializeFailed", error.ToString());
    }

    /// <summary>
    /// From here on, GetProduct and PurchaseProduct can reach the store's product list.
    /// </summary>
    void IStoreListener.OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("Purchasing initialized");

        this.extensions = extensions;
        this.storeController = controller;
        purchasingActor.SendEvent("OnInitialized");
    }

    void IStoreListener.OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
        // A failure without a product definition is dropped silently: neither the actor event nor
        // the callback fires.
        if (i != null && i.definition != null)
        {
            Debug.LogFormat("Purchasing product {0} failed: {1}", i.definition.id, p);
            purchasingActor.SendEvent("OnPurchaseFailed", i.definition.id);
            onFinishedCallback?.Invoke(i.definition.id, false);
        }
    }

    PurchaseProcessingResult IStoreListener.ProcessPurchase(PurchaseEventArgs e)
    {
        // A purchase that fails validation is still returned as Complete, so the store treats it
        // as finished. Nothing is saved and no success event is sent.
        if (!ValidatePurchase(e))
        {
            return PurchaseProcessingResult.Complete;
        }

        string productId = e.purchasedProduct.definition.id;
        string prefName = GetProductPrefName(productId);

        // The receipt is saved as Base64 of its UTF-8 bytes, and HasPurchasedProduct reverses
        // this. For product "gold" the key is "IAP-gold".
        string receiptAsBase64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(e.purchasedProduct.receipt));
        PlayerPrefs.SetString(prefName, receiptAsBase64);
        // Writes the preferences at once, so the saved receipt does not depend on a later save.
        PlayerPrefs.Save();

        Debug.LogFormat("Purchasing product {0} successful", productId);
        purchasingActor.SendEvent("OnPurchaseSuccessful", productId);
        onFinishedCallback?.Invoke(productId, true);
        return PurchaseProcessingResult.Complete;
    }

    #endregion

    /// <summary>
    /// Needs OnInitialized to have set storeController. An unknown id or an unavailable product is
    /// only logged; the purchase result arrives later through ProcessPurchase or OnPurchaseFailed.
    /// </summary>
    public void PurchaseProduct(string productId)
    {
        Product product = storeController.products.WithID(productId);
        if (product != null && product.availableToPurchase)
        {
            Debug.LogFormat("Purchasing product {0}", product.definition.id);
            storeController.InitiatePurchase(product);
        }
        else
        {
            Debug.LogErrorFormat("Can't initiate purchase of product {0}", productId);
        }
    }

    /// <summary>
    /// Returns null before initialization or when the id is unknown.
    /// </summary>
    public Product GetProduct(string productId)
    {
        if (storeController != null)
        {
            return storeController.products.WithID(productId);
        }

        return null;
    }

    /// <summary>
    /// Reads static display data from the asset, apart from the store's state.
    /// </summary>
    public PurchasingData.ProductData GetProductData(string productId)
    {
        return purchasingData.GetProduct(productId);
    }

    public string GetStoreSpecificProductID(string productId)
    {
        Product p = GetProduct(productId);
        // Falls back to the id passed in when no store product is found, so validation then
        // compares against that plain id.
        return p != null ? p.definition.storeSpecificId : productId;
    }

    /// <summary>
    /// If a live product has a receipt, its validation result is final and the saved copy is not
    /// checked. Otherwise the saved receipt is decoded and validated. Corrupt Base64 gives false,
    /// and validator exceptions are caught inside ValidatePurchase.
    /// </summary>
    public bool HasPurchasedProduct(string productId)
    {
        Product p = GetProduct(productId);
        if (p != null && p.hasReceipt)
        {
            return ValidatePurchase(p.definition.storeSpecificId, p.receipt);
        }

        // Load receipt from prefs
        string prefName = GetProductPrefName(productId);
        if (PlayerPrefs.HasKey(prefName))
        {
            string receiptAsBase64 = PlayerPrefs.GetString(prefName);
            if (!string.IsNullOrEmpty(receiptAsBase64))
            {
                try
                {
                    string storeSpecificProductId = GetStoreSpecificProductID(productId);
                    byte[] data = Convert.FromBase64String(receiptAsBase64);
                    string receipt = Encoding.UTF8.GetString(data);
                    return ValidatePurchase(storeSpecificProductId, receipt);
                }
                catch (FormatException)
                {
                    return false;
                }
            }
        }

        return false;
    }

    private string GetProductPrefName(string productId)
    {
        return string.Format("IAP-{0}", productId);
    }

    private bool ValidatePurchase(PurchaseEventArgs e)
    {
        // Checks hasReceipt first, so a product without a receipt fails without building a
        // validator.
        return e.purchasedProduct.hasReceipt && ValidatePurchase(e.purchasedProduct.definition.storeSpecificId, e.purchasedProduct.receipt);
    }

    private bool ValidatePurchase(string productId, string receipt)
    {
        if (string.IsNullOrEmpty(receipt))
        {
            return false;
        }

        // A new validator is built on each call from both tangle byte arrays and the application
        // identifier.
        CrossPlatformValidator validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);

        try
        {
            IPurchaseReceipt[] purchases = validator.Validate(receipt);
            if (purchases != null)
            {
                bool found = false;
                for (int i = 0; i < purchases.Length; ++i)
                {
                    // string.Equals is ordinal and case-sensitive. The purchase counts only when
                    // some parsed receipt names exactly this store-specific id.
                    if (purchases[i] != null && string.Equals(purchases[i].productID, productId))
                    {
                        found = true;
                        break;
                    }
                }

                return found;
            }

            return false;
        }
        catch (Exception e)
        {
            // Any validation exception is logged and treated as not purchased.
            Debug.LogException(e);
            return false;
        }
    }
}
