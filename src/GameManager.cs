/*
 * Runs one match: Start loads prefabs from Resources, dresses the player from the inventory,
 * restores any saved state and spawns the first wave, while Update drains the continue timer,
 * turns right-half touches into shield activations and replaces a thrown arrow with a fresh one.
 * Hit methods lower playerHealth and start _GameOver at zero or below, which shows the continue
 * screen and then the game-over screen, and a paid or rewarded continue brings the player back
 * through _ContinueGame. Kills go through _KillEnemy, which raises score, frees the spawn slot and
 * asks InstantiateActiveEnemies for a new wave, which only spawns once every slot is free and no
 * bat remains. Score, health, coins earned, continue count, enemy spawn slots and flying enemy
 * arrows are saved to and loaded from encrypted prefs, with a separate key set for campaign mode.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
using System;

public class GameManager : SingletonBehaviour<GameManager>
{
    /// <summary>
    /// Indexed by the current bow type cast to int in SetCurrentItems, so its order must follow the
    /// bow enum; the other per-bow sprite arrays below are indexed the same way.
    /// </summary>
    [SerializeField]
    Sprite[] bowSprites;
    [SerializeField]
    Sprite[] sadakSprites;
    [SerializeField]
    SpriteRenderer sadakSR;
    [SerializeField]
    Sprite[] helmetSprites;
    [SerializeField]
    SpriteRenderer playerHelmetSR;
    [SerializeField]
    Sprite[] armorSprites;
    [SerializeField]
    SpriteRenderer playerArmorSR;
    /// <summary>
    /// These three shield arrays are indexed by the current shield type cast to int in Start, so
    /// each must be ordered like that enum.
    /// </summary>
    [SerializeField]
    Sprite[] shieldSprites;
    [SerializeField]
    Sprite[] shieldImageNormalSprites;
    [SerializeField]
    Sprite[] shieldImagePressedSprites;
    [SerializeField]
    SpriteRenderer shieldSR;
    [SerializeField]
    Color metalArrowColor;
    [SerializeField]
    Color titaniumArrowColor;

    /// <summary>
    /// Each BowEmpty and BowPull method destroys this object and assigns a new instance, so a
    /// reference to the bow taken before a pull points at a destroyed object afterwards; the Bow
    /// property always returns the current one.
    /// </summary>
    [SerializeField]
    GameObject playerBow;
    /// <summary>
    /// arrowUpSprites is the arrow drawn on the bow and in the start animation, arrowRightSprites
    /// the flying arrow; both are indexed by the bow id.
    /// </summary>
    [SerializeField]
    Sprite[] arrowUpSprites;
    [SerializeField]
    Sprite[] arrowRightSprites;
    /// <summary>
    /// One sprite set per draw stage; SetCurrentItems copies the entries for the current bow into
    /// emptyBow and bow1 to bow4 once, and the BowPull methods apply them.
    /// </summary>
    [SerializeField]
    Sprite[] bow1Sprites;
    [SerializeField]
    Sprite[] bow2Sprites;
    [SerializeField]
    Sprite[] bow3Sprites;
    [SerializeField]
    Sprite[] bow4Sprites;

    [SerializeField]
    GameObject shield;
    [SerializeField]
    GameObject shieldTimer;
    [SerializeField]
    GameObject shieldWaitWarning;

    /// <summary>
    /// Positions of these transforms are where regular enemies appear; availableSpawnIndexes,
    /// loadSPIs and EnemyBehaviour.SpawnPointIndex all hold indexes into this array.
    /// </summary>
    [SerializeField]
    Transform[] spawnPoints;
    [SerializeField]
    Transform[] potionSpawnPoints;
    GameObject player;

    /// <summary>
    /// Loaded once in Start; the dragon and bat prefabs are loaded again on every spawn instead.
    /// </summary>
    GameObject enemyGreen, enemyYellow, enemyRed;
    GameObject enemyJanissary, enemyBogatyr;
    GameObject enemyTemplar, enemyTemplarBoss, enemyTemplarBossBig;
    GameObject enemyDragon;
    GameObject enemyBat;

    /// <summary>
    /// Used only to rebuild enemy arrows that were still flying when the state was saved.
    /// </summary>
    GameObject enemyArrowStatePrefab;

    /// <summary>
    /// Indexed by the arrow type cast to int: normal, flamed, strong.
    /// </summary>
    GameObject[] arrowPrefabs;
    /// <summary>
    /// Indexes 0 to 3 are the four draw stages and index 4 is the pose shown while a blocking
    /// shield is up.
    /// </summary>
    GameObject[] playerBowPrefabs;
    GameObject playerBowChukonu;
    GameObject playerStartArrow;

    GameObject playerBowArrow;
    GameObject playerHead;

    /// <summary>
    /// Filled in Start in the order potion, coin case, blue coin case, red coin case, helmet;
    /// InstantiateGift and CreateNewHelmet rely on these positions.
    /// </summary>
    GameObject[] giftPrefabs;

    /// <summary>
    /// Chosen by SetCurrentItems; its prefab position becomes arrowStartPos for every new player
    /// arrow.
    /// </summary>
    GameObject arrowPrefab;

    /// <summary>
    /// The arrow currently on the bow; Update replaces it as soon as its ArrowMovement reports it
    /// was thrown, and ChangeBowRotation moves it with the bow.
    /// </summary>
    GameObject activeArrow;

    [SerializeField]
    float[] headShotSpeeds;
    [SerializeField]
    float[] footShotSpeeds;

    Sprite emptyBow, bow1, bow2, bow3, bow4;
    Sprite shieldImageNormalSprite, shieldImagePressedSprite;

    /// <summary>
    /// lastShotPlayerPart is set by every hit method so _GameOver can give that body part the
    /// strongest push.
    /// </summary>
    Rigidbody2D lastShotEnemyPart, lastShotPlayerPart;
    Vector3 arrowStartPos;

    [SerializeField]
    GameObject continueScreen;
    [SerializeField]
    Text continuePayCoinText;

    [SerializeField]
    Slider continueSlider;

    [SerializeField]
    GameObject continueVideoAdButton, continuePayCoinButton;

    [SerializeField]
    GameObject x2CoinsScreen;
    [SerializeField]
    Text x2CoinsText;

    [SerializeField]
    GameObject gameoverScreen;
    [SerializeField]
    Text totalKillsText;
    [SerializeField]
    Text highScoreText;
    [SerializeField]
    Text coinsEarnedText;
    [SerializeField]
    Text timePlayedText;

    [SerializeField]
    Text killCountText;
    [SerializeField]
    Text countDownText;
    [SerializeField]
    Text coinsText;
    [SerializeField]
    Text diamondsText;

    /// <summary>
    /// Set by _GameOver and cleared by _ContinueGame; while true Update only runs the continue
    /// countdown, and _SadakAnimation and _KillEnemy skip their follow-up work.
    /// </summary>
    bool isGameOver = false;
    public bool IsGameOver
    {
        get
        {
            return this.isGameOver;
        }
        set
        {
            this.isGameOver = value;
        }
    }

    /// <summary>
    /// True during the start-up and continue countdowns; it is only written here and exposed
    /// through IsGamePaused.
    /// </summary>
    bool isGamePaused;
    public bool IsGamePaused
    {
        get
        {
            return this.isGamePaused;
        }
        set
        {
            this.isGamePaused = value;
        }
    }

    [SerializeField]
    Collider2D playerArrowColl;
    [SerializeField]
    Collider2D enemyArrowColl;

    [SerializeField]
    Slider playerHealthSlider;
    /// <summary>
    /// Starts at 100, or 200 for the Bogatyr character, and the health slider maximum is set to
    /// match; Update copies it into the slider every frame.
    /// </summary>
    int playerHealth;

    [SerializeField]
    RectTransform coinPlace;
    [SerializeField]
    RectTransform diamondPlace;

    [SerializeField]
    Image shieldImage;
    [SerializeField]
    Image shieldImage2;

    [SerializeField]
    GameObject coinGainTextPrefab;

    /// <summary>
    /// How long _SadakAnimation keeps the bow's right arm and arrow hidden while the start-arrow
    /// object plays.
    /// </summary>
    float arrowStartAnimTime = 1f;
    public float ArrowStartAnimTime
    {
        get
        {
            return this.arrowStartAnimTime;
        }
    }

    /// <summary>
    /// Kills in this run, held in the anti-cheat library's obscured int; it picks the endless wave,
    /// the coin case tier and the campaign progress value.
    /// </summary>
    ObscuredInt score;
    /// <summary>
    /// Free spawn point indexes: Start fills it with all of them, InstantiateEnemy removes the one
    /// it uses, and _KillEnemy puts it back, so the list is full only when no regular enemy stands.
    /// </summary>
    List<int> availableSpawnIndexes;
    /// <summary>
    /// Time.time of the latest enemy or dragon spawn.
    /// </summary>
    float enemyInstantiateTime;
    public float EnemyInstantiateTime
    {
        get
        {
            return this.enemyInstantiateTime;
        }
    }

    public GameObject ActiveArrow
    {
        get
        {
            return this.activeArrow;
        }
    }
    public GameObject Bow
    {
        get
        {
            return this.playerBow;
        }
    }
    public GameObject Shield
    {
        get
        {
            return this.shield;
        }
    }

    public GameObject ShieldWaitWarning
    {
        get
        {
            return this.shieldWaitWarning;
        }
    }

    CircleCollider2D shieldCollider;
    /// <summary>
    /// Rebuilt as a new list for each wave; killed enemies stay in it as destroyed objects, which
    /// is why every loop over it tests each entry before use.
    /// </summary>
    List<GameObject> activeEnemies;

    public float[] HeadShotSpeeds
    {
        get
        {
            return this.headShotSpeeds;
        }
    }
    public float[] FootShotSpeeds
    {
        get
        {
            return this.footShotSpeeds;
        }
    }

    /// <summary>
    /// Shield activations left; every spawn resets it to 1, or 2 for the Templar or with
    /// ExtraShield, and Update spends one per activating touch.
    /// </summary>
    int shieldUse = 1;
    float shieldStartTime;

    /// <summary>
    /// Time.time from which unrecorded play time is counted; GameOverScreenShow and OnDestroy add
    /// the difference to the play-time total.
    /// </summary>
    float playTimeStart;
    /// <summary>
    /// The ragdoll clone shown during the death sequence while the real player is hidden.
    /// </summary>
    GameObject playerCopy;

    /// <summary>
    /// Coins gained in this run only, as opposed to the stored CoinCount total.
    /// </summary>
    int coinsEarned;
    public int CoinsEarned
    {
        get
        {
            return this.coinsEarned;
        }
    }

    /// <summary>
    /// True while a non-permeable shield is up; a permeable shield clears it right after
    /// activation.
    /// </summary>
    bool isNonPermeableShieldActive;
    public bool IsNonPermeableShieldActive
    {
        get
        {
            return this.isNonPermeableShieldActive;
        }
    }

    GameObject shieldPS = null;

    public GameObject ContinueScreen
    {
        get
        {
            return this.continueScreen;
        }
    }

    float enemyAccuracyTime1 = 7f;
    public float EnemyAccuracyTime1
    {
        get
        {
            return this.enemyAccuracyTime1;
        }
    }

    float enemyAccuracyTime2 = 15f;
    public float EnemyAccuracyTime2
    {
        get
        {
            return this.enemyAccuracyTime2;
        }
    }

    /// <summary>
    /// Number of continues already bought; the coin price is 250 times two to this power, and it is
    /// saved with the run state so the price keeps rising after a reload.
    /// </summary>
    float continueCnt;

    public List<int> AvailableSpawnIndexes
    {
        get
        {
            return this.availableSpawnIndexes;
        }
    }

    /// <summary>
    /// Spawn point indexes read from saved state; InstantiateEnemy takes them in order before
    /// falling back to random free slots.
    /// </summary>
    List<int> loadSPIs;
    /// <summary>
    /// Read from SFXOn at the end of Start; when it is 0 the flamed arrow's audio sources are set
    /// to volume 0.
    /// </summary>
    int sfxOn;

    public Text DiamondsText
    {
        get
        {
            return this.diamondsText;
        }
    }

    public RectTransform CoinPlace
    {
        get
        {
            return this.coinPlace;
        }
    }

    public RectTransform DiamondPlace
    {
        get
        {
            return this.diamondPlace;
        }
    }

    public GameObject GameoverScreen
    {
        get
        {
            return this.gameoverScreen;
        }
    }

    void OnEnable()
    {
        // The arrow colliders are kept from hitting each other, and each from other objects
        // sharing it.
        Application.targetFrameRate = 60;
        Physics2D.IgnoreCollision(playerArrowColl, enemyArrowColl);
        Physics2D.IgnoreCollision(playerArrowColl, playerArrowColl);
        Physics2D.IgnoreCollision(enemyArrowColl, enemyArrowColl);
    }

    // Use this for initialization
    IEnumerator Start()
    {
        // Every Resources.Load path is relative to a Resources folder; a missing or wrongly typed
        // asset becomes null through the as cast.
        player = GameObject.FindGameObjectWithTag("Player");
        enemyGreen = Resources.Load("Single/JointEnemyGreenLastNew") as GameObject;
        enemyYellow = Resources.Load("Single/JointEnemyYellowLastNew") as GameObject;
        enemyRed = Resources.Load("Single/JointEnemyRedLastNew") as GameObject;
        enemyJanissary = Resources.Load("Single/JointEnemyJanissary") as GameObject;
        enemyBogatyr = Resources.Load("Single/JointEnemyBogatyr") as GameObject;
        enemyTemplar = Resources.Load("Single/JointEnemyTemplar") as GameObject;
        enemyTemplarBoss = Resources.Load("Single/JointEnemyTemplarBoss") as GameObject;
        enemyTemplarBossBig = Resources.Load("Single/JointEnemyTemplarBossBig") as GameObject;

        enemyArrowStatePrefab = Resources.Load("Single/enemyArrowStatePrefab") as GameObject;

        arrowPrefabs = new GameObject[3];
        arrowPrefabs[0] = Resources.Load("Single/arrowNormal") as GameObject;
        arrowPrefabs[1] = Resources.Load("Single/arrowFlamedFrame") as GameObject;
        arrowPrefabs[2] = Resources.Load("Single/arrowStrongFrame") as GameObject;

        playerBowPrefabs = new GameObject[5];
        playerBowPrefabs[0] = Resources.Load("Single/PlayerBow") as GameObject;
        playerBowPrefabs[1] = Resources.Load("Single/PlayerBow2") as GameObject;
        playerBowPrefabs[2] = Resources.Load("Single/PlayerBow3") as GameObject;
        playerBowPrefabs[3] = Resources.Load("Single/PlayerBow4") as GameObject;
        playerBowPrefabs[4] = Resources.Load("Single/PlayerBowShieldActive") as GameObject;

        playerBowChukonu = Resources.Load("Single/PlayerBowChukonu") as GameObject;
        playerStartArrow = Resources.Load("Single/playerArrowStart") as GameObject;
        // Cached from the scene bow before any BowPull replaces it; SetCurrentItems sets its
        // sprite.
        playerBowArrow = playerBow.transform.Find("Arrow").gameObject;

        playerHead = player.transform.Find("head").gameObject;

        giftPrefabs = new GameObject[5];
        giftPrefabs[0] = Resources.Load("Single/potion") as GameObject;
        giftPrefabs[1] = Resources.Load("Single/coinCase") as GameObject;
        giftPrefabs[2] = Resources.Load("Single/coinCaseBlue") as GameObject;
        giftPrefabs[3] = Resources.Load("Single/coinCaseRed") as GameObject;
        giftPrefabs[4] = Resources.Load("Single/helmet") as GameObject;

        coinsEarned = 0;
        playTimeStart = Time.time;
        activeEnemies = new List<GameObject>();

        // Must run before arrowStartPos is read, because it chooses arrowPrefab.
        SetCurrentItems();

        arrowStartPos = arrowPrefab.transform.position;
        InstantiatePlayerArrow();

        // shield
        shieldSR.sprite = shieldSprites[(int)InventoryController.instance.CurrentShield];
        shieldImageNormalSprite = shieldImageNormalSprites[(int)InventoryController.instance.CurrentShield];
        shieldImagePressedSprite = shieldImagePressedSprites[(int)InventoryController.instance.CurrentShield];

        shieldImage.sprite = shieldImageNormalSprite;
        shieldImage2.sprite = shieldImageNormalSprite;
        shieldCollider = shield.GetComponent<CircleCollider2D>();
        // Every spawn point starts free, so the first InstantiateActiveEnemies call passes its
        // full-list check.
        availableSpawnIndexes = new List<int>();
        for (int i = 0; i < spawnPoints.Length; i++)
        {
            availableSpawnIndexes.Add(i);
        }

        score = 0;
        playerHealth = 100;
        if (InventoryController.instance.CurrentCharacter == CharacterType.Bogatyr)
            playerHealth = 200;

        playerHealthSlider.maxValue = playerHealth;
        killCountText.text = "" + score;

        // The kill counter starts fully transparent and only shows during _KillCountAnim.
        LeanTween.alphaText(killCountText.rectTransform, 0f, 0f);

        int coinsCnt = EncryptedPlayerPrefs.GetInt("CoinCount", 0);
        coinsText.text = "" + coinsCnt;

        int diamondsCnt = EncryptedPlayerPrefs.GetInt("DiamondCount", 0);
        diamondsText.text = "" + diamondsCnt;

        continueCnt = 0f;

        // The second shield button matches the second activation granted by each spawn for the
        // Templar or with ExtraShield.
        if (InventoryController.instance.CurrentCharacter == CharacterType.Templar
            || InventoryController.instance.CurrentItems.Contains(ItemType.ExtraShield))
        {
            shieldImage2.gameObject.SetActive(true);
        }

        // Created before either load path so LoadState and LoadStateCampaign can add saved slots
        // to it.
        loadSPIs = new List<int>();

        if (InventoryController.instance.CampaignMode)
        {
            int stateCampaignLevel = EncryptedPlayerPrefs.GetInt("StateCampaignLevel", -1);
            int campaignUnlockedLevel = EncryptedPlayerPrefs.GetInt("CampaignUnlockedLevel", 1);
            int currentCampaignLevel = InventoryController.instance.CampaignLevel;

            // A saved campaign run is restored only when the chosen level is both the highest
            // unlocked level and the level the saved state belongs to; for example level 5 with
            // unlocked level 5 and saved level 5 restores, but replaying level 3 starts fresh.
            if (currentCampaignLevel == campaignUnlockedLevel && currentCampaignLevel == stateCampaignLevel)
            {
                LoadStateCampaign();
                // The countdown takes 3 s and the pause lasts 0.5 s plus 2.5 s, so both end
                // together; the campaign progress value is refreshed with the restored score
                // halfway in.
                StartCoroutine(_Anim321());
                isGamePaused = true;
                yield return new WaitForSeconds(0.5f);

                if (InventoryController.instance.CampaignIslandNo == 0)
                {
                    CampaignAManager.instance.ChangeSliderValue(score);
                }
                else if (InventoryController.instance.CampaignIslandNo == 1)
                {
                    CampaignManager.instance.ChangeSliderValue(score);
                }
                yield return new WaitForSeconds(2.5f);
                isGamePaused = false;
            }

        }
        else if (EncryptedPlayerPrefs.GetInt("StateReturn", 0) == 1)
        {
            StartCoroutine(_Anim321());
            isGamePaused = true;
            yield return new WaitForSeconds(3f);

            isGamePaused = false;
            LoadState();
            EncryptedPlayerPrefs.SetInt("StateReturn", 0);
        }

        // Regeneration starts here too, since restored health may be below the maximum.
        if (InventoryController.instance.CurrentCharacter == CharacterType.Janissary || InventoryController.instance.CurrentItems.Contains(ItemType.PhilosopherStone))
        {
            if (!this.janissaryHealthRegenerating)
                StartCoroutine(_JanissaryHealthRegenerate());
        }

        // The first wave spawns after any restored slots are in loadSPIs, so InstantiateEnemy puts
        // the enemies back where they were.
        yield return null;

        InstantiateActiveEnemies();
        // A gift drops every 10 s starting 10 s in; _GameOver cancels this and _ContinueGame
        // starts it again.
        InvokeRepeating("InstantiateGift", 10f, 10f);

        sfxOn = EncryptedPlayerPrefs.GetInt("SFXOn", 1);
    }

    // Update is called once per frame
    void Update()
    {
        // Health is pushed to the slider every frame, so the refill coroutines only need to change
        // playerHealth.
        playerHealthSlider.value = playerHealth;

        if (isGameOver)
        {
            // ContinueScreenActivate sets the slider to 3 and each frame removes the frame time,
            // so the offer lasts about 3 s before the game-over screen replaces it.
            if (continueScreen.activeSelf)
            {
                continueSlider.value -= Time.deltaTime;
                if (continueSlider.value <= 0f)
                {
                    continueScreen.SetActive(false);
                    GameOverScreenShow();
                }
            }

            return;
        }

        var touches = Input.touches;
        // Each touch is converted to world space; only touches with a world x above 0 act on the
        // shield.
        for (int i = 0; i < Input.touchCount; i++)
        {
            Vector2 touchPos = Camera.main.ScreenToWorldPoint(touches[i].position);

            if (touches[i].phase == TouchPhase.Began && touchPos.x > 0f)
            {
                // A new shield starts only when none is up, an activation is left, and none of the
                // listed overlay screens is open.
                if (!shield.activeSelf && shieldUse > 0 && !gameoverScreen.activeSelf
                    && !SingletonBehaviour<UIMain>.instance.IAPPanel.activeSelf
                    && !SingletonBehaviour<UIMain>.instance.PauseScreen.activeSelf
                    && !SingletonBehaviour<UIMain>.instance.CampFigtAgainProgressLostScreen.activeSelf
                    && !SingletonBehaviour<UIMain>.instance.CampBack2MapScreen.activeSelf )
                {
                    // Touches with world x above 7 and y above 3 at once are left alone.
                    if (!(touchPos.x > 7f && touchPos.y > 3f))
                    {
                        shieldUse -= 1;

                        // With two activations the first press leaves shieldUse at 1 and marks the
                        // second button, and the next press leaves 0 and marks the first; with one
                        // activation the first button is marked.
                        if (InventoryController.instance.CurrentCharacter == CharacterType.Templar || InventoryController.instance.CurrentItems.Contains(ItemType.ExtraShield))
                        {
                            if (shieldUse > 0)
                                shieldImage2.sprite = shieldImagePressedSprite;
                            else
                                shieldImage.sprite = shieldImagePressedSprite;
                        }
                        else
                        {
                            shieldImage.sprite = shieldImagePressedSprite;
                        }
                        StartCoroutine(_ShieldActive());
                    }
                }
            }
            else if (touches[i].phase == TouchPhase.Ended && touchPos.x > 0f)
            {
                // On release the buttons show the remaining activations: at 1 left the second
                // button is hidden, at 0 the first is hidden as well.
                shieldImage.sprite = shieldImageNormalSprite;
                shieldImage2.sprite = shieldImageNormalSprite;
                if (shieldUse <= 0)
                {
                    shieldImage.gameObject.SetActive(false);
                }
                else if (shieldUse == 1)
                {
                    shieldImage2.gameObject.SetActive(false);
                }
            }
        }

        // A thrown arrow is replaced on the next frame, which also restarts the start-arrow
        // animation.
        if (!isGameOver && (activeArrow != null) && activeArrow.GetComponent<ArrowMovement>().isThrown)
        {
            InstantiatePlayerArrow();
        }
    }

    /// <summary>
    /// Maps the inventory choices to prefabs and sprites by casting enum values to array indexes,
    /// so every array used here must be ordered like its enum.
    /// </summary>
    private void SetCurrentItems()
    {
        arrowPrefab = arrowPrefabs[0];
        int bowId = 0;

        if (InventoryController.instance != null)
        {
            ArrowType arrow = InventoryController.instance.CurrentArrow;
            arrowPrefab = arrowPrefabs[(int)arrow];

            BowType bow = InventoryController.instance.CurrentBow;

            // An expired Chukonu bow is handed back and the current bow read again, so the sprites
            // below use whichever bow the inventory falls back to.
            if (bow == BowType.Chukonu && InventoryController.instance.GetChukonuRemainingTime() < 0)
            {
                InventoryController.instance.BowReturn(BowType.Chukonu);
                bow = InventoryController.instance.CurrentBow;
            }

            bowId = (int)bow;

            HelmetType helmet = InventoryController.instance.CurrentHelmet;
            playerHelmetSR.sprite = helmetSprites[(int)helmet];

            ArmorType armor = InventoryController.instance.CurrentArmor;
            playerArmorSR.sprite = armorSprites[(int)armor];
        }

        // These act on the bow in the scene, before any BowPull has replaced it.
        playerBow.GetComponent<SpriteRenderer>().sprite = bowSprites[bowId];
        playerBowArrow.GetComponent<SpriteRenderer>().sprite = arrowUpSprites[bowId];

        sadakSR.sprite = sadakSprites[bowId];

        // The effect child under the bow's arrow is switched on to match the arrow type.
        if (InventoryController.instance.CurrentArrow == ArrowType.Flamed)
        {
            playerBow.transform.Find("Arrow").Find("fireAnim").gameObject.SetActive(true);
        }
        else if (InventoryController.instance.CurrentArrow == ArrowType.Strong)
        {
            playerBow.transform.Find("Arrow").Find("strongAnim").gameObject.SetActive(true);
        }

        // The empty bow and the first draw stage share the same sprite.
        emptyBow = bow1Sprites[bowId];
        bow1 = bow1Sprites[bowId];
        bow2 = bow2Sprites[bowId];
        bow3 = bow3Sprites[bowId];
        bow4 = bow4Sprites[bowId];
    }

    /// <summary>
    /// Builds a list of candidate gifts from health and helmet state, picks one at random and drops
    /// it above the rightmost living enemy.
    /// </summary>
    void InstantiateGift()
    {
        GameObject potion = giftPrefabs[0];
        GameObject helmet = giftPrefabs[4];
        GameObject coinCase = giftPrefabs[1];

        // Coin case tier follows score: above 100 red, above 25 blue, otherwise plain; a score of
        // 30 gives the blue case.
        if(score > 100)
        {
            coinCase = giftPrefabs[3];
        }
        else if(score > 25)
        {
            coinCase = giftPrefabs[2];
        }
            
        List<GameObject> giftsToSpawn = new List<GameObject>();

        // With MedicinalHerbs a hurt player is offered only the potion and a healthy one only
        // coins and maybe a helmet; without it all candidates share one draw.
        if (InventoryController.instance.CurrentItems.Contains(ItemType.MedicinalHerbs))
        {
            // Hurt means below 100, or for the Bogatyr below 200.
            if (playerHealth < 100 || InventoryController.instance.CurrentCharacter == CharacterType.Bogatyr && playerHealth < 200)
            {
                giftsToSpawn.Add(potion);
            }
            else
            {
                giftsToSpawn.Add(coinCase);
                // A helmet is offered only when the head has no child, meaning no helmet is
                // attached.
                if (playerHead.transform.childCount == 0)
                {
                    giftsToSpawn.Add(helmet);
                }
            }
        }

        else
        {
            giftsToSpawn.Add(coinCase);
            if (playerHead.transform.childCount == 0)
            {
                giftsToSpawn.Add(helmet);
            }

            if (playerHealth < 100 || InventoryController.instance.CurrentCharacter == CharacterType.Bogatyr && playerHealth < 200)
            {
                giftsToSpawn.Add(potion);
            }
        }

        // Random.Range with ints excludes the upper bound, so every entry can be drawn with equal
        // chance; the list always holds at least one gift because each branch adds one.
        GameObject giftPrefab = giftsToSpawn[UnityEngine.Random.Range(0, giftsToSpawn.Count)];

        // This tracks the largest enemy x, with -5 as the floor. The gift drops
        // 2.7 above the rightmost live enemy, or at x -5 with y 0 when none is alive.
        float maxActiveEnemyX = -5f;
        float y = 0f;

        for (int i = 0; i < activeEnemies.Count; i++)
        {
            if (activeEnemies[i])
            {
                Vector3 pos = activeEnemies[i].transform.position;
                if (maxActiveEnemyX < pos.x)
                {
                    maxActiveEnemyX = pos.x;
                    y = pos.y;
                }
            }
        }

        Vector3 genPos = new Vector3(maxActiveEnemyX, y + 2.7f, 0f);

        // Dragon place thrown gift
        if (InventoryController.instance.CampaignMode)
        {
            // On dragon levels the gift x is fixed at -4, while y still comes from the enemy scan
            // above.
            if (InventoryController.instance.DragonLevels.Contains(InventoryController.instance.CampaignLevel))
            {
                genPos = new Vector3(-4f, y + 2.7f, 0f);
            }
        }

        GameObject gift = Instantiate(giftPrefab, genPos, Quaternion.identity);

        // A helmet gift shows the sprite of the helmet the player has chosen, found by its
        // position in AllHelmetTypes.
        if (gift.tag == "HelmetPrefab")
        {
            HelmetType current = InventoryController.instance.CurrentHelmet;
            List<HelmetType> all = InventoryController.instance.AllHelmetTypes;

            gift.GetComponent<SpriteRenderer>().sprite = helmetSprites[all.IndexOf(current)];
        }
    }

    /// <summary>
    /// Gives the player a new helmet on the head directly; its first child is removed before it is
    /// attached. _ContinueGame calls this when the head has none.
    /// </summary>
    void CreateNewHelmet()
    {
        GameObject newHelmet = Instantiate(giftPrefabs[4]);
        Destroy(newHelmet.transform.GetChild(0).gameObject);

        HelmetType helmet = InventoryController.instance.CurrentHelmet;
        newHelmet.GetComponent<SpriteRenderer>().sprite = helmetSprites[(int)helmet];
        PlayerShotHelmet(newHelmet);
    }

    /// <summary>
    /// The name "helmet" and tag "Helmet" matter: _GameOver and _ContinueGame look for a head child
    /// named "helmet", and _GameOver keeps a part with that name in place for the Bogatyr or with
    /// Glue.
    /// </summary>
    public void PlayerShotHelmet(GameObject helmet)
    {
        helmet.transform.SetParent(playerHead.transform);
        helmet.transform.localPosition = new Vector3(-0.1259998f, 0.366f, -1f);
        helmet.transform.rotation = playerHead.transform.rotation;
        helmet.name = "helmet";
        helmet.tag = "Helmet";
    }

    public void PlayerHealthPotion()
    {
        StartCoroutine(_PlayerHealthPotion());
    }

    /// <summary>
    /// Keeps a single regeneration coroutine alive; every hit checks it before starting one, and
    /// the coroutine clears it on exit.
    /// </summary>
    bool janissaryHealthRegenerating = false;

    /// <summary>
    /// Adds one health every 0.02 s, counting from the starting health up to the slider maximum.
    /// Example: starting at 40 with a maximum of 100, this runs 60 steps over about 1.2 s.
    /// </summary>
    IEnumerator _PlayerHealthPotion()
    {
        // animation
        var startHealth = playerHealth;

        // The loop counts on startHealth, not playerHealth, so it adds exactly the gap that
        // existed at the start; damage taken mid-refill is not made up.
        while (startHealth < playerHealthSlider.maxValue)
        {
            playerHealth++;
            yield return new WaitForSeconds(0.02f);

            startHealth++;
        }
    }

    /// <summary>
    /// Refills one point every 0.09 s up to the slider maximum and repeats while health is still
    /// short; from 50 of 100 the inner loop runs 50 steps, about 4.5 s.
    /// </summary>
    IEnumerator _JanissaryHealthRegenerate()
    {
        janissaryHealthRegenerating = true;

        // The outer loop catches hits taken during a refill: the inner loop adds only the gap it
        // saw, so health can end below the maximum and another pass follows.
        while (playerHealth < 100 || InventoryController.instance.CurrentCharacter == CharacterType.Bogatyr && playerHealth < 200)
        {
            var startHealth = playerHealth;

            //animation
            while (startHealth < playerHealthSlider.maxValue)
            {
                playerHealth++;
                yield return new WaitForSeconds(0.09f);

                // Game over stops regeneration at once and clears the guard so a continued run can
                // start it again.
                if (isGameOver)
                {
                    janissaryHealthRegenerating = false;
                    yield break;
                }

                startHealth++;
            }
        }
        janissaryHealthRegenerating = false;
    }

    /// <summary>
    /// Both coroutines run side by side: one shows the floating amount, the other flies the case to
    /// the coin counter and credits it.
    /// </summary>
    public void PlayerCoinCase(GameObject coin)
    {
        StartCoroutine(_CoinGainAnim(coin));
        StartCoroutine(_CoinCaseAnim(coin));
    }

    IEnumerator _CoinCaseAnim(GameObject coin)
    {
        SingletonBehaviour<SoundController>.instance.PlayCoinCaseHitSound();

        // The collider is turned off so the case cannot be hit again while it flies.
        coin.GetComponent<PolygonCollider2D>().enabled = false;
        float t = 0.7f;

        coin.transform.Find("timer").gameObject.SetActive(false);

        // coinPlace is a UI position, so it is converted to world space before the case is moved
        // toward it over 0.7 s.
        Vector3 coinPlacePos = Camera.main.ScreenToWorldPoint(coinPlace.position);
        LeanTween.move(coin, new Vector3(coinPlacePos.x, coinPlacePos.y, 0f), t).setEaseInBack();
        LeanTween.alpha(coin, 0.2f, t).setEaseInBack();
        yield return new WaitForSeconds(t);

        // Base 25, blue 50, red 150, doubled with Coin_Magnet; a red case with the magnet gives
        // 300. _CoinGainAnim repeats this so the shown amount matches.
        int coinAmount = 25;
        if (coin.tag == "CoinCaseBlue")
            coinAmount = 50;
        else if (coin.tag == "CoinCaseRed")
            coinAmount = 150;

        if (InventoryController.instance.CurrentItems.Contains(ItemType.Coin_Magnet))
            coinAmount = coinAmount * 2;

        CoinAdd(coinAmount);

        Destroy(coin);
    }

    IEnumerator _CoinGainAnim(GameObject coin)
    {
        int coinAmount = 25;
        if (coin.tag == "CoinCaseBlue")
            coinAmount = 50;
        else if (coin.tag == "CoinCaseRed")
            coinAmount = 150;

        if (InventoryController.instance.CurrentItems.Contains(ItemType.Coin_Magnet))
            coinAmount = coinAmount * 2;

        string text = "" + coinAmount;
        GameObject coinGain = Instantiate(coinGainTextPrefab, coin.transform.position, Quaternion.identity);

        coinGain.GetComponent<TextMesh>().text = text;
        // animation
        coinGain.transform.localScale = new Vector3(0.1f, 0.1f, -6f);
        LeanTween.scale(coinGain, new Vector3(1.5f, 1.5f, -6f), 0.5f).setEaseOutBack();
        yield return new WaitForSeconds(0.5f);

        Destroy(coinGain);
    }

    /// <summary>
    /// Raises the shield for 1.2 s, 2.2 s for the Long shield or 1.5 s for the Permeable one, then
    /// tears it down. Each stage sits in its own try so a failure while raising it still lets the
    /// teardown run after the wait.
    /// </summary>
    IEnumerator _ShieldActive()
    {
        float t = 1.2f;
        try
        {
            SingletonBehaviour<SoundController>.instance.PlayShieldActiveSound();

            // Every shield but the Permeable one swaps the bow to its shield pose; the bow methods
            // then refuse draw changes until the shield drops.
            if (InventoryController.instance.CurrentShield != ShieldType.Permeable)
            {
                BowPullShieldActive(); //active shield blue bow
            }

            isNonPermeableShieldActive = true;
            shield.SetActive(true);
            shieldCollider.enabled = true;

            if (InventoryController.instance.CurrentShield == ShieldType.Long)
            {
                t = 2.2f;
            }
            else if (InventoryController.instance.CurrentShield == ShieldType.Permeable)
            {
                t = 1.5f;
                // A Permeable shield does not count as blocking, and the bow keeps aiming and
                // drawing while it is up.
                isNonPermeableShieldActive = false;
            }
            shieldTimer.SetActive(true);

            // The timer gets the same duration the coroutine waits, so its display ends with the
            // shield.
            shieldTimer.GetComponent<ShieldTimer>().TimeLeft = t;
        }
        catch (Exception e)
        {
            Debug.Log(e.Message + e.StackTrace);
        }

        yield return new WaitForSeconds(t);

        try
        {
            // Anything stuck to the shield is destroyed and detached; Destroy only takes effect at
            // the end of the frame, so DetachChildren is what leaves the shield with no children
            // at once.
            int childCount = shield.transform.childCount;

            for (int i = 0; i < childCount; i++)
            {
                Destroy(shield.transform.GetChild(i).gameObject);
            }
            shield.transform.DetachChildren();

            shieldCollider.enabled = false;
            shield.SetActive(false);
            shieldTimer.SetActive(false);
            shieldWaitWarning.SetActive(false);
            isNonPermeableShieldActive = false;
        }
        catch (Exception e)
        {
            Debug.Log(e.Message + e.StackTrace);
        }
    }

    /// <summary>
    /// Keeps only the z and w parts of the rotation, so the bow turns only about the screen axis;
    /// the head gets half the z part with the same w, turning it part of the way. Nothing turns
    /// while a blocking shield is up.
    /// </summary>
    public void ChangeBowRotation(Quaternion q)
    {
        if (!shield.activeSelf || InventoryController.instance.CurrentShield == ShieldType.Permeable)
        {
            playerBow.transform.rotation = new Quaternion(0f, 0f, q.z, q.w);
            playerHead.transform.rotation = new Quaternion(0f,0f,q.z / 2, q.w);

            // The arrow on the bow is moved to the bow's Arrow child so it follows the aim.
            activeArrow.transform.position = playerBow.transform.Find("Arrow").position;
        }
    }

    /// <summary>
    /// Starts the start-arrow animation and places a new arrow at the fixed start position with the
    /// flying sprite of the current bow.
    /// </summary>
    void InstantiatePlayerArrow()
    {
        StartCoroutine(_SadakAnimation());

        activeArrow = Instantiate(arrowPrefab, arrowStartPos, Quaternion.identity);

        int bowId = (int)InventoryController.instance.CurrentBow;
        activeArrow.GetComponent<SpriteRenderer>().sprite = arrowRightSprites[bowId];

        // Flamed arrows carry sound on both the new arrow and the bow's fire effect, and both are
        // silenced when sound effects are off.
        if (InventoryController.instance.CurrentArrow == ArrowType.Flamed && sfxOn == 0)
        {
            activeArrow.GetComponent<AudioSource>().volume = 0f;
            playerBow.transform.Find("Arrow").Find("fireAnim").GetComponent<AudioSource>().volume = 0f;
        }
    }

    IEnumerator _SadakAnimation()
    {
        int bowId = (int)InventoryController.instance.CurrentBow;
        // pstart is a field so _GameOver can destroy it mid-animation; each animation destroys
        // its own, as a later one may have replaced the field.
        pstart = Instantiate(playerStartArrow);
        GameObject start = pstart;
        pstart.transform.Find("arrow").GetComponent<SpriteRenderer>().sprite = arrowUpSprites[bowId];

        // The bow's right arm and arrow stay hidden while the start-arrow object plays and come
        // back after arrowStartAnimTime unless the player died in the meantime.
        playerBow.transform.Find("upperArmRight").gameObject.SetActive(false);
        playerBow.transform.Find("lowerArmRight").gameObject.SetActive(false);
        playerBow.transform.Find("handRight").gameObject.SetActive(false);
        playerBow.transform.Find("Arrow").gameObject.SetActive(false);

        yield return new WaitForSeconds(arrowStartAnimTime);

        Destroy(start);

        if (!isGameOver) //player died, ignore the rest
        {
            playerBow.transform.Find("upperArmRight").gameObject.SetActive(true);
            playerBow.transform.Find("lowerArmRight").gameObject.SetActive(true);
            playerBow.transform.Find("handRight").gameObject.SetActive(true);
            playerBow.transform.Find("Arrow").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Works from the stored total on each call, so CoinCount persists across runs while
    /// coinsEarned counts only this run; 40 stored plus 25 saves 65 and adds 25 to coinsEarned.
    /// </summary>
    public void CoinAdd(int n)
    {
        int coinsCnt = EncryptedPlayerPrefs.GetInt("CoinCount", 0);
        coinsCnt += n;

        coinsEarned += n;
        coinsText.text = "" + coinsCnt;
        EncryptedPlayerPrefs.SetInt("CoinCount", coinsCnt);
    }

    public void DiamondAdd(int n)
    {
        int diamondsCnt = EncryptedPlayerPrefs.GetInt("DiamondCount", 0);
        diamondsCnt += n;

        diamondsText.text = "" + diamondsCnt;
        EncryptedPlayerPrefs.SetInt("DiamondCount", diamondsCnt);

        // Also plays the diamond sound on every call.
        SingletonBehaviour<SoundController>.instance.PlayDiamondBuy();
    }

    /// <summary>
    /// Callers check the balance first; ContinueGame only calls this when the stored count covers
    /// the price.
    /// </summary>
    public void CoinRemove(int n)
    {
        int coinsCnt = EncryptedPlayerPrefs.GetInt("CoinCount", 0);
        coinsCnt -= n;

        coinsText.text = "" + coinsCnt;
        EncryptedPlayerPrefs.SetInt("CoinCount", coinsCnt);
    }

    /// <summary>
    /// Deals 100, or 50 with Yorick_Skull; only the Bogatyr or a player with the skull can survive,
    /// as any other head shot ends the run whatever the health. Unlike body and leg hits there is
    /// no one-second guard.
    /// </summary>
    public void HeadShotPlayer(Rigidbody2D rb)
    {
        if (InventoryController.instance.CurrentItems.Contains(ItemType.Yorick_Skull))
        {
            playerHealth -= 50;
        }
        else
        {
            playerHealth -= 100;
        }

        SingletonBehaviour<SoundController>.instance.PlayHitHeadSound();

        lastShotPlayerPart = rb;

        // A Bogatyr at 200 drops to 100 and lives; a plain character with the skull drops from 100
        // to 50 and lives.
        if (InventoryController.instance.CurrentCharacter == CharacterType.Bogatyr || InventoryController.instance.CurrentItems.Contains(ItemType.Yorick_Skull))
        {
            if (playerHealth <= 0)
            {
                StartCoroutine(_GameOver());
            }
            else
            {
                StartCoroutine(_HeadShotTextAnim(player));

                if (InventoryController.instance.CurrentCharacter == CharacterType.Janissary || InventoryController.instance.CurrentItems.Contains(ItemType.PhilosopherStone))
                {
                    if (!this.janissaryHealthRegenerating)
                        StartCoroutine(_JanissaryHealthRegenerate());
                }
            }
        }
        else
        {
            StartCoroutine(_GameOver());
        }
    }

    /// <summary>
    /// Shared by body and leg hits: any second hit within one second of the last counted one is
    /// ignored, so a body hit at 10.0 s and a leg hit at 10.6 s deal damage only once.
    /// </summary>
    float lastShotTime;
    public void BodyShotPlayer(Rigidbody2D rb)
    {
        if (Time.time - lastShotTime < 1f)
        {
            return;
        }

        lastShotTime = Time.time;

        // Deals 50, or 25 with Mithril; two plain body hits take a 100-health player to 0 and end
        // the run.
        if (InventoryController.instance.CurrentItems.Contains(ItemType.Mithril))
            playerHealth -= 25;
        else
            playerHealth -= 50;

        SingletonBehaviour<SoundController>.instance.PlayHitBodySound();
        lastShotPlayerPart = rb;

        if (playerHealth <= 0)
        {
            StartCoroutine(_GameOver());
        }
        else if(InventoryController.instance.CurrentCharacter == CharacterType.Janissary || InventoryController.instance.CurrentItems.Contains(ItemType.PhilosopherStone))
        {
            if (!this.janissaryHealthRegenerating)
                StartCoroutine(_JanissaryHealthRegenerate());
        }
    }

    public void LegShotPlayer(Rigidbody2D rb)
    {
        if (Time.time - lastShotTime < 1f)
        {
            return;
        }

        lastShotTime = Time.time;

        // Three leg hits take 100 health to 66, 32 and then -2, which ends the run.
        playerHealth -= 34;

        SingletonBehaviour<SoundController>.instance.PlayHitLegSound();
        lastShotPlayerPart = rb;

        if (playerHealth <= 0)
        {
            StartCoroutine(_GameOver());
        }
        else if (InventoryController.instance.CurrentCharacter == CharacterType.Janissary || InventoryController.instance.CurrentItems.Contains(ItemType.PhilosopherStone))
        {
            if (!this.janissaryHealthRegenerating)
                StartCoroutine(_JanissaryHealthRegenerate());
        }
    }

    /// <summary>
    /// Any raised shield, Permeable included, blocks the flame. Each call takes 2 health, or 1 with
    /// TanningOil, and marks the body as the part to push on death.
    /// </summary>
    public void DragonFlameCollide()
    {
        if (shield.activeSelf)
            return;

        lastShotPlayerPart = player.transform.Find("body1").GetComponent<Rigidbody2D>();

        if (InventoryController.instance.CurrentItems.Contains(ItemType.TanningOil))
        {
            playerHealth -= 1;
        }
        else
        {
            playerHealth -= 2;
        }

        if (playerHealth <= 0)
        {
            StartCoroutine(_GameOver());
        }
        else
        {
            if (InventoryController.instance.CurrentCharacter == CharacterType.Janissary || InventoryController.instance.CurrentItems.Contains(ItemType.PhilosopherStone))
            {
                if (!this.janissaryHealthRegenerating)
                    StartCoroutine(_JanissaryHealthRegenerate());
            }
        }
    }

    /// <summary>
    /// Any raised shield blocks the bite; otherwise it takes 50 health and marks the head as the
    /// part to push on death.
    /// </summary>
    public void BatCollide()
    {
        if (shield.activeSelf)
            return;

        playerHealth -= 50;

        lastShotPlayerPart = playerHead.GetComponent<Rigidbody2D>();
        SingletonBehaviour<SoundController>.instance.PlayBatBiteSound();

        if (playerHealth <= 0)
        {
            StartCoroutine(_GameOver());
        }
        else
        {
            if (InventoryController.instance.CurrentCharacter == CharacterType.Janissary || InventoryController.instance.CurrentItems.Contains(ItemType.PhilosopherStone))
            {
                if (!this.janissaryHealthRegenerating)
                    StartCoroutine(_JanissaryHealthRegenerate());
            }
        }
    }

    /// <summary>
    /// Runs as a coroutine so the delays before the score update and the next wave do not hold up
    /// the caller.
    /// </summary>
    public void KillEnemy(int spawnIndex, string enemyKind, float bat2ManRatio)
    {
        StartCoroutine(_KillEnemy(spawnIndex, enemyKind, bat2ManRatio));
    }

    IEnumerator _KillEnemy(int spawnIndex, string enemyKind, float bat2ManRatio)
    {
        // Outside campaign mode bats score nothing. In campaign mode their ratios add up and each
        // full 1 scores one kill: three bats at 0.34 reach 1.02 on the third, score one kill and
        // carry 0.02.
        if (enemyKind == "bat")
        {
            if(InventoryController.instance.CampaignMode)
            {
                CampaignManager.instance.Bat2ManTotal += bat2ManRatio;
                if(CampaignManager.instance.Bat2ManTotal >= 1f)
                {
                    score += 1;
                    CampaignManager.instance.Bat2ManTotal -= 1f;
                }                
            }
        }
        else
        {
            // A regular kill also raises the lifetime kill total and, when it beats the stored
            // best streak, saves and reports the new best.
            score += 1;

            InventoryController.instance.Add2SingleTotalKills(1);

            ObscuredInt maxKill = EncryptedPlayerPrefs.GetInt("SingleMaxKillStreak", 0);

            if (score > maxKill)
            {
                maxKill = score;
                InventoryController.instance.SetSingleMaxKillStreak(maxKill);

                GPGSController.instance.ReportScore2Leaderboard(maxKill);
            }
        }

        // The counter animation and the campaign progress value follow one second after the kill.
        yield return new WaitForSeconds(1f);
        StartCoroutine(_KillCountAnim());

        if (InventoryController.instance.CampaignMode)
        {
            if (InventoryController.instance.CampaignIslandNo == 0)
            {
                CampaignAManager.instance.ChangeSliderValue(score);
            }
            else if (InventoryController.instance.CampaignIslandNo == 1)
            {
                CampaignManager.instance.ChangeSliderValue(score);
            }
        }

        // Dragon levels wait 3 s, other runs 1 s, before the slot is freed and a new wave is
        // tried.
        if(InventoryController.instance.CampaignMode && InventoryController.instance.DragonLevels.Contains(InventoryController.instance.CampaignLevel))
        {
            yield return new WaitForSeconds(3f);
        }
        else
        {
            yield return new WaitForSeconds(1f);
        }

        // Bats hold no slot, and the Contains test keeps a slot from being listed twice.
        if (enemyKind != "bat" && !availableSpawnIndexes.Contains(spawnIndex))
        {
            availableSpawnIndexes.Add(spawnIndex);
        }
        
        if(!isGameOver)
            InstantiateActiveEnemies();
    }

    /// <summary>
    /// Spawns a wave only when every spawn slot is free and no Bat-tagged object remains, so a wave
    /// starts only after all enemies and bats of the last one are gone. Campaign waves come from
    /// the island managers, endless waves from the score bands below.
    /// </summary>
    void InstantiateActiveEnemies()
    {        
        if (availableSpawnIndexes.Count != spawnPoints.Length)
        {
            return;
        }

        if (GameObject.FindGameObjectsWithTag("Bat").Length > 0)
        {
            return;
        }

        // The list starts over for each wave, so saving and gift placement only see the current
        // wave.
        activeEnemies = new List<GameObject>();

        if (InventoryController.instance.CampaignMode)
        {
            if (InventoryController.instance.CampaignIslandNo == 0) // CAMPAIGN ISLAND A
            {
                CampaignAManager.instance.InstantiateActiveEnemies(score);
            }
            else if (InventoryController.instance.CampaignIslandNo == 1) // CAMPAIGN ISLAND B
            {
                CampaignManager.instance.InstantiateActiveEnemies(score);
            }
            return;
        }

        // The music switch is requested again on every wave from score 20 on.
        if (score >= 20)
        {
            SingletonBehaviour<BGMusicController>.instance.SinglePlayerAfterLevel10Music();
        }

        // Each enemy takes one free spawn slot through InstantiateEnemy, so a wave is limited by
        // the number of spawn points.
        if (score <= 5)
        {
            InstantiateEnemy(enemyGreen);
        }
        else if (score <= 12)
        {
            InstantiateEnemy(enemyYellow);
        }
        else if (score <= 20)
        {
            InstantiateEnemy(enemyRed);
            // Random.value lies in 0 to 1, so this gives one bat about one time in five.
            if (UnityEngine.Random.value <= 0.2f)
            {
                InstantiateBat(0f); // 1 in 5
            }
        }
        else if (score <= 40)
        {
            InstantiateEnemy(enemyGreen);
            InstantiateEnemy(enemyYellow);
            if (UnityEngine.Random.value <= 0.3f)
            {
                InstantiateBat(0f);
            }
        }
        else if (score <= 70)
        {
            // do 50% g-y-r, 30% y-r, 20% r
            var random1 = UnityEngine.Random.value;
            if (random1 < 0.5f)
            {
                InstantiateEnemy(enemyGreen);
                InstantiateEnemy(enemyYellow);
                InstantiateEnemy(enemyRed);
            }
            else if (random1 < 0.8f)
            {
                InstantiateEnemy(enemyYellow);
                InstantiateEnemy(enemyRed);
            }
            else
            {
                InstantiateEnemy(enemyRed);
            }
            if (UnityEngine.Random.value <= 0.3f)
            {
                InstantiateBat(0f);
            }
        }
        else if (score <= 100)
        {
            // do 50% r-y-r, 50% r-r
            var random2 = UnityEngine.Random.value;
            if (random2 < 0.5f)
            {
                InstantiateEnemy(enemyRed);
                InstantiateEnemy(enemyYellow);
                InstantiateEnemy(enemyRed);
            }
            else
            {
                InstantiateEnemy(enemyRed);
                InstantiateEnemy(enemyRed);
            }
            if (UnityEngine.Random.value <= 0.5f)
            {
                InstantiateBat(0f);
            }
        }
        else if (score <= 125)
        {
            InstantiateEnemy(enemyYellow);
            InstantiateEnemy(enemyYellow);
            InstantiateEnemy(enemyRed);
            InstantiateEnemy(enemyRed);
            // The second test draws a new value: one bat 30% of the time, otherwise two bats if
            // the new draw is at most 0.6, which is 0.7 times 0.6, 42%, leaving 28% with no bat.
            if (UnityEngine.Random.value <= 0.3f)
            {
                InstantiateBat(0f);
            }
            else if (UnityEngine.Random.value <= 0.6f)
            {
                InstantiateBat(0f);
                InstantiateBat(0f);
            }
        }
        else if (score <= 150)
        {
            InstantiateEnemy(enemyRed);
            InstantiateEnemy(enemyRed);
            InstantiateEnemy(enemyRed);
            InstantiateEnemy(enemyRed);
            // One bat 20%, two bats 0.8 times 0.7, 56%, and none 24%.
            if (UnityEngine.Random.value <= 0.2f)
            {
                InstantiateBat(0f);
            }
            else if (UnityEngine.Random.value <= 0.7f)
            {
                InstantiateBat(0f);
                InstantiateBat(0f);
            }
        }
        else if (score <= 250)
        {
            InstantiateEnemy(enemyYellow);
            InstantiateEnemy(enemyRed);
            InstantiateEnemy(enemyRed);
            InstantiateEnemy(enemyRed);
            InstantiateEnemy(enemyRed);
            // Two bats 20%, three bats 0.8 times 0.5, 40%, and none 40%.
            if (UnityEngine.Random.value <= 0.2f)
            {
                InstantiateBat(0f);
                InstantiateBat(0f);
            }
            else if (UnityEngine.Random.value <= 0.5f)
            {
                InstantiateBat(0f);
                InstantiateBat(0f);
                InstantiateBat(0f);
            }
        }
        else if (score > 250)
        {
            InstantiateEnemy(enemyRed);
            InstantiateEnemy(enemyRed);
            InstantiateEnemy(enemyRed);
            InstantiateEnemy(enemyRed);
            InstantiateEnemy(enemyRed);
            // Two bats 20%, three bats 0.8 times 0.8, 64%, and none 16%.
            if (UnityEngine.Random.value <= 0.2f)
            {
                InstantiateBat(0f);
                InstantiateBat(0f);
            }
            else if (UnityEngine.Random.value <= 0.8f)
            {
                InstantiateBat(0f);
                InstantiateBat(0f);
                InstantiateBat(0f);
            }
        }
    }

    /// <summary>
    /// Shows the new score by scaling the counter up from 0.3 while fading it in, then fades it out
    /// after 0.5 s.
    /// </summary>
    IEnumerator _KillCountAnim()
    {
        killCountText.gameObject.transform.localScale = new Vector3(0.3f, 0.3f, 1f);
        killCountText.text = "" + score;

        LeanTween.alphaText(killCountText.rectTransform, 1f, 0.1f);
        LeanTween.scale(killCountText.gameObject, new Vector3(1f, 1f, 1f), 0.5f).setEaseOutQuart();
        yield return new WaitForSeconds(0.5f);

        LeanTween.alphaText(killCountText.rectTransform, 0f, 0.3f);
        yield return new WaitForSeconds(0.3f);
    }

    /// <summary>
    /// Spawns one campaign enemy by name, with a level-based chance of bats instead; the bats'
    /// ratios add up to about one kill, so a replaced enemy still advances the score in _KillEnemy.
    /// </summary>
    public void InstantiateCampaignEnemy(string type)
    {
        float batRatio = 0.2f;

        int campLvl = InventoryController.instance.CampaignLevel;

        // On island 0 only the listed levels have bats; every other level gets -1, which
        // Random.value, never below 0, can never reach.
        if (InventoryController.instance.CampaignIslandNo == 0)
        {
            if (campLvl == 9 || campLvl == 19 || campLvl == 21 || campLvl == 22)
            {
                batRatio = 0.2f;
            }
            else if (campLvl == 10 || campLvl == 24 || campLvl == 26)
            {
                batRatio = 0.3f;
            }
            else if (campLvl == 13 || campLvl == 18 || campLvl == 29)
            {
                batRatio = 0.5f;
            }
            else if (campLvl == 14 || campLvl == 23 || campLvl == 25)
            {
                batRatio = 0.25f;
            }
            else if (campLvl == 28)
            {
                batRatio = 0.1f;
            }
            else
            {
                batRatio = -1;
            }

        }
        else
        {
            // On the other island the listed ranges get -1 and no bats, levels 21 and 22 get 0.1,
            // 37 gets 0.5, 39 gets 0.3, and the rest keep 0.2; level 10, for example, stays at
            // 0.2.
            if (campLvl < 4 || (campLvl > 23 && campLvl < 33) || (campLvl == 36) || (campLvl > 39 && campLvl < 43) ||
                (campLvl > 44 && campLvl < 54) || (campLvl > 54 && campLvl < 59) || (campLvl == 60))
            {
                batRatio = -1f;
            }
            else if (campLvl > 20 && campLvl < 23)
            {
                batRatio = 0.1f;
            }
            else if (campLvl == 37)
            {
                batRatio = 0.5f;
            }
            else if (campLvl == 39)
            {
                batRatio = 0.3f;
            }
        }

        if (type == "green")
        {
            if (UnityEngine.Random.value <= batRatio)
            {
                InstantiateBat(1f);
            }
            else
            {
                InstantiateEnemy(enemyGreen);
            }
        }
        else if (type == "yellow")
        {
            if (UnityEngine.Random.value <= batRatio)
            {
                InstantiateBat(1f);
            }
            else
            {
                InstantiateEnemy(enemyYellow);
            }
        }
        else if (type == "red")
        {
            // A red enemy becomes two bats worth half a kill each.
            if (UnityEngine.Random.value <= batRatio)
            {
                InstantiateBat(0.5f);
                InstantiateBat(0.5f);
            }
            else
            {
                InstantiateEnemy(enemyRed);
            }
        }
        else if (type == "dragon")
        {
            InstantiateDragon();
        }
        else if (type == "bat")
        {
            InstantiateBat(1f);
        }
        else
        {
            // Any other type name becomes three bats worth 0.34 each; a name that matches none of
            // the special enemies spawns nothing when the bat roll fails.
            if (UnityEngine.Random.value <= batRatio)
            {
                InstantiateBat(0.34f);
                InstantiateBat(0.34f);
                InstantiateBat(0.34f);
            }
            else
            {
                // instantiate special enemies

                if (type == "janissary")
                {
                    InstantiateEnemy(enemyJanissary);
                }
                else if (type == "bogatyr")
                {
                    InstantiateEnemy(enemyBogatyr);
                }
                else if (type == "templar")
                {
                    InstantiateEnemy(enemyTemplar);
                }
                else if (type == "templarBoss")
                {
                    InstantiateEnemy(enemyTemplarBoss);
                }
                else if (type == "templarBossBig")
                {
                    InstantiateEnemy(enemyTemplarBossBig);
                }
            }
        }
    }

    /// <summary>
    /// Spawns the dragon, marks the slot Enemies.DRAGON as taken so no new wave starts while it
    /// stands, and resets the shield like every other spawn.
    /// </summary>
    private void InstantiateDragon()
    {
        enemyDragon = Resources.Load("Single/Dragon1") as GameObject;
        GameObject dragon = Instantiate(enemyDragon);
        activeEnemies.Add(dragon);
        availableSpawnIndexes.Remove(Enemies.DRAGON);
        enemyInstantiateTime = Time.time;

        // Every spawn resets the activations and hides a raised shield at once; the running
        // _ShieldActive coroutine still finishes its own teardown later.
        shieldUse = 1;
        if (InventoryController.instance.CurrentCharacter == CharacterType.Templar
                    || InventoryController.instance.CurrentItems.Contains(ItemType.ExtraShield))
        {
            shieldUse = 2;
            shieldImage2.gameObject.SetActive(true);
        }

        shieldImage.gameObject.SetActive(true);


        shield.SetActive(false);
        shieldCollider.enabled = false;
    }

    /// <summary>
    /// Bats get no spawn slot and are not added to activeEnemies; InstantiateActiveEnemies waits
    /// for the Bat tag to disappear instead. The ratio is what _KillEnemy adds to the campaign
    /// total.
    /// </summary>
    private void InstantiateBat(float bat2ManRatio)
    {
        enemyBat = Resources.Load("Single/Bat") as GameObject;
        GameObject bat = Instantiate(enemyBat);
        Debug.Log("bat2ManRatio: " + bat2ManRatio);
        bat.GetComponent<BatBehaviour>().Bat2ManRatio = bat2ManRatio;

        shieldUse = 1;
        if (InventoryController.instance.CurrentCharacter == CharacterType.Templar
                || InventoryController.instance.CurrentItems.Contains(ItemType.ExtraShield))
        {
            shieldUse = 2;
            shieldImage2.gameObject.SetActive(true);
        }

        shieldImage.gameObject.SetActive(true);

        shield.SetActive(false);
        shieldCollider.enabled = false;
    }

    /// <summary>
    /// A random free slot is drawn first and replaced by the next saved slot while any remain, so a
    /// restored wave reuses its saved positions in order.
    /// </summary>
    private void InstantiateEnemy(GameObject enemyPrefab)
    {
        int spawnIndex = GetRandomSpawnPointIndex();

        if (this.loadSPIs.Count > 0)
        {
            spawnIndex = this.loadSPIs[0];
            this.loadSPIs.RemoveAt(0);
        }

        Vector3 spawnPointPos = spawnPoints[spawnIndex].position;

        GameObject enemy = Instantiate(enemyPrefab, spawnPointPos, Quaternion.identity);
        activeEnemies.Add(enemy);
        // The slot is stored on the enemy so its kill can return it through _KillEnemy and
        // SaveState can record it.
        enemy.GetComponent<EnemyBehaviour>().SpawnPointIndex = spawnIndex;
        availableSpawnIndexes.Remove(spawnIndex);
        enemyInstantiateTime = Time.time;

        shieldUse = 1;
        if (InventoryController.instance.CurrentCharacter == CharacterType.Templar
            || InventoryController.instance.CurrentItems.Contains(ItemType.ExtraShield))
        {
            shieldUse = 2;
            shieldImage2.gameObject.SetActive(true);
        }

        shieldImage.gameObject.SetActive(true);

        shield.SetActive(false);
        shieldCollider.enabled = false;
    }

    /// <summary>
    /// Returns a slot index value, not a list position: with free slots [0, 2, 3] a draw of 1
    /// returns slot 2.
    /// </summary>
    private int GetRandomSpawnPointIndex()
    {
        int randomValue = UnityEngine.Random.Range(0, availableSpawnIndexes.Count);

        return availableSpawnIndexes[randomValue];
    }

    /// <summary>
    /// BowEmpty and the BowPull methods each replace the bow with the prefab for one draw stage,
    /// then apply that stage's sprite and the arrow sprite and effect. All except
    /// BowPullShieldActive do nothing while a blocking shield is up, so the shield pose stays.
    /// </summary>
    public void BowEmpty()
    {
        if (!shield.activeSelf || InventoryController.instance.CurrentShield == ShieldType.Permeable)
        {

            Destroy(playerBow);
            playerBow = Instantiate(playerBowPrefabs[0]);
            playerBow.GetComponent<SpriteRenderer>().sprite = emptyBow;

            int bowId = (int)InventoryController.instance.CurrentBow;

            playerBow.transform.Find("Arrow").GetComponent<SpriteRenderer>().sprite = arrowUpSprites[bowId];

            // The effect children are switched on again on each new bow instance, as
            // SetCurrentItems did for the first, and the fire sound is muted when sound effects
            // are off.
            if (InventoryController.instance.CurrentArrow == ArrowType.Flamed)
            {
                playerBow.transform.Find("Arrow").Find("fireAnim").gameObject.SetActive(true);
                if (sfxOn == 0)
                {
                    playerBow.transform.Find("Arrow").Find("fireAnim").GetComponent<AudioSource>().volume = 0f;
                }
            }
            else if (InventoryController.instance.CurrentArrow == ArrowType.Strong)
            {
                playerBow.transform.Find("Arrow").Find("strongAnim").gameObject.SetActive(true);
            }

            // Releasing the bow also puts the head back to its rest rotation.
            playerHead.transform.rotation = Quaternion.identity;
        }
    }

    public void BowPull1()
    {
        if (!shield.activeSelf || InventoryController.instance.CurrentShield == ShieldType.Permeable)
        {
            Destroy(playerBow);

            // The Chukonu bow uses its own prefab for the first stage and prefab 3 for stages two
            // and three.
            if (InventoryController.instance.CurrentBow == BowType.Chukonu)
                playerBow = Instantiate(playerBowChukonu);
            else
                playerBow = Instantiate(playerBowPrefabs[0]);

            playerBow.GetComponent<SpriteRenderer>().sprite = bow1;

            int bowId = (int)InventoryController.instance.CurrentBow;

            playerBow.transform.Find("Arrow").GetComponent<SpriteRenderer>().sprite = arrowUpSprites[bowId];

            if (InventoryController.instance.CurrentArrow == ArrowType.Flamed)
            {
                playerBow.transform.Find("Arrow").Find("fireAnim").gameObject.SetActive(true);
                if (sfxOn == 0)
                {
                    playerBow.transform.Find("Arrow").Find("fireAnim").GetComponent<AudioSource>().volume = 0f;
                }
            }
            else if (InventoryController.instance.CurrentArrow == ArrowType.Strong)
            {
                playerBow.transform.Find("Arrow").Find("strongAnim").gameObject.SetActive(true);
            }
        }
    }

    public void BowPull2()
    {
        if (!shield.activeSelf || InventoryController.instance.CurrentShield == ShieldType.Permeable)
        {

            Destroy(playerBow);
            if (InventoryController.instance.CurrentBow == BowType.Chukonu)
                playerBow = Instantiate(playerBowPrefabs[3]);
            else
                playerBow = Instantiate(playerBowPrefabs[1]);

            playerBow.GetComponent<SpriteRenderer>().sprite = bow2;

            int bowId = (int)InventoryController.instance.CurrentBow;

            playerBow.transform.Find("Arrow").GetComponent<SpriteRenderer>().sprite = arrowUpSprites[bowId];

            if (InventoryController.instance.CurrentArrow == ArrowType.Flamed)
            {
                playerBow.transform.Find("Arrow").Find("fireAnim").gameObject.SetActive(true);
                if (sfxOn == 0)
                {
                    playerBow.transform.Find("Arrow").Find("fireAnim").GetComponent<AudioSource>().volume = 0f;
                }
            }
            else if (InventoryController.instance.CurrentArrow == ArrowType.Strong)
            {
                playerBow.transform.Find("Arrow").Find("strongAnim").gameObject.SetActive(true);
            }
        }
    }

    public void BowPull3()
    {
        if (!shield.activeSelf || InventoryController.instance.CurrentShield == ShieldType.Permeable)
        {

            Destroy(playerBow);
            if (InventoryController.instance.CurrentBow == BowType.Chukonu)
                playerBow = Instantiate(playerBowPrefabs[3]);
            else
                playerBow = Instantiate(playerBowPrefabs[2]);

            playerBow.GetComponent<SpriteRenderer>().sprite = bow3;

            int bowId = (int)InventoryController.instance.CurrentBow;

            playerBow.transform.Find("Arrow").GetComponent<SpriteRenderer>().sprite = arrowUpSprites[bowId];

            if (InventoryController.instance.CurrentArrow == ArrowType.Flamed)
            {
                playerBow.transform.Find("Arrow").Find("fireAnim").gameObject.SetActive(true);
                if (sfxOn == 0)
                {
                    playerBow.transform.Find("Arrow").Find("fireAnim").GetComponent<AudioSource>().volume = 0f;
                }
            }
            else if (InventoryController.instance.CurrentArrow == ArrowType.Strong)
            {
                playerBow.transform.Find("Arrow").Find("strongAnim").gameObject.SetActive(true);
            }
        }
    }

    public void BowPull4()
    {
        if (!shield.activeSelf || InventoryController.instance.CurrentShield == ShieldType.Permeable)
        {

            Destroy(playerBow);
            playerBow = Instantiate(playerBowPrefabs[3]);
            playerBow.GetComponent<SpriteRenderer>().sprite = bow4;

            int bowId = (int)InventoryController.instance.CurrentBow;

            playerBow.transform.Find("Arrow").GetComponent<SpriteRenderer>().sprite = arrowUpSprites[bowId];

            if (InventoryController.instance.CurrentArrow == ArrowType.Flamed)
            {
                playerBow.transform.Find("Arrow").Find("fireAnim").gameObject.SetActive(true);
                if (sfxOn == 0)
                {
                    playerBow.transform.Find("Arrow").Find("fireAnim").GetComponent<AudioSource>().volume = 0f;
                }
            }
            else if (InventoryController.instance.CurrentArrow == ArrowType.Strong)
            {
                playerBow.transform.Find("Arrow").Find("strongAnim").gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Called by _ShieldActive without the shield test the other bow methods use, since it is what
    /// shows the shield pose; it reuses the fully drawn sprite.
    /// </summary>
    public void BowPullShieldActive()
    {
        Destroy(playerBow);
        playerBow = Instantiate(playerBowPrefabs[4]);

        playerBow.GetComponent<SpriteRenderer>().sprite = bow4;

        int bowId = (int)InventoryController.instance.CurrentBow;

        playerBow.transform.Find("Arrow").GetComponent<SpriteRenderer>().sprite = arrowUpSprites[bowId];

        if (InventoryController.instance.CurrentArrow == ArrowType.Flamed)
        {
            playerBow.transform.Find("Arrow").Find("fireAnim").gameObject.SetActive(true);
            if (sfxOn == 0)
            {
                playerBow.transform.Find("Arrow").Find("fireAnim").GetComponent<AudioSource>().volume = 0f;
            }
        }
        else if (InventoryController.instance.CurrentArrow == ArrowType.Strong)
        {
            playerBow.transform.Find("Arrow").Find("strongAnim").gameObject.SetActive(true);
        }

    }

    /// <summary>
    /// Looks up the headshot label under the given object, so it works on the live player and on
    /// the death ragdoll alike.
    /// </summary>
    IEnumerator _HeadShotTextAnim(GameObject go)
    {
        GameObject headShotText = go.transform.Find("headshotText").gameObject;
        headShotText.SetActive(true);

        headShotText.transform.localScale = new Vector3(0f, 0f, 0f);
        LeanTween.scale(headShotText, new Vector3(1f, 1f, 1f), 0.5f).setEaseOutBack();

        yield return new WaitForSeconds(0.5f);

        headShotText.SetActive(false);
    }

    /// <summary>
    /// Three one-second steps, 3 s in all, which is what Start and _ContinueGame wait for.
    /// </summary>
    IEnumerator _Anim321()
    {
        StartCoroutine(_Anim321Part("3"));
        yield return new WaitForSeconds(1f);
        StartCoroutine(_Anim321Part("2"));
        yield return new WaitForSeconds(1f);
        StartCoroutine(_Anim321Part("1"));
        yield return new WaitForSeconds(1f);
    }

    /// <summary>
    /// Each digit fades in and grows over 0.7 s, plays the countdown sound, then fades out in 0.3
    /// s, filling one second.
    /// </summary>
    IEnumerator _Anim321Part(string text)
    {
        countDownText.gameObject.transform.localScale = new Vector3(0.3f, 0.3f, 1f);
        countDownText.text = text;

        LeanTween.alphaText(countDownText.rectTransform, 1f, 0.1f);
        LeanTween.scale(countDownText.gameObject, new Vector3(1f, 1f, 1f), 0.7f).setEaseOutQuart();
        yield return new WaitForSeconds(0.7f);

        SingletonBehaviour<SoundController>.instance.PlayCountDownSound();

        LeanTween.alphaText(countDownText.rectTransform, 0f, 0.3f);
        yield return new WaitForSeconds(0.3f);
    }

    /// <summary>
    /// The guard makes later hits during the death sequence do nothing. The player is swapped for a
    /// clone that falls apart, while the real player is only hidden so _ContinueGame can bring it
    /// back; after 2 s the clone is removed and the continue offer shown.
    /// </summary>
    IEnumerator _GameOver()
    {
        if (!isGameOver)
        {
            isGameOver = true;
            CancelInvoke("InstantiateGift");

            shield.SetActive(false);

            SingletonBehaviour<InventoryController>.instance.Add2SingleTotalDeaths(1);

            playerCopy = Instantiate(player);
            player.SetActive(false);

            if (lastShotPlayerPart && lastShotPlayerPart.gameObject.name == "head")
            {
                StartCoroutine(_HeadShotTextAnim(playerCopy));
            }

            // The clone's arms are switched on because the start-arrow animation may have hidden
            // them.
            playerCopy.transform.Find("upperArmRight").gameObject.SetActive(true);
            playerCopy.transform.Find("lowerArmRight").gameObject.SetActive(true);
            playerCopy.transform.Find("handRight").gameObject.SetActive(true);
            playerCopy.transform.Find("upperArmLeft").gameObject.SetActive(true);
            playerCopy.transform.Find("lowerArmLeft").gameObject.SetActive(true);
            playerCopy.transform.Find("handLeft").gameObject.SetActive(true);

            for (int i = 0; i < playerBow.transform.childCount; i++)
            {
                playerBow.transform.GetChild(i).gameObject.SetActive(false);
            }

            // The bow's children are hidden and the bow made dynamic so it drops with the body.
            playerBow.GetComponent<Rigidbody2D>().isKinematic = false;
            Destroy(pstart);

            SingletonBehaviour<SoundController>.instance.PlayDeathPlayerSound();

            if (playerCopy.transform.Find("head").Find("helmet"))
            {
                playerCopy.transform.Find("head").Find("helmet").GetComponent<PolygonCollider2D>().enabled = false; // prevent helmet causing enemy collider
            }

            Rigidbody2D[] rigidbodies = playerCopy.GetComponentsInChildren<Rigidbody2D>();

            for (int i = 0; i < rigidbodies.Length; i++)
            {
                // Enemy arrows stuck in the body are left as they are; for the Bogatyr or with
                // Glue the helmet also stays kinematic and attached.
                if (rigidbodies[i].gameObject.tag != "EnemyArrow")
                {
                    if (!((InventoryController.instance.CurrentCharacter == CharacterType.Bogatyr || InventoryController.instance.CurrentItems.Contains(ItemType.Glue))
                        && rigidbodies[i].gameObject.name == "helmet"))
                    {
                        rigidbodies[i].isKinematic = false;
                        // Each freed part gets a small push to the left of 50 to 100.
                        rigidbodies[i].AddForce(new Vector2(UnityEngine.Random.Range(-50f, -100f), 0f));

                        // The hit part is switched to the clone's part of the same name, so the
                        // strong push below reaches the visible ragdoll rather than the hidden
                        // player.
                        if (lastShotPlayerPart && rigidbodies[i].gameObject.name == lastShotPlayerPart.gameObject.name)
                        {
                            lastShotPlayerPart = rigidbodies[i];
                        }
                    }
                }
            }

            lastShotPlayerPart.AddForce(new Vector2(-800f, 0f));

            // After 0.5 s the music goes quiet and the defeat sound plays; 1.5 s later the clone
            // is removed.
            yield return new WaitForSeconds(0.5f);

            SingletonBehaviour<BGMusicController>.instance.VolumeOff();

            if(InventoryController.instance.CampaignMode)
            {
                SingletonBehaviour<SoundController>.instance.PlayCampaignDefeatSound();
            }
            else
            {
                SingletonBehaviour<SoundController>.instance.PlayDefeatSound();
            }           

            yield return new WaitForSeconds(1.5f);

            Destroy(playerCopy);

            ContinueScreenActivate();
        }
    }

    /// <summary>
    /// Shows the continue offer with a 3 s slider for Update to drain. After the first continue the
    /// video button is hidden and the coin button centred at x 0.
    /// </summary>
    public void ContinueScreenActivate()
    {
        continueScreen.SetActive(true);
        continueSlider.value = 3f;

        if (continueCnt > 0f)
        {
            continueVideoAdButton.SetActive(false);
            var payCoinPos = continuePayCoinButton.transform.localPosition;
            continuePayCoinButton.transform.localPosition = new Vector3(0f, payCoinPos.y, payCoinPos.z);
        }

        // Price doubles with each continue: 250, then 500, then 1000.
        int payAmount = (int)(Mathf.Pow(2f, continueCnt) * 250);
        continuePayCoinText.text = "" + payAmount;
    }

    public void GameOverScreenShow()
    {
        continueScreen.SetActive(false);

        gameoverScreen.SetActive(true);

        SingletonBehaviour<AdmobController>.instance.BannerHide();

        if (InventoryController.instance.CampaignMode)
        {
            SingletonBehaviour<UIMain>.instance.DiscardCampaignState();
        }

        // Play time is recorded here and the start reset, so OnDestroy does not count the same
        // seconds again.
        int secondsPlayed = (int)(Time.time - playTimeStart);
        SingletonBehaviour<InventoryController>.instance.Add2HoursPlayed(secondsPlayed);
        playTimeStart = Time.time;

        TimeSpan t = TimeSpan.FromSeconds(secondsPlayed);
        // The seconds are shown as hours, minutes and seconds with two digits each; 3725 s shows
        // 01:02:05.
        string timePlayed = string.Format("{0:D2}:{1:D2}:{2:D2}",
            t.Hours,
            t.Minutes,
            t.Seconds);

        ObscuredInt maxKill = EncryptedPlayerPrefs.GetInt("SingleMaxKillStreak", 0);
        SingletonBehaviour<GPGSController>.instance.ReportScore2Leaderboard(maxKill);

        totalKillsText.text = LocalizationManager.Instance.GetText("TOTAL_KILLS") + score;
        totalKillsText.font = LocalizationManager.Instance.GetFont();

        highScoreText.text = LocalizationManager.Instance.GetText("HIGHSCORE") + maxKill;
        highScoreText.font = LocalizationManager.Instance.GetFont();

        coinsEarnedText.text = LocalizationManager.Instance.GetText("COINS_EARNED") + coinsEarned;
        coinsEarnedText.font = LocalizationManager.Instance.GetFont();

        timePlayedText.text = LocalizationManager.Instance.GetText("TIME_PLAYED") + timePlayed;
        timePlayedText.font = LocalizationManager.Instance.GetFont();
    }

    public void ReplayKitStopRecording()
    {
    }

    public void X2CoinsScreenShow()
    {
        continueScreen.SetActive(false);

        x2CoinsScreen.SetActive(true);

        // The coins earned this run are shown between the two localized halves of the offer.
        x2CoinsText.text = LocalizationManager.Instance.GetText("WATCH_VIDEO_1") + coinsEarned + LocalizationManager.Instance.GetText("WATCH_VIDEO_2");
        x2CoinsText.font = LocalizationManager.Instance.GetFont();
    }

    /// <summary>
    /// A video continue is counted now and resumes through ContinueGameAfterUnityAd, which does not
    /// count it again. A coin continue pays the price when the stored coins cover it; otherwise the
    /// diamond exchange popup is offered for that amount.
    /// </summary>
    public void ContinueGame(bool videoAd)
    {
       Debug.LogError("-----continugame");
        ContinueScreen.SetActive(false);

        int coinCnt = EncryptedPlayerPrefs.GetInt("CoinCount", 0);

        if (videoAd)
        {
            continueCnt += 1;

            SingletonBehaviour<IronSourceController>.instance.ShowRewardedVideo(RewardedResult.Continue);
        }
        else
        {
            int payAmount = (int)(Mathf.Pow(2f, continueCnt) * 250);
            if (coinCnt >= payAmount)
            {
                CoinRemove(payAmount);
                continueCnt += 1;
                StartCoroutine(_ContinueGame());
            }
            else
            {
                SingletonBehaviour<UIMain>.instance.Diamonds4CoinsPopupShow(payAmount);
            }
        }
    }

    /// <summary>
    /// Adds this run's earnings again; since CoinAdd also raises coinsEarned, 120 earned becomes
    /// 240 on the game-over screen.
    /// </summary>
    public void GiveX2CoinsAfterUnityAd()
    {
        CoinAdd(coinsEarned);
        GameOverScreenShow();
    }

    public void ContinueGameAfterUnityAd()
    {
        StartCoroutine(_ContinueGame());
    }


    /// <summary>
    /// The diamond path counts the continue here, as the coin path does in ContinueGame.
    /// </summary>
    public void ContinueGameAfterDiamondPayment()
    {
        continueCnt += 1;
        StartCoroutine(_ContinueGame());
    }

    /// <summary>
    /// After the 3 s countdown the run resumes: enemy arrows reset, the real player shown and
    /// cleaned up, the bow released, shields, gifts and full health restored, and a wave requested.
    /// </summary>
    IEnumerator _ContinueGame()
    {
        continueScreen.SetActive(false);

        StartCoroutine(_Anim321());
        yield return new WaitForSeconds(3f);

        isGameOver = false;
        isGamePaused = false;

        ResetEnemyArrows();

        player.SetActive(true);

        // Enemy arrows and blood effects stuck to the player are removed, searching two levels
        // deep under it.
        for (int k = 0; k < player.transform.childCount; k++)
        {
            Transform childLevel1 = player.transform.GetChild(k);
            if (childLevel1.childCount > 0)
            {
                for (int j = 0; j < childLevel1.childCount; j++)
                {
                    GameObject childLevel2 = childLevel1.GetChild(j).gameObject;
                    if (childLevel2.tag == "EnemyArrow" || childLevel2.tag == "BloodPS")
                    {
                        Destroy(childLevel2);
                    }
                }
            }
        }

        BowEmpty();

        shieldUse = 1;
        if (InventoryController.instance.CurrentCharacter == CharacterType.Templar
                    || InventoryController.instance.CurrentItems.Contains(ItemType.ExtraShield))
        {
            shieldUse = 2;
            shieldImage2.gameObject.SetActive(true);
        }

        shield.SetActive(false);
        shieldImage.gameObject.SetActive(true);

        InvokeRepeating("InstantiateGift", 10f, 10f);

        playerHealth = 100;
        if (InventoryController.instance.CurrentCharacter == CharacterType.Bogatyr)
            playerHealth = 200;

        playerHealthSlider.maxValue = playerHealth;

        // A helmet lost during the death sequence is replaced with a new one.
        if (!player.transform.Find("head").Find("helmet"))
        {
            CreateNewHelmet();
        }

        int soundOn = EncryptedPlayerPrefs.GetInt("MusicOn", 1);
        if (soundOn == 1)
        {
            SingletonBehaviour<BGMusicController>.instance.VolumeOn();
        }

        // This only spawns when every slot is free and no bat is left, so enemies that survived
        // the death stay and no extra wave joins them.
        InstantiateActiveEnemies();

        if (EncryptedPlayerPrefs.GetInt("ShowAd", 0) == 1 && SingletonBehaviour<FirebaseController>.instance.GetBannerAdValue())
        {
            SingletonBehaviour<AdmobController>.instance.BannerShow();
        }
    }

    /// <summary>
    /// Skips entries that were destroyed or carry no EnemyBehaviour.
    /// </summary>
    public void ResetEnemyArrows()
    {
        for (int i = 0; i < activeEnemies.Count; i++)
        {
            if (activeEnemies[i])
            {
                if (activeEnemies[i].GetComponent<EnemyBehaviour>())
                    activeEnemies[i].GetComponent<EnemyBehaviour>().ResetEnemyArrow();
            }
        }
    }

    /// <summary>
    /// Restores the endless run: counters, saved spawn slots for InstantiateEnemy, and flying enemy
    /// arrows.
    /// </summary>
    void LoadState()
    {
        score = EncryptedPlayerPrefs.GetInt("StateScore", 1);
        playerHealth = EncryptedPlayerPrefs.GetInt("StatePlayerHealth", 100);

        // For the Bogatyr a saved 100 is read as full health and raised to 200; any other
        // character is capped at 100.
        if (InventoryController.instance.CurrentCharacter == CharacterType.Bogatyr)
        {
            if (playerHealth == 100)
            {
                playerHealth = 200;
            }
        }
        else
        {
            if (playerHealth > 100)
            {
                playerHealth = 100;
            }
        }

        coinsEarned = EncryptedPlayerPrefs.GetInt("StateCoinsEarned", 0);
        continueCnt = EncryptedPlayerPrefs.GetFloat("StateContCnt", 0f);

        int numOfEnemies = EncryptedPlayerPrefs.GetInt("StateNumOfEnemies", 0);

        for (int i = 0; i < numOfEnemies; i++)
        {
            int spi = EncryptedPlayerPrefs.GetInt("StateEnemy" + i + "SPI", 0);
            loadSPIs.Add(spi);
        }

        int numOfEnemyArrows = EncryptedPlayerPrefs.GetInt("StateNumOfEnemyArrows", 0);

        for (int i = 0; i < numOfEnemyArrows; i++)
        {
            var posX = EncryptedPlayerPrefs.GetFloat("StateEnemyArrow" + i + "PosX", 0);
            var posY = EncryptedPlayerPrefs.GetFloat("StateEnemyArrow" + i + "PosY", 0);

            var velX = EncryptedPlayerPrefs.GetFloat("StateEnemyArrow" + i + "VelX", 0);
            var velY = EncryptedPlayerPrefs.GetFloat("StateEnemyArrow" + i + "VelY", 0);

            Vector3 arrowPos = new Vector3(posX, posY, 1f);
            Vector2 momentum = new Vector2(velX, velY);

            // The arrow is turned to face its saved velocity, keeping only the rotation about the
            // screen axis, and then given that velocity back.
            var flightRotation = Quaternion.LookRotation(momentum, transform.TransformDirection(Vector3.up));

            var arrow = Instantiate(enemyArrowStatePrefab, arrowPos, new Quaternion(0f, 0f, flightRotation.z, flightRotation.w));
            arrow.GetComponent<Rigidbody2D>().velocity = momentum;
        }
    }

    /// <summary>
    /// Writes the endless run under the State keys that LoadState reads.
    /// </summary>
    public void SaveState()
    {
        EncryptedPlayerPrefs.SetInt("StateScore", score);
        EncryptedPlayerPrefs.SetInt("StatePlayerHealth", playerHealth);
        EncryptedPlayerPrefs.SetInt("StateCoinsEarned", coinsEarned);
        EncryptedPlayerPrefs.SetFloat("StateContCnt", continueCnt);

        for (int i = 0; i < activeEnemies.Count; i++)
        {
            if (activeEnemies[i])
            {
                if (activeEnemies[i].GetComponent<EnemyBehaviour>())
                {
                    // Enemy keys use the list position, and the stored count is the full list
                    // length, so LoadState reads one slot per list entry.
                    var enSPI = activeEnemies[i].GetComponent<EnemyBehaviour>().SpawnPointIndex;
                    EncryptedPlayerPrefs.SetInt("StateEnemy" + i + "SPI", enSPI);
                }
            }
        }

        EncryptedPlayerPrefs.SetInt("StateNumOfEnemies", activeEnemies.Count);

        var enemyArrows = GameObject.FindGameObjectsWithTag("EnemyArrow");

        Debug.Log("eas length:  " + enemyArrows.Length);

        int cnt = 0;

        for (int i = 0; i < enemyArrows.Length; i++)
        {
            var rb = enemyArrows[i].GetComponent<Rigidbody2D>();

            // Only dynamic arrows, the ones still flying, are saved, and cnt keeps their keys
            // gapless: of five arrows with two kinematic, keys 0 to 2 are written with a count of
            // 3.
            if (!rb.isKinematic)
            {
                var posX = rb.transform.position.x;
                var posY = rb.transform.position.y;

                var velX = rb.velocity.x;
                var velY = rb.velocity.y;

                EncryptedPlayerPrefs.SetFloat("StateEnemyArrow" + cnt + "PosX", posX);
                EncryptedPlayerPrefs.SetFloat("StateEnemyArrow" + cnt + "PosY", posY);

                EncryptedPlayerPrefs.SetFloat("StateEnemyArrow" + cnt + "VelX", velX);
                EncryptedPlayerPrefs.SetFloat("StateEnemyArrow" + cnt + "VelY", velY);

                cnt++;
            }
        }

        Debug.Log("save cnt:  " + cnt);

        EncryptedPlayerPrefs.SetInt("StateNumOfEnemyArrows", cnt);

    }

    /// <summary>
    /// Same restore as LoadState, reading the StateCampaign keys.
    /// </summary>
    void LoadStateCampaign()
    {
        score = EncryptedPlayerPrefs.GetInt("StateCampaignScore", 1);
        playerHealth = EncryptedPlayerPrefs.GetInt("StateCampaignPlayerHealth", 100);

        if (InventoryController.instance.CurrentCharacter == CharacterType.Bogatyr)
        {
            if (playerHealth == 100)
            {
                playerHealth = 200;
            }
        }
        else
        {
            if (playerHealth > 100)
            {
                playerHealth = 100;
            }
        }
        
        coinsEarned = EncryptedPlayerPrefs.GetInt("StateCampaignCoinsEarned", 0);
        continueCnt = EncryptedPlayerPrefs.GetFloat("StateCampaignContCnt", 0f);

        int numOfEnemies = EncryptedPlayerPrefs.GetInt("StateCampaignNumOfEnemies", 0);
        
        for (int i = 0; i < numOfEnemies; i++)
        {
            int spi = EncryptedPlayerPrefs.GetInt("StateCampaignEnemy" + i + "SPI", 0);
            loadSPIs.Add(spi);
        }
        
        int numOfEnemyArrows = EncryptedPlayerPrefs.GetInt("StateCampaignNumOfEnemyArrows", 0);

        for (int i = 0; i < numOfEnemyArrows; i++)
        {
            var posX = EncryptedPlayerPrefs.GetFloat("StateCampaignEnemyArrow" + i + "PosX", 0);
            var posY = EncryptedPlayerPrefs.GetFloat("StateCampaignEnemyArrow" + i + "PosY", 0);

            var velX = EncryptedPlayerPrefs.GetFloat("StateCampaignEnemyArrow" + i + "VelX", 0);
            var velY = EncryptedPlayerPrefs.GetFloat("StateCampaignEnemyArrow" + i + "VelY", 0);

            Vector3 arrowPos = new Vector3(posX, posY, 1f);
            Vector2 momentum = new Vector2(velX, velY);

            var flightRotation = Quaternion.LookRotation(momentum, transform.TransformDirection(Vector3.up));

            var arrow = Instantiate(enemyArrowStatePrefab, arrowPos, new Quaternion(0f, 0f, flightRotation.z, flightRotation.w));
            arrow.GetComponent<Rigidbody2D>().velocity = momentum;
        }
    }

    /// <summary>
    /// Same layout as SaveState under the StateCampaign keys, read back by LoadStateCampaign.
    /// </summary>
    public void SaveStateCampaign()
    {
        EncryptedPlayerPrefs.SetInt("StateCampaignScore", score);
        EncryptedPlayerPrefs.SetInt("StateCampaignPlayerHealth", playerHealth);
        EncryptedPlayerPrefs.SetInt("StateCampaignCoinsEarned", coinsEarned);
        EncryptedPlayerPrefs.SetFloat("StateCampaignContCnt", continueCnt);

        for (int i = 0; i < activeEnemies.Count; i++)
        {
            if (activeEnemies[i])
            {
                if (activeEnemies[i].GetComponent<EnemyBehaviour>())
                {
                    var enSPI = activeEnemies[i].GetComponent<EnemyBehaviour>().SpawnPointIndex;
                    EncryptedPlayerPrefs.SetInt("StateCampaignEnemy" + i + "SPI", enSPI);
                }
            }
        }

        EncryptedPlayerPrefs.SetInt("StateCampaignNumOfEnemies", activeEnemies.Count);

        var enemyArrows = GameObject.FindGameObjectsWithTag("EnemyArrow");

        Debug.Log("eas length:  " + enemyArrows.Length);

        int cnt = 0;

        for (int i = 0; i < enemyArrows.Length; i++)
        {
            var rb = enemyArrows[i].GetComponent<Rigidbody2D>();

            if (!rb.isKinematic)
            {
                var posX = rb.transform.position.x;
                var posY = rb.transform.position.y;

                var velX = rb.velocity.x;
                var velY = rb.velocity.y;

                EncryptedPlayerPrefs.SetFloat("StateCampaignEnemyArrow" + cnt + "PosX", posX);
                EncryptedPlayerPrefs.SetFloat("StateCampaignEnemyArrow" + cnt + "PosY", posY);

                EncryptedPlayerPrefs.SetFloat("StateCampaignEnemyArrow" + cnt + "VelX", velX);
                EncryptedPlayerPrefs.SetFloat("StateCampaignEnemyArrow" + cnt + "VelY", velY);

                cnt++;
            }
        }

        Debug.Log("save cnt:  " + cnt);

        EncryptedPlayerPrefs.SetInt("StateCampaignNumOfEnemyArrows", cnt);
    }

    /// <summary>
    /// Leaving the scene puts the music volume back and adds the play time not counted yet (since the
    /// match began, or since the game-over screen counted it) to the play-time total.
    /// </summary>
    void OnDestroy()
    {
        int soundOn = EncryptedPlayerPrefs.GetInt("MusicOn", 1);
        if (soundOn == 1)
        {
            SingletonBehaviour<BGMusicController>.instance.VolumeOn();
        }

        SingletonBehaviour<InventoryController>.instance.Add2HoursPlayed((int)(Time.time - playTimeStart));
    }

    GameObject pstart;
}
