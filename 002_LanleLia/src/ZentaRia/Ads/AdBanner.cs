/*
 * Wraps one Google Mobile Ads unit, which is a bottom smart banner, an interstitial or a rewarded
 * video depending on BannerType. Load callbacks add ready ads to _loadedBanners.
 * UpdateLoadedBanners moves them into a current slot (_banner) and a next slot (_nextBanner) and
 * starts a new load when the next slot is empty. Show displays the current ad and queues a
 * callback. A close event of the current ad only sets a flag, and CheckCallbacks later runs the
 * queued callbacks with the reward flag and logs the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanleLia.Common;
using UnityEngine;
using ZentaRia.Utility;
using GoogleMobileAds.Api;

namespace ZentaRia.Ads
{
	public class AdBanner
	{
		private object _banner;
		private object _nextBanner;
		private bool _isBannerLoading;
		private readonly object _bannerLoadingLocker = new object();

		private List<Action<bool>> _adClosedCallbacks = new List<Action<bool>>();
		private readonly object _adClosedCallbackLocker = new object();

		/// <summary>
		/// Set by OnAdClosed and read in CheckCallbacks, so callbacks run where CheckCallbacks is
		/// called.
		/// </summary>
		private volatile bool _useAdClosedCallback;
		private bool _rewarded;
		
		private readonly object _onAdLoadedLocker = new object();
		private readonly List<object> _loadedBanners = new List<object>();

		private static bool _isAnyBannerLoading;
		private bool _rewardedAdInitialized;

		public AdBanner(AdBannerType bannerType)
		{
			BannerType = bannerType;
		}

		public AdBannerType BannerType { get; private set; }
		public bool IsShowing { get; private set; }

		/// <summary>
		/// Only the two full-screen types have an id. Any other type logs an error and returns an
		/// empty string.
		/// </summary>
		private string AdUnitId
		{
			get
			{
				switch (BannerType)
				{
					case AdBannerType.FullScreenForced:
					return "ca-app-pub-0000000000000000/0000000000";

					case AdBannerType.FullScreenRewarded:
					return "ca-app-pub-0000000000000000/1111111111";
				}

				Debug.LogError("Ad unit id not found for " + BannerType);
				return string.Empty;
			}
		}
		public bool IsFullScreen
		{
			get
			{
				switch (BannerType)
				{
					case AdBannerType.FullScreenForced:
					case AdBannerType.FullScreenRewarded:
					return true;

					default:
					return false;
				}
			}
		}

		/// <summary>
		/// Allows one load at a time per instance. The flag is cleared by the loaded or failed
		/// callback.
		/// </summary>
		private void RequestBanner()
		{
			if (_isBannerLoading)
			{
				return;
			}
			_isBannerLoading = true;

			if (IsFullScreen)
			{
				if (BannerType == AdBannerType.FullScreenForced)
				{
					InitInterstitialAd();
				}
				if (BannerType == AdBannerType.FullScreenRewarded)
				{
					InitRewardedAd();
				}
			}
			else
			{
				InitBannerView();
			}

			_isAnyBannerLoading = true;
		}

		private void InitInterstitialAd()
		{
			var interstitial = new InterstitialAd(AdUnitId);
			interstitial.OnAdLoaded += OnAdLoaded;
			interstitial.OnAdFailedToLoad += OnAdFailedToLoad;
			interstitial.OnAdClosed += OnAdClosed;
			interstitial.LoadAd(CreateAdRequest());
		}

		private void InitRewardedAd()
		{
			// The rewarded video is one shared instance, so its handlers are attached only once
			// per AdBanner even though loading repeats.
			if (!_rewardedAdInitialized)
			{
				_rewardedAdInitialized = true;
				RewardBasedVideoAd.Instance.OnAdLoaded += OnAdLoaded;
				RewardBasedVideoAd.Instance.OnAdFailedToLoad += OnAdFailedToLoad;
				RewardBasedVideoAd.Instance.OnAdClosed += OnAdClosed;
				RewardBasedVideoAd.Instance.OnAdRewarded += OnAdRewarded;
			}
			RewardBasedVideoAd.Instance.LoadAd(CreateAdRequest(), AdUnitId);
		}

		private void InitBannerView()
		{
			var banner = new BannerView(AdUnitId, AdSize.SmartBanner, AdPosition.Bottom);
			banner.OnAdLoaded += OnAdLoaded;
			banner.OnAdFailedToLoad += OnAdFailedToLoad;
			banner.OnAdClosed += OnAdClosed;
			banner.LoadAd(CreateAdRequest());
		}

		private void OnAdLoaded(object sender, EventArgs args)
		{
			var banner = sender;
			if (banner == null)
			{
				return;
			}

			// A loaded banner view is hidden straight away so it stays out of sight until Show.
			HideBanner(banner);

			_loadedBanners.Add(banner);

			_isAnyBannerLoading = false;
			_isBannerLoading = false;
		}

		private void OnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
		{
			// Clearing the flags lets the next UpdateLoadedBanners request again.
			_isAnyBannerLoading = false;
			_isBannerLoading = false;
			DestroyBanner(sender);
		}

		private void OnAdClosed(object sender, EventArgs args)
		{
			// Close events from ads other than the current one are ignored.
			if (sender != _banner)
			{
				return;
			}

			_useAdClosedCallback = true;
			Hide();
		}

		private void OnAdRewarded(object sender, Reward reward)
		{
			_rewarded = true;
		}

		private static AdRequest CreateAdRequest()
		{
			return new AdRequest.Builder().TagForChildDirectedTreatment(false).Build();
		}

		public bool Show(Action<bool> adClosedCallback = null)
		{
			// The callback is queued before any check, so every failure path below still delivers
			// it.
			_adClosedCallbacks.Add(adClosedCallback);

			if (IsShowing)
			{
				// return true to avoid "No ad available" displaying
				Debug.LogError("ADERR: Ad already showing " + BannerType);
				return true;
			}
			// If there is no current ad, the queued one is promoted.
			if (_banner == null && _nextBanner != null)
			{
				_banner = _nextBanner;
				_nextBanner = null;
			}
			if (_banner == null)
			{
				AnalyticsHelper.LogAd("AdMob " + BannerType, AdShowResult.Failed);
				if (Application.isEditor)
				{
					// In the editor a missing ad counts as rewarded, so flows that need the reward
					// can run.
					_rewarded = true;
				}
				InvokeCallbacks();
				return false;
			}
			if (!ShowBanner(_banner))
			{
				InvokeCallbacks();
				return false;
			}
			return true;
		}

		private void InvokeCallbacks()
		{
			if (_adClosedCallbacks.Count != 0)
			{
				// The list is copied and cleared before invoking, so a callback queued during
				// invocation waits for the next close. _rewarded is reset after each batch.
				var callbacks = _adClosedCallbacks.ToList();
				_adClosedCallbacks.Clear();
				foreach (var cb in callbacks)
				{
					cb.SafeInvoke(_rewarded);
				}
			}
			_rewarded = false;
		}

		public void Hide()
		{
			if (!IsShowing)
			{
				return;
			}

			IsShowing = false;
			HideBanner(_banner);
			// Destroys the current ad and promotes the next one, leaving the next slot empty for
			// UpdateLoadedBanners to refill.
			DestroyBanner(_banner);
			_banner = _nextBanner;
			_nextBanner = null;
		}

		public void CheckCallbacks()
		{
			if (_useAdClosedCallback)
			{
				InvokeCallbacks();
				_useAdClosedCallback = false;
				AnalyticsHelper.LogAd("AdMob " + BannerType, AdShowResult.Finished);
			}
		}

		/// <summary>
		/// Fills up to two slots from the front of the loaded list, and a newly filled current ad
		/// is shown if IsShowing is set. For example, with three loaded ads and both slots empty,
		/// the first becomes current, the second next, and the third stays queued. Only a leading
		/// run is taken, so RemoveRange(0, n) removes exactly those.
		/// </summary>
		public void UpdateLoadedBanners()
		{
			int removeFirstBanners = 0;
			foreach (var banner in _loadedBanners)
			{
				if (_banner == null)
				{
					_banner = banner;
					if (IsShowing)
					{
						ShowBanner(_banner);
					}
					++removeFirstBanners;
					continue;
				}
				if (_nextBanner == null)
				{
					_nextBanner = banner;
					++removeFirstBanners;
				}
			}
			if (removeFirstBanners > 0)
			{
				_loadedBanners.RemoveRange(0, removeFirstBanners);
			}

			if (_nextBanner == null)
			{
				RequestBanner();
			}
		}

		/// <summary>
		/// Returns false and clears IsShowing for anything that is not one of the three ad types.
		/// </summary>
		private bool ShowBanner(object banner)
		{
			var bannerView = banner as BannerView;
			if (bannerView != null)
			{
				bannerView.Show();
				IsShowing = true;
				return true;
			}
			
			var interstitial = banner as InterstitialAd;
			if (interstitial != null)
			{
				interstitial.Show();
				IsShowing = true;
				return true;
			}
			
			var rewarded = banner as RewardBasedVideoAd;
			if (rewarded != null)
			{
				rewarded.Show();
				IsShowing = true;
				return true;
			}
			
			IsShowing = false;
			return false;
		}

		private static void HideBanner(object banner)
		{
			// Only banner views are hidden here. Full-screen ads are not handled.
			var bannerView = banner as BannerView;
			if (bannerView != null)
			{
				bannerView.Hide();
			}
		}

		private static void DestroyBanner(object banner)
		{
			// The shared rewarded video is not destroyed, only banner views and interstitials.
			var bannerView = banner as BannerView;
			if (bannerView != null)
			{
				bannerView.Destroy();
			}
			var interstitial = banner as InterstitialAd;
			if (interstitial != null)
			{
				interstitial.Destroy();
			}
		}
	}
}
