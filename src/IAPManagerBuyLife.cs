using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;

/// <summary>
/// Second store listener, covering the life upgrade and the starter pack. It calls
/// UnityPurchasing.Initialize with itself, separately from IAPManager.
/// </summary>
public class IAPManagerBuyLife : MonoBehaviour,IStoreListener
{
	public static IAPManagerBuyLife instance {get;set;}
	/// <summary>
	/// Static, and separate from IAPManager's fields of the same name.
	/// </summary>
	private static IStoreController m_StoreController; 
	private static IExtensionProvider m_StoreExtensionProvider;
	public static string kProductIDConsumable = "consumable";
	public static string kProductIDNonConsumable = "nonconsumable";
	public static string kProductIDSubscription = "subscription";
	private static string kProductNameAppleSubscription = "com.cook.cookinggames3";
	private static string kProductNameGooglePlaySubscription = "com.cook.cookinggames3";
	private string _Currency;
	private List<string> localPriceArray = new List<string>();
    public Text lifePrice;
    public Text lifeCurrency;
    public Text numberLife;
    public GameObject buttonBuy;
    public Text startPackPrice;

	void Awake()
	{
		instance = this;
	   
	}
	
	void Start()
    {
		//when has internet 
		if(SkeletonIRVExample.HasInternet())
		{
			if (lifeCurrency)
				lifeCurrency.text = GameSetting.IAP_Currency;
			// Index 10 of GameSetting.localPriceArray is shown as the life price and index 9 as
			// the starter pack price, so that list needs at least eleven entries.
			if (lifePrice)
				lifePrice.text = GameSetting.localPriceArray[10];
		}

        if (startPackPrice)
            startPackPrice.text = GameSetting.IAP_Currency + " " + GameSetting.localPriceArray[9];
		
        if (m_StoreController == null)
        {
        }
    }

    void OnEnable()
    {
        // Clearing the controller forces a fresh UnityPurchasing.Initialize on each enable, with
        // this instance as listener.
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

        // OnInitialized reads the life price from slot 0 and the starter pack price from slot 1 of
        // the prices collected from available products. Both products must be available and come
        // first in products.all.
        builder.AddProduct("com.cook.cookinggames3.upgradelifes", ProductType.NonConsumable);
        builder.AddProduct("com.cook.cookinggames3.beginnerpack", ProductType.NonConsumable);
        builder.AddProduct(kProductIDSubscription, ProductType.Subscription, new IDs(){
				{kProductNameAppleSubscription, AppleAppStore.Name},
				{kProductNameGooglePlaySubscription, GooglePlay.Name},
			});
        UnityPurchasing.Initialize(this, builder);
    }
    private bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public void buyIAPs(string name)
    {
        
        SoundManager.instance.SoundButtonClick();

		// Checked before the button is resolved, so an offline tap only shows the popup.
		if (!SkeletonIRVExample.HasInternet())
		{
			GameSetting.showNoInternetPopup();
			return;
		}
        // The product is chosen by the selected UI object's name, not by the parameter.
        switch (EventSystem.current.currentSelectedGameObject.name)
        {
            case "ButtonBuy":
                BuyProductID("com.cook.cookinggames3.upgradelifes");
                break;

			case "btnBuyStarterPack":
					BuyProductID("com.cook.cookinggames3.beginnerpack");
					break;
        }
    }

    // add Coin, Gems after purchased
    public void addCoinGem(string name)
    {
        switch (name)
        {
            // buy an life
            case "com.cook.cookinggames3.upgradelifes":
                // The labels are optional, but buttonBuy must be assigned. This purchase sets both
                // is_buy_life and BoostShopHeart and adds 5 hearts. The top bar is refreshed only
                // when present.
                if (numberLife)
                    numberLife.text = "5";
                buttonBuy.SetActive(false);
                PlayerPrefs.SetInt("is_buy_life", 1);
                SoundManager.instance.Sound_BuyIAP();

                PlayerPrefs.SetInt("BoostShopHeart", 1);
                GameConstan.AddHeart(5);
                if (TopBarMap.instance)
                    TopBarMap.instance.updateHeart();
                break;
				
			case "com.cook.cookinggames3.beginnerpack":
                GameConstan.AddCoin(4000);
                GameConstan.AddGem(25);
				PlayerPrefs.SetInt("is_buy_starter_pack",1);
                SoundManager.instance.Sound_BuyIAP();
                // Only the instance that has a starter pack price label removes itself. Destroy
                // takes effect at the end of the frame, so the code below still runs.
                if(startPackPrice)
                    Destroy(gameObject);

                // Re-enters whichever end-of-level panel is showing. The win flow is checked
                // first; otherwise the loss screen returns to the map.
                if (GameManage.instance && GameManage.instance._gameWin.activeInHierarchy)
                    GameManage.instance.GameWin();
                else if (GameManage.instance && GameManage.instance._gameLose.activeInHierarchy)
                    GameLost.intance.BackMap();

                break;
        }
    }

    public void BuyProductWithID(string id)
    {
       
        BuyProductID(id);
    }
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

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
        foreach (Product product in controller.products.all)
        {
            if(product.availableToPurchase)
            {
                _Currency = product.metadata.isoCurrencyCode;
                localPriceArray.Add(product.metadata.localizedPrice.ToString());
            }
        }
		
        // Each label is optional, so one component can serve screens that show only some of them.
        if(lifeCurrency)
            lifeCurrency.text = _Currency;
		if (lifePrice)
			lifePrice.text = localPriceArray[0];
        if (startPackPrice)
            startPackPrice.text = _Currency+" "+localPriceArray[1];
    }


    public void OnInitializeFailed(InitializationFailureReason error)
    {

        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    /// <summary>
    /// Complete is returned for all products, including the unrecognised ones logged in the else
    /// branch.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
       
        if (String.Equals(args.purchasedProduct.definition.id, "com.cook.cookinggames3.upgradelifes", StringComparison.Ordinal))
        {
            Debug.Log(string.Format("Success Purchase: Product: '{0}'", args.purchasedProduct.definition.id));
            addCoinGem("com.cook.cookinggames3.upgradelifes");

        }
        else if (String.Equals(args.purchasedProduct.definition.id, "com.cook.cookinggames3.beginnerpack", StringComparison.Ordinal))
        {
            Debug.Log(string.Format("Success Purchase: Product: '{0}'", args.purchasedProduct.definition.id));
            addCoinGem("com.cook.cookinggames3.beginnerpack");

        }else{
            Debug.Log(args.purchasedProduct.definition.id);
            Debug.Log("Error no product !");
        }

        // Return a flag indicating whether this product has completely been received, or if the application needs 
        // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
        // saving purchased products to the cloud, and when that save is delayed. 
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }
}
