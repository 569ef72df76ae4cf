/*
 * Pins this animated object at a fixed offset from the player position captured in Awake.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class LocalAnimation : MonoBehaviour {

    Vector3 playerPos;
    // Use this for initialization
    void Awake()
    {
        playerPos = SingletonBehaviour<MultiGameContPhoton>.instance.PlayerPos;
        transform.position = new Vector3(playerPos.x - 0.408f, playerPos.y + 0.35f, -1);
    }
    void LateUpdate()
    {
        // Uses the stored copy, so later player moves are not followed.
        transform.position = new Vector3(playerPos.x - 0.408f, playerPos.y + 0.35f, -1);
    }
}
