/*
 * Runs a per-town reward countdown on a campaign map. A start time stored as comma-separated local
 * date parts, plus an interval read from encrypted prefs, gives the seconds left, which Update
 * shows as hh:mm:ss text and a 0–100 slider while the slider is active. At zero, Check4AutoCollect
 * either credits whole elapsed periods itself, if the town's auto-collect level is 1, or returns
 * false so that CoinPopupActive shows a random coin amount and hides the slider, halting Update.
 * Keys, base amounts and the UI singleton differ between the CampaignMapA and CampaignMap scenes.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.SceneManagement;

public class RewardTimer : MonoBehaviour
{
    [SerializeField] int townNo;
    [SerializeField] Text townCoinText;
    [SerializeField] UnityEngine.UI.Slider slider;

    /// <summary>
    /// Length of one reward period in seconds. GetRemainingTime overwrites it from prefs on every
    /// call, so this initial value matters only before the first call.
    /// </summary>
    float timeInterval = 21600; //6h == 21600s, 8h == 28800s, 10h == 36000s, 12h == 43200s, 24h == 86400s
    Text timerText;
    double timeRemaining;
    /// <summary>
    /// Coins credited by the start-up auto-collect check. Only Check4AutoCollect sets it, and only
    /// when isStartCheck is true; it is read through AutoCollectedCoins.
    /// </summary>
    int autoCollectedCoins;

    public int AutoCollectedCoins { get => autoCollectedCoins; }

    // Start is called before the first frame update
    void Start()
    {
        timerText = GetComponent<Text>();
        // Start-up pass: periods that passed while the scene was closed are added to
        // autoCollectedCoins instead of going through CoinAddAnim.
        Check4AutoCollect(true);

    }

    // Update is called once per frame
    void Update()
    {
        // Hiding the slider, as CoinPopupActive does, stops all countdown work until the slider is
        // reactivated.
        if (!slider.gameObject.activeSelf) return;
        timeRemaining = GetRemainingTime(out _);
        if (timeRemaining > 0)
        {
            TimeSpan t = TimeSpan.FromSeconds(timeRemaining);
            timerText.text = t.Hours.ToString("00") + ":" + t.Minutes.ToString("00") + ":" + t.Seconds.ToString("00");
            // The time left in the period as a percentage; for example, 10800 s left of 21600
            // gives 50.
            slider.value = ((float)(timeRemaining * 100) / timeInterval);
            timeRemaining -= Time.deltaTime;
        }
        else
        {
            // Expired: an auto-collect town is handled inside Check4AutoCollect, and otherwise the
            // manual coin popup is shown.
            if (!Check4AutoCollect(false))
            {
                CoinPopupActive(townNo);
            }
        }
    }

    /// <summary>
    /// Returns the seconds left until the stored start time plus timeInterval; this is negative
    /// once the period has passed. elapsedSeconds receives the whole seconds elapsed since the
    /// start. If no start time is stored, or the scene is neither campaign map, it returns 0 and
    /// elapsedSeconds stays 0. It also reloads timeInterval from prefs each call, defaulting to
    /// 21600.
    /// </summary>
    double GetRemainingTime(out int elapsedSeconds)
    {
        string startTime = String.Empty;
        if (SceneManager.GetActiveScene().name == "CampaignMapA")
        {
            startTime = EncryptedPlayerPrefs.GetString("Campaign_A_Town" + townNo + "StartTime", string.Empty);
            timeInterval = EncryptedPlayerPrefs.GetFloat("Campaign_A_Town" + townNo + "TimeInterval", 21600);
        }
        else if (SceneManager.GetActiveScene().name == "CampaignMap")
        {
            startTime = EncryptedPlayerPrefs.GetString("CampaignTown" + townNo + "StartTime", string.Empty);
            timeInterval = EncryptedPlayerPrefs.GetFloat("CampaignTown" + townNo + "TimeInterval", 21600);
        }
        elapsedSeconds = 0;
        if (startTime != string.Empty)
        {
            string[] tokens = startTime.Split(new[] { "," }, StringSplitOptions.None);
            // Rebuilds the local start time from six fields: year, month, day, hour, minute,
            // second. A stored string with fewer fields or non-numeric parts makes this throw.
            DateTime startDate = new DateTime(int.Parse(tokens[0]), int.Parse(tokens[1]), int.Parse(tokens[2]), int.Parse(tokens[3]), int.Parse(tokens[4]), int.Parse(tokens[5]));

            TimeSpan t = DateTime.Now.Subtract(startDate);
            elapsedSeconds = (int)t.TotalSeconds;

            t = startDate.AddSeconds(timeInterval).Subtract(DateTime.Now);
            return t.TotalSeconds;
        }
        else
        {
            return 0;

        }
    }

    /// <summary>
    /// Credits elapsed periods for an auto-collect town and rewrites its start time so that the
    /// partial period is kept. It returns true exactly when the auto-collect level is 1; false
    /// tells Update to show the popup. Example on CampaignMap at start-up, with interval 21600 and
    /// 50000 s elapsed: the first period gives 250, the 28400 s left give one more whole period for
    /// 500 in total, and the 6800 s remainder backdates the new start time.
    /// </summary>
    bool Check4AutoCollect(bool isStartCheck)
    {
        int elapsedSeconds;
        timeRemaining = GetRemainingTime(out elapsedSeconds);
        int autoCollectLevel = 0;

        if (SceneManager.GetActiveScene().name == "CampaignMapA")
        {
            autoCollectLevel = EncryptedPlayerPrefs.GetInt("Campaign_A_AutoCollectLevel" + townNo, 0);
        }
        else if (SceneManager.GetActiveScene().name == "CampaignMap")
        {
            autoCollectLevel = EncryptedPlayerPrefs.GetInt("CampaignAutoCollectLevel" + townNo, 0);
        }

        if (autoCollectLevel == 1)
        {
            // Strictly more than one period must have passed; elapsed time equal to exactly one
            // period does not yet collect.
            if (elapsedSeconds - timeInterval > 0)
            {
                if (isStartCheck)
                {
                    if (SceneManager.GetActiveScene().name == "CampaignMapA")
                    {
                        autoCollectedCoins = 100;

                    }
                    else if (SceneManager.GetActiveScene().name == "CampaignMap")
                    {
                        autoCollectedCoins = 250;

                    }
                }
                else
                {
                    // Random tier for the first period: below 0.1 is low, above 0.9 is high, and
                    // anything else is middle, giving 150, 250 or 400 on CampaignMap.
                    float rand = UnityEngine.Random.value;
                    int addedCoin = 250;
                    if (rand < .1f)
                    {
                        addedCoin = 150;
                    }
                    else if (rand > .9f)
                    {
                        addedCoin = 400;
                    }

                    // CampaignMapA replaces those amounts with 50, 100 or 200, using the same
                    // random value.
                    if (SceneManager.GetActiveScene().name == "CampaignMapA")
                    {
                        addedCoin = 100;
                        if (rand < .1f)
                        {
                            addedCoin = 50;
                        }
                        else if (rand > .9f)
                        {
                            addedCoin = 200;
                        }
                        SingletonBehaviour<UICampaignMapA>.instance.CoinAddAnim(addedCoin, townNo);
                    }
                    else if (SceneManager.GetActiveScene().name == "CampaignMap")
                    {
                        SingletonBehaviour<UICampaignMap>.instance.CoinAddAnim(addedCoin, townNo);
                    }
                }
                // Removes the first period, which is already paid. Any further whole periods pay
                // the flat middle amount with no random tier.
                elapsedSeconds -= (int)timeInterval;

                int leftoverSeconds = elapsedSeconds % (int)timeInterval;
                int coinCount = Mathf.FloorToInt(elapsedSeconds / timeInterval);
                if (coinCount > 0)
                {
                    if (isStartCheck)
                    {
                        if (SceneManager.GetActiveScene().name == "CampaignMapA")
                        {
                            autoCollectedCoins += coinCount * 100;

                        }
                        else if (SceneManager.GetActiveScene().name == "CampaignMap")
                        {
                            autoCollectedCoins += coinCount * 250;

                        }
                    }
                    else
                    {
                        if (SceneManager.GetActiveScene().name == "CampaignMapA")
                        {
                            SingletonBehaviour<UICampaignMapA>.instance.CoinAddAnim(coinCount * 100, townNo);

                        }
                        else if (SceneManager.GetActiveScene().name == "CampaignMap")
                        {
                            SingletonBehaviour<UICampaignMap>.instance.CoinAddAnim(coinCount * 250, townNo);

                        }
                    }
                    leftoverSeconds = elapsedSeconds % (int)timeInterval;
                }
                // Backdating the new start by the remainder keeps partial progress, so the next
                // countdown begins part-way through instead of at a full interval.
                DateTime t = DateTime.Now.Subtract(TimeSpan.FromSeconds(leftoverSeconds));
                string newStartTime = t.Year + "," + t.Month + "," + t.Day + "," + t.Hour + "," + t.Minute + "," + t.Second;

                if (SceneManager.GetActiveScene().name == "CampaignMapA")
                {
                    EncryptedPlayerPrefs.SetString("Campaign_A_Town" + townNo + "StartTime", newStartTime);
                    SingletonBehaviour<UICampaignMapA>.instance.SetLevelPassedTime(townNo);

                }
                else if (SceneManager.GetActiveScene().name == "CampaignMap")
                {
                    EncryptedPlayerPrefs.SetString("CampaignTown" + townNo + "StartTime", newStartTime);
                    SingletonBehaviour<UICampaignMap>.instance.SetLevelPassedTime(townNo);
                }
            }

            // An auto-collect town never keeps the manual popup visible.
            townCoinText.transform.parent.gameObject.SetActive(false);
            return true;
        }
        else
        {
            // With time still left the popup is hidden. Once expired it is left as it is, because
            // Update then calls CoinPopupActive.
            if (timeRemaining > 0)
            {
                townCoinText.transform.parent.gameObject.SetActive(false);
            }
            return false;
        }
    }

    /// <summary>
    /// Shows the popup with a randomly tiered amount, using the same 10%/80%/10% split as
    /// auto-collect, then hides the slider, which halts Update until the slider is shown again.
    /// </summary>
    public void CoinPopupActive(int townNo)
    {
        townCoinText.transform.parent.gameObject.SetActive(true);

        if (SceneManager.GetActiveScene().name == "CampaignMapA")
        {
            townCoinText.text = 100.ToString();

            float rand = UnityEngine.Random.value;
            if (rand < .1f)
            {
                townCoinText.text = 50.ToString();
            }
            else if (rand > .9f)
            {
                townCoinText.text = 200.ToString();
            }
        }
        else if (SceneManager.GetActiveScene().name == "CampaignMap")
        {
            townCoinText.text = 250.ToString();

            float rand = UnityEngine.Random.value;
            if (rand < .1f)
            {
                townCoinText.text = 150.ToString();
            }
            else if (rand > .9f)
            {
                townCoinText.text = 400.ToString();
            }
        }

        slider.gameObject.SetActive(false);
    }
}
