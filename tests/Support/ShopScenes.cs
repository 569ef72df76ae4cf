using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

/// <summary>A web server on 127.0.0.1 that a test starts and stops: serves the files put in it, 404 otherwise.</summary>
public sealed class LocalServer : IDisposable
{
    readonly HttpListener listener = new HttpListener();
    readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
    public readonly string Url;

    public LocalServer()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
        probe.Stop();
        listener.Prefixes.Add(Url);
        listener.Start();
        Task.Run(Serve);
    }

    public LocalServer Put(string path, string text) { return Put(path, Encoding.UTF8.GetBytes(text)); }
    public LocalServer Put(string path, byte[] data) { lock (files) files[path] = data; return this; }
    public bool Has(string path) { lock (files) return files.ContainsKey(path); }

    async Task Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext c;
            try { c = await listener.GetContextAsync(); } catch (Exception) { return; }
            byte[] body;
            lock (files) files.TryGetValue(c.Request.Url.AbsolutePath.TrimStart('/'), out body);
            c.Response.StatusCode = body == null ? 404 : 200;
            if (body != null && c.Request.HttpMethod != "HEAD") c.Response.OutputStream.Write(body, 0, body.Length);
            c.Response.Close();
        }
    }

    public void Dispose() { listener.Close(); }
}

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
            var daily = canvas.Child("DailyReward").AddComponent<DailyRewardController>();
            daily.Set("coinPrefab", UIPrefab("Coin")).Set("diamondPrefab", UIPrefab("Diamond")).Fill(4);
            daily.DailyRewardPopup.SetActive(false);
            var adPopup = canvas.Child("OwnAdPopup");
            adPopup.SetActive(false);
            canvas.AddComponent<OwnAdScript>().Set("adImage", adPopup.Child("AdImage").AddComponent<Image>()).Fill();
        });
    }

    static GameObject UIPrefab(string name)
    {
        GameObject prefab = Host.RegisterPrefab(name, new GameObject(name));
        prefab.AddComponent<Image>();
        return prefab;
    }

    /// <summary>A Text under its own badge object (the parent the game shows and hides).</summary>
    public static Text BadgeText(GameObject parent, string badge, string text = "Text")
    {
        return parent.Child(badge).Child(text).AddComponent<Text>();
    }
}
