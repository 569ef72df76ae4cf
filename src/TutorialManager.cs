/*
 * Drives the bow tutorial as a chain of coroutines (TouchAndHold, Strech, Aim, Shoot, then
 * UseShield after HeadShotDone). Each step shows one instruction text and an animated hand, then
 * waits on flags that Update and the public callbacks set. Update turns left-side presses into the
 * touch, aim and shoot flags and right-side touches into a timed shield, and it spawns a fresh
 * arrow once the active one is thrown. Each step's ready flag is raised only when its coroutine
 * starts, so input given early does not count. The Bow methods swap the bow object for one of five
 * loaded prefabs, and the last step records the tutorial as finished and loads the single game
 * scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI ;
using Random = UnityEngine.Random;

public class TutorialManager : SingletonBehaviour<TutorialManager>
{
    [SerializeField] private GameObject player;
    [SerializeField] private GameObject playerBow;
    [SerializeField] private GameObject arrowPrefab;
    [SerializeField] private GameObject playerArrowStart;
    [SerializeField] private GameObject shield;
    [SerializeField] private GameObject shieldTimer;
    [SerializeField] private GameObject shieldWaitWarning;
    [SerializeField] private Image shieldImage;
    [SerializeField] private Sprite shieldImageNormalSprite;
    [SerializeField] private Sprite shieldImagePressedSprite;
    [SerializeField] private GameObject enemyPrefab;
    [SerializeField] private Transform enemySpawnPoint;
    /// <summary>
    /// Step texts are switched on one by one from index 0 to 6 by the step coroutines, and index 6
    /// being active also blocks the shield, so the array needs at least seven entries.
    /// </summary>
    [SerializeField] private GameObject[] texts;
    [SerializeField] private GameObject hand;
    /// <summary>
    /// Index 0 is the rest pose and 1 to 4 a press; the press plays frames 1 to 4 and the release 4
    /// to 0, so at least five sprites are needed.
    /// </summary>
    [SerializeField] private Sprite[] handSprites;
    [SerializeField] private GameObject leftHalf;
    [SerializeField] private GameObject rightHalf;
    
    /// <summary>
    /// Update replaces this arrow when its TutorialArrow reports isThrown, and ChangeBowRotation
    /// keeps it on the bow's Arrow child.
    /// </summary>
    private GameObject activeArrow;
    private Vector3 arrowStartPos;
    /// <summary>
    /// Indexes 0 to 3 are the pull stages and index 4 the shield pose, all filled in Start from
    /// Resources.
    /// </summary>
    private GameObject[] playerBowPrefabs;

    private GameObject playerHead;
    private CircleCollider2D shieldCollider;
    
    /// <summary>
    /// touched, streched, aim and shoot record what the player did; they are never reset, so each
    /// step completes only once.
    /// </summary>
    private bool touched;
    private bool streched;
    private bool aim;
    private bool shoot;
    /// <summary>
    /// These gates are raised when each step's coroutine starts, so a stretch, a move or a release
    /// made before that step is ignored.
    /// </summary>
    private bool readyToStrech;
    private bool readyToAim;
    private bool readyToShoot;
    private bool ready4Headshot;
    private bool shieldUsed;
    

    private Vector3 touchPos;
    
    private float arrowStartAnimTime = 1f;

    private GameObject pstart;
    
    public bool Ready4Headshot => ready4Headshot;

    public float ArrowStartAnimTime => arrowStartAnimTime;

    private void Start()
    {
        StartCoroutine(TouchAndHold());
        // The prefab's own position is the spawn point for every player arrow.
        arrowStartPos = arrowPrefab.transform.position;
        playerBowPrefabs = new GameObject[5];
        playerBowPrefabs[0] = Resources.Load("Single/PlayerBow") as GameObject;
        playerBowPrefabs[1] = Resources.Load("Single/PlayerBow2") as GameObject;
        playerBowPrefabs[2] = Resources.Load("Single/PlayerBow3") as GameObject;
        playerBowPrefabs[3] = Resources.Load("Single/PlayerBow4") as GameObject;
        playerBowPrefabs[4] = Resources.Load("Single/PlayerBowShieldActive") as GameObject;
        playerHead = player.transform.Find("head").gameObject ;
        shieldCollider = shield.GetComponent<CircleCollider2D>();
        // The first arrow is created here; later ones come from Update.
        InstantiatePlayerArrow();
    }

    private void Update()
    {
        // World x below 0 counts as the bow side and x above 0 as the shield side.
        var pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        if (!touched && Input.GetMouseButtonDown(0) && pos.x < 0)
        {
            touchPos = pos;
            touched = true;
        }
        
        if (touched && streched && readyToAim)
        {
            // Any difference from the first press position counts as aiming, so even a slight move
            // after the stretch sets aim.
            if (pos != touchPos || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Moved))
            {
                aim = true;
            }
        }
        
        if (touched && streched && aim && readyToShoot && Input.GetMouseButtonUp(0))
        {
            shoot = true;
        }

        // This is checked every frame: a thrown arrow is left to fly while a new one is put on the
        // bow.
        if (activeArrow.GetComponent<TutorialArrow>().isThrown)
        {
            InstantiatePlayerArrow();
        }
        
        Touch[] touches = Input.touches;
        for (int i = 0; i < Input.touchCount; ++i) {
            Vector2 touchPosition = Camera.main.ScreenToWorldPoint(touches[i].position) ;
            
            // StartCoroutine runs _ShieldActive up to its first wait at once, so the shield is
            // already active for any later touch in this loop, and touching again during the 1.2 s
            // does nothing.
            if (touches [i].phase == TouchPhase.Began && touchPosition.x > 0 && !shield.activeSelf) {

                // The top-right corner (x > 7 and y > 3) is left out, and so is the time while the
                // final text, index 6, is shown.
                if ((touchPosition.x > 7 && touchPosition.y > 3)) continue ;
                if (texts[6].activeSelf) continue ;
                
                shieldImage.sprite = shieldImagePressedSprite ;
                StartCoroutine(_ShieldActive());
            }
             else if (touches[i].phase == TouchPhase.Ended && touchPosition.x > 0) {
                 shieldImage.sprite = shieldImageNormalSprite ;
            }
        }
    }

    /// <summary>
    /// Keeps the shield up for 1.2 s. Each half sits in its own try/catch that only logs, so a
    /// failure during setup still lets the wait and the teardown run.
    /// </summary>
    IEnumerator _ShieldActive()
    {
        var shieldActiveTime = 1.2f;
        try
        {
            SingletonBehaviour<SoundController>.instance.PlayShieldActiveSound();
            BowPullShieldActive();
            shield.SetActive(true);
            shieldCollider.enabled = true;
            shieldTimer.SetActive(true);
            shieldTimer.GetComponent<ShieldTimer>().TimeLeft = shieldActiveTime;
        }
        catch (System.Exception e)
        {
            Debug.Log(e.Message + e.StackTrace);
        }
        yield return new WaitForSeconds(shieldActiveTime);
        try
        {
            // The children are counted first and then cut loose with DetachChildren, because
            // Destroy only takes effect at frame end; this way the shield comes back with no old
            // children next time.
            int boltCount = shield.transform.childCount;
            for (int i = 0; i < boltCount; i++)
            {
                Destroy(shield.transform.GetChild(i).gameObject);
            }
            shield.transform.DetachChildren();
            shieldCollider.enabled = false;
            shield.SetActive(false);
            shieldTimer.SetActive(false);
            shieldWaitWarning.SetActive(false);
        }
        catch (System.Exception e)
        {
            Debug.Log(e.Message + e.StackTrace);
        }
    }

    /// <summary>
    /// Only the z and w parts of q are kept, so the bow turns in the screen plane. The head gets
    /// the z part halved, and the arrow is moved onto the bow's Arrow child.
    /// </summary>
    public void ChangeBowRotation(Quaternion q)
    {
        playerBow.transform.rotation = new Quaternion(0, 0, q.z, q.w );
        playerHead.transform.rotation = new Quaternion(0, 0, q.z / 2, q.w );
        activeArrow.transform.position = playerBow.transform.Find("Arrow").position;
    }
    
    /// <summary>
    /// The new arrow appears at the spawn point while _SadakAnimation hides the bow's drawn arm and
    /// arrow for ArrowStartAnimTime.
    /// </summary>
    private void InstantiatePlayerArrow()
    {
        StartCoroutine(_SadakAnimation());
        activeArrow = Instantiate(arrowPrefab, arrowStartPos, Quaternion.identity);
    }
    
    /// <summary>
    /// Each Bow method destroys the current bow, makes a new one from its prefab and sets the head
    /// straight; BowEmpty and BowPull1 both use index 0.
    /// </summary>
    public void BowEmpty ()
    {
        Destroy (playerBow);

        playerBow = Instantiate (playerBowPrefabs [0]);
        playerHead.transform.rotation = Quaternion.identity;
    }

    public void BowPull1 ()
    {
        Destroy (playerBow);

        playerBow = Instantiate (playerBowPrefabs [0]);
        playerHead.transform.rotation = Quaternion.identity;
    }

    public void BowPull2 ()
    {
        Destroy (playerBow);

        playerBow = Instantiate (playerBowPrefabs [1]);
        playerHead.transform.rotation = Quaternion.identity;
    }

    public void BowPull3 ()
    {
        Destroy (playerBow);

        playerBow = Instantiate (playerBowPrefabs [2]);
        playerHead.transform.rotation = Quaternion.identity;
    }

    public void BowPull4 ()
    {
        Destroy (playerBow);

        playerBow = Instantiate (playerBowPrefabs [3]);
        playerHead.transform.rotation = Quaternion.identity;
    }
    
    public void BowPullShieldActive ()
    {
        Destroy (playerBow);

        playerBow = Instantiate (playerBowPrefabs [4]);
        playerHead.transform.rotation = Quaternion.identity;
    }

    /// <summary>
    /// Started by UseShield; the enemy appears 2 s later at the spawn point.
    /// </summary>
    IEnumerator InstantiateEnemy()
    {
        yield return new WaitForSeconds(2.0f);
        Instantiate(enemyPrefab, enemySpawnPoint.position, Quaternion.identity);
    }

    /// <summary>
    /// This only counts after the first touch and once Strech has begun.
    /// </summary>
    public void Stretched()
    {
        if (touched && readyToStrech)
        {
            streched = true;
        }
    }

    /// <summary>
    /// pstart plays for ArrowStartAnimTime (1 s) in place of the arm and arrow on the bow. After
    /// the wait the children are looked up on playerBow again, which may by then be a different bow
    /// object.
    /// </summary>
    IEnumerator _SadakAnimation()
    {
        pstart = Instantiate(playerArrowStart);
        playerBow.transform.Find("upperArmRight").gameObject.SetActive(false) ;
        playerBow.transform.Find("lowerArmRight").gameObject.SetActive(false);
        playerBow.transform.Find("handRight").gameObject.SetActive(false);
        playerBow.transform.Find("Arrow").gameObject.SetActive(false);
        
        yield return new WaitForSeconds(ArrowStartAnimTime);
        Destroy(pstart) ;
        playerBow.transform.Find("upperArmRight").gameObject.SetActive(true);
        
        playerBow.transform.Find("lowerArmRight").gameObject.SetActive(true);
        playerBow.transform.Find("handRight").gameObject.SetActive(true);
        playerBow.transform.Find("Arrow").gameObject.SetActive(true);
        
    }
    
    
    /// <summary>
    /// Plays the press animation once after 1 s, then returns the hand to rest unless the player
    /// has already touched. touched is then checked once a second, so the next step can start up to
    /// 1 s after the touch.
    /// </summary>
    IEnumerator TouchAndHold()
    {
        yield return new WaitForSeconds(1.0f);
        while (true)
        {
            leftHalf.SetActive(true);
            hand.GetComponent<Image>().sprite = handSprites[1];
            yield return new WaitForSeconds(0.2f);
            hand.GetComponent<Image>().sprite = handSprites[2];
            yield return new WaitForSeconds(0.2f);
            hand.GetComponent<Image>().sprite = handSprites[3];
            yield return new WaitForSeconds(0.2f);
            hand.GetComponent<Image>().sprite = handSprites[4];
            yield return new WaitForSeconds(0.5f);

            if (!touched)
            {
                hand.GetComponent<Image>().sprite = handSprites[0];
                leftHalf.SetActive(false);
            }
            
            while (!touched)
            {
                yield return new WaitForSeconds(1f);
            }
            StartCoroutine(Strech());
            yield break;
        }
    }

    /// <summary>
    /// The hand slides from its start to (-750, -200, 0) over 1 s, and each 1.2 s round puts it
    /// back first; streched is checked only between rounds.
    /// </summary>
    IEnumerator Strech()
    {
        texts[0].SetActive(false);
        texts[1].SetActive(true);
        readyToStrech = true;
        leftHalf.SetActive(false);
        var initialPos = hand.transform.position;
        while (!streched)
        {
            hand.transform.position = initialPos;
            LeanTween.move(hand.GetComponent<RectTransform>(), new Vector3(-750, -200, 0), 1f);
            yield return new WaitForSeconds(1.2f);
        }
        StartCoroutine(Aim());
    }

    /// <summary>
    /// Moves the hand through y -100, -200 and -300 in a 2.6 s round until aim is set, then starts
    /// Shoot.
    /// </summary>
    IEnumerator Aim()
    {
        texts[1].SetActive(false);
        texts[2].SetActive(true);
        readyToAim = true;
        while (!aim)
        {
            LeanTween.move(hand.GetComponent<RectTransform>(), new Vector3(-750, -100, 0), 0.7f);
            yield return new WaitForSeconds(0.8f);
            LeanTween.move(hand.GetComponent<RectTransform>(), new Vector3(-750, -200, 0), 0.7f);
            yield return new WaitForSeconds(0.8f);
            LeanTween.move(hand.GetComponent<RectTransform>(), new Vector3(-750, -300, 0), 0.9f);
            yield return new WaitForSeconds(1.0f);
        }
        StartCoroutine(Shoot());
    }

    /// <summary>
    /// Plays the release frames 4 down to 0 in each 1.3 s round until shoot is set. After that the
    /// head-shot text shows and Ready4Headshot turns true for other code to read.
    /// </summary>
    IEnumerator Shoot()
    {
        texts[2].SetActive(false);
        texts[3].SetActive(true);
        readyToShoot = true;
        while (!shoot)
        {
            yield return new WaitForSeconds(0.5f);
            hand.GetComponent<Image>().sprite = handSprites[4];
            yield return new WaitForSeconds(0.2f);
            hand.GetComponent<Image>().sprite = handSprites[3];
            yield return new WaitForSeconds(0.2f);
            hand.GetComponent<Image>().sprite = handSprites[2];
            yield return new WaitForSeconds(0.2f);
            hand.GetComponent<Image>().sprite = handSprites[1];
            yield return new WaitForSeconds(0.2f);
            hand.GetComponent<Image>().sprite = handSprites[0];
        }
        texts[3].SetActive(false);
        texts[4].SetActive(true);
        hand.SetActive(false);
        ready4Headshot = true;
    }

    public void HeadShotDone()
    {
        if (texts[4].activeSelf)
        {
            // The shield step's enemy is not for a head shot: its arrow must come.
            ready4Headshot = false;
            StartCoroutine(UseShield());
        }
    }

    /// <summary>
    /// The body ends with yield break, so it runs once. The enemy appears 2 s after the start, one
    /// second after the shield text replaces the head-shot text. Once the shield is used the
    /// tutorial is finished and "SingleMain" is loaded 2 s later.
    /// </summary>
    IEnumerator UseShield()
    {
        while (true)
        {
            StartCoroutine(InstantiateEnemy());
            yield return new WaitForSeconds(1f);
            texts[4].SetActive(false);
            texts[5].SetActive(true);
            // A 0 s tween puts the hand on the shield side at once.
            LeanTween.move(hand.GetComponent<RectTransform>(), new Vector3(300, 0, 0), 0f);
            hand.SetActive(true);
            // Each 2.1 s round shows the right half and a press; shieldUsed is checked only
            // between rounds.
            while (!shieldUsed)
            {
                yield return new WaitForSeconds(1f);
                rightHalf.SetActive(true);
                hand.GetComponent<Image>().sprite = handSprites[1];
                yield return new WaitForSeconds(0.2f);
                hand.GetComponent<Image>().sprite = handSprites[2];
                yield return new WaitForSeconds(0.2f);
                hand.GetComponent<Image>().sprite = handSprites[3];
                yield return new WaitForSeconds(0.2f);
                hand.GetComponent<Image>().sprite = handSprites[4];
                yield return new WaitForSeconds(0.5f);

                hand.GetComponent<Image>().sprite = handSprites[0];
                rightHalf.SetActive(false);

            }
            hand.SetActive(false);
            // The last step is done: the tutorial is marked finished, so IUMainMenu's single game
            // button no longer sends the player here, and after the final text the single game
            // begins.
            EncryptedPlayerPrefs.SetInt("TutorialFinished", 1);
            yield return new WaitForSeconds(2f);
            SceneManager.LoadScene("SingleMain");
            yield break;
        }
    }

    /// <summary>
    /// Sets shieldUsed whenever it is called. The text changes only during the shield step, and
    /// text 6 then blocks further shield activation in Update.
    /// </summary>
    public void ShieldUsed()
    {
        shieldUsed = true;
        if (texts[5].activeSelf)
        {
            texts[5].SetActive(false);
            texts[6].SetActive(true);
        }
    }
}
