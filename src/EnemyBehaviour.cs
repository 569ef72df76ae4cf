using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A single-player enemy: its kind, the spawn point it holds, its arrows and the hits it takes. A
/// headshot deals 100, a body hit 50 and a leg hit 34 of its health (100 unless the prefab sets
/// more). At 0 it falls as a ragdoll and is handed back to GameManager.KillEnemy.
/// </summary>
public class EnemyBehaviour : MonoBehaviour
{
    [SerializeField] private EnemyType type;
    [SerializeField] private float health = 100f;
    [SerializeField] private GameObject enemyArrowPrefab;
    [SerializeField] private GameObject enemyHealthSliderPrefab;
    [SerializeField] private GameObject enemyBow;
    [SerializeField] private GameObject[] enemyBowPrefabs;
    [SerializeField] private GameObject enemyHead;

    private GameObject enemyHealthSliderGO;
    private Slider enemyHealthSlider;
    private GameObject activeEnemyArrow;

    private Rigidbody2D lastShotEnemyPart;

    private bool dying = false;

    private string lastArrowName;
    private float lastShotTime;
    private float throwAnimTime = 0.8f;

    public EnemyType Type
    {
        get { return type; }
    }

    public int SpawnPointIndex { get; set; }

    void Start()
    {
        // The bar is placed once from a world point 1.7 above the enemy, as the tutorial enemy's.
        Vector3 sliderPos = Camera.main.WorldToScreenPoint(new Vector3(transform.position.x + 0.1f, transform.position.y + 1.7f, transform.position.z));
        enemyHealthSliderGO = Instantiate(enemyHealthSliderPrefab, GameObject.FindGameObjectWithTag("Canvas").transform, false);
        enemyHealthSliderGO.transform.position = sliderPos;
        enemyHealthSliderGO.transform.SetSiblingIndex(6);
        enemyHealthSlider = enemyHealthSliderGO.GetComponent<Slider>();
        enemyHealthSlider.maxValue = health;

        InstantiateEnemyArrow();
    }

    void Update()
    {
        enemyHealthSlider.value = health;
        if (dying)
            return;

        // Also catches health burnt away by a flamed arrow. A dying enemy makes no new arrow.
        if (health <= 0)
        {
            StartCoroutine(_Die());
            return;
        }

        // The next arrow is made as soon as the current one is thrown.
        if (activeEnemyArrow != null && activeEnemyArrow.GetComponent<EnemyArrowMovement>().isThrown)
            InstantiateEnemyArrow();
    }

    private void InstantiateEnemyArrow()
    {
        activeEnemyArrow = Instantiate(enemyArrowPrefab, new Vector3(transform.position.x - 0.3f, transform.position.y + 0.5f, 1), Quaternion.identity);
        EnemyArrowMovement arrowScript = activeEnemyArrow.GetComponent<EnemyArrowMovement>();
        arrowScript.ThrowAnimTime = throwAnimTime;
        arrowScript.EnemyGO = gameObject;
        // The speeds that bring an arrow from this spawn point to the player's head and feet.
        arrowScript.HeadShotSpeed = GameManager.instance.HeadShotSpeeds[SpawnPointIndex];
        arrowScript.FootShotSpeed = GameManager.instance.FootShotSpeeds[SpawnPointIndex];
    }

    /// <summary>
    /// Called on continue, before the player is shown again: the arrow at the bow is replaced, so
    /// its wait starts over.
    /// </summary>
    public void ResetEnemyArrow()
    {
        if (dying)
            return;

        Destroy(activeEnemyArrow);
        BowEmpty();
        InstantiateEnemyArrow();
    }

    public void PlayBowAnim()
    {
        StartCoroutine(_PlayBowAnim());
    }

    IEnumerator _PlayBowAnim()
    {
        // Four quarters of throwAnimTime, so BowEmpty lands on the throw.
        yield return new WaitForSeconds(throwAnimTime / 4f);
        if (!dying)
            BowPull2();

        yield return new WaitForSeconds(throwAnimTime / 4f);
        if (!dying)
            BowPull3();

        yield return new WaitForSeconds(throwAnimTime / 4f);
        if (!dying)
            BowPull4();

        yield return new WaitForSeconds(throwAnimTime / 4f);
        if (!dying)
            BowEmpty();
    }

    // Index 4 is the empty bow and 0 to 3 are the draw stages.
    private void BowEmpty()
    {
        ChangeBow(4);
    }

    private void BowPull2()
    {
        ChangeBow(1);
    }

    private void BowPull3()
    {
        ChangeBow(2);
    }

