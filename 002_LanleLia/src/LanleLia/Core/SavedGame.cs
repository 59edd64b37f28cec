/*
 * Keeps a replayable log of the game's steps so a run can be saved and restored. Each override of
 * TryAct, Update, SaveMe, NextRound and GenerateTable adds an action to _actions and then lets the
 * base Game do the work. GenerateGameSave turns that list into a Base64 string, and SetGameSave
 * stores it together with CurrentSaveVersion. Init reads the list back and feeds every action
 * through the same overrides to rebuild the game. A loss, a loss on time or a whole-game win
 * deletes the stored actions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZentaRia.Utility;

namespace LanleLia.Core
{
	/// <summary>
	/// Saves/loads game action list
	/// </summary>
	public class SavedGame : Game
	{
		private const string ActionsKey = "Game.Actions";
		/// <summary>
		/// Saved progress counts only while the value under this key equals CurrentSaveVersion, so
		/// changing that constant makes older saves ignored.
		/// </summary>
		private const string SaveVersionKey = "bnf03n92nt975bckn48xhwond8";
		public const string CurrentSaveVersion = "1";

		private List<GameAction> _actions = new List<GameAction>();

		public SavedGame()
		{
		}

		public static SavedGame Current
		{
			get { return Game.Current as SavedGame; }
		}

		public static bool ProgressSaved
		{
			get
			{
				return EncryptedPlayerPrefs.HasKey(ActionsKey) &&
				       EncryptedPlayerPrefs.GetObject<string>(SaveVersionKey, null) == CurrentSaveVersion;
			}
		}

		public override void Init(List<RoundBox> roundBoxes, GameConfig config)
		{
			// The saved text is read and decoded before base.Init runs, so the replay below starts
			// from a freshly initialised game.
			var actionListTxt = ProgressSaved ? EncryptedPlayerPrefs.GetObject<string>(ActionsKey) : null;
			var actionList = actionListTxt != null ? GameActionSerializer.Deserialize(Convert.FromBase64String(actionListTxt)) : null;

			base.Init(roundBoxes, config);

			if (actionList != null && actionList.Count > 0)
			{
				for (var i = 0; i < actionList.Count; ++i)
				{
					var action = actionList[i];

					var tryActAction = action as TryActAction;
					if (tryActAction != null)
					{
						TryAct(tryActAction.Action, tryActAction.CardX, tryActAction.CardY);
					}

					var updateAction = action as UpdateAction;
					if (updateAction != null)
					{
						Update(updateAction.DeltaTime);
					}

					var saveMeAction = action as SaveMeAction;
					if (saveMeAction != null)
					{
						SaveMe();
					}

					var generateTableAction = action as GenerateTableAction;
					if (generateTableAction != null)
					{
						// When table generation is the last saved step, it is replayed with a seed
						// of -1 instead of the stored seed.
						if (i == actionList.Count - 1)
						{
							generateTableAction.TableSeed = -1;
						}
						GenerateTable(generateTableAction.TableSeed);
					}

					var nextRoundAction = action as NextRoundAction;
					if (nextRoundAction != null)
					{
						// The saved indices go by ref, so base.NextRound receives them and may
						// write back into the loaded action.
						NextRound(ref nextRoundAction.RoundIndex, ref nextRoundAction.RuleIndex, ref nextRoundAction.DescriptionIndex, ref nextRoundAction.RandomRoundIndex);
					}
				}
				// Replay went through the recording overrides and built up its own list. That list
				// is replaced by the loaded actions as they stand after replay.
				_actions = actionList;
			}
		}

		public override GameActResult TryAct(PlayerAction action, int cardX = 0, int cardY = 0)
		{
			// The step is logged before the base call, so it is recorded even when the result is
			// NoAction.
			_actions.Add(new TryActAction { Action = action, CardX = cardX, CardY = cardY });

			var result =  base.TryAct(action, cardX, cardY);
			if (State == GameState.LostByAction || State == GameState.WonWholeGame)
			{
				ClearSavedState();
			}
			return result;
		}

		public override bool Update(float deltaTime)
		{
			if (!base.Update(deltaTime))
			{
				return false;
			}

			// Back-to-back updates merge into one entry. For example, three frames of 0.016 give a
			// single UpdateAction with DeltaTime 0.048. An update that base rejects is never
			// logged.
			var lastUpdateAction = _actions.Count == 0 ? null : _actions.Last() as UpdateAction;

			if (lastUpdateAction != null)
			{
				lastUpdateAction.DeltaTime += deltaTime;
			}
			else
			{
				_actions.Add(new UpdateAction { DeltaTime = deltaTime });
			}

			if (State == GameState.LostByTime)
			{
				ClearSavedState();
			}

			return true;
		}

		public override void SaveMe()
		{
			// CanWatchAd is checked before base.SaveMe runs, and only then is the step recorded.
			if (CanWatchAd)
			{
				_actions.Add(new SaveMeAction());
			}
			base.SaveMe();
		}

		public override void NextRound(ref int roundIndex, ref int ruleIndex, ref int descriptionIndex, ref int randomRoundIndex)
		{
			var action = new NextRoundAction();
			// The action is added before the base call so it comes ahead of anything logged while
			// base runs. Its fields are filled afterwards so they hold the values base wrote
			// through the refs.
			_actions.Add(action);
			base.NextRound(ref roundIndex, ref ruleIndex, ref descriptionIndex, ref randomRoundIndex);
			action.RoundIndex = roundIndex;
			action.RuleIndex = ruleIndex;
			action.DescriptionIndex = descriptionIndex;
			action.RandomRoundIndex = randomRoundIndex;
		}

		public override void GenerateTable(int tableSeed)
		{
			var action = new GenerateTableAction();
			// Same order as NextRound: the list position is reserved first, and the seed is stored
			// after base has run.
			_actions.Add(action);
			base.GenerateTable(tableSeed);
			action.TableSeed = tableSeed;
		}

		protected override bool EndGame(ref int roundIndex)
		{
			var result = base.EndGame(ref roundIndex);

			if (State == GameState.WonWholeGame)
			{
				ClearSavedState();
			}

			return result;
		}

		public string GenerateGameSave()
		{
			// Exact reverse of the decoding in Init: the actions are serialized to bytes, then
			// Base64-encoded.
			return Convert.ToBase64String(GameActionSerializer.Serialize(_actions));
		}

		public static void SetGameSave(string save)
		{
			EncryptedPlayerPrefs.SetObject(ActionsKey, save);
			// The version is written with every save so ProgressSaved accepts the stored actions.
			EncryptedPlayerPrefs.SetObject(SaveVersionKey, CurrentSaveVersion);
		}

		public void SaveState()
		{
			SetGameSave(GenerateGameSave());
		}

		public static void ClearSavedState()
		{
			// Only the actions are deleted. ProgressSaved still turns false because it needs both
			// keys.
			EncryptedPlayerPrefs.DeleteKey(ActionsKey);
		}
	}
}
