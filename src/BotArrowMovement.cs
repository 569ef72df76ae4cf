using UnityEngine;

/// <summary>
/// The bot's arrow in a duel.
/// </summary>
public class BotArrowMovement : MonoBehaviour
{
    public bool isThrown;

    public void Throw()
    {
    }
}
