namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Possible filters of the leaderboard UI.
    /// </summary>
    public enum LeaderboardTimeSpan
    {
        /// <summary>
        /// Filter the leaderboard for the last day.
        /// </summary>
        Daily = 1,

        /// <summary>
        /// Filter the leaderboard for the last week.
        /// </summary>
        Weekly = 2,

        /// <summary>
        /// Filter the leaderboard for all times.
        /// </summary>
        AllTime = 3,
    }
}
