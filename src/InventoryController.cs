using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The player's store, kept across scenes: the worn gear and items, what is owned, the gear tried
/// in training, the campaign and duel state of the current run, the Chukonu rental and the
/// statistics. Worn and owned gear is saved in EncryptedPlayerPrefs; a new player owns and wears
/// the default gear (value 0 of each enum, Earth1 for the character).
/// </summary>
public class InventoryController : SingletonBehaviour<InventoryController>
{
    // The special characters' own gear follows the named gear in each sprite array
    // (UIProfile.ButtonCharacters: bow index + 8, armor index + 7, helmet index + 11).
    private const int CharacterBowBase = 8;
    private const int CharacterArmorBase = 7;
    private const int CharacterHelmetBase = 11;
    private const int CharacterCount = 3;

    // Nothing in the game sets the length of the Chukonu rental; it runs for a day from the moment
    // the bow is first put on.
    private const double ChukonuRentSeconds = 86400;

    private bool loaded;

    private CharacterType currentCharacter;
    private BowType currentBow;
    private BowType bowBefore;
    private HelmetType currentHelmet;
    private ArmorType currentArmor;
    private ArrowType currentArrow;
    private ShieldType currentShield;
    private List<ItemType> currentItems = new List<ItemType>();

    public CharacterType CurrentCharacter { get { return currentCharacter; } }
    public BowType CurrentBow { get { return currentBow; } }
    public HelmetType CurrentHelmet { get { return currentHelmet; } }
    public ArmorType CurrentArmor { get { return currentArmor; } }
    public ArrowType CurrentArrow { get { return currentArrow; } }
    public ShieldType CurrentShield { get { return currentShield; } }

    // The live list: callers keep it and read it again after SetCurrentItem.
    public List<ItemType> CurrentItems { get { return currentItems; } }

    public List<CharacterType> OwnedCharacters { get; private set; } = new List<CharacterType>();
    public List<BowType> OwnedBows { get; private set; } = new List<BowType>();
    public List<HelmetType> OwnedHelmets { get; private set; } = new List<HelmetType>();
    public List<ArmorType> OwnedArmors { get; private set; } = new List<ArmorType>();
    public List<ArrowType> OwnedArrows { get; private set; } = new List<ArrowType>();
    public List<ShieldType> OwnedShields { get; private set; } = new List<ShieldType>();
    public List<ItemType> OwnedItems { get; private set; } = new List<ItemType>();

    // Gear to try in the training scene; Null when nothing is to be tried.
    public CharacterType TryCharacter { get; set; } = CharacterType.Null;
    public BowType TryBow { get; set; } = BowType.Null;
    public HelmetType TryHelmet { get; set; } = HelmetType.Null;
    public ArmorType TryArmor { get; set; } = ArmorType.Null;
    public ArrowType TryArrow { get; set; } = ArrowType.Null;
    public ShieldType TryShield { get; set; } = ShieldType.Null;
    public ItemType TryItem { get; set; } = ItemType.Null;

    // Campaign level being played, set by the campaign map before it loads the match.
    public bool CampaignMode { get; set; }
    public int CampaignLevel { get; set; }
    public int CampaignIslandNo { get; set; }
    public List<int> DragonLevels { get; set; } = new List<int>();

    // Duel about to be played, set by the lobby: MultiBotItems holds bow, helmet, armor, arrow
    // and shield of the bot, in that order.
    public bool MultiPlayWithBot { get; set; }
    public int[] MultiBotItems { get; set; } = new int[5];
    public string MultiEnemyName { get; set; } = string.Empty;

    // The daily reward is looked at once per run.
    public bool DailyRewardShow { get; set; } = true;

    public int ShopReturnCategory { get; set; }

    // Every helmet look in sprite order, the special characters' helmets included, so the
    // position of a helmet in this list is its sprite index.
    public List<HelmetType> AllHelmetTypes
    {
        get
        {
            List<HelmetType> all = new List<HelmetType>();
            for (int i = 0; i <= CharacterHelmetBase + CharacterCount; i++)
            {
                all.Add((HelmetType)i);
            }
            return all;
        }
    }

