namespace GooglePlayGames.BasicApi
{
    /// <summary>
    ///  Possible video capture overlay states.
    /// </summary>
    public enum VideoCaptureOverlayState
    {
        /// <summary>
        ///  Unknown overlay state.
        /// </summary>
        Unknown = -1,

        /// <summary>
        ///  Video capture overlay shown.
        /// </summary>
        Shown = 1,

        /// <summary>
        ///  Video capture started.
        /// </summary>
        Started = 2,

        /// <summary>
        ///  Video capture stopped.
        /// </summary>
        Stopped = 3,

        /// <summary>
        ///  Video capture overlay dismissed.
        /// </summary>
        Dismissed = 4,
    }
}
