/*
 * Shows a special offer countdown: on enable it copies the remaining time from the
 * SpecialOfferController singleton, then each frame subtracts the frame time, writes it as
 * hours:minutes:seconds and deactivates its own GameObject once the time reaches zero.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SpecialOfferIndicator : MonoBehaviour
{
    [SerializeField]
    private Text specialOfferTimerText;
    private TimeSpan specialOfferRemainingTime = new TimeSpan();

    private void OnEnable()
    {
        specialOfferRemainingTime = SingletonBehaviour<SpecialOfferController>.instance.SpecialOfferRemainingTime;
    }

    private void Update()
    {
        specialOfferRemainingTime = specialOfferRemainingTime.Subtract(TimeSpan.FromSeconds(Time.deltaTime));
        double specialOfferRemainingSeconds = specialOfferRemainingTime.TotalSeconds;
        TimeSpan time = TimeSpan.FromSeconds(specialOfferRemainingSeconds);
        // Hours come from the truncated TotalHours rather than Hours, so spans over a day keep
        // counting up; 26 hours, 5 minutes and 3 seconds shows as 26:05:03.
        specialOfferTimerText.text = string.Format("{0:D2}:{1:D2}:{2:D2}", (int)time.TotalHours, time.Minutes, time.Seconds);

        if (time.TotalSeconds <= 0)
        {
            gameObject.SetActive(false);
        }
    }
}
