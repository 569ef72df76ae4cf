// Plain stand-in for the store's billing service (in-app purchases behind the game's Purchaser): nothing is paid.
// Prices are the store's local price strings the host sets (none: empty). A purchase is answered at once, unpaid,
// unless a test's own call has set the next purchase to be paid.
using System;
using System.Collections.Generic;

public static class Billing
{
    static readonly Dictionary<string, string> localPrices = new Dictionary<string, string>();
    static bool payNext;

    /// <summary>Host: the local price string the store gives for a product, e.g. "0,99 €".</summary>
    public static void SetLocalPrice(string productId, string price) { localPrices[productId] = price; }

    /// <summary>Test: the next purchase is paid.</summary>
    public static void PayNext() { payNext = true; }

    public static string GetLocalPrice(string productId)
    {
        string price;
        return localPrices.TryGetValue(productId, out price) ? price : string.Empty;
    }

    /// <summary>The store's purchase dialog; onClosed tells whether the product was paid.</summary>
    public static void Purchase(string productId, Action<bool> onClosed)
    {
        bool paid = payNext;
        payNext = false;
        onClosed(paid);
    }

    internal static void Reset()
    {
        localPrices.Clear();
        payNext = false;
    }
}
