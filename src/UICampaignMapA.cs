using System.Collections.Generic;

/// <summary>
/// The campaign map of island A (scene "CampaignMapA").
/// </summary>
public class UICampaignMapA : UICampaignMapBase<UICampaignMapA>
{
    protected override int IslandNo { get { return 0; } }
    protected override List<int> DragonLevels { get { return CampaignAManager.DragonLevels; } }
    protected override string TownKey { get { return "Campaign_A_Town"; } }
}
