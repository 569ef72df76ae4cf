/*
 * Shows a timed special-offer panel for one bow product. It works like the armor panel, but it
 * keeps the fetched offer so each frame can also hide the panel once GoWController reports that
 * offer as disappeared.
 */
using System;
using PaymentSystem;
using UnityEngine;
using UnityEngine.UI;

public class SpecialOfferBow : MonoBehaviour
{
    [SerializeField]
    private GameObject specialOffer;
    [SerializeField]
    private BowType productType;
    [SerializeField]
    private int productStandardCost;

    private Text specialOfferTimerText;
    private Text specialOfferCostText;
    /// <summary>
    /// This holds the last result of CheckGoWSpecialOffers, which may be null, so Update can check
    /// it again every frame.
    /// </summary>
    private SpecialOffer offer;
    private TimeSpan specialOfferRemainingTime = new TimeSpan();

    private void OnEnable()
    {
        if (specialOfferTimerText == null || specialOfferCostText == null)
        {
            specialOfferTimerText = specialOffer.transform.Find("TimerText").GetComponent<Text>();
            specialOfferCostText = specialOffer.transform.Find("AmountText").GetComponent<Text>();
        }
        CheckGoWSpecialOffers();
    }

    private void Start()
    {
        specialOfferTimerText = specialOffer.transform.Find("TimerText").GetComponent<Text>();
        specialOfferCostText = specialOffer.transform.Find("AmountText").GetComponent<Text>();
        CheckGoWSpecialOffers();
    }

    private void Update()
    {
        if (specialOffer.activeSelf)
        {
            specialOfferRemainingTime = specialOfferRemainingTime.Subtract(TimeSpan.FromSeconds(Time.deltaTime));

            var t = TimeSpan.FromSeconds(specialOfferRemainingTime.TotalSeconds);
            specialOfferTimerText.text = string.Format("{0:D2}:{1:D2}", (int)t.TotalHours, t.Minutes);
            // The panel hides when the countdown runs out or when the stored offer disappears.
            if (t.TotalSeconds <= 0 || (offer != null && GoWController.instance.IsOfferDisappeared(offer)))
            {
                specialOffer.SetActive(false);
            }
        }
    }

    public void CheckGoWSpecialOffers()
    {
        offer = GameOfWhales.Instance.GetSpecialOffer(productType.ToString());
        if (offer != null && !GoWController.instance.IsOfferDisappeared(offer) && offer.HasPriceFactor())
        {
            var finishedAt = offer.finishedAt.ToLocalTime();
            // If finishedAt has already passed, this value is negative, so Update hides the panel
            // on the next frame.
            var difference = finishedAt.Subtract(DateTime.Now);
            specialOfferRemainingTime = difference;
            specialOffer.SetActive(true);
            specialOfferTimerText.text = string.Format("{0:D2}:{1:D2}", (int)difference.TotalHours, difference.Minutes);
            // The shown price is the standard cost multiplied by the offer's price factor.
            specialOfferCostText.text = $"{productStandardCost * offer.priceFactor}";
        }
        else
        {
            specialOffer.SetActive(false);
        }
    }
  
}
