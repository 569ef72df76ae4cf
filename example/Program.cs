// The start: does Unity's part for the game's first scene and the main menu. It builds the splash (SplashScript
// and the controllers the game keeps across scenes), runs frames until the splash has signed in and loaded
// "MainMenu", builds the menu with blank placeholder art, prints what the menu shows and the scene that its
// Single button loads.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class StartScenes
{
    /// <summary>The splash scene: SplashScript and the controllers the game keeps across scenes.</summary>
    public static void RegisterSplash()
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
            controllers.AddComponent<TimeManager>();
            controllers.AddComponent<Purchaser>();
            controllers.AddComponent<GoWController>();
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

    /// <summary>The main menu: IUMainMenu with blank art, the rate panel's five stars, the language dropdown's options.</summary>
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
        });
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
        RegisterSplash();
        RegisterMainMenu();
        SceneManager.LoadScene("Splash");
        Host.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu", 10f);
        Host.RunFrames(1);
        Console.WriteLine("Scene: " + SceneManager.GetActiveScene().name + " after " + Time.time.ToString("0.00") + " s");
        Console.WriteLine("Coins: " + GameObject.Find("coinsText").GetComponent<Text>().text);
        Console.WriteLine("Diamonds: " + GameObject.Find("diamondsText").GetComponent<Text>().text);
        IUMainMenu.instance.ButtonSingleGame();
        Host.RunFrames(1);
        Console.WriteLine("Single loads: " + SceneManager.GetActiveScene().name);
    }
}
