using UnityEngine;
using UnityEngine.UI;

/// <summary>Unity's part for the scenes the tests share: the objects a scene holds, their fields set.</summary>
public static class Scenes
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

    /// <summary>Starts the game from its first scene and runs it until the splash has loaded "MainMenu".</summary>
    public static void StartGame()
    {
        RegisterSplash();
        UnityEngine.SceneManagement.SceneManager.LoadScene("Splash");
        Host.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "MainMenu", 10f);
        Host.RunFrames(2);
    }

    /// <summary>The main menu: IUMainMenu with blank art, the rate panel's five stars, the language dropdown's options.</summary>
    public static void RegisterMainMenu()
    {
        Host.RegisterScene("MainMenu", () =>
        {
            var menu = new GameObject("MainMenu").AddComponent<IUMainMenu>();
            var rate = new GameObject("RatePanel");
            for (int i = 1; i <= 5; i++) rate.Child("ButtonStar" + i).AddComponent<Image>();
            var dropdown = new GameObject("Language").AddComponent<Dropdown>();
            dropdown.options.Add(new Dropdown.OptionData("English"));
            dropdown.options.Add(new Dropdown.OptionData("Arabic"));
            dropdown.captionText = new GameObject("Caption").AddComponent<Text>();
            menu.Set("ratePanel", rate).Set("languageDropDown", dropdown).Fill(20);
            menu.Get<GameObject>("iAPPanel").SetActive(false);
            menu.Get<GameObject>("settingsPanel").SetActive(false);
        });
    }
}
