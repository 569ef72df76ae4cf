using UnityEngine;

/// <summary>
/// Sits on a head collider in the duel; the parent's tag ("Enemy" or "Player") decides whose head
/// an arrow struck.
/// </summary>
public class HeadScriptPhoton : MonoBehaviour
{
    void OnTriggerEnter2D(Collider2D coll)
    {
        if (coll.gameObject.tag == "Arrow" && transform.parent.tag == "Enemy")
        {
            MultiGameContPhoton.instance.EnemyHeadShot();
        }
        else if (coll.gameObject.tag == "Arrow" && transform.parent.tag == "Player")
        {
            MultiGameContPhoton.instance.PlayerHeadShot();
        }
    }
}
