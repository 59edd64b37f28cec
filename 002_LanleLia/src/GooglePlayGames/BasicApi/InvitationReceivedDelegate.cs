namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Callback for invitation handling.
    /// </summary>
    public delegate void InvitationReceivedDelegate(
        GooglePlayGames.BasicApi.Multiplayer.Invitation invitation,
        bool shouldAutoAccept);
}
