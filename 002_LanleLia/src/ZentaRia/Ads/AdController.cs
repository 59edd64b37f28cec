using System.Collections.Generic;
using RSG;
using UnityEngine;
using ZentaRia.Utility;

namespace ZentaRia.Ads
{
	/// <summary>
	/// Scene singleton that owns one AdBanner per ad type and drives their loading and close
	/// callbacks each frame. The static members work only while the component exists.
	/// </summary>
	public class AdController : MonoBehaviour
	{
		/// <summary>
		/// Used until the server has answered, as ServerController does when it cannot be reached.
		/// </summary>
		private const int DefaultAdInterval = 3;

		private static AdController _instance;

		private readonly Dictionary<AdBannerType, AdBanner> _banners = new Dictionary<AdBannerType, AdBanner>();
		private int _adInterval = DefaultAdInterval;
		private int _fullscreenAdCalls;

		private void Awake()
		{
			_instance = this;
			_banners[AdBannerType.FullScreenForced] = new AdBanner(AdBannerType.FullScreenForced);
			_banners[AdBannerType.FullScreenRewarded] = new AdBanner(AdBannerType.FullScreenRewarded);
		}

		private void Start()
		{
			ServerController.Instance.GetAdInterval(interval => _adInterval = interval);
		}

		/// <summary>
		/// Ad events may arrive off the main thread; the banners keep them until these calls run the
		/// callbacks and move loaded ads into place here.
		/// </summary>
		private void Update()
		{
			foreach (AdBanner banner in _banners.Values)
			{
				banner.CheckCallbacks();
				banner.UpdateLoadedBanners();
			}
		}

		private void OnDestroy()
		{
			if (_instance == this)
			{
				_instance = null;
			}
		}

		/// <summary>
		/// Shows an ad of the given type. The promise resolves when the ad has closed, or at once when
		/// none is ready, with whether the player earned the reward.
		/// </summary>
		public static IPromise<bool> ShowAd(AdBannerType type)
		{
			var promise = new Promise<bool>();
			_instance._banners[type].Show(rewarded => promise.Resolve(rewarded));
			return promise;
		}

		/// <summary>
		/// Counts a place where a fullscreen ad may appear, and shows one on every N-th call (N from
		/// the server). The promise resolves with whether an ad was shown, after it has closed.
		/// </summary>
		public static IPromise<bool> IterateFullscreenAd()
		{
			var promise = new Promise<bool>();
			_instance._fullscreenAdCalls++;
			if (_instance._fullscreenAdCalls < _instance._adInterval)
			{
				promise.Resolve(false);
				return promise;
			}
			_instance._fullscreenAdCalls = 0;

			// When no ad is ready, Show runs the callback before it returns, while shown is still
			// false; otherwise the callback runs after the ad has closed.
			bool shown = false;
			shown = _instance._banners[AdBannerType.FullScreenForced].Show(rewarded => promise.Resolve(shown));
			return promise;
		}
	}
}
