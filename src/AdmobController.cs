using UnityEngine;

/// <summary>
/// AdMob banner and interstitial ads.
/// </summary>
public class AdmobController : SingletonBehaviour<AdmobController>
{
    public void BannerShow()
    {
    }

    public void BannerHide()
    {
    }

    /// <summary>
    /// Returns true when an interstitial was shown. With isStartSingle the single game is started
    /// once the ad closes, as IUMainMenu.ButtonSingleGame then loads no scene itself.
    /// </summary>
    public bool InterstitialShow(bool isRestart, bool isStartSingle = false)
    {
        return false;
    }
}
