/*
 * Decides when to prompt for a store rating and keeps its counters in an encrypted-prefs struct.
 * GameStarted counts down games while prompting is allowed; TryShow opens the screen once the
 * count reaches zero and resets it to ShowInterval. Prompting stops after MaxShows displays, after
 * Rate is clicked, or while the player has not said they like the game.
 */
using System;
using LanleLia.Common;
using LanleLia.Core;
using JetBrains.Annotations;
using ZentaRia.Utility;

namespace LanleLia.UI
{
	internal class RateGameScreen : ScreenBase
	{
		public override string Name { get { return "Rate Game"; } }

		/// <summary>
		/// Each get returns a fresh copy of the struct, so every change is a read-modify-write
		/// through this property; the default count of 0 makes the first allowed TryShow show at
		/// once.
		/// </summary>
		private static StatusData Status
		{
			get { return EncryptedPlayerPrefs.GetObject(DataSaveKey, new StatusData {GamesToShowRemaining = 0});}
			set { EncryptedPlayerPrefs.SetObject(DataSaveKey, value); }
		}

		private static bool AllowShow
		{
			get { return Status.TotalShows < StatusData.MaxShows && !Status.Rated && DoYouLikeGamePopup.LikesGame; }
		}

		private void OnEnable()
		{
			var status = Status;
			status.TotalShows++;
			Status = status;
		}

		[UsedImplicitly]
		public void RateClick()
		{
			if (IsBeingHidden)
				return;

			UnityEngine.Application.OpenURL(AppVersionProfile.PaidVersion ? "market://details?id=com.example.game.premium" : "market://details?id=com.example.game");

			var status = Status;
			status.Rated = true;
			Status = status;

			ScreenManager.ShowPreviousScreen();
		}

		[UsedImplicitly]
		public void LaterClick()
		{
 			if (IsBeingHidden)
			 	return;

			ScreenManager.ShowPreviousScreen();
		}

		public static void GameStarted()
		{
			if (!AllowShow)
				return;

			var status = Status;
			status.GamesToShowRemaining--;
			Status = status;
		}

		public static bool TryShow()
		{
			if (!AllowShow)
				return false;

			var show = Status.GamesToShowRemaining <= 0;
			if (show)
			{
				var status = Status;
				status.GamesToShowRemaining = StatusData.ShowInterval;
				Status = status;

				ScreenManager.ShowScreen(ScreenType.Rate);
			}

			return show;
		}

		[Serializable]
		private struct StatusData
		{
			public const int ShowInterval = 5;
			public const int MaxShows = 5;

			public int GamesToShowRemaining;
			public int TotalShows;
			public bool Rated;
		}

		private const string DataSaveKey = "0b578cnb458shb-1mnzmqv50mn1";
	}
}
