namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Possible leaderboard start setting in leaderboard UI.
    /// </summary>
    public enum LeaderboardStart
    {
        /// <summary>
        /// The leaderboard starts showing scores from the top.
        /// </summary>
        TopScores = 1,

        /// <summary>
        /// The leaderboard starts showing the player's rank.
        /// </summary>
        PlayerCentered = 2,
    }
}
