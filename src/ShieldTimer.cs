using UnityEngine;

/// <summary>
/// Shows the seconds left of the raised shield.
/// </summary>
public class ShieldTimer : MonoBehaviour
{
    public float TimeLeft { get; set; }
}
