// Stands in for the Google Mobile Ads plugin's rewarded video ad.
using System;
using GoogleMobileAds.Common;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// The one rewarded video. A load reports loaded in the next frame; Show reports the reward
    /// and then closed in the next frame. Loads never fail here.
    /// </summary>
    public class RewardBasedVideoAd
    {
        private static readonly RewardBasedVideoAd _instance = new RewardBasedVideoAd();
        private string _adUnitId;
        private bool _loaded;

        private RewardBasedVideoAd()
        {
        }

        public static RewardBasedVideoAd Instance
        {
            get { return _instance; }
        }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<Reward> OnAdRewarded;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            _adUnitId = adUnitId;
            MobileAdsEventExecutor.ExecuteInUpdate(() =>
            {
                _loaded = true;
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            });
        }

        /// <summary>
        /// Shows the video if loaded (it is then used up); does nothing otherwise.
        /// </summary>
        public void Show()
        {
            if (!_loaded)
            {
                return;
            }
            _loaded = false;
            Debug.Log("[Ads] rewarded video shown: " + _adUnitId);
            MobileAdsEventExecutor.ExecuteInUpdate(() =>
            {
                OnAdRewarded?.Invoke(this, new Reward { Type = "reward", Amount = 1 });
                OnAdClosed?.Invoke(this, EventArgs.Empty);
            });
        }
    }
}
