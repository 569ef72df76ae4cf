/// <summary>
/// Items worn in the item slots. The value indexes the item sprite arrays, where 0 (Null) is the
/// empty slot; owned items start at 1 (UIProfile lights owned item image value - 1). The names are
/// also the Game of Whales product ids.
/// </summary>
public enum ItemType
{
    Null = 0,
    BlackArrow = 1,
    Coin_Magnet = 2,
    ExtraShield = 3,
    FourLeafClover = 4,
    Glue = 5,
    HawkEye = 6,
    MedicinalHerbs = 7,
    Mithril = 8,
    PhilosopherStone = 9,
    RedHerring = 10,
    TanningOil = 11,
    Yorick_Skull = 12
}
