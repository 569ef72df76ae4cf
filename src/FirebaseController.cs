using System.Collections.Generic;
using Firebase.RemoteConfig;
using UnityEngine;

/// <summary>
/// Values of the remote config, kept across scenes. The defaults given here hold until a fetched
/// value replaces them: ads on, the rate prompt after 3 minutes of play.
/// </summary>
public class FirebaseController : SingletonBehaviour<FirebaseController>
{
    // Set when the object is enabled, before any scene's Start asks for a value.
    void OnEnable()
    {
        DontDestroyOnLoad(gameObject);
        FirebaseRemoteConfig.SetDefaults(new Dictionary<string, object>
        {
            { "banner_ad", true },
            { "mainmenu_interstitial", true },
            { "rate_screen_show_time", 3 },
        });
    }

    public bool GetBannerAdValue()
    {
        return FirebaseRemoteConfig.GetValue("banner_ad").BooleanValue;
    }

    public bool GetMainmenuInsterstitialValue()
    {
        return FirebaseRemoteConfig.GetValue("mainmenu_interstitial").BooleanValue;
    }

    // Minutes of play before the rate prompt may show; 0 or less turns it off.
    public int GetRateScreenShowTime()
    {
        return (int)FirebaseRemoteConfig.GetValue("rate_screen_show_time").LongValue;
    }

    // The caller gives the default: the key has none here.
    public int GetLocalNotifAfterDaysValue(int defaultValue)
    {
        ConfigValue value = FirebaseRemoteConfig.GetValue("local_notif_after_days");
        return value.StringValue.Length == 0 ? defaultValue : (int)value.LongValue;
    }
}
