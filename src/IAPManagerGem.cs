/*
 * Sells gem and coin bundles through Unity IAP and grants them once the store confirms a purchase.
 * OnEnable clears the shared static controller and rebuilds the catalog. UnityPurchasing then
 * calls OnInitialized, which stores the controller and fills six currency labels and six price
 * labels from the store. A button click goes through buyIAPs to BuyProductID, which starts the
 * purchase. The store answers later with ProcessPurchase, which maps the product id to addCoinGem,
 * or with OnPurchaseFailed. Start fills the same labels from cached GameSetting values until the
 * store reports.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class IAPManagerGem : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Static, so every instance of this class shares one controller; it is null until
    /// OnInitialized runs and is set back to null on each OnEnable.
    /// </summary>
    private static IStoreController m_StoreController;
    private static IExtensionProvider m_StoreExtensionProvider;

    public static string kProductIDConsumable = "consumable";
    public static string kProductIDNonConsumable = "nonconsumable";
    /// <summary>
    /// Used as the cross-store id of the subscription product; the two names below are the
    /// store-specific ids registered for it on the Apple App Store and on Google Play.
    /// </summary>
    public static string kProductIDSubscription = "subscription";

    private static string kProductNameAppleSubscription = "com.cook.cookinggames3";
    private static string kProductNameGooglePlaySubscription = "com.cook.cookinggames3";

    /// <summary>
    /// Set in Awake, so it refers to the most recently awakened instance.
    /// </summary>
    public static IAPManagerGem instance { get; set; }

    /// <summary>
    /// Start and OnInitialized write indices 0 to 5 of both arrays, so each needs at least six
    /// labels.
    /// </summary>
    public Text[] arrayCurrencyText;
    public Text[] arrayPriceText;

    /// <summary>
    /// Prices of available products, in the order the store enumerates them; kept apart from
    /// GameSetting.localPriceArray, which Start reads.
    /// </summary>
    List<string> localPriceArray = new List<string>();


    void Awake()
    {
        instance = this;
    }



    private string[] arrayCurrency;

    void Start()
    {

        // Shows the cached currency until OnInitialized replaces it with the code the store
        // reports.
        for (int i = 0; i < 6; i++)
        {
            this.arrayCurrencyText[i].text = GameSetting.IAP_Currency;
        }

       
        // Labels 0–2 take cached entries 0–2 and labels 3–5 take entries 6–8, so
        // GameSetting.localPriceArray needs at least nine entries.
        arrayPriceText[0].text = GameSetting.localPriceArray[0];
        arrayPriceText[1].text = GameSetting.localPriceArray[1];
        arrayPriceText[2].text = GameSetting.localPriceArray[2];
        arrayPriceText[3].text = GameSetting.localPriceArray[6];
        arrayPriceText[4].text = GameSetting.localPriceArray[7];
        arrayPriceText[5].text = GameSetting.localPriceArray[8];
    }


    void OnEnable()
    {
        // Clearing the controller makes IsInitialized false, so the catalog is registered and the
        // store is initialized again on every enable, not only the first.
        m_StoreController = null;
        InitializePurchasing();
    }
    public void InitializePurchasing()
    {
        // Returns early only when both the controller and the extension provider are set, which
        // first becomes true after OnInitialized.
        if (IsInitialized())
        {
            return;
        }


        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // The three gem bundles and the three packs are consumable, so each can be bought
        // repeatedly.
        builder.AddProduct("com.cook.cookinggames3.5gems", ProductType.Consumable);
        builder.AddProduct("com.cook.cookinggames3.45gems", ProductType.Consumable);
        builder.AddProduct("com.cook.cookinggames3.100gems", ProductType.Consumable);

        builder.AddProduct("com.cook.cookinggames3.kitchenpack", ProductType.Consumable);
        builder.AddProduct("com.cook.cookinggames3.restaurantpack", ProductType.Consumable);
        builder.AddProduct("com.cook.cookinggames3.megachefpack", ProductType.Consumable);


        // Non-consumable, so the store records the beginner pack as owned after one purchase.
        builder.AddProduct("com.cook.cookinggames3.beginnerpack", ProductType.NonConsumable);


        // The generic subscription id is mapped by the IDs table to the same store-specific id on
        // both stores.
        builder.AddProduct(kProductIDSubscription, ProductType.Subscription, new IDs
            {
                { kProductNameAppleSubscription, AppleAppStore.Name },
                { kProductNameGooglePlaySubscription, GooglePlay.Name },
            });


        // Initialization is asynchronous; its result arrives through OnInitialized or
        // OnInitializeFailed on this instance.
        UnityPurchasing.Initialize(this, builder);
    }

    bool IsInitialized()
    {

        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public void buyIAPs(string name)
    {
        SoundManager.instance.SoundButtonClick();

        // The product is chosen from the name of the UI object the EventSystem currently has
        // selected. For example, a button named "30Gems" buys the 45gems product, and a name with
        // no case only plays the click sound.
        string nameofSelectedButton = EventSystem.current.currentSelectedGameObject.name;


        switch (nameofSelectedButton)
        {

            case "5Gems":
                BuyProductID("com.cook.cookinggames3.5gems");
                break;
            case "30Gems":
                BuyProductID("com.cook.cookinggames3.45gems");
                break;
            case "60Gems":
                BuyProductID("com.cook.cookinggames3.100gems");
                break;

            case "juniorpack":
                BuyProductID("com.cook.cookinggames3.kitchenpack");
                break;
            case "masterpack":
                BuyProductID("com.cook.cookinggames3.restaurantpack");
                break;
            case "sounspack":
                BuyProductID("com.cook.cookinggames3.megachefpack");
                break;
            case "btnBuyStarterPack":
                BuyProductID("com.cook.cookinggames3.beginnerpack");
                break;
        }


    }

    /// <summary>
    /// Grants the reward for a product id. Each gem bundle adds its gems, each pack adds coins and
    /// gems, and the beginner pack also sets the is_buy_starter_pack flag. Every matched case plays
    /// the purchase sound.
    /// </summary>
    public void addCoinGem(string name)
    {

        switch (name)
        {
            // Gem

            case "com.cook.cookinggames3.5gems":
                GameConstan.AddGem(5);
                SoundManager.instance.Sound_BuyIAP();
                break;

            case "com.cook.cookinggames3.45gems":
                GameConstan.AddGem(45);
                SoundManager.instance.Sound_BuyIAP();
                break;

            case "com.cook.cookinggames3.100gems":
                GameConstan.AddGem(100);
                SoundManager.instance.Sound_BuyIAP();
                break;

            case "com.cook.cookinggames3.kitchenpack":
                GameConstan.AddCoin(50000);
                GameConstan.AddGem(500);

                SoundManager.instance.Sound_BuyIAP();
                break;

            case "com.cook.cookinggames3.restaurantpack":
                GameConstan.AddCoin(100000);
                GameConstan.AddGem(1000);

                SoundManager.instance.Sound_BuyIAP();
                break;
            case "com.cook.cookinggames3.megachefpack":

                GameConstan.AddCoin(200000);
                GameConstan.AddGem(1000);
                SoundManager.instance.Sound_BuyIAP();
                break;
            case "com.cook.cookinggames3.beginnerpack":
                GameConstan.AddCoin(4000);
                GameConstan.AddGem(25);
                PlayerPrefs.SetInt("is_buy_starter_pack", 1);
                SoundManager.instance.Sound_BuyIAP();
                break;




        }

        // Runs after the switch for any id, so the flag becomes 1 even when no case matched and
        // nothing was granted.
        PlayerPrefs.SetInt("buyAnyThing", 1);

    }

    /// <summary>
    /// Entry point for callers that already hold a product id, bypassing the button-name lookup in
    /// buyIAPs.
    /// </summary>
    public void BuyProductWithID(string id)
    {

        BuyProductID(id);
    }



    /// <summary>
    /// Starts a purchase only when the store is initialized and the product exists and is
    /// available; otherwise it just logs. The outcome comes back later through ProcessPurchase or
    /// OnPurchaseFailed, not from this call.
    /// </summary>
    void BuyProductID(string productId)
    {
        if (IsInitialized())
        {
            Product product = m_StoreController.products.WithID(productId);

            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product id : '{0}'", product.definition.id));
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                Debug.Log("Product failed");
            }
        }
        else
        {
            Debug.Log("Product init failed.");

        }
    }

    public void RestorePurchases()
    {

        if (!IsInitialized())
        {
            Debug.Log("RestorePurchases failed.");
            return;
        }

        // Restoring is requested only on iPhone and macOS players; on any other platform it just
        // logs.
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            Debug.Log("RestorePurchases starting");
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();

            // The callback only logs the success flag it receives; restored products are delivered
            // separately through ProcessPurchase.
            apple.RestoreTransactions((result) =>
            {
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        else
        {
            Debug.Log("RestorePurchases failed. Not supported on this platform. Current = " + Application.platform);
        }
    }

    // --- IStoreListener


    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Storing both makes IsInitialized true, which BuyProductID and RestorePurchases require.
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;

        foreach (var item in controller.products.all)
        {
            if (item.availableToPurchase)
            {
                // Overwritten for each available product, so the currency shown is the code of the
                // last one enumerated.
                _Currency = item.metadata.isoCurrencyCode;



                // Only available products add a price, so an unavailable product moves every later
                // price down one slot.
                localPriceArray.Add(item.metadata.localizedPrice.ToString());
            }
        }

        for (int i = 0; i < 6; i++)
        {
            this.arrayCurrencyText[i].text = _Currency;
        }

        // The labels take the first six collected prices in store order, which needs at least six
        // available products.
        arrayPriceText[0].text = localPriceArray[0];
        arrayPriceText[1].text = localPriceArray[1];
        arrayPriceText[2].text = localPriceArray[2];
        arrayPriceText[3].text = localPriceArray[3];
        arrayPriceText[4].text = localPriceArray[4];
        arrayPriceText[5].text = localPriceArray[5];

    }




    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    /// <summary>
    /// Last ISO currency code seen in OnInitialized; null before that.
    /// </summary>
    private string _Currency;
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // Ids are compared ordinally, so case must match exactly. Each match logs and passes the
        // same id on to addCoinGem.
        if (String.Equals(args.purchasedProduct.definition.id, "com.cook.cookinggames3.5gems", StringComparison.Ordinal))
        {
            Debug.Log(string.Format("Success Purchase: Product: '{0}'", args.purchasedProduct.definition.id));
            addCoinGem("com.cook.cookinggames3.5gems");
        }
        else if (String.Equals(args.purchasedProduct.definition.id, "com.cook.cookinggames3.45gems", StringComparison.Ordinal))
        {
            Debug.Log(string.Format("Success Purchase: Product: '{0}'", args.purchasedProduct.definition.id));
            addCoinGem("com.cook.cookinggames3.45gems");
        }
        else if (String.Equals(args.purchasedProduct.definition.id, "com.cook.cookinggames3.100gems", StringComparison.Ordinal))
        {
            Debug.Log(string.Format("Success Purchase: Product: '{0}'", args.purchasedProduct.definition.id));
            addCoinGem("com.cook.cookinggames3.100gems");
        }

        else if (String.Equals(args.purchasedProduct.definition.id, "com.cook.cookinggames3.2500coins", StringComparison.Ordinal))
        {
            Debug.Log(string.Format("Success Purchase: Product: '{0}'", args.purchasedProduct.definition.id));
            addCoinGem("com.cook.cookinggames3.2500coins");
        }
        else if (String.Equals(args.purchasedProduct.definition.id, "com.cook.cookinggames3.4500coins", StringComparison.Ordinal))
        {
            Debug.Log(string.Format("Success Purchase: Product: '{0}'", args.purchasedProduct.definition.id));
            addCoinGem("com.cook.cookinggames3.4500coins");
        }
        else if (String.Equals(args.purchasedProduct.definition.id, "com.cook.cookinggames3.10000coins", StringComparison.Ordinal))
        {
            Debug.Log(string.Format("Success Purchase: Product: '{0}'", args.purchasedProduct.definition.id));
            addCoinGem("com.cook.cookinggames3.10000coins");
        }

        else if (String.Equals(args.purchasedProduct.definition.id, "com.cook.cookinggames3.kitchenpack", StringComparison.Ordinal))
        {
            Debug.Log(string.Format("Success Purchase: Product: '{0}'", args.purchasedProduct.definition.id));
            addCoinGem("com.cook.cookinggames3.kitchenpack");
        }
        else if (String.Equals(args.purchasedProduct.definition.id, "com.cook.cookinggames3.restaurantpack", StringComparison.Ordinal))
        {
            Debug.Log(string.Format("Success Purchase: Product: '{0}'", args.purchasedProduct.definition.id));
            addCoinGem("com.cook.cookinggames3.restaurantpack");
        }
        else if (String.Equals(args.purchasedProduct.definition.id, "com.cook.cookinggames3.megachefpack", StringComparison.Ordinal))
        {
            Debug.Log(string.Format("Success Purchase: Product: '{0}'", args.purchasedProduct.definition.id));
            addCoinGem("com.cook.cookinggames3.megachefpack");
        }
        else if (String.Equals(args.purchasedProduct.definition.id, "com.cook.cookinggames3.beginnerpack", StringComparison.Ordinal))
        {
            Debug.Log(string.Format("Success Purchase: Product: '{0}'", args.purchasedProduct.definition.id));
            addCoinGem("com.cook.cookinggames3.beginnerpack");
        }
        else
        {
            Debug.Log("Error no product !");
        }

        // Complete is returned for every id, matched or not, telling Unity IAP the transaction is
        // finished so it is not delivered again.
        return PurchaseProcessingResult.Complete;
    }




    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // Logs the store-specific id and the reason; no reward is granted.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }
}
