/*
 * Shows the results of a finished round and then advances the game. On enable it reads the round's
 * time, accuracy, bonus time and score gain, shows the score without the gain and the time left,
 * moves the game to the next round and saves it. Two coroutines then animate the gains being
 * added. The previous game and its bonus time are remembered, so each visit shows only the bonus
 * earned since the last visit in the same game. Buttons lead to the rewarded ad path, the next
 * round or the results screen, and _beingHidden lets only one of them act.
 */
using System.Collections;
using LanleLia.Common;
using LanleLia.Core;
using JetBrains.Annotations;
using ZentaRia.Ads;
using ZentaRia.Localization;
using ZentaRia.Utility;
using TMPro;
using UnityEngine;

namespace LanleLia.UI
{
	internal class PostLevelScreen : ScreenBase
	{
		[SerializeField]
		private TextMeshProUGUI _roundIndexText;
		[SerializeField]
		private TextMeshProUGUI[] _timeElapsedText;
		[SerializeField]
		private TextMeshProUGUI[] _accuracyText;
		[SerializeField]
		private TextMeshProUGUI _timeBonusText;
		[SerializeField]
		private CountingNumbers _totalScoreNumbers;
		[SerializeField]
		private TextMeshProUGUI _scoreAddText;
		[SerializeField]
		private CountingNumbers _timeLeftNumbers;
		[SerializeField]
		private GameObject _continueButton;

		[SerializeField]
		private GameObject _watchAdButton;

		[SerializeField, UsedImplicitly]
		private GameObject _skipButton;
		
		[SerializeField, UsedImplicitly]
		private Animator _scoreIncreaseAnimator;
		[SerializeField, UsedImplicitly]
		private Animator _timeIncreaseAnimator;
		
		[SerializeField]
		private float _consumeIncreaseDelay = 1f;
		[SerializeField]
		private float _consumeIncreaseDelayNext = 0.2f;
		[SerializeField]
		private float _scoreIncreaseDelay = 0.4f;
		[SerializeField]
		private float _timeIncreaseDelay = 0.4f;

		/// <summary>
		/// Cleared on enable; the ad path clears it again after the ad completes.
		/// </summary>
		private bool _beingHidden;
		private bool _canWatchAd;

		private const string ConsumeTrigger = "consume";

		private float _timeIncrease;
		private int _scoreIncrease;
		private int _score;
		/// <summary>
		/// Read before NextRound is called in OnEnable.
		/// </summary>
		private float _timeForNextStage;

		public override string Name => "Post Level";

		private Game _prevGame;
		/// <summary>
		/// BonusTime is cumulative. With a bonus of 5 on the previous visit and 8 now, the screen
		/// shows +3 and the time counter starts at the round time plus 5.
		/// </summary>
		private float _prevBonusTime;

