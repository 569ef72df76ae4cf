using UnityEngine;

/// <summary>
/// The bot's arrow in a duel: hidden and still at the enemy's bow while BotController aims, then
/// thrown along the bow at full pull, and stuck in the player's body part it hits.
/// </summary>
public class BotArrowMovement : MonoBehaviour
{
    private Rigidbody2D rigidBody;
    private Collider2D colli;
    public bool isThrown;
    private float maxSpeed = 30f;

    void OnEnable()
    {
        // The bow shows the drawn arrow, so this one is invisible until thrown.
        LeanTween.alpha(gameObject, 0, 0);

        rigidBody = GetComponent<Rigidbody2D>();
        rigidBody.isKinematic = true;
        rigidBody.velocity = Vector2.zero;
        colli = GetComponent<Collider2D>();
    }

    void Start()
    {
        // The player's shot handlers count one hit per arrow name.
        gameObject.name = "BotArrow_" + Random.Range(1.1f, 100.1f) + "AA" + Random.value;
    }

    void Update()
    {
        if (transform.position.y < -6)
        {
            Destroy(gameObject);
        }

        if (!rigidBody.isKinematic && isThrown)
        {
            // The sprite points left, so the arrow's left side follows the flight.
            transform.rotation = Quaternion.FromToRotation(Vector3.left, rigidBody.velocity);
        }
    }

    public void Throw()
    {
        // Leaves from the arrow on the enemy's bow, along the bow that BotController has turned.
        Transform bow = MultiGameContPhoton.instance.EnemyBow.transform;
        transform.position = bow.Find("arrow").position;
        transform.rotation = bow.rotation;

        // Full pull, as the player's strongest shot; BotController aims above the head for the drop
        // on the way.
        rigidBody.isKinematic = false;
        rigidBody.AddForce(-transform.right * maxSpeed, ForceMode2D.Force);

        if (BotController.instance.BotArrowType == ArrowType.Flamed)
            SingletonBehaviour<SoundController>.instance.PlayArrowThrowFlamedSound();
        else if (BotController.instance.BotArrowType == ArrowType.Strong)
            SingletonBehaviour<SoundController>.instance.PlayArrowThrowStrongSound();
        else
            SingletonBehaviour<SoundController>.instance.PlayArrowThrowSound();

        LeanTween.alpha(gameObject, 1, 0);
        isThrown = true;
    }

    void OnTriggerEnter2D(Collider2D coll)
    {
        // Player body parts are recognised by their parent's tag; the arrow stops there, and
        // LastShotPartScriptPhoton makes it a child of the part.
        if (coll.transform.parent != null && coll.transform.parent.tag == "Player")
        {
            rigidBody.isKinematic = true;
            rigidBody.velocity = Vector2.zero;
            colli.enabled = false;
        }
    }
}
