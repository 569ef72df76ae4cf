using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A campaign level on one island: progress slider, the level's enemies, level passed. The
/// managers of both islands sit in the SingleMain scene; each acts only in campaign mode on its
/// own island.
/// </summary>
public abstract class CampaignLevelManager<T> : SingletonBehaviour<T> where T : CampaignLevelManager<T>
{
    // CampaignIslandNo of the island.
    protected abstract int IslandNo { get; }
    // Kills that pass each level; level n at [n - 1].
    protected abstract int[] LevelTargets { get; }
    // The enemies of each wave of a level, sent again until the level is passed; level n at
    // [n - 1]. Kinds as GameManager.InstantiateCampaignEnemy takes them.
    protected abstract string[][] LevelEnemies { get; }
    // The start of the key under which a town's reward timer start time is kept (RewardTimer's).
    protected abstract string TownKey { get; }

    [SerializeField] private Slider progressSlider;
    [SerializeField] private GameObject victoryX2CoinsScreen;
    [SerializeField] private Text victoryX2CoinsText;
    [SerializeField] private GameObject victoryScreen;

    void Start()
    {
        bool thisIsland = InventoryController.instance.CampaignMode && InventoryController.instance.CampaignIslandNo == IslandNo;
        progressSlider.gameObject.SetActive(thisIsland);
        if (thisIsland)
        {
            progressSlider.maxValue = LevelTargets[InventoryController.instance.CampaignLevel - 1];
            progressSlider.value = 0;
        }
    }

    /// <summary>
    /// Shows the kills towards the level's target; reaching it wins the level and offers the
    /// coins of the level doubled for a video.
    /// </summary>
    public void ChangeSliderValue(int score)
    {
        progressSlider.value = score;

        if (score >= LevelTargets[InventoryController.instance.CampaignLevel - 1] && !GameManager.instance.IsGameOver)
        {
            GameManager.instance.IsGameOver = true;
            SingletonBehaviour<BGMusicController>.instance.VolumeOff();
            SingletonBehaviour<SoundController>.instance.PlayCampaignVictorySound();

            victoryX2CoinsScreen.SetActive(true);
            victoryX2CoinsText.text = LocalizationManager.Instance.GetText("WATCH_VIDEO_1") + GameManager.instance.CoinsEarned + LocalizationManager.Instance.GetText("WATCH_VIDEO_2");
            victoryX2CoinsText.font = LocalizationManager.Instance.GetFont();
        }
    }

    /// <summary>
    /// Sends the level's wave; none once the level's kills are reached.
    /// </summary>
    public void InstantiateActiveEnemies(int score)
    {
        if (score >= LevelTargets[InventoryController.instance.CampaignLevel - 1])
            return;

        foreach (string enemy in LevelEnemies[InventoryController.instance.CampaignLevel - 1])
        {
            GameManager.instance.InstantiateCampaignEnemy(enemy);
        }
    }

    /// <summary>
    /// The newest level passed unlocks the next one; the level's town starts its reward timer if
    /// it has none yet. The level's saved state is dropped and the victory screen shown.
    /// </summary>
    public void LevelPassed()
    {
        int level = InventoryController.instance.CampaignLevel;
        if (level == EncryptedPlayerPrefs.GetInt("CampaignUnlockedLevel", 1))
        {
            EncryptedPlayerPrefs.SetInt("CampaignUnlockedLevel", level + 1);
        }
        if (EncryptedPlayerPrefs.GetString(TownKey + level + "StartTime", string.Empty) == string.Empty)
        {
            DateTime t = DateTime.Now;
            EncryptedPlayerPrefs.SetString(TownKey + level + "StartTime", t.Year + "," + t.Month + "," + t.Day + "," + t.Hour + "," + t.Minute + "," + t.Second);
        }
        EncryptedPlayerPrefs.SetInt("StateCampaignLevel", -1);

        victoryX2CoinsScreen.SetActive(false);
        victoryScreen.SetActive(true);
    }
}
