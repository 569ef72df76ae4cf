using UnityEngine;

/// <summary>
/// Campaign level on island B (island 1): progress slider, the level's enemies, level passed.
/// Bat2ManTotal gathers the fractions of a kill that bats count for.
/// </summary>
public class CampaignManager : SingletonBehaviour<CampaignManager>
{
    public float Bat2ManTotal { get; set; }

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
