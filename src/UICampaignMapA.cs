using UnityEngine;

/// <summary>
/// The campaign map of island A: town coins and level times.
/// </summary>
public class UICampaignMapA : SingletonBehaviour<UICampaignMapA>
{
    public void CoinAddAnim(int coins, int townNo)
    {
    }

    public void SetLevelPassedTime(int townNo)
    {
    }
}