    // Loaded here rather than in Start: OnEnable follows Awake at once, before any other script's
    // Start reads the inventory. A duplicate in a later scene (whose component Awake destroys)
    // does nothing.
    void OnEnable()
    {
        if (loaded || instance != this)
            return;

        loaded = true;
        DontDestroyOnLoad(gameObject);
        Load();

        EncryptedPlayerPrefs.SetInt("GameRunCount", EncryptedPlayerPrefs.GetInt("GameRunCount", 0) + 1);

        // Ads are on for a new player until a purchase turns them off.
        if (EncryptedPlayerPrefs.GetInt("ShowAd", -1) == -1)
        {
            EncryptedPlayerPrefs.SetInt("ShowAd", 1);
        }
    }

    #region Gear

    /// <summary>
    /// Earth1 goes back to the default bow, helmet and armor; a special character wears its own.
    /// </summary>
    public void SetCurrentCharacter(CharacterType character)
    {
        currentCharacter = character;

        if (character == CharacterType.Earth1)
        {
            currentBow = BowType.Null;
            currentHelmet = HelmetType.Null;
            currentArmor = ArmorType.Null;
        }
        else
        {
            currentBow = (BowType)(CharacterBowBase + (int)character);
            currentHelmet = (HelmetType)(CharacterHelmetBase + (int)character);
            currentArmor = (ArmorType)(CharacterArmorBase + (int)character);
        }

        SaveCurrent();
    }

    /// <summary>
    /// Putting the Chukonu on starts its rental if none is running.
    /// </summary>
    public void SetCurrentBow(BowType bow)
    {
        if (bow == currentBow)
            return;

        if (bow == BowType.Chukonu && EncryptedPlayerPrefs.GetString("ChukonuRentEnd", string.Empty) == string.Empty)
        {
            DateTime end = DateTime.Now.AddSeconds(ChukonuRentSeconds);
            EncryptedPlayerPrefs.SetString("ChukonuRentEnd", end.Ticks.ToString(CultureInfo.InvariantCulture));
        }

        bowBefore = currentBow;
        currentBow = bow;
        SaveCurrent();
    }

    public void SetCurrentHelmet(HelmetType helmet)
    {
        currentHelmet = helmet;
        SaveCurrent();
    }

    public void SetCurrentArmor(ArmorType armor)
    {
        currentArmor = armor;
        SaveCurrent();
    }

    public void SetCurrentArrow(ArrowType arrow)
    {
        currentArrow = arrow;
        SaveCurrent();
    }

    public void SetCurrentShield(ShieldType shield)
    {
        currentShield = shield;
        SaveCurrent();
    }

    /// <summary>
    /// Puts an item in the next free slot. Nothing changes when it is already worn or when all
    /// bought slots ("ActiveItemsCount") are full.
    /// </summary>
    public void SetCurrentItem(ItemType item)
    {
        int slots = EncryptedPlayerPrefs.GetInt("ActiveItemsCount", 1);

        if (currentItems.Contains(item) || currentItems.Count >= slots)
            return;

        currentItems.Add(item);
        SaveList("CurrentItems", currentItems);
    }

    public void RemoveCurrentItem(ItemType item)
    {
        currentItems.Remove(item);
        SaveList("CurrentItems", currentItems);
    }

    /// <summary>
    /// Seconds left of the Chukonu rental; below 0 once it is over or when none was started.
    /// </summary>
    public double GetChukonuRemainingTime()
    {
        string end = EncryptedPlayerPrefs.GetString("ChukonuRentEnd", string.Empty);
        long ticks;

        if (!long.TryParse(end, NumberStyles.Integer, CultureInfo.InvariantCulture, out ticks))
            return -1;

        return (new DateTime(ticks) - DateTime.Now).TotalSeconds;
    }

    /// <summary>
    /// Takes a bow back: it is no longer owned, and if it is worn, the bow worn before it is put
    /// back on. Returning the Chukonu ends its rental.
    /// </summary>
    public void BowReturn(BowType bow)
    {
        OwnedBows.Remove(bow);
        SaveList("OwnedBows", OwnedBows);

        if (bow == BowType.Chukonu)
        {
            EncryptedPlayerPrefs.SetString("ChukonuRentEnd", string.Empty);
        }

        if (currentBow == bow)
        {
            currentBow = bowBefore != bow ? bowBefore : BowType.Null;
            bowBefore = BowType.Null;
            SaveCurrent();
        }
    }

    #endregion Gear

    #region Statistics

    public void Add2CoinsSpent(int coins)
    {
        AddInt("CoinsSpent", coins);
    }

