/*
 * Prepares and starts a round. On enable it creates a new game if none exists or the last one is
 * over, shows the latest rule and its notice, opens the how-to-play screen while its prefs key is
 * absent, and repeats a random character sound. Start waits up to MaxTableGenerationWaitTime for
 * the table generator to find a best seed, animating a generating label, and then builds the table
 * from the best seed available and opens the game screen. If creating the game fails, the saved
 * state is cleared, the game is destroyed and the main menu opens one frame later.
 */
using System;
using System.Collections;
using System.Linq;
using LanleLia.Common;
using LanleLia.Core;
using ZentaRia.Localization;
using ZentaRia.Utility;
using TMPro;
using UnityEngine;

namespace LanleLia.UI
{
	internal class PreLevelScreen : ScreenBase
	{
		[SerializeField]
		private TextMeshProUGUI _roundIndexText;
		[SerializeField]
		private TextMeshProUGUI _ruleText;
		[SerializeField]
		private TextMeshProUGUI _departmentNotice;
		[SerializeField]
		private TextMeshProUGUI _generatingText;
		[SerializeField]
		private GameConfig _config;
		
		private Coroutine _startGameCoroutine;

		private const float MaxTableGenerationWaitTime = 3f;
		private const string HowToPlayShownKey = "LanleLia.HowToPlayShown";

		public override string Name => "Pre Level";
		
		private void OnEnable()
		{
			if (Game.Current == null || Game.Current.IsOver)
			{
				try
				{
					Game.Create<NextRoundStatisticsSavedGame>(_config.InitialRounds, _config);
					
					// A game created with no rules is advanced once, so Rules.Last() below has an
					// element.
					if (Game.Current.Rules.Count == 0)
						Game.Current.NextRound();
					
					if (Game.Current.State != GameState.Playing)
						throw new Exception("Game.Current.State != GameState.Playing");
				}
				catch (Exception ex)
				{
					Debug.LogException(ex);
					
					SavedGame.ClearSavedState();
					Game.Current.Destroy();
					// The screen change is deferred by one frame through the coroutine.
					StartCoroutine(MainMenuCoroutine());
					return;
				}
				
				DoYouLikeGamePopup.GameStarted();
				RateGameScreen.GameStarted();
				
				AnalyticsHelper.GameStarted();
				TableGenerator.Instance.Restart(false);
			}
			
			if (Game.Current.DifficultyIncreased)
			{
				ScreenManager.ShowPopup(PopupType.Ok, "difficulity_increased");
			}
			
			_ruleText.text = Game.Current.Rules.Last().ToString();
			_roundIndexText.text = Localization.Get("rule") + " " + Game.Current.CurrentDifficulityRoundIndex.ToString();
			_departmentNotice.text = Localization.GetSafe(Game.Current.Rules.Last().DepartmentNoticeKey);

			_startGameCoroutine = null;
			
			_generatingText.enabled = false;
			
			SoundController.State = SoundController.SoundState.GameMenu;

			if (!EncryptedPlayerPrefs.HasKey(HowToPlayShownKey))
				StartCoroutine(HelpCoroutine());

			StartCoroutine(CharacterSoundCoroutine());
		}

		private IEnumerator HelpCoroutine()
		{
			// After one frame the key is stored before the screen is shown, so the help screen
			// opens only while the key is absent.
			yield return null;
			EncryptedPlayerPrefs.SetObject(HowToPlayShownKey, 1);
			ScreenManager.ShowScreen(ScreenType.HowToPlay);
		}

		private IEnumerator MainMenuCoroutine()
		{
			yield return null;
			ScreenManager.ShowScreen(ScreenType.MainMenu);
		}
		
		public void StartClick()
		{
			if (IsBeingHidden)
				return;

			// The field is non-null while a start is pending, which blocks repeated clicks;
			// OnEnable resets it.
			if (_startGameCoroutine != null)
				return;

			_startGameCoroutine = StartCoroutine(StartGameCoroutine());
		}

		private IEnumerator StartGameCoroutine()
		{
			if (!TableGenerator.Instance.BestSeedFound)
			{
				float waitStartTime = Time.realtimeSinceStartup;
				TableGenerator.Instance.UseMaximumTime = true;
				
				var dotWait = new WaitForSeconds(0.3f);
				int dotCount = 0;

				_generatingText.enabled = true;
				// The loop ends when a best seed is found or when MaxTableGenerationWaitTime
				// seconds of real time have passed, and the game then uses BestSeed either way.
				while (!TableGenerator.Instance.BestSeedFound && Time.realtimeSinceStartup < waitStartTime + MaxTableGenerationWaitTime)
				{
					_generatingText.text =
						Localization.Get("generating") +
						Enumerable.Repeat(".", dotCount).Aggregate(string.Empty, (acc, d) => acc + d);
					
					// dotCount cycles through 0, 1, 2, 3, 0, so the label shows from no dots up to
					// three dots.
					dotCount++;
					if (dotCount > 3)
						dotCount = 0;
					
					yield return dotWait;
				}
			}
			
			Game.Current.GenerateTable(TableGenerator.Instance.BestSeed);
			// The generator is restarted once its seed has been used for this table.
			TableGenerator.Instance.Restart(true);
			
			SoundController.PlayMenuSound(MenuSoundType.NextScreen);

			ScreenManager.ShowScreen(ScreenType.Game);
		}

		private IEnumerator CharacterSoundCoroutine()
		{
			// With no character sounds the coroutine ends at once. Otherwise it plays a random
			// sound every repeat interval until the screen's coroutines stop.
			if (Game.Current.Rule.PreLevelIcon.CharacterSounds.Count == 0)
				yield break;
			
			yield return new WaitForSeconds(SoundController.Config.CharacterSoundDelay);

			while (true)
			{
				SoundController.PlaySoundEffect(Game.Current.Rule.PreLevelIcon.CharacterSounds.Random());
				yield return new WaitForSeconds(SoundController.Config.CharacterSoundRepeatInterval);
			}
		}
	}
}
