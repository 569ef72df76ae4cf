/*
 * Runs the splash scene on stepped time and checks that it is still active at 2.9 s, then that the
 * main menu has loaded, signed in and shows zero coins.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void SplashWaitsThreeSecondsThenLoadsTheMainMenu()
    {
        Scenes.RegisterSplash();
        Scenes.RegisterMainMenu();
        SceneManager.LoadScene("Splash");
        Host.RunSeconds(2.9f);
        Assert.Equal("Splash", SceneManager.GetActiveScene().name);

        // 0.2 s more brings the total to 3.1 s, past the three-second mark, and two frames follow
        // before the menu is checked.
        Host.RunSeconds(0.2f);
        Host.RunFrames(2);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.NotNull(InventoryController.instance);
        Assert.True(PlayGames.SignedIn);
        Assert.Equal("0", IUMainMenu.instance.Get<Text>("coinsText").text);
        Assert.Empty(Host.Exceptions);
    }
}
