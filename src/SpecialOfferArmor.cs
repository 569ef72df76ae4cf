/*
 * Shows a timed special-offer panel for one armor product in the Unity UI. OnEnable and Start look
 * up the panel's timer and price texts and then call CheckGoWSpecialOffers, which asks the
 * GameOfWhales service for an offer keyed by the product type's name. If the offer is valid, it
 * turns the panel on and sets the countdown. Update then counts down by frame time until it
 * reaches zero.
 */
using System;
using PaymentSystem;
using UnityEngine;
using UnityEngine.UI;

public class SpecialOfferArmor : MonoBehaviour
{
    [SerializeField]
    private GameObject specialOffer;
    [SerializeField]
    private ArmorType productType;
    [SerializeField]
    private int productStandardCost;

    private Text specialOfferTimerText;
    private Text specialOfferCostText;
    private TimeSpan specialOfferRemainingTime = new TimeSpan();

    private void OnEnable()
    {
        // OnEnable runs before Start on the first activation, so the texts may still be unset
        // here; Start repeats the lookup and the offer check.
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
            // The countdown comes from frame time, not the clock, so it only moves while this
            // component updates.
            specialOfferRemainingTime = specialOfferRemainingTime.Subtract(TimeSpan.FromSeconds(Time.deltaTime));

            
            TimeSpan t = TimeSpan.FromSeconds(specialOfferRemainingTime.TotalSeconds);

            // TotalHours is truncated, so 26h 5m shows as "26:05" and seconds are never shown.
            specialOfferTimerText.text = string.Format("{0:D2}:{1:D2}", (int)t.TotalHours ,t.Minutes);
            if (t.TotalSeconds <= 0)
            {
                // This hides the timer text's parent object rather than calling SetActive on
                // specialOffer.
                specialOfferTimerText.transform.parent.gameObject.SetActive(false);
            }
        }
    }
    public void CheckGoWSpecialOffers()
    {
        
        var offer = GameOfWhales.Instance.GetSpecialOffer(productType.ToString() );
        // The panel is shown only for an offer that exists, has not disappeared according to
        // GoWController and carries a price factor.
        if (offer != null && !GoWController.instance.IsOfferDisappeared(offer) && offer.HasPriceFactor())
        {
            var finishedAt = offer.finishedAt.ToLocalTime();
            var difference = finishedAt.Subtract(DateTime.Now);
            specialOfferRemainingTime = difference;
            specialOffer.SetActive(true);
            specialOfferTimerText.text= string.Format("{0:D2}:{1:D2}", (int)difference.TotalHours, difference.Minutes);
            // The price is the standard cost scaled by the offer's factor, so a cost of 100 with a
            // factor of 2 shows "200".
            specialOfferCostText.text= $"{productStandardCost * offer.priceFactor}";
        }
        else
        {
            specialOffer.SetActive(false);
            
        }
    }
   
  

    
}
