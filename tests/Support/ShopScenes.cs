using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>Unity's part for the shop, reward and promo scenes: the objects they hold, their fields set.</summary>
public static class ShopScenes
{
    /// <summary>The controllers the splash keeps across scenes, the time source and promo server set to `server`;
    /// runs until the online time is read, when the server gives one.</summary>
    public static void Controllers(LocalServer server)
    {
        Host.Build(() =>
        {
            var c = new GameObject("Controllers");
            c.AddComponent<InventoryController>();
            c.AddComponent<FirebaseController>();
            c.AddComponent<TimeManager>().Set("timeURL", server.Url + "time");
            c.AddComponent<Purchaser>();
            c.AddComponent<GoWController>();
            c.AddComponent<OwnAdController>().Set("serverURL", server.Url);
            c.AddComponent<LocalizationManager>().Fill();
            new GameObject("Sound").AddComponent<SoundController>().Fill();
        });
        if (server.Has("time")) Await(() => TimeManager.instance.GetOnlineDateTime() != DateTime.MinValue);
    }

    /// <summary>Runs frames until a download the game waits for has come (real time, at most 5 s): the frames
    /// here take no real time, a request to the local server does.</summary>
    public static void Await(Func<bool> done)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        while (!done() && clock.Elapsed.TotalSeconds < 5) { Host.RunFrames(1); System.Threading.Thread.Sleep(5); }
    }

    /// <summary>The main menu's daily reward popup (hidden) and own-ad popup (hidden) under the Canvas.</summary>
    public static void Menu()
    {
        Host.Build(() =>
        {
            var canvas = new GameObject("Canvas") { tag = "Canvas" };
            StartScenes.DailyReward(canvas);
            var adPopup = canvas.Child("OwnAdPopup");
            adPopup.SetActive(false);
            canvas.AddComponent<OwnAdScript>().Set("adImage", adPopup.Child("AdImage").AddComponent<Image>()).Fill();
        });
    }

    /// <summary>A Text under its own badge object (the parent the game shows and hides).</summary>
    public static Text BadgeText(GameObject parent, string badge, string text = "Text")
    {
        return parent.Child(badge).Child(text).AddComponent<Text>();
    }
}
