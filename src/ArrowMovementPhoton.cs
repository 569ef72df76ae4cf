using UnityEngine;

/// <summary>
/// The player's arrow in a duel.
/// </summary>
public class ArrowMovementPhoton : MonoBehaviour
{
    public bool isThrown;
}
