// Plain stand-in for the ad networks (banner, interstitial, rewarded video) behind the game's AdmobController,
// IronSourceController and GalriTraUtils: it shows nothing. Nothing is ready until a test says so; an ad that
// is showing stays open until the test closes it, as a player would.
using System;

public static class AdNetwork
{
    static Action<bool> closing;

    public static bool InterstitialReady;
    public static bool VideoReady;
    public static int AdsShown { get; private set; }
    public static bool Showing { get { return closing != null; } }

    public static void ShowBanner() { }
    public static void HideBanner() { }

    /// <summary>Shows an interstitial if one is ready; onClosed runs when it is closed.</summary>
    public static bool ShowInterstitial(Action onClosed)
    {
        if (!InterstitialReady) return false;
        Show(watched => onClosed?.Invoke());
        return true;
    }

    /// <summary>Shows a rewarded video if one is ready; onClosed tells whether it was watched to the end.</summary>
    public static bool ShowRewardedVideo(Action<bool> onClosed)
    {
        if (!VideoReady) return false;
        Show(onClosed);
        return true;
    }

    static void Show(Action<bool> onClosed)
    {
        AdsShown++;
        closing = onClosed;
    }

    /// <summary>The player closes the ad that is showing, after watching it to the end or not.</summary>
    public static void Close(bool watchedToEnd)
    {
        Action<bool> done = closing;
        closing = null;
        done?.Invoke(watchedToEnd);
    }

    internal static void Reset()
    {
        closing = null;
        InterstitialReady = VideoReady = false;
        AdsShown = 0;
    }
}
