using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using System.Collections.Generic;

/// <summary>
/// Store listener for the shop screen. It registers the coin and pack products with Unity
/// Purchasing, fills the six price labels, and credits rewards when a purchase is processed.
/// </summary>
public class IAPManager : MonoBehaviour,IStoreListener
{
	//static variable
	public static IAPManager instance {get;set;}
	
	/// <summary>
	/// Static, so these references outlive this component and are shared by every IAPManager.
	/// IAPManagerBuyLife keeps its own separate pair.
	/// </summary>
	private static IStoreController m_StoreController;          // The Unity Purchasing system.
	private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.
	
	public Text[] arrayCurrencyText;
	public Text[] arrayPriceText;
	public Text startPackPrice;

	public static string kProductIDConsumable    = "consumable";
	public static string kProductIDNonConsumable = "nonconsumable";
	public static string kProductIDSubscription  = "subscription";
	private static string kProductNameAppleSubscription  = "com.cook.cookinggames3";
	private static string kProductNameGooglePlaySubscription  = "com.cook.cookinggames3";
	
	
	private string[] arrayCurrency;
	private string _Currency;
	private List<string> localPriceArray = new List<string>();

	// METHOD =====================================================================
	void Awake()
	{
		instance = this;
	   
	}
	
	void Start()
    {
        // Labels start from the cached values in GameSetting and are overwritten with store data
        // in OnInitialized. Both label arrays need at least six elements.
        for(int i=0;i<6;i++)
		{
			arrayCurrencyText[i].text = GameSetting.IAP_Currency;
		}
		// GameSetting.localPriceArray entries 3 to 8 feed the six price labels in order, so that
		// list needs at least nine entries.
		arrayPriceText[0].text = GameSetting.localPriceArray[3];
		arrayPriceText[1].text = GameSetting.localPriceArray[4];
		arrayPriceText[2].text = GameSetting.localPriceArray[5];
		arrayPriceText[3].text = GameSetting.localPriceArray[6];
		arrayPriceText[4].text = GameSetting.localPriceArray[7];
		arrayPriceText[5].text = GameSetting.localPriceArray[8];
		 
        if (m_StoreController == null)
        {
        }
    }
	

    void OnEnable()
    {
        // Clearing the controller makes IsInitialized false. Every enable then runs
        // UnityPurchasing.Initialize again with this instance as listener, and OnInitialized
        // refills the labels.
        m_StoreController = null;

        InitializePurchasing();
       
    }

    public void InitializePurchasing()
    {
        // If we have already connected to Purchasing ...
        if (IsInitialized())
        {
            // ... we are done here.
            return;
        }

        // Create a builder, first passing in a suite of Unity provided stores.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		
		
        // These IDs must match the strings in buyIAPs, addCoinGem and ProcessPurchase exactly,
        // because every comparison is ordinal and case-sensitive.
        builder.AddProduct("com.cook.cookinggames3.2500coins", ProductType.Consumable);
        builder.AddProduct("com.cook.cookinggames3.4500coins", ProductType.Consumable);
        builder.AddProduct("com.cook.cookinggames3.10000coins", ProductType.Consumable);


        builder.AddProduct("com.cook.cookinggames3.kitchenpack", ProductType.Consumable);
        builder.AddProduct("com.cook.cookinggames3.restaurantpack", ProductType.Consumable);
        builder.AddProduct("com.cook.cookinggames3.megachefpack", ProductType.Consumable);
	 
		// IAPManagerBuyLife registers this product too. Granting it sets is_buy_starter_pack.
		builder.AddProduct("com.cook.cookinggames3.beginnerpack", ProductType.NonConsumable);
		
        // Registered under the generic ID "subscription". ProcessPurchase has no branch for it, so
        // it only logs an error and is still marked complete.
        builder.AddProduct(kProductIDSubscription, ProductType.Subscription, new IDs(){
				{kProductNameAppleSubscription, AppleAppStore.Name},
				{kProductNameGooglePlaySubscription, GooglePlay.Name},
			});
	  
        // This call is asynchronous. OnInitialized or OnInitializeFailed follows later, and until
        // then BuyProductID and RestorePurchases only log a failure.
        UnityPurchasing.Initialize(this, builder);
    }
	

