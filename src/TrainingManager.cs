/*
 * Runs a training scene in which the player shoots arrows at a dummy that respawns at a random
 * spawn point whenever its health reaches zero. Start applies any try-out gear from
 * InventoryController, spawns the dummy and the first arrow. Each frame, Update copies health to
 * the slider, turns touches on the right half of the screen into a timed shield, and spawns a new
 * arrow once the waiting one is thrown. The hit methods subtract fixed damage, and a flamed arrow
 * adds a burn that keeps draining health. The BowPull methods swap the whole bow object for a
 * prefab per pull step, and they do nothing while a non-permeable shield is up.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The scene's single instance is reached as SingletonBehaviour&lt;TrainingManager&gt;.instance,
/// which this class also uses on itself in several places.
/// </summary>
public class TrainingManager : SingletonBehaviour<TrainingManager>
{
    [SerializeField]
    private GameObject samanAdamPrefab;
    [SerializeField]
    private Transform[] spawnPoints;
    [SerializeField]
    private GameObject player;
    [SerializeField]
    private GameObject playerBow;
    [SerializeField]
    private GameObject playerStartArrow;
    /// <summary>
    /// Indexed by (int)ArrowType in ChangeArrowType, so the order must match that enum; Start uses
    /// element 0 as the default.
    /// </summary>
    [SerializeField]
    private GameObject[] arrowPrefabs;
    /// <summary>
    /// Index 0 serves the empty bow and the first pull, 1 and 2 the second and third pulls of
    /// ordinary bows, 3 the fourth pull and every Chukonu pull after the first, and 4 the shield
    /// pose, so at least five entries are needed.
    /// </summary>
    [SerializeField]
    private GameObject[] playerBowPrefabs;
    /// <summary>
    /// Used only by BowPull1 when the current bow is Chukonu.
    /// </summary>
    [SerializeField]
    private GameObject playerBowChukonu;
    [SerializeField]
    private Sprite[] arrowRightSprites;
    [SerializeField]
    private GameObject playerHead;
    [SerializeField]
    private Slider samanHealthSlider;
    [SerializeField]
    private GameObject shield;
    [SerializeField]
    private GameObject shieldTimer;
    [SerializeField]
    private GameObject shieldWaitWarning;
    [SerializeField]
    private GameObject shieldPS;

    public GameObject PlayerBow { get { return playerBow; } }
    public GameObject Shield { get { return shield; } }
    public GameObject ShieldWaitWarning { get { return shieldWaitWarning; } }
    public float ArrowStartAnimTime { get { return arrowStartAnimTime; } }
    /// <summary>
    /// -1 keeps the prefabs' own sprites; any other value indexes arrowRightSprites and the
    /// UITraining sprite arrays, so it must be in range for all of them.
    /// </summary>
    public int ActiveArrowSpriteIndex {
        get {
            return activeArrowSpriteIndex;
        }
        set {
            activeArrowSpriteIndex = value;
        }
    }
    public CharacterType CurrentCharacter {
        get {
            return currentCharacter;
        }
        set {
            currentCharacter = value;
        }
    }
    public BowType CurrentBow {
        get {
            return currentBow;
        }
        set {
            currentBow = value;
        }
    }
    /// <summary>
    /// Read-only because only ChangeArrowType may change it, since it must also swap arrowPrefab
    /// and the bow's effects.
    /// </summary>
    public ArrowType CurrentArrow { get { return currentArrow; } }
    public ShieldType CurrentShield {
        get {
            return currentShield;
        }
        set {
            currentShield = value;
        }
    }
    public ItemType CurrentItem {
        get {
            return currentItem;
        }
        set {
            currentItem = value;
        }
    }
    public bool IsNonPermeableShieldActive { get { return isNonPermeableShieldActive; } }
    public bool IsGamePaused {
        get {
            return isGamePaused;
        }
        set {
            isGamePaused = value;
        }
    }
    /// <summary>
    /// Shield activations left for the current dummy; InstantiateSamanAdam resets it to 1 or 2.
    /// </summary>
    public int ShieldUse {
        get {
            return shieldUse;
        }
        set {
            shieldUse = value;
        }
    }

    /// <summary>
    /// Template for the arrow waiting on the bow; its own position is also where each new arrow
    /// spawns.
    /// </summary>
    private GameObject arrowPrefab;
    private GameObject samanAdam;
    /// <summary>
    /// The arrow now waiting on the bow. Once it is thrown, this points at a fresh one and the
    /// thrown arrow lives on by itself.
    /// </summary>
    private GameObject activeArrow;
    private int activeArrowSpriteIndex;

    private CharacterType currentCharacter;
    private BowType currentBow;
    private ArrowType currentArrow;
    private ShieldType currentShield;
    private ItemType currentItem;

    private CircleCollider2D shieldCollider;
    private int shieldUse = 1;

    /// <summary>
    /// Seconds that _SadakAnimation hides the right arm, hand and bow arrow.
    /// </summary>
    private float arrowStartAnimTime = 1f;

    /// <summary>
    /// True from the start of _KillSaman until the new dummy is ready; while set, Update ignores
    /// input, Shot ignores hits and burns stop.
    /// </summary>
    private bool dying;
    /// <summary>
    /// Stops a second _SadakAnimation from starting while one is still running.
    /// </summary>
    private bool isSadakAnimPlaying;
    private bool isNonPermeableShieldActive;
    /// <summary>
    /// Handle of the last shield coroutine, kept so that a respawn can stop it.
    /// </summary>
    private Coroutine shieldActive;
    private bool isGamePaused;

    /// <summary>
    /// Starts at 100, may go below zero from overkill or burn ticks, and is put back to 100 after
    /// each death.
    /// </summary>
    private int samanHealth = 100;

    /// <summary>
    /// shieldCollider must be fetched before InstantiateSamanAdam disables it. SetTryItem runs
    /// before the dummy spawns, so a tried ExtraShield item already counts when shieldUse is set.
    /// </summary>
    private void Start()
    {
        arrowPrefab = arrowPrefabs[0];
        shieldCollider = shield.GetComponent<CircleCollider2D>();

        activeArrowSpriteIndex = -1;

        SetTryItem();
        InstantiateSamanAdam();

        // Spawns only when no arrow is set yet, so a single arrow waits on the bow.
        if (activeArrow == null)
        {
            InstantiatePlayerArrow();
        }
    }

    private void Update()
    {
        // Runs before the pause and dying check, so the slider keeps following burn ticks and the
        // reset to 100.
        samanHealthSlider.value = samanHealth;

        if (dying || isGamePaused)
        {
            return;
        }

        // Also catches health that burn ticks pushed to zero, since _FlamedArrowShot never starts
        // a kill. A second kill cannot start, because _KillSaman sets dying before its first
        // yield.
        if (samanHealth <= 0)
        {
            StartCoroutine(_KillSaman());
        }

        // Only touches whose world position has x above 0 act on the shield.
        for (int i = 0; i < Input.touchCount; i++)
        {
            Touch myTouch = Input.touches[i];
            Vector2 touchPos = Camera.main.ScreenToWorldPoint(myTouch.position);

            // A new touch raises the shield only when uses remain and no shield is up; the use is
            // spent before the coroutine starts.
            if (myTouch.phase == TouchPhase.Began && touchPos.x > 0 && shieldUse > 0 && !shield.activeSelf)
            {
                // The touch must be below y 1.7 in world units and not over a UI element for that
                // finger.
                if (touchPos.y < 1.7f && !EventSystem.current.IsPointerOverGameObject(myTouch.fingerId))
                {
                    shieldUse--;
                    SingletonBehaviour<UITraining>.instance.ShieldPressedImage(shieldUse);
                    shieldActive = StartCoroutine(_ShieldActive());
                }
            }
            else if (myTouch.phase == TouchPhase.Ended && touchPos.x > 0)
            {
                // On release, the button image returns to normal and the icons are hidden by the
                // uses left: at 0 the first icon goes, at 1 the second.
                SingletonBehaviour<UITraining>.instance.ShieldNormalImage();
                if (shieldUse <= 0)
                {
                    SingletonBehaviour<UITraining>.instance.ShieldImage.gameObject.SetActive(false);
                }
                else if (shieldUse == 1)
                {
                    SingletonBehaviour<UITraining>.instance.ShieldImage2.gameObject.SetActive(false);
                }
            }
        }

        if (activeArrow != null)
        {
            // A new arrow is made the frame after the waiting one reports isThrown.
            if (activeArrow.GetComponent<ArrowMovementTraining>().isThrown)
            {
                InstantiatePlayerArrow();
            }
        }
    }

    /// <summary>
    /// Applies each try-out choice that is not Null through the matching UITraining button. Helmet
    /// and armor subtract 1 from the enum value while the others pass it unchanged, so a TryHelmet
    /// value of 3 selects helmet button 2. The item is set directly.
    /// </summary>
    private void SetTryItem()
    {
        if (SingletonBehaviour<InventoryController>.instance.TryCharacter != CharacterType.Null)
        {
            SingletonBehaviour<UITraining>.instance.ButtonCharacters((int)SingletonBehaviour<InventoryController>.instance.TryCharacter);
        }

        if (SingletonBehaviour<InventoryController>.instance.TryBow != BowType.Null)
        {
            SingletonBehaviour<UITraining>.instance.ButtonBows((int)SingletonBehaviour<InventoryController>.instance.TryBow);
        }

        if (SingletonBehaviour<InventoryController>.instance.TryHelmet != HelmetType.Null)
        {
            SingletonBehaviour<UITraining>.instance.ButtonHelmets((int)SingletonBehaviour<InventoryController>.instance.TryHelmet - 1);
        }

        if (SingletonBehaviour<InventoryController>.instance.TryArmor != ArmorType.Null)
        {
            SingletonBehaviour<UITraining>.instance.ButtonArmors((int)SingletonBehaviour<InventoryController>.instance.TryArmor - 1);
        }

        if (SingletonBehaviour<InventoryController>.instance.TryArrow != ArrowType.Null)
        {
            SingletonBehaviour<UITraining>.instance.ButtonArrowPowers((int)SingletonBehaviour<InventoryController>.instance.TryArrow);
        }

        if (SingletonBehaviour<InventoryController>.instance.TryShield != ShieldType.Null)
        {
            SingletonBehaviour<UITraining>.instance.ButtonShields((int)SingletonBehaviour<InventoryController>.instance.TryShield);
        }

        if (SingletonBehaviour<InventoryController>.instance.TryItem != ItemType.Null)
        {
            SingletonBehaviour<TrainingManager>.instance.CurrentItem = SingletonBehaviour<InventoryController>.instance.TryItem;
        }
    }

    /// <summary>
    /// A Permeable shield keeps the normal bow and leaves IsNonPermeableShieldActive false. Any
    /// other type switches to the shield pose, and the bow methods then ignore input until the
    /// shield ends. The duration is 1.2 s, 2.2 s for Long and 1.5 s for Permeable, and the timer is
    /// given the same value.
    /// </summary>
    IEnumerator _ShieldActive()
    {
        SingletonBehaviour<SoundController>.instance.PlayShieldActiveSound();

        if (currentShield != ShieldType.Permeable)
        {
            BowPullShieldActive();
        }

        isNonPermeableShieldActive = true;
        shield.SetActive(true);
        shieldCollider.enabled = true;

        float shieldAnimTime = 1.2f;

        if (SingletonBehaviour<TrainingManager>.instance.CurrentShield == ShieldType.Long)
        {
            shieldAnimTime = 2.2f;
        }
        else if (SingletonBehaviour<TrainingManager>.instance.CurrentShield == ShieldType.Permeable)
        {
            shieldAnimTime = 1.5f;
            isNonPermeableShieldActive = false;
        }

        shieldTimer.SetActive(true);
        shieldTimer.GetComponent<ShieldTimer>().TimeLeft = shieldAnimTime;

        yield return new WaitForSeconds(shieldAnimTime);

        // Removes whatever was parented to the shield while it was up. Destroy only takes effect
        // at the end of the frame, so DetachChildren unparents the objects at once.
        int count = shield.transform.childCount;
        for (int i = 0; i < count; i++)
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

    /// <summary>
    /// The enum value indexes arrowPrefabs. The waiting arrow is destroyed and a new one made from
    /// the new prefab, then the bow's arrow shows the fire effect only for Flamed and the strong
    /// effect only for Strong.
    /// </summary>
    public void ChangeArrowType(ArrowType newType)
    {
        currentArrow = newType;

        arrowPrefab = arrowPrefabs[(int)newType];
        Destroy(activeArrow);
        InstantiatePlayerArrow();

        if (newType == ArrowType.Flamed)
        {
            playerBow.transform.Find("Arrow").Find("fireAnim").gameObject.SetActive(true);
        }
        else
        {
            playerBow.transform.Find("Arrow").Find("fireAnim").gameObject.SetActive(false);
        }

        if (newType == ArrowType.Strong)
        {
            playerBow.transform.Find("Arrow").Find("strongAnim").gameObject.SetActive(true);
        }
        else
        {
            playerBow.transform.Find("Arrow").Find("strongAnim").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Random.Range with ints excludes the upper bound, so any spawn point can be chosen. The
    /// health slider is placed in screen space 1.8 world units above the dummy.
    /// </summary>
    private void InstantiateSamanAdam()
    {
        samanAdam = Instantiate(samanAdamPrefab, spawnPoints[Random.Range(0, spawnPoints.Length)].position, Quaternion.identity);

        samanHealthSlider.transform.position = Camera.main.WorldToScreenPoint(new Vector3(samanAdam.transform.position.x, samanAdam.transform.position.y + 1.8f, samanAdam.transform.position.z));

        shieldUse = 1;

        // A Templar character or an ExtraShield item gives 2 shield uses and shows the second
        // icon; otherwise there is 1.
        if (SingletonBehaviour<TrainingManager>.instance.CurrentCharacter == CharacterType.Templar || SingletonBehaviour<TrainingManager>.instance.CurrentItem == ItemType.ExtraShield)
        {
            shieldUse = 2;
            SingletonBehaviour<UITraining>.instance.ShieldImage2.gameObject.SetActive(true);
        }

        SingletonBehaviour<UITraining>.instance.ShieldImage.gameObject.SetActive(true);

        shield.SetActive(false);
        shieldCollider.enabled = false;
        // A shield still up for the last dummy ends here, with its timer and flag.
        if (shieldActive != null)
            StopCoroutine(shieldActive);
        shieldTimer.SetActive(false);
        isNonPermeableShieldActive = false;
    }

    /// <summary>
    /// Starts the nocking animation unless it is already running, then spawns the arrow at the
    /// prefab's own position and skins it when an index is set.
    /// </summary>
    private void InstantiatePlayerArrow()
    {
        if (!isSadakAnimPlaying)
        {
            StartCoroutine(_SadakAnimation());
        }

        activeArrow = Instantiate(arrowPrefab, arrowPrefab.transform.position, Quaternion.identity);

        if (activeArrowSpriteIndex != -1)
        {
            activeArrow.GetComponent<SpriteRenderer>().sprite = arrowRightSprites[activeArrowSpriteIndex];
        }
    }

    /// <summary>
    /// Reapplies the sprite to the waiting arrow after the index changes. It does nothing when no
    /// arrow exists or the index is -1.
    /// </summary>
    public void ChangeActiveArrowSprite()
    {
        if (activeArrow != null)
        {
            if (activeArrowSpriteIndex != -1)
            {
                activeArrow.GetComponent<SpriteRenderer>().sprite = arrowRightSprites[activeArrowSpriteIndex];
            }
        }
    }

    /// <summary>
    /// Spawns a separate start-arrow object and hides the bow's right arm, hand and arrow for
    /// arrowStartAnimTime, then destroys it and shows them again. playerBow is looked up again
    /// after the wait, so if a BowPull swapped the bow meanwhile, the new bow's parts are the ones
    /// shown.
    /// </summary>
    IEnumerator _SadakAnimation()
    {
        isSadakAnimPlaying = true;

        GameObject startArrow = Instantiate(playerStartArrow);

        if (activeArrowSpriteIndex != -1)
        {
            startArrow.transform.Find("arrow").GetComponent<SpriteRenderer>().sprite = SingletonBehaviour<UITraining>.instance.ArrowSprites[activeArrowSpriteIndex];
        }

        playerBow.transform.Find("upperArmRight").gameObject.SetActive(false);
        playerBow.transform.Find("lowerArmRight").gameObject.SetActive(false);
        playerBow.transform.Find("handRight").gameObject.SetActive(false);
        playerBow.transform.Find("Arrow").gameObject.SetActive(false);

        yield return new WaitForSeconds(arrowStartAnimTime);

        Destroy(startArrow);

        playerBow.transform.Find("upperArmRight").gameObject.SetActive(true);
        playerBow.transform.Find("lowerArmRight").gameObject.SetActive(true);
        playerBow.transform.Find("handRight").gameObject.SetActive(true);
        playerBow.transform.Find("Arrow").gameObject.SetActive(true);

        isSadakAnimPlaying = false;
    }

    /// <summary>
    /// Puts back the empty-bow prefab and straightens the head. The Flamed or Strong effect is
    /// switched on, while other arrows leave the prefab's effects as they are. It is skipped while
    /// a non-permeable shield is up.
    /// </summary>
    public void BowEmpty()
    {
        if (!shield.activeSelf || currentShield == ShieldType.Permeable)
        {
            Destroy(playerBow);
            playerBow = Instantiate(playerBowPrefabs[0]);
            if (activeArrowSpriteIndex != -1)
            {
                playerBow.GetComponent<SpriteRenderer>().sprite = SingletonBehaviour<UITraining>.instance.Bow1Sprites[activeArrowSpriteIndex];
                playerBow.transform.Find("Arrow").GetComponent<SpriteRenderer>().sprite = SingletonBehaviour<UITraining>.instance.ArrowSprites[activeArrowSpriteIndex];
            }

            if (currentArrow == ArrowType.Flamed)
            {
                playerBow.transform.Find("Arrow").Find("fireAnim").gameObject.SetActive(true);
            }
            else if (currentArrow == ArrowType.Strong)
            {
                playerBow.transform.Find("Arrow").Find("strongAnim").gameObject.SetActive(true);
            }

            playerHead.transform.rotation = Quaternion.identity;
        }
    }

    /// <summary>
    /// Each pull step destroys the current bow and builds a new one, then reapplies the skin from
    /// Bow1Sprites to Bow4Sprites, one array per step, and reapplies the arrow effect.
    /// </summary>
    public void BowPull1()
    {
        if (!shield.activeSelf || currentShield == ShieldType.Permeable)
        {
            Destroy(playerBow);

            if (currentBow == BowType.Chukonu)
            {
                playerBow = Instantiate(playerBowChukonu);
            }
            else
            {
                playerBow = Instantiate(playerBowPrefabs[0]);
            }

            if (activeArrowSpriteIndex != -1)
            {
                playerBow.GetComponent<SpriteRenderer>().sprite = SingletonBehaviour<UITraining>.instance.Bow1Sprites[activeArrowSpriteIndex];
                playerBow.transform.Find("Arrow").GetComponent<SpriteRenderer>().sprite = SingletonBehaviour<UITraining>.instance.ArrowSprites[activeArrowSpriteIndex];
            }

            if (currentArrow == ArrowType.Flamed)
            {
                playerBow.transform.Find("Arrow").Find("fireAnim").gameObject.SetActive(true);
            }
            else if (currentArrow == ArrowType.Strong)
            {
                playerBow.transform.Find("Arrow").Find("strongAnim").gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Chukonu uses prefab 3 here and in BowPull3, while ordinary bows use prefabs 1 and 2.
    /// </summary>
    public void BowPull2()
    {
        if (!shield.activeSelf || currentShield == ShieldType.Permeable)
        {
            Destroy(playerBow);

            if (currentBow == BowType.Chukonu)
            {
                playerBow = Instantiate(playerBowPrefabs[3]);
            }
            else
            {
                playerBow = Instantiate(playerBowPrefabs[1]);
            }

            if (activeArrowSpriteIndex != -1)
            {
                playerBow.GetComponent<SpriteRenderer>().sprite = SingletonBehaviour<UITraining>.instance.Bow2Sprites[activeArrowSpriteIndex];
                playerBow.transform.Find("Arrow").GetComponent<SpriteRenderer>().sprite = SingletonBehaviour<UITraining>.instance.ArrowSprites[activeArrowSpriteIndex];
            }

            if (currentArrow == ArrowType.Flamed)
            {
                playerBow.transform.Find("Arrow").Find("fireAnim").gameObject.SetActive(true);
            }
            else if (currentArrow == ArrowType.Strong)
            {
                playerBow.transform.Find("Arrow").Find("strongAnim").gameObject.SetActive(true);
            }
        }
    }

    public void BowPull3()
    {
        if (!shield.activeSelf || currentShield == ShieldType.Permeable)
        {
            Destroy(playerBow);

            if (currentBow == BowType.Chukonu)
            {
                playerBow = Instantiate(playerBowPrefabs[3]);
            }
            else
            {
                playerBow = Instantiate(playerBowPrefabs[2]);
            }

            if (activeArrowSpriteIndex != -1)
            {
                playerBow.GetComponent<SpriteRenderer>().sprite = SingletonBehaviour<UITraining>.instance.Bow3Sprites[activeArrowSpriteIndex];
                playerBow.transform.Find("Arrow").GetComponent<SpriteRenderer>().sprite = SingletonBehaviour<UITraining>.instance.ArrowSprites[activeArrowSpriteIndex];
            }

            if (currentArrow == ArrowType.Flamed)
            {
                playerBow.transform.Find("Arrow").Find("fireAnim").gameObject.SetActive(true);
            }
            else if (currentArrow == ArrowType.Strong)
            {
                playerBow.transform.Find("Arrow").Find("strongAnim").gameObject.SetActive(true);
            }
        }
    }

    public void BowPull4()
    {
        if (!shield.activeSelf || currentShield == ShieldType.Permeable)
        {
            Destroy(playerBow);
            playerBow = Instantiate(playerBowPrefabs[3]);
            if (activeArrowSpriteIndex != -1)
            {
                playerBow.GetComponent<SpriteRenderer>().sprite = SingletonBehaviour<UITraining>.instance.Bow4Sprites[activeArrowSpriteIndex];
                playerBow.transform.Find("Arrow").GetComponent<SpriteRenderer>().sprite = SingletonBehaviour<UITraining>.instance.ArrowSprites[activeArrowSpriteIndex];
            }

            if (currentArrow == ArrowType.Flamed)
            {
                playerBow.transform.Find("Arrow").Find("fireAnim").gameObject.SetActive(true);
            }
            else if (currentArrow == ArrowType.Strong)
            {
                playerBow.transform.Find("Arrow").Find("strongAnim").gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Unlike the BowPull methods this has no shield check, since _ShieldActive calls it while the
    /// shield is being raised.
    /// </summary>
    public void BowPullShieldActive()
    {
        Destroy(playerBow);
        playerBow = Instantiate(playerBowPrefabs[4]);
        if (activeArrowSpriteIndex != -1)
        {
            playerBow.GetComponent<SpriteRenderer>().sprite = SingletonBehaviour<UITraining>.instance.Bow4Sprites[activeArrowSpriteIndex];
            playerBow.transform.Find("Arrow").GetComponent<SpriteRenderer>().sprite = SingletonBehaviour<UITraining>.instance.ArrowSprites[activeArrowSpriteIndex];
        }

        if (currentArrow == ArrowType.Flamed)
        {
            playerBow.transform.Find("Arrow").Find("fireAnim").gameObject.SetActive(true);
        }
        else if (currentArrow == ArrowType.Strong)
        {
            playerBow.transform.Find("Arrow").Find("strongAnim").gameObject.SetActive(true);
        }
    }


    /// <summary>
    /// Keeps only the z and w parts of q for the bow, so it turns only in the screen plane. The
    /// head gets z halved with the same w, so it turns less than the bow. The waiting arrow is
    /// moved onto the bow's Arrow child so it follows the aim.
    /// </summary>
    public void ChangeBowRotation(Quaternion q)
    {
        if (!shield.activeSelf || currentShield == ShieldType.Permeable)
        {
            playerBow.transform.rotation = new Quaternion(0, 0, q.z, q.w);
            playerHead.transform.rotation = new Quaternion(0, 0, q.z / 2f, q.w);
            activeArrow.transform.position = PlayerBow.transform.Find("Arrow").position;
        }
    }

    /// <summary>
    /// Damage against the 100 health: a head shot kills in one hit, body shots take two hits (100,
    /// 50, 0) and leg shots three (100, 66, 32, -2).
    /// </summary>
    public void HeadShot()
    {
        SingletonBehaviour<SoundController>.instance.PlayHitHeadSamanSound();
        Shot(100);
    }

    public void BodyShot()
    {
        SingletonBehaviour<SoundController>.instance.PlayHitBodySamanSound();
        Shot(50);
    }

    public void LegShot()
    {
        SingletonBehaviour<SoundController>.instance.PlayHitLegSamanSound();
        Shot(34);
    }

    /// <summary>
    /// Hits are ignored while dying. A burn starts only when a flamed hit leaves the dummy alive.
    /// </summary>
    private void Shot(int damage)
    {
        if (dying)
        {
            return;
        }

        samanHealth -= damage;

        if (samanHealth <= 0)
        {
            StartCoroutine(_KillSaman());
        }
        else if (currentArrow == ArrowType.Flamed)
        {
            StartCoroutine(_FlamedArrowShot());
        }
    }

    /// <summary>
    /// ticksLeft starts at the health after the hit and the loop runs while it is at least 0, so it
    /// removes health plus one points at one point per 0.06 s. For example, a body hit from 100
    /// leaves 50, and the burn takes 51 points in about 3 s, ending at -1, which Update then turns
    /// into a kill. Burns from several hits run side by side, and each one stops on its next tick
    /// once dying is set.
    /// </summary>
    IEnumerator _FlamedArrowShot()
    {
        float ticksLeft = samanHealth;
        
        while (ticksLeft >= 0)
        {
            if (dying)
            {
                break;
            }

            samanHealth--;
            ticksLeft--;

            yield return new WaitForSeconds(0.06f);
        }
    }

    /// <summary>
    /// LeanTween fades the dummy to alpha 0.1 over 0.5 s; the replacement also refills shield uses,
    /// and a zero-time tween sets its alpha to 1. Health is reset and dying cleared only at the
    /// end, so hits and input stay blocked until the new dummy is ready.
    /// </summary>
    IEnumerator _KillSaman()
    {
        dying = true;
        SingletonBehaviour<SoundController>.instance.PlayDisappearSamanSound();
        LeanTween.alpha(samanAdam, 0.1f, 0.5f);

        yield return new WaitForSeconds(0.5f);

        // Next saman
        Destroy(samanAdam);
        InstantiateSamanAdam();
        LeanTween.alpha(samanAdam, 1f, 0f);
        samanHealth = 100;
        dying = false;
    }
}
