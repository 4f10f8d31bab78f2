// The map scene as its scene file would build it, every object with its serialized fields set, and the clicks
// that its buttons are wired to. Scenes are not written: this does their part, on the engine stand-in.
using System.Collections.Generic;
using System.Linq;
using GS;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.UI;

/// <summary>
/// Load builds the map's object tree once, and Click then turns text arguments into settings,
/// object toggles or calls on the scripts' public methods.
/// </summary>
public class MapScene
{
    public GameObject root;
    /// <summary>
    /// Kept so that Click can activate it on "level:open" and can find its LevelScreen for any
    /// other "level:&lt;method&gt;" argument.
    /// </summary>
    public GameObject levelPopup;
    public ListOrder order;
    public AudioMixer mixer;
    /// <summary>
    /// Keyed by the target half of a Click argument: "coins", "gems", "life" and "starter".
    /// </summary>
    Dictionary<string, MonoBehaviour> shops;

    /// <summary>
    /// The object is parented before SetActive, so an active object made under an inactive parent
    /// does not wake yet; with a null parent it is a root of its own.
    /// </summary>
    static GameObject Make(string name, Transform parent, bool active = true)
    {
        var gameObject = new GameObject(name);
        gameObject.transform.SetParent(parent);
        gameObject.SetActive(active);
        return gameObject;
    }

    static Text Label(string name, Transform parent) => Make(name, parent).AddComponent<Text>();

    // A shop whose first six buttons show a currency and a price, as IAPManager and IAPManagerGem read them.
    static T Shop<T>(string name, Transform parent, params string[] buttons) where T : MonoBehaviour, new()
    {
        var shop = Make(name, parent);
        // Only the first six names get a button with Currency and Price labels; names past the
        // sixth make no button at all.
        var priced = buttons.Take(6).Select(b => Make(b, shop.transform).transform).ToList();
        // The starter-pack button gets no labels and is not in either array.
        Make("btnBuyStarterPack", shop.transform);
        // Both arrays follow the button order, so index i of each belongs to the same button. The
        // labels exist before AddComponent runs, but no shop script wakes while root is inactive.
        return shop.AddComponent<T>(new
        {
            arrayCurrencyText = priced.Select(b => Label("Currency", b)).ToArray(),
            arrayPriceText = priced.Select(b => Label("Price", b)).ToArray(),
        });
    }

    /// <summary>
    /// Parts are built in dependency order: assets and catalogue first, then components whose
    /// fields point at objects made inline. Last, root is activated, so each active script, in tree
    /// order, gets its Awake and then its OnEnable.
    /// </summary>
    public static MapScene Load()
    {
        var scene = new MapScene { root = new GameObject("Map"), mixer = new AudioMixer { name = "Mixer" } };
        scene.root.SetActive(false);   // its scripts wake together once it is built, as on a load
        var map = scene.root.transform;

        // What the editor keeps under Resources: prefabs, never woken themselves.
        var assets = Make("Resources", null, false).transform;
        // Loading and NoInternet are themselves active, so a copy made with Instantiate comes out
        // active at the root and wakes at once.
        var loading = Make("Loading", assets);
        Make("Animlogo", loading.transform).AddComponent<LoadingAnimation>();
        Resources.Register("Loading", loading);
        var noInternet = Make("NoInternet", assets);
        Label("Message", noInternet.transform).text = "No internet connection";
        // These are the names Resources.Load looks up; GameSetting.showNoInternetPopup
        // instantiates "NoInternet".
        Resources.Register("NoInternet", noInternet);

        // The store's catalogue; the "subscription" id is not sold.
        StoreConsole.currency = "EUR";
        // Keys are short ids that the loop prefixes, so "5gems" is listed as
        // "com.cook.cookinggames3.5gems" at 1.09, with every product reporting EUR.
        var prices = new Dictionary<string, decimal>
        {
            ["5gems"] = 1.09m, ["45gems"] = 5.49m, ["100gems"] = 10.99m, ["2500coins"] = 1.09m, ["4500coins"] = 2.19m,
            ["10000coins"] = 4.49m, ["kitchenpack"] = 10.99m, ["restaurantpack"] = 21.99m, ["megachefpack"] = 43.99m,
            ["beginnerpack"] = 3.29m, ["upgradelifes"] = 2.19m,
        };
        foreach (var price in prices)
            StoreConsole.prices["com.cook.cookinggames3." + price.Key] = price.Value;

        var sound = Make("SoundManager", map);
        sound.AddComponent<SoundManager>(new
        {
            audioSource = sound.AddComponent<AudioSource>(),
            buttonClick = new AudioClip { name = "button-click" },
            buyIAP = new AudioClip { name = "buy-iap" },
            buttonClosed = new AudioClip { name = "button-closed" },
            buttonPlay = new AudioClip { name = "button-play" },
        });
        Make("Immortal", map).AddComponent<Immortal>(new { _audioMixed = scene.mixer });

        var topBar = Make("TopBar", map);
        topBar.AddComponent<TopBarMap>(new { txtHeart = Label("Hearts", topBar.transform) });
        var tutorial = Make("Tutorial", map);
        // Steps start hidden, and step n sits at index n-1, as TutorialMap.SetStep expects.
        tutorial.AddComponent<TutorialMap>(new { steps = new[] { 1, 2, 3, 4 }.Select(n => Make("Step" + n, tutorial.transform, false)).ToArray() });

        // The level popup: hidden, off screen, until a level on the map is clicked.
        scene.levelPopup = Make("LevelPopup", map, false);
        var popup = scene.levelPopup.transform;
        // While the popup stays here, Program's report shows it as "at (-1024, 0, 0)".
        popup.localPosition = new Vector3(-1024, 0, 0);
        // The same three objects each get an Image and are also passed as the popup's star array.
        var stars = new[] { 1, 2, 3 }.Select(n => Make("Star" + n, popup)).ToArray();
        foreach (var star in stars)
            star.AddComponent<Image>();
        var facebook = Make("FBFunctions", popup, false);
        facebook.AddComponent<FBManager>();
        // The popup itself is inactive, so LevelScreen and the rest under it wake only when
        // "level:open" activates it, not when root does.
        scene.levelPopup.AddComponent<LevelScreen>(new
        {
            txtLevel = Label("Level", popup),
            blue = Make("Blue", popup).AddComponent<Image>(),
            wave = new[] { 1, 2, 3 }.Select(n => Make("Wave" + n, popup)).ToArray(),
            buttonUpgrade = Make("ButtonUpgrade", popup, false),
            lockUpgrade = Make("LockUpgrade", popup),
            star = stars,
            _FBFunctions = facebook,
            btnFacebook = Make("ButtonFacebook", popup, false),
            audio = scene.levelPopup.AddComponent<AudioSource>(),
            highScores = Make("HighScores", popup, false),
        });

        var coins = Shop<IAPManager>("CoinShop", map, "500Coins", "3000Coins", "6000Coins", "juniorpack", "masterpack", "sounspack");
        var gems = Shop<IAPManagerGem>("GemShop", map, "5Gems", "30Gems", "60Gems", "juniorpack", "masterpack", "sounspack");
        // The life shop's price and currency labels sit under ButtonBuy, a direct child, so
        // "life:ButtonBuy" finds it.
        var lifeShop = Make("LifeShop", map);
        var buy = Make("ButtonBuy", lifeShop.transform);
        var life = lifeShop.AddComponent<IAPManagerBuyLife>(new
        {
            lifePrice = Label("Price", buy.transform),
            lifeCurrency = Label("Currency", buy.transform),
            numberLife = Label("Lives", lifeShop.transform),
            buttonBuy = buy,
            startPackPrice = Label("Price", Make("btnBuyStarterPack", lifeShop.transform).transform),
        });
        var offer = Make("StarterPack", map);
        var starter = offer.AddComponent<IAPManagerStarterPack>(new { startPackPrice = Label("Price", offer.transform) });
        scene.shops = new Dictionary<string, MonoBehaviour> { ["coins"] = coins, ["gems"] = gems, ["life"] = life, ["starter"] = starter };

        var card = Make("OrderCard", map);
        scene.order = card.AddComponent<ListOrder>(new { Coins = Make("Coins", card.transform) });

        // Activating root wakes every active object beneath it; objects made inactive, such as the
        // tutorial steps, the popup and the hidden buttons, stay asleep.
        scene.root.SetActive(true);
        return scene;
    }

