/*
 * Adds one to a stored count of games won or games lost and saves PlayerPrefs at once. The two
 * serializable classes below only hold ranking and score fields.
 */
using System;
using UnityEngine;

/// <summary>
/// Counts the games won and lost, kept in PlayerPrefs.
/// </summary>
public static class PlayerStatisticsController
{
    public static void IncGamesWon()
    {
        Increment("gamesWon");
    }

    public static void IncGamesLost()
    {
        Increment("gamesLost");
    }

    private static void Increment(string key)
    {
        // A missing key reads as 0, so the first call stores 1.
        PlayerPrefs.SetInt(key, PlayerPrefs.GetInt(key, 0) + 1);
        PlayerPrefs.Save();
    }
}

[Serializable]
public class PlayerRankingsBean
{
    public string clientLabel;
    public string clientId;
    public PlayerStatisticsBean scores;
}

[Serializable]
public class PlayerStatisticsBean
{
    public string clientId;
    public string clientLabel;
    public int rank;
    public int gamesWon;
    public int gamesLost;
    public int gamesStarted;
    public string appVersion;
}
