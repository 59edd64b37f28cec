/*
 * Shows the final statistics of the game just played, records it with statistics, server, platform
 * leaderboard and analytics, and routes the player onward. Record-keeping runs once per game:
 * returning from the share or leaderboard screen re-enables this screen without repeating it. Menu
 * and play-again destroy the game, let the ad controller take its fullscreen-ad turn, and switch
 * screens only after that, while a like-the-game or premium popup is tried straight away.
 */
using LanleLia.Common;
using JetBrains.Annotations;
using TMPro;
using ZentaRia.Ads;
using ZentaRia.SocialNetwork;
using ZentaRia.Utility;
using LanleLia.Core;
using ZentaRia.Localization;
using UnityEngine;

namespace LanleLia.UI
{
	public class ResultsScreen : ScreenBase
	{
		public override string Name { get { return "Results"; } }

		[SerializeField, UsedImplicitly] private TextMeshProUGUI _totalScoreText;
		[SerializeField, UsedImplicitly] private TextMeshProUGUI _stageText;
		[SerializeField, UsedImplicitly] private TextMeshProUGUI _correctMovesText;
		[SerializeField, UsedImplicitly] private TextMeshProUGUI _mistakesText;
		[SerializeField, UsedImplicitly] private TextMeshProUGUI _quickRounds;
		[SerializeField, UsedImplicitly] private TextMeshProUGUI _accurateRounds;

		private Game _finishedGame;
		/// <summary>
		/// Own click guard, cleared on every enable, so only the first button press per visit acts.
		/// </summary>
		private bool _beingHidden;

		private void OnEnable()
		{
			_beingHidden = false;
			// The same Game instance as last time means a return visit, so nothing is recounted or
			// resubmitted.
			if (Game.Current == _finishedGame)
				return;

			_finishedGame = Game.Current;

			GameStatistics.EndGame(LoseReasonDisplay.GetAutoLoseReasonKey());

			_totalScoreText.text = Game.Current.Score.ToString();
			_stageText.text = Localization.Get("results_stage") + " " + Game.Current.RoundIndex;
			_quickRounds.text = Game.Current.QuickRounds.ToString("0");
			_accurateRounds.text = Game.Current.AccurateRounds.ToString("0");

			var totalMoves = Game.Current.TotalErrorsMade + Game.Current.TotalCorrectActions;
			// Percentages round to whole numbers and are 0 when no moves were made; 8 correct and
			// 2 errors give 80% and 20%.
			_correctMovesText.text = string.Format("{0}\n{1:0}%", Localization.Get("correct_moves"), totalMoves == 0 ? 0 : (float)Game.Current.TotalCorrectActions / totalMoves * 100f);
			_mistakesText.text = string.Format("{0}\n{1:0}%", Localization.Get("mistakes"), totalMoves == 0 ? 0 : (float)Game.Current.TotalErrorsMade / totalMoves * 100f);

			ServerController.Instance.SetMyScore(Game.Current.Score);
			if (AppVersionProfile.Profile.ServerType == ServerController.ServerType.Production)
				SocialNetworkManager.PlatformNetwork.PublishScores(Game.Current.Score);

			AnalyticsHelper.GameFinished();
			SoundController.State = SoundController.SoundState.GameMenu;
		}
		
		[UsedImplicitly]
		public void ShareClick()
		{
			if (_beingHidden)
				return;

			_beingHidden = true;
			SoundController.PlayMenuSound(MenuSoundType.NextScreen);
			ScreenManager.ShowScreen(ScreenType.Share);
		}

		[UsedImplicitly]
		public void PlayAgainClick()
		{
			if (_beingHidden)
				return;

			_beingHidden = true;
			SoundController.PlayMenuSound(MenuSoundType.NextScreen);
			Game.Current.Destroy();
			AdController.IterateFullscreenAd().Done(shown => { ScreenManager.ShowScreen(ScreenType.PreLevel); });
			ShowPostGameScreens();
		}
		
		[UsedImplicitly]
		public void LeaderboardClick()
		{
			if (_beingHidden)
				return;

			_beingHidden = true;
			SoundController.PlayMenuSound(MenuSoundType.NextScreen);
			ScreenManager.ShowScreen(ScreenType.Leaderboard);
		}

		[UsedImplicitly]
		public void MenuClick()
		{
			if (_beingHidden)
				return;

			_beingHidden = true;
			SoundController.PlayMenuSound(MenuSoundType.Close);
			Game.Current.Destroy();
			AdController.IterateFullscreenAd().Done(shown => { ScreenManager.ShowScreen(ScreenType.MainMenu); });
			ShowPostGameScreens();
		}

		private void ShowPostGameScreens()
		{
			// The || stops at the first popup that shows, so the premium popup is tried only when
			// the like-the-game popup declines; the discard lets the expression stand as a
			// statement.
			var _ = DoYouLikeGamePopup.TryShow() || PremiumPopup.TryShow();
		}
	}
}
