namespace GooglePlayGames.BasicApi
{
    /// <summary>
    ///  Possible quality level of a video stream.
    /// </summary>
    public enum VideoQualityLevel
    {
        /// <summary>
        ///  Unknown quality level.
        /// </summary>
        Unknown = -1,

        /// <summary>
        ///  Standard definition.
        /// </summary>
        SD = 0,

        /// <summary>
        ///  High Definition
        /// </summary>
        HD = 1,

        /// <summary>
        ///  Extra high definition.
        /// </summary>
        XHD = 2,

        /// <summary>
        ///  Full high definition.
        /// </summary>
        FullHD = 3,
    }
}
