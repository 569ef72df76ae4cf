/*
 * Drives the start menus through scene loads and button handlers, then checks what they show and
 * what they write to EncryptedPlayerPrefs. Each test seeds saved values first, registers and
 * starts the menu scene through Scenes, and calls the menu's public button methods directly. It
 * reads private fields back with Get<T> and runs frames through Host so scene changes and
 * coroutines take effect before the asserts. The last two tests exercise EncryptedPlayerPrefs and
 * the rented Chukonu bow without a menu scene.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The start's menus: main menu, settings, rate prompt, profile; and the player state they rest on.</summary>
public class MenuTests : GameTest
{
    /// <summary>
    /// Name of the active scene, read after each transition to tell which scene a button led to.
    /// </summary>
    static string Scene { get { return SceneManager.GetActiveScene().name; } }

    /// <summary>
    /// Reloads a scene and runs two frames, so the new scene's objects exist and have set
    /// themselves up before IUMainMenu.instance is read again; SceneManager.LoadScene itself only
    /// takes effect on a later frame.
    /// </summary>
    static void Load(string scene)
    {
        SceneManager.LoadScene(scene);
        Host.RunFrames(2);
    }

    /// <summary>
    /// Balances and gear are saved before StartGame so the menu reads them on load. The equipped
    /// enum values pick entries of the sprite arrays: Bow3 is index 3, Armor2 is index 2 and
    /// Sombrero is index 9.
    /// </summary>
    [Fact]
    public void MenuShowsTheSavedBalancesAndGearAndSingleLoadsTheTutorialUntilItIsFinished()
    {
        EncryptedPlayerPrefs.SetInt("CoinCount", 1250);
        EncryptedPlayerPrefs.SetInt("DiamondCount", 40);
        EncryptedPlayerPrefs.SetInt("CurrentBow", (int)BowType.Bow3);
        EncryptedPlayerPrefs.SetInt("CurrentHelmet", (int)HelmetType.Sombrero);
        EncryptedPlayerPrefs.SetInt("CurrentArmor", (int)ArmorType.Armor2);
        EncryptedPlayerPrefs.SetInt("MultiTotalKills", 10);
        EncryptedPlayerPrefs.SetInt("MultiTotalDeaths", 4);
        Scenes.RegisterMainMenu();
        Scenes.StartGame();
        IUMainMenu menu = IUMainMenu.instance;

        Assert.Equal("1250", menu.Get<Text>("coinsText").text);
        Assert.Equal("40", menu.Get<Text>("diamondsText").text);
        Assert.Same(menu.Get<Sprite[]>("sadakSprites")[3], menu.Get<SpriteRenderer>("sadakSR").sprite);
        Assert.Same(menu.Get<Sprite[]>("helmetSprites")[9], menu.Get<SpriteRenderer>("helmetSR").sprite);
        Assert.Same(menu.Get<Sprite[]>("armorSprites")[2], menu.Get<SpriteRenderer>("armorSR").sprite);
        // The kill/death board gets 10 kills over 4 deaths, which is 2.5 reported as 2, so the
        // ratio loses its fraction.
        Assert.Equal(10, PlayGames.BestScore(GPGSController.MultiKillLeaderboard));
        Assert.Equal(2, PlayGames.BestScore(GPGSController.MultiKDLeaderboard));
        menu.ButtonLeaderboard();
        Assert.Equal(1, PlayGames.LeaderboardsShown);

        // CampaignMode is set first to show that Single clears it; the tutorial is chosen because
        // TutorialFinished is not yet saved.
        InventoryController.instance.CampaignMode = true;
        menu.ButtonSingleGame();
        Host.RunFrames(1);
        Assert.Equal("Tutorial", Scene);
        Assert.False(InventoryController.instance.CampaignMode);

        // Once TutorialFinished is 1, a reloaded menu sends Single to SingleMain instead.
        EncryptedPlayerPrefs.SetInt("TutorialFinished", 1);
        Load("MainMenu");
        IUMainMenu.instance.ButtonSingleGame();
        Host.RunFrames(1);
        Assert.Equal("SingleMain", Scene);
        Assert.Empty(Host.Exceptions);
    }

    /// <summary>
    /// With an interstitial ready, Single leaves the scene unchanged while the ad shows. The scene
    /// change and the CampaignMode reset come only after Close, and Close(false) is enough, so the
    /// ad need not be watched to its end.
    /// </summary>
    [Fact]
    public void ANewPlayersSingleWaitsForTheInterstitialThenStartsTheGameWhenItCloses()
    {
        Scenes.RegisterMainMenu();
        Scenes.StartGame();
        AdNetwork.InterstitialReady = true;
        InventoryController.instance.CampaignMode = true;

        IUMainMenu.instance.ButtonSingleGame();
        Host.RunFrames(2);
        Assert.True(AdNetwork.Showing);
        Assert.Equal("MainMenu", Scene);

        AdNetwork.Close(false);
        Host.RunFrames(1);
        Assert.Equal("Tutorial", Scene);
        Assert.False(InventoryController.instance.CampaignMode);
    }

    [Fact]
    public void MusicOffSilencesTheMenuTrackAndSfxOffKeepsTheSoundsQuiet()
    {
        Scenes.RegisterMainMenu();
        Scenes.StartGame();
        IUMainMenu menu = IUMainMenu.instance;
        // The two AudioSources are taken from the controllers' private source fields so volume and
        // one-shot counts can be watched directly.
        AudioSource music = BGMusicController.instance.Get<AudioSource>("source");
        AudioSource sfx = SoundController.instance.Get<AudioSource>("source");
        Assert.Same(BGMusicController.instance.Get<AudioClip>("mainMenuClip"), music.clip);
        Assert.True(music.isPlaying);

        // Music off sets the menu track's volume to 0 and swaps the button image to the soundOff
        // sprite.
        menu.ButtonSettings();
        menu.MusicButtonPressed();
        Assert.Equal(0f, music.volume);
        Assert.Same(menu.Get<Sprite>("soundOff"), menu.Get<Image>("musicButtonImage").sprite);
        // With SFX off, the one-shot count taken after two frames must not grow across Settings
        // Done and opening the IAP panel.
        menu.SFXButtonPressed();
        Host.RunFrames(2);
        int played = sfx.OneShotCount;
        menu.ButtonSettingsDone();
        menu.ButtonIAP();
        Host.RunFrames(2);
        Assert.Equal(played, sfx.OneShotCount);

        // Turning both back on restores volume 0.8, and closing the IAP panel then plays exactly
        // one one-shot.
        menu.MusicButtonPressed();
        menu.SFXButtonPressed();
        menu.ButtonIAPDone();
        Host.RunFrames(2);
        Assert.Equal(0.8f, music.volume);
        Assert.Equal(played + 1, sfx.OneShotCount);
    }

    /// <summary>
    /// A LocalizationUIText built at runtime fills its Text from the key. A later language change
    /// also updates this already built label, text and font alike, and stores the dropdown index as
    /// CurrentLanguageID.
    /// </summary>
    [Fact]
    public void ALanguageChangeChangesTheLabelsTextAndFont()
    {
        Scenes.RegisterMainMenu();
        Scenes.StartGame();
        LocalizationManager texts = LocalizationManager.Instance;
        Text label = null;
        Host.Build(() =>
        {
            var localized = new GameObject("WinLabel").AddComponent<LocalizationUIText>();
            localized.key = "YOU_WIN";
            label = localized.GetComponent<Text>();
        });
        Assert.Equal("You win!", label.text);
        Assert.Same(texts.CocogooseFont, label.font);

        IUMainMenu menu = IUMainMenu.instance;
        menu.ButtonSettings();
        // The handler is called explicitly after the value is set; index 1 selects the Arabic
        // texts and the Noto Arabic font, which GetFont then also returns.
        menu.Get<Dropdown>("languageDropDown").value = 1;
        menu.OnLanguageDropdownValueChange();
        Assert.Equal("لقد فزت!", label.text);
        Assert.Same(texts.NotoFontARABIC, label.font);
        Assert.Same(texts.NotoFontARABIC, texts.GetFont());
        Assert.Equal(1, EncryptedPlayerPrefs.GetInt("CurrentLanguageID", 0));
    }

    /// <summary>
    /// ShowRatePanel counts showings. 9 runs and 2 user days show the panel on the first start (1),
    /// and Later hides it and adds one (2). At 5 user days it stays hidden and at 6 it shows again
    /// (3). No writes -1, after which even 20 user days show nothing.
    /// </summary>
    [Fact]
    public void TheRatePromptCountsItsShowingsLaterUsesOneAndNoStopsIt()
    {
        EncryptedPlayerPrefs.SetInt("GameRunCount", 9);
        EncryptedPlayerPrefs.SetInt("UserDays", 2);
        Scenes.RegisterMainMenu();
        Scenes.StartGame();
        Func<int> count = () => EncryptedPlayerPrefs.GetInt("ShowRatePanel", 0);
        Assert.True(IUMainMenu.instance.RatePanel.activeSelf);
        Assert.Equal(1, count());

        IUMainMenu.instance.ButtonRatePopupLater();
        Assert.False(IUMainMenu.instance.RatePanel.activeSelf);
        Assert.Equal(2, count());

        EncryptedPlayerPrefs.SetInt("UserDays", 5);
        Load("MainMenu");
        Assert.False(IUMainMenu.instance.RatePanel.activeSelf);
        EncryptedPlayerPrefs.SetInt("UserDays", 6);
        Load("MainMenu");
        Assert.True(IUMainMenu.instance.RatePanel.activeSelf);
        Assert.Equal(3, count());

        IUMainMenu menu = IUMainMenu.instance;
        // Tapping star 4 fills the stars up to the fourth and leaves star 5 empty.
        menu.ButtonRate12345stars(4);
        Assert.Same(menu.Get<Sprite>("ratePopupStarFull"), menu.RatePanel.transform.Find("ButtonStar4").GetComponent<Image>().sprite);
        Assert.Same(menu.Get<Sprite>("ratePopupStarEmpty"), menu.RatePanel.transform.Find("ButtonStar5").GetComponent<Image>().sprite);
        menu.ButtonRatePopupNo();
        Assert.Equal(-1, count());
        EncryptedPlayerPrefs.SetInt("UserDays", 20);
        Load("MainMenu");
        Assert.False(IUMainMenu.instance.RatePanel.activeSelf);
    }

    /// <summary>
    /// Worked numbers: 700 coins pay the first extra slot at 500, leaving 200. The second slot
    /// costs 500 again, so with 200 coins the diamonds popup offers it for 2 of the 5 diamonds.
    /// That leaves 3 diamonds and makes ActiveItemsCount 3.
    /// </summary>
    [Fact]
    public void TheProfileEquipsABowAndItemsAndBuysSlotsWithCoinsThenWithDiamonds()
    {
        EncryptedPlayerPrefs.SetInt("CoinCount", 700);
        EncryptedPlayerPrefs.SetInt("DiamondCount", 5);
        Scenes.RegisterMainMenu();
        MenuScenes.RegisterProfile();
        Scenes.StartGame();
        InventoryController inventory = InventoryController.instance;
        // Owned items are added to the list directly after start, before the profile opens.
        inventory.OwnedItems.AddRange(new[] { ItemType.Glue, ItemType.HawkEye, ItemType.Mithril });
        IUMainMenu.instance.ButtonInventory();
        Host.RunFrames(2);
        UIProfile profile = UIProfile.instance;
        Sprite[] items = profile.Get<Sprite[]>("itemSprites");
        Image[] slots = profile.Get<Image[]>("currentItemImages");

        profile.ButtonBows((int)BowType.Bow3);
        Assert.Equal(BowType.Bow3, inventory.CurrentBow);
        // Equipping an owned item puts it in the first slot and shows its sprite there, indexed by
        // its ItemType value.
        profile.ButtonOwnedItems((int)ItemType.Mithril);
        Assert.Equal(new[] { ItemType.Mithril }, inventory.CurrentItems);
        Assert.Same(items[(int)ItemType.Mithril], slots[0].sprite);

        // Each new slot is filled at once with the next owned item not yet equipped, in list
        // order: Glue here, then HawkEye.
        profile.ItemPlaceAdd(500);
        Assert.Equal(200, EncryptedPlayerPrefs.GetInt("CoinCount", 0));
        Assert.Equal(new[] { ItemType.Mithril, ItemType.Glue }, inventory.CurrentItems);
        Assert.Same(items[(int)ItemType.Glue], slots[1].sprite);

        profile.ItemPlaceAdd(500);
        GameObject popup = profile.Get<GameObject>("diamonds4CoinsPopup");
        Assert.Equal("2", popup.transform.Find("Button").Find("Text").GetComponent<Text>().text);
        profile.ButtonDiamond4CoinsPopupYes();
        Assert.False(popup.activeSelf);
        Assert.Equal(3, EncryptedPlayerPrefs.GetInt("DiamondCount", 0));
        Assert.Equal(3, EncryptedPlayerPrefs.GetInt("ActiveItemsCount", 1));
        Assert.Equal(new[] { ItemType.Mithril, ItemType.Glue, ItemType.HawkEye }, inventory.CurrentItems);

        // Unequipping slot 0 moves the remaining items forward and leaves no gap.
        profile.ButtonCurrentItems(0);
        Assert.Equal(new[] { ItemType.Glue, ItemType.HawkEye }, inventory.CurrentItems);

        // Reopening the profile shows 500 coins spent, counting only the coin purchase and not the
        // diamond one. The Bow3 choice survives the trip home.
        profile.ButtonHome();
        Host.RunFrames(2);
        IUMainMenu.instance.ButtonInventory();
        Host.RunFrames(2);
        Assert.Equal("Coins spent: 500", UIProfile.instance.Get<Text>("CoinsSpentText").text);
        Assert.Same(UIProfile.instance.Get<Sprite[]>("bowSprites")[3], UIProfile.instance.Get<SpriteRenderer>("bowSR").sprite);
        Assert.Empty(Host.Exceptions);
    }

    /// <summary>
    /// Reads through EncryptedPlayerPrefs return each stored value, while the raw PlayerPrefs
    /// string under the same key must not contain it in plain form. Absent keys return the caller's
    /// default for ints and strings.
    /// </summary>
    [Fact]
    public void ValuesRoundTripEncryptedAndAnAbsentKeyGivesTheDefault()
    {
        EncryptedPlayerPrefs.SetInt("CoinCount", 1250);
        EncryptedPlayerPrefs.SetInt("ShowRatePanel", -1);
        EncryptedPlayerPrefs.SetFloat("Volume", 0.25f);
        EncryptedPlayerPrefs.SetString("Start", "2024,1,2");

        Assert.Equal(1250, EncryptedPlayerPrefs.GetInt("CoinCount", 0));
        Assert.Equal(-1, EncryptedPlayerPrefs.GetInt("ShowRatePanel", 0));
        Assert.Equal(0.25f, EncryptedPlayerPrefs.GetFloat("Volume", 1f));
        Assert.Equal("2024,1,2", EncryptedPlayerPrefs.GetString("Start", ""));
        Assert.Equal(7, EncryptedPlayerPrefs.GetInt("Absent", 7));
        Assert.Equal("none", EncryptedPlayerPrefs.GetString("Absent", "none"));
        Assert.DoesNotContain("1250", PlayerPrefs.GetString("CoinCount", ""));
        Assert.DoesNotContain("2024", PlayerPrefs.GetString("Start", ""));
    }

    [Fact]
    public void AnExpiredChukonuIsReturnedForTheBowWornBefore()
    {
        // Only an InventoryController is built, so rent state is checked without any menu.
        Host.Build(() => new GameObject("Controllers").AddComponent<InventoryController>());
        InventoryController inventory = InventoryController.instance;
        inventory.SetCurrentBow(BowType.Bow2);
        inventory.SetCurrentBow(BowType.Chukonu);
        Assert.True(inventory.GetChukonuRemainingTime() > 0);

        // Saving the rent end as ticks one second in the past, in invariant format, makes the
        // remaining time negative. BowReturn then restores Bow2, the bow worn before Chukonu, both
        // in memory and in the saved CurrentBow.
        EncryptedPlayerPrefs.SetString("ChukonuRentEnd", DateTime.Now.AddSeconds(-1).Ticks.ToString(CultureInfo.InvariantCulture));
        Assert.True(inventory.GetChukonuRemainingTime() < 0);
        inventory.BowReturn(BowType.Chukonu);
        Assert.Equal(BowType.Bow2, inventory.CurrentBow);
        Assert.Equal((int)BowType.Bow2, EncryptedPlayerPrefs.GetInt("CurrentBow", 0));
    }
}
