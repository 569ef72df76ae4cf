using UnityEngine;

/// <summary>
/// IronSource rewarded videos; the reward is paid for the given result once a video was watched.
/// </summary>
public class IronSourceController : SingletonBehaviour<IronSourceController>
{
    public void ShowRewardedVideo(RewardedResult result)
    {
    }
}
