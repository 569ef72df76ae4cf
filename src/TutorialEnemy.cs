/*
 * Drives one tutorial enemy. It puts a health slider on the canvas, can keep a single arrow
 * waiting to be thrown, swaps bow prefabs through the draw stages, takes damage from hit calls and
 * plays a death sequence. TutorialEnemyArrow starts the bow animation through PlayBowAnim, and
 * TutorialHeadScript reports head hits. Body and leg hits pass a shared time and arrow-name filter
 * before reaching Shot, which lowers health. Update copies health into the slider each frame and
 * starts _Die once health reaches zero. From then on the dying flag stops further damage, bow
 * stages and arrow spawning.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialEnemy : MonoBehaviour
{
    [SerializeField] private GameObject enemyArrowPrefab;
    [SerializeField] private GameObject enemyHealthSliderPrefab;
    [SerializeField] private GameObject enemyBow;
    [SerializeField] private GameObject[] enemyBowPrefabs;
    [SerializeField] private GameObject enemyHead;
    [SerializeField] private Sprite diamondSprite;
    /// <summary>
    /// When set, one arrow waits at a time, and the next is spawned as soon as the current one is
    /// thrown.
    /// </summary>
    [SerializeField] private bool instantiateArrows;

    private GameObject enemyHealthSliderGO;
    private Slider enemyHealthSlider;
    private GameObject activeEnemyArrow;

    /// <summary>
    /// Head shots take 100, body shots 50 and leg shots 34, so one head, two body or three leg hits
    /// (100 - 3*34 = -2) bring it to zero or below.
    /// </summary>
    private float health = 100f;

    private Rigidbody2D lastShotEnemyPart;
    private float headShotSpeed = 0;
    private float footShotSpeed = 0;

    public bool dying = false;

    private string lastArrowName;
    private float lastShotTime;
    /// <summary>
    /// Also handed to each arrow, which starts the bow animation this long before throwing.
    /// </summary>
    private float throwAnimTime = 0.8f;

    void Start()
    {
        // Computed once, so the slider stays at this screen point if the enemy moves.
        Vector3 sliderPos = Camera.main.WorldToScreenPoint(new Vector3(transform.position.x + 0.1f, transform.position.y + 1.7f, transform.position.z));
        enemyHealthSliderGO = Instantiate(enemyHealthSliderPrefab, GameObject.FindGameObjectWithTag("Canvas").transform, false);
        enemyHealthSliderGO.transform.position = sliderPos;
        enemyHealthSliderGO.transform.SetSiblingIndex(6);
        enemyHealthSlider = enemyHealthSliderGO.GetComponent<Slider>();

        if(instantiateArrows)
            InstantiateEnemyArrow();
    }

    void Update()
    {
        // Refreshed before the dying check so the slider still shows the final value during death.
        enemyHealthSlider.value = health;
        if (dying)
            return;

        // _Die sets dying before its first yield, so the check above keeps this from starting
        // twice.
        if (health <= 0)
            StartCoroutine(_Die());

        if (instantiateArrows)
        {
            if (activeEnemyArrow != null && activeEnemyArrow.GetComponent<TutorialEnemyArrow>().isThrown)
                InstantiateEnemyArrow();
        }
    }

    private void InstantiateEnemyArrow()
    {
        activeEnemyArrow = Instantiate(enemyArrowPrefab, new Vector3(transform.position.x - 0.3f, transform.position.y + 0.5f, 1), Quaternion.identity);
        TutorialEnemyArrow arrowScript = activeEnemyArrow.GetComponent<TutorialEnemyArrow>();
        arrowScript.ThrowAnimTime = throwAnimTime;
        arrowScript.EnemyGO = gameObject;
    }

    public void PlayBowAnim()
    {
        StartCoroutine(_PlayBowAnim());
    }

    /// <summary>
    /// Four waits of throwAnimTime / 4 (0.2 s each for 0.8) end with the empty bow just as the
    /// arrow is thrown. Stages are skipped once dying.
    /// </summary>
    IEnumerator _PlayBowAnim()
    {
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

    /// <summary>
    /// Every bow stage destroys the current bow and puts one prefab from enemyBowPrefabs at the
    /// same local spot. Index 4 is the empty bow, so the array needs five entries.
    /// </summary>
    public void BowEmpty()
    {
        // Destroy bow, add empty bow
        Destroy(enemyBow);
        enemyBow = Instantiate(enemyBowPrefabs[4]);
        enemyBow.transform.SetParent(this.gameObject.transform, false);
        enemyBow.transform.localPosition = new Vector3(-0.019f, 0.482f, -1f);
    }

    public void BowPull1()
    {
        // Destroy bow, add pulled bow
        Destroy(enemyBow);
        enemyBow = Instantiate(enemyBowPrefabs[0]);
        enemyBow.transform.SetParent(this.gameObject.transform, false);
        enemyBow.transform.localPosition = new Vector3(-0.019f, 0.482f, -1f);
    }

    public void BowPull2()
    {
        // Destroy bow, add pulled bow
        Destroy(enemyBow);
        enemyBow = Instantiate(enemyBowPrefabs[1]);
        enemyBow.transform.SetParent(this.gameObject.transform, false);
        enemyBow.transform.localPosition = new Vector3(-0.019f, 0.482f, -1f);
    }

    public void BowPull3()
    {
        // Destroy bow, add pulled bow
        Destroy(enemyBow);
        enemyBow = Instantiate(enemyBowPrefabs[2]);
        enemyBow.transform.SetParent(this.gameObject.transform, false);
        enemyBow.transform.localPosition = new Vector3(-0.019f, 0.482f, -1f);
    }

    public void BowPull4()
    {
        // Destroy bow, add pulled bow
        Destroy(enemyBow);
        enemyBow = Instantiate(enemyBowPrefabs[3]);
        enemyBow.transform.SetParent(this.gameObject.transform, false);
        enemyBow.transform.localPosition = new Vector3(-0.019f, 0.482f, -1f);
    }

    public void HeadShotEnemy(Rigidbody2D rb, ArrowType aType)
    {
        SingletonBehaviour<SoundController>.instance.PlayHitHeadSound();
        // The sound plays on every head hit, but damage and the tutorial step count only when
        // TutorialManager is ready for a headshot.
        if (SingletonBehaviour<TutorialManager>.instance.Ready4Headshot)
        {
            Shot(rb, aType, 100);
            SingletonBehaviour<TutorialManager>.instance.HeadShotDone();
        }
    }

    public void BodyShotEnemy(Rigidbody2D rb, ArrowType aType, string aName)
    {
        // Drops hits that come within 0.1 s of the last body or leg hit. The time is updated even
        // when the arrow name repeats.
        if (Time.time - lastShotTime < 0.1f)
            return;

        lastShotTime = Time.time;

        // With other piercing arrows, same body can be hit with multiple collider. 
        if (lastArrowName != aName)
        {
            lastArrowName = aName;
            SingletonBehaviour<SoundController>.instance.PlayHitBodySound();
            Shot(rb, aType, 50);
        }
    }

    public void LegShotEnemy(Rigidbody2D rb, ArrowType aType, string aName)
    {
        if (Time.time - lastShotTime < 0.1f)
            return;

        lastShotTime = Time.time;

        // With other piercing arrows, same foot can be hit with multiple collider. 
        if (lastArrowName != aName)
        {
            lastArrowName = aName;
            SingletonBehaviour<SoundController>.instance.PlayHitLegSound();
            Shot(rb, aType, 34);
        }
    }

    private void Shot(Rigidbody2D rb, ArrowType aType, int healthSubtract)
    {
        if (dying)
            return;

        health -= healthSubtract;
        // Kept so the death sequence can push the part that took the killing hit.
        lastShotEnemyPart = rb;
    }

    IEnumerator _Die()
    {
        if (dying)
            yield break;

        dying = true;
        Destroy(activeEnemyArrow);
        SingletonBehaviour<SoundController>.instance.PlayDeathEnemySound();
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

        // Every child rigidbody not tagged Arrow or Platform becomes dynamic and gets a random
        // rightward push of 50 to 100.
        for (int i = 0; i < rbobjs.Length; i++)
        {
            // Don't move arrows and platforms
            if (rbobjs[i].gameObject.tag != "Arrow" && rbobjs[i].gameObject.tag != "Platform")
            {
                rbobjs[i].isKinematic = false;
                rbobjs[i].AddForce(new Vector2(UnityEngine.Random.Range(50f, 100f), 0f));
            }
        }

        // The last part hit gets an extra push of 800 to the right.
        lastShotEnemyPart.AddForce(new Vector2(800f, 0f));

        // The victory sound plays at 0.5 s, the slider and platform2 are removed at 1 s, and the
        // enemy is destroyed at 2 s.
        yield return new WaitForSeconds(.5f);

        Destroy(activeEnemyArrow);
        SingletonBehaviour<SoundController>.instance.PlayVictorySound();

        yield return new WaitForSeconds(.5f);

        Destroy(enemyHealthSliderGO);
        transform.Find("platform2").gameObject.SetActive(false);

        yield return new WaitForSeconds(1f);

        Destroy(gameObject);
    }
}
