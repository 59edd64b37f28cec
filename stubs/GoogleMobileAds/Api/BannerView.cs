// Stands in for the Google Mobile Ads plugin's banner view.
using System;
using GoogleMobileAds.Common;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// A banner at a screen edge. A load reports loaded in the next frame; loads never fail here.
    /// </summary>
    public class BannerView
    {
        private readonly string _adUnitId;
        private bool _destroyed;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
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
                if (!_destroyed)
                {
                    OnAdLoaded?.Invoke(this, EventArgs.Empty);
                }
            });
        }

        public void Show()
        {
            Debug.Log("[Ads] banner shown: " + _adUnitId);
        }

        public void Hide()
        {
        }

        public void Destroy()
        {
            _destroyed = true;
        }
    }
}
