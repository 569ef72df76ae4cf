/*
 * Registers the duel's "Lobby" and "MultiMain" scenes. Register builds every prefab once, up
 * front, and the MultiMain builder captures them, so each load of that scene reuses the same
 * prefab objects and only instantiates the player and enemy from them. Prefab names and tags each
 * object and registers it under its name. Arrow, Bow and Body build on Prefab, and Body adds its
 * ragdoll pieces through Part and the body's own bow through Bow. Register has to run before
 * either scene is loaded.
 */
using System.Linq;
using UnityEngine;

/// <summary>The duel's scenes as Unity holds them, blank art: "Lobby" (UILobby, a short wait for the bot) and
/// "MultiMain" (MultiGameContPhoton with the player and the inactive enemy, bow stages, networked arrows in
/// Resources, the serializer, the bot controller and the draw effect as prefabs).</summary>
public static class DuelScenes
{
    /// <summary>
    /// UILobby's botWaitTime is set from this constant, so a test can step the lobby by the same
    /// value.
    /// </summary>
    public const float BotWait = 5f;

    public static void Register()
    {
        // botNames has a single entry, so the lobby's bot name list holds only "Robin".
        Host.RegisterScene("Lobby", () => new GameObject("Lobby").AddComponent<UILobby>().Set("botWaitTime", BotWait).Set("botNames", new[] { "Robin" }));

        // The code from here to the RegisterScene call runs once per Register, outside the scene
        // builder.
        var serializer = Prefab("MultiSerializer", "Untagged");
        serializer.AddComponent<PhotonView>();
        serializer.AddComponent<MultiSerializerScript>();
        // Select is lazy, so ToArray builds and registers the three networked arrows here, before
        // the scene builder captures them.
        var arrows = new[] { "ArrowNormal", "ArrowFlamed", "ArrowStrong" }.Select(n => Arrow(n, true)).ToArray();
        var bot = Prefab("BotController", "Untagged");
        // The bot gets its own three arrows, built with networked false, so they carry
        // BotArrowMovement in place of the Photon components.
        bot.AddComponent<BotController>().Set("botArrowNormal", Arrow("BotArrowNormal", false))
            .Set("botArrowFlamed", Arrow("BotArrowFlamed", false)).Set("botArrowStrong", Arrow("BotArrowStrong", false)).Fill();
        var drawEffect = Prefab("PlayerStartArrow", "Untagged");
        drawEffect.AddComponent<LocalAnimation>();
        // Five bows per side are named PlayerBow0–PlayerBow4 and EnemyBow0–EnemyBow4. Only the
        // player bows get the right-arm children.
        var playerBows = Enumerable.Range(0, 5).Select(i => Bow(Prefab("PlayerBow" + i, "Untagged"), true)).ToArray();
        var enemyBows = Enumerable.Range(0, 5).Select(i => Bow(Prefab("EnemyBow" + i, "Untagged"), false)).ToArray();
        // Both bodies come from one Body routine, and the flag picks each side's part names.
        // Prefab tags them "Player" and "Enemy".
        var playerPrefab = Body(Prefab("PlayerMulti", "Player"), true);
        var enemyPrefab = Body(Prefab("EnemyMulti", "Enemy"), false);

        Host.RegisterScene("MultiMain", () =>
        {
            // The camera is tagged "MainCamera", which is how Unity's Camera.main finds it.
            new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
            // The two sides mirror each other at x = -4 and x = 4, both at y = -1.
            var player = Object.Instantiate(playerPrefab, new Vector3(-4f, -1f, 0f), Quaternion.identity);
            var enemy = Object.Instantiate(enemyPrefab, new Vector3(4f, -1f, 0f), Quaternion.identity);
            // The enemy is deactivated before it is handed to MultiGameContPhoton.
            enemy.SetActive(false);
            // The Find names must match the children Body creates. If one is renamed, Find returns
            // null and .gameObject throws.
            var duel = new GameObject("MultiGameCont").AddComponent<MultiGameContPhoton>()
                .Set("player", player).Set("playerPrefab", playerPrefab).Set("enemy", enemy).Set("enemyPrefab", enemyPrefab)
                .Set("playerBow", player.transform.Find("PlayerBowMulti").gameObject).Set("playerHead", player.transform.Find("head").gameObject)
                .Set("enemyBow", enemy.transform.Find("_EnemyBowMulti").gameObject).Set("enemyHead", enemy.transform.Find("head").gameObject)
                .Set("playerBowPrefabs", playerBows).Set("enemyBowPrefabs", enemyBows).Set("arrowPrefabs", arrows)
                .Set("botContPrefab", bot).Set("playerStartArrow", drawEffect).Fill();
            // Kit.Get throws ArgumentException if MultiGameContPhoton has no field with one of
            // these names.
            foreach (string screen in new[] { "sureLeaveScreen", "gameOverScreen", "rematchScreen" })
                duel.Get<GameObject>(screen).SetActive(false);
        });
    }

