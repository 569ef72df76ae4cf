/// <summary>
/// Shields. The value indexes the shield sprite arrays; 0 is the default shield that a new player
/// holds (named Null: no bought shield, and "nothing to try" for InventoryController.TryShield).
/// Long and Permeable are also Game of Whales product ids.
/// </summary>
public enum ShieldType
{
    Null = 0,
    Long = 1,
    Permeable = 2
}
