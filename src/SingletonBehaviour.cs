/*
 * Gives each subclass a static instance set by the first Awake; later duplicates destroy only
 * their own component.
 */
using UnityEngine;

public class SingletonBehaviour<T> : MonoBehaviour 
	where T : SingletonBehaviour<T> 
{
    public static T instance
    {
        get;
        protected set;
    }


    void Awake()
    {
        if(instance != null && instance != this)
        {
            Destroy(this);
        }
        else
        {
            instance = (T)this;
        }         
    }
}