    private void BowPull4()
    {
        ChangeBow(3);
    }

    // Destroy bow, add the bow of that stage
    private void ChangeBow(int index)
    {
        Destroy(enemyBow);
        enemyBow = Instantiate(enemyBowPrefabs[index]);
        enemyBow.transform.SetParent(this.gameObject.transform, false);
        enemyBow.transform.localPosition = new Vector3(-0.019f, 0.482f, -1f);
    }

    public void HeadShotEnemy(Rigidbody2D rb, ArrowType aType)
    {
        SingletonBehaviour<SoundController>.instance.PlayHitHeadSound();
        Shot(rb, aType, 100);
    }

    public void BodyShotEnemy(Rigidbody2D rb, ArrowType aType, string aName)
    {
        PartShot(rb, aType, aName, 50, () => SingletonBehaviour<SoundController>.instance.PlayHitBodySound());
    }

    public void LegShotEnemy(Rigidbody2D rb, ArrowType aType, string aName)
    {
        PartShot(rb, aType, aName, 34, () => SingletonBehaviour<SoundController>.instance.PlayHitLegSound());
    }

    // Body and leg share the 0.1 s timer and the arrow name, so a piercing arrow that touches
    // several colliders counts once.
    private void PartShot(Rigidbody2D rb, ArrowType aType, string aName, int healthSubtract, Action playSound)
    {
        if (Time.time - lastShotTime < 0.1f)
            return;

        lastShotTime = Time.time;

        if (lastArrowName != aName)
        {
            lastArrowName = aName;
            playSound();
            Shot(rb, aType, healthSubtract);
        }
    }

    private void Shot(Rigidbody2D rb, ArrowType aType, int healthSubtract)
    {
        if (dying)
            return;

        health -= healthSubtract;
        lastShotEnemyPart = rb;

        // A flamed arrow that does not kill sets the enemy burning, as in training and the duel.
        if (health > 0 && aType == ArrowType.Flamed)
            StartCoroutine(_FlamedArrowShot());
    }

    IEnumerator _FlamedArrowShot()
    {
        // One health every 0.06 s, for as many ticks as the health left after the hit.
        float ticksLeft = health;
        while (ticksLeft >= 0)
        {
            if (dying)
                break;

            health--;
            ticksLeft--;

            yield return new WaitForSeconds(0.06f);
        }
    }

    IEnumerator _Die()
    {
        if (dying)
            yield break;

        dying = true;
        Destroy(activeEnemyArrow);
        SingletonBehaviour<SoundController>.instance.PlayDeathEnemySound();

        // The kind by the names the campaign uses for the enemy types: "green", "templarBoss"...
        string kind = type.ToString();
        kind = char.ToLower(kind[0]) + kind.Substring(1);
        GameManager.instance.KillEnemy(SpawnPointIndex, kind, 0f);

        // Hide bow parts, make it loose
        for (int i = 0; i < enemyBow.transform.childCount; i++)
        {
            enemyBow.transform.GetChild(i).gameObject.SetActive(false);
        }
        enemyBow.GetComponent<Rigidbody2D>().isKinematic = false;
        transform.Find("upperArm").gameObject.SetActive(true);
        transform.Find("lowerArm").gameObject.SetActive(true);
        transform.Find("hand").gameObject.SetActive(true);
        transform.Find("upperArm (1)").gameObject.SetActive(true);
        transform.Find("lowerArm (1)").gameObject.SetActive(true);
        transform.Find("hand (1)").gameObject.SetActive(true);

        if (enemyHead.transform.Find("helmet"))
        {
            enemyHead.transform.Find("helmet").GetComponent<PolygonCollider2D>().enabled = false;
        }

        // Make it fall down
        Rigidbody2D[] rbobjs = gameObject.GetComponentsInChildren<Rigidbody2D>();

        for (int i = 0; i < rbobjs.Length; i++)
        {
            // Don't move arrows and platforms
            if (rbobjs[i].gameObject.tag != "Arrow" && rbobjs[i].gameObject.tag != "Platform")
            {
                rbobjs[i].isKinematic = false;
                rbobjs[i].AddForce(new Vector2(UnityEngine.Random.Range(50f, 100f), 0f));
            }
        }

        // The last part hit flies off.
        lastShotEnemyPart.AddForce(new Vector2(800f, 0f));

        yield return new WaitForSeconds(1f);

        Destroy(enemyHealthSliderGO);
        transform.Find("platform2").gameObject.SetActive(false);

        yield return new WaitForSeconds(1f);

        Destroy(gameObject);
    }
}
