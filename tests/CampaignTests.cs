/*
 * Plays the campaign end to end through the game's own scenes: it presses menu and map buttons,
 * runs frames on Host, and reads results back from the scene, the singletons and
 * EncryptedPlayerPrefs. Campaign and Level take a match from a registered map into a running
 * level, which counts as ready once GameManager has an InstantiateGift invoke pending. HeadShot
 * shoots the first listed enemy in the head. Prefs are written after Scenes.StartGame and before
 * the map scene loads, because the timers, coins and fogs asserted afterwards come from them. Each
 * test ends by asserting that Host recorded no exceptions.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class CampaignTests : GameTest
{
    static string Scene { get { return SceneManager.GetActiveScene().name; } }

    static GameObject Town(int n) { return GameObject.Find("Town" + n); }
    static GameManager GM { get { return GameManager.instance; } }
    /// <summary>
    /// Reads GameManager's value named "score" through Get as an ObscuredInt, which is returned
    /// here as a plain int.
    /// </summary>
    static int Score { get { return GM.Get<CodeStage.AntiCheat.ObscuredTypes.ObscuredInt>("score"); } }

    // From the map of the island, with the level the newest unlocked one unless another is given.
    static void Campaign(int island, int level, int unlocked = 0)
    {
        CampaignScenes.Register();
        SingleScenes.Register(CampaignScenes.Match);
        Scenes.StartGame();
        // The unlocked level must reach the chosen one, or the map refuses it (the first test
        // shows level 3 refused with 2 unlocked). A higher unlocked value turns the level into a
        // replay: Campaign(0, 1, 3) stores 3.
        EncryptedPlayerPrefs.SetInt("CampaignUnlockedLevel", System.Math.Max(level, unlocked));
        // Island 0 has its own map scene, CampaignMapA; every other island number loads
        // CampaignMap.
        SceneManager.LoadScene(island == 0 ? "CampaignMapA" : "CampaignMap");
        // Two frames let the loaded map start before Level reads its instance.
        Host.RunFrames(2);
        Level(island, level);
    }

    static void Level(int island, int level)
    {
        if (island == 0) UICampaignMapA.instance.ButtonLevel(level); else UICampaignMap.instance.ButtonLevel(level);
        Host.RunFrames(2);
        // Waits at most 10 for the pending InstantiateGift invoke, then one more frame.
        Host.RunUntil(() => GM.IsInvoking("InstantiateGift"), 10f);
        Host.RunFrames(1);
    }

    /// <summary>
    /// Always aims at the first entry of SingleScenes.Enemies(), so repeated calls hit whichever
    /// enemy is listed first at that moment.
    /// </summary>
    static void HeadShot() { Host.Trigger(SingleScenes.Shoot(), SingleScenes.Part(SingleScenes.Enemies()[0].gameObject, "head")); }

    [Fact]
    public void IslandSelectOpensTheMapsAndOnlyAnUnlockedLevelStartsTheCampaignMatch()
    {
        Scenes.RegisterMainMenu();
        CampaignScenes.Register();
        Scenes.StartGame();
        // Two levels unlocked: level 3 below is refused and level 2 starts.
        EncryptedPlayerPrefs.SetInt("CampaignUnlockedLevel", 2);

        IUMainMenu.instance.ButtonCampaign();
        Host.RunFrames(2);
        // Island B opens CampaignMap; after Back, island A opens CampaignMapA.
        Object.FindObjectOfType<UICampaignIsland>().ButtonIslandB();
        Host.RunFrames(2);
        Assert.Equal("CampaignMap", Scene);
        UICampaignMap.instance.ButtonBack();
        Host.RunFrames(2);
        Object.FindObjectOfType<UICampaignIsland>().ButtonIslandA();
        Host.RunFrames(2);
        Assert.Equal("CampaignMapA", Scene);

        // Level 3 lies past the unlocked 2, so the scene stays on the map and campaign mode stays
        // off.
        UICampaignMapA.instance.ButtonLevel(3);
        Host.RunFrames(2);
        Assert.Equal("CampaignMapA", Scene);
        Assert.False(InventoryController.instance.CampaignMode);

        // Level 2 is unlocked, so SingleMain loads with campaign mode on, island 0 and level 2,
        // and the inventory holds island A's dragon level list.
        UICampaignMapA.instance.ButtonLevel(2);
        Host.RunFrames(2);
        Assert.Equal("SingleMain", Scene);
        Assert.True(InventoryController.instance.CampaignMode);
        Assert.Equal(0, InventoryController.instance.CampaignIslandNo);
        Assert.Equal(2, InventoryController.instance.CampaignLevel);
        Assert.Equal(CampaignAManager.DragonLevels, InventoryController.instance.DragonLevels);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void TownTimersPayTheirCoinsOnceTheirIntervalHasPassedAndTheMarkerBobsOverTheNextTown()
    {
        CampaignScenes.Register(towns: 4);
        Scenes.StartGame();
        // 21601 seconds is one second past the 6-hour interval (21600), so town 1 is due. Town 2's
        // 3600 seconds leave 5 hours, asserted below as "04:59:5".
        EncryptedPlayerPrefs.SetString("Campaign_A_Town1StartTime", CampaignScenes.Ago(21601));
        EncryptedPlayerPrefs.SetString("Campaign_A_Town2StartTime", CampaignScenes.Ago(3600));
        // Town 3 collects by itself: two intervals passed while the game was closed, 100 coins each.
        EncryptedPlayerPrefs.SetString("Campaign_A_Town3StartTime", CampaignScenes.Ago(2 * 21600 + 100));
        EncryptedPlayerPrefs.SetInt("Campaign_A_AutoCollectLevel3", 1);
        // Town 4 too, but its interval is 12 hours: two of them passed.
        EncryptedPlayerPrefs.SetString("Campaign_A_Town4StartTime", CampaignScenes.Ago(2 * 43200 + 100));
        EncryptedPlayerPrefs.SetFloat("Campaign_A_Town4TimeInterval", 43200);
        EncryptedPlayerPrefs.SetInt("Campaign_A_AutoCollectLevel4", 1);
        EncryptedPlayerPrefs.SetInt("CampaignUnlockedLevel", 2);

        SceneManager.LoadScene("CampaignMapA");
        Host.RunFrames(3);
        // 400 coins: 200 from town 3 and 200 from town 4, whose two intervals also pay 100 each.
        Assert.Equal(400, EncryptedPlayerPrefs.GetInt("CoinCount", 0));
        // Town 4 is 100 s into its third 12-hour interval, leaving 43100 s, which is 11:58:20.
        // Town 3 has likewise 21500 s, which is 05:58:20, left.
        Assert.StartsWith("11:58:", Town(4).transform.Find("Timer").GetComponent<Text>().text);
        Assert.StartsWith("05:58:", Town(3).transform.Find("Timer").GetComponent<Text>().text);

        // Town 1's popup shows its coins; town 2 is still counting down.
        Transform popup = Town(1).transform.Find("CoinPopup");
        Assert.True(popup.gameObject.activeSelf);
        Assert.False(Town(1).transform.Find("Slider").gameObject.activeSelf);
        int coins = int.Parse(popup.Find("CoinText").GetComponent<Text>().text);
        // The popup's amount varies, so any of the three values is accepted and reused below.
        Assert.Contains(coins, new[] { 50, 100, 200 });
        Assert.False(Town(2).transform.Find("CoinPopup").gameObject.activeSelf);
        Assert.StartsWith("04:59:5", Town(2).transform.Find("Timer").GetComponent<Text>().text);

        // Collecting adds the shown coins, hides the popup and restarts town 1's 6-hour timer, so
        // its slider reads nearly full again.
        UICampaignMapA.instance.ButtonTownCollect(1);
        Host.RunFrames(1);
        Assert.Equal(400 + coins, EncryptedPlayerPrefs.GetInt("CoinCount", 0));
        Assert.False(popup.gameObject.activeSelf);
        Assert.StartsWith("05:59:5", Town(1).transform.Find("Timer").GetComponent<Text>().text);
        Assert.True(Town(1).transform.Find("Slider").GetComponent<Slider>().value > 99f);

        // The marker sits over level 2's town and bobs 60 down and back.
        Transform marker = GameObject.Find("NextTown").transform;
        // 200 is the x of level 2's town, the newest unlocked level.
        Assert.Equal(200f, marker.position.x);
        // After 0.85 s the bob is at its low point, -60 to one decimal. 0.6 s later it has nearly
        // returned to 0.
        Host.RunSeconds(0.85f);
        Assert.Equal(-60f, marker.position.y, 1);
        Host.RunSeconds(0.6f);
        Assert.True(marker.position.y > -6f);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void AFogOpensOnceItsWaitIsOver()
    {
        CampaignScenes.Register();
        Scenes.StartGame();
        // Fog 1 waits 2 hours, fog 2 four.
        EncryptedPlayerPrefs.SetString("CampaignFogUnlock1StartTime", CampaignScenes.Ago(7201));
        EncryptedPlayerPrefs.SetString("CampaignFogUnlock2StartTime", CampaignScenes.Ago(7201));

        SceneManager.LoadScene("CampaignMap");
        Host.RunFrames(3);
        // GameObject.Find sees no active Fog1, so fog 1 has opened.
        Assert.False(GameObject.Find("Fog1") != null);
        GameObject fog2 = GameObject.Find("Fog2");
        Assert.True(fog2.activeSelf);
        Assert.StartsWith("01:59:5", fog2.transform.Find("Timer").GetComponent<Text>().text);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void KillsMoveTheProgressSliderAndTheTargetBringsTheVictoryScreensAndTheNextLevel()
    {
        Campaign(0, 1);
        Slider progress = CampaignAManager.instance.Get<Slider>("progressSlider");
        Assert.True(progress.gameObject.activeSelf);
        // The other manager's slider stays hidden on island A.
        Assert.False(CampaignManager.instance.Get<Slider>("progressSlider").gameObject.activeSelf);
        // Three kills finish level 1.
        Assert.Equal(3f, progress.maxValue);

        // A bat on island A is a whole kill too (GameManager counts bats on CampaignManager, also in the scene).
        GM.InstantiateCampaignEnemy("bat");
        Host.Trigger(SingleScenes.Shoot(), GameObject.FindGameObjectWithTag("Bat").GetComponent<Collider2D>());
        // The bat kill is counted after 1.1 s. A head shot's kill is counted after 2.1 s.
        Host.RunSeconds(1.1f);
        Assert.Equal(1f, progress.value);
        HeadShot();
        Host.RunSeconds(2.1f);
        Assert.Equal(2f, progress.value);
        HeadShot();
        Host.RunSeconds(1.1f);
        Assert.Equal(3f, progress.value);
        // The third kill fills the slider, opens the double-coins offer and ends the game. Two
        // more seconds clear the remaining enemies.
        GameObject x2Screen = CampaignAManager.instance.Get<GameObject>("victoryX2CoinsScreen");
        Assert.True(x2Screen.activeSelf);
        Assert.True(GM.IsGameOver);
        Host.RunSeconds(2f);
        Assert.Empty(SingleScenes.Enemies());

        // Declining the offer shows the plain victory screen and unlocks level 2.
        // StateCampaignLevel reads as its default -1, so no mid-level save remains.
        UIMain.instance.ButtonCampVictoryX2CoinsScreenNo();
        Assert.False(x2Screen.activeSelf);
        Assert.True(CampaignAManager.instance.Get<GameObject>("victoryScreen").activeSelf);
        Assert.Equal(2, EncryptedPlayerPrefs.GetInt("CampaignUnlockedLevel", 1));
        Assert.Equal(-1, EncryptedPlayerPrefs.GetInt("StateCampaignLevel", -1));

        UIMain.instance.ButtonVictoryScreenBack2Map();
        Host.RunFrames(2);
        Assert.Equal("CampaignMapA", Scene);
        // Back on the map, town 1 of the passed level is shown with a fresh 6-hour timer.
        Assert.True(Town(1).activeSelf);
        Assert.StartsWith("05:59:5", Town(1).transform.Find("Timer").GetComponent<Text>().text);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void OnADragonLevelNeckHitsKillTheDragonAndKillEnemyCountsIt()
    {
        // Island B, level 30, which is one of the dragon levels.
        Campaign(1, 30);
        Assert.Contains(30, InventoryController.instance.DragonLevels);
        DragonBehaviour dragon = Object.FindObjectOfType<DragonBehaviour>();
        Collider2D neck = dragon.transform.Find("neck").GetComponent<Collider2D>();

        // A hit in the middle of stage B ends that cycle: after the reaction only the new one runs.
        DragonBones.Animation anim = Object.FindObjectOfType<DragonBones.UnityArmatureComponent>().animation;
        // Stretching A-B and B to 3 s leaves time to hit the dragon while B plays. Shrinking A-C
        // and C to 0.1 s lets the 2-second wait below cover them.
        anim.animations["A-B"].duration = anim.animations["B"].duration = 3f;
        anim.animations["A-C"].duration = anim.animations["C"].duration = 0.1f;
        Assert.True(Host.RunUntil(() => anim.lastAnimationName == "B", 2f));
        Host.Trigger(SingleScenes.Shoot(), neck);
        Host.RunSeconds(2f);
        Assert.Equal("A-B", anim.lastAnimationName);

        // Two more neck hits, three in all, leave the dragon dying.
        for (int i = 0; i < 2; i++)
            Host.Trigger(SingleScenes.Shoot(), neck);
        Host.RunFrames(1);
        Assert.True(dragon.dying);
        Host.RunSeconds(1.1f);
        // One dragon kill scores 1, adds 1 to the total kills and fills island B's slider to 1,
        // which is enough for the victory offer.
        Assert.Equal(1, Score);
        Assert.Equal(1, EncryptedPlayerPrefs.GetInt("SingleTotalKills", 0));
        Assert.Equal(1f, CampaignManager.instance.Get<Slider>("progressSlider").value);
        Assert.True(CampaignManager.instance.Get<GameObject>("victoryX2CoinsScreen").activeSelf);
        Host.RunSeconds(2f);
        // A destroyed Unity Object converts to false, so this checks that the dragon object is
        // gone.
        Assert.False(dragon);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void BackToTheMapMidLevelSavesTheCampaignAndTheLevelResumesIt()
    {
        Campaign(0, 2);
        // The wave's second enemy is killed: the first, left standing, is saved first.
        Host.Trigger(SingleScenes.Shoot(), SingleScenes.Part(SingleScenes.Enemies()[1].gameObject, "head"));
        // An enemy arrow in the player's body lowers health below 100; that value must come back
        // on resume.
        Host.Trigger(SingleScenes.EnemyArrow(), SingleScenes.Part(SingleScenes.Player, "body1"));
        int health = SingleScenes.Health;
        Assert.True(health < 100);
        Host.RunSeconds(2f);
        Assert.Equal(1, Score);
        // The surviving enemy's spawn point is kept to compare after the level resumes.
        int spi = SingleScenes.Enemies()[0].SpawnPointIndex;

        // No on the prompt opened from the pause screen leaves the match paused.
        UIMain.instance.ButtonPause();
        UIMain.instance.ButtonPauseScreenHome();
        UIMain.instance.ButtonCampBack2MapNo();
        // Time scale 0 means the match is still paused after No.
        Assert.Equal(0f, Time.timeScale);

        // Home again reopens the back-to-map prompt. Yes saves level 2 as StateCampaignLevel and
        // returns to CampaignMapA.
        UIMain.instance.ButtonPauseScreenHome();
        Assert.True(UIMain.instance.CampBack2MapScreen.activeSelf);
        UIMain.instance.ButtonCampBack2MapYes();
        Host.RunFrames(2);
        Assert.Equal("CampaignMapA", Scene);
        Assert.Equal(2, EncryptedPlayerPrefs.GetInt("StateCampaignLevel", -1));

        // Starting level 2 again restores the saved score, health, slider value and enemies, the
        // first at its old spawn point.
        Level(0, 2);
        Assert.Equal(1, Score);
        Assert.Equal(health, SingleScenes.Health);
        Assert.Equal(1f, CampaignAManager.instance.Get<Slider>("progressSlider").value);
        Assert.Equal(2, SingleScenes.Enemies().Length);
        Assert.Equal(spi, SingleScenes.Enemies()[0].SpawnPointIndex);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void ReplayingAPassedLevelOffersNoSaveAndAWatchedVideoDoublesItsCoinsLeavingTheUnlockedLevel()
    {
        // Level 1 with 3 unlocked is a replay. Home then offers the progress-lost prompt instead
        // of saving, and No resumes at time scale 1.
        Campaign(0, 1, 3);
        UIMain.instance.ButtonPauseScreenHome();
        Assert.True(UIMain.instance.CampFigtAgainProgressLostScreen.activeSelf);
        Assert.False(UIMain.instance.CampBack2MapScreen.activeSelf);
        UIMain.instance.ButtonCampFightAgainProgressLostNo();
        Assert.Equal(1f, Time.timeScale);

        // The count starts at 100, and 200 is expected once the doubled reward is in.
        GM.CoinAdd(100);
        for (int kill = 0; kill < 3; kill++)
        {
            HeadShot();
            Host.RunSeconds(2.1f);
        }
        Assert.True(CampaignAManager.instance.Get<GameObject>("victoryX2CoinsScreen").activeSelf);
        // The video is marked ready a frame before Yes is pressed, and Close(true) reports it as
        // watched.
        AdNetwork.VideoReady = true;
        Host.RunFrames(1);
        UIMain.instance.ButtonCampVictoryX2CoinsScreenYes();
        AdNetwork.Close(true);
        Assert.Equal(200, EncryptedPlayerPrefs.GetInt("CoinCount", 0));
        Assert.True(CampaignAManager.instance.Get<GameObject>("victoryScreen").activeSelf);
        // The unlocked level stays 3; replaying level 1 does not lower it.
        Assert.Equal(3, EncryptedPlayerPrefs.GetInt("CampaignUnlockedLevel", 1));
        Assert.Empty(Host.Exceptions);
    }
}