    public void Add2HoursPlayed(int seconds)
    {
        // Kept in seconds despite the name; UIProfile shows it as hh:mm:ss.
        AddInt("HoursPlayed", seconds);
    }

    public void Add2SingleTotalKills(int kills)
    {
        AddInt("SingleTotalKills", kills);
    }

    public void Add2SingleTotalDeaths(int deaths)
    {
        AddInt("SingleTotalDeaths", deaths);
    }

    public void Add2MultiTotalKills(int kills)
    {
        AddInt("MultiTotalKills", kills);
    }

    public void Add2MultiTotalDeaths(int deaths)
    {
        AddInt("MultiTotalDeaths", deaths);
    }

    public void SetSingleMaxKillStreak(int streak)
    {
        EncryptedPlayerPrefs.SetInt("SingleMaxKillStreak", streak);
    }

    private static void AddInt(string key, int n)
    {
        EncryptedPlayerPrefs.SetInt(key, EncryptedPlayerPrefs.GetInt(key, 0) + n);
    }

    #endregion Statistics

    #region Saving

    private void Load()
    {
        currentCharacter = (CharacterType)EncryptedPlayerPrefs.GetInt("CurrentCharacter", (int)CharacterType.Earth1);
        currentBow = (BowType)EncryptedPlayerPrefs.GetInt("CurrentBow", (int)BowType.Null);
        bowBefore = (BowType)EncryptedPlayerPrefs.GetInt("BowBefore", (int)BowType.Null);
        currentHelmet = (HelmetType)EncryptedPlayerPrefs.GetInt("CurrentHelmet", (int)HelmetType.Null);
        currentArmor = (ArmorType)EncryptedPlayerPrefs.GetInt("CurrentArmor", (int)ArmorType.Null);
        currentArrow = (ArrowType)EncryptedPlayerPrefs.GetInt("CurrentArrow", (int)ArrowType.Normal);
        currentShield = (ShieldType)EncryptedPlayerPrefs.GetInt("CurrentShield", (int)ShieldType.Null);
        currentItems = LoadList<ItemType>("CurrentItems", string.Empty);

        OwnedCharacters = LoadList<CharacterType>("OwnedCharacters", "" + (int)CharacterType.Earth1);
        OwnedBows = LoadList<BowType>("OwnedBows", "" + (int)BowType.Null);
        OwnedHelmets = LoadList<HelmetType>("OwnedHelmets", "" + (int)HelmetType.Null);
        OwnedArmors = LoadList<ArmorType>("OwnedArmors", "" + (int)ArmorType.Null);
        OwnedArrows = LoadList<ArrowType>("OwnedArrows", "" + (int)ArrowType.Normal);
        OwnedShields = LoadList<ShieldType>("OwnedShields", "" + (int)ShieldType.Null);
        OwnedItems = LoadList<ItemType>("OwnedItems", string.Empty);
    }

    private void SaveCurrent()
    {
        EncryptedPlayerPrefs.SetInt("CurrentCharacter", (int)currentCharacter);
        EncryptedPlayerPrefs.SetInt("CurrentBow", (int)currentBow);
        EncryptedPlayerPrefs.SetInt("BowBefore", (int)bowBefore);
        EncryptedPlayerPrefs.SetInt("CurrentHelmet", (int)currentHelmet);
        EncryptedPlayerPrefs.SetInt("CurrentArmor", (int)currentArmor);
        EncryptedPlayerPrefs.SetInt("CurrentArrow", (int)currentArrow);
        EncryptedPlayerPrefs.SetInt("CurrentShield", (int)currentShield);
    }

    // Lists are saved as comma-separated enum values.
    private static List<T> LoadList<T>(string key, string defaultValue) where T : struct, Enum
    {
        List<T> list = new List<T>();
        string s = EncryptedPlayerPrefs.GetString(key, defaultValue);

        foreach (string part in s.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
        {
            list.Add((T)Enum.ToObject(typeof(T), int.Parse(part, CultureInfo.InvariantCulture)));
        }

        return list;
    }

    private static void SaveList<T>(string key, List<T> list) where T : struct, Enum
    {
        string[] parts = new string[list.Count];
        for (int i = 0; i < list.Count; i++)
        {
            parts[i] = Convert.ToInt32(list[i], CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
        }

        EncryptedPlayerPrefs.SetString(key, string.Join(",", parts));
    }

    #endregion Saving
}
