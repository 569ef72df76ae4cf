/*
 * Registers and drives the single-player scene. Register's builder runs Prefabs, then Scene, then
 * the caller's extra, on every load. Start plays through the splash and main menu, lets the caller
 * adjust the inventory, then registers and loads the scene. Load runs frames until GameManager has
 * set up spawning and scheduled gifts. The static helpers then read GameManager's private fields
 * through Kit, press and drag the mouse in world units converted by Screen, and wait for enemy
 * arrows. The builders compose: Body, Part, Bow and Arrow build on Prefab, Kinematic and
 * Kit.Child.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>The SingleMain scene as Unity holds it: camera, canvas, GameManager, UIMain, the player with its
/// hit colliders, the scene bow, and the "Single/..." prefabs (enemies, arrows, bows, gifts, bat). Blank art.</summary>
public static class SingleScenes
{
    /// <summary>
    /// In Prefabs the index is cast to EnemyType, so path i gets type (EnemyType)i. Inserting a
    /// path shifts the type of every later one.
    /// </summary>
    static readonly string[] enemyPaths = { "JointEnemyGreenLastNew", "JointEnemyYellowLastNew", "JointEnemyRedLastNew",
        "JointEnemyJanissary", "JointEnemyBogatyr", "JointEnemyTemplar", "JointEnemyTemplarBoss", "JointEnemyTemplarBossBig" };

    /// <summary>Registers "SingleMain"; extra runs inside the scene
    /// build, after the rest (for example the campaign managers).</summary>
    public static void Register(Action extra = null)
    {
        // Unlike a builder that reuses prefabs made once, this one rebuilds the "Single/" prefabs
        // on every load of SingleMain.
        Host.RegisterScene("SingleMain", () =>
        {
            Prefabs();
            Scene();
            extra?.Invoke();
        });
    }

    /// <summary>Starts the game (splash, main menu), lets setup dress the inventory, then loads SingleMain and runs
    /// until its first wave is out.</summary>
    public static void Start(Action<InventoryController> setup = null, Action extra = null)
    {
        // StartGame returns on MainMenu, where InventoryController.instance is set, so setup
        // receives a live controller.
        Scenes.StartGame();
        setup?.Invoke(InventoryController.instance);
        Register(extra);
        Load();
    }

    /// <summary>Loads SingleMain and runs until GameManager has started (its first wave out, if any).</summary>
    public static void Load()
    {
        SceneManager.LoadScene("SingleMain");
        // Unity applies LoadScene at the next frame, so one frame runs before GameManager.instance
        // is read.
        Host.RunFrames(1);
        // Both conditions are required: the spawn indexes must be set and InstantiateGift must be
        // scheduled through Invoke. The wait is capped by the 10 passed to RunUntil.
        Host.RunUntil(() => GameManager.instance.AvailableSpawnIndexes != null && GameManager.instance.IsInvoking("InstantiateGift"), 10f);
        Host.RunFrames(1);
    }

    /// <summary>
    /// Reads GameManager's "player" field through Kit.Get, which throws ArgumentException if the
    /// field is renamed.
    /// </summary>
    public static GameObject Player { get { return GameManager.instance.Get<GameObject>("player"); } }
    public static Collider2D Part(GameObject body, string name) { return body.transform.Find(name).GetComponent<Collider2D>(); }
    /// <summary>
    /// FindObjectsOfType returns only active EnemyBehaviours.
    /// </summary>
    public static EnemyBehaviour[] Enemies() { return UnityEngine.Object.FindObjectsOfType<EnemyBehaviour>(); }
    public static int Health { get { return GameManager.instance.Get<int>("playerHealth"); } }

    /// <summary>Waits out the draw animation and pulls the ready arrow with the mouse on the left half, from (-4, 0)
    /// to (-5, -0.5), still held; returns the arrow.</summary>
    public static GameObject Draw()
    {
        // Waits 0.1 s longer than ArrowStartAnimTime so the draw animation has finished.
        Host.RunSeconds(GameManager.instance.ArrowStartAnimTime + 0.1f);
        // The arrow is captured before the pull, and Shoot returns the same object after the
        // release.
        GameObject arrow = GameManager.instance.ActiveArrow;
        // Press at world (-4, 0), then drag to (-5, -0.5) on the next frame: 1 unit left and 0.5
        // down, one frame per step.
        Input.SetMouse(Screen(-4f, 0f), true);
        Host.RunFrames(1);
        Input.SetMouse(Screen(-5f, -0.5f), true);
        Host.RunFrames(1);
        return arrow;
    }

    /// <summary>Draws the ready arrow and lets go; returns the thrown arrow.</summary>
    public static Collider2D Shoot()
    {
        GameObject arrow = Draw();
        // The button is released at the last drag point, so the release adds no movement.
        Input.SetMouse(Screen(-5f, -0.5f), false);
        Host.RunFrames(1);
        return arrow.GetComponent<Collider2D>();
    }

    /// <summary>Runs until an enemy has thrown its arrow; returns the arrow in flight.</summary>
    public static Collider2D EnemyArrow()
    {
        // An arrow counts only if isThrown is set and its Rigidbody2D is not kinematic.
        // FirstOrDefault gives null until such an arrow exists.
        Func<GameObject> flying = () => GameObject.FindGameObjectsWithTag("EnemyArrow")
            .FirstOrDefault(a => a.GetComponent<EnemyArrowMovement>().isThrown && !a.GetComponent<Rigidbody2D>().isKinematic);
        Host.RunUntil(() => flying() != null, 20f);
        // If no arrow is thrown within the wait, flying() is null here and GetComponent throws
        // NullReferenceException.
        return flying().GetComponent<Collider2D>();
    }

    /// <summary>
    /// Depends on the "MainCamera"-tagged camera that Scene creates. Before that, Camera.main is
    /// null.
    /// </summary>
    public static Vector3 Screen(float x, float y) { return Camera.main.WorldToScreenPoint(new Vector3(x, y, 0f)); }

    static void Scene()
    {
        var cam = new GameObject("Main Camera") { tag = "MainCamera" };
        cam.AddComponent<Camera>();
        new GameObject("Canvas") { tag = "Canvas" }.AddComponent<RectTransform>();

        // The path has no "Single/" prefix, so Body makes a plain scene object rather than a
        // registered prefab.
        GameObject player = Body("Player", "Player", null);
        player.transform.position = new Vector3(-6f, -2f, 0f);
        // These child names are the ones Part(body, name) and the game look up with Find.
        GameObject head = Part(player, "head", typeof(HeadScript));
        GameObject helmet = Part(head, "helmet", typeof(HelmetScript));
        helmet.tag = "Helmet";
        helmet.AddComponent<SpriteRenderer>();
        GameObject body = Part(player, "body1", typeof(BodyScript));
        body.AddComponent<SpriteRenderer>();
        Part(player, "legLowerRight", typeof(LegScript));
        // The headshot text and the six arm pieces exist but start inactive.
        Hidden(player, "headshotText", "upperArmRight", "lowerArmRight", "handRight", "upperArmLeft", "lowerArmLeft", "handLeft");

        var spawnPoints = new Transform[5];
        for (int i = 0; i < 5; i++)
        {
            spawnPoints[i] = new GameObject("spawnPoint" + i).transform;
            // x runs 3 to 7 and y alternates with i % 2: i = 0 gives (3, -2), i = 1 gives (4, -1),
            // i = 4 gives (7, -2).
            spawnPoints[i].position = new Vector3(3f + i, -2f + i % 2, 0f);
        }

        var gm = new GameObject("GameManager").AddComponent<GameManager>();
        var shield = new GameObject("shield") { tag = "Shield" };
        shield.AddComponent<CircleCollider2D>();
        var shieldTimer = new GameObject("shieldTimer");
        shieldTimer.AddComponent<Text>();
        shieldTimer.AddComponent<ShieldTimer>();
        var image2 = new GameObject("shieldImage2").AddComponent<Image>();
        // coinGainText is registered here in Scene, not in Prefabs, and is passed to GameManager
        // directly.
        var coinGain = Prefab("Single/coinGainText");
        coinGain.AddComponent<TextMesh>();
        // The explicit fields are set before Fill(20). Each speed array has five entries, rising
        // by 1.
        gm.Set("playerBow", Bow(new GameObject("PlayerBow"))).Set("playerHelmetSR", helmet.GetComponent<SpriteRenderer>())
            .Set("playerArmorSR", body.GetComponent<SpriteRenderer>()).Set("shield", shield).Set("shieldTimer", shieldTimer)
            .Set("spawnPoints", spawnPoints).Set("shieldImage2", image2).Set("coinGainTextPrefab", coinGain)
            .Set("headShotSpeeds", new[] { 26f, 27f, 28f, 29f, 30f }).Set("footShotSpeeds", new[] { 23f, 24f, 25f, 26f, 27f })
            .Fill(20);
        // These sliders are obtained only after Fill, so their maxValue is set afterward.
        gm.Get<Slider>("continueSlider").maxValue = 3f;
        gm.Get<Slider>("playerHealthSlider").maxValue = 200f;
        foreach (string f in new[] { "shield", "shieldTimer", "shieldWaitWarning", "continueScreen", "x2CoinsScreen", "gameoverScreen" })
            gm.Get<GameObject>(f).SetActive(false);
        // shieldImage2 is not in the list above, so it is hidden separately.
        image2.gameObject.SetActive(false);

        var ui = new GameObject("UIMain").AddComponent<UIMain>();
        var popup = new GameObject("diamonds4CoinsPopup");
        popup.Child("Button").Child("Text").AddComponent<Text>();
        // The popup is set before Fill so that it already holds its Button/Text child.
        ui.Set("diamonds4CoinsPopup", popup).Fill(20);
        foreach (string f in new[] { "iAPPanel", "diamonds4CoinsPopup", "pauseScreen", "homePressedScreen", "campBack2MapScreen",
            "campFigtAgainProgressLostScreen", "checkInternetPopup" })
            ui.Get<GameObject>(f).SetActive(false);
    }

    static void Prefabs()
    {
        // One blood prefab is shared by every player and enemy arrow.
        GameObject blood = Prefab("Single/blood");
        // Only this thrown-false arrow goes to the enemies. The state prefab differs only in
        // having isThrown true.
        GameObject enemyArrow = Arrow("Single/enemyArrow", "EnemyArrow", blood, false);
        Arrow("Single/enemyArrowStatePrefab", "EnemyArrow", blood, true);
        foreach (string path in new[] { "Single/arrowNormal", "Single/arrowFlamedFrame", "Single/arrowStrongFrame" })
            Arrow(path, "Arrow", blood, false);
        foreach (string path in new[] { "PlayerBow", "PlayerBow2", "PlayerBow3", "PlayerBow4", "PlayerBowShieldActive", "PlayerBowChukonu" })
            Bow(Prefab("Single/" + path));
        Prefab("Single/playerArrowStart").Child("arrow").AddComponent<SpriteRenderer>();

        Prefab("Single/potion", "HealthPotion").AddComponent<PolygonCollider2D>();
        foreach (string kind in new[] { "coinCase", "coinCaseBlue", "coinCaseRed" })
        {
            // The tag is the kind with its first letter capitalized: "coinCase" becomes "CoinCase"
            // and "coinCaseRed" becomes "CoinCaseRed".
            GameObject c = Prefab("Single/" + kind, char.ToUpper(kind[0]) + kind.Substring(1));
            c.Child("timer");
            c.AddComponent<SpriteRenderer>();
            c.AddComponent<PolygonCollider2D>();
        }
        GameObject gift = Prefab("Single/helmet", "HelmetPrefab");
        gift.Child("timer");
        gift.AddComponent<SpriteRenderer>();
        gift.AddComponent<PolygonCollider2D>();
        // Kinematic returns the Rigidbody2D, and .gameObject leads back to the gift for its
        // HelmetScript.
        Kinematic(gift).gameObject.AddComponent<HelmetScript>();

        GameObject bat = Prefab("Single/Bat", "Bat");
        bat.transform.position = new Vector3(6f, 3f, 0f);
        bat.AddComponent<CircleCollider2D>();
        Kinematic(bat);
        bat.AddComponent<BatBehaviour>();

        GameObject slider = Prefab("Single/enemyHealthSlider");
        slider.AddComponent<Slider>();
        // The same five enemy bow prefabs are handed to every enemy.
        var bows = new GameObject[5];
        for (int i = 0; i < 5; i++)
        {
            bows[i] = Prefab("Single/enemyBow" + i);
            Kinematic(bows[i]);
            bows[i].Child("string");
        }
        for (int i = 0; i < enemyPaths.Length; i++)
        {
            GameObject enemy = Body("Single/" + enemyPaths[i], "Enemy", null);
            GameObject head = Part(enemy, "head", typeof(HeadScript));
            Part(head, "helmet", typeof(HelmetScript)).tag = "Helmet";
            Part(enemy, "body", typeof(BodyScript));
            Part(enemy, "leg", typeof(LegScript));
            Hidden(enemy, "headshotText", "upperArm", "lowerArm", "hand", "upperArm (1)", "lowerArm (1)", "hand (1)");
            // Kinematic returns the body, so the tag goes on its platform2 object.
            Kinematic(enemy.Child("platform2")).tag = "Platform";
            GameObject bow = enemy.Child("bow");
            Kinematic(bow);
            enemy.AddComponent<EnemyBehaviour>().Set("type", (EnemyType)i).Set("enemyArrowPrefab", enemyArrow)
                .Set("enemyHealthSliderPrefab", slider).Set("enemyBow", bow).Set("enemyBowPrefabs", bows).Set("enemyHead", head);
        }
    }

    // A root object; under "Single/" it is registered as a prefab before anything is added to it.
    static GameObject Body(string path, string tag, Type script)
    {
        // Only "Single/" paths are registered as prefabs, and the tag is applied either way.
        GameObject go = path.StartsWith("Single/") ? Prefab(path, tag) : new GameObject(path) { tag = tag };
        if (script != null) go.AddComponent(script);
        return go;
    }

    static GameObject Prefab(string path, string tag = "Untagged")
    {
        // The name is the text after the last '/': "Single/enemyArrow" gives "enemyArrow". With no
        // '/', LastIndexOf gives -1 and the whole path is kept.
        var go = new GameObject(path.Substring(path.LastIndexOf('/') + 1)) { tag = tag };
        Host.RegisterPrefab(path, go);
        return go;
    }

    // A ragdoll part: a kinematic body, a collider and its hit script.
    static GameObject Part(GameObject parent, string name, Type script)
    {
        // Parts may nest, as the helmet does under the head.
        GameObject go = parent.Child(name);
        Kinematic(go);
        go.AddComponent<PolygonCollider2D>();
        go.AddComponent(script);
        return go;
    }

    static Rigidbody2D Kinematic(GameObject go)
    {
        var rb = go.AddComponent<Rigidbody2D>();
        rb.isKinematic = true;
        return rb;
    }

    /// <summary>
    /// Each name becomes a new child that starts inactive.
    /// </summary>
    static void Hidden(GameObject parent, params string[] names)
    {
        foreach (string n in names) parent.Child(n).SetActive(false);
    }

    /// <summary>
    /// Unlike the duel's bows, every bow here gets the right-arm children and an AudioSource on
    /// fireAnim.
    /// </summary>
    static GameObject Bow(GameObject bow)
    {
        bow.AddComponent<SpriteRenderer>();
        Kinematic(bow);
        GameObject arrow = bow.Child("Arrow");
        arrow.AddComponent<SpriteRenderer>();
        GameObject fire = arrow.Child("fireAnim");
        fire.AddComponent<AudioSource>();
        fire.SetActive(false);
        arrow.Child("strongAnim").SetActive(false);
        bow.Child("upperArmRight");
        bow.Child("lowerArmRight");
        bow.Child("handRight");
        return bow;
    }

    static GameObject Arrow(string path, string tag, GameObject blood, bool thrown)
    {
        GameObject arrow = Prefab(path, tag);
        // Every arrow prefab starts at (-5.5, -1) with mass 0.05.
        arrow.transform.position = new Vector3(-5.5f, -1f, 0f);
        arrow.AddComponent<SpriteRenderer>();
        arrow.AddComponent<AudioSource>();
        arrow.AddComponent<Rigidbody2D>().mass = 0.05f;
        arrow.AddComponent<PolygonCollider2D>();
        Transform tip = arrow.Child("tip").transform;
        // The tag picks the script: "Arrow" gets ArrowMovement with Fill(1), and any other tag
        // gets EnemyArrowMovement with isThrown from thrown.
        if (tag == "Arrow")
            arrow.AddComponent<ArrowMovement>().Set("bloodParticleSystem", blood).Set("tipOfArrow", tip).Fill(1);
        else
            arrow.AddComponent<EnemyArrowMovement>().Set("bloodParticleSystem", blood).Set("tipOfArrow", tip).Set("isThrown", thrown);
        return arrow;
    }
}
