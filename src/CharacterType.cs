/// <summary>
/// Playable characters. Earth1 is the default character and profile child 0; the three special
/// characters are 1 to 3 (UIProfile.ButtonCharacters and UITraining.ButtonCharacters index their
/// gear by these values, and Templar, 3, is the one with two shields). The names are also the
/// Game of Whales product ids. Null means "none chosen" (InventoryController.TryCharacter).
/// </summary>
public enum CharacterType
{
    Earth1 = 0,
    Janissary = 1,
    Bogatyr = 2,
    Templar = 3,
    Null = 4
}
