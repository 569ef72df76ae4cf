using UnityEngine;

/// <summary>
/// IronSource rewarded videos; the reward is paid for the given result once a video was watched.
/// A video closed before its end, or none to show, counts as declined: the match goes on as the
/// screen's No button would take it.
/// </summary>
public class IronSourceController : SingletonBehaviour<IronSourceController>
{
    public void ShowRewardedVideo(RewardedResult result)
    {
        if (!AdNetwork.ShowRewardedVideo(watched => VideoClosed(result, watched)))
        {
            VideoClosed(result, false);
        }
    }

    private void VideoClosed(RewardedResult result, bool watched)
    {
        if (result == RewardedResult.Continue)
        {
            if (watched)
                GameManager.instance.ContinueGameAfterUnityAd();
            else
                GameManager.instance.GameOverScreenShow();
        }
        else if (result == RewardedResult.SingleX2Coins)
        {
            if (watched)
                GameManager.instance.GiveX2CoinsAfterUnityAd();
            else
                GameManager.instance.GameOverScreenShow();
        }
        else if (result == RewardedResult.CampaignX2Coins)
        {
            // The coins of the level are doubled, then the level is passed on its island.
            if (watched)
                GameManager.instance.CoinAdd(GameManager.instance.CoinsEarned);

            if (InventoryController.instance.CampaignIslandNo == 0)
            {
                SingletonBehaviour<CampaignAManager>.instance.LevelPassed();
            }
            else if (InventoryController.instance.CampaignIslandNo == 1)
            {
                SingletonBehaviour<CampaignManager>.instance.LevelPassed();
            }
        }
    }
}