		private void OnEnable()
		{
			// A different game instance means no earlier bonus has been shown, so the baseline
			// restarts at zero.
			if (Game.Current != _prevGame)
			{
				_prevBonusTime = 0;
			}

			_canWatchAd = Game.Current.CanWatchAd;
			_timeIncrease = Game.Current.BonusTime - _prevBonusTime;
			_scoreIncrease = Game.Current.RoundScoreIncrease;
			
			_roundIndexText.text = Localization.Get("rule") + " " + Game.Current.CurrentDifficulityRoundIndex.ToString();
			foreach (TextMeshProUGUI timeElapsedText in _timeElapsedText)
			{
				timeElapsedText.text = Game.Current.RoundTimeWasted.ToString("0.00") + " " + Localization.Get("seconds_short");
			}
			
			foreach (TextMeshProUGUI accuracyText in _accuracyText)
			{
				accuracyText.text = Localization.Get(Game.Current.ErrorBonus.NameKey);
			}

			// The format "+0;-0" adds an explicit plus to positive values, so 3 becomes "+3" and
			// -2 becomes "-2"; zero uses the first section and gives "+0".
			_timeBonusText.text = _timeIncrease.ToString("+0;-0") + " " + Localization.Get("seconds_short");
			
			// The counter starts at the score before this round, so CountTo later animates up to
			// the full score.
			_totalScoreNumbers.SetInstant(Game.Current.Score - _scoreIncrease);
			_scoreAddText.text = "+" + _scoreIncrease;
			_timeLeftNumbers.SetInstant(Game.Current.Difficulty.RoundTime + _prevBonusTime);

			_watchAdButton.SetActive(_canWatchAd);
			_skipButton.SetActive(_canWatchAd);
			_continueButton.SetActive(!_canWatchAd);

			// The counting targets are read here, before NextRound is called below.
			_score = Game.Current.Score;
			_timeForNextStage = Game.Current.TimeForNextStage;
			
			AnalyticsHelper.LevelFinished();

			SoundController.State = SoundController.SoundState.GameMenu;

			// NextRound and SaveState run while this screen opens, so the saved game already
			// points at the next round while the results are still on screen.
			Game.Current.NextRound();
			SavedGame.Current.SaveState();
			
			_beingHidden = false;

			_prevGame = Game.Current;
			
			_prevBonusTime = Game.Current.BonusTime;
			
			StartCoroutine(ShowScoreIncreaseCoroutine());
			StartCoroutine(ShowTimeIncreaseCoroutine());
		}

		public void WatchAdClick()
		{
			if (_beingHidden)
				return;

			if (_canWatchAd)
			{
				_beingHidden = true;
				// The ad result is not checked, and the SaveMe screen opens whenever the promise
				// completes.
				AskSaveMePopup.ShowRewardedAdWithRetry().Done(res =>
				{
					_beingHidden = false;
					ScreenManager.ShowScreen(ScreenType.SaveMe);
				});
			}
			else
			{
				NextStageClick();
			}
		}
		
		public void NextStageClick()
		{
			if (_beingHidden)
				return;

			_beingHidden = true;

			SoundController.PlayMenuSound(MenuSoundType.NextScreen);
			AdController.IterateFullscreenAd().Done(shown => ScreenManager.ShowScreen(ScreenType.PreLevel));
		}

		public void CompleteClick()
		{
			if (_beingHidden)
				return;

			_beingHidden = true;

			SoundController.PlayMenuSound(MenuSoundType.NextScreen);
			SavedGame.ClearSavedState();
			AdController.IterateFullscreenAd().Done(shown => ScreenManager.ShowScreen(ScreenType.Results));
		}

		/// <summary>
		/// Waits _scoreIncreaseDelay, triggers show, waits _consumeIncreaseDelay, triggers consume,
		/// waits _consumeIncreaseDelayNext and then counts. With the defaults, counting starts 0.4
		/// + 1 + 0.2 = 1.6 seconds after enable.
		/// </summary>
		private IEnumerator ShowScoreIncreaseCoroutine()
		{
			yield return new WaitForSeconds(_scoreIncreaseDelay);
			_scoreIncreaseAnimator.SetTrigger(ShowTrigger);
			yield return new WaitForSeconds(_consumeIncreaseDelay);
			_scoreIncreaseAnimator.SetTrigger(ConsumeTrigger);
			yield return new WaitForSeconds(_consumeIncreaseDelayNext);
			_totalScoreNumbers.CountTo(_score);
		}

		/// <summary>
		/// Follows the same sequence for time, counting from the round time plus the previous bonus
		/// up to _timeForNextStage.
		/// </summary>
		private IEnumerator ShowTimeIncreaseCoroutine()
		{
			yield return new WaitForSeconds(_timeIncreaseDelay);
			_timeIncreaseAnimator.SetTrigger(ShowTrigger);
			yield return new WaitForSeconds(_consumeIncreaseDelay);
			_timeIncreaseAnimator.SetTrigger(ConsumeTrigger);
			yield return new WaitForSeconds(_consumeIncreaseDelayNext);
			_timeLeftNumbers.CountTo(_timeForNextStage);
		}
	}
}
