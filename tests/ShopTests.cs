/*
 * Checks the shop side of the menu: daily rewards keyed to a server day, paid diamond packs,
 * special-offer badges, the cross-promotion ad and local reminders. Tests seed
 * EncryptedPlayerPrefs, serve responses from a LocalServer, and build controllers through
 * ShopScenes or Host.Build. They then advance frames or seconds and assert on saved values and on
 * private UI fields read with Get<T>. Special offers are registered with GameOfWhales through the
 * Offer helper before the controllers are built.
 */
using System;
using System.Linq;
using Assets.SimpleAndroidNotifications;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ShopTests : GameTest
{
    /// <summary>
    /// Reads a saved int; unless a default is given, 0 stands for an absent key.
    /// </summary>
    static int Prefs(string key, int def = 0) { return EncryptedPlayerPrefs.GetInt(key, def); }
    /// <summary>
    /// Builds the label a day slot shows: the localized DAY word, a space and the day number, so it
    /// follows the current language.
    /// </summary>
    static string Day(int n) { return LocalizationManager.Instance.GetText("DAY") + " " + n; }
    /// <summary>
    /// Registers an offer that ends the given number of hours from now in UTC; a negative value
    /// makes an offer that has already ended. price and count are the factors the shop applies to a
    /// product's cost and amount.
    /// </summary>
    static SpecialOffer Offer(string product, float hours, float price = 1f, float count = 1f)
    {
        var offer = new SpecialOffer { product = product, finishedAt = DateTime.UtcNow.AddHours(hours), priceFactor = price, countFactor = count };
        GameOfWhales.AddSpecialOffer(offer);
        return offer;
    }

    /// <summary>
    /// The time key is served so the controller has an online day. With no DR_LastDOY saved, the
    /// popup opens on day 1, lists four days with their coin and diamond rewards, and saves the
    /// server's day of year at once.
    /// </summary>
    [Fact]
    public void DailyRewardOnAFirstDayShowsDayOneAndCollectAddsTheCoinsAndDiamondsOnce()
    {
        EncryptedPlayerPrefs.SetInt("CoinCount", 100);
        EncryptedPlayerPrefs.SetInt("DiamondCount", 5);
        using var server = new LocalServer().Put("time", "2024-03-05T12:00:00Z");
        ShopScenes.Controllers(server);
        ShopScenes.Menu();
        Host.RunFrames(1);

        var daily = DailyRewardController.instance;
        Assert.True(daily.DailyRewardPopup.activeSelf);
        Assert.Equal(new[] { Day(1), Day(2), Day(3), Day(4) }, daily.Get<Text[]>("dayTexts").Select(t => t.text));
        Assert.Equal(new[] { "1000", "2000", "3000", "4000" }, daily.Get<Text[]>("coinRewardTexts").Select(t => t.text));
        Assert.Equal(new[] { "2", "3", "4", "5" }, daily.Get<Text[]>("diamondRewardTexts").Select(t => t.text));
        Assert.Equal(65, Prefs("DR_LastDOY"));

        // Collect is pressed twice but pays once. Coins are still 100 at 1.1 s and reach 1100 (100
        // + 1000) by 1.3 s, diamonds go from 5 to 7 and both labels follow. The popup is gone 0.9
        // s later.
        daily.ButtonGiveDailyReward();
        daily.ButtonGiveDailyReward();
        Host.RunSeconds(1.1f);
        Assert.Equal(100, Prefs("CoinCount"));
        Host.RunSeconds(0.2f);
        Assert.Equal(1100, Prefs("CoinCount"));
        Assert.Equal(7, Prefs("DiamondCount"));
        Assert.Equal("1100", daily.Get<Text>("coinText").text);
        Assert.Equal("7", daily.Get<Text>("diamondsText").text);
        Host.RunSeconds(0.9f);
        Assert.False(daily.DailyRewardPopup.activeSelf);
        Assert.Empty(Host.Exceptions);
    }

    // The claimed day of year (65 = 5 March 2024) and streak day saved before; the day the popup shows (0: none).
    [Theory]
    [InlineData("2024-03-05T12:00:00Z", 64, 3, 4)]    // the next day: the streak goes on
    [InlineData("2024-01-01T12:00:00Z", 366, 3, 4)]   // over the new year
    [InlineData("2024-03-05T12:00:00Z", 60, 3, 1)]    // after a gap: day 1 again
    [InlineData("2024-03-05T12:00:00Z", 65, 3, 0)]    // already claimed today: nothing
    [InlineData(null, 64, 3, 0)]                      // no online time: nothing yet, still pending
    public void DailyRewardFollowsTheOnlineDay(string onlineTime, int lastDOY, int lastDay, int shownDay)
    {
        // Every case saves streak day 3. A consecutive day shows 4 and saves it, a gap restarts at
        // 1, and a day already claimed shows nothing. Without a time response the popup stays
        // closed, the saved day stays 3 and DailyRewardShow stays true, so the reward is still
        // owed.
        EncryptedPlayerPrefs.SetInt("DR_LastDOY", lastDOY);
        EncryptedPlayerPrefs.SetInt("DR_LastRewardDay", lastDay);
        using var server = new LocalServer();
        // Leaving the time key unset gives the controller no online time.
        if (onlineTime != null) server.Put("time", onlineTime);
        ShopScenes.Controllers(server);
        ShopScenes.Menu();
        Host.RunSeconds(2.5f);

        var daily = DailyRewardController.instance;
        Assert.Equal(shownDay > 0, daily.DailyRewardPopup.activeSelf);
        Assert.Equal(shownDay > 0 ? shownDay : lastDay, Prefs("DR_LastRewardDay"));
        if (shownDay > 0) Assert.Equal(Day(shownDay), daily.Get<Text[]>("dayTexts")[0].text);
        Assert.Equal(onlineTime == null, InventoryController.instance.DailyRewardShow);
        Assert.Empty(Host.Exceptions);
    }

    /// <summary>
    /// Worked numbers: the 1.5 count factor turns 500 diamonds into 750, so the first paid buy
    /// takes 10 to 760. Once the offer is removed, the next buy adds the plain 500, giving 1260. A
    /// buy without PayNext grants nothing and leaves ShowAd at 1, and the first paid one sets it to
    /// 0.
    /// </summary>
    [Fact]
    public void DiamondPacksAreGrantedOnlyWhenPaidWithTheOfferCountFactorWhileItIsLiveAndTurnTheAdsOff()
    {
        EncryptedPlayerPrefs.SetInt("DiamondCount", 10);
        Billing.SetLocalPrice("500diamonds", "4,99 €");
        Offer("500diamonds", 2f, count: 1.5f);
        Scenes.RegisterMainMenu();
        Scenes.StartGame();
        var menu = IUMainMenu.instance;
        IAPPanelScript panel = null;
        Host.Build(() =>
        {
            // The tags let the panel find the menu's balance labels. The panel is added to the IAP
            // panel object with six bonus and six timer badge texts.
            menu.Get<Text>("coinsText").gameObject.tag = "CoinsText";
            menu.Get<Text>("diamondsText").gameObject.tag = "DiamondsText";
            panel = menu.IAPPanel.AddComponent<IAPPanelScript>();
            panel.Set("specialOfferTimerTexts", Enumerable.Range(0, 6).Select(i => ShopScenes.BadgeText(menu.IAPPanel, "Timer" + i)).ToArray())
                 .Set("specialOfferTexts", Enumerable.Range(0, 6).Select(i => ShopScenes.BadgeText(menu.IAPPanel, "Bonus" + i)).ToArray())
                 .Fill(3);
        });
        // Opening the panel shows the store's local price string and the remove-ads popup. The
        // badge of pack 1 shows 750 and a countdown under two hours, and pack 0, with no offer,
        // keeps its badge hidden.
        menu.ButtonIAP();
        Host.RunFrames(1);
        Assert.Equal("4,99 €", panel.Get<Text>("d500Text").text);
        Assert.True(panel.Get<GameObject>("iapRemoveAdsPopup").activeSelf);
        Text[] bonus = panel.Get<Text[]>("specialOfferTexts"), timers = panel.Get<Text[]>("specialOfferTimerTexts");
        Assert.Equal("750", bonus[1].text);
        Assert.StartsWith("01:59:", timers[1].text);
        Assert.False(bonus[0].transform.parent.gameObject.activeSelf);

        // PayNext before a buy makes it a paid one; 0.3 s are run after each buy so the grant and
        // the label update have happened before the asserts.
        Action<bool> buy500 = paid =>
        {
            if (paid) Billing.PayNext();
            panel.Buy500Diamonds();
            Host.RunSeconds(0.3f);
        };
        buy500(false);
        Assert.Equal(10, Prefs("DiamondCount"));
        Assert.Equal(1, Prefs("ShowAd", 1));

        buy500(true);
        Assert.Equal(760, Prefs("DiamondCount"));
        Assert.Equal("760", menu.Get<Text>("diamondsText").text);
        Assert.Equal(0, Prefs("ShowAd", 1));

        GameOfWhales.RemoveSpecialOffer("500diamonds");
        buy500(true);
        Assert.Equal(1260, Prefs("DiamondCount"));

        // Reopening after the ads were turned off hides the remove-ads popup and all its texts,
        // and the removed offer's badge stays hidden.
        menu.ButtonIAPDone();
        menu.ButtonIAP();
        Host.RunFrames(1);
        Assert.False(panel.Get<GameObject>("iapRemoveAdsPopup").activeSelf);
        Assert.All(panel.Get<GameObject[]>("iapRemoveAdsTexts"), t => Assert.False(t.activeSelf));
        Assert.False(bonus[1].transform.parent.gameObject.activeSelf);
        Assert.Empty(Host.Exceptions);
    }

    /// <summary>
    /// Bow2 is live for 3 h at half price, Flamed has already ended, 90diamonds is live for 1 h at
    /// double count, and TopHat has no offer. Only the Bow badge shows, with 50 for the 0.5 factor
    /// and 02:59. The indicator shows 00:59, the 1 h offer's time, and the shop badge counts 1.
    /// </summary>
    [Fact]
    public void OfferBadgesShowTheDiscountAndCountdownOfALiveOfferAndHideWithoutOneOrOnceItDisappeared()
    {
        Offer("Bow2", 3f, price: 0.5f);
        Offer("Flamed", -1f, price: 0.5f);
        Offer("90diamonds", 1f, count: 2f);
        SpecialOfferController controller = null;
        Host.Build(() =>
        {
            new GameObject("Controllers").AddComponent<GoWController>();
            var menu = new GameObject("Menu");
            var indicator = menu.Child("Indicator");
            indicator.SetActive(false);
            indicator.AddComponent<SpecialOfferIndicator>().Fill();
            controller = menu.AddComponent<SpecialOfferController>().Set("specialOfferIndicator", indicator)
                .Set("shopSOCntText", ShopScenes.BadgeText(menu, "ShopBadge")).Fill();
            // Each product object gets a SpecialOffer badge child holding TimerText and
            // AmountText, plus a standard cost of 100; the lookups below find these children by
            // name.
            foreach (var item in new MonoBehaviour[] { menu.Child("Bow").AddComponent<SpecialOfferBow>().Set("productType", BowType.Bow2),
                menu.Child("Arrow").AddComponent<SpecialOfferArrow>().Set("productType", ArrowType.Flamed),
                menu.Child("Helmet").AddComponent<SpecialOfferHelmet>().Set("productType", HelmetType.TopHat) })
            {
                var badge = item.gameObject.Child("SpecialOffer");
                badge.Child("TimerText").AddComponent<Text>();
                badge.Child("AmountText").AddComponent<Text>();
                item.Set("specialOffer", badge).Set("productStandardCost", 100);
            }
        });
        Host.RunFrames(1);
        // Local helpers find a product's badge and its texts by object name.
        GameObject Badge(string item) { return GameObject.Find(item).transform.Find("SpecialOffer").gameObject; }
        Text BadgeText(string item, string text) { return Badge(item).transform.Find(text).GetComponent<Text>(); }

        Assert.True(Badge("Bow").activeSelf);
        Assert.Equal("50", BadgeText("Bow", "AmountText").text);
        Assert.Equal("02:59", BadgeText("Bow", "TimerText").text);
        Assert.False(Badge("Arrow").activeSelf);
        Assert.False(Badge("Helmet").activeSelf);
        Assert.True(controller.Get<GameObject>("specialOfferIndicator").activeSelf);
        Assert.Equal("00:59", controller.Get<Text>("specialOfferTimerText").text);
        Assert.Equal("1", controller.Get<Text>("shopSOCntText").text);

        // Removing the Bow2 offer hides its badge on the next frame; an explicit
        // CheckGoWSpecialOffers then hides the parent of the shop count badge.
        GameOfWhales.RemoveSpecialOffer("Bow2");
        Host.RunFrames(1);
        Assert.False(Badge("Bow").activeSelf);
        controller.CheckGoWSpecialOffers();
        Assert.False(controller.Get<Text>("shopSOCntText").transform.parent.gameObject.activeSelf);
        Assert.Empty(Host.Exceptions);
    }

    /// <summary>
    /// The server provides the time, a promo text file and an image named after the package. The
    /// menu is built only after the ad has loaded, so the banner shows at once and the daily reward
    /// popup stays closed until the banner is dismissed.
    /// </summary>
    [Fact]
    public void OwnAdShowsTheDownloadedBannerAndAnInstallAfterDownloadPaysFiftyDiamondsOnce()
    {
        EncryptedPlayerPrefs.SetInt("DiamondCount", 5);
        byte[] png = { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R', 0, 0, 1, 64, 0, 0, 0, 160 };
        using var server = new LocalServer().Put("time", "2024-03-05T12:00:00Z")
            .Put("archers_en.txt", "7\r\n\r\ncom.example.promo\r\n").Put("com.example.promo.png", png);
        ShopScenes.Controllers(server);
        ShopScenes.Await(() => OwnAdController.instance.IsAdLoaded);
        ShopScenes.Menu();
        Host.RunFrames(2);

        var ad = OwnAdScript.instance;
        Image banner = ad.Get<Image>("adImage");
        Assert.True(banner.transform.parent.gameObject.activeSelf);
        Assert.Equal(320, banner.sprite.texture.width);
        Assert.False(DailyRewardController.instance.DailyRewardPopup.activeSelf);

        // Download hides the banner, opens the daily reward popup and opens the store page for the
        // package. While the package is absent, 6.5 s pay nothing. Once it appears, the check pays
        // 50 within 5 s (5 to 55) and updates the menu label, and a later check plus 11 more
        // seconds pay nothing more.
        ad.ButtonOwnAdDownload();
        Assert.False(banner.transform.parent.gameObject.activeSelf);
        Assert.True(DailyRewardController.instance.DailyRewardPopup.activeSelf);
        Assert.Equal("market://details?id=com.example.promo", Application.OpenedURLs.Last());
        Host.RunSeconds(6.5f);
        Assert.Equal(5, Prefs("DiamondCount"));

        AndroidJavaObject.InstalledPackages.Add("com.example.promo");
        Host.RunSeconds(5f);
        Assert.Equal(55, Prefs("DiamondCount"));
        Assert.Equal("55", ad.Get<Text>("mainMenuDiamondText").text);
        ad.CheckIfAppInstalled();
        Host.RunSeconds(11f);
        Assert.Equal(55, Prefs("DiamondCount"));
        Assert.Empty(Host.Exceptions);
    }

    /// <summary>
    /// An old notification is scheduled first to show that the controller cancels what was pending
    /// and then schedules exactly two new ones.
    /// </summary>
    [Fact]
    public void RemindersAreScheduledWeeklyOnSaturdayAndOnceOnTheNextDayAt1855()
    {
        NotificationManager.SendWithAppIcon(TimeSpan.FromHours(1), "old", "old", Color.white);
        Host.Build(() =>
        {
            var c = new GameObject("Controllers");
            c.AddComponent<FirebaseController>();
            c.AddComponent<LocalizationManager>().Fill();
            c.AddComponent<LocalNotificationController>();
        });
        Host.RunFrames(1);
        DateTime now = DateTime.Now;

        Assert.Equal("old", Assert.Single(NotificationManager.Cancelled).Title);
        Assert.Equal(2, NotificationManager.Scheduled.Count);
        NotificationParams weekly = NotificationManager.Scheduled[0], once = NotificationManager.Scheduled[1];
        // Saturday of this week (today until 19:00) and the next day (two days on from a Thursday), at 18:55.
        DateTime saturday = DateTime.Today.AddDays(now.Hour > 18 ? 1 : 0);
        while (saturday.DayOfWeek != DayOfWeek.Saturday) saturday = saturday.AddDays(1);
        DateTime next = DateTime.Today.AddDays(now.DayOfWeek == DayOfWeek.Thursday ? 2 : 1);
        // Each delay must land within one second either way of the expected 18:55 moment. Example:
        // run at 20:00 on a Saturday, the search starts on Sunday, so the weekly reminder falls on
        // the following Saturday, seven days on.
        Assert.InRange((now + weekly.Delay - saturday.AddHours(18).AddMinutes(55)).TotalSeconds, -1, 1);
        Assert.InRange((now + once.Delay - next.AddHours(18).AddMinutes(55)).TotalSeconds, -1, 1);
        // The weekly reminder repeats every seven days; the one-off uses the diamond icon and the
        // localized LOCAL_NOTIF_TITLE.
        Assert.True(weekly.Repeat);
        Assert.Equal(TimeSpan.FromDays(7), weekly.RepeatInterval);
        Assert.Equal(NotificationIcon.Diamond, once.SmallIcon);
        Assert.Equal(LocalizationManager.Instance.GetText("LOCAL_NOTIF_TITLE"), once.Title);
        Assert.Empty(Host.Exceptions);
    }
}
