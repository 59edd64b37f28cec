/*
 * Popup offering the premium version, with a timed price-off offer and limits on how often it
 * appears. The offer's start time is stored in encrypted prefs the first time it is queried, and
 * PriceOffTimeRemaining returns the hours left in a PriceOffHours window. TryShow counts each call
 * as a game played and tracks games and shows per calendar day in a stored ShowInfoData. It allows
 * up to MaxShowsAtFirstDay shows on the first launch day and MaxShowsAtOtherDays on later days.
 */
using System;
using LanleLia.Common;
using ZentaRia.Localization;
using ZentaRia.Utility;
using TMPro;
using UnityEngine;

namespace LanleLia.UI
{
	internal class PremiumPopup : PopupBase
	{
		[SerializeField]
		private TextMeshProUGUI _offText;
		[SerializeField]
		private GameObject _timedOfferObj;
		[SerializeField]
		private GameObject _normalPriceObj;

		private const int PriceOffHours = 48;

		private const string ShowInfoKey = "n29uh29u3g520fh56b80cmggjh40ghgG";
		private const string PriceOffStartTime = "3h21nbc82bv1491hbfyg2grf10mosfjb2";

		public override string Name => "Premium";

		private static ShowInfoData ShowInfo
		{
			get
			{
				// When nothing is stored, both dates default to today, so the first read makes
				// today the first launch day.
				return EncryptedPlayerPrefs.GetObject(ShowInfoKey,
					new ShowInfoData
					{
						FirstLaunchDate = DateTime.Now.Date,
						LastShowDate = DateTime.Now.Date
					});
			}
			set
			{
				EncryptedPlayerPrefs.SetObject(ShowInfoKey, value);
			}
		}

		private class ShowInfoData
		{
			public DateTime FirstLaunchDate;
			public DateTime LastShowDate;

			public int ShownAtLastDate;
			public int GamesPlayedAtLastDate;

			public const int GamesPlayedInterval = 3;
			public const int MaxShowsAtFirstDay = 3;
			public const int MaxShowsAtOtherDays = 1;
		}

		public static int PriceOffTimeRemaining
		{
			get
			{
				if (!EncryptedPlayerPrefs.HasKey(PriceOffStartTime))
					EncryptedPlayerPrefs.SetObject(PriceOffStartTime, DateTime.Now);
				
				var dateTime = EncryptedPlayerPrefs.GetObject(PriceOffStartTime, DateTime.Now);

				// CeilToInt rounds partial hours up, so 10.2 hours elapsed gives ceil(37.8) = 38.
				// After 48 hours the value is zero or negative, for example -2 after 50 hours.
				return Mathf.CeilToInt(PriceOffHours - (float) (DateTime.Now - dateTime).TotalHours);
			}
		}

		private void Awake()
		{
			int timeRemaining = PriceOffTimeRemaining;
			
			_offText.text = string.Format(Localization.Get("premium_timed_offer"), timeRemaining);
			
			// The timed offer shows only while hours remain, and at zero or below the normal price
			// shows instead.
			_timedOfferObj.SetActive(timeRemaining > 0);
			_normalPriceObj.SetActive(timeRemaining <= 0);
		}

		public void BuyPremiumClick()
		{
			Application.OpenURL("market://details?id=game.memorylimit.premium");
			Close(false);
		}

		public void PremiumPurchaseComplete()
		{
			ScreenManager.ShowPopup(PopupType.Ok, "premium_purchased");
			Close(false);
		}

		public void PremiumPurchaseFailed()
		{
			ScreenManager.ShowPopup(PopupType.Ok, "purchase_failed");
		}

		public static bool TryShow()
		{
			if (AppVersionProfile.PaidVersion)
				return false;
			
			var info = ShowInfo;

			// A new calendar day resets that day's game and show counters.
			if (info.LastShowDate != DateTime.Now.Date)
			{
				info.LastShowDate = DateTime.Now.Date;
				info.GamesPlayedAtLastDate = 0;
				info.ShownAtLastDate = 0;
			}
			
			info.GamesPlayedAtLastDate++;
			int maxShows = DateTime.Now.Date == info.FirstLaunchDate ?
				ShowInfoData.MaxShowsAtFirstDay :
				ShowInfoData.MaxShowsAtOtherDays;

			// The popup can appear on the 1st, 4th, 7th and later games of a day, because the
			// count modulo 3 equals 1. On a later day, game 1 shows it and game 4 is refused
			// because the single daily show is used.
			if (info.ShownAtLastDate < maxShows && info.GamesPlayedAtLastDate % ShowInfoData.GamesPlayedInterval == 1)
			{
				info.ShownAtLastDate++;
				ShowInfo = info;

				ScreenManager.ShowPopup(PopupType.Premium);
				return true;
			}
			else
			{
				// The game counter is saved even when the popup is not shown.
				ShowInfo = info;
			}
			
			return false;
		}
	}
}
