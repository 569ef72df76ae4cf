/*
 * When an arrow enters this trigger, it is attached to this body part, and the part's Rigidbody2D
 * is reported to MultiGameContPhoton as the last hit on the enemy or the player, depending on the
 * parent's tag.
 */
using UnityEngine;

public class LastShotPartScriptPhoton : MonoBehaviour
{
    void OnTriggerEnter2D(Collider2D coll)
    {
        if (coll.gameObject.tag == "Arrow" && transform.parent.tag == "Enemy")
        {
            coll.transform.SetParent(transform);

            MultiGameContPhoton.instance.SetLastShotEnemyPart(gameObject.GetComponent<Rigidbody2D>());
        }
        else if (coll.gameObject.tag == "Arrow" && transform.parent.tag == "Player")
        {
            coll.transform.SetParent(transform);

            MultiGameContPhoton.instance.SetLastShotPlayerPart(gameObject.GetComponent<Rigidbody2D>());
        }
    }
}
