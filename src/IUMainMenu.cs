/*
 * Drives the main menu scene. Start fills the coin and diamond labels and the sound button sprites
 * from encrypted prefs, shows the equipped bow, helmet and armor sprites, decides whether to open
 * the rating popup, and reports multiplayer kill, death and ratio scores to leaderboards. The
 * public Button methods are UI callbacks: they load other scenes through LoadSceneWithButtonSound,
 * toggle the IAP and settings panels, flip the sound flags, or run the rating popup. The rating
 * popup's state is kept in the ShowRatePanel pref, where -1 stops all further prompts and 0 to 3
 * counts earlier prompts.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using MyExtensions;
using DG.Tweening;
using CodeStage.AntiCheat.ObscuredTypes;
using Firebase.RemoteConfig;

public class IUMainMenu : SingletonBehaviour<IUMainMenu>
{

	[SerializeField] GameObject ratePanel;
	[SerializeField] Sprite ratePopupStarEmpty, ratePopupStarFull;
	[SerializeField] GameObject iAPPanel;
	[SerializeField] GameObject settingsPanel;

	[SerializeField] Text coinsText;
	[SerializeField] Text diamondsText;

	[SerializeField] Image musicButtonImage;
	[SerializeField] Image sfxButtonImage;
	[SerializeField] Dropdown languageDropDown;
	[SerializeField] Sprite soundOn;
	[SerializeField] Sprite soundOff;

	[SerializeField] SpriteRenderer sadakSR;
	[SerializeField] Sprite[] sadakSprites;
	[SerializeField] SpriteRenderer helmetSR;
	[SerializeField] Sprite[] helmetSprites;
	[SerializeField] SpriteRenderer armorSR;
	[SerializeField] Sprite[] armorSprites;

	/// <summary>
	/// Star count picked in the rating popup, where 0 means no star has been tapped yet.
	/// ButtonRatePopupRateUs reads it.
	/// </summary>
	int rateStarNo;
	public GameObject RatePanel{
		get{ return ratePanel; }
	}

	public GameObject IAPPanel{
		get{ return iAPPanel; }
	}

	public GameObject SettingsPanel{
		get{ return settingsPanel; }
	}
	void Start()
    {
		Screen.sleepTimeout = SleepTimeout.NeverSleep;// this will never let the screen to go into sleep mode

		int coin = EncryptedPlayerPrefs.GetInt("CoinCount", 0);
		coinsText.text = "" + coin;

		int diam = EncryptedPlayerPrefs.GetInt("DiamondCount", 0);
		diamondsText.text = "" + diam;

		// The button keeps the sprite set in the scene when the flag is 1. Only a stored 0
		// switches it to soundOff.
		int MusicOn = EncryptedPlayerPrefs.GetInt("MusicOn", 1);
		if (MusicOn == 0)
		{
			musicButtonImage.sprite = soundOff;
		}
		int SFXOn = EncryptedPlayerPrefs.GetInt("SFXOn", 1);
		if (SFXOn == 0)
		{
			sfxButtonImage.sprite = soundOff;
		}
		GetCurrentItems();

		RateCheck();


		ObscuredInt kills = EncryptedPlayerPrefs.GetInt("MultiTotalKills", 0);
		ObscuredInt deaths = EncryptedPlayerPrefs.GetInt("MultiTotalDeaths", 0);
		GPGSController.instance.ReportScore2MultiKillLeaderboard(kills);
		GPGSController.instance.ReportScore2MultiDeathLeaderboard(deaths);
		// Max(1, deaths) avoids dividing by zero: 7 kills and 0 deaths report 7. 10 kills and 3
		// deaths give 3.33, which rounds to 3.
		ObscuredInt ratio = Mathf.RoundToInt((float)kills / Mathf.Max(1, (int)deaths));
		GPGSController.instance.ReportScore2MultiKDLeaderboard(ratio);
	}

	void Update()
	{
		// Back closes the first open panel, checked in the order IAP, settings, rate. With none
		// open, it sends the Android activity to the background through JNI instead of quitting.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (iAPPanel.activeSelf)
			{
				ButtonIAPDone();
			}
			else if (settingsPanel.activeSelf)
			{
				ButtonSettingsDone();
			}
			else if (ratePanel.activeSelf)
			{
				ButtonRatePopupLater();
			}
			else
			{
				AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
				AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
				activity.Call<bool>("moveTaskToBack", true);
			}
		}
	}

	/// <summary>
	/// Hides the popup, then shows it at most once per call. UserDays counts distinct days of use:
	/// it goes up only when today's day-of-year differs from the stored one. Prompts need
	/// ShowRatePanel to be other than -1, and the prompt count is capped at three.
	/// </summary>
	void RateCheck()
	{
		ratePanel.SetActive(false);
		System.DateTime now = System.DateTime.Now;
		if (now == System.DateTime.MinValue)
		{

		}
		else
		{
			int currentDay = now.DayOfYear;
			int userDays = EncryptedPlayerPrefs.GetInt("UserDays", 0);
			int lastPromptUserDays = EncryptedPlayerPrefs.GetInt("LastPromptUserDays", 0);


			int lastDay = EncryptedPlayerPrefs.GetInt("Rate_LastDOY", 0);

			if (currentDay == lastDay)
			{

			}
			else
			{
				EncryptedPlayerPrefs.SetInt("Rate_LastDOY", currentDay);
				userDays++;
				EncryptedPlayerPrefs.SetInt("UserDays", userDays);
			}
			int gameRunCount = EncryptedPlayerPrefs.GetInt("GameRunCount", 0);
			int rateCount = EncryptedPlayerPrefs.GetInt("ShowRatePanel", 0);
			int secondsPlayed = EncryptedPlayerPrefs.GetInt("HoursPlayed", 0);
			if (rateCount != -1)
			{

				// The remote value is in minutes, and it is compared with the stored HoursPlayed
				// value as seconds. Example: a remote value of 5 gives 300. A stored value of 300
				// or more, with no earlier prompt, opens the popup. A non-positive remote value
				// skips this branch.
				int rateScreenShowTime = FirebaseController.instance.GetRateScreenShowTime() * 60;
				if (rateScreenShowTime > 0 && secondsPlayed >= rateScreenShowTime)
				{
					if (rateCount == 0 || (rateCount < 3 && userDays - lastPromptUserDays > 2))
					{
						ratePanel.SetActive(true);
						EncryptedPlayerPrefs.SetInt("LastPromptUserDays", userDays);
						rateCount++;
						EncryptedPlayerPrefs.SetInt("ShowRatePanel", rateCount);
						// Returns so the fallback rule below cannot count the same prompt a second
						// time.
						return;
					}
				}

				// Fallback rule: more than two user-days since the last prompt, plus either more
				// than 9 runs or a stored time over 540.
				if (userDays - lastPromptUserDays > 2 && (gameRunCount > 9
					|| secondsPlayed > 540))
				{
					if (rateCount < 3)
					{
						ratePanel.SetActive(true);
						EncryptedPlayerPrefs.SetInt("LastPromptUserDays", userDays);
						rateCount++;
						EncryptedPlayerPrefs.SetInt("ShowRatePanel", rateCount);
					}
				}
			}
		}
	}

	/// <summary>
	/// The enum values returned by InventoryController are used as array indices. Each sprite array
	/// needs an entry for every value.
	/// </summary>
	void GetCurrentItems()
	{
		ObscuredInt currentIndex = (int)InventoryController.instance.CurrentBow;
		sadakSR.sprite = sadakSprites[currentIndex];
		currentIndex = (int)InventoryController.instance.CurrentHelmet;
		helmetSR.sprite = helmetSprites[currentIndex];
		currentIndex = (int)InventoryController.instance.CurrentArmor;
		armorSR.sprite = armorSprites[currentIndex];
	}
	bool ShowInterstitialAdWithButtonClick(bool isStartSingle)
	{
		Debug.LogError("----" + (AdmobController.instance == null ? "ADMOB_NULLLLLLLLLL" : "NOT NULLLLLLLLLLLLL"));

		// The && chain short-circuits. InterstitialShow runs only when the remote flag is true and
		// the ShowAd pref is 1. The method returns true only if the ad call reports true.
		return FirebaseController.instance.GetMainmenuInsterstitialValue()
			&& EncryptedPlayerPrefs.GetInt("ShowAd", 0) == 1 && AdmobController.instance.InterstitialShow(false
			, isStartSingle);
	}

	#region Button Click Functions

	public void ButtonSingleGame()
	{
		// When the ad reports it was shown, no scene is loaded from here.
		if (ShowInterstitialAdWithButtonClick(true))
		{ return; }
		Debug.LogError("-----single game");
		InventoryController.instance.CampaignMode = false;
		if (EncryptedPlayerPrefs.GetInt("TutorialFinished", 0) == 0)
		{
			// Players who have not finished the tutorial are sent to the Tutorial scene first.
			LoadSceneWithButtonSound("Tutorial");
			Debug.LogError("-----single game tut");
		}
		else
		{
			LoadSceneWithButtonSound("SingleMain");
			Debug.LogError("-----single game single main");
		}
	}

	public void ButtonTraining()
	{
		LoadSceneWithButtonSound("Training");
	}
	public void ButtonMultiGame()
	{
		// The result is ignored here, so the Lobby scene loads whether or not an ad was shown.
		ShowInterstitialAdWithButtonClick(false);
		LoadSceneWithButtonSound("Lobby");
	}

	public void ButtonCampaign()
	{
		ShowInterstitialAdWithButtonClick(false);
		LoadSceneWithButtonSound("CampaignIsland");
	}

	public void ButtonShop()
	{
		InventoryController.instance.ShopReturnCategory = 0;
		LoadSceneWithButtonSound("Shop");
	}

	public void ButtonInventory()
	{
		LoadSceneWithButtonSound("Profile");
	}

	public void ButtonLeaderboard()
	{
		GPGSController.instance.ShowLeaderboard();
	}

	void LoadSceneWithButtonSound(string sceneName)
	{
		SoundController.instance.PlayButtonClickSound(0);
		// The click sound is started before the scene is replaced.
		SceneManager.LoadScene(sceneName);
	}

	public void ButtonIAP()
	{
		SoundController.instance.PlayButtonClickSound(0);
		iAPPanel.SetActive(true);
	}

	public void ButtonIAPDone()
	{
		SoundController.instance.PlayButtonClickSound(0);
		iAPPanel.SetActive(false);
	}

	public void ButtonSettings()
	{
		SoundController.instance.PlayButtonClickSound(0);
		settingsPanel.SetActive(true);
		// Selects the stored language index in the dropdown. Option 1's label, and the caption
		// when option 1 is selected, are then rewritten through ArabicFixer for display.
		int currentLanguageID = EncryptedPlayerPrefs.GetInt("CurrentLanguageID", 0);
		languageDropDown.value = currentLanguageID;
		var dropDown = languageDropDown.GetComponent<Dropdown>();
		var list = dropDown.options;
		list[1].text = ArabicSupport.ArabicFixer.Fix("عربى", true, true);
		if (languageDropDown.value == 1)
		{
			languageDropDown.captionText.text = ArabicSupport.ArabicFixer.Fix("عربى", true, true);
		}

	}

	public void ButtonSettingsDone()
	{
		SoundController.instance.PlayButtonClickSound(0);
		settingsPanel.SetActive(false);
	}

	public void MusicButtonPressed()
	{
		int musicOn = EncryptedPlayerPrefs.GetInt("MusicOn", 1);
		if (musicOn == 0)
		{
			EncryptedPlayerPrefs.SetInt("MusicOn", 1);
			musicButtonImage.sprite = soundOn;
			// Only music changes audio here. The SFX toggle below just stores its flag and swaps
			// the sprite.
			BGMusicController.instance.VolumeOn();
		}
		else
		{
			EncryptedPlayerPrefs.SetInt("MusicOn", 0);
			musicButtonImage.sprite = soundOff;
			BGMusicController.instance.VolumeOff();
		}
	}

	public void SFXButtonPressed()
	{
		int sfxOn = EncryptedPlayerPrefs.GetInt("SFXOn", 1);
		if (sfxOn == 0)
		{
			EncryptedPlayerPrefs.SetInt("SFXOn", 1);
			sfxButtonImage.sprite = soundOn;
		}
		else
		{
			EncryptedPlayerPrefs.SetInt("SFXOn", 0);
			sfxButtonImage.sprite = soundOff;
		}
	}

	public void OnLanguageDropdownValueChange()
	{
		// Changes the language, then has every LocalizationUIText in the scene reload its string.
		LocalizationManager.Instance.SetCurrentLanguage(languageDropDown.value);
		var allLocalizatedText = FindObjectsOfType<LocalizationUIText>();
		foreach (var singleText in allLocalizatedText)
		{
			singleText.ResetLanguage();
		}
	}

	public void ButtonRate12345stars(int star)
	{
		// Looks up the children named ButtonStar1 to ButtonStar5 by name. With star 3, stars 1 to
		// 3 are filled and stars 4 and 5 are empty.
		for (int i = 1; i <= 5; i++)
		{
			if (i <= star)
				ratePanel.transform.Find("ButtonStar" + i).GetComponent<Image>().sprite = ratePopupStarFull;
			else
				ratePanel.transform.Find("ButtonStar" + i).GetComponent<Image>().sprite = ratePopupStarEmpty;
		}
		rateStarNo = star;
	}

	public void ButtonRatePopupRateUs()
	{
		// Five stars open the store page and 1 to 4 stars open a feedback mail. Either way, -1
		// stops future prompts. With no star picked, the panel just closes and the count stays as
		// it is.
		if (rateStarNo > 4)
		{
			EncryptedPlayerPrefs.SetInt("ShowRatePanel", -1);
			Application.OpenURL("market://details?id=com.example.archerygame");
		}
		else if (rateStarNo > 0 && rateStarNo < 5)
		{
			EncryptedPlayerPrefs.SetInt("ShowRatePanel", -1);
			SendMail.OpenMailApp();
		}
		ratePanel.SetActive(false);
	}

	public void ButtonRatePopupLater()
	{
		int rateCount = EncryptedPlayerPrefs.GetInt("ShowRatePanel", 0);
		// This adds to the increment RateCheck made when it showed the popup, so a "later" answer
		// uses up the three-prompt limit faster.
		EncryptedPlayerPrefs.SetInt("ShowRatePanel", rateCount + 1);
		ratePanel.SetActive(false);
	}

	public void ButtonRatePopupNo()
	{
		ratePanel.SetActive(false);
		EncryptedPlayerPrefs.SetInt("ShowRatePanel", -1);
	}
	#endregion Button Click Functions
}
