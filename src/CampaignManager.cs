/*
 * Supplies island 1's campaign data to the shared level manager base by overriding its four
 * abstract-style members. Two parallel tables describe the 60 levels: a target number per level
 * and the list of enemy kinds spawned in it. The enemy names must match the kind strings that
 * EnemyBehaviour hands to GameManager.KillEnemy, which lowercase the first letter of an EnemyType
 * name; "bat" and "dragon" are outside EnemyType. Bat2ManTotal is the only state, read and written
 * from outside.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Campaign level on island B (island 1): progress slider, the level's enemies, level passed.
/// It sits in the SingleMain scene beside CampaignAManager and acts only in campaign mode on
/// island B. Bat2ManTotal gathers the shares of a kill that bats count for, on both islands.
/// </summary>
public class CampaignManager : CampaignLevelManager<CampaignManager>
{
    /// <summary>
    /// One target per level, in the same order as levelEnemies; both tables hold 60 entries. The
    /// 30th and 60th entries, the dragon levels, have a target of 1.
    /// </summary>
    static readonly int[] levelTargets =
    {
        3, 5, 6, 8, 8, 10, 10, 10, 4, 12,
        4, 12, 10, 10, 5, 12, 12, 12, 12, 12,
        15, 14, 4, 12, 14, 12, 10, 15, 3, 1,
        16, 15, 15, 12, 15, 12, 16, 16, 16, 8,
        16, 12, 18, 16, 10, 18, 8, 18, 15, 10,
        18, 16, 12, 18, 14, 18, 10, 16, 14, 1
    };

    /// <summary>
    /// Each entry lists the enemy kinds of one level, from one kind up to four. For example, the
    /// 16th entry spawns two reds and two bats.
    /// </summary>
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

    /// <summary>
    /// A float, so fractional shares of a kill can add up across both islands.
    /// </summary>
    public float Bat2ManTotal { get; set; }

    protected override int IslandNo { get { return 1; } }
    protected override int[] LevelTargets { get { return levelTargets; } }
    /// <summary>
    /// Must stay the same length as LevelTargets, since both are looked up per level.
    /// </summary>
    protected override string[][] LevelEnemies { get { return levelEnemies; } }
    protected override string TownKey { get { return "CampaignTown"; } }
}
