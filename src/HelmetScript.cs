using UnityEngine;

public class HelmetScript : MonoBehaviour 
{

    // Update is called once per frame
    void Update () 
    {
        // Helmets knocked off fall freely; below y = -10 they are off screen and removed.
        if(transform.position.y < -10)
        {
            transform.SetParent(null);
            Destroy(gameObject);
        }
    }
}
