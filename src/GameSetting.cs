using UnityEngine;

public static class GameSetting
{
    // The store's currency and prices as cached in the game, shown until the store answers:
    // 0-2 the 5/45/100 gem packs, 3-5 the 2500/4500/10000 coin packs, 6-8 the kitchen/restaurant/megachef packs,
    // 9 the beginner pack, 10 the life upgrade.
    public static string IAP_Currency = "USD";
    public static string[] localPriceArray = { "0.99", "4.99", "9.99", "0.99", "1.99", "3.99", "9.99", "19.99", "39.99", "2.99", "1.99" };

    public static int Num_Levels = 1;

    public static int Round_Pan_Num;
    public static int Dish_Bugger_Num;
    public static int Square_Pan_Num;
    public static int Dish_Hotdog_Num;

    public static void showNoInternetPopup()
    {
        Object.Instantiate(Resources.Load("NoInternet"));
    }
}
