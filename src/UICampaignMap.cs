using UnityEngine;

/// <summary>
/// The campaign map of island B: town coins, level times and the fog over locked parts.
/// </summary>
public class UICampaignMap : SingletonBehaviour<UICampaignMap>
{
    public void CoinAddAnim(int coins, int townNo)
    {
    }

    public void SetLevelPassedTime(int townNo)
    {
    }

    public void OpenFog(int fogNo)
    {
    }
}
