/*
 * Gives each Photon-networked subclass T a static instance set in Awake, and a later duplicate
 * component destroys itself, leaving the first as the instance.
 */
using UnityEngine;

public class SingletonBehaviourPhoton<T> : Photon.MonoBehaviour where T : SingletonBehaviourPhoton<T>
{
    public static T instance { get; protected set; }

    private void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(this);
        }
        else
        {
            instance = (T)this;
        }
    }
}
