/*
 * Launches a dragon flame with a single push along Direction, grows it to three times its size
 * over three seconds and removes it after ten. Touching any collider whose parent is tagged Player
 * reports a flame hit.
 */
using UnityEngine;

public class DragonFlameMovement : MonoBehaviour
{
    private Vector2 direction = new Vector2(-0.5f, -0.3f);

    public Vector2 Direction
    {
        get { return direction; }
        set { direction = value; }
    }

    private void Start()
    {
        float power = 500f;
        GetComponent<Rigidbody2D>().AddForce(direction * power, ForceMode2D.Force);

        LeanTween.scale(gameObject, new Vector3(3f, 3f, 1f), 3f);
        Destroy(gameObject, 10f);
    }

    private void OnTriggerEnter2D(Collider2D coll)
    {
        if(coll.transform.parent)
        {
            if(coll.transform.parent.tag == "Player")
            {
                GameManager.instance.DragonFlameCollide();
            }
        }
    }
}
