/// <summary>
/// Bows. The value indexes the bow, arrow and sadak sprite arrays. 0 is the default bow that a new
/// player wears (named Null: no bought bow, and "nothing to try" for InventoryController.TryBow);
/// the training bow arrays start at Bow1 (UITraining.ButtonBows uses index - 1). Values 9 to 11,
/// which have no name, are the bows of the three special characters (UIProfile.ButtonCharacters
/// uses index + 8). The names are also the Game of Whales product ids.
/// </summary>
public enum BowType
{
    Null = 0,
    Bow1 = 1,
    Bow2 = 2,
    Bow3 = 3,
    Bow4 = 4,
    Bow5 = 5,
    Chukonu = 6,
    ElvisBow = 7,
    SorcererBow = 8
}
