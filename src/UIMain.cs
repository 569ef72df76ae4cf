/*
 * Drives the in-game HUD and its popups for single-player and campaign play. Start lays out the
 * item slots and the banner, Update maps the Escape key onto the topmost open panel, and the
 * public Button methods act as UI button handlers. Pausing relies on the global Time.timeScale:
 * the pause screen and the campaign prompts set it to 0, and their close paths and OnDestroy set
 * it back to 1. The IAP panel pauses through GameManager's IsGamePaused flag instead. Progress is
 * kept in EncryptedPlayerPrefs keys such as StateReturn, StateCampaignLevel and DiamondCount, and
 * campaign exits load one of two map scenes chosen by island number.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UIMain : SingletonBehaviour<UIMain>
{
    [SerializeField] private GameObject iAPPanel;
    [SerializeField] private GameObject diamonds4CoinsPopup;
    [SerializeField] private GameObject pauseScreen;
    [SerializeField] private GameObject homePressedScreen;
    [SerializeField] private GameObject campBack2MapScreen, campFigtAgainProgressLostScreen;
    [SerializeField] private GameObject checkInternetPopup;
    [SerializeField] private Image[] itemImages;
    [SerializeField] private Sprite[] itemSprites;

    /// <summary>
    /// Holds the diamond price of the current continue offer. Diamonds4CoinsPopupShow computes it
    /// and ButtonDiamond4CoinsPopupYes charges it, so the popup must be shown before Yes is
    /// pressed.
    /// </summary>
    private int diamond4CoinDcnt;

    public GameObject IAPPanel { get { return iAPPanel; } }
    public GameObject PauseScreen { get { return pauseScreen; } }
    public GameObject CampBack2MapScreen { get { return campBack2MapScreen; } }
    public GameObject CampFigtAgainProgressLostScreen { get { return campFigtAgainProgressLostScreen; } }

    void Start()
    {
        //if first start of the game
        if (EncryptedPlayerPrefs.GetInt("FirstStart", 1) == 1)
        {
            EncryptedPlayerPrefs.SetInt("FirstStart", 0);
        }

        // The banner needs both the stored ShowAd flag and the Firebase banner value. The same
        // pair of checks guards every BannerShow call in this class.
        if (EncryptedPlayerPrefs.GetInt("ShowAd", 0) == 1 && SingletonBehaviour<FirebaseController>.instance.GetBannerAdValue())
        {
            SingletonBehaviour<AdmobController>.instance.BannerShow();
        }

        List<ItemType> currentItems = SingletonBehaviour<InventoryController>.instance.CurrentItems;
        int activeItemsCount = EncryptedPlayerPrefs.GetInt("ActiveItemsCount", 1);
        // Each slot gets one of three treatments: it shows the held item's sprite, it stays
        // visible but empty if it falls under the stored active-slot count, or it is hidden.
        // Example: 2 held items, ActiveItemsCount 3 and 4 images give sprites in slots 0 and 1, an
        // empty visible slot 2 and a hidden slot 3. Filled slots keep whatever active state they
        // had in the scene.
        for (int i = 0; i < itemImages.Length; i++)
        {
            if (i < currentItems.Count)
            {
                int itemType = (int)currentItems[i];
                // The ItemType value is used directly as an index, so itemSprites must hold a
                // sprite for every item type, in enum order.
                itemImages[i].sprite = itemSprites[itemType];
            }
            else if (i < activeItemsCount)
            {
                itemImages[i].gameObject.SetActive(true);
            }
            else
            {
                itemImages[i].gameObject.SetActive(false);
            }
        }
    }

    void Update()
    {
        // Escape closes the first open layer in this order: pause screen, IAP panel, diamonds
        // popup. With none of these open it leaves the level, through the campaign prompt flow in
        // campaign mode and otherwise by saving and loading MainMenu.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (pauseScreen.activeSelf)
            {
                ButtonPause();
            }
            else if (iAPPanel.activeSelf)
            {
                ButtonIAPDone();
            }
            else if (diamonds4CoinsPopup.activeSelf)
            {
                ButtonDiamonds4CoinsPopupCross();
            }
            else if (SingletonBehaviour<InventoryController>.instance.CampaignMode)
            {
                CampaignSaveStateAndGo2Map();
            }
            else
            {
                SaveState();
                //go to main menu
                SceneManager.LoadScene("MainMenu");
            }
        }
    }

    private void SaveState()
    {
        // StateReturn records whether a mid-game snapshot exists. It is set to 1 together with
        // GameManager's saved state while the game is still running, and to 0 once the game is
        // over.
        if (!SingletonBehaviour<GameManager>.instance.IsGameOver)
        {
            EncryptedPlayerPrefs.SetInt("StateReturn", 1);
            SingletonBehaviour<GameManager>.instance.SaveState();
        }
        else
        {
            EncryptedPlayerPrefs.SetInt("StateReturn", 0);
        }
    }

    private void CampaignSaveStateAndGo2Map()
    {
        // CampaignUnlockedLevel defaults to 1. A level counts as the highest unlocked one when
        // CampaignLevel equals this value.
        int lastSuccessLevel = EncryptedPlayerPrefs.GetInt("CampaignUnlockedLevel", 1);
        int currentLevel = SingletonBehaviour<InventoryController>.instance.CampaignLevel;

        if (SingletonBehaviour<GameManager>.instance.IsGameOver == false)
        {
            // While the game is running, this only freezes time and opens a prompt; the scene
            // change happens in that prompt's Yes handler. On the highest unlocked level the
            // prompt's Yes saves through ButtonCampBack2MapYes, while the progress-lost prompt
            // leaves without saving.
            if (currentLevel == lastSuccessLevel) //if on higest unlocked level
            {
                Time.timeScale = 0;
                campBack2MapScreen.SetActive(true);
            }
            else //if in the middle of campaign map
            {
                Time.timeScale = 0;
                campFigtAgainProgressLostScreen.SetActive(true);
            }
        }
        else
        {
            if (currentLevel == lastSuccessLevel)//if on higest unlocked level
            {
                // After game over on the highest unlocked level, -1 replaces any stored campaign
                // level number before ButtonHome leaves the scene.
                EncryptedPlayerPrefs.SetInt("StateCampaignLevel", -1);
                ButtonHome();
            }
            else
            {
                ButtonHome();
            }
        }
    }

    //it is called when the level passes from successful level to unsuccessfull (during continue screens)
    public void DiscardCampaignState()
    {
        int lastSuccessLevel = EncryptedPlayerPrefs.GetInt("CampaignUnlockedLevel", 1);
        int currentLevel = SingletonBehaviour<InventoryController>.instance.CampaignLevel;

        if (SingletonBehaviour<GameManager>.instance.IsGameOver)
        {
            // This only acts after game over on the highest unlocked level. In every other case
            // the stored StateCampaignLevel is left untouched.
            if (currentLevel == lastSuccessLevel)//if on higest unlocked level
            {
                //discard the state
                EncryptedPlayerPrefs.SetInt("StateCampaignLevel", -1);
            }
        }
    }

    public void ButtonRestart()
    {
        //sound
        SingletonBehaviour<SoundController>.instance.PlayButtonClickSound();

        if (EncryptedPlayerPrefs.GetInt("ShowAd", 0) == 1)
        {
            SingletonBehaviour<AdmobController>.instance.InterstitialShow(true);
            SceneManager.LoadScene("SingleMain");
        }
        else
        {
            SceneManager.LoadScene("SingleMain");
        }
    }

    public void ButtonHome()
    {
        //sound
        SingletonBehaviour<SoundController>.instance.PlayButtonClickSound();

        if (EncryptedPlayerPrefs.GetInt("ShowAd", 0) == 1)
        {
            SingletonBehaviour<AdmobController>.instance.InterstitialShow(false);
        }

        //go to main menu
        if (!SingletonBehaviour<InventoryController>.instance.CampaignMode)
        {
            SceneManager.LoadScene("MainMenu");
        }
        else//if campaign
        {
            //if island no is : 0, back to campaign map A
            if (SingletonBehaviour<InventoryController>.instance.CampaignIslandNo == 0)
            {
                // Island 0 loads CampaignMapA and island 1 loads CampaignMap. Any other island
                // number loads no scene.
                SceneManager.LoadScene("CampaignMapA");
            }
            //if island no is : 1, back to campaign map B
            else if (SingletonBehaviour<InventoryController>.instance.CampaignIslandNo == 1)
            {
                SceneManager.LoadScene("CampaignMap");
            }
        }
    }

    IEnumerator _Wait4UnityAd()
    {
        Debug.LogError("-------wait4unityad");
        for (int i = 0; i < 10; i++)
        {
            if (GalriTraUtils.THIS.isVideoLoaded)
            {
                break;
            }

            Debug.Log("Unity ad not readyyyyy");
            yield return new WaitForSeconds(0.2f);
        }
        SingletonBehaviour<IronSourceController>.instance.ShowRewardedVideo(RewardedResult.Continue);
    }

    public void ButtonPause()
    {
        //sound
        SingletonBehaviour<SoundController>.instance.PlayButtonClickSound();

        // Time.timeScale decides the direction. A value of 0 means paused, so the press resumes
        // and may restore the banner; any other value pauses.
        if (Time.timeScale == 0)
        {
            pauseScreen.SetActive(false);
            Time.timeScale = 1;
            if (EncryptedPlayerPrefs.GetInt("ShowAd", 0) == 1 && SingletonBehaviour<FirebaseController>.instance.GetBannerAdValue())
            {
                SingletonBehaviour<AdmobController>.instance.BannerShow();
            }
        }
        else
        {
            pauseScreen.SetActive(true);
            Time.timeScale = 0;
        }
    }

    public void ButtonPauseScreenHome()
    {
        //sound
        SingletonBehaviour<SoundController>.instance.PlayButtonClickSound();

        if (!SingletonBehaviour<InventoryController>.instance.CampaignMode)
        {
            // Outside campaign mode this saves and loads MainMenu at once. In campaign mode it
            // goes through CampaignSaveStateAndGo2Map, which may open a prompt on top of the pause
            // screen while time stays frozen.
            SaveState();
            //go to main menu
            SceneManager.LoadScene("MainMenu");
        }
        else//if campaign
        {
            CampaignSaveStateAndGo2Map();
        }
    }

    public void ButtonPauseScreenRestart()
    {
        // This only opens the confirmation screen. The restart itself happens in its Yes handler,
        // ButtonHomePressedScreenYes.
        homePressedScreen.SetActive(true);
    }

    public void ButtonPauseScreenResume()
    {
        //sound
        SingletonBehaviour<SoundController>.instance.PlayButtonClickSound();

        pauseScreen.SetActive(false);
        Time.timeScale = 1;
        if (EncryptedPlayerPrefs.GetInt("ShowAd", 0) == 1 && SingletonBehaviour<FirebaseController>.instance.GetBannerAdValue())
        {
            SingletonBehaviour<AdmobController>.instance.BannerShow();
        }
    }

    public void ButtonHomePressedScreenYes()
    {
        ButtonRestart();
    }

    public void ButtonHomePressedScreenNo()
    {
        //sound
        SingletonBehaviour<SoundController>.instance.PlayButtonClickSound();

        homePressedScreen.SetActive(false);
    }

    public void ButtonCampBack2MapYes()
    {
        // Stores the current level number as StateCampaignLevel alongside GameManager's campaign
        // snapshot. CampaignSaveStateAndGo2Map and DiscardCampaignState set it to -1 after a game
        // over.
        EncryptedPlayerPrefs.SetInt("StateCampaignLevel", SingletonBehaviour<InventoryController>.instance.CampaignLevel);
        SingletonBehaviour<GameManager>.instance.SaveStateCampaign();
        //sound
        SingletonBehaviour<SoundController>.instance.PlayButtonClickSound();
        Back2CampaignMap();
    }

    public void ButtonCampBack2MapNo()
    {
        campBack2MapScreen.SetActive(false);
        // As with the progress-lost prompt, time stays frozen under a pause screen still showing.
        if (!pauseScreen.activeSelf)
        {
            Time.timeScale = 1;
        }
    }

    public void ButtonCampFightAgainProgressLostYes()
    {
        //sound
        SingletonBehaviour<SoundController>.instance.PlayButtonClickSound();
        // Leaves for the map without storing StateCampaignLevel or saving campaign state, unlike
        // ButtonCampBack2MapYes.
        Back2CampaignMap();
    }

    public void ButtonCampFightAgainProgressLostNo()
    {
        campFigtAgainProgressLostScreen.SetActive(false);

        if (!pauseScreen.activeSelf)
        {
            Time.timeScale = 1;
        }
    }

    public void ButtonContinueScreenVideoAd()
    {
        Debug.LogError("----nhan 1");
        // With a video loaded, the game continues directly through ContinueGame(true). Otherwise
        // the internet popup shows for 1.5 seconds and nothing follows it.
        if (GalriTraUtils.THIS.isVideoLoaded)
        {
            SingletonBehaviour<GameManager>.instance.ContinueGame(true);
        }
        else StartCoroutine(_CheckInternetPopupShow(false));
    }

    IEnumerator _CheckInternetPopupShow(bool showGameOverScreen, bool isCampaignVictory = false)
    {
        // Fallback for when no rewarded video is loaded. WaitForSeconds counts scaled time.
        // Afterwards it does what declining the offer would do: the campaign victory case calls
        // the island's LevelPassed, the x2 coins case shows the game-over screen, and without
        // showGameOverScreen nothing follows.
        checkInternetPopup.SetActive(true);
        yield return new WaitForSeconds(1.5f);
        checkInternetPopup.SetActive(false);
        if (showGameOverScreen)
        {
            if (isCampaignVictory)
            {
                //if island A
                if (SingletonBehaviour<InventoryController>.instance.CampaignIslandNo == 0)
                {
                    SingletonBehaviour<CampaignAManager>.instance.LevelPassed();
                }
                //if islan B
                else if (SingletonBehaviour<InventoryController>.instance.CampaignIslandNo == 1)
                {
                    SingletonBehaviour<CampaignManager>.instance.LevelPassed();
                }
            }
            else
                SingletonBehaviour<GameManager>.instance.GameOverScreenShow();
        }
    }

    public void ButtonContinueScreenPayCoin()
    {
        SingletonBehaviour<GameManager>.instance.ContinueGame(false);
    }

    public void ButtonX2CoinsScreenYes()
    {
        Debug.LogError("-------buton2coin");
        if (GalriTraUtils.THIS.isVideoLoaded)
        {
            SingletonBehaviour<IronSourceController>.instance.ShowRewardedVideo(RewardedResult.SingleX2Coins);
        }
        else StartCoroutine(_CheckInternetPopupShow(true));
    }

    public void ButtonX2CoinsScreenNo()
    {
        SingletonBehaviour<GameManager>.instance.GameOverScreenShow();
    }

    public void ButtonCampVictoryX2CoinsScreenYes()
    {
        Debug.LogError("-------buttomcamvictory: " + GalriTraUtils.THIS.isVideoLoaded);
        if (GalriTraUtils.THIS.isVideoLoaded)
        {
            SingletonBehaviour<IronSourceController>.instance.ShowRewardedVideo(RewardedResult.CampaignX2Coins);
        }
        else StartCoroutine(_CheckInternetPopupShow(true, true));
    }

    public void ButtonCampVictoryX2CoinsScreenNo()
    {
        //if island A
        if (SingletonBehaviour<InventoryController>.instance.CampaignIslandNo == 0)
        {
            SingletonBehaviour<CampaignAManager>.instance.LevelPassed();

        }
        //if islan B
        else if (SingletonBehaviour<InventoryController>.instance.CampaignIslandNo == 1)
        {
            SingletonBehaviour<CampaignManager>.instance.LevelPassed();
        }
    }

    public void ButtonIAP()
    {
        //sound
        SingletonBehaviour<SoundController>.instance.PlayButtonClickSound();

        iAPPanel.SetActive(true);
        // The IAP panel pauses through GameManager's IsGamePaused flag and leaves Time.timeScale
        // unchanged.
        SingletonBehaviour<GameManager>.instance.IsGamePaused = true;
        SingletonBehaviour<AdmobController>.instance.BannerHide();
    }

    public void ButtonIAPDone()
    {
        //sound
        SingletonBehaviour<SoundController>.instance.PlayButtonClickSound();

        iAPPanel.SetActive(false);
        SingletonBehaviour<GameManager>.instance.IsGamePaused = false;
        //if is dragon campaign level
        if (SingletonBehaviour<InventoryController>.instance.CampaignMode && SingletonBehaviour<InventoryController>.instance.DragonLevels.Contains(SingletonBehaviour<InventoryController>.instance.CampaignLevel))
        {
            // In a dragon campaign level, closing the panel plays the dragon animation again. The
            // dragon is found as the first object tagged Enemy, which must carry a
            // DragonBehaviour.
            GameObject.FindGameObjectWithTag("Enemy").GetComponent<DragonBehaviour>().PlayDragonAnim();
        }
        if (EncryptedPlayerPrefs.GetInt("ShowAd", 0) == 1 && SingletonBehaviour<FirebaseController>.instance.GetBannerAdValue())
        {
            SingletonBehaviour<AdmobController>.instance.BannerShow();
        }
    }

    public void ButtonVictoryScreenBack2Map()
    {
        //sound
        SingletonBehaviour<SoundController>.instance.PlayButtonClickSound();

        if (EncryptedPlayerPrefs.GetInt("ShowAd", 0) == 1)
        {
            SingletonBehaviour<AdmobController>.instance.InterstitialShow(false);
        }
        Back2CampaignMap();
    }

    public void Back2CampaignMap()
    {
        //if island no is : 0, back to campaign map A
        if (SingletonBehaviour<InventoryController>.instance.CampaignIslandNo == 0)
        {
            SceneManager.LoadScene("CampaignMapA");
        }
        //if island no is : 1, back to campaign map B
        else if (SingletonBehaviour<InventoryController>.instance.CampaignIslandNo == 1)
        {
            SceneManager.LoadScene("CampaignMap");
        }
    }

    public void Diamonds4CoinsPopupShow(int cost)
    {
        //sound
        SingletonBehaviour<SoundController>.instance.PlayButtonClickSound();

        diamonds4CoinsPopup.SetActive(true);
        // The price is one diamond per started 250 coins, rounded up. Cost 600 gives 2.4, so 3
        // diamonds; cost 250 gives exactly 1; cost 0 gives 0. The float cast avoids integer
        // division, which would round 600/250 down to 2.
        diamond4CoinDcnt = Mathf.CeilToInt((float)cost / 250f);
        // The label is found by path, so the popup needs a child named Button that holds a child
        // named Text with a Text component.
        diamonds4CoinsPopup.transform.Find("Button").Find("Text").GetComponent<Text>().text = "" + diamond4CoinDcnt;
    }

    public void ButtonDiamond4CoinsPopupYes()
    {
        // On a shortage nothing is deducted and the popup stays open while the IAP panel opens on
        // top of it. Escape then closes the IAP panel first.
        if (DiamondRemove(diamond4CoinDcnt))
        {
            SingletonBehaviour<SoundController>.instance.PlayBuyItemSound();
            diamonds4CoinsPopup.SetActive(false);
            SingletonBehaviour<GameManager>.instance.ContinueGameAfterDiamondPayment();
        }
        else
        {
            ButtonIAP();
        }
    }

    public void ButtonDiamonds4CoinsPopupCross()
    {
        //sound
        SingletonBehaviour<SoundController>.instance.PlayButtonClickSound();

        diamonds4CoinsPopup.SetActive(false);
        // Declining returns the player to GameManager's continue screen instead of ending the
        // game.
        SingletonBehaviour<GameManager>.instance.ContinueScreen.SetActive(true);
    }


    private bool DiamondRemove(int n)
    {
        int num = EncryptedPlayerPrefs.GetInt("DiamondCount", 0);
        // Charges only when the full amount is available. With 5 diamonds and n = 3, the stored
        // count and the HUD text become 2; with n = 6 nothing changes and false is returned. n = 0
        // always succeeds.
        if (num >= n)
        {
            num -= n;
            EncryptedPlayerPrefs.SetInt("DiamondCount", num);
            SingletonBehaviour<GameManager>.instance.DiamondsText.text = "" + num;
            //sound
            SingletonBehaviour<SoundController>.instance.PlayDiamondSpend();
            return true;
        }
        else
        {
            return false;
        }
    }

    private void OnDestroy()
    {
        // Time.timeScale is global and survives scene loads, so resetting it here keeps the next
        // scene from starting frozen if this one is left while paused or at a prompt.
        Time.timeScale = 1;
        SingletonBehaviour<AdmobController>.instance.BannerHide();
    }
}
