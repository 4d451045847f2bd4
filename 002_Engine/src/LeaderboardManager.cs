using System;
using UnityEngine;
using Engine;

/// <summary>
/// The game's leaderboards (highest win) on the platform's leaderboard service. Init signs the
/// player in and remembers it in the user's "GameCenterAuth" date, so the lobby signs in again on
/// later starts.
/// </summary>
public class LeaderboardManager
{
    private static LeaderboardManager instance;

    private LeaderboardManager()
    {
    }

    public static LeaderboardManager Instance { get { if (instance == null) { instance = new LeaderboardManager(); } return instance; } }

    public void Init()
    {
        if (LeaderboardService.SignIn())
        {
            UserManager.Instance.User.SetDate("GameCenterAuth", DateTime.UtcNow);
        }
    }

    /// <summary>
    /// The leaderboards can be reached once the player is signed in.
    /// </summary>
    public bool CheckLeaderboardExists()
    {
        return LeaderboardService.SignedIn;
    }

    public void ReportScore(int score, string leaderboardName)
    {
        LeaderboardService.ReportScore(leaderboardName, score);
    }

    public void ShowLeaderboard(string leaderboardName)
    {
        LeaderboardService.ShowLeaderboard(leaderboardName);
    }
}
