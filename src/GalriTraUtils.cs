using UnityEngine;

/// <summary>
/// Tells whether a rewarded video is ready to be shown (isVideoLoaded), as the ad network last
/// said.
/// </summary>
public class GalriTraUtils : MonoBehaviour
{
    public static GalriTraUtils THIS;

    public bool isVideoLoaded;

    void Awake()
    {
        THIS = this;
    }

    void Update()
    {
        isVideoLoaded = AdNetwork.VideoReady;
    }
}
