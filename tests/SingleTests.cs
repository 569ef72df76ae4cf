/*
 * Plays single-player matches through SingleScenes and checks combat, health, items, continues,
 * the game-over screen and resuming a match left through Home. Each test starts a match,
 * optionally equipping gear in the callback passed to Start. It then shoots or spawns enemy arrows
 * and delivers hits with Host.Trigger on a named body part, advancing frames or seconds so timers
 * and coroutines run. State is read through GameManager.instance and private fields with Get<T>,
 * and saved values through EncryptedPlayerPrefs. The Die helper, shared by the continue and
 * game-over tests, leaves the continue screen open.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using CodeStage.AntiCheat.ObscuredTypes;

public class SingleTests : GameTest
{
    /// <summary>
    /// Looked up on each use, so after a reload it returns the new match's GameManager.
    /// </summary>
    static GameManager GM { get { return GameManager.instance; } }
    /// <summary>
    /// The score field is an ObscuredInt and is returned here as a plain int through its
    /// conversion.
    /// </summary>
    static int Score { get { return GM.Get<ObscuredInt>("score"); } }

    /// <summary>
    /// The sprite names end in the equipped enum value, and a Flamed arrow turns on the fire
    /// animation on the bow's arrow.
    /// </summary>
    [Fact]
    public void MatchStartsWithTheEquippedGearAndFullHealth()
    {
        SingleScenes.Start(inv => { inv.SetCurrentBow(BowType.Bow3); inv.SetCurrentHelmet(HelmetType.Helmet2); inv.SetCurrentArrow(ArrowType.Flamed); });
        Assert.Equal("bowSprites3", GM.Bow.GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal("helmetSprites2", SingleScenes.Player.transform.Find("head/helmet").GetComponent<SpriteRenderer>().sprite.name);
        Assert.True(GM.Bow.transform.Find("Arrow/fireAnim").gameObject.activeSelf);
        Assert.Equal(100, SingleScenes.Health);
        Assert.Equal(100f, GM.Get<Slider>("playerHealthSlider").value);
        Assert.Single(SingleScenes.Enemies());
        Assert.Equal(EnemyType.Green, SingleScenes.Enemies()[0].Type);

        // Bow3 previews the shot; each frame's new preview takes the old lines' own materials with them.
        SingleScenes.Draw();
        // The preview line's material is taken before a frame passes. Afterwards a LineRenderer
        // still exists but that material tests false, Unity's report of a destroyed object, so old
        // materials are not left behind.
        Material preview = Object.FindObjectOfType<LineRenderer>().material;
        Host.RunFrames(1);
        Assert.True(Object.FindObjectOfType<LineRenderer>());
        Assert.False(preview);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void WithPressureOnAShotTakesTheFingersForce()
    {
        // Both FTOn and touch pressure support are turned on before the shot so that the finger's
        // pressure is used.
        SingleScenes.Start(inv => EncryptedPlayerPrefs.SetInt("FTOn", 1));
        Input.touchPressureSupported = true;
        // The finger drawing the bow presses at 2.5.
        Input.SetTouches(new Touch { position = SingleScenes.Screen(-5f, -0.5f), phase = TouchPhase.Moved, pressure = 2.5f });
        Rigidbody2D arrow = SingleScenes.Shoot().attachedRigidbody;
        Host.RunFrames(1);
        // A force of 25 (pressure 2.5 × 10) along the aim (2, 1)/√5, on the arrow's mass 0.05.
        Assert.Equal(25f * 2f / (float)System.Math.Sqrt(5) / 0.05f * Time.fixedDeltaTime, arrow.velocity.x, 3);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void AChukonuShotSendsTwoMoreArrowsOneFasterOneSlower()
    {
        SingleScenes.Start(inv => inv.SetCurrentBow(BowType.Chukonu));
        Collider2D first = SingleScenes.Shoot();
        Host.RunSeconds(0.5f);
        float main = first.attachedRigidbody.velocity.x;
        // Copies are told apart from the first arrow by isThrown and a different GameObject. After
        // 0.5 s there must be two, one faster and one slower along x.
        float[] copies = Object.FindObjectsOfType<ArrowMovement>().Where(a => a.isThrown && a.gameObject != first.gameObject)
            .Select(a => a.GetComponent<Rigidbody2D>().velocity.x).ToArray();
        Assert.Equal(2, copies.Length);
        Assert.Contains(copies, v => v > main);
        Assert.Contains(copies, v => v < main);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void AnArrowInAnEnemysHeadKillsItScoresAndTheNextWaveComes()
    {
        SingleScenes.Start();
        EnemyBehaviour enemy = SingleScenes.Enemies()[0];
        Collider2D arrow = SingleScenes.Shoot();
        Assert.True(arrow.GetComponent<ArrowMovement>().isThrown);
        // The arrow sticks by being parented to the head part. After 2.1 s the kill is counted:
        // score, kill label, total kills and best streak all become 1. Two frames later the enemy
        // is destroyed and one new green enemy stands.
        Host.Trigger(arrow, SingleScenes.Part(enemy.gameObject, "head"));
        Assert.Equal(enemy.transform.Find("head"), arrow.transform.parent);

        Host.RunSeconds(2.1f);
        Assert.Equal(1, Score);
        Assert.Equal("1", GM.Get<Text>("killCountText").text);
        Assert.Equal(1, EncryptedPlayerPrefs.GetInt("SingleTotalKills", 0));
        Assert.Equal(1, EncryptedPlayerPrefs.GetInt("SingleMaxKillStreak", 0));
        Host.RunFrames(2);
        Assert.False(enemy);
        EnemyBehaviour next = Assert.Single(SingleScenes.Enemies());
        Assert.Equal(EnemyType.Green, next.Type);
        Assert.Empty(Host.Exceptions);
    }

    /// <summary>
    /// Bogatyr starts at 200 health against the usual 100, and the slider maximum matches. Worked
    /// numbers with Mithril: a body hit takes 25, a lower-leg hit 34 (175 to 141) and a headshot
    /// 100 (141 to 41), with a second between hits.
    /// </summary>
    [Fact]
    public void EnemyArrowsOnHeadBodyAndLegTakeHealthWithTheCharacterAndItemModifiers()
    {
        SingleScenes.Start(inv => { inv.SetCurrentCharacter(CharacterType.Bogatyr); inv.SetCurrentItem(ItemType.Mithril); });
        GameObject player = SingleScenes.Player;
        Assert.Equal(200, SingleScenes.Health);
        Assert.Equal(200f, GM.Get<Slider>("playerHealthSlider").maxValue);

        Collider2D arrow = SingleScenes.EnemyArrow();
        Host.Trigger(arrow, SingleScenes.Part(player, "body1"));
        Assert.Equal(175, SingleScenes.Health);          // 50, halved by Mithril
        // A hit arrow is parented to the body part and made kinematic, so it stays where it
        // struck.
        Assert.Equal(player.transform.Find("body1"), arrow.transform.parent);
        Assert.True(arrow.GetComponent<Rigidbody2D>().isKinematic);

        Host.RunSeconds(1f);
        Host.Trigger(SingleScenes.EnemyArrow(), SingleScenes.Part(player, "legLowerRight"));
        Assert.Equal(141, SingleScenes.Health);
        Host.RunSeconds(1f);
        Host.Trigger(SingleScenes.EnemyArrow(), SingleScenes.Part(player, "head"));
        Assert.Equal(41, SingleScenes.Health);            // Bogatyr lives through a headshot
        Assert.False(GM.IsGameOver);
        Assert.True(player.transform.Find("headshotText").gameObject.activeSelf);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void ATouchOnTheRightHalfRaisesTheShieldForItsTimeThenItHides()
    {
        SingleScenes.Start();
        GameObject shield = GM.Shield, timer = GM.Get<GameObject>("shieldTimer");
        Collider2D arrow = SingleScenes.EnemyArrow();
        // A touch at x 4, on the right half of the screen, raises the shield and its timer.
        Input.SetTouches(new Touch { position = SingleScenes.Screen(4f, -2f), phase = TouchPhase.Began });
        Host.RunFrames(1);
        Assert.True(shield.activeSelf && timer.activeSelf && GM.IsNonPermeableShieldActive);
        // An arrow that hits the shield sticks to it and costs no health.
        Host.Trigger(arrow, shield.GetComponent<Collider2D>());
        Assert.Equal(shield.transform, arrow.transform.parent);
        Assert.Equal(100, SingleScenes.Health);

        // After 0.5 s the timer reads 0.7. After that further 0.7 s the shield and its timer hide
        // and the arrow stuck in the shield is destroyed. A second touch in the same wave raises
        // nothing.
        Host.RunSeconds(0.5f);
        Assert.Equal("0.7", timer.GetComponent<Text>().text);
        Input.SetTouches(new Touch { position = SingleScenes.Screen(4f, -2f), phase = TouchPhase.Ended });
        Host.RunFrames(1);
        Assert.False(GM.Get<Image>("shieldImage").gameObject.activeSelf);   // the one charge of the wave is spent

        Host.RunSeconds(0.7f);
        Assert.False(shield.activeSelf || timer.activeSelf || GM.IsNonPermeableShieldActive);
        Assert.False(arrow);
        Input.SetTouches(new Touch { position = SingleScenes.Screen(4f, -2f), phase = TouchPhase.Began });
        Host.RunFrames(1);
        Assert.False(shield.activeSelf);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void AShotPotionHealsToTheMaximumAndAShotCoinCaseAddsCoins()
    {
        // The body hit leaves 50 of 100. RunUntil waits up to 11 s for a HealthPotion, and
        // shooting it heals to 100 within 2 s and removes it. A CoinCase then appears the same
        // way, and shooting it adds 25 to the saved coins, the match label and CoinsEarned.
        SingleScenes.Start(inv => inv.SetCurrentItem(ItemType.MedicinalHerbs));   // a hurt player is given potions only
        Host.Trigger(SingleScenes.EnemyArrow(), SingleScenes.Part(SingleScenes.Player, "body1"));
        Assert.Equal(50, SingleScenes.Health);

        Assert.True(Host.RunUntil(() => GameObject.FindGameObjectWithTag("HealthPotion") != null, 11f));
        Host.Trigger(SingleScenes.Shoot(), GameObject.FindGameObjectWithTag("HealthPotion").GetComponent<Collider2D>());
        Host.RunSeconds(2f);
        Assert.Equal(100, SingleScenes.Health);
        Assert.Null(GameObject.FindGameObjectWithTag("HealthPotion"));

        Assert.True(Host.RunUntil(() => GameObject.FindGameObjectWithTag("CoinCase") != null, 11f));
        Host.Trigger(SingleScenes.Shoot(), GameObject.FindGameObjectWithTag("CoinCase").GetComponent<Collider2D>());
        Host.RunSeconds(0.8f);
        Assert.Equal(25, EncryptedPlayerPrefs.GetInt("CoinCount", 0));
        Assert.Equal("25", GM.Get<Text>("coinsText").text);
        Assert.Equal(25, GM.CoinsEarned);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void AJanissaryRegeneratesToTheMaximumAfterAHit()
    {
        SingleScenes.Start(inv => inv.SetCurrentCharacter(CharacterType.Janissary));
        // A lower-leg hit leaves the Janissary below 70; within 4 s health is back at 100 and the
        // regenerating flag is off again.
        Host.Trigger(SingleScenes.EnemyArrow(), SingleScenes.Part(SingleScenes.Player, "legLowerRight"));
        Assert.True(SingleScenes.Health < 70);
        Host.RunSeconds(4f);
        Assert.Equal(100, SingleScenes.Health);
        Assert.False(GM.Get<bool>("janissaryHealthRegenerating"));
    }

    // An enemy arrow in the head of a player without Bogatyr or the skull ends the match; the continue screen
    // comes 2 s later.
    static Collider2D Die()
    {
        // The continue screen gets 2.5 s to appear, a margin over its 2 s delay; the arrow is
        // returned so callers can check that it is cleaned up.
        Collider2D arrow = SingleScenes.EnemyArrow();
        Host.Trigger(arrow, SingleScenes.Part(SingleScenes.Player, "head"));
        Assert.True(GM.IsGameOver);
        Assert.True(Host.RunUntil(() => GM.ContinueScreen.activeSelf, 2.5f));
        return arrow;
    }

    /// <summary>
    /// Worked numbers: 300 coins pay the first continue at 250, leaving 50. The second costs 500,
    /// which 50 coins cannot cover, so the diamonds popup charges 2 diamonds (5 to 3) and coins
    /// stay 50. Two deaths end up in SingleTotalDeaths.
    /// </summary>
    [Fact]
    public void AtZeroHealthContinueCosts250CoinsThen500AndDiamondsPayWhenCoinsAreShort()
    {
        SingleScenes.Start(inv => { EncryptedPlayerPrefs.SetInt("CoinCount", 300); EncryptedPlayerPrefs.SetInt("DiamondCount", 5); });
        Transform head = SingleScenes.Player.transform.Find("head");
        // An arrow on the helmet collider knocks the helmet off without harm; after the continue a
        // new helmet is back on.
        Host.Trigger(SingleScenes.EnemyArrow(), head.Find("helmet").GetComponent<Collider2D>());
        Host.RunFrames(1);
        Assert.Null(head.Find("helmet"));                     // knocked off, no harm done
        Assert.Equal(100, SingleScenes.Health);
        Collider2D arrow = Die();
        Assert.False(SingleScenes.Player.activeSelf);
        Assert.Equal("250", GM.Get<Text>("continuePayCoinText").text);
        Assert.True(GM.Get<GameObject>("continueVideoAdButton").activeSelf);
        // Paying revives the player at full health within 3.1 s, and the arrow left in the head is
        // gone one frame later.
        UIMain.instance.ButtonContinueScreenPayCoin();
        Assert.Equal(50, EncryptedPlayerPrefs.GetInt("CoinCount", 0));
        Host.RunSeconds(3.1f);
        Assert.True(SingleScenes.Player.activeSelf && !GM.IsGameOver);
        Assert.Equal(100, SingleScenes.Health);
        Host.RunFrames(1);
        Assert.False(arrow);                                // the arrow stuck in the head is gone
        Assert.NotNull(head.Find("helmet"));                // and a new helmet is on

        Die();
        // On the second death the price is 500 and the video button is hidden.
        Assert.Equal("500", GM.Get<Text>("continuePayCoinText").text);
        Assert.False(GM.Get<GameObject>("continueVideoAdButton").activeSelf);
        UIMain.instance.ButtonContinueScreenPayCoin();
        GameObject popup = UIMain.instance.Get<GameObject>("diamonds4CoinsPopup");
        Assert.True(popup.activeSelf);
        Assert.Equal("2", popup.transform.Find("Button/Text").GetComponent<Text>().text);
        UIMain.instance.ButtonDiamond4CoinsPopupYes();
        Assert.Equal(3, EncryptedPlayerPrefs.GetInt("DiamondCount", 0));
        Assert.Equal(50, EncryptedPlayerPrefs.GetInt("CoinCount", 0));
        Host.RunSeconds(3.1f);
        Assert.True(SingleScenes.Player.activeSelf && !GM.IsGameOver);
        Assert.Equal(2, EncryptedPlayerPrefs.GetInt("SingleTotalDeaths", 0));
        Assert.Empty(Host.Exceptions);
    }

    /// <summary>
    /// A video watched to its end (Close(true)) revives the player. The second death then asks 500,
    /// so the video counted as the first continue.
    /// </summary>
    [Fact]
    public void AWatchedVideoContinuesAndCountsOneContinue()
    {
        SingleScenes.Start();
        AdNetwork.VideoReady = true;
        Die();
        UIMain.instance.ButtonContinueScreenVideoAd();
        Assert.Equal(1, AdNetwork.AdsShown);
        AdNetwork.Close(true);
        Host.RunSeconds(3.1f);
        Assert.True(SingleScenes.Player.activeSelf && !GM.IsGameOver);

        Die();
        Assert.Equal("500", GM.Get<Text>("continuePayCoinText").text);
        Assert.Empty(Host.Exceptions);
    }

    /// <summary>
    /// Close(false) ends the video early, so no continue is given and the game-over screen is
    /// showing after 3.1 s.
    /// </summary>
    [Fact]
    public void AVideoClosedBeforeItsEndEndsTheMatch()
    {
        SingleScenes.Start();
        AdNetwork.VideoReady = true;
        Die();
        UIMain.instance.ButtonContinueScreenVideoAd();
        AdNetwork.Close(false);
        Host.RunSeconds(3.1f);
        Assert.True(GM.GameoverScreen.activeSelf);
        Assert.True(GM.IsGameOver && !SingleScenes.Player.activeSelf);
    }

    /// <summary>
    /// Left untouched for 3.1 s, the continue screen gives way to game over. The time played is the
    /// whole seconds since the match start, shown as 00:00:seconds and saved to HoursPlayed as that
    /// count. Going Home afterwards must not add it again, and Highscore shows the saved best
    /// streak of 7.
    /// </summary>
    [Fact]
    public void WithoutAChoiceTheGameOverScreenShowsTheMatchAndItsTimeCountsOnce()
    {
        SingleScenes.Start();
        EncryptedPlayerPrefs.SetInt("SingleMaxKillStreak", 7);
        float start = Time.time;
        Die();
        Host.RunSeconds(3.1f);
        Assert.False(GM.ContinueScreen.activeSelf);
        Assert.True(GM.GameoverScreen.activeSelf);
        int seconds = (int)(Time.time - start);
        Assert.Equal("Total kills: 0", GM.Get<Text>("totalKillsText").text);
        Assert.Equal("Highscore: 7", GM.Get<Text>("highScoreText").text);
        Assert.Equal("Coins earned: 0", GM.Get<Text>("coinsEarnedText").text);
        Assert.Equal("Time played: 00:00:" + seconds.ToString("00"), GM.Get<Text>("timePlayedText").text);
        Assert.Equal(seconds, EncryptedPlayerPrefs.GetInt("HoursPlayed", 0));

        UIMain.instance.ButtonHome();
        Host.RunFrames(2);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.Equal(seconds, EncryptedPlayerPrefs.GetInt("HoursPlayed", 0));
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void AWatchedVideoDoublesTheCoinsOfTheMatch()
    {
        SingleScenes.Start();
        // The CoinCase is waited for at full health with the helmet on, and shooting it earns 25.
        // After the video, the saved and earned coins are both 50, doubled, and the game-over
        // screen is showing.
        Assert.True(Host.RunUntil(() => GameObject.FindGameObjectWithTag("CoinCase") != null, 11f));   // full health, helmet on
        Host.Trigger(SingleScenes.Shoot(), GameObject.FindGameObjectWithTag("CoinCase").GetComponent<Collider2D>());
        Host.RunSeconds(0.8f);
        Die();
        // X2CoinsScreenShow is called directly; its text names the 25 coins the match earned.
        GM.X2CoinsScreenShow();
        Assert.Equal("Watch a video to get 25 more coins!", GM.Get<Text>("x2CoinsText").text);
        AdNetwork.VideoReady = true;
        Host.RunFrames(1);
        UIMain.instance.ButtonX2CoinsScreenYes();
        AdNetwork.Close(true);
        Assert.Equal(50, EncryptedPlayerPrefs.GetInt("CoinCount", 0));
        Assert.True(GM.GameoverScreen.activeSelf);
        Assert.Equal("Coins earned: 50", GM.Get<Text>("coinsEarnedText").text);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void HomeDuringAMatchSavesItAndTheNextMatchResumesScoreHealthEnemiesAndArrowsInFlight()
    {
        SingleScenes.Start();
        // Score 1 from the kill and health 50 from the body hit are set up before leaving. A
        // second enemy arrow is still in flight when Pause sets timeScale to 0.
        Host.Trigger(SingleScenes.Shoot(), SingleScenes.Part(SingleScenes.Enemies()[0].gameObject, "head"));
        Host.RunSeconds(2.1f);
        Host.Trigger(SingleScenes.EnemyArrow(), SingleScenes.Part(SingleScenes.Player, "body1"));
        Host.RunSeconds(1f);
        Rigidbody2D flying = SingleScenes.EnemyArrow().GetComponent<Rigidbody2D>();
        EnemyBehaviour enemy = SingleScenes.Enemies()[0];
        int spawnPoint = enemy.SpawnPointIndex;

        UIMain.instance.ButtonPause();
        Assert.Equal(0f, Time.timeScale);
        // Position and velocity are taken while paused so they can be compared with the restored
        // arrow.
        Vector2 position = flying.transform.position, velocity = flying.velocity;
        UIMain.instance.ButtonPauseScreenHome();
        Host.RunFrames(1);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        // Home saves the match and sets StateReturn to 1. The next match clears it to 0 and
        // restores score, health and the enemy's spawn point, plus the arrow in flight: the only
        // non-kinematic enemy arrow, x within one decimal and velocity within 0.5.
        Assert.Equal(1, EncryptedPlayerPrefs.GetInt("StateReturn", 0));

        SingleScenes.Load();
        Assert.Equal(0, EncryptedPlayerPrefs.GetInt("StateReturn", 1));
        Assert.Equal(1, Score);
        Assert.Equal(50, SingleScenes.Health);
        Rigidbody2D restored = Assert.Single(GameObject.FindGameObjectsWithTag("EnemyArrow"), a => !a.GetComponent<Rigidbody2D>().isKinematic)
            .GetComponent<Rigidbody2D>();
        Assert.Equal(position.x, restored.transform.position.x, 1);
        Assert.True((velocity - restored.velocity).magnitude < 0.5f);
        Assert.Equal(spawnPoint, Assert.Single(SingleScenes.Enemies()).SpawnPointIndex);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void HomeAfterAKillInAWaveOfTwoGoesToTheMenuAndTheNextMatchResumesScoreAndHealth()
    {
        // A match left at score 21, as Home writes it: the waves hold two enemies from there.
        SingleScenes.Start(inv => { EncryptedPlayerPrefs.SetInt("StateReturn", 1); EncryptedPlayerPrefs.SetInt("StateScore", 21); });
        // From score 21 each wave holds two enemies. After one kill one enemy remains and the
        // score is 22; Home saves that with the health, and the next match restores both.
        Assert.Equal(2, SingleScenes.Enemies().Length);
        Host.Trigger(SingleScenes.Shoot(), SingleScenes.Part(SingleScenes.Enemies()[0].gameObject, "head"));
        Host.RunSeconds(2.1f);
        Assert.Single(SingleScenes.Enemies());
        int health = SingleScenes.Health;

        UIMain.instance.ButtonPause();
        UIMain.instance.ButtonPauseScreenHome();
        Host.RunFrames(1);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        SingleScenes.Load();
        Assert.Equal(22, Score);
        Assert.Equal(health, SingleScenes.Health);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void AnEnemyKilledTheFrameAfterItThrewMakesNoNewArrow()
    {
        SingleScenes.Start();
        EnemyBehaviour enemy = SingleScenes.Enemies()[0];
        Collider2D mine = SingleScenes.Shoot();
        GameObject thrown = enemy.Get<GameObject>("activeEnemyArrow");
        // The enemy's arrow is waited on until thrown and only then is the enemy killed. One frame
        // later no unthrown arrow belongs to that enemy, and 5 more seconds must pass without
        // exceptions.
        Host.RunUntil(() => thrown.GetComponent<EnemyArrowMovement>().isThrown, 5f);
        Host.Trigger(mine, SingleScenes.Part(enemy.gameObject, "head"));
        Host.RunFrames(1);
        Assert.DoesNotContain(Object.FindObjectsOfType<EnemyArrowMovement>(), a => a.EnemyGO == enemy.gameObject && !a.isThrown);
        Host.RunSeconds(5f);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void ABatBitesAndFliesBackAndAnArrowKillsItWithoutScoreInEndlessMode()
    {
        SingleScenes.Start();
        var bat = (GameObject)Object.Instantiate(Resources.Load("Single/Bat"));     // as GameManager.InstantiateBat
        // The bat's start position tells approach from retreat: after 0.5 s it is nearer the head,
        // a bite takes 50 health, and 0.2 s later it is nearer its start again.
        Vector3 start = bat.transform.position;
        Host.RunSeconds(0.5f);
        Assert.True(Vector3.Distance(bat.transform.position, SingleScenes.Player.transform.Find("head").position)
            < Vector3.Distance(start, SingleScenes.Player.transform.Find("head").position));
        Host.Trigger(bat.GetComponent<Collider2D>(), SingleScenes.Part(SingleScenes.Player, "head"));
        Assert.Equal(50, SingleScenes.Health);
        Vector3 bitten = bat.transform.position;
        Host.RunSeconds(0.2f);
        Assert.True(Vector3.Distance(bat.transform.position, start) < Vector3.Distance(bitten, start));   // flying back

        // A shot kills the bat within 1.1 s without adding to the score.
        Host.Trigger(SingleScenes.Shoot(), bat.GetComponent<Collider2D>());
        Host.RunSeconds(1.1f);
        Assert.False(bat);
        Assert.Equal(0, Score);
        Assert.Empty(Host.Exceptions);
    }

    /// <summary>
    /// Worked numbers for a Strong arrow: passing through body and leg leaves the enemy at 50. Each
    /// further leg hit takes 34, so 50 drops to 16 and then below zero, and the third arrow kills
    /// and scores 1.
    /// </summary>
    [Fact]
    public void APiercingArrowCountsOnceAndThreeLegHitsKillAnEnemy()
    {
        SingleScenes.Start(inv => inv.SetCurrentArrow(ArrowType.Strong));
        EnemyBehaviour enemy = SingleScenes.Enemies()[0];
        Collider2D arrow = SingleScenes.Shoot();
        Host.Trigger(arrow, SingleScenes.Part(enemy.gameObject, "body"));
        Assert.Null(arrow.transform.parent);                 // a Strong arrow goes through
        Host.Trigger(arrow, SingleScenes.Part(enemy.gameObject, "leg"));
        Assert.Equal(50f, enemy.Get<float>("health"));
        Host.Trigger(SingleScenes.Shoot(), SingleScenes.Part(enemy.gameObject, "leg"));
        Assert.Equal(16f, enemy.Get<float>("health"));
        Host.Trigger(SingleScenes.Shoot(), SingleScenes.Part(enemy.gameObject, "leg"));
        Host.RunSeconds(1.1f);
        Assert.Equal(1, Score);
        Assert.Empty(Host.Exceptions);
    }

    /// <summary>
    /// One Flamed leg hit leaves 40 to 55 health after 1 s; the burn goes on with no further hits
    /// until the enemy dies and scores within 4 s more.
    /// </summary>
    [Fact]
    public void AFlamedArrowBurnsAnEnemyToDeath()
    {
        SingleScenes.Start(inv => inv.SetCurrentArrow(ArrowType.Flamed));
        EnemyBehaviour enemy = SingleScenes.Enemies()[0];
        Host.Trigger(SingleScenes.Shoot(), SingleScenes.Part(enemy.gameObject, "leg"));
        Host.RunSeconds(1f);
        Assert.InRange(enemy.Get<float>("health"), 40f, 55f);
        Host.RunSeconds(4f);
        Assert.Equal(1, Score);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void EnemiesAimAtTheFeetFirstAndAtTheHeadOnceTheWaveIsOld()
    {
        SingleScenes.Start();
        EnemyBehaviour enemy = SingleScenes.Enemies()[0];
        // Waits for the enemy's current arrow to be thrown, then one more frame so its velocity is
        // set, and returns the x velocity.
        System.Func<float> nextShot = () =>
        {
            var a = enemy.Get<GameObject>("activeEnemyArrow").GetComponent<EnemyArrowMovement>();
            Host.RunUntil(() => a.isThrown, 5f);
            Host.RunFrames(1);
            return a.GetComponent<Rigidbody2D>().velocity.x;
        };
        float early = nextShot();
        // Waiting EnemyAccuracyTime2 ages the wave. The first shot flies at the foot speed of the
        // enemy's spawn point and the later one at the head speed, so their ratio must equal
        // FootShotSpeeds over HeadShotSpeeds at that index, to three decimals.
        Host.RunSeconds(GM.EnemyAccuracyTime2);
        float late = nextShot();
        Assert.Equal(GM.FootShotSpeeds[enemy.SpawnPointIndex] / GM.HeadShotSpeeds[enemy.SpawnPointIndex], early / late, 3);
    }
}
