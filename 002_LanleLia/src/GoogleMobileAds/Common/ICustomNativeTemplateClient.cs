namespace GoogleMobileAds.Common
{
    using System.Collections.Generic;

    /// <summary>
    /// Platform client for a custom native template ad.
    /// </summary>
    public interface ICustomNativeTemplateClient
    {
        string GetTemplateId();

        /// <summary>
        /// Assets are fetched by key; GetAvailableAssetNames lists the keys this ad offers.
        /// </summary>
        byte[] GetImageByteArray(string key);

        List<string> GetAvailableAssetNames();

        string GetText(string key);

        void PerformClick(string assetName);

        void RecordImpression();
    }
}
