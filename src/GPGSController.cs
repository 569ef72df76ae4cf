using UnityEngine;

/// <summary>
/// Google Play Games: sign-in and the leaderboards.
/// </summary>
public class GPGSController : SingletonBehaviour<GPGSController>
{
    public void InitializeGooglePlayGames()
    {
    }

    public void ReportScore2Leaderboard(int maxKillStreak)
    {
    }

    public void ReportScore2MultiKillLeaderboard(int kills)
    {
    }

    public void ReportScore2MultiDeathLeaderboard(int deaths)
    {
    }

    public void ReportScore2MultiKDLeaderboard(int killsPerDeath)
    {
    }

    public void ShowLeaderboard()
    {
    }
}
