using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The campaign map of island B (scene "CampaignMap"), with the fogs over the parts of the map not
/// yet explored.
/// </summary>
public class UICampaignMap : UICampaignMapBase<UICampaignMap>
{
    // Fog n at [n - 1].
    [SerializeField] private GameObject[] fogs;

    protected override int IslandNo { get { return 1; } }
    protected override List<int> DragonLevels { get { return CampaignManager.DragonLevels; } }
    protected override string TownKey { get { return "CampaignTown"; } }

    /// <summary>
    /// FogUnlockTimer calls this every frame once its wait is over: the fog is opened the first
    /// time only.
    /// </summary>
    public void OpenFog(int fogNo)
    {
        if (fogs[fogNo - 1].activeSelf)
        {
            fogs[fogNo - 1].SetActive(false);
        }
    }
}
