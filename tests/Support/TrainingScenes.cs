/*
 * Builds in code the objects the Training and Tutorial scenes need, so tests can load those scenes
 * by name and drive them with simulated mouse and touch input. RegisterTraining and
 * RegisterTutorial each hand Host a builder closure for their scene. The builders share private
 * helpers (Bow, Arrow, Parts, Shield, Timer, Enemy) that add the components and named children the
 * game scripts look up. Each builder then injects the results into its manager's fields with Set,
 * calling Fill last. Mouse, Touch and Shoot turn world points into screen points through
 * Camera.main, so a scene's camera must exist before they are used. Mouse and Touch each advance
 * one frame.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>Unity's part for the Training and Tutorial scenes: the objects they hold, their fields set, blank art.</summary>
public static class TrainingScenes
{
    /// <summary>Registers both scenes (and the main menu if asked), then runs the splash until "MainMenu" is active.</summary>
    public static void StartGame(bool menu = false)
    {
        // Both scenes are registered before Scenes.StartGame, so any later load of them, by a test
        // or a menu button, finds its builder.
        RegisterTraining();
        RegisterTutorial();
        if (menu) Scenes.RegisterMainMenu();
        Scenes.StartGame();
    }

    public static void RegisterTraining()
    {
        // RegisterPrefab returns the object it is given, so one expression both registers it under
        // a path and wires it into a field or component.
        Host.RegisterScene("Training", () =>
        {
            MainCamera();
            // The help screen starts inactive; the help-overlay test expects ButtonTutorial to
            // show it and Escape to hide it again.
            new GameObject("UITraining").AddComponent<UITraining>().Fill(14).Get<GameObject>("tutorialScreen").SetActive(false);
            // maxValue 100 matches the dummy's full health in the tests, where a body hit is
            // expected to leave the slider at 50.
            var slider = new GameObject("SamanHealth").AddComponent<Slider>();
            slider.maxValue = 100;
            GameObject saman = Host.RegisterPrefab("Saman", new GameObject("Saman") { tag = "Enemy" });
            saman.AddComponent<SpriteRenderer>();
            // The Training hit scripts must be given in head, body, leg order, because Parts pairs
            // them with the child names by index.
            Parts(saman, typeof(HeadScriptTraining), typeof(BodyScriptTraining), typeof(LegScriptTraining));
            GameObject start = Host.RegisterPrefab("StartArrow", new GameObject("StartArrow"));
            // The sprite sits on the arrow child, not on the StartArrow root.
            start.Child("arrow").AddComponent<SpriteRenderer>();
            var arrows = new GameObject[3];
            // This registers three player arrow prefabs, TrainingArrow0 to TrainingArrow2, each
            // tagged Arrow; Arrow also gives each one a LineRenderer because of its script type.
            for (int i = 0; i < 3; i++) arrows[i] = Arrow("TrainingArrow" + i, typeof(ArrowMovementTraining), "Arrow");
            var bows = new GameObject[5];
            for (int i = 0; i < 5; i++) bows[i] = Bow(Host.RegisterPrefab("TrainingBow" + i, new GameObject("TrainingBow" + i)));
            // The playerBow set here is a scene object built by Bow without being registered,
            // while the TrainingBow and Chukonu bows are registered by name.
            new GameObject("TrainingManager").AddComponent<TrainingManager>()
                .Set("samanAdamPrefab", saman).Set("playerBow", Bow(new GameObject("PlayerBow"))).Set("playerStartArrow", start)
                .Set("arrowPrefabs", arrows).Set("playerBowPrefabs", bows)
                .Set("playerBowChukonu", Bow(Host.RegisterPrefab("Chukonu", new GameObject("Chukonu"))))
                .Set("samanHealthSlider", slider).Set("shield", Shield()).Set("shieldTimer", Timer()).Fill();
        });
    }

    public static void RegisterTutorial()
    {
        Host.RegisterScene("Tutorial", () =>
        {
            MainCamera();
            new GameObject("Canvas") { tag = "Canvas" };
            // These five bows are registered by path but are not set on the manager.
            foreach (string path in new[] { "Single/PlayerBow", "Single/PlayerBow2", "Single/PlayerBow3", "Single/PlayerBow4", "Single/PlayerBowShieldActive" })
                Bow(Host.RegisterPrefab(path, new GameObject(path)));
            var player = new GameObject("Player");
            player.Child("head");
            var hand = new GameObject("Hand");
            hand.AddComponent<Image>();
            // There are seven step texts, and only Text0 is visible at the start; the tutorial
            // tests follow the steps by reading activeSelf on indexes 1 to 6.
            var texts = new GameObject[7];
            for (int i = 0; i < 7; i++)
            {
                texts[i] = new GameObject("Text" + i);
                texts[i].SetActive(i == 0);
            }
            // The scene enemy at (5,-2) is built with shoots false; the TutorialEnemy prefab below
            // is built with shoots true and becomes the manager's enemyPrefab.
            Enemy(new GameObject("Enemy"), false).transform.position = new Vector3(5f, -2f, 0f);
            new GameObject("TutorialManager").AddComponent<TutorialManager>()
                .Set("player", player).Set("playerBow", Bow(new GameObject("PlayerBow")))
                .Set("arrowPrefab", Arrow("TutorialArrow", typeof(TutorialArrow), "Arrow"))
                .Set("playerArrowStart", Host.RegisterPrefab("ArrowStart", new GameObject("ArrowStart")))
                .Set("shield", Shield()).Set("shieldTimer", Timer())
                .Set("enemyPrefab", Enemy(Host.RegisterPrefab("TutorialEnemy", new GameObject("TutorialEnemy")), true))
                .Set("texts", texts).Set("hand", hand).Fill(5);
        });
    }

    /// <summary>The mouse (or one finger) at a world point, held or not, for one frame.</summary>
    public static void Mouse(float x, float y, bool held)
    {
        // The world point (x, y, 0) is converted to pixels through Camera.main before it is handed
        // to Input, and one frame then runs so the game reads it.
        Input.SetMouse(Camera.main.WorldToScreenPoint(new Vector3(x, y, 0f)), held);
        Host.RunFrames(1);
    }

    /// <summary>A finger at a world point in one phase, for one frame.</summary>
    public static void Touch(float x, float y, TouchPhase phase)
    {
        // Only one touch is reported per call, at the screen point of the world point (x, y, 0).
        Input.SetTouches(new UnityEngine.Touch { position = Camera.main.WorldToScreenPoint(new Vector3(x, y, 0f)), phase = phase });
        Host.RunFrames(1);
    }

    /// <summary>Waits out the draw animation, pulls from (-3,-2) to (-6,-3) and lets go; gives the arrow that was on the bow.</summary>
    public static GameObject Shoot(object manager)
    {
        // The 1.1 second wait lets the draw finish before activeArrow is read. The field is read
        // before the drag, so the caller gets the arrow that was loaded, whatever the field holds
        // after release.
        Host.RunSeconds(1.1f);
        var arrow = manager.Get<GameObject>("activeArrow");
        // The drag presses at (-3,-2), moves 3 left and 1 down to (-6,-3), then releases there,
        // taking three frames in all.
        Mouse(-3f, -2f, true);
        Mouse(-6f, -3f, true);
        Mouse(-6f, -3f, false);
        return arrow;
    }

    /// <summary>
    /// Camera.main finds this camera through its MainCamera tag.
    /// </summary>
    static void MainCamera() { new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>(); }

    // Head, body and leg: trigger colliders on kinematic bodies, under the parent that is hit.
    static GameObject Parts(GameObject parent, params Type[] scripts)
    {
        // scripts needs at least three types, and scripts[i] goes on names[i]. The kinematic
        // Rigidbody2D lets each trigger collider report contacts without physics moving the part.
        string[] names = { "head", "body", "leg" };
        for (int i = 0; i < 3; i++)
        {
            GameObject part = parent.Child(names[i]);
            part.AddComponent<Rigidbody2D>().isKinematic = true;
            part.AddComponent<CircleCollider2D>().isTrigger = true;
            part.AddComponent(scripts[i]);
        }
        // Returns the head so Enemy can set it as enemyHead.
        return parent.transform.Find("head").gameObject;
    }

    static GameObject Bow(GameObject bow)
    {
        bow.AddComponent<SpriteRenderer>();
        // The loaded arrow is the bow's child named Arrow; its fireAnim and strongAnim children
        // start inactive, and the tests read them by path to see a flamed or strong arrow
        // selected.
        GameObject arrow = bow.Child("Arrow");
        arrow.AddComponent<SpriteRenderer>();
        arrow.Child("fireAnim").SetActive(false);
        arrow.Child("strongAnim").SetActive(false);
        foreach (string part in new[] { "upperArmRight", "lowerArmRight", "handRight" }) bow.Child(part);
        return bow;
    }

    static GameObject Arrow(string path, Type script, string tag)
    {
        // The tag separates player arrows (Arrow) from enemy ones (EnemyArrow).
        GameObject arrow = Host.RegisterPrefab(path, new GameObject(path) { tag = tag });
        arrow.AddComponent<SpriteRenderer>();
        arrow.AddComponent<Rigidbody2D>();
        arrow.AddComponent<CircleCollider2D>().isTrigger = true;
        // Set returns the component, so the type check and Fill act on the added script, and only
        // an ArrowMovementTraining also gets a LineRenderer.
        Component c = arrow.AddComponent(script).Set("tipOfArrow", arrow.Child("tip").transform);
        if (c is ArrowMovementTraining) c.Set("lineRenderer", arrow.AddComponent<LineRenderer>());
        c.Fill();
        return arrow;
    }

    static GameObject Shield()
    {
        // The trigger collider lets a test fake an enemy arrow hitting the shield; the shield
        // stays inactive until it is raised.
        var shield = new GameObject("Shield") { tag = "Shield" };
        shield.AddComponent<CircleCollider2D>().isTrigger = true;
        shield.SetActive(false);
        return shield;
    }

    static GameObject Timer()
    {
        // The timer starts inactive, and the shield tests expect it to be active only while the
        // shield is up.
        var timer = new GameObject("ShieldTimer");
        timer.AddComponent<Text>();
        timer.AddComponent<ShieldTimer>();
        timer.SetActive(false);
        return timer;
    }

    // The tutorial enemy: the parts it finds by name, a loose-able bow, the health bar and arrows it makes.
    static GameObject Enemy(GameObject enemy, bool shoots)
    {
        // The enemy's name prefixes its bow, health bar and arrow paths, so the scene enemy and
        // the prefab register distinct names, such as EnemyBow0 and TutorialEnemyBow0.
        string p = enemy.name;
        enemy.tag = "Enemy";
        // These children are created empty, by name; headshotText is hidden right after.
        foreach (string n in new[] { "headshotText", "upperArm", "lowerArm", "hand", "upperArm (1)", "lowerArm (1)", "hand (1)", "platform2" }) enemy.Child(n);
        enemy.transform.Find("headshotText").gameObject.SetActive(false);
        GameObject head = Parts(enemy, typeof(TutorialHeadScript), typeof(TutorialBodyScript), typeof(TutorialLegScript));
        GameObject bow = enemy.Child("bow");
        // The bow in hand and all five bow prefabs get kinematic bodies.
        bow.AddComponent<Rigidbody2D>().isKinematic = true;
        var bows = new GameObject[5];
        for (int i = 0; i < 5; i++)
        {
            bows[i] = Host.RegisterPrefab(p + "Bow" + i, new GameObject(p + "Bow" + i));
            bows[i].AddComponent<Rigidbody2D>().isKinematic = true;
        }
        GameObject bar = Host.RegisterPrefab(p + "Health", new GameObject(p + "Health"));
        bar.AddComponent<Slider>().maxValue = 100;
        enemy.AddComponent<TutorialEnemy>().Set("enemyArrowPrefab", Arrow(p + "Arrow", typeof(TutorialEnemyArrow), "EnemyArrow"))
            .Set("enemyHealthSliderPrefab", bar).Set("enemyBow", bow).Set("enemyBowPrefabs", bows).Set("enemyHead", head)
            .Set("instantiateArrows", shoots).Fill();
        return enemy;
    }
}
