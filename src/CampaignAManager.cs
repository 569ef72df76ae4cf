using UnityEngine;

/// <summary>
/// Campaign level on island A (island 0): progress slider, the level's enemies, level passed.
/// </summary>
public class CampaignAManager : SingletonBehaviour<CampaignAManager>
{
    public void ChangeSliderValue(int score)
    {
    }

    public void InstantiateActiveEnemies(int score)
    {
    }

    public void LevelPassed()
    {
    }
}
