// Stands in for the Google Mobile Ads plugin's banner size and position.
namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Size of a banner.
    /// </summary>
    public class AdSize
    {
        /// <summary>
        /// Screen-wide banner.
        /// </summary>
        public static readonly AdSize SmartBanner = new AdSize();

        private AdSize()
        {
        }
    }

    /// <summary>
    /// Where a banner is placed on the screen.
    /// </summary>
    public enum AdPosition
    {
        Top,
        Bottom
    }
}
