/*
 * Sets up Unity IAP with one non-consumable product and implements IStoreListener so that the
 * store reports back. Start initializes once, and OnInitialized keeps the controller and extension
 * provider in static fields. BuyNonConsumable starts a purchase, and ProcessPurchase records a
 * completed no-ads purchase in PlayerPrefs. IsProductPurchased lets MainBtnController ask the
 * store about ownership. Failures are only logged.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

public class PurchaserController : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// These are static, so the store connection outlives this component and later instances skip
    /// initialization.
    /// </summary>
    private static IStoreController _mStoreController;
    private static IExtensionProvider _mStoreExtensionProvider;

    private static string _kProductIdConsumable = "consumable";
    private static string _kProductIdNonConsumable = "nonconsumable";
    private static string _kProductIdSubscription = "subscription";

    private static string _kProductNameAppleConsumable = "com.unity3d.test.services.purchasing.consumable";
    private static string _kProductNameAppleNonConsumable = "com.unity3d.test.services.purchasing.nonconsumable";
    private static string _kProductNameAppleSubscription = "com.unity3d.test.services.purchasing.subscription";

    private static string _kProductNameGooglePlayConsumable = "com.unity3d.test.services.purchasing.consumable";
    /// <summary>
    /// On Google Play the non-consumable's store id is "no_ads", the value MainBtnController passes
    /// to IsProductPurchased.
    /// </summary>
    private static string _kProductNameGooglePlayNonConsumable = "no_ads";
    private static string _kProductNameGooglePlaySubscription = "com.unity3d.test.services.purchasing.subscription";

    void Start()
    {
        if (_mStoreController == null)
        {
            InitializePurchasing();
        }
    }

    public void InitializePurchasing()
    {
        // Returns early once both store objects are set, so repeated calls never start a second
        // initialization.
        if (IsInitialized())
        {
            return;
        }

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        // Only the non-consumable is registered, so products.WithID finds no other product id.
        builder.AddProduct(_kProductIdNonConsumable, ProductType.NonConsumable, new IDs(){ { _kProductNameAppleNonConsumable, AppleAppStore.Name },{ _kProductNameGooglePlayNonConsumable, GooglePlay.Name }});

        // Initialization is asynchronous: the result arrives through OnInitialized or
        // OnInitializeFailed, and purchase calls made before then log "Not initialized".
        UnityPurchasing.Initialize(this, builder);
    }


    private bool IsInitialized()
    {
        return _mStoreController != null && _mStoreExtensionProvider != null;
    }


    public void BuyConsumable()
    {}

    public void BuyNonConsumable()
    {
        BuyProductId(_kProductIdNonConsumable);
    }

    public void BuySubscription()
    {}

    private void BuyProductId(string productId)
    {
        try
        {
            if (IsInitialized())
            {
                Product product = _mStoreController.products.WithID(productId);
                // WithID gives null for an unregistered id, and availableToPurchase is false when
                // the store has no listing for the product.
                if (product != null && product.availableToPurchase)
                {
                    Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                    // The outcome arrives later through ProcessPurchase or OnPurchaseFailed.
                    _mStoreController.InitiatePurchase(product);
                }
                else
                {
                    Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                }
            }
            else
            {
                Debug.Log("BuyProductID FAIL. Not initialized.");
            }
        }
        catch (Exception e)
        {
            Debug.Log("BuyProductID: FAIL. Exception during purchase. " + e);
        }
    }

    public void RestorePurchases()
    {
        if (!IsInitialized())
        {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // Restoring is offered only on iOS and macOS; on other platforms it only logs.
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            Debug.Log("RestorePurchases started ...");

            var apple = _mStoreExtensionProvider.GetExtension<IAppleExtensions>();
            apple.RestoreTransactions((bool result) =>
            {
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        else
        {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }


    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");

        // Both must be set before IsInitialized returns true.
        _mStoreController = controller;
        _mStoreExtensionProvider = extensions;
    }


    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }


    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // Products are told apart by their internal definition id, compared ordinally.
        if (String.Equals(args.purchasedProduct.definition.id, _kProductIdConsumable, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
        }
        else if (String.Equals(args.purchasedProduct.definition.id, _kProductIdNonConsumable, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            // MainBtnController reads this flag to treat ads as disabled.
            PlayerPrefs.SetInt("no_ads", 1);
        }
        else if (String.Equals(args.purchasedProduct.definition.id, _kProductIdSubscription, StringComparison.Ordinal)) 
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
        }
        else 
        {
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
        }

        // Complete is returned for every product, unrecognized ones included, so the store treats
        // each purchase as finished.
        return PurchaseProcessingResult.Complete;
    }


    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log(
            String.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
                product.definition.storeSpecificId,
                failureReason)
        );
    }

    public bool IsProductPurchased(string storeId)
    {
        var result = false;

        // Before initialization this returns false, which leads MainBtnController to attempt a
        // purchase.
        if (!IsInitialized())
        {
            return result;
        }

        foreach (var product in _mStoreController.products.all)
        {
            // Matches on the store-specific id, not the internal one, and counts a non-empty
            // transaction id as ownership; the first match ends the scan.
            if (product.definition.storeSpecificId == storeId)
            {
                if (!string.IsNullOrEmpty(product.transactionID))
                {
                    result = true;
                    break;
                }
            }
        }

        return result;
    }
}
