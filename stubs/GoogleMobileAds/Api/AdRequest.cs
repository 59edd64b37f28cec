// Stands in for the Google Mobile Ads plugin's ad request.
namespace GoogleMobileAds.Api
{
    /// <summary>
    /// A request for an ad; the stand-in ad service ignores its targeting.
    /// </summary>
    public class AdRequest
    {
        private AdRequest()
        {
        }

        /// <summary>
        /// Builds an AdRequest.
        /// </summary>
        public class Builder
        {
            public Builder TagForChildDirectedTreatment(bool tagForChildDirectedTreatment)
            {
                return this;
            }

            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }
}
