/*
 * Sends arrow hits on the neck collider to its parent's DragonBehaviour.
 */
using UnityEngine;

public class DragonNeckCollide : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D coll)
    {
        if(coll.gameObject.tag == "Arrow")
        {
            transform.parent.GetComponent<DragonBehaviour>().NeckShotDragon();
        }
    }
}
