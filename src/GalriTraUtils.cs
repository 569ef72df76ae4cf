using UnityEngine;

/// <summary>
/// Tells whether a rewarded video is ready to be shown.
/// </summary>
public class GalriTraUtils : MonoBehaviour
{
    public static GalriTraUtils THIS;

    public bool isVideoLoaded;

    void Awake()
    {
        THIS = this;
    }
}
