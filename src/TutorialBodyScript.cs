using UnityEngine;

/// <summary>
/// Sits on the tutorial enemy's body collider: an arrow hitting it is a body shot (50).
/// </summary>
public class TutorialBodyScript : MonoBehaviour {

	// Use this for initialization
	void Start () {

    }
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnTriggerEnter2D(Collider2D coll)
    {
        if (coll.gameObject.tag == "Arrow" && transform.parent.tag == "Enemy")
        {
            ArrowType aType = ArrowType.Standard;

            // The arrow's name is passed on so one arrow counts only once.
            transform.parent.GetComponent<TutorialEnemy>().BodyShotEnemy(gameObject.GetComponent<Rigidbody2D>(), aType, coll.name);
        }
    }
}
