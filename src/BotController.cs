/*
 * Drives a computer-controlled opponent in the multiplayer match through the shared
 * MultiGameContPhoton singleton. Start waits three seconds, reads the bot's name and items from
 * InventoryController, picks an arrow prefab, places the enemy and spawns its first arrow. Each
 * spawned arrow starts AimFire, which turns the enemy bow toward the player's head with random
 * jitter, steps through the bow-pull animations and throws. Update then spawns the next arrow once
 * the active one is thrown. StartNewRound repositions the bot and replaces its arrows, and
 * RematchRequest answers with a random choice.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BotController : SingletonBehaviour<BotController> {

    [SerializeField] private GameObject botArrowNormal;
    [SerializeField] private GameObject botArrowFlamed;
    [SerializeField] private GameObject botArrowStrong;
    [SerializeField] private Sprite[] arrowLeftSprites;

    private GameObject botArrowPrefab;
    private GameObject activeArrow;
    private List<GameObject> botArrows;
    private BowType botBowType;
    private ArrowType botArrowType;
    private float idealZAngle;
    private string botName;
    private bool aiming;
    private int botShieldUse = 1;
       
    public BowType BotBowType
    {
        get
        {
            return botBowType;
        }
    }

    public ArrowType BotArrowType
    {
        get
        {
            return botArrowType;
        }
    }
        
    IEnumerator Start()
    {
        botName = InventoryController.instance.MultiEnemyName;

        yield return new WaitForSeconds(3f);

        int[] enemyItems = InventoryController.instance.MultiBotItems;     

        // Only slots 0 and 3 of the item array are read, as bow and arrow type; the whole array is
        // still passed on below.
        botBowType = (BowType)enemyItems[0];
        botArrowType = (ArrowType)enemyItems[3];

        // Normal is the fallback for any arrow type other than Flamed or Strong.
        botArrowPrefab = botArrowNormal;
        if (botArrowType == ArrowType.Flamed)
        {
            botArrowPrefab = botArrowFlamed;
        }
        else if (botArrowType == ArrowType.Strong)
        {
            botArrowPrefab = botArrowStrong;
        }

        MultiGameContPhoton.instance.EnemyCurrentItemsListReceived(enemyItems);
        // The list exists only from here on, so InstantiateBotArrow and DestroyBotArrows rely on
        // Start having passed its wait.
        botArrows = new List<GameObject>();

        SetRandomPosition();

        InstantiateBotArrow();
    }

    void Update()
    {

        if (MultiGameContPhoton.instance.IsGameOver || MultiGameContPhoton.instance.IsGamePaused)
        {
            return;
        }

        // The freshly spawned arrow is not yet thrown, so this spawns once per shot.
        if(activeArrow != null && activeArrow.GetComponent<BotArrowMovement>().isThrown)
        {
            InstantiateBotArrow();
        }
    }

    void SetRandomPosition()
    {
        // The enemy starts with x between -6 and -3 and y between -3 and 1.
        float randomX = Random.Range(-6f, -3f);
        float randomY = Random.Range(-3f, 1f);

        Vector3 randomPosition = new Vector3(randomX, randomY, 0);

        MultiGameContPhoton.instance.SetEnemyStartPosition(randomPosition);

        MultiGameContPhoton.instance.SetEnemyName(botName);
    }

    void InstantiateBotArrow()
    {
        // The enemy bow needs a child named "arrow", which marks where each new arrow appears.
        Vector3 arrowPosition = MultiGameContPhoton.instance.EnemyBow.transform.Find("arrow").position;
                
        activeArrow = Instantiate(botArrowPrefab, arrowPosition, Quaternion.identity);

        botArrows.Add(activeArrow);

        // The sprite is indexed by the bow type's integer value, so arrowLeftSprites needs an
        // entry for every BowType.
        activeArrow.GetComponent<SpriteRenderer>().sprite = arrowLeftSprites[(int)botBowType];

        StartCoroutine(AimFire());
    }

    IEnumerator AimFire()
    {
        // Captured so the final throw happens only if no newer arrow replaced activeArrow during
        // the waits, as StartNewRound does.
        GameObject currentArrow = activeArrow;

        aiming = true;

        CalcBowAngle();

        ChangeBowAngle();

        // Each of the three pull stages waits 0.05 s and stops early, clearing aiming, if the game
        // is over or paused.
        yield return new WaitForSeconds(0.05f);
        if (MultiGameContPhoton.instance.IsGameOver || MultiGameContPhoton.instance.IsGamePaused)
        {
            aiming = false;
            yield break;
        }
        MultiGameContPhoton.instance.BowPullEnemy2();
        ChangeBowAngle();

        yield return new WaitForSeconds(0.05f);
        if (MultiGameContPhoton.instance.IsGameOver || MultiGameContPhoton.instance.IsGamePaused)
        {
            aiming = false;
            yield break;
        }
        MultiGameContPhoton.instance.BowPullEnemy3();
        ChangeBowAngle();

        yield return new WaitForSeconds(0.05f);
        if (MultiGameContPhoton.instance.IsGameOver || MultiGameContPhoton.instance.IsGamePaused)
        {
            aiming = false;
            yield break;
        }
        MultiGameContPhoton.instance.BowPullEnemy4();
        ChangeBowAngle();

        yield return new WaitForSeconds(Random.Range(0.1f, 0.3f));
        ChangeBowAngle();

        yield return new WaitForSeconds(Random.Range(0.1f, 0.3f));
        ChangeBowAngle();

        // The final hold lasts between ArrowStartAnimTime and half a second more.
        var randomWait = Random.Range(MultiGameContPhoton.instance.ArrowStartAnimTime, MultiGameContPhoton.instance.ArrowStartAnimTime + 0.5f);

        yield return new WaitForSeconds(randomWait);
        if (MultiGameContPhoton.instance.IsGameOver || MultiGameContPhoton.instance.IsGamePaused)
        {
            aiming = false;
            yield break;
        }
        if (currentArrow == activeArrow )
        {
            activeArrow.GetComponent<BotArrowMovement>().Throw();
        }
        aiming = false;
    }

    void CalcBowAngle()
    {
        Vector3 playerHeadPos = MultiGameContPhoton.instance.PlayerHead.transform.position;

        Vector3 targetedPos = new Vector3(playerHeadPos.x, playerHeadPos.y + 1.8f, playerHeadPos.z);

        Vector3 aimDirection = targetedPos - activeArrow.transform.position;

        // Vector3.Angle is unsigned, 0 to 180 from the left axis; for a direction of (-1, 1) it
        // gives 45, which turns into -45 below when the arrow sits lower than the target.
        float referenceAxisAngle = Vector3.Angle(Vector3.left, aimDirection.normalized);

        if (activeArrow.transform.position.y < targetedPos.y)
        {
            referenceAxisAngle = -referenceAxisAngle;
        }

        idealZAngle = referenceAxisAngle;
    }

    void ChangeBowAngle()
    {
        // Each call lands up to 5 degrees either side of idealZAngle, so the bow wobbles and the
        // shot is not exact; the head turns half as far.
        float angle = Random.Range(idealZAngle - 5f, idealZAngle + 5f);

        MultiGameContPhoton.instance.EnemyBow.transform.rotation = Quaternion.Euler(new Vector3(0, 0, angle));
        MultiGameContPhoton.instance.EnemyHead.transform.rotation = Quaternion.Euler(new Vector3(0, 0, angle / 2));
    }

    public void PlayerArrowThrown(Vector3 arrowDir)
    {
        Vector3 playerBowPos = MultiGameContPhoton.instance.PlayerBow.transform.position;
        Vector3 enemyBowPos = MultiGameContPhoton.instance.EnemyBow.transform.position;
        playerBowPos = new Vector3(playerBowPos.x, playerBowPos.y, 0);
        enemyBowPos = new Vector3(enemyBowPos.x, enemyBowPos.y, 0);
        arrowDir = new Vector3(arrowDir.x, arrowDir.y, 0);
    }

    public void StartNewRound()
    {
        SetRandomPosition();

        // Replacing the unthrown active arrow makes any running AimFire see a different
        // activeArrow, so it will not throw.
        DestroyBotArrows();
        Destroy(activeArrow);
        InstantiateBotArrow();

        botShieldUse = 1;
    }

    public void DestroyBotArrows()
    {
        for (int i = 0; i < botArrows.Count; i++)
        {
            // The null test skips arrows already destroyed; only those with a kinematic
            // Rigidbody2D are removed, and the rest are simply dropped from the list.
            if (botArrows[i] && botArrows[i].GetComponent<Rigidbody2D>().isKinematic)
            {
                Destroy(botArrows[i]);
            }
        }

        botArrows = new List<GameObject>();
    }

    public void RematchRequest()
    {
        StartCoroutine(_RematchDecision());
    }

    IEnumerator _RematchDecision()
    {
        // The reply comes after 0 to 3 seconds and agrees with probability one half.
        yield return new WaitForSeconds(Random.Range(0, 3f));

        bool agree = true;
        if(Random.value < 0.5f)
        {
            agree = false;
        }
        MultiGameContPhoton.instance.ReceivedRematchRPC(agree);
    }
}
