/*
 * Reports each arrow-tagged collider entering this trigger to TrainingManager as a leg shot.
 */
using UnityEngine;

public class LegScriptTraining : MonoBehaviour {
    void OnTriggerEnter2D(Collider2D coll)
    {
        if (coll.gameObject.tag == "Arrow")
        {
            SingletonBehaviour<TrainingManager>.instance.LegShot();
        }
    }
}
