/*
 * Tests drive the map scene end to end through its shop, sound, level popup, tutorial and order
 * UI. The constructor resets every static the scene reads, redirects console output into a buffer
 * and loads the scene. Each test then calls Play, which lets the host run before any click and
 * again after each click, so that deferred work such as the store's answer or popup animations has
 * happened before the assertions. Results are read back from PlayerPrefs, from UI texts reached by
 * slash-separated paths, from the active scene's build index and from the captured log.
 */
using System;
using System.IO;
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The scripts share static state: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test loads the map scene as the example does, on a fresh state, and clicks as the example clicks.
public class MapSceneTests
{
    /// <summary>
    /// Loaded once per test by the constructor, after all static state has been reset, so the scene
    /// never sees a previous test's values.
    /// </summary>
    readonly MapScene scene;
    /// <summary>
    /// Collects everything the scripts write to Console; several tests assert on log lines because
    /// the outcome is only visible there.
    /// </summary>
    readonly StringWriter log = new StringWriter();

    public MapSceneTests()
    {
        // Clears the host's objects and state from the previous test before anything else is set
        // up.
        Host.Reset();
        // By default the store declines payment; tests that expect a grant set this to true before
        // calling Play.
        StoreConsole.pays = false;
        StoreConsole.owned.Clear();
        FB.IsLoggedIn = false;
        // Linux is the default platform, so restore is refused unless a test switches to an Apple
        // platform.
        Application.platform = RuntimePlatform.LinuxPlayer;
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        // Static game settings persist across tests in the process, so they are pinned here.
        GameSetting.Num_Levels = 1;
        LevelScreen.numberStar = 0;
        // Console output is process-wide, which is one reason the assembly disables parallel
        // tests.
        Console.SetOut(log);
        scene = MapScene.Load();
    }

    /// <summary>
    /// A click is sent only after the host has run once, so the store has had its chance to answer;
    /// the host runs for 4 more after every click.
    /// </summary>
    void Play(params string[] clicks)
    {
        Host.Run(1);
        foreach (var click in clicks)
        {
            // The click name doubles as the failure message, so a click the scene doesn't
            // recognise reports which one.
            Assert.True(scene.Click(click), click);
            Host.Run(4);
        }
    }

    /// <summary>
    /// Walks the path one child at a time from the scene root, for example "LevelPopup/Star1"
    /// becomes root.FindChild("LevelPopup").FindChild("Star1").
    /// </summary>
    GameObject Find(string path) => path.Split('/').Aggregate(scene.root.transform, (t, name) => t.FindChild(name)).gameObject;

    string TextOf(string path) => Find(path).GetComponent<Text>().text;

    static string[] Texts(Text[] texts) => texts.Select(t => t.text).ToArray();

    [Fact]
    public void ShopsShowTheCachedPricesUntilTheStoreAnswers()
    {
        // The cleared price list makes store initialisation fail, so the scripts keep the prices
        // they started with.
        StoreConsole.prices.Clear();   // nothing to sell: the store's answer is a failure
        Play();
        Assert.Equal(new[] { "0.99", "1.99", "3.99", "9.99", "19.99", "39.99" }, Texts(IAPManager.instance.arrayPriceText));
        Assert.Equal(new[] { "0.99", "4.99", "9.99", "9.99", "19.99", "39.99" }, Texts(IAPManagerGem.instance.arrayPriceText));
        Assert.All(IAPManager.instance.arrayCurrencyText.Concat(IAPManagerGem.instance.arrayCurrencyText), t => Assert.Equal("USD", t.text));
        Assert.Equal("1.99", IAPManagerBuyLife.instance.lifePrice.text);
        Assert.Equal("USD 2.99", IAPManagerStarterPack.instance.startPackPrice.text);
        Assert.Contains("OnInitializeFailed InitializationFailureReason:NoProductsAvailable", log.ToString());
    }

