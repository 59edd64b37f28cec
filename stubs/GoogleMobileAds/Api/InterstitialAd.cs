// Stands in for the Google Mobile Ads plugin's interstitial (full-screen) ad.
using System;
using GoogleMobileAds.Common;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// A full-screen ad. A load reports loaded in the next frame; Show reports closed in the next
    /// frame. Loads never fail here.
    /// </summary>
    public class InterstitialAd
    {
        private readonly string _adUnitId;
        private bool _loaded;
        private bool _destroyed;

        public InterstitialAd(string adUnitId)
        {
            _adUnitId = adUnitId;
        }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdClosed;

        public void LoadAd(AdRequest request)
        {
            MobileAdsEventExecutor.ExecuteInUpdate(() =>
            {
                if (_destroyed)
                {
                    return;
                }
                _loaded = true;
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            });
        }

        /// <summary>
        /// Shows the ad if loaded; does nothing otherwise.
        /// </summary>
        public void Show()
        {
            if (!_loaded || _destroyed)
            {
                return;
            }
            _loaded = false;
            Debug.Log("[Ads] interstitial shown: " + _adUnitId);
            MobileAdsEventExecutor.ExecuteInUpdate(() =>
            {
                if (!_destroyed)
                {
                    OnAdClosed?.Invoke(this, EventArgs.Empty);
                }
            });
        }

        public void Destroy()
        {
            _destroyed = true;
            _loaded = false;
        }
    }
}