    /// <summary>
    /// The name is both the object's name and the key it is registered under. The tag is set on the
    /// object RegisterPrefab returns.
    /// </summary>
    static GameObject Prefab(string name, string tag)
    {
        var go = Host.RegisterPrefab(name, new GameObject(name));
        go.tag = tag;
        return go;
    }

    // A networked arrow (in Resources under its name) or a bot arrow: tagged "Arrow", the mass that makes a
    // full pull 17.3 units/s.
    static GameObject Arrow(string name, bool networked)
    {
        // Networked and bot arrows share the "Arrow" tag, the sprite, the body mass and the circle
        // collider. Only the scripts differ.
        var arrow = Prefab(name, "Arrow");
        arrow.AddComponent<SpriteRenderer>();
        arrow.AddComponent<Rigidbody2D>().mass = 0.0347f;
        arrow.AddComponent<CircleCollider2D>();
        if (!networked)
            arrow.AddComponent<BotArrowMovement>();
        else
        {
            // Networked arrows get a PhotonView plus the Photon movement and rotation scripts.
            arrow.AddComponent<PhotonView>();
            arrow.AddComponent<AudioSource>();
            arrow.AddComponent<ArrowMovementPhoton>();
            arrow.AddComponent<ArrowRotationMM>();
        }
        return arrow;
    }

    static GameObject Bow(GameObject bow, bool player)
    {
        bow.AddComponent<SpriteRenderer>();
        // A kinematic body is moved only by its transform.
        bow.AddComponent<Rigidbody2D>().isKinematic = true;
        // The child is "Arrow" on player bows and "arrow" on enemy bows.
        var arrow = bow.Child(player ? "Arrow" : "arrow");
        // The arrow sits 0.4 ahead of the bow, toward the opponent: +0.4 for the player and -0.4
        // for the enemy.
        arrow.transform.localPosition = new Vector3(player ? 0.4f : -0.4f, 0f, 0f);
        arrow.AddComponent<SpriteRenderer>();
        // fireAnim and strongAnim are created inactive.
        arrow.Child("fireAnim").SetActive(false);
        arrow.Child("strongAnim").SetActive(false);
        if (player)
            foreach (string part in new[] { "upperArmRight", "lowerArmRight", "handRight" })
                bow.Child(part);
        return bow;
    }

    // The ragdoll: kinematic parts that record the last hit, the hit scripts on head, body and leg.
    static GameObject Body(GameObject root, bool player)
    {
        // Each side's six arm names become Parts at local y 0.5.
        string[] arms = player ? new[] { "upperArmRight", "lowerArmRight", "handRight", "upperArmLeft", "lowerArmLeft", "handLeft" }
            : new[] { "upperArm", "lowerArm", "hand", "upperArm (1)", "lowerArm (1)", "hand (1)" };
        foreach (string arm in arms)
            Part(root, arm, 0.5f);
        // Bow returns the child it was given, so its local position is set on the built bow:
        // (-0.23, 0.45, -1) for the player and (0.014, 0.466, -1) for the enemy.
        Bow(root.Child(player ? "PlayerBowMulti" : "_EnemyBowMulti"), player).transform.localPosition = player ? new Vector3(-.23f, .45f, -1f) : new Vector3(0.014f, .466f, -1f);
        // Parts stack by local y: leg at -0.6, body at 0.4, arms at 0.5, head at 1.2.
        var head = Part(root, "head", 1.2f);
        head.AddComponent<HeadScriptPhoton>();
        var helmet = head.Child("helmet");
        helmet.AddComponent<SpriteRenderer>();
        helmet.AddComponent<PolygonCollider2D>();
        // The body child is "body1" for the player and "body" for the enemy.
        var body = Part(root, player ? "body1" : "body", 0.4f);
        body.AddComponent<SpriteRenderer>();
        body.AddComponent<BodyScriptPhoton>();
        body.Child("sadak").AddComponent<SpriteRenderer>();
        // The player's hit leg is the lower right and the enemy's the lower left.
        Part(root, player ? "legLowerRight" : "legLowerLeft", -0.6f).AddComponent<LegScriptPhoton>();
        return root;
    }

    /// <summary>
    /// Every ragdoll part is placed at x = 0 and the given local y, with a kinematic body, a circle
    /// collider and LastShotPartScriptPhoton.
    /// </summary>
    static GameObject Part(GameObject root, string name, float y)
    {
        var part = root.Child(name);
        part.transform.localPosition = new Vector3(0f, y, 0f);
        part.AddComponent<Rigidbody2D>().isKinematic = true;
        part.AddComponent<CircleCollider2D>();
        part.AddComponent<LastShotPartScriptPhoton>();
        return part;
    }
}
