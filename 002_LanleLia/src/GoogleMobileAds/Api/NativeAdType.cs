namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Types of native ads.
    /// </summary>
    public enum NativeAdType
    {
        /// <summary>
        /// Only one type is defined, and 0 is also the enum's default value.
        /// </summary>
        CustomTemplate = 0,
    }
}
