using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// A campaign map of one island: the level buttons, the coin counter and the towns. Town n is the
/// town of level n: it pays coins through its RewardTimer once its level has been passed.
/// </summary>
public abstract class UICampaignMapBase<T> : SingletonBehaviour<T> where T : UICampaignMapBase<T>
{
    // CampaignIslandNo of the map's island.
    protected abstract int IslandNo { get; }
    // The levels of the island whose enemy is the dragon.
    protected abstract List<int> DragonLevels { get; }
    // The start of the key under which a town's reward timer start time is kept (RewardTimer's).
    protected abstract string TownKey { get; }

    [SerializeField] private Text coinsText;
    [SerializeField] private GameObject coinPrefab;
    [SerializeField] private GameObject nextTownImage;
    // Town n at [n - 1]: children "Timer" (its RewardTimer), "Slider" and "CoinPopup" (holding
    // "CoinText", the RewardTimer's coin text, and the collect button).
    [SerializeField] private GameObject[] towns;

    // Before any Start, so the marker is in place when NextTownImageAnim reads its position.
    void OnEnable()
    {
        coinsText.text = "" + EncryptedPlayerPrefs.GetInt("CoinCount", 0);

        // Only the towns whose level was passed have a timer running.
        for (int i = 0; i < towns.Length; i++)
        {
            towns[i].SetActive(EncryptedPlayerPrefs.GetString(TownKey + (i + 1) + "StartTime", string.Empty) != string.Empty);
        }

        // The marker bobs over the town of the next level to play.
        int unlockedLevel = EncryptedPlayerPrefs.GetInt("CampaignUnlockedLevel", 1);
        if (unlockedLevel <= towns.Length)
        {
            nextTownImage.transform.position = towns[unlockedLevel - 1].transform.position;
        }
        else
        {
            nextTownImage.SetActive(false);
        }
    }

    // The RewardTimers count the coins of the time the game was closed in their Start: they are
    // added one frame later.
    IEnumerator Start()
    {
        yield return null;
        for (int i = 0; i < towns.Length; i++)
        {
            if (towns[i].activeSelf && towns[i].GetComponentInChildren<RewardTimer>().AutoCollectedCoins > 0)
            {
                CoinAddAnim(towns[i].GetComponentInChildren<RewardTimer>().AutoCollectedCoins, i + 1);
            }
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            ButtonBack();
        }
    }

    public void ButtonLevel(int level)
    {
        // Locked levels do nothing.
        if (level > EncryptedPlayerPrefs.GetInt("CampaignUnlockedLevel", 1))
            return;

        SingletonBehaviour<SoundController>.instance.PlayButtonClickSound();
        InventoryController.instance.CampaignMode = true;
        InventoryController.instance.CampaignIslandNo = IslandNo;
        InventoryController.instance.CampaignLevel = level;
        InventoryController.instance.DragonLevels = DragonLevels;
        SceneManager.LoadScene("SingleMain");
    }

    public void ButtonBack()
    {
        SingletonBehaviour<SoundController>.instance.PlayButtonClickSound();
        SceneManager.LoadScene("CampaignIsland");
    }

    /// <summary>
    /// The collect button of a town's coin popup: the coins its RewardTimer shows are added and the
    /// town's timer starts again from now.
    /// </summary>
    public void ButtonTownCollect(int townNo)
    {
        Transform coinPopup = towns[townNo - 1].transform.Find("CoinPopup");
        CoinAddAnim(int.Parse(coinPopup.Find("CoinText").GetComponent<Text>().text), townNo);

        DateTime t = DateTime.Now;
        EncryptedPlayerPrefs.SetString(TownKey + townNo + "StartTime", t.Year + "," + t.Month + "," + t.Day + "," + t.Hour + "," + t.Minute + "," + t.Second);
        SetLevelPassedTime(townNo);
    }

    /// <summary>
    /// Adds the coins at once; a coin flies from the town to the coin counter.
    /// </summary>
    public void CoinAddAnim(int coins, int townNo)
    {
        int coinCount = EncryptedPlayerPrefs.GetInt("CoinCount", 0) + coins;
        EncryptedPlayerPrefs.SetInt("CoinCount", coinCount);
        coinsText.text = "" + coinCount;
        SingletonBehaviour<SoundController>.instance.PlayMapCollectCoin();

        GameObject coin = Instantiate(coinPrefab, towns[townNo - 1].transform.position, Quaternion.identity, coinsText.transform.parent);
        LeanTween.move(coin, coinsText.transform.position, 0.7f).setEaseInBack();
        Destroy(coin, 0.7f);
    }

    /// <summary>
    /// The town's timer runs again from the start time stored for it: the slider comes back and
    /// the coin popup goes.
    /// </summary>
    public void SetLevelPassedTime(int townNo)
    {
        towns[townNo - 1].transform.Find("Slider").gameObject.SetActive(true);
        towns[townNo - 1].transform.Find("CoinPopup").gameObject.SetActive(false);
    }
}
