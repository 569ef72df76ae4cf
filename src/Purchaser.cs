using UnityEngine;

/// <summary>
/// In-app purchases of the diamond packs, with their prices in the local currency. A paid pack
/// gives its diamonds, times the count factor of a live Game of Whales offer on it (as the IAP
/// panel shows it), and turns the ads off.
/// </summary>
public class Purchaser : SingletonBehaviour<Purchaser>
{
    public string GetLocalPrice90Diamonds()
    {
        return Billing.GetLocalPrice("90diamonds");
    }

    public string GetLocalPrice500Diamonds()
    {
        return Billing.GetLocalPrice("500diamonds");
    }

    public string GetLocalPrice1200Diamonds()
    {
        return Billing.GetLocalPrice("1200diamonds");
    }

    public string GetLocalPrice2500Diamonds()
    {
        return Billing.GetLocalPrice("2500diamonds");
    }

    public string GetLocalPrice6500Diamonds()
    {
        return Billing.GetLocalPrice("6500diamonds");
    }

    public string GetLocalPrice14000Diamonds()
    {
        return Billing.GetLocalPrice("14000diamonds");
    }

    public void Buy90Diamonds()
    {
        BuyProduct("90diamonds", 90);
    }

    public void Buy500Diamonds()
    {
        BuyProduct("500diamonds", 500);
    }

    public void Buy1200Diamonds()
    {
        BuyProduct("1200diamonds", 1200);
    }

    public void Buy2500Diamonds()
    {
        BuyProduct("2500diamonds", 2500);
    }

    public void Buy6500Diamonds()
    {
        BuyProduct("6500diamonds", 6500);
    }

    public void Buy14000Diamonds()
    {
        BuyProduct("14000diamonds", 14000);
    }

    // Only a purchase that the store answers as paid gives anything.
    private void BuyProduct(string productId, int diamondCount)
    {
        Billing.Purchase(productId, paid =>
        {
            if (paid)
            {
                OnProductPaid(productId, diamondCount);
            }
        });
    }

    private void OnProductPaid(string productId, int diamondCount)
    {
        SpecialOffer offer = GameOfWhales.Instance.GetSpecialOffer(productId);
        if (offer != null && !SingletonBehaviour<GoWController>.instance.IsOfferDisappeared(offer) && offer.HasCountFactor())
        {
            diamondCount = (int)(diamondCount * offer.countFactor);
        }

        int diamonds = EncryptedPlayerPrefs.GetInt("DiamondCount", 0);
        EncryptedPlayerPrefs.SetInt("DiamondCount", diamonds + diamondCount);
        // Any purchase removes the ads.
        EncryptedPlayerPrefs.SetInt("ShowAd", 0);

        IAPPanelScript iapPanel = FindObjectOfType<IAPPanelScript>();
        if (iapPanel != null)
        {
            iapPanel.SetDiamondText();
        }
    }
}
