/// <summary>
/// What a watched rewarded video pays for (IronSourceController.ShowRewardedVideo).
/// </summary>
public enum RewardedResult
{
    Continue,
    SingleX2Coins,
    CampaignX2Coins
}
