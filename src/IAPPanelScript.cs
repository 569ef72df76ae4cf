/*
 * Drives the diamond shop panel. Start fills the price labels from Purchaser and finds the coin
 * and diamond counters by tag. Each OnEnable shows the one-time remove-ads popup and rebuilds the
 * special-offer badges from GameOfWhales offers, whose countdowns Update then runs down every
 * frame. Buy buttons wait 0.21 s before passing the pack size to Purchaser. The id, count, time
 * and offer label arrays are parallel by index, and the loops run over specialOfferTimerTexts, so
 * none of them may be shorter than it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class IAPPanelScript : MonoBehaviour {

	[SerializeField] private Text d90Text;
	[SerializeField] private Text d500Text;
	[SerializeField] private Text d1200Text;
	[SerializeField] private Text d2500Text;
	[SerializeField] private Text d6500Text;
	[SerializeField] private Text d14000Text;

	[SerializeField] private GameObject iapRemoveAdsPopup;
	[SerializeField] private GameObject[] iapRemoveAdsTexts;

	/// <summary>
	/// Index i of both arrays describes the same pack, and offers are looked up by these ids.
	/// </summary>
	private string[] productIds = { "90diamonds", "500diamonds", "1200diamonds", "2500diamonds", "6500diamonds", "14000diamonds" };
	private int[] productDiamondCounts = { 90, 500, 1200, 2500, 6500, 14000 };

	[SerializeField] private Text[] specialOfferTimerTexts;
	[SerializeField] private Text[] specialOfferTexts;
	/// <summary>
	/// Remaining time for each offer, set from the offer's end in CheckGoWSpecialOffers and reduced
	/// in Update.
	/// </summary>
	private System.TimeSpan[] specialOfferRemainingTimes = {
		System.TimeSpan.FromSeconds(0),
		System.TimeSpan.FromSeconds(0),
		System.TimeSpan.FromSeconds(0),
		System.TimeSpan.FromSeconds(0),
		System.TimeSpan.FromSeconds(0),
		System.TimeSpan.FromSeconds(0)
	};

	[SerializeField] private UnityEngine.UI.ScrollRect scrollRect;

	private Text coinText;
	private Text diamondText;

	void OnEnable() {
		// The stored flag makes the popup appear only on the first enable ever; later enables hide
		// it.
		if ( EncryptedPlayerPrefs.GetInt("IAPRemoveAdsPopupShown",0) == 0 )	{
			EncryptedPlayerPrefs.SetInt("IAPRemoveAdsPopupShown", 1);
			iapRemoveAdsPopup.SetActive(true);
		} else {
			iapRemoveAdsPopup.SetActive(false);
		}

		// A missing ShowAd key counts as 1, so the remove-ads labels are hidden only when 0 is
		// stored.
		if ( EncryptedPlayerPrefs.GetInt("ShowAd", 1 ) == 0 ) {
			for ( int i = 0; i < iapRemoveAdsTexts.Length; i++ ) {
				iapRemoveAdsTexts[i].SetActive(false);
			}
		}

		CheckGoWSpecialOffers();
	}

	void Start () {
		d90Text.text = SingletonBehaviour<Purchaser>.instance.GetLocalPrice90Diamonds();
		d500Text.text = SingletonBehaviour<Purchaser>.instance.GetLocalPrice500Diamonds();
		d1200Text.text = SingletonBehaviour<Purchaser>.instance.GetLocalPrice1200Diamonds();
		d2500Text.text = SingletonBehaviour<Purchaser>.instance.GetLocalPrice2500Diamonds();
		d6500Text.text = SingletonBehaviour<Purchaser>.instance.GetLocalPrice6500Diamonds();
		d14000Text.text = SingletonBehaviour<Purchaser>.instance.GetLocalPrice14000Diamonds();

		// Without a CoinsText object both fields stay null and SetCoinText and SetDiamondText do
		// nothing; DiamondsText is expected whenever CoinsText exists.
		if ( GameObject.FindGameObjectWithTag("CoinsText") ) {
			coinText = GameObject.FindGameObjectWithTag("CoinsText").GetComponent<Text>();
			diamondText = GameObject.FindGameObjectWithTag("DiamondsText").GetComponent<Text>();
		}
	}

	void Update() {
		for ( int i = 0; i < specialOfferTimerTexts.Length; i++ ) {
			// Only visible badges count down, by frame time while the panel is active;
			// CheckGoWSpecialOffers recomputes from the clock on the next enable.
			if ( specialOfferTimerTexts[i].transform.parent.gameObject.activeSelf ) {

				specialOfferRemainingTimes[i] = specialOfferRemainingTimes[i].Subtract(System.TimeSpan.FromSeconds(Time.deltaTime));
				double seconds = specialOfferRemainingTimes[i].TotalSeconds;
				System.TimeSpan tSpan = System.TimeSpan.FromSeconds(seconds);
				// Whole hours, minutes and seconds are shown: 1 day 2 h reads 26:00:00.
				specialOfferTimerTexts[i].text = string.Format("{0:D2}:{1:D2}:{2:D2}", (int)tSpan.TotalHours, tSpan.Minutes, tSpan.Seconds);

				// At or below zero both the timer badge and the bonus badge are hidden, which also
				// stops this countdown.
				if ( tSpan.TotalSeconds <= 0 ) {
					specialOfferTimerTexts[i].transform.parent.gameObject.SetActive(false);
					specialOfferTexts[i].transform.parent.gameObject.SetActive(false);
				}
			}
		}
	}

	public void SetCoinText() {
		int coinCount = EncryptedPlayerPrefs.GetInt("CoinCount", 0);

		if ( coinText ) {
			coinText.text = coinCount + "";
        }
	}

	public void SetDiamondText() {
		int diamondCount = EncryptedPlayerPrefs.GetInt("DiamondCount", 0);
		if (diamondText) {
			diamondText.text = diamondCount + "";
        }
	}

	public void CheckGoWSpecialOffers() {
		for ( int i = 0; i < specialOfferTimerTexts.Length; i++ ) {
			SpecialOffer offer = GameOfWhales.Instance.GetSpecialOffer(productIds[i]);
			if ( offer != null) {
				// A badge shows only for an offer that isn't marked as disappeared and has a count
				// factor; in every other case both badges are hidden.
				if ( !SingletonBehaviour<GoWController>.instance.IsOfferDisappeared(offer) && offer.HasCountFactor() ) {
					System.DateTime finishDate = offer.finishedAt.ToLocalTime();
					// Local end time minus local now: for example, 90 minutes left reads 01:30:00.
					System.TimeSpan timeDif = finishDate.Subtract(System.DateTime.Now);
					specialOfferRemainingTimes[i] = timeDif;

					specialOfferTimerTexts[i].transform.parent.gameObject.SetActive(true);
					specialOfferTimerTexts[i].text = string.Format("{0:D2}:{1:D2}:{2:D2}", (int)timeDif.TotalHours, timeDif.Minutes, timeDif.Seconds);
					// The bonus is pack size times factor, truncated, so 500 with a factor of 1.5
					// shows 750.
					specialOfferTexts[i].text = (int)(productDiamondCounts[i] * offer.countFactor) + "";
					specialOfferTexts[i].transform.parent.gameObject.SetActive(true);
                } else {
					specialOfferTimerTexts[i].transform.parent.gameObject.SetActive(false);
					specialOfferTexts[i].transform.parent.gameObject.SetActive(false);
				}
            } else {
				specialOfferTimerTexts[i].transform.parent.gameObject.SetActive(false);
				specialOfferTexts[i].transform.parent.gameObject.SetActive(false);
			}
		}
	}

	IEnumerator _PressButtonAnim( int diamondInt ) {
		// The purchase starts 0.21 s after the tap; a value with no case buys nothing.
		yield return new WaitForSeconds(0.21f);

		switch ( diamondInt ) {
			case 90:		SingletonBehaviour<Purchaser>.instance.Buy90Diamonds();
							break;
			case 500:		SingletonBehaviour<Purchaser>.instance.Buy500Diamonds();
							break;
			case 1200:		SingletonBehaviour<Purchaser>.instance.Buy1200Diamonds();
							break;
			case 2500:		SingletonBehaviour<Purchaser>.instance.Buy2500Diamonds();
							break;
			case 6500:		SingletonBehaviour<Purchaser>.instance.Buy6500Diamonds();
							break;
			case 14000:		SingletonBehaviour<Purchaser>.instance.Buy14000Diamonds();
							break;
		}
	}

	public void Buy90Diamonds() {
		StartCoroutine(_PressButtonAnim(90));
	}

	public void Buy500Diamonds() {
		StartCoroutine(_PressButtonAnim(500));
	}

	public void Buy1200Diamonds() {
		StartCoroutine(_PressButtonAnim(1200));
	}

	public void Buy2500Diamonds() {
		StartCoroutine(_PressButtonAnim(2500));
	}

	public void Buy6500Diamonds() {
		StartCoroutine(_PressButtonAnim(6500));
	}

	public void Buy14000Diamonds() {
		StartCoroutine(_PressButtonAnim(14000));
	}

	public void ButtonIapRemoveAdsPopupOk() {
		iapRemoveAdsPopup.SetActive(false);
	}

	public void ButtonRight() {
		// Normalized position 1 is the right end of the scroll content, and 0 is the left.
		scrollRect.horizontalNormalizedPosition = 1;
	}

	public void ButtonLeft() {
		scrollRect.horizontalNormalizedPosition = 0;
	}
}
