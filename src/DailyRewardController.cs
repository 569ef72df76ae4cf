/*
 * Grants an escalating daily login reward of coins and diamonds. On start, unless OwnAdController
 * reports IsPromoteNumberDifferent, ShowPopupIfNeeded compares today's day of the year, taken from
 * TimeManager's online time, with the stored last day, then picks the reward day, saves both
 * values and opens the popup. Pressing collect runs a timed coroutine that flies coin and diamond
 * icons to their counters, adds the amounts to the stored totals and closes the popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DailyRewardController : SingletonBehaviour<DailyRewardController> {
	[SerializeField] private GameObject dailyRewardPopup;
	[SerializeField] private Text coinText;
	[SerializeField] private Text diamondsText;
	/// <summary>
	/// Four labels each: index 0 is the current reward day and 1 to 3 are the next three days, and
	/// ShowDailyRewardScreen writes indices 0 to 3 of all three arrays.
	/// </summary>
	[SerializeField] private Text[] dayTexts;
	[SerializeField] private Text[] coinRewardTexts;
	[SerializeField] private Text[] diamondRewardTexts;
	[SerializeField] private GameObject coinPrefab;
	[SerializeField] private GameObject diamondPrefab;
	[SerializeField] private RectTransform startPlace;
	[SerializeField] private RectTransform coinPlace;
	[SerializeField] private RectTransform diamondPlace;

	/// <summary>
	/// Set by ShowDailyRewardScreen for the current day and paid out later by the collect
	/// coroutine.
	/// </summary>
	private int coinReward;
	private int diamondReward;
	private bool collectButtonPressed;

	public GameObject DailyRewardPopup {
		get {
			return dailyRewardPopup;
        }
	}

	void Start () {
		if ( !SingletonBehaviour<OwnAdController>.instance.IsPromoteNumberDifferent ) {
			ShowPopupIfNeeded();
		}
	}

	public void ShowPopupIfNeeded () {

		// Runs only while InventoryController's DailyRewardShow flag is set; the flag is cleared
		// after any check that reached the online time, so the day is judged once per flag.
		if ( SingletonBehaviour<InventoryController>.instance.DailyRewardShow ) {
			System.DateTime onlineTime = SingletonBehaviour<TimeManager>.instance.GetOnlineDateTime();
			// Without an online time nothing is saved and the flag stays set, so a later call can
			// try again.
			if ( onlineTime == System.DateTime.MinValue )	return;

			int todayDayOfYear = onlineTime.DayOfYear;

			int lastDOY = EncryptedPlayerPrefs.GetInt("DR_LastDOY", 0);
			int lastRewardDay = EncryptedPlayerPrefs.GetInt("DR_LastRewardDay", 0);

			// The same day as the stored one shows no popup. The next day, including 365 or 366
			// followed by 1, continues the streak, so stored reward day 4 becomes day 5; any other
			// gap restarts at day 1.
			if ( todayDayOfYear == lastDOY ) {
			} else if ( todayDayOfYear - lastDOY == 1 || ( todayDayOfYear == 1 && (lastDOY == 365 || lastDOY == 366) ) ) {
				ShowDailyRewardScreen( lastRewardDay + 1 );
				EncryptedPlayerPrefs.SetInt("DR_LastDOY", todayDayOfYear);
				EncryptedPlayerPrefs.SetInt("DR_LastRewardDay", lastRewardDay + 1);
            } else {
				ShowDailyRewardScreen( 1 );
				EncryptedPlayerPrefs.SetInt("DR_LastDOY", todayDayOfYear);
				EncryptedPlayerPrefs.SetInt("DR_LastRewardDay", 1);
			}

			SingletonBehaviour<InventoryController>.instance.DailyRewardShow = false;
		}
	}

	private void ShowDailyRewardScreen( int day ) {
		dailyRewardPopup.SetActive(true);
		// The labels show the current day and the next three, each with its own amounts.
		int secondDay = day + 1;
		int thirdDay = day + 2;
		int fourthDay = day + 3;

		dayTexts[0].text = LocalizationManager.Instance.GetText("DAY") + " " + day;
		dayTexts[0].font = LocalizationManager.Instance.GetFont();
		dayTexts[1].text = LocalizationManager.Instance.GetText("DAY") + " " + secondDay;
		dayTexts[1].font = LocalizationManager.Instance.GetFont();
		dayTexts[2].text = LocalizationManager.Instance.GetText("DAY") + " " + thirdDay;
		dayTexts[2].font = LocalizationManager.Instance.GetFont();
		dayTexts[3].text = LocalizationManager.Instance.GetText("DAY") + " " + fourthDay;
		dayTexts[3].font = LocalizationManager.Instance.GetFont();

		coinReward = GetRewardCoinCount(day);
		diamondReward = GetRewardDiamondCount(day);

		coinRewardTexts[0].text = coinReward + "";
		coinRewardTexts[0].font = LocalizationManager.Instance.GetFont();
		coinRewardTexts[1].text = GetRewardCoinCount(day + 1) + "";
		coinRewardTexts[1].font = LocalizationManager.Instance.GetFont();
		coinRewardTexts[2].text = GetRewardCoinCount(day + 2) + "";
		coinRewardTexts[2].font = LocalizationManager.Instance.GetFont();
		coinRewardTexts[3].text = GetRewardCoinCount(day + 3) + "";
		coinRewardTexts[3].font = LocalizationManager.Instance.GetFont();

		diamondRewardTexts[0].text = diamondReward + "";
		diamondRewardTexts[0].font = LocalizationManager.Instance.GetFont();
		diamondRewardTexts[1].text = GetRewardDiamondCount(day + 1) + "";
		diamondRewardTexts[1].font = LocalizationManager.Instance.GetFont();
		diamondRewardTexts[2].text = GetRewardDiamondCount(day + 2) + "";
		diamondRewardTexts[2].font = LocalizationManager.Instance.GetFont();
		diamondRewardTexts[3].text = GetRewardDiamondCount(day + 3) + "";
		diamondRewardTexts[3].font = LocalizationManager.Instance.GetFont();
	}

	/// <summary>
	/// Coins grow by 1000 a day up to 14000 on day 14 and stay at 15000 from day 15; for example,
	/// day 3 pays 3000.
	/// </summary>
	private int GetRewardCoinCount( int day ) {
		if ( day < 15 ) {
			return 1000 * day;
        } else {
			return 15000;
		}
	}

	/// <summary>
	/// Diamonds are the day plus one, up to 8 on day 7, and stay at 8 afterwards; for example, day
	/// 3 pays 4.
	/// </summary>
	private int GetRewardDiamondCount( int day ) {
		if ( day < 8 ) {
			return day + 1;
        } else {
			return 8;
		}
	}

	public void ButtonGiveDailyReward() {
		// The flag is private and is set only here, so repeated taps don't pay twice and
		// collecting works once per lifetime of this component.
		if ( !collectButtonPressed ) {
			collectButtonPressed = true;
			StartCoroutine( _ButtonGiveDailyReward() );
		}
	}

	/// <summary>
	/// Timeline: a 0.5 s pause, then the icons fly for 0.7 s, the totals are added as they land,
	/// and the popup closes 0.8 s later, about 2 s in all.
	/// </summary>
	IEnumerator _ButtonGiveDailyReward() {
		yield return new WaitForSeconds(0.5f);
		StartCoroutine(_CoinAddAnim());
		StartCoroutine(_DiamondAddAnim());
		yield return new WaitForSeconds(0.7f);
		CoinAdd(coinReward);
		DiamondAdd(diamondReward);
		yield return new WaitForSeconds(0.8f);
		dailyRewardPopup.SetActive( false );
	}

	/// <summary>
	/// Reads the stored total, adds n, then shows and saves it, so the label matches the saved
	/// value.
	/// </summary>
	private void CoinAdd( int n ) {
		int coinCount = EncryptedPlayerPrefs.GetInt("CoinCount", 0);
		coinCount += n;
		coinText.text = "" + coinCount;
		EncryptedPlayerPrefs.SetInt("CoinCount", coinCount);
	}

	public void DiamondAdd( int n) {
		int diamondCount = EncryptedPlayerPrefs.GetInt("DiamondCount", 0);
		diamondCount += n;
		diamondsText.text = "" + diamondCount;
		EncryptedPlayerPrefs.SetInt("DiamondCount", diamondCount);
	}

	IEnumerator _CoinAddAnim() {

		SingletonBehaviour<SoundController>.instance.PlayMapCollectCoin(0);
		// The icon is spawned under the object tagged Canvas and moved to startPlace's world
		// position. It is then tweened to coinPlace at z 0 while fading to alpha 0.2, and
		// destroyed when the 0.7 s tween ends.
		GameObject newCoin = Instantiate( coinPrefab, GameObject.FindGameObjectWithTag("Canvas").transform, false);
		newCoin.transform.position = startPlace.position;
		float COIN_ANIM_TIME = 0.7f;
		Vector3 pos = coinPlace.position;
		LeanTween.move(newCoin, new Vector3( pos.x, pos.y, 0), COIN_ANIM_TIME).setEaseInBack();
		LeanTween.alpha(newCoin.GetComponent<RectTransform>(), 0.2f, COIN_ANIM_TIME).setEaseInBack();
		yield return new WaitForSeconds( COIN_ANIM_TIME );
		Destroy(newCoin);
	}

	IEnumerator _DiamondAddAnim() {

		SingletonBehaviour<SoundController>.instance.PlayMapCollectCoin(0);
		// Same flight as the coin icon, but toward diamondPlace.
		GameObject newDiamond = Instantiate( diamondPrefab, GameObject.FindGameObjectWithTag("Canvas").transform, false);
		newDiamond.transform.position = startPlace.position;
		float DIAMOND_ANIM_TIME = 0.7f;
		Vector3 pos = diamondPlace.position;
		LeanTween.move(newDiamond, new Vector3(pos.x, pos.y, 0), DIAMOND_ANIM_TIME).setEaseInBack();
		LeanTween.alpha(newDiamond.GetComponent<RectTransform>(), 0.2f, DIAMOND_ANIM_TIME).setEaseInBack();
		yield return new WaitForSeconds( DIAMOND_ANIM_TIME );
		Destroy(newDiamond);
	}
}
