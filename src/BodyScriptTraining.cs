/*
 * Reports each arrow-tagged collider entering this trigger to TrainingManager as a body shot.
 */
using UnityEngine;

public class BodyScriptTraining : MonoBehaviour
{
    void OnTriggerEnter2D(Collider2D coll)
    {
        if (coll.gameObject.tag == "Arrow")
        {
            SingletonBehaviour<TrainingManager>.instance.BodyShot();
        }
    }
}
