/*
 * Reports each arrow-tagged collider entering this trigger to TrainingManager as a head shot.
 */
using UnityEngine;

public class HeadScriptTraining : MonoBehaviour
{
    void OnTriggerEnter2D(Collider2D coll)
    {
        if (coll.gameObject.tag == "Arrow")
        {
            SingletonBehaviour<TrainingManager>.instance.HeadShot();
        }
    }
}
