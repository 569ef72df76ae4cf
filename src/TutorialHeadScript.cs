/*
 * Reports arrow hits on an enemy's head to the parent TutorialEnemy as standard head shots and
 * pops the parent's headshotText child for half a second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialHeadScript : MonoBehaviour
{

    void OnTriggerEnter2D(Collider2D coll)
    {

        if (coll.gameObject.tag == "Arrow" && transform.parent.tag == "Enemy")
        {
            transform.parent.GetComponent<TutorialEnemy>().HeadShotEnemy(gameObject.GetComponent<Rigidbody2D>(), ArrowType.Standard);
            StartCoroutine(_Anim());

        }
    }

    IEnumerator _Anim()
    {
        GameObject headshotText = transform.parent.Find("headshotText").gameObject;
        headshotText.SetActive(true);
        // Grows from zero over 0.5 s, then hides. It shows even when the hit is not counted.
        headshotText.transform.localScale = new Vector3(0, 0, 0);

        LeanTween.scale(headshotText, new Vector3(1, 1, 1), .5f).setEaseOutBack();

        yield return new WaitForSeconds(.5f);

        headshotText.SetActive(false);
    }
}
