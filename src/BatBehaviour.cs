using System.Collections;
using UnityEngine;

/// <summary>
/// A bat (tag "Bat"). It flies at the player's head; a touch on the player's head or legs is a
/// bite (HeadScript and LegScript call GameManager.BatCollide), after which it flies back to where
/// it came from and attacks again. A shield sends it back the same way. A player arrow kills it:
/// it falls, GameManager.KillEnemy counts it as "bat" with its Bat2ManRatio (how much of a kill it
/// is worth in the campaign), and it is destroyed so the next wave can come.
/// </summary>
public class BatBehaviour : MonoBehaviour
{
    [SerializeField] private float speed = 3f;

    private Vector3 startPos;
    private Transform target;
    private bool flyingBack;
    private bool dying;

    public float Bat2ManRatio { get; set; }

    void Start()
    {
        startPos = transform.position;
        target = GameObject.FindGameObjectWithTag("Player").transform.Find("head");
        SingletonBehaviour<SoundController>.instance.PlayBatFlySound();
    }

    void Update()
    {
        if (dying || GameManager.instance.IsGameOver || GameManager.instance.IsGamePaused)
            return;

        if (flyingBack)
        {
            transform.position = Vector3.MoveTowards(transform.position, startPos, speed * Time.deltaTime);
            if (transform.position == startPos)
            {
                flyingBack = false;
                SingletonBehaviour<SoundController>.instance.PlayBatFlySound();
            }
        }
        else
        {
            transform.position = Vector3.MoveTowards(transform.position, target.position, speed * Time.deltaTime);
        }
    }

    void OnTriggerEnter2D(Collider2D coll)
    {
        if (dying)
            return;

        if (coll.tag == "Arrow")
        {
            StartCoroutine(_Die());
        }
        else if (coll.tag == "Shield" || (coll.transform.parent != null && coll.transform.parent.tag == "Player"))
        {
            flyingBack = true;
        }
    }

    IEnumerator _Die()
    {
        dying = true;
        SingletonBehaviour<SoundController>.instance.PlayBatHitSound();
        // Bats hold no spawn point, so the index is not used.
        GameManager.instance.KillEnemy(0, "bat", Bat2ManRatio);

        GetComponent<Collider2D>().enabled = false;
        GetComponent<Rigidbody2D>().isKinematic = false;

        // KillEnemy looks for a new wave 2 s after the kill; the bat is gone by then.
        yield return new WaitForSeconds(1f);

        Destroy(gameObject);
    }
}
