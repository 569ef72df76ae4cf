/*
 * Runs one networked archery duel scene over Photon, optionally against a local bot, from the
 * countdown through repeated rounds to the game-over and rematch screens. Start applies the local
 * loadout, creates the MultiSerializerScript that carries RPCs, sends the loadout and a random
 * start position, and spawns the first arrow. The serializer calls back into the public receiver
 * methods to show the enemy's items, position, name, aim and hits. Hit methods lower the shared
 * health fields, and the kill coroutines score the round, ragdoll the loser, rebuild that
 * character from its prefab and call StartNewRound. Reaching the round count ends the match with
 * coins, and each exit path asks Photon to leave the room before loading the lobby.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Scene-wide singleton through SingletonBehaviour. The four flags isGameOver, isGamePaused,
/// isPlayerDying and isEnemyDying are the shared state that Update, FixedUpdate, the sadak
/// animation and both kill coroutines read to decide whether to act.
/// </summary>
public class MultiGameContPhoton : SingletonBehaviour<MultiGameContPhoton>
{
    /// <summary>
    /// Confirmation panel opened by ButtonHome and closed by the two sure-leave buttons.
    /// </summary>
    [SerializeField] GameObject sureLeaveScreen;

    //bot prefab
    [SerializeField] GameObject botContPrefab;

    /// <summary>
    /// Countdown label whose scale and alpha _Anim321Part drives through LeanTween.
    /// </summary>
    [SerializeField] Text countDownText;

    /// <summary>
    /// Seconds the bow's arm and arrow children stay hidden after each new arrow. Other scripts
    /// read it through ArrowStartAnimTime.
    /// </summary>
    float arrowStartAnimTime = 1f;
    [SerializeField] Text playerNameText;
    [SerializeField] Text enemyNameText;
    [SerializeField] GameObject playerPrefab;
    [SerializeField] GameObject enemyPrefab;
    /// <summary>
    /// Indexed by pull stage: 0 for idle and stage 1, 1 to 3 for stages 2 to 4, and 4 for the
    /// shield pose. Each bow-state method swaps the bow object for an instance of one of these.
    /// </summary>
    [SerializeField] GameObject[] playerBowPrefabs;
    [SerializeField] GameObject[] enemyBowPrefabs;

    /// <summary>
    /// Chosen in SetCurrentItems from arrowPrefabs by the current arrow type. Its name is what
    /// PhotonNetwork.Instantiate receives.
    /// </summary>
    GameObject arrowPrefab;
    [SerializeField] GameObject player;
    [SerializeField] GameObject enemy;
    [SerializeField] GameObject playerBow;
    [SerializeField] GameObject enemyBow;
    [SerializeField] GameObject playerHead;
    [SerializeField] GameObject enemyHead;
    /// <summary>
    /// Indexed by ArrowType value. EnemyCurrentItemsListReceived checks the enemy's arrow index
    /// against this array's length.
    /// </summary>
    [SerializeField] GameObject[] arrowPrefabs;
    [SerializeField] GameObject playerStartArrow;
    /// <summary>
    /// Per-stage sprites for the local bow, filled in SetCurrentItems from the bowNSprites arrays
    /// by bow type. emptyBow and bow1 hold the same sprite.
    /// </summary>
    Sprite emptyBow;
    Sprite bow1;
    Sprite bow2;
    Sprite bow3;
    Sprite bow4;
    /// <summary>
    /// Per-stage sprites for the enemy bow, filled in SetCurrentItemsEnemy from the enemy's bow
    /// type.
    /// </summary>
    Sprite enemyBow1;
    Sprite enemyBow2;
    Sprite enemyBow3;
    Sprite enemyBow4;
    /// <summary>
    /// Each arrow this client has spawned since the last kill. The kill coroutines network-destroy
    /// those whose Rigidbody2D is kinematic and then replace the list.
    /// </summary>
    List<GameObject> playerArrows;
    /// <summary>
    /// Last random player position and the enemy's mirrored position. Respawned characters are
    /// instantiated at these points.
    /// </summary>
    Vector3 playerPos;
    Vector3 enemyPos;
    GameObject activeArrow;
    [SerializeField] Slider playerHealthSlider;
    [SerializeField] Slider enemyHealthSlider;
    [SerializeField] Text playerScoreText;
    [SerializeField] Text enemyScoreText;
    /// <summary>
    /// Both start at 100 each round. A body hit subtracts 50, a leg hit 34, a head shot sets 0 and
    /// each flame tick subtracts 1, so values below zero are possible.
    /// </summary>
    int playerHealth;
    int enemyHealth;
    /// <summary>
    /// Round wins, stored as ObscuredInt. Reaching rounds ends the match.
    /// </summary>
    ObscuredInt playerScore;
    ObscuredInt enemyScore;
    /// <summary>
    /// Rigidbody that gets the 800-unit push in the kill animation. The hit methods or the
    /// SetLast...Part setters set it, and the body is used when it is null.
    /// </summary>
    Rigidbody2D lastShotEnemyPart;
    Rigidbody2D lastShotPlayerPart;
    public GameObject PlayerHead { get { return playerHead; } }
    public GameObject ArrowPrefab { get { return arrowPrefab; } }
    public Vector3 PlayerPos { get { return playerPos; } }
    public float ArrowStartAnimTime { get { return arrowStartAnimTime; } }
    public bool IsGameOver { get { return isGameOver; } }
    public bool IsGamePaused { get { return isGamePaused; } }
    public byte BowState { get { return bowState; } }

    byte bowState = 0; //O: idle, 1: pulling 1, 2: pulling 2, 3: pulling 3, 4: pulling 4, 5: shield active

    [SerializeField] GameObject gameOverScreen;
    [SerializeField] Text gameOverText;
    [SerializeField] Text coinEarnedText;
    [SerializeField] GameObject tickImage;

    [SerializeField] GameObject rematchScreen;
    [SerializeField] Text rematchText;

    bool isGameOver = false;
    bool isGamePaused = false;
    bool isPlayerDying = false;
    bool isEnemyDying = false;
    /// <summary>
    /// Counts FixedUpdate steps so the enemy-presence check runs only on every tenth step.
    /// </summary>
    int fixedCounter = 0;

    /// <summary>
    /// Null until three seconds into Start. SetRandomPosition and the RPC senders use it, so they
    /// can run only after that.
    /// </summary>
    MultiSerializerScript ms;

    /// <summary>
    /// Time.time at Start, used to report the whole seconds played.
    /// </summary>
    float playTimeStart;

    /// <summary>
    /// Set by ReceivedRematchRPC and polled by _WaitForRematch.
    /// </summary>
    bool rematchRPCreceived = false;
    bool rematchAcceptedByEnemy = false;

    [SerializeField] Sprite[] shieldSprites;

    [SerializeField] Sprite[] shieldImageNormalSprites;
    [SerializeField] Sprite[] shieldImagePressedSprites;
    Sprite shieldImageNormalSprite;
    Sprite shieldImagePressedSprite;
    CircleCollider2D shieldCollider;
    CircleCollider2D enemyShieldCollider;

    [SerializeField] Sprite[] sadakSprites;
    [SerializeField] Sprite[] enemySadakSprites;
    [SerializeField] Sprite[] helmetSprites;
    [SerializeField] Sprite[] enemyHelmetSprites;
    [SerializeField] Sprite[] armorSprites;
    [SerializeField] Sprite[] enemyArmorSprites;
    [SerializeField] Sprite[] arrowUpSprites;
    [SerializeField] Sprite[] arrowDownSprites;
    [SerializeField] Sprite[] arrowRightSprites;

    [SerializeField] Sprite[] bow1Sprites;
    [SerializeField] Sprite[] enemyBow1Sprites;
    [SerializeField] Sprite[] bow2Sprites;
    [SerializeField] Sprite[] enemyBow2Sprites;
    [SerializeField] Sprite[] bow3Sprites;
    [SerializeField] Sprite[] enemyBow3Sprites;
    [SerializeField] Sprite[] bow4Sprites;
    [SerializeField] Sprite[] enemyBow4Sprites;

    public GameObject PlayerBow { get { return playerBow; } }
    public GameObject EnemyBow { get { return enemyBow; } }
    public GameObject EnemyHead { get { return enemyHead; } }
    public Sprite[] ArrowRightSprites { get { return arrowRightSprites; } }
    public BowType EnemyBowType { get { return enemyBowType; } }
    public ArrowType EnemyArrowType { get { return enemyArrowType; } }

    /// <summary>
    /// Enemy loadout decoded from the items RPC. Until a valid list arrives, each field holds its
    /// enum's zero value.
    /// </summary>
    BowType enemyBowType;
    HelmetType enemyHelmetType;
    ArmorType enemyArmorType;
    ArrowType enemyArrowType;
    ShieldType enemyShieldType;
    float enemyShieldProtectionTime;

    /// <summary>
    /// Names of the last arrows that hit the enemy and the player. A hit whose arrow name matches
    /// is ignored, and body and leg hits share one name, so a single arrow deals damage once.
    /// </summary>
    string lastArrowName = null;
    string lastEnemyArrowName = null;

    /// <summary>
    /// Score that ends the match. If both sides reach it, the result is a draw.
    /// </summary>
    int rounds = 10; // round count of the game

    int shieldUse = 1;

    //Pstart
    GameObject pstart;

    /// <summary>
    /// Written as a coroutine so Start can wait out the three-second countdown before it joins the
    /// network exchange.
    /// </summary>
    IEnumerator Start ()
    {
        playerHealth = 100;
        enemyHealth = 100;

        // Bot mode also skips the opponent-left check in Update and lets the hit methods start the
        // player's death directly.
        if (SingletonBehaviour<InventoryController>.instance.MultiPlayWithBot)
        {
            // start bot controller
            Instantiate(botContPrefab);
        }

        playTimeStart = Time.time;

        // set player name
        string playerName = EncryptedPlayerPrefs.GetString("MultiPlayerName", string.Empty);
        playerNameText.text = playerName;

        // set current selected items in multiplayer
        SetCurrentItems();

        // The countdown runs in parallel. The 3 s wait below matches its three one-second steps.
        StartCoroutine(_Anim321());
        yield return new WaitForSeconds(3f);

		// Resumes delivery of incoming Photon messages, so RPCs from the other side start arriving
		// once the serializer is about to exist.
		PhotonNetwork.isMessageQueueRunning = true;
        // The serializer is created before SetRandomPosition because that method sends its RPC
        // through ms.
        ms = PhotonNetwork.Instantiate("MultiSerializer", Vector3.zero, Quaternion.identity, 0).GetComponent<MultiSerializerScript>();

        // send current selected items via rpc
        // order is important. see "EnemyCurrentItemsListReceived"
        int[] items = {
            (int)SingletonBehaviour<InventoryController>.instance.CurrentBow,
            (int)SingletonBehaviour<InventoryController>.instance.CurrentHelmet,
            (int)SingletonBehaviour<InventoryController>.instance.CurrentArmor,
            (int)SingletonBehaviour<InventoryController>.instance.CurrentArrow,
            (int)SingletonBehaviour<InventoryController>.instance.CurrentShield
        };
        ms.SendCurrentItemsRPC(items);

        // Also sends the chosen position and the local name through ms.
        SetRandomPosition();

        // Cached so the kill coroutines can respawn each character at its last position.
        playerPos = player.transform.position;
        enemyPos = enemy.transform.position;
        playerArrows = new List<GameObject>();

        // Needs playerArrows created first, because InstantiatePlayerArrow adds the new arrow to
        // it.
        InstantiatePlayerArrow();

        playerScore = 0;
        playerScoreText.text = string.Empty + playerScore;
        enemyScore = 0;
        enemyScoreText.text = string.Empty + enemyScore;

        PhotonNetwork.BackgroundTimeout = 5f;
	}

    void Update()
    {
        // The sliders mirror health on every frame, including during pauses, so flame ticks and
        // kills stay visible.
        playerHealthSlider.value = playerHealth;
        enemyHealthSlider.value = enemyHealth;

        // Checked before the pause return so flame damage that brings the enemy to zero still
        // kills. _KillEnemyAnim sets isEnemyDying as soon as it starts, so this fires once per
        // death.
        if (!isEnemyDying && enemyHealth <= 0)
            StartCoroutine(_KillEnemyAnim());

        if (isGameOver || isGamePaused)
            return;

        if (Input.GetKeyDown(KeyCode.Escape))
            ButtonHome();

        // Outside bot mode, a room with fewer than two players means the opponent has left.
        // _EnemyLeftRoom sets isGameOver on its first step, so the early return above stops
        // repeated starts.
        if (!SingletonBehaviour<InventoryController>.instance.MultiPlayWithBot && PhotonNetwork.room.PlayerCount < 2)
            StartCoroutine(_EnemyLeftRoom());

        if (!isGameOver)
        {
            // arrow thrown
            if (activeArrow != null && activeArrow.GetComponent<ArrowMovementPhoton>().isThrown)
            {
                // Once the current arrow reports isThrown, a new arrow replaces activeArrow, so
                // the next frame checks the new, unthrown one.
                InstantiatePlayerArrow();
            }
        }
    }

    void FixedUpdate()
    {
        if (isGameOver || isGamePaused)
            return;

        // At Unity's default 0.02 s fixed step, the check below runs about every 0.2 s.
        fixedCounter++;
        if (fixedCounter % 10 == 0)
        {
            // An inactive enemy means its start position has not arrived yet, since a new enemy is
            // created inactive after each round. Requiring ms means nothing happens before Start
            // has created it.
            if (!enemy.activeSelf && ms && PhotonNetwork.room.PlayerCount == 2)
            {
                if (SingletonBehaviour<InventoryController>.instance.MultiPlayWithBot)
                {
                    // With a bot, no RPC arrives. The enemy's own position goes through
                    // SetEnemyStartPosition, which mirrors it and activates the enemy.
                    SetEnemyStartPosition(enemy.transform.position);
                }
                else {
                    // Otherwise the serializer is recreated and a position-and-name request is
                    // sent. This repeats every tenth step until SetEnemyStartPosition activates
                    // the enemy.
                    PhotonNetwork.Destroy(ms.gameObject);
                    ms = PhotonNetwork.Instantiate("MultiSerializer", Vector3.zero, Quaternion.identity, 0).GetComponent<MultiSerializerScript>();
                    ms.SendPosAndNameRequestRPC();
                }
                // Reset only when the check fires. Otherwise the counter keeps rising, and the
                // modulo still picks every tenth step.
                fixedCounter = 0;
            }
        }
    }

    /// <summary>
    /// Backgrounding the app forfeits the match by leaving the room.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (pause)
            StartCoroutine(_LeaveRoom());
    }

    /// <summary>
    /// Applies the local loadout to the current player objects. It runs at Start and again after
    /// each respawn, because the player is rebuilt from playerPrefab.
    /// </summary>
    void SetCurrentItems ()
    {
        // set arrow
        arrowPrefab = arrowPrefabs[(int)SingletonBehaviour<InventoryController>.instance.CurrentArrow];

        // set helmet
        playerHead.transform.Find("helmet").GetComponent<SpriteRenderer>().sprite = helmetSprites[(int)SingletonBehaviour<InventoryController>.instance.CurrentHelmet];

        // set armor
        player.transform.Find("body1").GetComponent<SpriteRenderer>().sprite = armorSprites[(int)SingletonBehaviour<InventoryController>.instance.CurrentArmor];

        // set bow & arrow up & sadak
        BowType bowType = SingletonBehaviour<InventoryController>.instance.CurrentBow;
        // An expired Chukonu, with remaining time below zero, is returned. CurrentBow is then read
        // again, so the sprites below use whatever bow the inventory now reports.
        if (bowType == BowType.Chukonu && SingletonBehaviour<InventoryController>.instance.GetChukonuRemainingTime() < 0)
        {
            SingletonBehaviour<InventoryController>.instance.BowReturn(BowType.Chukonu);
            bowType = SingletonBehaviour<InventoryController>.instance.CurrentBow;
        }
        //bow
        playerBow.GetComponent<SpriteRenderer>().sprite = bow1Sprites[(int)bowType];
        //arrow
        playerBow.transform.Find("Arrow").GetComponent<SpriteRenderer>().sprite = arrowUpSprites[(int)bowType];
        //sadak
        player.transform.Find("body1").Find("sadak").GetComponent<SpriteRenderer>().sprite = sadakSprites[(int)bowType];

        // set arrow fire buff
        if (SingletonBehaviour<InventoryController>.instance.CurrentArrow == ArrowType.Flamed)
            playerBow.transform.Find("Arrow").Find("fireAnim").gameObject.SetActive(true);
        else if (SingletonBehaviour<InventoryController>.instance.CurrentArrow == ArrowType.Strong)
            playerBow.transform.Find("Arrow").Find("strongAnim").gameObject.SetActive(true);

        // bow pull sprites
        emptyBow = bow1Sprites[(int)bowType];
        bow1 = bow1Sprites[(int)bowType];
        bow2 = bow2Sprites[(int)bowType];
        bow3 = bow3Sprites[(int)bowType];
        bow4 = bow4Sprites[(int)bowType];
    }

    /// <summary>
    /// Receives the five-entry list in the order Start sends it: bow, helmet, armor, arrow, shield.
    /// </summary>
    public void EnemyCurrentItemsListReceived(int[] items)
    {
        // The bow index must fit every array it later indexes. The shield value is cast without a
        // range check because no array here is indexed by it. Example: bow 2 with an
        // enemyBow3Sprites of length 2 rejects the whole list.
        if (items != null && items.Length == 5 &&
            IsIndexIn(items[0], enemyBow1Sprites, enemyBow2Sprites, enemyBow3Sprites, enemyBow4Sprites,
                arrowDownSprites, arrowRightSprites, enemySadakSprites) &&
            IsIndexIn(items[1], enemyHelmetSprites) &&
            IsIndexIn(items[2], enemyArmorSprites) &&
            IsIndexIn(items[3], arrowPrefabs))
        {
            enemyBowType = (BowType)items[0];
            enemyHelmetType = (HelmetType)items[1];
            enemyArmorType = (ArmorType)items[2];
            enemyArrowType = (ArrowType)items[3];
            enemyShieldType = (ShieldType)items[4];
        }
        // Runs even when the list is rejected, so the enemy then shows the previous or default
        // loadout.
        SetCurrentItemsEnemy();
    }

    /// <summary>
    /// Returns true only when index is non-negative and below the length of every array. A null
    /// array fails the check, and with no arrays passed any non-negative index passes. Example:
    /// index 3 with lengths 5 and 3 returns false at the second array.
    /// </summary>
    private static bool IsIndexIn(int index, params System.Array[] arrays)
    {
        if (index < 0)
            return false;
        foreach (System.Array a in arrays)
        {
            if (a == null || index >= a.Length)
                return false;
        }
        return true;
    }

    /// <summary>
    /// _KillEnemyAnim calls this on each new enemy instance, after refreshing the enemyBow and
    /// enemyHead references it writes through.
    /// </summary>
    public void SetCurrentItemsEnemy ()
    {
        // set bow pull sprites
        enemyBow1 = enemyBow1Sprites[(int)enemyBowType];
        enemyBow2 = enemyBow2Sprites[(int)enemyBowType];
        enemyBow3 = enemyBow3Sprites[(int)enemyBowType];
        enemyBow4 = enemyBow4Sprites[(int)enemyBowType];

        // set current enemy bow sprite
        enemyBow.GetComponent<SpriteRenderer>().sprite = enemyBow1;

        // set current enemy arrow sprite
        enemyBow.transform.Find("arrow").GetComponent<SpriteRenderer>().sprite = arrowDownSprites[(int)enemyBowType];

        // set sadak
        enemy.transform.Find("body").Find("sadak").
            GetComponent<SpriteRenderer>().sprite = enemySadakSprites[(int)enemyBowType];

        // set helmet
        enemyHead.transform.Find("helmet").GetComponent<SpriteRenderer>().
            sprite = enemyHelmetSprites[(int)enemyHelmetType];

        // set armor
        enemy.transform.Find("body").GetComponent<SpriteRenderer>().
            sprite = enemyArmorSprites[(int)enemyArmorType];

        // set arrow fire buff
        if (enemyArrowType == ArrowType.Flamed)
            enemyBow.transform.Find("arrow").Find("fireAnim").gameObject.SetActive(true);
        else if (enemyArrowType == ArrowType.Strong)
            enemyBow.transform.Find("arrow").Find("strongAnim").gameObject.SetActive(true);
    }

    /// <summary>
    /// Answers the other side's position request. No answer is sent during a pause or after game
    /// over, so requests go unanswered during kill animations and after the match.
    /// </summary>
    public void PosAndNameReqReceived()
    {
        if (isGameOver || isGamePaused)
            return;

        string playerName = EncryptedPlayerPrefs.GetString("MultiPlayerName", string.Empty);
        ms.SendPlayerPosAndNAmeRPC(player.transform.position, playerName);
    }

    /// <summary>
    /// Puts the player at a random point with x from -6 to -3 and y from -3 to 1. It then pins the
    /// health slider to that point and sends the position and name through ms.
    /// </summary>
    void SetRandomPosition()
    {
        float randomX = Random.Range(-6f, -3f);
        float randomY = Random.Range(-3f, 1f);
        player.transform.position = new Vector3(randomX, randomY, 0f);
        playerPos = player.transform.position;

        // set health bar position
        Vector3 healthBarPos = Camera.main.WorldToScreenPoint(new Vector3(player.transform.position.x - .1f, player.transform.position.y+1.7f, player.transform.position.z));
        playerHealthSlider.transform.position = healthBarPos;

        // send rpc
        string playerName = EncryptedPlayerPrefs.GetString("MultiPlayerName", string.Empty);
        ms.SendPlayerPosAndNAmeRPC(player.transform.position, playerName);
    }

    /// <summary>
    /// Mirrors the received x across the vertical axis and adds 0.3, so a sent position (-4, 0, 0)
    /// places the enemy at (4.3, 0, 0). Activating the enemy ends FixedUpdate's polling, and
    /// enemyPos becomes where the next enemy respawns.
    /// </summary>
    public void SetEnemyStartPosition(Vector3 pos)
    {
        enemy.transform.position = new Vector3(-pos.x+.3f, pos.y, pos.z);
        enemy.SetActive(true);

		enemyPos = enemy.transform.position;
		// The enemy's bar is offset 0.1 to the right, opposite to the player's.
		Vector3 healthBarPos = Camera.main.WorldToScreenPoint(new Vector3(enemyPos.x+.1f, enemyPos.y+1.7f, enemyPos.z));
		enemyHealthSlider.transform.position = healthBarPos;
		enemyHealthSlider.gameObject.SetActive (true);
	}

    public void SetEnemyName(string eName)
    {
        SingletonBehaviour<InventoryController>.instance.MultiEnemyName = eName;
        enemyNameText.text = eName;
    }

    /// <summary>
    /// This is the only way into _KillPlayerAnim, which does not check isPlayerDying itself.
    /// Callers therefore check it, as the bot-mode hit methods do.
    /// </summary>
    public void PlayerKilled()
    {
        StartCoroutine(_KillPlayerAnim());
    }

    /// <summary>
    /// Copies only the z and w components of q to the bow. The head gets half of z with the same w,
    /// so it turns less than the bow. The method then moves activeArrow onto the bow's Arrow child,
    /// so it needs a live activeArrow.
    /// </summary>
    public void ChangeBowRotation(Quaternion q)
    {
        //bow
        playerBow.transform.rotation = new Quaternion(0, 0, q.z, q.w);

        //head
        playerHead.transform.rotation = new Quaternion(0, 0, (q.z / 2f), q.w);

        //arrow
        activeArrow.transform.position = playerBow.transform.Find("Arrow").position;
    }

    /// <summary>
    /// Takes an angle in degrees from 0 to 360 and folds values over 180 into the negative range,
    /// then negates. Example: 270 becomes -90, so the bow is set to z 90 and the head to z 45.
    /// </summary>
    public void ChangeEnemyBowRotation(float syncRotation)
    { 
        if (syncRotation > 180f)
            syncRotation -= 360f;
        
        //bow
        enemyBow.transform.rotation = Quaternion.Euler(0f, 0f, -syncRotation);

        //head
        enemyHead.transform.rotation = Quaternion.Euler(0f, 0f, -syncRotation/2f);
    }

    //ARROW INSTANTIATE
    void InstantiatePlayerArrow()
    {
        // sadak anim
        StartCoroutine(_SadakAnimation());

        // get position
        Vector3 arrowSpawnPos = playerBow.transform.Find("Arrow").position;

        // instantiate
        activeArrow = PhotonNetwork.Instantiate(arrowPrefab.name, arrowSpawnPos, Quaternion.identity, 0);

        // set arrow sprite
        int bowId = (int)SingletonBehaviour<InventoryController>.instance.CurrentBow;
        // The arrow sprite is picked by bow type, not arrow type.
        activeArrow.GetComponent<SpriteRenderer>().sprite = arrowRightSprites[bowId];

        // set volume mute or not
        int sfxOn = EncryptedPlayerPrefs.GetInt("SFXOn", 1);
        // Only a flamed arrow has its AudioSource muted when SFXOn is 0. Other arrow types keep
        // their spawned volume.
        if (SingletonBehaviour<InventoryController>.instance.CurrentArrow == ArrowType.Flamed && sfxOn == 0)
            activeArrow.GetComponent<AudioSource>().volume = 0f;

        // add list
        playerArrows.Add(activeArrow);
    }

    /// <summary>
    /// Shows the playerStartArrow effect and hides the bow's right arm, hand and arrow for
    /// arrowStartAnimTime, then restores them. playerBow is read after the wait, so if a bow-state
    /// method replaced the bow meanwhile, the new bow's children are the ones shown.
    /// </summary>
    IEnumerator _SadakAnimation()
    {
        // Kept in pstart so StartNewRound and _KillPlayerAnim can remove it early.
        pstart = Instantiate(playerStartArrow);
        playerBow.transform.Find("upperArmRight").gameObject.SetActive(false);
        playerBow.transform.Find("lowerArmRight").gameObject.SetActive(false);
        playerBow.transform.Find("handRight").gameObject.SetActive(false);
        playerBow.transform.Find("Arrow").gameObject.SetActive(false);
        yield return new WaitForSeconds(arrowStartAnimTime);
        Destroy(pstart);
        if (!isGameOver)
        {
            // Means "not both paused and player dying". During the enemy's death the parts come
            // back; during the player's own death they stay hidden.
            if (!isGamePaused || (isGamePaused && !isPlayerDying))
            {
                playerBow.transform.Find("upperArmRight").gameObject.SetActive(true);
                playerBow.transform.Find("lowerArmRight").gameObject.SetActive(true);
                playerBow.transform.Find("handRight").gameObject.SetActive(true);
                playerBow.transform.Find("Arrow").gameObject.SetActive(true);
            }
        }
    }

    // After a throw: the stage-1 bow with the empty bow sprite, and the bow back to idle.
    public void BowEmpty()
    {
        // Each bow-state method destroys and recreates playerBow, so any stored reference to the
        // previous bow object stops being valid.
        Destroy(playerBow);
        playerBow = Instantiate(playerBowPrefabs[0]);
        playerBow.transform.SetParent(player.transform);
        // All the player bow-state methods use this same local offset, so change them together.
        playerBow.transform.localPosition = new Vector3(-.23f, .45f, -1f);
        playerBow.GetComponent<SpriteRenderer>().sprite = emptyBow;
        int bowId = (int)SingletonBehaviour<InventoryController>.instance.CurrentBow;
        playerBow.transform.Find("Arrow").GetComponent<SpriteRenderer>().sprite = arrowUpSprites[bowId];
        if (SingletonBehaviour<InventoryController>.instance.CurrentArrow == ArrowType.Flamed)
            playerBow.transform.Find("Arrow").Find("fireAnim").gameObject.SetActive(true);
        else if (SingletonBehaviour<InventoryController>.instance.CurrentArrow == ArrowType.Strong)
            playerBow.transform.Find("Arrow").Find("strongAnim").gameObject.SetActive(true);
        // Read through BowState. 0 marks idle.
        bowState = 0;
    }

    /// <summary>
    /// Same as BowEmpty plus the stage-1 pull sound. BowPull2 to BowPull4 follow the same pattern
    /// with prefabs 1 to 3, sprites bow2 to bow4 and bowState 2 to 4.
    /// </summary>
    public void BowPull1()
    {
        Destroy(playerBow);
        playerBow = Instantiate(playerBowPrefabs[0]);
        playerBow.transform.SetParent(player.transform);
        playerBow.transform.localPosition = new Vector3(-.23f, .45f, -1f);
        SingletonBehaviour<SoundController>.instance.PlayYayGerme1Sound(0f);
        playerBow.GetComponent<SpriteRenderer>().sprite = bow1;
        int bowId = (int)SingletonBehaviour<InventoryController>.instance.CurrentBow;
        playerBow.transform.Find("Arrow").GetComponent<SpriteRenderer>().sprite = arrowUpSprites[bowId];
        if (SingletonBehaviour<InventoryController>.instance.CurrentArrow == ArrowType.Flamed)
            playerBow.transform.Find("Arrow").Find("fireAnim").gameObject.SetActive(true);
        else if (SingletonBehaviour<InventoryController>.instance.CurrentArrow == ArrowType.Strong)
            playerBow.transform.Find("Arrow").Find("strongAnim").gameObject.SetActive(true);
        bowState = 1;
    }

    public void BowPull2()
    {
        Destroy(playerBow);
        playerBow = Instantiate(playerBowPrefabs[1]);
        playerBow.transform.SetParent(player.transform);
        playerBow.transform.localPosition = new Vector3(-.23f, .45f, -1f);
        // The sound and sprite change with the stage. The arrow sprite and buff are applied again
        // to the new instance from the loadout.
        SingletonBehaviour<SoundController>.instance.PlayYayGerme2Sound(0f);
        playerBow.GetComponent<SpriteRenderer>().sprite = bow2;
        int bowId = (int)SingletonBehaviour<InventoryController>.instance.CurrentBow;
        playerBow.transform.Find("Arrow").GetComponent<SpriteRenderer>().sprite = arrowUpSprites[bowId];
        if (SingletonBehaviour<InventoryController>.instance.CurrentArrow == ArrowType.Flamed)
            playerBow.transform.Find("Arrow").Find("fireAnim").gameObject.SetActive(true);
        else if (SingletonBehaviour<InventoryController>.instance.CurrentArrow == ArrowType.Strong)
            playerBow.transform.Find("Arrow").Find("strongAnim").gameObject.SetActive(true);
        bowState = 2;
    }

    public void BowPull3()
    {
        Destroy(playerBow);
        playerBow = Instantiate(playerBowPrefabs[2]);
        playerBow.transform.SetParent(player.transform);
        playerBow.transform.localPosition = new Vector3(-.23f, .45f, -1f);
        SingletonBehaviour<SoundController>.instance.PlayYayGerme3Sound(0f);
        playerBow.GetComponent<SpriteRenderer>().sprite = bow3;
        int bowId = (int)SingletonBehaviour<InventoryController>.instance.CurrentBow;
        playerBow.transform.Find("Arrow").GetComponent<SpriteRenderer>().sprite = arrowUpSprites[bowId];
        if (SingletonBehaviour<InventoryController>.instance.CurrentArrow == ArrowType.Flamed)
            playerBow.transform.Find("Arrow").Find("fireAnim").gameObject.SetActive(true);
        else if (SingletonBehaviour<InventoryController>.instance.CurrentArrow == ArrowType.Strong)
            playerBow.transform.Find("Arrow").Find("strongAnim").gameObject.SetActive(true);
        bowState = 3;
    }

    public void BowPull4()
    {
        Destroy(playerBow);
        playerBow = Instantiate(playerBowPrefabs[3]);
        playerBow.transform.SetParent(player.transform);
        playerBow.transform.localPosition = new Vector3(-.23f, .45f, -1f);
        SingletonBehaviour<SoundController>.instance.PlayYayGerme4Sound(0f);
        playerBow.GetComponent<SpriteRenderer>().sprite = bow4;
        int bowId = (int)SingletonBehaviour<InventoryController>.instance.CurrentBow;
        playerBow.transform.Find("Arrow").GetComponent<SpriteRenderer>().sprite = arrowUpSprites[bowId];
        if (SingletonBehaviour<InventoryController>.instance.CurrentArrow == ArrowType.Flamed)
            playerBow.transform.Find("Arrow").Find("fireAnim").gameObject.SetActive(true);
        else if (SingletonBehaviour<InventoryController>.instance.CurrentArrow == ArrowType.Strong)
            playerBow.transform.Find("Arrow").Find("strongAnim").gameObject.SetActive(true);
        bowState = 4;
    }

    /// <summary>
    /// Shield pose uses prefab 4 with the stage-1 sprite and bowState 5. It sets no arrow sprite or
    /// buff and plays no sound.
    /// </summary>
    public void BowPullShieldActive()
    {
        Destroy(playerBow);
        playerBow = Instantiate(playerBowPrefabs[4]);
        playerBow.transform.SetParent(player.transform);
        playerBow.transform.localPosition = new Vector3(-.23f, .45f, -1f);
        playerBow.GetComponent<SpriteRenderer>().sprite = bow1;
        bowState = 5;
    }

    /// <summary>
    /// Enemy counterpart of BowPull1. It uses the enemy bow offset (0.014, 0.466, -1) and the
    /// loadout from SetCurrentItemsEnemy, and it records no state value.
    /// </summary>
    public void BowPullEnemy1()
    {
        Destroy(enemyBow);
        enemyBow = Instantiate(enemyBowPrefabs[0]);
        enemyBow.transform.SetParent(enemy.transform);
        enemyBow.transform.localPosition = new Vector3(0.014f, .466f, -1f);
        SingletonBehaviour<SoundController>.instance.PlayYayGerme1Sound(0f);
        enemyBow.GetComponent<SpriteRenderer>().sprite = enemyBow1;
        int bowId = (int)enemyBowType;
        enemyBow.transform.Find("arrow").GetComponent<SpriteRenderer>().sprite = arrowDownSprites[bowId];
        // set arrow fire buff
        if (enemyArrowType == ArrowType.Flamed)
            enemyBow.transform.Find("arrow").Find("fireAnim").gameObject.SetActive(true);
        else if (enemyArrowType == ArrowType.Strong)
            enemyBow.transform.Find("arrow").Find("strongAnim").gameObject.SetActive(true);
    }

    public void BowPullEnemy2()
    {
        Destroy(enemyBow);
        enemyBow = Instantiate(enemyBowPrefabs[1]);
        enemyBow.transform.SetParent(enemy.transform);
        enemyBow.transform.localPosition = new Vector3(0.014f, .466f, -1f);
        SingletonBehaviour<SoundController>.instance.PlayYayGerme2Sound(0f);
        enemyBow.GetComponent<SpriteRenderer>().sprite = enemyBow2;
        int bowId = (int)enemyBowType;
        enemyBow.transform.Find("arrow").GetComponent<SpriteRenderer>().sprite = arrowDownSprites[bowId];
        // set arrow fire buff
        if (enemyArrowType == ArrowType.Flamed)
            enemyBow.transform.Find("arrow").Find("fireAnim").gameObject.SetActive(true);
        else if (enemyArrowType == ArrowType.Strong)
            enemyBow.transform.Find("arrow").Find("strongAnim").gameObject.SetActive(true);
    }

    public void BowPullEnemy3()
    {
        Destroy(enemyBow);
        enemyBow = Instantiate(enemyBowPrefabs[2]);
        enemyBow.transform.SetParent(enemy.transform);
        enemyBow.transform.localPosition = new Vector3(0.014f, .466f, -1f);
        SingletonBehaviour<SoundController>.instance.PlayYayGerme3Sound(0f);
        enemyBow.GetComponent<SpriteRenderer>().sprite = enemyBow3;
        int bowId = (int)enemyBowType;
        enemyBow.transform.Find("arrow").GetComponent<SpriteRenderer>().sprite = arrowDownSprites[bowId];
        // set arrow fire buff
        if (enemyArrowType == ArrowType.Flamed)
            enemyBow.transform.Find("arrow").Find("fireAnim").gameObject.SetActive(true);
        else if (enemyArrowType == ArrowType.Strong)
            enemyBow.transform.Find("arrow").Find("strongAnim").gameObject.SetActive(true);
    }

    public void BowPullEnemy4()
    {
        Destroy(enemyBow);
        enemyBow = Instantiate(enemyBowPrefabs[3]);
        enemyBow.transform.SetParent(enemy.transform);
        enemyBow.transform.localPosition = new Vector3(0.014f, .466f, -1f);
        SingletonBehaviour<SoundController>.instance.PlayYayGerme4Sound(0f);
        enemyBow.GetComponent<SpriteRenderer>().sprite = enemyBow4;
        int bowId = (int)enemyBowType;
        enemyBow.transform.Find("arrow").GetComponent<SpriteRenderer>().sprite = arrowDownSprites[bowId];
        // set arrow fire buff
        if (enemyArrowType == ArrowType.Flamed)
            enemyBow.transform.Find("arrow").Find("fireAnim").gameObject.SetActive(true);
        else if (enemyArrowType == ArrowType.Strong)
            enemyBow.transform.Find("arrow").Find("strongAnim").gameObject.SetActive(true);
    }

    /// <summary>
    /// Enemy shield pose with prefab 4 and the stage-1 enemy sprite. No arrow sprite is set.
    /// </summary>
    public void BowPullEnemyShieldActive()
    {
        Destroy(enemyBow);
        enemyBow = Instantiate(enemyBowPrefabs[4]);
        enemyBow.transform.SetParent(enemy.transform);
        enemyBow.transform.localPosition = new Vector3(0.014f, .466f, -1f);
        enemyBow.GetComponent<SpriteRenderer>().sprite = enemyBow1;
    }

	//SHOTS
	public void PlayerHeadShot ()
	{
		// A head shot zeroes health. Outside bot mode, the death itself starts only when
		// PlayerKilled is called.
		playerHealth = 0;
		lastShotPlayerPart = playerHead.GetComponent<Rigidbody2D>();
		SingletonBehaviour<SoundController>.instance.PlayHitHeadSound(0f);
        if (SingletonBehaviour<InventoryController>.instance.MultiPlayWithBot && isPlayerDying == false)
            PlayerKilled();
	}

    /// <summary>
    /// Body hit for 50 from the named enemy arrow. The name check makes repeated contacts from one
    /// arrow count once. From full health, two different arrows kill: 100 - 50 - 50 = 0.
    /// </summary>
    public void PlayerBodyShot(string aName)
    {
        if (lastEnemyArrowName != aName)
        {
            lastEnemyArrowName = aName;
            playerHealth -= 50;
            lastShotPlayerPart = player.transform.Find("body1").GetComponent<Rigidbody2D>();
            // The burn happens only when the enemy's arrow type is Flamed. It starts after the 50
            // is taken, so it ticks down from the reduced health.
            if (enemyArrowType == ArrowType.Flamed)
            {
                StartCoroutine(_FlamedArrowShotPlayer());
            }
            SingletonBehaviour<SoundController>.instance.PlayHitBodySound(0f);
            // Only in bot mode does a hit start the death here.
            if (SingletonBehaviour<InventoryController>.instance.MultiPlayWithBot && playerHealth <= 0 && isPlayerDying == false)
                PlayerKilled();
        }
    }

    /// <summary>
    /// Leg hit for 34. Three leg hits leave 100 - 102 = -2, and two leg hits plus a body hit leave
    /// -18.
    /// </summary>
    public void PlayerLegShot(string aName)
    {
        if (lastEnemyArrowName != aName)
        {
            lastEnemyArrowName = aName;
            playerHealth -= 34;
            lastShotPlayerPart = player.transform.Find("legLowerRight").GetComponent<Rigidbody2D>();
            if (enemyArrowType == ArrowType.Flamed)
            {
                StartCoroutine(_FlamedArrowShotPlayer());
            }
            SingletonBehaviour<SoundController>.instance.PlayHitLegSound(0f);
            if (SingletonBehaviour<InventoryController>.instance.MultiPlayWithBot && playerHealth <= 0 && isPlayerDying == false)
                PlayerKilled();
        }
    }

    /// <summary>
    /// Unlike the player side, enemy kills start here directly in both modes.
    /// </summary>
    public void EnemyHeadShot ()
	{
		enemyHealth = 0;
		lastShotEnemyPart = enemyHead.GetComponent<Rigidbody2D>();
        if (!isEnemyDying)
			StartCoroutine (_KillEnemyAnim());
        SingletonBehaviour<SoundController>.instance.PlayHitHeadSound(0f);
	}

    public void EnemyBodyShot(string aName)
    {
        if (lastArrowName != aName)
        {
            lastArrowName = aName;
            enemyHealth -= 50;
            lastShotEnemyPart = enemy.transform.Find("body").GetComponent<Rigidbody2D>();
            
            // Uses the local player's own arrow type, since the arrows that hit the enemy came
            // from this client.
            if (SingletonBehaviour<InventoryController>.instance.CurrentArrow == ArrowType.Flamed)
                StartCoroutine(_FlamedArrowShotEnemy());
            
            // The isEnemyDying check stops a second kill when Update or another hit saw zero
            // first.
            if (enemyHealth <= 0 && !isEnemyDying)
                StartCoroutine(_KillEnemyAnim());
            SingletonBehaviour<SoundController>.instance.PlayHitBodySound(0f);
        }
    }

    public void EnemyLegShot(string aName)
    {
        if (lastArrowName != aName)
        {
            lastArrowName = aName;
            enemyHealth -= 34;
            lastShotEnemyPart = enemy.transform.Find("legLowerLeft").GetComponent<Rigidbody2D>();
            
            if (SingletonBehaviour<InventoryController>.instance.CurrentArrow == ArrowType.Flamed)
                StartCoroutine(_FlamedArrowShotEnemy());
            
            if (enemyHealth <= 0 && !isEnemyDying)
                StartCoroutine(_KillEnemyAnim());
            SingletonBehaviour<SoundController>.instance.PlayHitLegSound(0f);
        }
    }

    /// <summary>
    /// Burns one health point every 0.06 s, up to one more than the health at the start. Example:
    /// from 50, up to 51 ticks over about 3 s end at -1. It stops early when the player starts
    /// dying or the player object has moved, as when a new round sets a new random position.
    /// </summary>
    IEnumerator _FlamedArrowShotPlayer()
    {
        Vector3 oldPos = player.transform.position;
        // ticksLeft only counts loop turns and health is lowered separately, so burns from several
        // hits can drain it in parallel.
        float ticksLeft = playerHealth;
        while (ticksLeft >= 0)
        {
            playerHealth--;
            yield return new WaitForSeconds(0.06f);
            if (isPlayerDying || player.transform.position != oldPos)
                break;
            ticksLeft--;
        }
    }

    /// <summary>
    /// Same burn for the enemy. When its health reaches zero, Update starts the kill animation.
    /// </summary>
    IEnumerator _FlamedArrowShotEnemy()
    {
        Vector3 oldPos = enemy.transform.position;
        float ticksLeft = enemyHealth;
        while (ticksLeft >= 0)
        {
            enemyHealth--;
            yield return new WaitForSeconds(0.06f);
            if (isEnemyDying || enemy.transform.position != oldPos)
                break;
            ticksLeft--;
        }
    }

    /// <summary>
    /// Lets the hit-detection code choose which enemy part gets the final push.
    /// </summary>
    public void SetLastShotEnemyPart(Rigidbody2D rb)
    {
        lastShotEnemyPart = rb;
    }

    public void SetLastShotPlayerPart(Rigidbody2D rb)
    {
        lastShotPlayerPart = rb;
    }

    //Enemy Killed
    IEnumerator _KillEnemyAnim()
    {
        // Both flags are set before the first yield, so Update and the hit methods see the death
        // at once and do not start this coroutine twice. The pause also stops input handling and
        // new arrows.
        isEnemyDying = true;
        isGamePaused = true;
        playerScore++;
        playerScoreText.text = string.Empty + playerScore;
        // rpc - photon
        ms.SendPlayerKilledRPC();

        // The match ends when this win reaches rounds, but the ragdoll still plays before
        // GameOver.
        if (playerScore >= rounds)
            isGameOver = true;

        SingletonBehaviour<InventoryController>.instance.Add2MultiTotalKills(1);

        // Only kinematic player arrows are network-destroyed. The list is then replaced, so any
        // other arrows are no longer tracked.
        for (int i = 0; i < playerArrows.Count; i++)
        {
            if (playerArrows[i] && playerArrows[i].GetComponent<Rigidbody2D>().isKinematic)
            {
                PhotonNetwork.Destroy(playerArrows[i]);
            }
        }

        playerArrows = new List<GameObject>();

        // With a flamed enemy arrow, the bot's arrows are kept until the cleanup after the
        // two-second wait.
        if (SingletonBehaviour<InventoryController>.instance.MultiPlayWithBot && enemyArrowType != ArrowType.Flamed)
            SingletonBehaviour<BotController>.instance.DestroyBotArrows();

        // The arm parts are switched on, the bow's children off, and the bow and every non-arrow,
        // non-platform rigidbody made dynamic, so the body falls as a ragdoll.
        enemy.transform.Find("upperArm").gameObject.SetActive(true);
        enemy.transform.Find("lowerArm").gameObject.SetActive(true);
        enemy.transform.Find("hand").gameObject.SetActive(true);
        enemy.transform.Find("upperArm (1)").gameObject.SetActive(true);
        enemy.transform.Find("lowerArm (1)").gameObject.SetActive(true);
        enemy.transform.Find("hand (1)").gameObject.SetActive(true);

        if (enemyBow)
        {
            for (int i = 0; i < enemyBow.transform.childCount; i++)
                enemyBow.transform.GetChild(i).gameObject.SetActive(false);
            enemyBow.GetComponent<Rigidbody2D>().isKinematic = false;
        }
        if (enemyHead && enemyHead.transform.Find("helmet"))
            enemyHead.transform.Find("helmet").GetComponent<PolygonCollider2D>().enabled = false;
        
        if (enemy)
        {
            Rigidbody2D[] rbs = enemy.GetComponentsInChildren<Rigidbody2D>();
            for (int i = 0; i < rbs.Length; i++)
            {
                if (rbs[i].gameObject.tag != "Arrow" && rbs[i].gameObject.tag != "EnemyArrow" && rbs[i].gameObject.tag != "Platform")
                {
                    rbs[i].isKinematic = false;
                    // Each part gets a random push of 50 to 100 to the right. The last-hit part,
                    // or the body if none was recorded, gets an extra 800.
                    rbs[i].AddForce(new Vector2(Random.Range(50f, 100f), 0f));
                }
            }
            if (lastShotEnemyPart == null)
                enemy.transform.Find("body").GetComponent<Rigidbody2D>().AddForce(new Vector2(800f, 0f));
            else
                lastShotEnemyPart.AddForce(new Vector2(800f, 0f));
        }

        SingletonBehaviour<SoundController>.instance.PlayDeathEnemySound(0f);

        // One second of death sound, then one second of victory sound before cleanup.
        yield return new WaitForSeconds(1f);

        SingletonBehaviour<SoundController>.instance.PlayVictorySound(0f);

        yield return new WaitForSeconds(1f);

        enemyHealthSlider.gameObject.SetActive(false);

        if (SingletonBehaviour<InventoryController>.instance.MultiPlayWithBot)
            SingletonBehaviour<BotController>.instance.DestroyBotArrows();

        if (enemyBow)
            Destroy(enemyBow);
        if (enemy)
            Destroy(enemy);

        // Guarded by the screen state so GameOver runs once even if both death coroutines reach
        // this point.
        if (isGameOver)
        {
            if (!gameOverScreen.activeSelf)
            {
                GameOver();
            }
        }
        else
        {
            // The new enemy starts inactive at enemyPos. FixedUpdate then polls for its position
            // until SetEnemyStartPosition activates it.
            enemy = Instantiate(enemyPrefab, enemyPos, Quaternion.identity);
            enemyBow = enemy.transform.Find("_EnemyBowMulti").gameObject;
            enemyHead = enemy.transform.Find("head").gameObject;
            enemy.tag = "Enemy";
            enemy.SetActive(false);
            // The bow and head references are refreshed first because SetCurrentItemsEnemy writes
            // through them.
            SetCurrentItemsEnemy();

            // StartNewRound resets both healths before isEnemyDying clears, so Update does not see
            // the old zero.
            StartNewRound();

            // If the player is also dying, round setup is left to _KillPlayerAnim. Whichever of
            // the two coroutines resumes last finds the other flag cleared and sets up the round.
            if (!isPlayerDying)
            {
                SetRandomPosition();
                InstantiatePlayerArrow();

                if (SingletonBehaviour<InventoryController>.instance.MultiPlayWithBot)
                    SingletonBehaviour<BotController>.instance.StartNewRound();
            }

            isEnemyDying = false;
        }
    }

    IEnumerator _KillPlayerAnim()
    {
        // Mirror of the enemy path for a local death: it scores the enemy, ragdolls the player to
        // the left and rebuilds the player from playerPrefab. It sends no RPC and does not check
        // isPlayerDying.
        isPlayerDying = true;
        isGamePaused = true;
        enemyScore++;
        enemyScoreText.text = string.Empty + enemyScore;

        if (enemyScore >= rounds)
            isGameOver = true;

        SingletonBehaviour<InventoryController>.instance.Add2MultiTotalDeaths(1);
        
        player.transform.Find("upperArmRight").gameObject.SetActive(true);
        player.transform.Find("lowerArmRight").gameObject.SetActive(true);
        player.transform.Find("handRight").gameObject.SetActive(true);
        player.transform.Find("upperArmLeft").gameObject.SetActive(true);
        player.transform.Find("lowerArmLeft").gameObject.SetActive(true);
        player.transform.Find("handLeft").gameObject.SetActive(true);
        if (playerBow)
        {
            for (int i = 0; i < playerBow.transform.childCount; i++)
                playerBow.transform.GetChild(i).gameObject.SetActive(false);
            playerBow.GetComponent<Rigidbody2D>().isKinematic = false;
        }
        // The start-arrow effect and the unthrown activeArrow are removed first, so nothing of the
        // next shot survives the death.
        Destroy(pstart);
        if (playerHead && playerHead.transform.Find("helmet"))
            playerHead.transform.Find("helmet").GetComponent<PolygonCollider2D>().enabled = false;
        if (activeArrow)
        {
            PhotonNetwork.Destroy(activeArrow);
        }
        if (player)
        {
            Rigidbody2D[] rbs = player.GetComponentsInChildren<Rigidbody2D>();
            for (int i = 0; i < rbs.Length; i++)
            {
                if (rbs[i].gameObject.tag != "Arrow" && rbs[i].gameObject.tag != "EnemyArrow" && rbs[i].gameObject.tag != "Platform")
                {
                    rbs[i].isKinematic = false;
                    rbs[i].AddForce(new Vector2(Random.Range(-50f, -100f), 0f));
                }
            }
            if (lastShotPlayerPart == null)
                player.transform.Find("body1").GetComponent<Rigidbody2D>().AddForce(new Vector2(-800f, 0f));
            else
                lastShotPlayerPart.AddForce(new Vector2(-800f, 0f));
        }

        SingletonBehaviour<SoundController>.instance.PlayDeathPlayerSound(0f);

        yield return new WaitForSeconds(1f);

        SingletonBehaviour<SoundController>.instance.PlayDefeatSound(0f);

        yield return new WaitForSeconds(1f);

        // Unlike the enemy path, the player's kinematic arrows are removed only after the
        // two-second wait.
        for (int i = 0; i < playerArrows.Count; i++)
        {
            if (playerArrows[i] && playerArrows[i].GetComponent<Rigidbody2D>().isKinematic)
            {
                PhotonNetwork.Destroy(playerArrows[i]);
            }
        }

        playerArrows = new List<GameObject>();

        if (SingletonBehaviour<InventoryController>.instance.MultiPlayWithBot)
            SingletonBehaviour<BotController>.instance.DestroyBotArrows();
        
        Destroy(playerBow);
        Destroy(player);

        if (isGameOver)
        {
            if (!gameOverScreen.activeSelf)
            {
                GameOver();
            }
        }
        else
        {
            // The player respawns at the last random position and stays active. SetCurrentItems
            // then applies the loadout to the new objects.
            player = Instantiate(playerPrefab, playerPos, Quaternion.identity);
            playerBow = player.transform.Find("PlayerBowMulti").gameObject;
            playerHead = player.transform.Find("head").gameObject;
            player.tag = "Player";
            SetCurrentItems();

            StartNewRound();

            // Same hand-off as in _KillEnemyAnim when both characters die together.
            if (!isEnemyDying)
            {
                SetRandomPosition();
                InstantiatePlayerArrow();

                if (SingletonBehaviour<InventoryController>.instance.MultiPlayWithBot)
                    SingletonBehaviour<BotController>.instance.StartNewRound();
            }

            isPlayerDying = false;
        }
    }

    /// <summary>
    /// Resets both healths to 100 and lifts the pause. It also removes the start-arrow effect and
    /// the current unthrown arrow, so the caller spawns a fresh arrow afterwards.
    /// </summary>
    void StartNewRound()
    {
        enemyHealth = 100;
        playerHealth = 100;
        isGamePaused = false;
        Destroy(pstart);
        if (activeArrow)
        {
            PhotonNetwork.Destroy(activeArrow);
        }
    }

    //animation in start
    IEnumerator _Anim321 ()
    {
        // Three parts one second apart, 3 s in total, the same span Start waits.
        StartCoroutine(_Anim321Part("3"));
        yield return new WaitForSeconds(1f);
        StartCoroutine(_Anim321Part("2"));
        yield return new WaitForSeconds(1f);
        StartCoroutine(_Anim321Part("1"));
        yield return new WaitForSeconds(1f);
    }

    IEnumerator _Anim321Part(string text)
    {
        // numbers and count down sounds
        countDownText.gameObject.transform.localScale = new Vector3(0.3f, 0.3f, 1f);
        countDownText.text = text;
        LeanTween.alphaText(countDownText.rectTransform, 1f, 0.1f);
        LeanTween.scale(countDownText.gameObject, new Vector3(1f, 1f, 1f), 0.7f).setEaseOutQuart();
        yield return new WaitForSeconds(0.7f);
        SingletonBehaviour<SoundController>.instance.PlayCountDownSound(0f);
        LeanTween.alphaText(countDownText.rectTransform, 0f, 0.3f);
        yield return new WaitForSeconds(0.3f);
    }

    /// <summary>
    /// Runs when the match ends. The time passed is whole seconds since Start, so 125.8 s is
    /// recorded as 125.
    /// </summary>
    void GameOver()
    {
        // add time played
        SingletonBehaviour<InventoryController>.instance.Add2HoursPlayed((int)(Time.time - playTimeStart));

        // Both sides at rounds is checked first so a draw is not counted as a win. A draw gives
        // 100 coins, a win 300 and a loss none.
        if (playerScore >= rounds && enemyScore >= rounds)
        {
            // draw
            CoinAdd(100);
            Back2Lobby(LocalizationManager.Instance.GetText("DRAW"), false, true);
        }
        else if (playerScore >= rounds)
        {
            // win
            CoinAdd(300);
            Back2Lobby(LocalizationManager.Instance.GetText("YOU_WIN"), true, false);
        }
        else
        {
            // lose
            Back2Lobby(LocalizationManager.Instance.GetText("YOU_LOSE"), false, false);
        }
    }

    /// <summary>
    /// Reads, adds and writes the CoinCount key in one step. n is not checked, so a negative n
    /// lowers the count.
    /// </summary>
    public void CoinAdd(int n)
    {
        int coinsCnt = EncryptedPlayerPrefs.GetInt("CoinCount", 0);
        coinsCnt += n;
        EncryptedPlayerPrefs.SetInt("CoinCount", coinsCnt);
    }

    /// <summary>
    /// Shows the result and rematch panels; it does not load the lobby. The coin amounts in the
    /// text repeat those given in GameOver, so change both together.
    /// </summary>
    void Back2Lobby(string goText, bool win, bool draw)
    {
        gameOverScreen.SetActive(true);
        gameOverText.text = goText;
        gameOverText.font = LocalizationManager.Instance.GetFont();
        coinEarnedText.font = LocalizationManager.Instance.GetFont();
        rematchText.font = LocalizationManager.Instance.GetFont();
        rematchScreen.SetActive(true);

        if (win)
        {
            coinEarnedText.text = LocalizationManager.Instance.GetText("YOU_EARNED_COINS") + " 300";
            rematchText.text = LocalizationManager.Instance.GetText("REMATCH");
            tickImage.SetActive(true);
        }
        else if (draw)
        {
            coinEarnedText.text = LocalizationManager.Instance.GetText("YOU_EARNED_COINS") + " 100";
            rematchText.text = LocalizationManager.Instance.GetText("REMATCH");
            tickImage.SetActive(true);
        }
        else
        {
            // A loss offers REVENGE instead of REMATCH and shows no coins.
            rematchText.text = LocalizationManager.Instance.GetText("REVENGE");
            coinEarnedText.text = string.Empty;
            tickImage.SetActive(false);
        }
    }

    /// <summary>
    /// A decline still marks the answer as received, which _WaitForRematch needs in order to stop
    /// waiting.
    /// </summary>
    public void ReceivedRematchRPC(bool accept)
    {
        if (accept)
            rematchAcceptedByEnemy = true;
        rematchRPCreceived = true;
    }

    /// <summary>
    /// Sends acceptance, asks the bot as well in bot mode, and then waits for the answer.
    /// </summary>
    public void ButtonRematchTick()
    {
        ms.SendRematchRPC(true);
        rematchScreen.SetActive(false);

        if (SingletonBehaviour<InventoryController>.instance.MultiPlayWithBot)
            SingletonBehaviour<BotController>.instance.RematchRequest();

        StartCoroutine(_WaitForRematch());
    }

    public void ButtonHome()
    {
        SingletonBehaviour<SoundController>.instance.PlayButtonClickSound(0f);
        sureLeaveScreen.SetActive(true);
    }

    public void ButtonSureLeaveScreenYes()
    {
        sureLeaveScreen.SetActive(false);

        // The interstitial is shown only when ShowAd is 1, before leaving.
        if (EncryptedPlayerPrefs.GetInt("ShowAd", 0) == 1)
            SingletonBehaviour<AdmobController>.instance.InterstitialShow(false, false);

        StartCoroutine(_LeaveRoom());
    }

    public void ButtonSureLeaveScreenNo()
    {
        sureLeaveScreen.SetActive(false);
    }

    /// <summary>
    /// Sends the decline, then leaves the room and returns to the lobby.
    /// </summary>
    public void ButtonRematchCross()
    {
        ms.SendRematchRPC(false);
        rematchScreen.SetActive(false);
        StartCoroutine(_ButtonRematchCross());
    }

    /// <summary>
    /// Waits 2 s after asking to leave, then polls inRoom every 0.2 s, so the lobby loads only
    /// after Photon reports the room left.
    /// </summary>
    IEnumerator _ButtonRematchCross()
    {
        PhotonNetwork.LeaveRoom();
        yield return new WaitForSeconds(2f);
        while (PhotonNetwork.inRoom)
            yield return new WaitForSeconds(0.2f);
        SceneManager.LoadScene("Lobby");
    }

    /// <summary>
    /// Polls for the answer 20 times at 0.5 s intervals, about 10 s in all, with the first check
    /// made at once. Acceptance reloads MultiMain; a decline shows a message for 1 s and then
    /// leaves.
    /// </summary>
    IEnumerator _WaitForRematch()
    {
        gameOverScreen.SetActive(true);
        gameOverText.text = LocalizationManager.Instance.GetText("WAITING_OPPONENT_RESPOND_MESSAGE");
        gameOverText.font = LocalizationManager.Instance.GetFont();
        coinEarnedText.text = string.Empty;
        tickImage.SetActive(false);

        // wait for about 10 seconds
        for (int i = 0; i < 20; i++)
        {
            if (rematchRPCreceived)
            {
                if (rematchAcceptedByEnemy)
                {
                    SceneManager.LoadScene("MultiMain");
                }
                else
                {
                    gameOverText.text = LocalizationManager.Instance.GetText("COWARD_OPPONENT_MESSAGE");
                    yield return new WaitForSeconds(1f);
                    StartCoroutine(_ButtonRematchCross());
                }
                // Ends the poll after any answer, so the no-answer branch below sees
                // rematchRPCreceived true and is skipped.
                break;
            }
            yield return new WaitForSeconds(0.5f);
        }

        // no answer from the opponent yet
        if (!rematchRPCreceived)
        {
            gameOverText.text = LocalizationManager.Instance.GetText("OPPONENT_NOT_RESPOND_MESSAGE");
            yield return new WaitForSeconds(1f);
            StartCoroutine(_ButtonRematchCross());
        }
    }

    /// <summary>
    /// Setting isGameOver first stops Update and FixedUpdate from acting while the room is left.
    /// Play time is recorded here because GameOver is not reached on this path.
    /// </summary>
    IEnumerator _LeaveRoom()
    {
        isGameOver = true;
        gameOverScreen.SetActive(true);
        gameOverText.text = LocalizationManager.Instance.GetText("LEAVING_ROOM_MESSAGE");
        gameOverText.font = LocalizationManager.Instance.GetFont();
        coinEarnedText.text = string.Empty;
        tickImage.SetActive(false);

        SingletonBehaviour<InventoryController>.instance.Add2HoursPlayed((int)(Time.time - playTimeStart));

        PhotonNetwork.LeaveRoom();
        yield return new WaitForSeconds(1f);
        while(PhotonNetwork.inRoom)
            yield return new WaitForSeconds(0.2f);

        SceneManager.LoadScene("Lobby");
    }

    /// <summary>
    /// Started by Update when the opponent is gone. If the room is still visible, the local player
    /// gets the win and 300 coins after 1 s; otherwise only the message shows before leaving.
    /// </summary>
    IEnumerator _EnemyLeftRoom()
    {
        isGameOver = true;
        gameOverScreen.SetActive(true);
        gameOverText.text = LocalizationManager.Instance.GetText("OPPONENT_LEFT_ROOM_MESSAGE");
        gameOverText.font = LocalizationManager.Instance.GetFont();
        coinEarnedText.text = string.Empty;
        coinEarnedText.font = LocalizationManager.Instance.GetFont();
        tickImage.SetActive(false);

        SingletonBehaviour<InventoryController>.instance.Add2HoursPlayed((int)(Time.time - playTimeStart));

        if (PhotonNetwork.room.IsVisible)
        {
            yield return new WaitForSeconds(1f);
            gameOverScreen.SetActive(true);
            gameOverText.text = LocalizationManager.Instance.GetText("YOU_WIN");
            CoinAdd(300);
            coinEarnedText.text = LocalizationManager.Instance.GetText("YOU_EARNED_COINS") + " 300";
            tickImage.SetActive(true);
        }

        PhotonNetwork.LeaveRoom();
        yield return new WaitForSeconds(1f);
        while (PhotonNetwork.inRoom)
            yield return new WaitForSeconds(0.2f);

        SceneManager.LoadScene("Lobby");
    }
}
