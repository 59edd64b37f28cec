namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Possible gravity for popups.
    /// </summary>
    public enum Gravity
    {
        /// <summary>
        /// Declare the popup must be at the top.
        /// </summary>
        TOP = 48,

        /// <summary>
        /// Declare the popup must be at the bottom.
        /// </summary>
        BOTTOM = 80,

        /// <summary>
        /// Declare the popup must be at left.
        /// </summary>
        LEFT = 3,

        /// <summary>
        /// Declare the popup must be at right.
        /// </summary>
        RIGHT = 5,

        /// <summary>
        /// Declare the popup must be horizontally centered.
        /// </summary>
        CENTER_HORIZONTAL = 1,
    }
}
