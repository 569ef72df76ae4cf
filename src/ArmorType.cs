/// <summary>
/// Armors. The value indexes the armor sprite arrays; 0 is the default look of a new player
/// (named Null: no bought armor, and "nothing to try" for InventoryController.TryArmor). The
/// training armor arrays start at Armor1 (TrainingManager passes value - 1). Values 8 to 10,
/// which have no name, are the armors of the three special characters (UIProfile.ButtonCharacters
/// uses index + 7). The names are also the Game of Whales product ids.
/// </summary>
public enum ArmorType
{
    Null = 0,
    Armor1 = 1,
    Armor2 = 2,
    Armor3 = 3,
    Armor4 = 4,
    Armor5 = 5,
    ElvisArmor = 6,
    SorcererArmor = 7
}
