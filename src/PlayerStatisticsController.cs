using System;

/// <summary>
/// Serializable data for a ranking entry and its statistics.
/// </summary>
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
