/// <summary>
/// Helmets. The value indexes the helmet sprite arrays; 0 is the default look of a new player
/// (named Null: no bought helmet, and "nothing to try" for InventoryController.TryHelmet). The
/// training helmet arrays start at Helmet1 (TrainingManager passes value - 1). Values 12 to 14,
/// which have no name, are the helmets of the three special characters (UIProfile.ButtonCharacters
/// uses index + 11). The names are also the Game of Whales product ids.
/// </summary>
public enum HelmetType
{
    Null = 0,
    Helmet1 = 1,
    Helmet2 = 2,
    Helmet3 = 3,
    Helmet4 = 4,
    Helmet5 = 5,
    ElvisWig = 6,
    FootballHelmet = 7,
    GreenHat = 8,
    Sombrero = 9,
    SorcererHat = 10,
    TopHat = 11
}
