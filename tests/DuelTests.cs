/*
 * Plays the online duel through the real lobby and duel scenes, with Photon, input and physics
 * triggers driven by Host. ToLobby presses the multiplayer button from the main menu. StartBotDuel
 * then waits out DuelScenes.BotWait, after which the lobby, with no second player, moves to
 * MultiMain and the bot takes the field. ThrownBotArrow polls for a bot arrow in free flight,
 * Shoot makes the player's drag-and-release throw through Mouse, and Hit fires a trigger between
 * an arrow's collider and a body part. Duel values are read and written by name through Get and
 * Set.
 */
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class DuelTests : GameTest
{
    static MultiGameContPhoton Duel { get { return MultiGameContPhoton.instance; } }
    static string Scene { get { return SceneManager.GetActiveScene().name; } }

    static void ToLobby()
    {
        DuelScenes.Register();
        Scenes.RegisterMainMenu();
        Scenes.StartGame();
        IUMainMenu.instance.ButtonMultiGame();
        Host.RunFrames(5);
    }

    // From the main menu to the duel against a bot with plain gear, once the bot stands on the field.
    static void StartBotDuel()
    {
        ToLobby();
        Assert.True(Host.RunUntil(() => Scene == "MultiMain", DuelScenes.BotWait + 1f));
        // Five zero items, set in MultiMain before the bot is waited for.
        InventoryController.instance.MultiBotItems = new int[5];
        Assert.True(Host.RunUntil(() => BotController.instance != null && Duel.Get<GameObject>("enemy").activeSelf, 4f));
    }

    static BotArrowMovement ThrownBotArrow()
    {
        BotArrowMovement arrow = null;
        // A bot arrow is in flight once it is thrown and its body is no longer kinematic. The
        // predicate stores the match in arrow so that it can be returned.
        Assert.True(Host.RunUntil(() => (arrow = Object.FindObjectsOfType<BotArrowMovement>().FirstOrDefault(a => a.isThrown && !a.GetComponent<Rigidbody2D>().isKinematic)) != null, 4f));
        return arrow;
    }

    static void Mouse(float x, float y, bool held)
    {
        // The world point becomes a screen point for Input.SetMouse. Two frames let the press,
        // drag or release be read.
        Input.SetMouse(Camera.main.WorldToScreenPoint(new Vector3(x, y, 0f)), held);
        Host.RunFrames(2);
    }

    // The player drags back and down from (-2, 0) and lets go: the arrow flies up and right.
    static ArrowMovementPhoton Shoot()
    {
        Host.RunUntil(() => !Duel.IsGamePaused, 5f);
        // After the pause ends, 1.1 s more pass before the drag starts.
        Host.RunSeconds(1.1f);
        var arrow = Duel.Get<GameObject>("activeArrow").GetComponent<ArrowMovementPhoton>();
        // Press at (-2, 0), pull to (-3, -0.5) and release there. Pulling down and left sends the
        // arrow up and right.
        Mouse(-2f, 0f, true);
        Mouse(-3f, -0.5f, true);
        Mouse(-3f, -0.5f, false);
        Vector2 velocity = arrow.GetComponent<Rigidbody2D>().velocity;
        Assert.True(arrow.isThrown && velocity.x > 0f && velocity.y > 0f);
        // After the throw the bow is empty and idle, so the serializer sends 0.
        Assert.Equal(0, Duel.BowState);
        Assert.Same(Duel.Get<Sprite>("emptyBow"), Duel.Get<GameObject>("playerBow").GetComponent<SpriteRenderer>().sprite);
        return arrow;
    }

    static void Hit(Component arrow, GameObject part)
    {
        Host.Trigger(arrow.GetComponent<Collider2D>(), part.GetComponent<Collider2D>());
    }

    [Fact]
    public void LobbyWithNoSecondPlayerStartsTheDuelAgainstTheBot()
    {
        ToLobby();
        // Half a second before BotWait ends, the player still waits in the lobby inside a room.
        Host.RunSeconds(DuelScenes.BotWait - 0.5f);
        Assert.Equal("Lobby", Scene);
        Assert.True(PhotonNetwork.inRoom);

        Assert.True(Host.RunUntil(() => Scene == "MultiMain", 1f));
        InventoryController inventory = InventoryController.instance;
        Assert.True(inventory.MultiPlayWithBot);
        Assert.Equal("Robin", inventory.MultiEnemyName);
        int[] items = inventory.MultiBotItems;
        // While MultiMain loads, the room is closed and Photon's message queue is held. It runs
        // again 3.2 s later.
        Assert.False(PhotonNetwork.room.IsOpen);
        Assert.False(PhotonNetwork.isMessageQueueRunning);

        Host.RunSeconds(3.2f);
        Assert.True(PhotonNetwork.isMessageQueueRunning);
        Assert.Equal("Robin", Duel.Get<Text>("enemyNameText").text);
        // Item 0 of the bot's gear sets its bow and item 3 its arrow.
        Assert.Equal((BowType)items[0], Duel.EnemyBowType);
        Assert.Equal((ArrowType)items[3], Duel.EnemyArrowType);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void BackInTheLobbyLeavesTheRoomForTheMainMenu()
    {
        ToLobby();
        Assert.True(PhotonNetwork.inRoom);
        Object.FindObjectOfType<UILobby>().ButtonBack();
        // Waiting past BotWait shows that no bot duel starts once the room is left.
        Host.RunSeconds(DuelScenes.BotWait + 1f);
        Assert.Equal("MainMenu", Scene);
        Assert.False(PhotonNetwork.inRoom);
    }

    [Fact]
    public void CountdownEndsThenTheBotAimsAndFiresAtThePlayersHead()
    {
        ToLobby();
        Host.RunUntil(() => Scene == "MultiMain", DuelScenes.BotWait + 1f);
        Text count = Duel.Get<Text>("countDownText");
        Host.RunSeconds(0.5f);
        // The countdown shows "3" at 0.5 s and "1" at 2.5 s.
        Assert.Equal("3", count.text);
        Host.RunSeconds(2f);
        Assert.Equal("1", count.text);

        BotArrowMovement arrow = ThrownBotArrow();
        Vector3 head = Duel.PlayerHead.transform.position;
        // When the bot's arrow reaches the head's x, its y must be within 2 of the head.
        Host.RunUntil(() => arrow.transform.position.x <= head.x, 2f);
        Assert.InRange(arrow.transform.position.y, head.y - 2f, head.y + 2f);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void HeadShotsKillAndScore_BodyAndLegCountOncePerArrow()
    {
        StartBotDuel();
        GameObject head = Duel.PlayerHead;
        BotArrowMovement botArrow = ThrownBotArrow();
        Hit(botArrow, head);
        // A hit stops the arrow and parents it to the part it struck.
        Assert.True(botArrow.GetComponent<Rigidbody2D>().isKinematic);
        Assert.Same(head.transform, botArrow.transform.parent);
        Host.RunSeconds(2.1f);
        Assert.Equal("1", Duel.Get<Text>("enemyScoreText").text);
        Assert.Equal(1, EncryptedPlayerPrefs.GetInt("MultiTotalDeaths", 0));
        // After 2.1 s the player is replaced, so the old head is no longer Duel.PlayerHead.
        Assert.NotSame(head, Duel.PlayerHead);

        ArrowMovementPhoton arrow = Shoot();
        Hit(arrow, Duel.EnemyHead);
        Host.RunSeconds(2.1f);
        Assert.Equal("1", Duel.Get<Text>("playerScoreText").text);
        Assert.Equal(1, EncryptedPlayerPrefs.GetInt("MultiTotalKills", 0));

        // Leg -34, then a second arrow in the body -50, a third kills.
        GameObject player = Duel.Get<GameObject>("player");
        Hit(ThrownBotArrow(), player.transform.Find("legLowerRight").gameObject);
        Hit(ThrownBotArrow(), player.transform.Find("body1").gameObject);
        // 100 - 34 - 50 = 16 health left.
        Assert.Equal(16, Duel.Get<int>("playerHealth"));
        Hit(ThrownBotArrow(), player.transform.Find("body1").gameObject);
        Host.RunSeconds(2.1f);
        Assert.Equal("2", Duel.Get<Text>("enemyScoreText").text);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void TenthKillPays300CoinsAndTheBotsRematchReloadsTheDuel()
    {
        StartBotDuel();
        // Nine kills already, so the next one is the tenth.
        Duel.Set("playerScore", (ObscuredInt)9);
        int coins = EncryptedPlayerPrefs.GetInt("CoinCount", 0);
        Hit(Shoot(), Duel.EnemyHead);
        Host.RunSeconds(2.1f);
        Assert.True(Duel.Get<GameObject>("gameOverScreen").activeSelf);
        Assert.Equal(LocalizationManager.Instance.GetText("YOU_WIN"), Duel.Get<Text>("gameOverText").text);
        Assert.Equal(LocalizationManager.Instance.GetText("YOU_EARNED_COINS") + " 300", Duel.Get<Text>("coinEarnedText").text);
        Assert.Equal(coins + 300, EncryptedPlayerPrefs.GetInt("CoinCount", 0));

        MultiGameContPhoton first = Duel;
        Random.InitState(3); // the bot says yes
        Duel.ButtonRematchTick();
        // The reload creates a new duel instance, so waiting for a different instance detects it.
        Assert.True(Host.RunUntil(() => Duel != first, 5f));
        Assert.Equal("MultiMain", Scene);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void LeavingTheDuelGoesBackToTheLobby()
    {
        StartBotDuel();
        // Escape opens the leave prompt; Yes returns to the lobby.
        Input.PressKey(KeyCode.Escape);
        Host.RunFrames(1);
        Assert.True(Duel.Get<GameObject>("sureLeaveScreen").activeSelf);
        Duel.ButtonSureLeaveScreenYes();
        Assert.True(Host.RunUntil(() => Scene == "Lobby", 3f));
        Assert.True(EncryptedPlayerPrefs.GetInt("HoursPlayed", 0) >= 3);
        Host.RunFrames(5);
        // Back in the lobby, the player is in a room again.
        Assert.True(PhotonNetwork.inRoom);
        Assert.Empty(Host.Exceptions);
    }

    // The opponent's copy of an arrow flies mirrored, to the left: it turns to face its flight.
    [Fact]
    public void AnArrowFlyingLeftFacesItsFlight()
    {
        // A bare object with a body and ArrowRotationMM, outside any scene.
        var arrow = new GameObject("arrow");
        Rigidbody2D body = arrow.AddComponent<Rigidbody2D>();
        arrow.AddComponent<ArrowRotationMM>();
        body.velocity = new Vector2(-10f, 2f);
        Host.RunFrames(2);
        // Within 1 degree, the arrow's right axis points along its velocity.
        Assert.InRange(Vector3.Angle(arrow.transform.right, body.velocity), 0f, 1f);
    }
}

