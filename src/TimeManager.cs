using System;
using System.Collections;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Online time, so that changing the device clock earns nothing. The time source answers with the
/// current UTC time as text (ISO 8601, e.g. "2024-03-05T12:00:00Z"); it is read once at start and
/// carried on by real time from then.
/// </summary>
public class TimeManager : SingletonBehaviour<TimeManager>
{
    [SerializeField] private string timeURL = string.Empty;

    private DateTime onlineTime = DateTime.MinValue;
    private float onlineTimeReadAt;

    private void Start()
    {
        StartCoroutine(_ReadOnlineTime());
        DontDestroyOnLoad(gameObject);
    }

    IEnumerator _ReadOnlineTime()
    {
        WWW www = new WWW(timeURL);
        yield return www;
        DateTime time;
        if (www.error != null) Debug.Log("Online time error .. " + www.error);
        else if (DateTime.TryParse(www.text.Trim(), CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out time))
        {
            onlineTime = time;
            onlineTimeReadAt = Time.realtimeSinceStartup;
        }
    }

    // DateTime.MinValue while no online time is known; otherwise the local time.
    public DateTime GetOnlineDateTime()
    {
        if (onlineTime == DateTime.MinValue)
        {
            return DateTime.MinValue;
        }
        return onlineTime.AddSeconds(Time.realtimeSinceStartup - onlineTimeReadAt).ToLocalTime();
    }
}
