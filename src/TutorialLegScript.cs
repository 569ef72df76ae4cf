/*
 * Empty component: Start and Update do nothing.
 */
using UnityEngine;

public class TutorialLegScript : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }
}
