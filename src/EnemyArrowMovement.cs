using UnityEngine;

/// <summary>
/// An enemy's arrow (tag "EnemyArrow"). It is held at the enemy's bow and released 1 to 4 s after
/// Start; the bow animation starts throwAnimTime earlier. The longer the wave has been alive, the
/// better the aim: at the feet first, anywhere between feet and head after EnemyAccuracyTime1,
/// at the head after EnemyAccuracyTime2. The prefab "Single/enemyArrowStatePrefab" has isThrown
/// set: it is an arrow restored in flight, whose velocity GameManager sets.
/// </summary>
public class EnemyArrowMovement : MonoBehaviour
{
    [SerializeField] private GameObject bloodParticleSystem;
    [SerializeField] private Transform tipOfArrow;
    private Rigidbody2D rigidBody;
    private Collider2D colli;
    public bool isThrown;

    private float waitedTime;
    private float randomWaitTime;
    private float throwAnimTime = 0;
    private float headShotSpeed;
    private float footShotSpeed;

    private GameObject enemyGO;

    private bool isBowAnimPlaying;

    public float ThrowAnimTime
    {
        get { return throwAnimTime; }
        set { throwAnimTime = value; }
    }

    public float HeadShotSpeed
    {
        get { return headShotSpeed; }
        set { headShotSpeed = value; }
    }

    public float FootShotSpeed
    {
        get { return footShotSpeed; }
        set { footShotSpeed = value; }
    }

    public GameObject EnemyGO
    {
        get { return enemyGO; }
        set { enemyGO = value; }
    }

    void OnEnable()
    {
        rigidBody = GetComponent<Rigidbody2D>();
        colli = GetComponent<Collider2D>();

        if (!isThrown)
        {
            // Invisible and still at the bow until ThrowArrow.
            LeanTween.alpha(gameObject, 0, 0f);
            rigidBody.isKinematic = true;
            rigidBody.velocity = Vector2.zero;
        }
    }

    void Start()
    {
        isBowAnimPlaying = false;
        waitedTime = 0f;
        randomWaitTime = UnityEngine.Random.Range(1f, 4f);
    }

    void Update()
    {
        if (transform.position.y < -6)
        {
            Destroy(gameObject);
        }

        if (!isThrown)
        {
            // The wait stands still while the player is dead or the game paused.
            if (GameManager.instance.IsGameOver || GameManager.instance.IsGamePaused)
                return;

            waitedTime += Time.deltaTime;

            if (waitedTime > randomWaitTime)
            {
                ThrowArrow();
            }
            else if (waitedTime > randomWaitTime - throwAnimTime && !isBowAnimPlaying)
            {
                isBowAnimPlaying = true;
                EnemyGO.GetComponent<EnemyBehaviour>().PlayBowAnim();
            }
        }
        else if (!rigidBody.isKinematic)
        {
            // Arrow looks at flight direction; only z and w are kept, for a turn in the 2D plane.
            Quaternion lookRotation = Quaternion.LookRotation(rigidBody.velocity, transform.TransformDirection(Vector3.up));
            transform.rotation = new Quaternion(0, 0, lookRotation.z, lookRotation.w);
        }
    }

    void OnTriggerEnter2D(Collider2D coll)
    {
        // The player's helmet is knocked off, as player arrows knock off enemy helmets, unless
        // Bogatyr or Glue keeps it on the head.
        if (coll.tag == "Helmet" && coll.transform.parent != null && coll.transform.parent.parent != null
            && coll.transform.parent.parent.tag == "Player")
        {
            if (!(InventoryController.instance.CurrentCharacter == CharacterType.Bogatyr || InventoryController.instance.CurrentItems.Contains(ItemType.Glue)))
            {
                SingletonBehaviour<SoundController>.instance.PlayHelmetDownSound();
                Destroy(gameObject);
                coll.transform.SetParent(null);
                Rigidbody2D rb = coll.GetComponent<Rigidbody2D>();
                coll.GetComponent<PolygonCollider2D>().enabled = false;
                rb.isKinematic = false;
                rb.AddForce(new Vector2(-100F, 0F));
            }
        }
        // Player body parts are recognised by their parent's tag; the part's script takes the
        // health and parents the arrow to the part.
        else if (coll.transform.parent != null && coll.transform.parent.tag == "Player")
        {
            rigidBody.isKinematic = true;
            rigidBody.velocity = Vector2.zero;
            colli.enabled = false;
            GameObject effect = Instantiate(bloodParticleSystem, tipOfArrow.position, Quaternion.Euler(0, 90, 0));
            SingletonBehaviour<SoundController>.instance.PlayBloodSquirtSound();
            effect.transform.SetParent(coll.transform);
        }
        else if (coll.tag == "Shield")
        {
            SingletonBehaviour<SoundController>.instance.PlayArrowCrackSound();
            rigidBody.isKinematic = true;
            rigidBody.velocity = Vector2.zero;
            // Parented to the shield, which destroys what it holds when it goes down.
            transform.SetParent(coll.transform);
        }
    }

    private void ThrowArrow()
    {
        float elapsed = Time.time - GameManager.instance.EnemyInstantiateTime;
        float shotSpeed = footShotSpeed;
        if (elapsed > GameManager.instance.EnemyAccuracyTime2)
        {
            shotSpeed = headShotSpeed;
        }
        else if (elapsed > GameManager.instance.EnemyAccuracyTime1)
        {
            shotSpeed = UnityEngine.Random.Range(footShotSpeed, headShotSpeed);
        }

        Vector2 shotVector = new Vector2(-0.5f, 0.5f);
        rigidBody.isKinematic = false;
        rigidBody.AddForce(shotVector * shotSpeed, ForceMode2D.Force);
        SingletonBehaviour<SoundController>.instance.PlayArrowThrowSound();
        LeanTween.alpha(gameObject, 1, 0);
        // Setting this makes the enemy make its next arrow.
        isThrown = true;
        isBowAnimPlaying = false;
    }
}
