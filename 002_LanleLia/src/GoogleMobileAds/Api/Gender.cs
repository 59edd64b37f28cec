namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Gender of the user targeted by an ad request.
    /// </summary>
    public enum Gender
    {
        /// <summary>
        /// Values are explicit, so reordering members does not change their numbers.
        /// </summary>
        Unknown = 0,

        Male = 1,

        Female = 2,
    }
}
