/*
 * In the Unity editor, this watches the ScreenManager each frame and, when the popup or screen
 * type changes, starts the coroutine mapped to the new type. It keeps a copy of the game's rules:
 * the copy is cleared on the main menu and results screens and extended on each pre-level screen.
 * On the game screen, one loop finds a rule that some cell can satisfy. It then clicks a matching
 * cell or triggers Sing or Shake, with random misclicks and deliberate timeouts, until every cell
 * is inactive or the game moves to a post-level, results or main menu screen. Speed scales the
 * click pace, and a Speed of zero stops all automated input.
 */
namespace LanleLia.Core
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using JetBrains.Annotations;
	using ZentaRia.Utility;
	using UI;
	using UnityEngine;
	using Debug = UnityEngine.Debug;
	using Random = UnityEngine.Random;

	public class BotPlayer : MonoBehaviour
	{
		/// <summary>
		/// Set in Awake and cleared in OnDestroy, so an instance that wakes later replaces an
		/// earlier one.
		/// </summary>
		public static BotPlayer Instance { get; private set; }
		public float Speed { get; set; }

		/// <summary>
		/// The configured interval is divided by Speed and floored at 0.05 s: 0.2 / 2 gives 0.1 s,
		/// while 0.2 / 10 gives 0.02, which is raised to 0.05.
		/// </summary>
		private float CardClickInterval => Mathf.Max(0.05f, _cardClickInterval / Speed);
		/// <summary>
		/// Screen tracking and rule bookkeeping still run when this is false; only clicks and start
		/// or next presses are skipped.
		/// </summary>
		private bool Enabled => !Mathf.Approximately(Speed, 0f);

		[SerializeField, UsedImplicitly(ImplicitUseKindFlags.Assign)]
		private float _preLevelScreenDelay = 2f;
		[SerializeField, UsedImplicitly(ImplicitUseKindFlags.Assign)]
		private float _postLevelScreenDelay = 2f;
		[SerializeField, UsedImplicitly(ImplicitUseKindFlags.Assign)]
		private float _cardClickInterval = 0.2f;
		[SerializeField, UsedImplicitly(ImplicitUseKindFlags.Assign)]
		private float _misclickChance = 0.025f;
		[SerializeField, UsedImplicitly(ImplicitUseKindFlags.Assign)]
		private float _timeOutChance = 0.0015625f;
		[SerializeField, UsedImplicitly(ImplicitUseKindFlags.Assign)]
		private float _saveMeChance = 0.75f;

		/// <summary>
		/// Prevents a second click loop from starting while one is still running.
		/// </summary>
		private bool _inGame;
		/// <summary>
		/// Mirrors Game.Current.Rules level by level.
		/// </summary>
		private List<Rule> _rules = new List<Rule>();

		private ScreenType _prevScreen;
		private PopupType _prevPopup;
		private Dictionary<ScreenType, Func<IEnumerator>> _screenShowCoroutines;
		private Dictionary<PopupType, Func<IEnumerator>> _popupShowCoroutines;

		private void Awake()
		{
			Instance = this;
			_screenShowCoroutines = new Dictionary<ScreenType, Func<IEnumerator>>
			                        {
				                        { ScreenType.MainMenu, MainScreenCoroutine },
				                        { ScreenType.Game, GameScreenCoroutine },
				                        { ScreenType.PreLevel, PreLevelScreenCoroutine },
				                        { ScreenType.PostLevel, PostLevelScreenCoroutine },
				                        { ScreenType.Results, ResultsScreenCoroutine },
				                        { ScreenType.SaveMe, SaveMeCoroutine },
				                        { ScreenType.Pause, PauseCoroutine }
			                        };
			_popupShowCoroutines = new Dictionary<PopupType, Func<IEnumerator>>
			                       {
				                       { PopupType.Ok, OkCoroutine },
				                       { PopupType.YesNo, YesNoCoroutine },
				                       { PopupType.AskSaveMe, AskSaveMeCoroutine }
			                       };
		}

		private void OnDestroy()
		{
			Instance = null;
		}

		private void Update()
		{
			if (!Application.isEditor)
			{
				return;
			}

			PopupType popup = ScreenManager.CurrentPopup == null ? PopupType.None : ScreenManager.CurrentPopup.Type;
			ScreenType screen = ScreenManager.CurrentScreen == null ? ScreenType.Game : ScreenManager.CurrentScreen.Type;
			
			// A popup change is handled first, and _prevScreen is left alone, so a screen change
			// in the same frame is still picked up on a later frame.
			if (_prevPopup != popup)
			{
				// Types with no entry, such as None, only update the stored value.
				if (_popupShowCoroutines.ContainsKey(popup))
				{
					StartCoroutine(_popupShowCoroutines[popup]());
				}
				_prevPopup = popup;
			}
			else if (_prevScreen != screen)
			{
				if (_screenShowCoroutines.ContainsKey(screen))
				{
					StartCoroutine(_screenShowCoroutines[screen]());
				}
				_prevScreen = screen;
			}
		}

		private IEnumerator OkCoroutine()
		{
			yield break;
		}

		private IEnumerator YesNoCoroutine()
		{
			yield break;
		}

		private IEnumerator PauseCoroutine()
		{
			yield break;
		}

		private IEnumerator AskSaveMeCoroutine()
		{
			yield break;
		}

		private IEnumerator SaveMeCoroutine()
		{
			yield break;
		}

		private IEnumerator MainScreenCoroutine()
		{
			// Resetting here makes the next pre-level screen rebuild the rule list from the game.
			_rules.Clear();
			yield break;
		}

		private IEnumerator ResultsScreenCoroutine()
		{
			_rules.Clear();
			yield break;
		}

		private IEnumerator PreLevelScreenCoroutine()
		{
			if (Game.Current == null || Game.Current.Rules == null)
			{
				yield break;
			}

			// If the game has fewer rules than are tracked, a new run has started, so tracking
			// restarts from empty.
			if (Game.Current.Rules.Count < _rules.Count)
			{
				Debug.Log("BotPlayer: Difficulty changed");
				_rules.Clear();
			}

			// Normally the game gains one rule per level. Any other gap copies every missing rule
			// in order: with 3 game rules and 0 tracked, 3 - 1 = 2 ≠ 0, so rules 0, 1 and 2 are
			// added.
			if (Game.Current.Rules.Count - 1 != _rules.Count)
			{
				Debug.Log("BotPlayer: Loading game");
				while (Game.Current.Rules.Count != _rules.Count)
				{
					_rules.Add(Game.Current.Rules[_rules.Count]);
				}
			}
			else
			{
				_rules.Add(Game.Current.Rules.Last());
			}

			if (Enabled)
			{
				yield return new WaitForSeconds(_preLevelScreenDelay);
				// The cast yields null if another screen is now shown, and then nothing is
				// clicked.
				var screen = ScreenManager.CurrentScreen.Screen as PreLevelScreen;
				if (screen != null)
				{
					screen.StartClick();
				}
			}
		}

		private IEnumerator PostLevelScreenCoroutine()
		{
			if (Enabled)
			{
				yield return new WaitForSeconds(_postLevelScreenDelay);
				var screen = ScreenManager.CurrentScreen.Screen as PostLevelScreen;
				if (screen != null)
				{
					screen.NextStageClick();
				}
			}
		}

		private IEnumerator GameScreenCoroutine()
		{
			if (_inGame)
			{
				yield break;
			}

			_inGame = true;

			yield return new WaitForSeconds(1f);

			while (true)
			{
				// When no game screen is ready, this waits frame by frame. An end screen stops the
				// loop; otherwise it waits another second after the game screen returns.
				if (ScreenManager.CurrentScreen.Type != ScreenType.Game || !(ScreenManager.CurrentScreen.Screen is GameScreen))
				{
					while (ScreenManager.CurrentScreen.Type != ScreenType.Game)
					{
						if (ScreenManager.CurrentScreen.Type == ScreenType.PostLevel ||
						    ScreenManager.CurrentScreen.Type == ScreenType.Results ||
						    ScreenManager.CurrentScreen.Type == ScreenType.MainMenu)
						{
							break;
						}
						yield return null;
					}
					if (ScreenManager.CurrentScreen.Type == ScreenType.PostLevel ||
					    ScreenManager.CurrentScreen.Type == ScreenType.Results ||
					    ScreenManager.CurrentScreen.Type == ScreenType.MainMenu)
					{
						break;
					}
					yield return new WaitForSeconds(1f);
				}

				var gameScreen = ScreenManager.CurrentScreen.Screen as GameScreen;
				if (gameScreen == null)
				{
					// Goes back to the check above, which waits a second when the screen is still
					// not a GameScreen.
					continue;
				}

				Cell[] cells = gameScreen.CellGrid.Cells.Cast<Cell>().ToArray();

				Rule currentRule = null;
				// Searches from the current rule back to the first for one some cell accepts; if
				// none does, currentRule is left null.
				for (var i = (int) Game.Current.RuleIndex; i >= 0; i--)
				{
					if (cells.Any(c => c.CanBeClicked(Game.Current.Rules[i])))
					{
						currentRule = Game.Current.Rules[i];
						break;
					}
				}

				// This is checked before the null rule, so a finished grid ends the round instead
				// of being logged as an error.
				if (cells.All(c => !c.IsActive))
				{
					Debug.Log("BotPlayer: All cells clicked. Round finished.");
					break;
				}

				if (currentRule == null)
				{
					// An active cell exists here because the all-inactive case has already left
					// the loop.
					Cell cell = cells.First(c => c.IsActive);
					LogErrorVerbose($"BotPlayer: Unable to click on card {Game.Current.Table[cell.X, cell.Y]} for rule {Game.Current.Rule}");
					break;
				}

				if (Enabled)
				{
					// A timeout stops all input until the game leaves the Playing state, then
					// pauses one second.
					if (Random.value < _timeOutChance)
					{
						Debug.Log("BotPlayer: Waiting for timeout");
						while (Game.Current.State == GameState.Playing)
						{
							yield return null;
						}

						yield return new WaitForSeconds(1f);
					}
					else if (Random.value < _misclickChance)
					{
						Debug.Log("BotPlayer: Making misclick");
						// A misclick picks any clickable cell, ignoring whether its card satisfies
						// the rule; the rule found above leaves at least one.
						Cell cell = cells.Where(c => c.CanBeClicked(currentRule)).Random();
						cell.OnClick();
					}
					else if (currentRule.Action == PlayerAction.Sing)
					{
						// Sing and Shake act on the game screen as a whole, so the cell
						// coordinates are passed as 0, 0.
						GameScreen.TryAct(PlayerAction.Sing, 0, 0);
					}
					else if (currentRule.Action == PlayerAction.Shake)
					{
						GameScreen.TryAct(PlayerAction.Shake, 0, 0);
					}
					else
					{
						Cell cell = cells.Where(c => IsCellSatisfying(c, currentRule)).Random();
						cell.OnClick();
					}
				}

				// Outside Playing, or when disabled, polls every 0.1 s instead of the click interval.
				yield return new WaitForSeconds(Enabled && Game.Current.State == GameState.Playing ? CardClickInterval : 0.1f);
			}

			// Cleared once the loop ends, so the next Game screen can start a new loop.
			_inGame = false;
		}

		/// <summary>
		/// True only when the cell is clickable for the rule, holds a card, and the rule accepts
		/// that card; a clickable cell with no card is logged and rejected.
		/// </summary>
		private bool IsCellSatisfying(Cell cell, Rule rule)
		{
			Card card = Game.Current.Table[cell.X, cell.Y];

			if (!cell.CanBeClicked(rule))
			{
				return false;
			}

			if (cell.CanBeClicked(rule) && card == null)
			{
				LogErrorVerbose($"BotPlayer: cell.CanBeClicked && card == null. Cell: {{ X = {cell.X}, Y = {cell.Y} }}");
				return false;
			}

			return rule.IsSatisfying(card);
		}

		private void LogErrorVerbose(string error)
		{
			Debug.LogException(new Exception(error));
		}
	}
}
