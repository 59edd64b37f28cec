// Stands in for the Google Mobile Ads plugin's event argument types.
using System;

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Why an ad failed to load.
    /// </summary>
    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    /// <summary>
    /// The reward a rewarded video grants.
    /// </summary>
    public class Reward : EventArgs
    {
        public string Type { get; set; }

        public double Amount { get; set; }
    }

    /// <summary>
    /// A loaded custom native ad (named by the first-commit IAdLoaderClient; never raised here).
    /// </summary>
    public class CustomNativeEventArgs : EventArgs
    {
    }
}
