// The start: does Unity's part for the game's first scene and the main menu. It starts the stand-in of the time
// source and the promo server (stubs/LocalServer.cs) with this machine's UTC time in it, builds the splash
// (SplashScript and the controllers the game keeps across scenes, pointed at that server), runs frames in real
// time until the splash has signed in and loaded "MainMenu", builds the menu with blank placeholder art, prints
// what the menu shows and the daily reward's day, presses Collect, prints the balances after it and the scene
// that the menu's Single button loads.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class StartScenes
{
    /// <summary>The splash scene: SplashScript and the controllers the game keeps across scenes; the time source and
    /// the promo server at serverUrl.</summary>
    public static void RegisterSplash(string serverUrl)
    {
        Host.RegisterScene("Splash", () =>
        {
            new GameObject("Splash").AddComponent<SplashScript>();
            var controllers = new GameObject("Controllers");
            controllers.AddComponent<InventoryController>();
            controllers.AddComponent<GPGSController>();
            controllers.AddComponent<FirebaseController>();
            controllers.AddComponent<AdmobController>();
            controllers.AddComponent<IronSourceController>();
            controllers.AddComponent<GalriTraUtils>();
            controllers.AddComponent<TimeManager>().Set("timeURL", serverUrl + "time");
            controllers.AddComponent<Purchaser>();
            controllers.AddComponent<GoWController>();
            controllers.AddComponent<OwnAdController>().Set("serverURL", serverUrl);
            controllers.AddComponent<LocalizationManager>().Fill();
            // The sources sit on the controllers' own objects, which the game keeps across scenes.
            var sound = new GameObject("Sound");
            sound.AddComponent<SoundController>().Set("source", sound.AddComponent<AudioSource>())
                .Set("sourceYayGerme", sound.AddComponent<AudioSource>()).Set("victoryDefeat", sound.AddComponent<AudioSource>())
                .Set("sourceArrowThrow", sound.AddComponent<AudioSource>()).Fill();
            var music = new GameObject("Music");
            music.AddComponent<BGMusicController>().Set("source", music.AddComponent<AudioSource>()).Fill();
        });
    }

    /// <summary>The main menu: IUMainMenu with blank art, the rate panel's five stars, the language dropdown's options,
    /// the daily reward popup.</summary>
    public static void RegisterMainMenu()
    {
        Host.RegisterScene("MainMenu", () =>
        {
            var menu = new GameObject("MainMenu").AddComponent<IUMainMenu>();
            var rate = new GameObject("ratePanel");
            for (int i = 1; i <= 5; i++)
            {
                var star = new GameObject("ButtonStar" + i).AddComponent<Image>();
                star.transform.SetParent(rate.transform, false);
            }
            var dropdown = new GameObject("languageDropDown").AddComponent<Dropdown>();
            dropdown.options.Add(new Dropdown.OptionData("English"));
            dropdown.options.Add(new Dropdown.OptionData("Arabic"));
            dropdown.captionText = new GameObject("Caption").AddComponent<Text>();
            menu.Set("ratePanel", rate).Set("languageDropDown", dropdown).Fill(20);
            GameObject.Find("iAPPanel").SetActive(false);
            GameObject.Find("settingsPanel").SetActive(false);
            DailyReward(new GameObject("Canvas") { tag = "Canvas" });
        });
    }

    /// <summary>The daily reward popup (hidden) under the Canvas, with blank art.</summary>
    public static DailyRewardController DailyReward(GameObject canvas)
    {
        var popup = new GameObject("DailyReward");
        popup.transform.SetParent(canvas.transform, false);
        var daily = popup.AddComponent<DailyRewardController>();
        daily.Set("coinPrefab", UIPrefab("Coin")).Set("diamondPrefab", UIPrefab("Diamond")).Fill(4);
        daily.DailyRewardPopup.SetActive(false);
        return daily;
    }

    static GameObject UIPrefab(string name)
    {
        GameObject prefab = Host.RegisterPrefab(name, new GameObject(name));
        prefab.AddComponent<Image>();
        return prefab;
    }

    /// <summary>Sets a serialized field, as the scene file does.</summary>
    static T Set<T>(this T target, string field, object value)
    {
        typeof(T).GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);
        return target;
    }

    static void Main()
    {
        // A returning player's saved balances.
        EncryptedPlayerPrefs.SetInt("CoinCount", 1250);
        EncryptedPlayerPrefs.SetInt("DiamondCount", 40);
        // The time source answers with this machine's current UTC time.
        using var server = new LocalServer().Put("time", DateTime.UtcNow.ToString("o"));
        RegisterSplash(server.Url);
        RegisterMainMenu();
        SceneManager.LoadScene("Splash");
        // Frames take real time, as in the engine, so the online time arrives during the splash.
        while (SceneManager.GetActiveScene().name != "MainMenu")
        {
            Host.RunFrames(1);
            System.Threading.Thread.Sleep((int)(Host.FrameTime * 1000));
        }
        Host.RunFrames(1);
        Console.WriteLine("Scene: " + SceneManager.GetActiveScene().name + " after " + Time.time.ToString("0.00") + " s");
        Console.WriteLine("Coins: " + GameObject.Find("coinsText").GetComponent<Text>().text);
        Console.WriteLine("Diamonds: " + GameObject.Find("diamondsText").GetComponent<Text>().text);
        DailyRewardController daily = DailyRewardController.instance;
        Console.WriteLine("Daily reward: " + (daily.DailyRewardPopup.activeSelf ? GameObject.Find("dayTexts0").GetComponent<Text>().text : "not shown"));
        daily.ButtonGiveDailyReward();
        Host.RunSeconds(2.1f);
        Console.WriteLine("After Collect: coins " + EncryptedPlayerPrefs.GetInt("CoinCount", 0) + ", diamonds " + EncryptedPlayerPrefs.GetInt("DiamondCount", 0));
        IUMainMenu.instance.ButtonSingleGame();
        Host.RunFrames(1);
        Console.WriteLine("Single loads: " + SceneManager.GetActiveScene().name);
    }
}