    /// <summary>
    /// The lookup is by public method name and by the arguments' runtime types, so buyIAPs() and
    /// buyIAPs(string) are different targets. No match gives false rather than an exception, and
    /// each argument must be non-null for GetType.
    /// </summary>
    static bool Call(MonoBehaviour target, string method, params object[] args)
    {
        var wired = target.GetType().GetMethod(method, args.Select(a => a.GetType()).ToArray());
        wired?.Invoke(target, args);
        return wired != null;
    }

    // What a person's click (or the game's progress) does: false for what the scene doesn't have.
    public bool Click(string arg)
    {
        // Splitting on both ':' and '=' gives "level=5" and "coins:5Gems" the same shape, target
        // then action; a missing or repeated separator leaves action empty.
        string[] parts = arg.Split(':', '=');
        string target = parts[0], action = parts.Length == 2 ? parts[1] : "";
        // The exact matches are tested before target == "level", so "level:open" is not handed to
        // Call; "level=abc" fails TryParse and falls through to Call(LevelScreen, "abc").
        if (arg == "offline")
            Application.internetReachability = NetworkReachability.NotReachable;
        else if (arg.StartsWith("level=") && int.TryParse(action, out int level))
        {
            GameSetting.Num_Levels = level;
            // "level=5" sets Num_Levels to 5 and marks TutorialMap1 as done, while "level=1"
            // leaves the key as it is.
            if (level > 1)
                PlayerPrefs.SetInt("TutorialMap1", 1);   // the levels before it were played from this popup
        }
        else if (arg.StartsWith("stars=") && int.TryParse(action, out int stars))
            LevelScreen.numberStar = stars;
        else if (arg == "level:open")
            levelPopup.SetActive(true);
        else if (target == "level")
            return Call(levelPopup.GetComponent<LevelScreen>(), action);
        else if (arg == "sound:mute")
            Immortal.instance.MuteSound();
        else if (arg == "sound:unmute")
            Immortal.instance.UnmuteSound();
        else if (arg == "order:show")
        {
            // Turning it off and on makes SetActive wake the object again, so its script runs
            // OnEnable once more; Awake ran only the first time.
            order.gameObject.SetActive(false);
            order.gameObject.SetActive(true);
        }
        else if (!shops.TryGetValue(target, out var shop))
            return false;
        else if (action == "restore")
            return Call(shop, "RestorePurchases");
        else if (arg == "starter:buy")
            return Call(shop, "buyIAPs");
        else
        {
            // FindChild looks only at direct children, so "coins:500Coins" finds the button, but
            // "coins:Price" finds nothing and returns false.
            var button = shop.transform.FindChild(action);
            if (button == null)
                return false;
            // This is set before the call, so currentSelectedGameObject names the pressed button
            // while buyIAPs runs.
            EventSystem.current.currentSelectedGameObject = button.gameObject;
            return Call(shop, "buyIAPs", action);
        }
        // The setting branches and the popup, sound and order actions report success even when
        // nothing visible changes.
        return true;
    }
}
