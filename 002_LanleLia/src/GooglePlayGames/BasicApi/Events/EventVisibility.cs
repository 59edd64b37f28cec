namespace GooglePlayGames.BasicApi.Events
{
    /// <summary>
    /// Event visibility.
    /// </summary>
    public enum EventVisibility
    {
        /// <summary>
        /// The event visibility state is hidden.
        /// </summary>
        Hidden = 1,

        /// <summary>
        /// The event visibility state is visible.
        /// </summary>
        Revealed = 2,
    }
}