    [Fact]
    public void ShopsShowTheStoresPricesOnceItAnswers()
    {
        Play();
        Assert.Equal(new[] { "1.09", "2.19", "4.49", "10.99", "21.99", "43.99" }, Texts(IAPManager.instance.arrayPriceText));
        Assert.Equal(new[] { "1.09", "5.49", "10.99", "10.99", "21.99", "43.99" }, Texts(IAPManagerGem.instance.arrayPriceText));
        Assert.Equal("EUR", IAPManagerGem.instance.arrayCurrencyText[5].text);
        Assert.Equal("2.19", IAPManagerBuyLife.instance.lifePrice.text);
        // The life shop also shows the starter pack's price, with the currency code in front.
        Assert.Equal("EUR 3.29", IAPManagerBuyLife.instance.startPackPrice.text);
        Assert.Equal("EUR 3.29", IAPManagerStarterPack.instance.startPackPrice.text);
    }

    [Fact]
    public void CoinShopGrantsAPaidPack()
    {
        StoreConsole.pays = true;
        Play("coins:3000Coins");
        Assert.Equal(4500, PlayerPrefs.GetInt("Coin"));
        Assert.Equal(1, PlayerPrefs.GetInt("buyAnyThing"));
        Assert.Contains("Sound: buy-iap", log.ToString());
    }

    [Fact]
    public void GemShopGrantsAPaidPack()
    {
        StoreConsole.pays = true;
        Play("gems:60Gems");
        Assert.Equal(100, PlayerPrefs.GetInt("Gem"));
    }

    [Theory]
    [InlineData("coins")]
    [InlineData("gems")]
    public void CoinAndGemShopsGrantAPaidBeginnerPack(string shop)
    {
        StoreConsole.pays = true;
        Play(shop + ":btnBuyStarterPack");
        Assert.Equal(4000, PlayerPrefs.GetInt("Coin"));
        Assert.Equal(25, PlayerPrefs.GetInt("Gem"));
        Assert.Equal(1, PlayerPrefs.GetInt("is_buy_starter_pack"));
    }

    [Fact]
    public void LifeShopGivesFiveHearts()
    {
        StoreConsole.pays = true;
        Play("life:ButtonBuy");
        Assert.Equal(5, PlayerPrefs.GetInt("Heart"));
        Assert.Equal("5", IAPManagerBuyLife.instance.numberLife.text);
        Assert.False(IAPManagerBuyLife.instance.buttonBuy.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("is_buy_life"));
        Assert.Equal("5", TextOf("TopBar/Hearts"));
    }

    [Fact]
    public void StarterPackOfferGrantsAndCloses()
    {
        StoreConsole.pays = true;
        var offer = IAPManagerStarterPack.instance.gameObject;
        Play("starter:buy");
        Assert.Equal(4000, PlayerPrefs.GetInt("Coin"));
        Assert.Equal(25, PlayerPrefs.GetInt("Gem"));
        Assert.Equal(1, PlayerPrefs.GetInt("is_buy_starter_pack"));
        // Checked through the object's bool conversion, which is false once a Unity object has
        // been destroyed.
        Assert.False(offer);
    }

    [Fact]
    public void UnpaidPurchasesGrantNothingInAnyShop()
    {
        // Payment is declined by default, so four purchases across four shops should each fail.
        Play("coins:500Coins", "gems:5Gems", "life:ButtonBuy", "starter:buy");
        Assert.Equal(0, PlayerPrefs.GetInt("Coin") + PlayerPrefs.GetInt("Gem") + PlayerPrefs.GetInt("Heart"));
        Assert.False(PlayerPrefs.HasKey("buyAnyThing") || PlayerPrefs.HasKey("is_buy_life") || PlayerPrefs.HasKey("is_buy_starter_pack"));
        // Splitting on the reason yields one more piece than it has occurrences: four declines
        // give five pieces, and five minus one is 4.
        Assert.Equal(4, log.ToString().Split("PurchaseFailureReason: PaymentDeclined").Length - 1);
    }

