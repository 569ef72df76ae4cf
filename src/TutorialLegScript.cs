using UnityEngine;

/// <summary>
/// Sits on the tutorial enemy's leg collider: an arrow hitting it is a leg shot (34).
/// </summary>
public class TutorialLegScript : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }

    void OnTriggerEnter2D(Collider2D coll)
    {
        if (coll.gameObject.tag == "Arrow" && transform.parent.tag == "Enemy")
        {
            ArrowType aType = ArrowType.Standard;

            // The arrow's name is passed on so one arrow counts only once.
            transform.parent.GetComponent<TutorialEnemy>().LegShotEnemy(gameObject.GetComponent<Rigidbody2D>(), aType, coll.name);
        }
    }
}
