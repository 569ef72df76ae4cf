using UnityEngine;

/// <summary>
/// A bat; Bat2ManRatio is how much of a kill it counts for in the campaign.
/// </summary>
public class BatBehaviour : MonoBehaviour
{
    public float Bat2ManRatio { get; set; }
}