    [Fact]
    public void LifeShopOfflineShowsTheNoInternetPopupAndBuysNothing()
    {
        Application.internetReachability = NetworkReachability.NotReachable;
        StoreConsole.prices.Clear();   // offline, the store has nothing to answer with
        Play("life:ButtonBuy");
        // Offline, the price text is never filled in and stays null.
        Assert.Null(IAPManagerBuyLife.instance.lifePrice.text);
        Assert.Contains(Host.All<Transform>(), t => t.gameObject.name == "NoInternet(Clone)" && t.gameObject.activeInHierarchy);
        Assert.DoesNotContain("Purchasing product id", log.ToString());
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void LifeShopStarterPackReturnsToTheGamesPopup(bool won)
    {
        var game = new GameObject("Game");
        var win = new GameObject("Win");
        var lose = new GameObject("Lose");
        (won ? lose : win).SetActive(false);
        // The anonymous object hands in the win and lose objects as _gameWin and _gameLose; only
        // one of them stays active, which picks the branch.
        game.AddComponent<GameManage>(new { _gameWin = win, _gameLose = lose });
        game.AddComponent<GameLost>();
        StoreConsole.pays = true;
        var shop = IAPManagerBuyLife.instance.gameObject;
        Play("life:btnBuyStarterPack");
        Assert.Equal(4000, PlayerPrefs.GetInt("Coin"));
        Assert.False(shop);
        Assert.Equal(won, log.ToString().Contains("GameWin"));
        // After a win the active scene stays at index 0; after a loss, scene 2 has been loaded.
        Assert.Equal(won ? 0 : 2, SceneManager.GetActiveScene().buildIndex);
    }

    [Fact]
    public void RestoreHandsBackOwnedPurchasesOnApplePlatforms()
    {
        Application.platform = RuntimePlatform.IPhonePlayer;
        // The owned product restores to the same 4000 coins that the beginner pack grants when
        // bought.
        StoreConsole.owned.Add("com.cook.cookinggames3.beginnerpack");
        Play("starter:restore");
        Assert.Equal(4000, PlayerPrefs.GetInt("Coin"));
        Assert.Contains("RestorePurchases continuing: True", log.ToString());
    }

    [Fact]
    public void RestoreIsRefusedBeforeTheStoreAnswersAndElsewhereThanApple()
    {
        // Sent without Play, so the host has not run and the store has not answered yet; the
        // click's result is not asserted.
        scene.Click("coins:restore");
        Assert.Contains("RestorePurchases FAIL. Not initialized.", log.ToString());
        // Play now lets the store answer, and the refusal comes from the Linux platform instead.
        Play("coins:restore");
        Assert.Contains("RestorePurchases FAIL. Not supported on this platform. Current = LinuxPlayer", log.ToString());
    }

    [Fact]
    public void SoundMutesAndUnmutes()
    {
        Play("sound:mute");
        scene.mixer.GetFloat("isSound", out float muted);
        Play("sound:unmute");
        scene.mixer.GetFloat("isSound", out float unmuted);
        // Muting sets the mixer's isSound to -80 and unmuting sets it back to 0.
        Assert.Equal((-80f, 0f), (muted, unmuted));
    }

    [Fact]
    public void LevelPopupOpensWithItsLevelStarsAndUpgrades()
    {
        PlayerPrefs.SetInt("Pan1", 3);
        PlayerPrefs.SetInt("Disk2", 2);
        Play("level=7", "stars=2");
        scene.Click("level:open");
        // At 0.6 the first star shows and the second has not yet appeared; one more step reveals
        // the second, and the third stays blank because stars=2.
        Host.Run(0.6f);
        Assert.Equal("LEVEL 7", TextOf("LevelPopup/Level"));
        Assert.Equal("Star/star-level", Find("LevelPopup/Star1").GetComponent<Image>().sprite.name);
        Assert.Equal("Star/tran", Find("LevelPopup/Star2").GetComponent<Image>().sprite.name);
        Host.Run(1);
        Assert.Equal("Star/star-level", Find("LevelPopup/Star2").GetComponent<Image>().sprite.name);
        Assert.Equal("Star/tran", Find("LevelPopup/Star3").GetComponent<Image>().sprite.name);
        // Pan1=3 and Disk2=2 show up as 3 and 2; the two counts without a saved value read as 1.
        Assert.Equal((3, 1, 1, 2), (GameSetting.Round_Pan_Num, GameSetting.Dish_Bugger_Num, GameSetting.Square_Pan_Num, GameSetting.Dish_Hotdog_Num));
        Assert.False(Find("LevelPopup/ButtonUpgrade").activeSelf);
        Assert.True(Find("LevelPopup/LockUpgrade").activeSelf);
    }

    [Fact]
    public void PlayShowsTheLoadingOverlayThenLoadsTheLevelScene()
    {
        Play("level=10", "level:open");
        scene.Click("level:Play");
        // The scene switch falls between 2.9 and 3.1 of host time after the Play click; until then
        // the loading overlay's logo is visible.
        Host.Run(2.9f);
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        Assert.True(scene.root.transform.FindChild("Loading(Clone)").FindChild("Animlogo").gameObject.activeInHierarchy);
        Host.Run(0.2f);
        Assert.Equal(3, SceneManager.GetActiveScene().buildIndex);
        Assert.False(Find("LevelPopup/Wave1").activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("TutorialMap1"));
    }

    [Fact]
    public void FromLevel31TheUpgradedKitchenIsReadAndPlayLoadsScene6()
    {
        PlayerPrefs.SetInt("Pan1", 3);
        // From level 31 the upgraded value (4) is read instead of Pan1 (3), and Play loads scene 6
        // instead of 3.
        PlayerPrefs.SetInt("Pan1Up", 4);
        Play("level=31", "level:open", "level:Play");
        Assert.Equal(4, GameSetting.Round_Pan_Num);
        Assert.Equal(6, SceneManager.GetActiveScene().buildIndex);
    }

    [Fact]
    public void AtLevel5TheUpgradeTutorialTakesOverAndPlayWaits()
    {
        Play("level=5", "level:open", "level:Play");
        Assert.True(Find("LevelPopup/ButtonUpgrade").activeSelf);
        // Only the fourth tutorial step is active, and no loading overlay or scene change follows
        // the Play click.
        Assert.Equal(new[] { false, false, false, true }, TutorialMap.instance.steps.Select(s => s.activeSelf));
        Assert.Null(scene.root.transform.FindChild("Loading(Clone)"));
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void LevelPopupFollowsTheFacebookLogin(bool loggedIn)
    {
        FB.IsLoggedIn = loggedIn;
        if (loggedIn)
            PlayerPrefs.SetInt("isLoginFB", 1);
        Play("level=8", "level:open");
        Assert.Equal(loggedIn, Find("LevelPopup/HighScores").activeSelf);
        Assert.Equal(!loggedIn, Find("LevelPopup/ButtonFacebook").activeSelf);
        // A score post for level 8 is logged only when logged in.
        Assert.Equal(loggedIn, log.ToString().Contains("PostScore: 8"));
    }

    [Fact]
    public void ClosedHidesAndResetsThePopupAndAfterLoadingLoadsTheMap()
    {
        Play("level:open", "level:Closed");
        var popup = scene.levelPopup.transform;
        Assert.False(scene.levelPopup.activeSelf);
        // Closing parks the popup off screen at x = -1024 and restores its scale to one.
        Assert.Equal(new Vector3(-1024, 0, 0), popup.localPosition);
        Assert.Equal(Vector3.one, popup.localScale);
        Assert.Contains("Sound: button-closed", log.ToString());
        Play("level:afterLoading");
        Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
    }

    [Fact]
    public void OrderCardShownAgainClearsItsCustomerCheck()
    {
        Play();
        // Set directly between two Plays, so the show click is what has to clear it.
        scene.order.checkCus = true;
        Play("order:show");
        Assert.False(scene.order.checkCus);
    }
}
