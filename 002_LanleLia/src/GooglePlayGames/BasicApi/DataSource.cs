namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Data source for data fetching calls.
    /// </summary>
    public enum DataSource
    {
        /// <summary>
        /// Read from cache or fetch from the network.
        /// </summary>
        ReadCacheOrNetwork,

        /// <summary>
        /// Fetch from the network only.
        /// </summary>
        ReadNetworkOnly,
    }
}
