using UnityEngine;

/// <summary>
/// Game of Whales: keeps track of the special offers that have gone.
/// </summary>
public class GoWController : SingletonBehaviour<GoWController>
{
    public bool IsOfferDisappeared(SpecialOffer offer)
    {
        return false;
    }
}
