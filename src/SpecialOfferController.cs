/*
 * Updates two special-offer displays from offers returned by
 * GameOfWhales.Instance.GetSpecialOffer. It walks the diamond purchase ids for the first offer
 * that exists, is not reported disappeared by GoWController and has a count factor, then shows an
 * indicator with its remaining hours and minutes. Separately it counts shop item ids whose live
 * offers have a price factor and shows that number on a badge. The check runs once from Start and
 * is public so it can be repeated; nothing here refreshes the timer over time.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using EnumTypes;
using StoreData;

public class SpecialOfferController : SingletonBehaviour<SpecialOfferController>
{
    [SerializeField]
    private GameObject specialOfferIndicator;
    [SerializeField]
    private Text specialOfferTimerText, shopSOCntText;

    /// <summary>
    /// Holds the span from the last diamond offer found; it starts at zero and is not reset when a
    /// later check finds none, so it can keep an older value.
    /// </summary>
    private TimeSpan specialOfferRemainingTime = new TimeSpan();

    public TimeSpan SpecialOfferRemainingTime
    {
        get
        {
            return specialOfferRemainingTime;
        }
    }

    /// <summary>
    /// Order matters: the first id with a qualifying offer supplies the timer and the loop stops,
    /// so later ids are never shown even if they also have offers.
    /// </summary>
    string[] iapIds = new string[]
        {
        "90diamonds",
        "500diamonds",
        "1200diamonds",
        "2500diamonds",
        "6500diamonds",
        "14000diamonds"
        };

    /// <summary>
    /// Built from enum member names with ToString, so each string is the member's exact name, e.g.
    /// ItemType.Coin_Magnet gives "Coin_Magnet".
    /// </summary>
    string[] shopIds = new string[]
    {
        (CharacterType.Janissary).ToString(),
        (CharacterType.Bogatyr).ToString(),
        (CharacterType.Templar).ToString(),
        (BowType.Bow1).ToString(),
        (BowType.Bow2).ToString(),
        (BowType.Bow3).ToString(),
        (BowType.Bow4).ToString(),
        (BowType.Bow5).ToString(),
        (BowType.Chukonu).ToString(),
        (BowType.ElvisBow).ToString(),
        (BowType.SorcererBow).ToString(),
        (ArmorType.Armor1).ToString(),
        (ArmorType.Armor2).ToString(),
        (ArmorType.Armor3).ToString(),
        (ArmorType.Armor4).ToString(),
        (ArmorType.Armor5).ToString(),
        (ArmorType.ElvisArmor).ToString(),
        (ArmorType.SorcererArmor).ToString(),
        (HelmetType.Helmet1).ToString(),
        (HelmetType.Helmet2).ToString(),
        (HelmetType.Helmet3).ToString(),
        (HelmetType.Helmet4).ToString(),
        (HelmetType.Helmet5).ToString(),
        (HelmetType.ElvisWig).ToString(),
        (HelmetType.FootballHelmet).ToString(),
        (HelmetType.GreenHat).ToString(),
        (HelmetType.Sombrero).ToString(),
        (HelmetType.SorcererHat).ToString(),
        (HelmetType.TopHat).ToString(),
        (ArrowType.Flamed).ToString(),
        (ArrowType.Strong).ToString(),
        (ShieldType.Long).ToString(),
        (ShieldType.Permeable).ToString(),
        (ItemType.BlackArrow).ToString(),
        (ItemType.Coin_Magnet).ToString(),
        (ItemType.ExtraShield).ToString(),
        (ItemType.FourLeafClover).ToString(),
        (ItemType.Glue).ToString(),
        (ItemType.HawkEye).ToString(),
        (ItemType.MedicinalHerbs).ToString(),
        (ItemType.Mithril).ToString(),
        (ItemType.PhilosopherStone).ToString(),
        (ItemType.RedHerring).ToString(),
        (ItemType.TanningOil).ToString(),
        (ItemType.Yorick_Skull).ToString()
    };

    void Start()
    {
        CheckGoWSpecialOffers();
    }

    public void CheckGoWSpecialOffers()
    {
        bool bHasGoldOffer = false;
        for (int i = 0; i < iapIds.Length; i++)
        {
            SpecialOffer offer = GameOfWhales.Instance.GetSpecialOffer(iapIds[i]);
            // offer != null is tested first, so the short-circuit keeps the disappearance and
            // count-factor calls from ever receiving a null offer.
            if (offer != null && SingletonBehaviour<GoWController>.instance.IsOfferDisappeared(offer) == false && offer.HasCountFactor())
            {
                // Converting finishedAt to local time puts both sides of the subtraction in local
                // time, matching DateTime.Now.
                DateTime finishedTime = offer.finishedAt.ToLocalTime();
                TimeSpan remainingTime = finishedTime.Subtract(DateTime.Now);

                specialOfferRemainingTime = remainingTime;

                // Whole hours and minutes are shown, so a remaining time of 1 day 2 h 5 min reads
                // "26:05", and a negative span gives negative values.
                specialOfferTimerText.text = string.Format("{0:D2}:{1:D2}", (int)remainingTime.TotalHours, remainingTime.Minutes);
                specialOfferIndicator.SetActive(true);
                bHasGoldOffer = true;
                break;
            }
        }

        // With no qualifying diamond offer the indicator is hidden, but the timer text and
        // SpecialOfferRemainingTime keep their previous values.
        if (bHasGoldOffer == false)
        {
            specialOfferIndicator.SetActive(false);
        }

        int nCnt = 0;
        // Unlike the first loop this one never stops early: every shop id with a qualifying
        // price-factor offer adds one, so three matching items give a count of 3.
        for (int i = 0; i < shopIds.Length; i++)
        {
            SpecialOffer offer = GameOfWhales.Instance.GetSpecialOffer(shopIds[i]);
            if (offer != null && SingletonBehaviour<GoWController>.instance.IsOfferDisappeared(offer) == false && offer.HasPriceFactor())
            {
                nCnt++;
            }
        }
        if (nCnt > 0)
        {
            // Visibility is toggled on the text's parent GameObject, so the count text and
            // everything else under that parent appear and vanish together.
            shopSOCntText.transform.parent.gameObject.SetActive(true);

            // Concatenating with string.Empty turns the count into text, e.g. 3 becomes "3".
            shopSOCntText.text = string.Empty + nCnt;
        }
        else
        {
            shopSOCntText.transform.parent.gameObject.SetActive(false);
        }
    }
}
