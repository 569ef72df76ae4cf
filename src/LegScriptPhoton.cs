using UnityEngine;

/// <summary>
/// Sits on a leg collider in the duel; the parent's tag ("Enemy" or "Player") decides whose leg an
/// arrow struck.
/// </summary>
public class LegScriptPhoton : MonoBehaviour
{
    void OnTriggerEnter2D(Collider2D coll)
    {
        // The arrow's name is passed on so one arrow counts once.
        if (coll.gameObject.tag == "Arrow" && transform.parent.tag == "Enemy")
        {
            MultiGameContPhoton.instance.EnemyLegShot(coll.name);
        }
        else if (coll.gameObject.tag == "Arrow" && transform.parent.tag == "Player")
        {
            MultiGameContPhoton.instance.PlayerLegShot(coll.name);
        }
    }
}
