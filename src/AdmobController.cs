using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// AdMob banner and interstitial ads, kept across scenes.
/// </summary>
public class AdmobController : SingletonBehaviour<AdmobController>
{
    void Start()
    {
        DontDestroyOnLoad(gameObject);
    }

    public void BannerShow()
    {
        AdNetwork.ShowBanner();
    }

    public void BannerHide()
    {
        AdNetwork.HideBanner();
    }

    /// <summary>
    /// Returns true when an interstitial was shown. With isStartSingle the single game is started
    /// once the ad closes, as IUMainMenu.ButtonSingleGame then loads no scene itself.
    /// </summary>
    public bool InterstitialShow(bool isRestart, bool isStartSingle = false)
    {
        return AdNetwork.ShowInterstitial(() =>
        {
            if (isStartSingle)
            {
                StartSingleGame();
            }
        });
    }

    // What IUMainMenu.ButtonSingleGame does when no ad is shown.
    private void StartSingleGame()
    {
        InventoryController.instance.CampaignMode = false;
        if (EncryptedPlayerPrefs.GetInt("TutorialFinished", 0) == 0)
        {
            SceneManager.LoadScene("Tutorial");
        }
        else
        {
            SceneManager.LoadScene("SingleMain");
        }
    }
}
