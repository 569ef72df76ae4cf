using UnityEngine;
using UnityEngine.UI;

/// <summary>Unity's part for the scenes the tests share: the objects a scene holds, their fields set.</summary>
public static class Scenes
{
    // The time source and promo server the tests' splash points at: nothing in it, so no online time and no promo.
    static readonly LocalServer server = new LocalServer();

    /// <summary>The splash scene: SplashScript and the controllers the game keeps across scenes (the start's).</summary>
    public static void RegisterSplash() { StartScenes.RegisterSplash(server.Url); }

    /// <summary>Starts the game from its first scene and runs it until the splash has loaded "MainMenu".</summary>
    public static void StartGame()
    {
        RegisterSplash();
        UnityEngine.SceneManagement.SceneManager.LoadScene("Splash");
        Host.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "MainMenu", 10f);
        Host.RunFrames(2);
    }

    /// <summary>The main menu: IUMainMenu with blank art, the rate panel's stars, the language options (the start's).</summary>
    public static void RegisterMainMenu() { StartScenes.RegisterMainMenu(); }
}
