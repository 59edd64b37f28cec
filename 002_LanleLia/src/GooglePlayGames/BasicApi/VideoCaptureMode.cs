namespace GooglePlayGames.BasicApi
{
    /// <summary>
    ///  Possible video capture modes.
    /// </summary>
    public enum VideoCaptureMode
    {
        /// <summary>
        ///  Unknown capture mode.
        /// </summary>
        Unknown = -1,

        /// <summary>
        ///  Video captured to file (saved locally).
        /// </summary>
        File = 0,

        /// <summary>
        ///  Video captured to stream (uploaded in real time).
        /// </summary>
        Stream = 1,
    }
}
