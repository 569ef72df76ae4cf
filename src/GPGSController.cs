/*
 * Wraps Google Play Games sign-in and four leaderboards behind one persistent object. Each report
 * method sends an int score to a fixed leaderboard id.
 */
using UnityEngine;

/// <summary>
/// Google Play Games, kept across scenes: sign-in (at the splash) and the leaderboards.
/// </summary>
public class GPGSController : SingletonBehaviour<GPGSController>
{
    public const string SingleMaxKillStreakLeaderboard = "leaderboard_single_max_kill_streak";
    public const string MultiKillLeaderboard = "leaderboard_multi_kills";
    public const string MultiDeathLeaderboard = "leaderboard_multi_deaths";
    public const string MultiKDLeaderboard = "leaderboard_multi_kills_per_death";

    void Start()
    {
        // Makes the object survive scene loads.
        DontDestroyOnLoad(gameObject);
    }

    public void InitializeGooglePlayGames()
    {
        PlayGames.SignIn();
    }

    public void ReportScore2Leaderboard(int maxKillStreak)
    {
        PlayGames.ReportScore(SingleMaxKillStreakLeaderboard, maxKillStreak);
    }

    public void ReportScore2MultiKillLeaderboard(int kills)
    {
        PlayGames.ReportScore(MultiKillLeaderboard, kills);
    }

    public void ReportScore2MultiDeathLeaderboard(int deaths)
    {
        PlayGames.ReportScore(MultiDeathLeaderboard, deaths);
    }

    /// <summary>
    /// The score is an int, so the caller must round or scale a kills-per-death ratio before
    /// passing it.
    /// </summary>
    public void ReportScore2MultiKDLeaderboard(int killsPerDeath)
    {
        PlayGames.ReportScore(MultiKDLeaderboard, killsPerDeath);
    }

    public void ShowLeaderboard()
    {
        PlayGames.ShowLeaderboards();
    }
}
