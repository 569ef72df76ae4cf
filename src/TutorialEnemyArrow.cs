/*
 * Holds an enemy arrow hidden and kinematic for a random 1 to 4 seconds and has its enemy play the
 * bow animation throwAnimTime before that time ends. It then throws the arrow up and to the left
 * and turns it along its velocity. TutorialEnemy sets ThrowAnimTime and EnemyGO right after
 * instantiating it, before Start and the first Update read them, and spawns the next arrow once
 * isThrown is set. A hit on a player part or a shield stops the arrow there.
 */
using UnityEngine;

public class TutorialEnemyArrow : MonoBehaviour
{
    [SerializeField] private GameObject bloodParticleSystem;
    [SerializeField] private Transform tipOfArrow;
    private Rigidbody2D rigidBody;
    private Collider2D colli;
    public bool isThrown;

    private float startTime;
    private float randomWaitTime;
    private float throwAnimTime = 0;
    private float headShotSpeed = 26f;
    private float footShotSpeed = 23.3f;

    private GameObject enemyGO;

    private bool isBowAnimPlaying;

    private Vector3 lookDir = Vector3.zero;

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
        // Alpha zero hides the arrow until ThrowArrow shows it.
        LeanTween.alpha(gameObject, 0, 0f);

        rigidBody = GetComponent<Rigidbody2D>();
        rigidBody.isKinematic = true;
        rigidBody.velocity = Vector2.zero;
        colli = GetComponent<Collider2D>();

    }

    void Start()
    {
        isBowAnimPlaying = false;
        startTime = Time.time;
        randomWaitTime = UnityEngine.Random.Range(1f, 4f);
    }

    void Update()
    {
        if (!rigidBody.isKinematic && isThrown)
        {
            // Arrow looks at flight direction
            Quaternion lookRotation = Quaternion.LookRotation(rigidBody.velocity, transform.TransformDirection(Vector3.up)); // x axis rotation
            // Only the z and w parts are kept, so the arrow turns in the 2D plane alone.
            transform.rotation = new Quaternion(0, 0, lookRotation.z, lookRotation.w);
            // An arrow that missed is destroyed once it falls below y = -6.
            if (transform.position.y < -6)
                Destroy(gameObject);
        }
        else
        {
            // This branch covers both a waiting arrow and one stopped by a hit. Either is removed
            // once it is below y = -6 or its enemy has been destroyed.
            if (transform.position.y < -6 || !EnemyGO)
            {
                Destroy(gameObject);
                return;
            }

            if (!isThrown)
            {
                lookDir = new Vector3(-0.5f, 0.5f);

                // Instantiated even before enemy appears
                if (Time.time - startTime > randomWaitTime)
                {
                    // With randomWaitTime 3 and throwAnimTime 0.8, the bow animation starts once
                    // after 2.2 s and the throw comes after 3 s.
                    ThrowArrow();
                }
                else if (Time.time - startTime > randomWaitTime - throwAnimTime && !isBowAnimPlaying)
                {
                    isBowAnimPlaying = true;
                    EnemyGO.GetComponent<TutorialEnemy>().PlayBowAnim();
                }
            } else
            {
                // After a hit the velocity is zero, so the check below leaves the rotation as it
                // is.
                lookDir = rigidBody.velocity;
            }

            // Arrow looks at lookDir
            if (lookDir != Vector3.zero)
            {
                Quaternion lookRotation = Quaternion.LookRotation(lookDir, transform.TransformDirection(Vector3.up)); // x axis rotation
                transform.rotation = new Quaternion(0, 0, lookRotation.z, lookRotation.w);
            }
        }
    }

    void OnTriggerEnter2D(Collider2D coll)
    {
        // Only colliders whose parent is tagged Player count as body hits. The arrow stops, loses
        // its collider and leaves a blood effect parented to the hit part.
        if (coll.transform.parent != null && coll.transform.parent.tag == "Player")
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
            // Sticks to the shield by parenting to it, then reports the block to TutorialManager.
            transform.SetParent(coll.transform);
            SingletonBehaviour<TutorialManager>.instance.ShieldUsed();
        }
    }

    private void ThrowArrow()
    {
        Vector2 shotVector = new Vector2(-0.5f, 0.5f);
        // The force (-0.5, 0.5) * 26.5 gives (-13.25, 13.25), applied as ForceMode2D.Force.
        float shotSpeed = HeadShotSpeed + 0.5f; // Normal enemy head shots earlier on ground, arrow hits head sooner so counteract this
        rigidBody.isKinematic = false;
        rigidBody.AddForce(shotVector * shotSpeed, ForceMode2D.Force);
        SingletonBehaviour<SoundController>.instance.PlayArrowThrowSound();
        LeanTween.alpha(gameObject, 1, 0);
        isThrown = true;
        isBowAnimPlaying = false;

    }

}
