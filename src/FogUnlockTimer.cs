/*
 * Counts down a timed unlock for one campaign fog area and opens the area when the time runs out.
 * ButtonExplore saves the current local time as comma-separated fields in encrypted prefs, under a
 * key built from the fog number. Start and every Update read that record back, so the countdown
 * survives restarts. Until a record exists, the timer text stays transparent and only the explore
 * button shows.
 */
using UnityEngine;
using UnityEngine.UI;

public class FogUnlockTimer : MonoBehaviour
{
    [SerializeField] private int fogNo;
    [SerializeField] private GameObject exploreButtonObject;
    [SerializeField] private GameObject instantExploreButtonObject;
    private Text timerText;
    private double timeRemaining; // seconds
    private float timeInterval = 86400; // 24 hours default, any other fog number = 60*60*24 seconds

    private void Start()
    {
        // Unlock times are two hours for fog 1, four for fog 2, six for fog 3, twelve for fog 4
        // and one day for any other number.
        if(fogNo == 1)
        {
            timeInterval = 7200f;
        }
        else if(fogNo == 2)
        {
            timeInterval = 14400f;
        }
        else if(fogNo == 3)
        {
            timeInterval = 21600f;
        }
        else if(fogNo == 4)
        {
            timeInterval = 43200f;
        }
        else
        {
            timeInterval = 86400f;
        }

        timerText = GetComponent<Text>();
        string startTime = EncryptedPlayerPrefs.GetString("CampaignFogUnlock" + fogNo + "StartTime", string.Empty);

        if (startTime != string.Empty)
        {
            exploreButtonObject.SetActive(false);
            instantExploreButtonObject.SetActive(true);
        }
        else
        {
            // Alpha 0 hides the timer until exploring starts.
            timerText.color = new Color(1, 1, 1, 0);
        }
    }

    private double GetRemainingTime()
    {
        string startTime = EncryptedPlayerPrefs.GetString("CampaignFogUnlock" + fogNo + "StartTime", string.Empty);

        if (startTime!=string.Empty)
        {
            string[] st = startTime.Split(new string[] { "," }, System.StringSplitOptions.None);

            // The fields are year, month, day, hour, minute and second, in the order ButtonExplore
            // writes them.
            System.DateTime startDate = new System.DateTime(int.Parse(st[0]), int.Parse(st[1]), int.Parse(st[2]), int.Parse(st[3]), int.Parse(st[4]), int.Parse(st[5]));
            System.DateTime unlockDate = startDate.AddSeconds(timeInterval);

            System.DateTime currentDate = System.DateTime.Now;
            System.TimeSpan difference = unlockDate.Subtract(currentDate);

            // Example: fog 2 started at 10:00:00 unlocks at 14:00:00, so at 11:30:00 this returns
            // 9000 s.
            return difference.TotalSeconds;
        }
        else
        {
            // -1 signals that exploring has not started.
            return -1f;
        }
    }

    void Update()
    {
        timeRemaining = GetRemainingTime();
        if (timeRemaining == -1) // Not in account
            return;

        if (timeRemaining > 0)
        {
            System.TimeSpan t = System.TimeSpan.FromSeconds(timeRemaining);
            // For example, 9000 s shows as 02:30:00.
            timerText.text = t.Hours.ToString("00") + ":" + t.Minutes.ToString("00") + ":" + t.Seconds.ToString("00");
            timeRemaining -= Time.deltaTime;
        }
        else
        {
            // Runs every frame once the time is up.
            OpenNextPage();
        }
    }

    public void ButtonExplore()
    {
        timerText.color = new Color(1, 1, 1, 1);

        System.DateTime currentDate = System.DateTime.Now;
        // Stored in local time to match DateTime.Now in GetRemainingTime.
        string st = currentDate.Year + "," + currentDate.Month + "," + currentDate.Day + "," +
            currentDate.Hour + "," + currentDate.Minute + "," + currentDate.Second;

        EncryptedPlayerPrefs.SetString("CampaignFogUnlock" + fogNo + "StartTime", st);

        exploreButtonObject.SetActive(false);
        instantExploreButtonObject.SetActive(true);
    }

    // After Explore Timer Out
    private void OpenNextPage()
    {
        UICampaignMap.instance.OpenFog(fogNo);
    }
}
