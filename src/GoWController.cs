using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Game of Whales: keeps track of the special offers that have gone, because their time is over
/// or the service said that they disappeared.
/// </summary>
public class GoWController : SingletonBehaviour<GoWController>
{
    private List<SpecialOffer> disappearedOffers = new List<SpecialOffer>();

    private void Start()
    {
        GameOfWhales.Instance.OnSpecialOfferDisappeared += OnSpecialOfferDisappeared;
    }

    private void OnSpecialOfferDisappeared(SpecialOffer offer)
    {
        disappearedOffers.Add(offer);
    }

    public bool IsOfferDisappeared(SpecialOffer offer)
    {
        // finishedAt is turned into local time, as the offer badges read it.
        return offer.finishedAt.ToLocalTime() <= DateTime.Now || disappearedOffers.Contains(offer);
    }
}
