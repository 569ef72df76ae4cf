// Plain stand-in for the Game of Whales SDK (offers service, old instance API): it holds no special offer unless a test
// adds one with GameOfWhales.AddSpecialOffer; removing one raises the SDK's disappeared event.
using System;
using System.Collections.Generic;

public class SpecialOffer
{
    public string product;
    public DateTime finishedAt; // UTC, as the service sends it
    public float priceFactor = 1f;
    public float countFactor = 1f;

    public bool HasPriceFactor()
    {
        return priceFactor < 1f;
    }

    public bool HasCountFactor()
    {
        return countFactor > 1f;
    }
}

public class GameOfWhales
{
    public delegate void SpecialOfferDisappearedHandler(SpecialOffer offer);

    public static GameOfWhales Instance { get; private set; } = new GameOfWhales();

    public event SpecialOfferDisappearedHandler OnSpecialOfferDisappeared;

    private readonly Dictionary<string, SpecialOffer> offers = new Dictionary<string, SpecialOffer>();

    // The active offer for a product id, or null.
    public SpecialOffer GetSpecialOffer(string productId)
    {
        SpecialOffer offer;
        return offers.TryGetValue(productId, out offer) ? offer : null;
    }

    // Test hook: the service sends an offer (replacing any offer for the same product).
    public static void AddSpecialOffer(SpecialOffer offer)
    {
        Instance.offers[offer.product] = offer;
    }

    // Test hook: the service withdraws the offer for a product id.
    public static void RemoveSpecialOffer(string productId)
    {
        SpecialOffer offer;
        if (Instance.offers.TryGetValue(productId, out offer))
        {
            Instance.offers.Remove(productId);
            Instance.OnSpecialOfferDisappeared?.Invoke(offer);
        }
    }

    // A fresh service: no offers, no listeners.
    internal static void Reset()
    {
        Instance = new GameOfWhales();
    }
}
