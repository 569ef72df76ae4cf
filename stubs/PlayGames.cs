// Plain stand-in for the Google Play Games service (sign-in and leaderboards) behind GPGSController: signing in
// always succeeds; each leaderboard keeps the best score reported to it by a signed-in player.
using System.Collections.Generic;

public static class PlayGames
{
    static readonly Dictionary<string, long> best = new Dictionary<string, long>();

    public static bool SignedIn { get; private set; }
    // Host: how many times the leaderboards were shown.
    public static int LeaderboardsShown { get; private set; }

    public static void SignIn() { SignedIn = true; }

    public static void ReportScore(string leaderboardId, long score)
    {
        if (!SignedIn) return;
        long old;
        if (!best.TryGetValue(leaderboardId, out old) || score > old) best[leaderboardId] = score;
    }

    // Host: the best score of a leaderboard (0 when none was reported).
    public static long BestScore(string leaderboardId)
    {
        long score;
        return best.TryGetValue(leaderboardId, out score) ? score : 0;
    }

    public static void ShowLeaderboards()
    {
        if (SignedIn) LeaderboardsShown++;
    }

    internal static void Reset()
    {
        best.Clear();
        SignedIn = false;
        LeaderboardsShown = 0;
    }
}