    private bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }
	


    /// <summary>
    /// The parameter is ignored. The product is chosen by the name of the UI object currently
    /// selected in the EventSystem, so this must run from the clicked button's handler. Button
    /// names are only keys: "500Coins" buys the 2500-coin product. Names that match no case buy
    /// nothing.
    /// </summary>
    public void buyIAPs(string name)
    {
	   
        SoundManager.instance.SoundButtonClick();
        switch (EventSystem.current.currentSelectedGameObject.name)
        {
            case "500Coins":
                BuyProductID("com.cook.cookinggames3.2500coins");
                break;
            case "3000Coins":
                BuyProductID("com.cook.cookinggames3.4500coins");
                break;
            case "6000Coins":
                BuyProductID("com.cook.cookinggames3.10000coins");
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
    /// Credits the reward for a product ID. For example, restaurantpack gives 100000 coins and 1000
    /// gems. An unknown ID grants nothing.
    /// </summary>
    public void addCoinGem(string name)
    {
        switch (name)
        {
            case "com.cook.cookinggames3.2500coins":
                GameConstan.AddCoin(2500);
                SoundManager.instance.Sound_BuyIAP();
                break;

            case "com.cook.cookinggames3.4500coins":
                GameConstan.AddCoin(4500);
                SoundManager.instance.Sound_BuyIAP();
                break;

            case "com.cook.cookinggames3.10000coins":
                GameConstan.AddCoin(10000);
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
				PlayerPrefs.SetInt("is_buy_starter_pack",1);
                SoundManager.instance.Sound_BuyIAP();
                break;
        }
        // Runs on every call, including IDs that matched no case.
        PlayerPrefs.SetInt("buyAnyThing", 1);
    }

    public void BuyProductWithID(string id)
    {
       
        BuyProductID(id);
    }



    /// <summary>
    /// Returns as soon as the purchase starts; the result arrives later in ProcessPurchase or
    /// OnPurchaseFailed. WithID returns null for an ID not registered with this store.
    /// </summary>
    private void BuyProductID(string productId)
    {
        // If Purchasing has been initialized ...
        if (IsInitialized())
        {
            // ... look up the Product reference with the general product identifier and the Purchasing
            // system's products collection.
            Product product = m_StoreController.products.WithID(productId);

            // If the look up found a product for this device's store and that product is ready to be sold ... 
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product id : '{0}'", product.definition.id));
                // ... buy the product. Expect an asynchronous response in-app via the processed handler.
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else
        {
            // ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or
            // retrying initiailization.
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }


    /// <summary>
    /// Restoring only runs in iOS and macOS players. Restored products are delivered through
    /// ProcessPurchase and credited via addCoinGem, just like new purchases.
    /// </summary>
    public void RestorePurchases()
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            // ... begin restoring purchases
            Debug.Log("RestorePurchases started ...");

            // Fetch the Apple store-specific subsystem.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) =>
            {
                // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                // no purchases are available to be restored.
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        // Otherwise ...
        else
        {
            // We are not running on an Apple device. No work is necessary to restore purchases.
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    // --- IStoreListener

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
		
		// Only available products are collected, in the order products.all yields them. An
		// unavailable product therefore shifts every later price down one slot. _Currency ends up
		// as the code of the last available product.
		foreach (Product product in controller.products.all)
        {
            if(product.availableToPurchase)
            {
                _Currency = product.metadata.isoCurrencyCode;
                localPriceArray.Add(product.metadata.localizedPrice.ToString());
            }
        }
		
		for(int i=0;i<6;i++)
		{
			arrayCurrencyText[i].text = _Currency;
		}
		// Needs at least six available products, or the indexing throws.
		arrayPriceText[0].text = localPriceArray[0];
		arrayPriceText[1].text = localPriceArray[1];
		arrayPriceText[2].text = localPriceArray[2];
		arrayPriceText[3].text = localPriceArray[3];
		arrayPriceText[4].text = localPriceArray[4];
		arrayPriceText[5].text = localPriceArray[5];

    }


    public void OnInitializeFailed(InitializationFailureReason error)
    {

        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    /// <summary>
    /// Each recognised ID is forwarded to addCoinGem. Complete is returned for every product,
    /// recognised or not, so the store will not deliver the same transaction again.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
       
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

        // Return a flag indicating whether this product has completely been received, or if the application needs 
        // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
        // saving purchased products to the cloud, and when that save is delayed. 
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // Logs the store-specific ID, not the generic one used everywhere else.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }
}
