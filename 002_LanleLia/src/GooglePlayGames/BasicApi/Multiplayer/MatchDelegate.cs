namespace GooglePlayGames.BasicApi.Multiplayer
{
    /// <summary>
    /// Callback for match handling.
    /// </summary>
    public delegate void MatchDelegate(
        GooglePlayGames.BasicApi.Multiplayer.TurnBasedMatch match,
        bool shouldAutoLaunch);
}
