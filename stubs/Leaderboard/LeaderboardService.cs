// Stand-in for the platform leaderboard service behind LeaderboardManager (sign-in, score reports, the leaderboard
// screen): one local player, whose reported scores are kept in memory and written to the log.
using System.Collections.Generic;
using UnityEngine;

public static class LeaderboardService
{
    private static bool signedIn;
    private static readonly Dictionary<string, List<long>> scores = new Dictionary<string, List<long>>();

    public static bool SignedIn
    {
        get { return signedIn; }
    }

    /// <summary>Signs the local player in; the local service always lets them in.</summary>
    public static bool SignIn()
    {
        if (!signedIn)
            Debug.Log("[Leaderboard] local player signed in");
        signedIn = true;
        return true;
    }

    /// <summary>Records the score; refused (false) while nobody is signed in.</summary>
    public static bool ReportScore(string leaderboard, long score)
    {
        if (!signedIn)
        {
            Debug.Log("[Leaderboard] " + leaderboard + ": score " + score + " refused, not signed in");
            return false;
        }
        List<long> list;
        if (!scores.TryGetValue(leaderboard, out list))
        {
            list = new List<long>();
            scores[leaderboard] = list;
        }
        list.Add(score);
        Debug.Log("[Leaderboard] " + leaderboard + ": score " + score + " recorded (best " + Best(list) + ")");
        return true;
    }

    /// <summary>The leaderboard screen: writes the board's best score and how many were reported.</summary>
    public static void ShowLeaderboard(string leaderboard)
    {
        List<long> list;
        if (!signedIn)
            Debug.Log("[Leaderboard] " + leaderboard + " not shown, not signed in");
        else if (scores.TryGetValue(leaderboard, out list))
            Debug.Log("[Leaderboard] showing " + leaderboard + ": best " + Best(list) + " of " + list.Count + " scores");
        else
            Debug.Log("[Leaderboard] showing " + leaderboard + ": no scores yet");
    }

    private static long Best(List<long> list)
    {
        long best = long.MinValue;
        foreach (long score in list)
            if (score > best)
                best = score;
        return best;
    }
}
