/*
 * Routes arrow hits on a body collider by its parent's tag: a player arrow in an enemy's body goes
 * to that enemy's BodyShotEnemy with the current arrow type, and an enemy arrow in the player's
 * body goes to GameManager.BodyShotPlayer.
 */
using UnityEngine;

public class BodyScript : MonoBehaviour
{
    void OnTriggerEnter2D(Collider2D coll)
    {
        if (coll.gameObject.tag == "Arrow" && transform.parent.tag == "Enemy")
        {
            var arrowType = ArrowType.Standard;
            // With no InventoryController, the hit counts as the plain arrow.
            if (InventoryController.instance != null)
            {
                arrowType = InventoryController.instance.CurrentArrow;
            }

            transform.parent.GetComponent<EnemyBehaviour>().BodyShotEnemy(gameObject.GetComponent<Rigidbody2D>(), arrowType, coll.name);
        }
        else if (coll.gameObject.tag == "EnemyArrow" && transform.parent.tag == "Player")
        {
            // Sticks the arrow to the body so it follows the player.
            coll.transform.SetParent(transform);
            GameManager.instance.BodyShotPlayer(gameObject.GetComponent<Rigidbody2D>());
        }
    }
}
