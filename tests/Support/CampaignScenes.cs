using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The campaign's own scenes: the island select and the two maps (towns with their RewardTimer, fogs on map B).</summary>
public static class CampaignScenes
{
    public static void Register(int towns = 3, int fogs = 2)
    {
        Host.RegisterScene("CampaignIsland", () => new GameObject("Islands").AddComponent<UICampaignIsland>());
        Host.RegisterScene("CampaignMapA", () => Map<UICampaignMapA>(towns));
        Host.RegisterScene("CampaignMap", () =>
        {
            var fogObjects = new GameObject[fogs];
            for (int n = 1; n <= fogs; n++)
            {
                fogObjects[n - 1] = new GameObject("Fog" + n);
                var timer = fogObjects[n - 1].Child("Timer");
                timer.AddComponent<Text>();
                timer.AddComponent<FogUnlockTimer>().Set("fogNo", n).Fill();
            }
            Map<UICampaignMap>(towns).Set("fogs", fogObjects);
        });
    }

    // Town n (level n's town) at x = 100 n: its RewardTimer on "Timer", its "Slider" and its "CoinPopup"/"CoinText".
    static T Map<T>(int count) where T : Component
    {
        var towns = new GameObject[count];
        for (int n = 1; n <= count; n++)
        {
            towns[n - 1] = new GameObject("Town" + n);
            towns[n - 1].transform.position = new Vector3(100 * n, 0, 0);
            var slider = towns[n - 1].Child("Slider").AddComponent<Slider>();
            slider.maxValue = 100;
            var coinText = towns[n - 1].Child("CoinPopup").Child("CoinText").AddComponent<Text>();
            var timer = towns[n - 1].Child("Timer");
            timer.AddComponent<Text>();
            timer.AddComponent<RewardTimer>().Set("townNo", n).Set("townCoinText", coinText).Set("slider", slider);
        }
        var marker = new GameObject("NextTown");
        marker.AddComponent<NextTownImageAnim>();
        return new GameObject("Map").AddComponent<T>().Set("towns", towns).Set("nextTownImage", marker).Fill();
    }

    /// <summary>The campaign part of SingleMain (SingleScenes.Register's extra): both islands' managers, as the one
    /// scene holds them, and the dragon prefab with its neck and body colliders.</summary>
    public static void Match()
    {
        foreach (var manager in new Component[] { new GameObject("CampaignA").AddComponent<CampaignAManager>().Fill(),
            new GameObject("Campaign").AddComponent<CampaignManager>().Fill() })
        {
            manager.Get<GameObject>("victoryX2CoinsScreen").SetActive(false);
            manager.Get<GameObject>("victoryScreen").SetActive(false);
        }
        var dragon = new GameObject("Dragon1") { tag = "Enemy" };
        Host.RegisterPrefab("Single/Dragon1", dragon);
        dragon.transform.position = new Vector3(4f, -1f, 0f);
        dragon.AddComponent<Animator>();
        foreach (string part in new[] { "neck", "body" })
        {
            GameObject p = dragon.Child(part);
            p.AddComponent<PolygonCollider2D>();
            p.AddComponent(part == "neck" ? typeof(DragonNeckCollide) : typeof(DragonBodyCollide));
        }
        var flame = new GameObject("flame");
        Host.RegisterPrefab("Single/flame", flame);
        flame.AddComponent<Rigidbody2D>();
        flame.AddComponent<CircleCollider2D>();
        flame.AddComponent<DragonFlameMovement>();
        var slider = new GameObject("dragonHealth");
        Host.RegisterPrefab("Single/dragonHealth", slider);
        slider.AddComponent<Slider>();
        dragon.AddComponent<DragonBehaviour>().Set("flamePrefab", flame).Set("healthSliderPrefab", slider)
            .Set("flameStartPoint", dragon.Child("flameStart").transform).Set("mouth", dragon.Child("mouth").transform);
    }

    /// <summary>A start time as the campaign keys hold it, the given seconds ago.</summary>
    public static string Ago(double seconds)
    {
        DateTime t = DateTime.Now.AddSeconds(-seconds);
        return t.Year + "," + t.Month + "," + t.Day + "," + t.Hour + "," + t.Minute + "," + t.Second;
    }
}
