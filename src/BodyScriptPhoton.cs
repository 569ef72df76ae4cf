using UnityEngine;

/// <summary>
/// Sits on a body collider in the duel; the parent's tag ("Enemy" or "Player") decides whose body
/// an arrow struck.
/// </summary>
public class BodyScriptPhoton : MonoBehaviour
{
    void OnTriggerEnter2D(Collider2D coll)
    {
        // The arrow's name is passed on so one arrow counts once.
        if (coll.gameObject.tag == "Arrow" && transform.parent.tag == "Enemy")
        {
            MultiGameContPhoton.instance.EnemyBodyShot(coll.name);
        }
        else if (coll.gameObject.tag == "Arrow" && transform.parent.tag == "Player")
        {
            MultiGameContPhoton.instance.PlayerBodyShot(coll.name);
        }
    }
}
