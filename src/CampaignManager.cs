using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Campaign level on island B (island 1): progress slider, the level's enemies, level passed.
/// It sits in the SingleMain scene beside CampaignAManager and acts only in campaign mode on
/// island B. Bat2ManTotal gathers the shares of a kill that bats count for, on both islands.
/// </summary>
public class CampaignManager : SingletonBehaviour<CampaignManager>
{
    // Kills that pass each level; level n at [n - 1].
    static readonly int[] levelTargets =
    {
        3, 5, 6, 8, 8, 10, 10, 10, 4, 12,
        4, 12, 10, 10, 5, 12, 12, 12, 12, 12,
        15, 14, 4, 12, 14, 12, 10, 15, 3, 1,
        16, 15, 15, 12, 15, 12, 16, 16, 16, 8,
        16, 12, 18, 16, 10, 18, 8, 18, 15, 10,
        18, 16, 12, 18, 14, 18, 10, 16, 14, 1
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
        new[] { "green", "yellow", "bat" },
        new[] { "janissary" },
        new[] { "yellow", "red", "red" },
        new[] { "bogatyr" },
        new[] { "red", "red", "red" },
        new[] { "janissary", "green" },
        new[] { "bogatyr", "yellow" },
        new[] { "templar" },
        new[] { "red", "red", "bat", "bat" },
        new[] { "janissary", "red" },
        new[] { "bogatyr", "red" },
        new[] { "templar", "yellow" },
        new[] { "janissary", "bogatyr" },
        new[] { "red", "red", "red" },
        new[] { "templar", "red" },
        new[] { "templarBoss" },
        new[] { "janissary", "janissary" },
        new[] { "bogatyr", "red", "bat" },
        new[] { "templar", "templar" },
        new[] { "templarBoss", "yellow" },
        new[] { "janissary", "bogatyr", "red" },
        new[] { "templarBossBig" },
        new[] { "dragon" },
        new[] { "red", "red", "red" },
        new[] { "templar", "red", "red" },
        new[] { "janissary", "bogatyr", "yellow" },
        new[] { "templarBoss", "red" },
        new[] { "templar", "yellow", "bat", "bat" },
        new[] { "templarBoss", "templar" },
        new[] { "red", "red", "yellow" },
        new[] { "janissary", "janissary", "red" },
        new[] { "bogatyr", "bogatyr", "red" },
        new[] { "templarBossBig", "red" },
        new[] { "templar", "templar", "red" },
        new[] { "templarBoss", "janissary" },
        new[] { "red", "red", "red" },
        new[] { "bogatyr", "templar", "bat" },
        new[] { "templarBoss", "templarBoss" },
        new[] { "janissary", "bogatyr", "templar" },
        new[] { "templarBossBig", "yellow" },
        new[] { "templar", "templar", "templar" },
        new[] { "templarBoss", "red", "red" },
        new[] { "templarBossBig", "templar" },
        new[] { "janissary", "janissary", "bogatyr" },
        new[] { "templarBoss", "templar", "red" },
        new[] { "templarBossBig", "red", "red" },
        new[] { "templar", "red", "bat", "bat" },
        new[] { "templarBoss", "templarBoss", "red" },
        new[] { "bogatyr", "bogatyr", "templar" },
        new[] { "templarBossBig", "templarBoss" },
        new[] { "templarBoss", "templarBoss", "templar" },
        new[] { "templarBossBig", "templar", "red" },
        new[] { "dragon" }
    };

    // The levels whose enemy is the dragon; the map hands them to InventoryController.DragonLevels.
    public static readonly List<int> DragonLevels = new List<int> { 30, 60 };

    [SerializeField] private Slider progressSlider;
    [SerializeField] private GameObject victoryX2CoinsScreen;
    [SerializeField] private Text victoryX2CoinsText;
    [SerializeField] private GameObject victoryScreen;

    public float Bat2ManTotal { get; set; }

    void Start()
    {
        bool campaignB = InventoryController.instance.CampaignMode && InventoryController.instance.CampaignIslandNo == 1;
        progressSlider.gameObject.SetActive(campaignB);
        if (campaignB)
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
        if (EncryptedPlayerPrefs.GetString("CampaignTown" + level + "StartTime", string.Empty) == string.Empty)
        {
            DateTime t = DateTime.Now;
            EncryptedPlayerPrefs.SetString("CampaignTown" + level + "StartTime", t.Year + "," + t.Month + "," + t.Day + "," + t.Hour + "," + t.Minute + "," + t.Second);
        }
        EncryptedPlayerPrefs.SetInt("StateCampaignLevel", -1);

        victoryX2CoinsScreen.SetActive(false);
        victoryScreen.SetActive(true);
    }
}
