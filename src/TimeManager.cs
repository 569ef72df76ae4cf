using System;
using UnityEngine;

/// <summary>
/// Online time, so that changing the device clock earns nothing.
/// </summary>
public class TimeManager : SingletonBehaviour<TimeManager>
{
    // DateTime.MinValue while no online time is known.
    public DateTime GetOnlineDateTime()
    {
        return DateTime.MinValue;
    }
}
