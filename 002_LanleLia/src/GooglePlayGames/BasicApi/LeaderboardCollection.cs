namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Represents information on which collection this leaderboard belongs to.
    /// </summary>
    public enum LeaderboardCollection
    {
        /// <summary>
        /// The <code>Public</code> collection.
        /// </summary>
        Public = 1,

        /// <summary>
        /// The <code>Friends</code> collection.
        /// </summary>
        Social = 2,
    }
}
