/*
 * Forwards an arrow hit on a body collider to the DragonBehaviour on its parent, or else its
 * grandparent, as one point of damage, then destroys the arrow.
 */
using UnityEngine;

public class DragonBodyCollide : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D coll)
    {
        if (coll.gameObject.tag == "Arrow")
        {
            if (transform.parent.GetComponent<DragonBehaviour>())
            {
                transform.parent.GetComponent<DragonBehaviour>().BodyShotDragon();
            }
            else if (transform.parent.parent.GetComponent<DragonBehaviour>())
            {
                transform.parent.parent.GetComponent<DragonBehaviour>().BodyShotDragon();
            }
            Destroy(coll.gameObject);
        }
    }
}
