// Plain stand-in for the store's billing service (in-app purchases behind the game's Purchaser): nothing is paid.
// Prices are the store's local price strings the host sets (none: empty). A purchase the game starts stays open,
// unpaid, until a test closes it, as the player would: only Close(true) makes it succeed.
using System;
using System.Collections.Generic;

public static class Billing
{
    static readonly Dictionary<string, string> localPrices = new Dictionary<string, string>();
    static Action<bool> closing;

    /// <summary>The product of the purchase that is open, or null.</summary>
    public static string Pending { get; private set; }

    /// <summary>Host: the local price string the store gives for a product, e.g. "0,99 €".</summary>
    public static void SetLocalPrice(string productId, string price) { localPrices[productId] = price; }

    public static string GetLocalPrice(string productId)
    {
        string price;
        return localPrices.TryGetValue(productId, out price) ? price : string.Empty;
    }

    /// <summary>Opens the store's purchase dialog; onClosed tells whether the product was paid.</summary>
    public static void Purchase(string productId, Action<bool> onClosed)
    {
        Pending = productId;
        closing = onClosed;
    }

    /// <summary>The player closes the purchase dialog that is open, after paying or not.</summary>
    public static void Close(bool paid)
    {
        Action<bool> done = closing;
        closing = null;
        Pending = null;
        done?.Invoke(paid);
    }

    internal static void Reset()
    {
        localPrices.Clear();
        closing = null;
        Pending = null;
    }
}
