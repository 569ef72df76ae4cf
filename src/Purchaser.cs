using UnityEngine;

/// <summary>
/// In-app purchases of the diamond packs, with their prices in the local currency.
/// </summary>
public class Purchaser : SingletonBehaviour<Purchaser>
{
    public string GetLocalPrice90Diamonds()
    {
        return string.Empty;
    }

    public string GetLocalPrice500Diamonds()
    {
        return string.Empty;
    }

    public string GetLocalPrice1200Diamonds()
    {
        return string.Empty;
    }

    public string GetLocalPrice2500Diamonds()
    {
        return string.Empty;
    }

    public string GetLocalPrice6500Diamonds()
    {
        return string.Empty;
    }

    public string GetLocalPrice14000Diamonds()
    {
        return string.Empty;
    }

    public void Buy90Diamonds()
    {
    }

    public void Buy500Diamonds()
    {
    }

    public void Buy1200Diamonds()
    {
    }

    public void Buy2500Diamonds()
    {
    }

    public void Buy6500Diamonds()
    {
    }

    public void Buy14000Diamonds()
    {
    }
}
