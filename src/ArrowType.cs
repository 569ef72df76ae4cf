/// <summary>
/// Arrows. The value indexes the arrow prefab arrays, which hold the plain, flamed and strong
/// arrow in that order. The plain arrow is called Normal in some scripts and Standard in others,
/// so both names stand for 0. Null means "nothing to try" (InventoryController.TryArrow).
/// Flamed and Strong are also Game of Whales product ids.
/// </summary>
public enum ArrowType
{
    Normal = 0,
    Standard = 0,
    Flamed = 1,
    Strong = 2,
    Null = 3
}
