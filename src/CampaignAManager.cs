using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Campaign level on island A (island 0): progress slider, the level's enemies, level passed.
/// It sits in the SingleMain scene beside CampaignManager and acts only in campaign mode on
/// island A.
/// </summary>
public class CampaignAManager : SingletonBehaviour<CampaignAManager>
{
    // Kills that pass each level; level n at [n - 1].
    static readonly int[] levelTargets =
    {
        3, 5, 6, 8, 8, 10, 10, 5, 12, 12,
        12, 5, 14, 14, 1, 12, 12, 14, 6, 12,
        12, 16, 14, 4, 12, 10, 15, 15, 3, 1
    };

    // The enemies of each wave of a level, sent again until the level is passed; level n at
    // [n - 1]. Kinds as GameManager.InstantiateCampaignEnemy takes them.
    static readonly string[][] levelEnemies =
    {
        new[] { "green" },
        new[] { "green", "green" },
        new[] { "green", "yellow" },
        new[] { "yellow", "yellow" },
        new[] { "green", "red" },
        new[] { "yellow", "red" },
        new[] { "red", "red" },
        new[] { "janissary" },
        new[] { "green", "yellow", "red" },
        new[] { "yellow", "red", "bat" },
        new[] { "red", "red", "yellow" },
        new[] { "bogatyr" },
        new[] { "green", "green", "bat", "bat" },
        new[] { "red", "red", "red" },
        new[] { "dragon" },
        new[] { "janissary", "red" },
        new[] { "bogatyr", "yellow" },
        new[] { "red", "yellow", "bat" },
        new[] { "templar" },
        new[] { "templar", "red" },
        new[] { "janissary", "bogatyr" },
        new[] { "red", "red", "red" },
        new[] { "templar", "yellow", "bat" },
        new[] { "templarBoss" },
        new[] { "templar", "templar" },
        new[] { "templarBoss", "red" },
        new[] { "janissary", "bogatyr", "templar" },
        new[] { "templarBoss", "templar", "bat", "bat" },
        new[] { "templarBossBig" },
        new[] { "dragon" }
    };

    // The levels whose enemy is the dragon; the map hands them to InventoryController.DragonLevels.
    public static readonly List<int> DragonLevels = new List<int> { 15, 30 };

    [SerializeField] private Slider progressSlider;
    [SerializeField] private GameObject victoryX2CoinsScreen;
    [SerializeField] private Text victoryX2CoinsText;
    [SerializeField] private GameObject victoryScreen;

    void Start()
    {
        bool campaignA = InventoryController.instance.CampaignMode && InventoryController.instance.CampaignIslandNo == 0;
        progressSlider.gameObject.SetActive(campaignA);
        if (campaignA)
        {
            progressSlider.maxValue = levelTargets[InventoryController.instance.CampaignLevel - 1];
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

        if (score >= levelTargets[InventoryController.instance.CampaignLevel - 1] && !GameManager.instance.IsGameOver)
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
        if (score >= levelTargets[InventoryController.instance.CampaignLevel - 1])
            return;

        foreach (string enemy in levelEnemies[InventoryController.instance.CampaignLevel - 1])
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
        if (EncryptedPlayerPrefs.GetString("Campaign_A_Town" + level + "StartTime", string.Empty) == string.Empty)
        {
            DateTime t = DateTime.Now;
            EncryptedPlayerPrefs.SetString("Campaign_A_Town" + level + "StartTime", t.Year + "," + t.Month + "," + t.Day + "," + t.Hour + "," + t.Minute + "," + t.Second);
        }
        EncryptedPlayerPrefs.SetInt("StateCampaignLevel", -1);

        victoryX2CoinsScreen.SetActive(false);
        victoryScreen.SetActive(true);
    }
}
