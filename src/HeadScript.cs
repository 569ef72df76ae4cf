/*
 * Reacts to triggers on a head collider according to its parent's tag: a player arrow head-shots
 * an enemy and shows a brief scaling headshot label, an enemy arrow sticks into the player's head
 * and reports a headshot, and a bat hit is passed on.
 */
using UnityEngine;
using System.Collections;

public class HeadScript : MonoBehaviour
{
    void OnTriggerEnter2D(Collider2D coll)
    {
        if (coll.gameObject.tag == "Arrow" && transform.parent.tag == "Enemy")
        {
            // Standard is used when no inventory controller exists.
            var arrowType = ArrowType.Standard;
            if (InventoryController.instance != null)
            {
                arrowType = InventoryController.instance.CurrentArrow;
            }

            transform.parent.GetComponent<EnemyBehaviour>().HeadShotEnemy(gameObject.GetComponent<Rigidbody2D>(), arrowType);
            StartCoroutine(_Anim());
        }
        else if (coll.gameObject.tag == "EnemyArrow" && transform.parent.tag == "Player")
        {
            coll.transform.SetParent(transform);
            GameManager.instance.HeadShotPlayer(gameObject.GetComponent<Rigidbody2D>());
        }
        else if (coll.gameObject.tag == "Bat" && transform.parent.tag == "Player")
        {
            GameManager.instance.BatCollide();
        }

    }

    IEnumerator _Anim()
    {
        GameObject text = transform.parent.Find("headshotText").gameObject;
        text.SetActive(true);
        // Starting at zero lets the 0.5 s tween grow the label just as the wait before hiding it
        // ends.
        text.transform.localScale = new Vector3(0, 0, 0);
        LeanTween.scale(text, new Vector3(1, 1, 1), 0.5f).setEaseOutBack();
        yield return new WaitForSeconds(0.5f);
        text.SetActive(false);
    }
}
