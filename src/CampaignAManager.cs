using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Campaign level on island A (island 0): progress slider, the level's enemies, level passed.
/// It sits in the SingleMain scene beside CampaignManager and acts only in campaign mode on
/// island A.
/// </summary>
public class CampaignAManager : CampaignLevelManager<CampaignAManager>
{
    static readonly int[] levelTargets =
    {
        3, 5, 6, 8, 8, 10, 10, 5, 12, 12,
        12, 5, 14, 14, 1, 12, 12, 14, 6, 12,
        12, 16, 14, 4, 12, 10, 15, 15, 3, 1
    };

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

    protected override int IslandNo { get { return 0; } }
    protected override int[] LevelTargets { get { return levelTargets; } }
    protected override string[][] LevelEnemies { get { return levelEnemies; } }
    protected override string TownKey { get { return "Campaign_A_Town"; } }
}
