using UnityEngine;

/// <summary>
/// Values of the remote config.
/// </summary>
public class FirebaseController : SingletonBehaviour<FirebaseController>
{
    public bool GetBannerAdValue()
    {
        return false;
    }

    public bool GetMainmenuInsterstitialValue()
    {
        return false;
    }

    // Minutes of play before the rate prompt may show; 0 or less turns it off.
    public int GetRateScreenShowTime()
    {
        return 0;
    }

    public int GetLocalNotifAfterDaysValue(int defaultValue)
    {
        return defaultValue;
    }
}
