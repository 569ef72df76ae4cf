/*
 * Keeps a helmet's special-offer badge in step with a GameOfWhales offer. Cached "TimerText" and
 * "AmountText" labels are filled by CheckGoWSpecialOffers, which runs on both Start and OnEnable,
 * so reopening the screen reloads the offer. When a valid offer exists, the badge shows the time
 * left and the scaled price. Update then lowers that time each frame.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SpecialOfferHelmet : MonoBehaviour
{
    [SerializeField] GameObject specialOffer;
    /// <summary>
    /// Its ToString name is the key passed to GetSpecialOffer, so enum names must match the offer's
    /// product keys.
    /// </summary>
    [SerializeField] HelmetType productType;
    [SerializeField] int productStandardCost;
    Text specialOfferTimerText;
    Text specialOfferCostText;
    TimeSpan specialOfferRemainingTime;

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

    void Update()
    {
        if (specialOffer.activeSelf)
        {
            // Time.deltaTime is subtracted, so the count follows game frames rather than the wall
            // clock.
            specialOfferRemainingTime = specialOfferRemainingTime.Subtract(TimeSpan.FromSeconds(Time.deltaTime));

            TimeSpan t = TimeSpan.FromSeconds(specialOfferRemainingTime.TotalSeconds);
            // Whole hours and minutes are shown: 1 day 2 h 5 min displays "26:05".
            specialOfferTimerText.text = string.Format("{0:D2}:{1:D2}", (int)t.TotalHours, t.Minutes);

            if (t.TotalSeconds <= 0)
                specialOfferTimerText.transform.parent.gameObject.SetActive(false);
        }
    }

    public void CheckGoWSpecialOffers()
    {
        var offer = GameOfWhales.Instance.GetSpecialOffer(productType.ToString());

        // All three conditions must hold for the badge to show: an offer exists, it has not
        // disappeared, and it has a price factor.
        if (offer != null && !SingletonBehaviour<GoWController>.instance.IsOfferDisappeared(offer) && offer.HasPriceFactor())
        {
            DateTime finishTime = offer.finishedAt.ToLocalTime();
            // The time left is the local end time minus now; an offer ending 2 h 15 min from now
            // shows "02:15".
            TimeSpan timerValue = finishTime.Subtract(DateTime.Now);

            specialOfferRemainingTime = timerValue;
            specialOffer.SetActive(true);
            specialOfferTimerText.text = string.Format("{0:D2}:{1:D2}", (int)timerValue.TotalHours, timerValue.Minutes);
            specialOfferCostText.text = productStandardCost * offer.priceFactor + string.Empty;
        }
        else
        {
            specialOffer.SetActive(false);
        }
    }
}
