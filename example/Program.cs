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
            new GameObject("Sound").AddComponent<SoundController>().Fill();
            new GameObject("Music").AddComponent<BGMusicController>().Fill();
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
            typeof(IUMainMenu).GetField("ratePanel", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(menu, rate);
            typeof(IUMainMenu).GetField("languageDropDown", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(menu, dropdown);
            menu.Fill(20);
            GameObject.Find("iAPPanel").SetActive(false);
            GameObject.Find("settingsPanel").SetActive(false);
        });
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
