/*
 * Runs one session of a round-based card-matching game held in a static singleton. Create builds
 * it, NextRound picks the next round box and adds a rule, and GenerateTable builds the card grid.
 * TryAct and Update then drive play until CheckWin or a loss ends the round. Rules pile up within
 * a difficulty, and a round is won only when, newest first, no cards match any of them. Random
 * choices are written back through ref indices or taken as a seed, so recorded values reproduce
 * the same choices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using ZentaRia.Utility;
using UnityEngine;
using Random = UnityEngine.Random;

namespace LanleLia.Core
{
	public class Game
	{
		protected GameConfig _config;
		protected List<RoundBox> _initialRoundBoxes;
		/// <summary>
		/// Round in which an ad was last watched; null until the first ad, which CanWatchAd reads
		/// as no wait yet.
		/// </summary>
		protected ProtectedInt? _adWatchedRound;
		protected ProtectedInt _roundStartScore;
		/// <summary>
		/// Extra allowed errors carried across rounds and added to MaxErrors in NextRound; each
		/// failed action spends one while any remain.
		/// </summary>
		protected ProtectedInt _bonusTries;
		/// <summary>
		/// Seconds added to every round's base time; round-end bonuses and ads grow it, and
		/// ConsumeExcessTime trims it to fit MaxRoundDuration.
		/// </summary>
		protected ProtectedFloat _bonusTime;
		/// <summary>
		/// Icons unlocked so far, each with the number of rounds it has been available; only those
		/// opened at the current difficulty feed table generation.
		/// </summary>
		private List<IconUnlockInfo> _availableIcons = new List<IconUnlockInfo>();
		/// <summary>
		/// Chance, kept within 0..1, that the next round is swapped for a random round.
		/// </summary>
		private float _randomRoundProbability;
		/// <summary>
		/// Picks per rule for the whole game; it is not cleared when difficulty rises.
		/// </summary>
		private Dictionary<Rule, int> _ruleUsageCount = new Dictionary<Rule, int>();
		
		public static Game Current { get; protected set; }

		public GameState State { get; protected set; }

		public ProtectedInt Score { get; protected set; }

		public List<Rule> Rules { get; protected set; }

		public Table Table { get; protected set; }
		
		[CanBeNull]
		public RoundBox RoundBox { get; protected set; }

		public ProtectedFloat TimeRemaining { get; protected set; }

		public ProtectedFloat TotalRoundTime { get; protected set; }

		public ProtectedFloat RoundTimeWasted { get; protected set; }

		/// <summary>
		/// Holds the elapsed round time (RoundTimeWasted) at the last correct action, not a clock
		/// time.
		/// </summary>
		public float LastSuccessfullActionTime { get; protected set; }

		public ProtectedInt RoundIndex { get; protected set; }

		[JetBrains.Annotations.CanBeNull]
		public GameConfig.ErrorBonus ErrorBonus { get; protected set; }

		[JetBrains.Annotations.CanBeNull]
		public GameConfig.TimeBonus TimeBonus { get; protected set; }

		public ProtectedInt TotalCorrectActions { get; protected set; }

		public ProtectedInt RoundCorrectActions { get; protected set; }

		public ProtectedInt TotalErrorsMade { get; protected set; }

		public ProtectedInt RoundErrorsMade { get; protected set; }

		public ProtectedInt RuleIndex { get; protected set; }

		public ProtectedInt MaxErrors { get; protected set; }

		public ProtectedInt DifficulityIndex { get; protected set; }

		public ProtectedInt CurrentDifficulityRoundIndex { get; protected set; }

		public ProtectedInt QuickRounds { get; protected set; }

		public ProtectedInt AccurateRounds { get; protected set; }

		public Card LastClickedCard { get; protected set; }

		public bool DifficultyIncreased { get; protected set; }

		public bool CanWatchAd
		{
			// Example: MinAdRound 3 and RoundsBetweenAds 2, with an ad in round 4, allow the next
			// ad in round 6.
			get { return RoundIndex >= _config.MinAdRound && (!_adWatchedRound.HasValue || _adWatchedRound.Value + _config.RoundsBetweenAds <= RoundIndex); }
		}

		public GameConfig.Difficulity Difficulty { get { return _config.Difficulities[DifficulityIndex]; } }

		public bool IsOver { get { return State == GameState.LostByAction || State == GameState.LostByTime || State == GameState.WonWholeGame; } }

		public int RoundScoreIncrease { get { return Score - _roundStartScore; } }

		public float TimeForNextStage { get { return Mathf.Min(NextStageDifficulity.RoundTime + _bonusTime, _config.MaxRoundDuration); } }

		public float MaxRoundDuration { get { return _config.MaxRoundDuration; } }

		public string RuleLoseTextKey { get { return State == GameState.WonWholeGame ? _config.WonWholeGameTextKey : CurrentRule.LoseTextKey; } }

		public string RuleDescriptionTextKey { get { return CurrentRule.DescriptionTextKey; } }
		
		[CanBeNull]
		public Rule Rule
		{
			get
			{
				// Null when there are no rules or RuleIndex is out of range, e.g. -1 after
				// CheckWin has stepped past the oldest rule.
				return Rules.Count == 0 || RuleIndex >= Rules.Count || RuleIndex < 0
					? null
					: Rules[RuleIndex];
			}
		}

		public float BonusTime { get { return _bonusTime; } }
		
		public float AdTimeBonus { get { return _config.AdBonusTime; } }

		/// <summary>
		/// Prefers the rule the table is being checked against, which CheckWin may have moved back
		/// to an older rule.
		/// </summary>
		protected Rule CurrentRule { get { return Table != null ? Table.Rule : Rule; } }

		[CanBeNull]
		public Round Round { get { return RoundBox == null ? null : RoundBox.Round; } }

		public GameConfig.Difficulity NextStageDifficulity
		{
			get
			{
				int tempInd = -1;
				// Moves to the next difficulty only when the current box has no successor and a
				// higher difficulty exists, as NextRound and EndGame will do.
				var nextDiffInd = RoundBox != null && RoundBox.GetNext(ref tempInd) == null && DifficulityIndex + 1 < _config.Difficulities.Count
					? DifficulityIndex + 1
					: DifficulityIndex;
				return _config.Difficulities[nextDiffInd];
			}
		}

		public virtual void Init(List<RoundBox> roundBoxes, GameConfig config)
		{
			Rules = new List<Rule>();
			_config = config;
			State = GameState.Playing;
			_initialRoundBoxes = roundBoxes;
		}

		public static void Create<T>(List<RoundBox> roundBoxes, GameConfig config) where T : Game, new()
		{
			Current = new T();
			Current.Init(roundBoxes, config);
		}

		public virtual GameActResult TryAct(PlayerAction action, int cardX = 0, int cardY = 0)
		{
			// Checked first so that a table with no matches left ends the round before the action
			// is judged.
			if (CheckWin())
			{
				return GameActResult.NoAction;
			}

			// A non-click action is refused while the active rule wants clicks.
			if (State != GameState.Playing || (action != PlayerAction.Click && Table.Rule.Action == PlayerAction.Click))
			{
				return GameActResult.NoAction;
			}

			if (action == PlayerAction.Click)
			{
				LastClickedCard = Table[cardX, cardY];
			}

			int removedCount;
			var result = Table.TryAct(action, out removedCount, cardX, cardY);

			if (result == GameActResult.Success)
			{
				TotalCorrectActions++;
				RoundCorrectActions++;
				Score += Difficulty.ScoreMultiplier;
				LastSuccessfullActionTime = RoundTimeWasted;
			}
			else if (result == GameActResult.Failure)
			{
				// MaxErrors for this round was fixed in NextRound, so spending a bonus try here
				// only lowers the limit of later rounds.
				if (_bonusTries > 0)
				{
					_bonusTries--;
				}

				TotalErrorsMade++;
				RoundErrorsMade++;
				
				// Example: difficulty MaxErrors 2 plus 1 bonus try gives a limit of 3, so the
				// third error loses the round.
				if (RoundErrorsMade >= MaxErrors)
				{
					State = GameState.LostByAction;
				}
			}

			// Runs again because a correct action may have removed the last matching card.
			CheckWin();

			return result;
		}

		public virtual bool Update(float deltaTime)
		{
			// In the first round the clock stays frozen until the player has acted once; the
			// return value tells whether time advanced.
			if (State != GameState.Playing || (RoundIndex == 1 && RoundCorrectActions + RoundErrorsMade == 0))
			{
				return false;
			}
			
			TimeRemaining -= deltaTime;
			RoundTimeWasted += deltaTime;

			if (TimeRemaining <= 0)
			{
				State = GameState.LostByTime;
				TimeRemaining = 0;
			}
			
			return true;
		}

		public virtual void SaveMe()
		{
			if (!CanWatchAd)
			{
				return;
			}

			// Recording the round makes the next ad wait RoundsBetweenAds rounds.
			_adWatchedRound = RoundIndex;

			// A bonus try is added only while difficulty MaxErrors plus bonus tries stays below
			// MaxTries.
			if (_bonusTries + Difficulty.MaxErrors < _config.MaxTries)
			{
				_bonusTries++;
			}
			// Raises this round's limit and clears its error count, so a round lost by errors can
			// resume.
			MaxErrors = Difficulty.MaxErrors + _config.SaveMeBonusTries;
			RoundErrorsMade = 0;

			// A loss restores the full round time and resumes play, and CheckWin runs because the
			// table may already have no matches. Otherwise the ad buys AdBonusTime, which
			// ConsumeExcessTime caps, and the clock restarts at base time plus bonus.
			if (State == GameState.LostByTime || State == GameState.LostByAction)
			{
				TimeRemaining = TotalRoundTime;
				TotalRoundTime = TimeRemaining;
				State = GameState.Playing;
				CheckWin();
			}
			else
			{
				_bonusTime += AdTimeBonus;
				ConsumeExcessTime(Difficulty.RoundTime);
				TimeRemaining = Difficulty.RoundTime + _bonusTime;
				TotalRoundTime = TimeRemaining;
			}

			LastSuccessfullActionTime = RoundTimeWasted;
		}

		public void NextRound()
		{
			var roundIndex = -1;
			var ruleIndex = -1;
			var descIndex = -1;
			var randomRoundIndex = -1;
			NextRound(ref roundIndex, ref ruleIndex, ref descIndex, ref randomRoundIndex);
		}

		public virtual void Destroy()
		{
			Current = null;
		}

		/// <summary>
		/// Each ref index is either -1, which means choose at random and write the choice back, or
		/// a recorded value that is reused. Stored NextRoundAction values therefore rebuild the
		/// same round.
		/// </summary>
		public virtual void NextRound(ref int roundIndex,
			ref int ruleIndex,
			ref int descriptionIndex,
			ref int randomRoundIndex)
		{
			DifficultyIncreased = false;

			if (RoundBox == null)
			{
				if (roundIndex == -1)
				{
					roundIndex = _initialRoundBoxes.RandomIndex();
				}

				RoundBox = _initialRoundBoxes[roundIndex];
			}
			else
			{
				RoundBox = RoundBox.GetNext(ref roundIndex);
			}

			// A null box means the chain has ended. EndGame either moves to the next difficulty
			// with a fresh initial box or marks the whole game won and leaves RoundBox null.
			if (RoundBox == null)
			{
				EndGame(ref roundIndex);
			}

			if (RoundBox != null)
			{
				RoundIndex++;
				CurrentDifficulityRoundIndex++;
				_roundStartScore = Score;
				RoundTimeWasted = 0;
				TrySetRandomRound(ref randomRoundIndex);
				// Caps the bonus time before TimeRemaining is set from it below.
				ConsumeExcessTime(Difficulty.RoundTime);
				
				Rule newRule = GetNewRule(ref ruleIndex, ref descriptionIndex);

				Rules.Add(newRule);

				// Counts the previous round's bonuses before they are cleared a few lines down, so
				// this order matters.
				QuickRounds += TimeBonus != null && TimeBonus.IsQuick ? 1 : 0;
				AccurateRounds += ErrorBonus != null && ErrorBonus.IsAccurate ? 1 : 0;

				TimeRemaining = Difficulty.RoundTime + _bonusTime;
				TotalRoundTime = TimeRemaining;
				RuleIndex = Rules.Count - 1;
				State = GameState.Playing;
				MaxErrors = Difficulty.MaxErrors + _bonusTries;
				RoundCorrectActions = 0;
				RoundErrorsMade = 0;
				ErrorBonus = null;
				TimeBonus = null;
				LastSuccessfullActionTime = 0;

				// Every known icon is aged first, so icons added below are not aged by the round
				// that opens them.
				foreach (var iconInfo in _availableIcons)
				{
					iconInfo.RoundsPlayed++;
				}

				foreach (var newIcon in Round.NewIcons)
				{
					if (!_availableIcons.Exists(i => i.Icon == newIcon))
					{
						_availableIcons.Add(new IconUnlockInfo {Icon = newIcon});
					}
					
					var unlockInfo = _availableIcons.Find(i => i.Icon == newIcon);
					// Marks the icon as opened at this difficulty, which GetTableGenerationData
					// requires.
					unlockInfo.LastOpenedDifficulityIndex = DifficulityIndex;
				}
			}

			// GenerateTable must run before TryAct, because CheckWin reads Table while playing.
			Table = null;
		}

		public virtual void GenerateTable(int tableSeed)
		{
			List<GenerationIconInfo> icons;
			List<List<Rule.SingleCardSet>> singleCardSets;
			float randomReplacementChance, jumpChance;
			int tableWidth, tableHeight;
			GetTableGenerationData(out tableWidth, out tableHeight, out randomReplacementChance, out jumpChance, out icons, out singleCardSets);
			Table = Table.Generate(tableSeed, tableWidth, tableHeight, icons, singleCardSets, randomReplacementChance, jumpChance);
			Table.Rule = Rules.Last();
			// Runs at once in case the fresh table has no match for the newest rule; it then steps
			// back to older rules or wins.
			CheckWin();
		}

		public void GetTableGenerationData(out int tableWidth,
			out int tableHeight,
			out float randomReplacementChance,
			out float jumpChance,
			out List<GenerationIconInfo> icons,
			out List<List<Rule.SingleCardSet>> singleCardSets)
		{
			// Picks the entry with the largest MinRoundIndex not above the round count within this
			// difficulty; entries at 0 and 4 give the second one from round 4 on. First throws
			// when no entry qualifies.
			var tableSize = _config.TableSizes
				.Where(s => s.MinRoundIndex <= CurrentDifficulityRoundIndex)
				.OrderByDescending(s => s.MinRoundIndex)
				.First();

			tableWidth = tableSize.Width;
			tableHeight = tableSize.Height;

			randomReplacementChance = _config.RandomReplacementChance;
			jumpChance = _config.JumpChance;
			// Keeps icons opened at this difficulty, each with the colours and numbers whose
			// RoundsToUnlock it has reached.
			icons = _availableIcons
				.Where(i => i.LastOpenedDifficulityIndex == DifficulityIndex)
				.Select(i => new GenerationIconInfo
				{
					Icon = i.Icon,
					RoundsPlayed = i.RoundsPlayed,
					Colors = i.Icon.ColorUnlocks
						.Where(c => c.RoundsToUnlock <= i.RoundsPlayed)
						.Select(c => c.Color).ToList(),
					Numbers = i.Icon.NumberUnlocks
						.Where(c => c.RoundsToUnlock <= i.RoundsPlayed)
						.Select(c => c.Number).ToList()
				}).ToList();

			if (icons.Count == 0)
			{
				Debug.LogError("iconGenInfos.Count == 0");
			}

			singleCardSets = Rules
				.Where(r => r.SingleCard)
				.Select(r => r.SingleCardSets)
				.ToList();
		}

		private void TrySetRandomRound(ref int randomRoundIndex)
		{
			// Every RandRoundResetInterval rounds the chance drops to zero; e.g. an interval of 5
			// resets it when RoundIndex is 4, 9 or 14.
			if ((RoundIndex + 1) % _config.RandRoundResetInterval == 0)
			{
				_randomRoundProbability = 0;
			}

			// Pools rounds from each config entry whose range covers RoundIndex; a MaxRoundIndex
			// of -1 leaves the range open.
			var rounds = _config.RandomRounds
				.Where(r => r != null && RoundIndex >= r.MinRoundIndex && (r.MaxRoundIndex == -1 || RoundIndex <= r.MaxRoundIndex))
				.SelectMany(r => r.Rounds)
				.Where(r => r != null)
				.ToList();

			if (randomRoundIndex == -1)
			{
				// -2 records that no random round was drawn, so a replay with that value skips the
				// draw instead of rolling again.
				randomRoundIndex = Random.value < _randomRoundProbability ? Random.Range(0, rounds.Count) : -2;
			}

			// Clones the box and the chosen round with Instantiate, so the config assets stay as
			// they were. The clone keeps the replaced round's NewIcons for the icon unlocks.
			if (rounds.Count != 0 && randomRoundIndex >= 0)
			{
				var prevRound = RoundBox;
				RoundBox = UnityEngine.Object.Instantiate(RoundBox);
				RoundBox.Round = UnityEngine.Object.Instantiate(rounds[randomRoundIndex]);
				RoundBox.Round.NewIcons = prevRound.Round.NewIcons;
			}

			// The chance moves by RandRoundChanceIncrease after a round with no draw and by
			// RandRoundChanceDecrease after a draw, then is clamped to 0..1.
			var increase = randomRoundIndex < 0 ? _config.RandRoundChanceIncrease : _config.RandRoundChanceDecrease;

			_randomRoundProbability = Mathf.Clamp01(_randomRoundProbability + increase);
		}

		private Rule GetNewRule(ref int ruleIndex, ref int descriptionIndex)
		{
			Rule newRule;

			if (ruleIndex == -1)
			{
				// Unused rules count as zero uses; Min throws when PossibleRules is empty.
				var minRuleUsages = Round.PossibleRules.Min(possRule => _ruleUsageCount.ContainsKey(possRule) ? _ruleUsageCount[possRule] : 0);

				// Example: counts A 2, B 1 with C unused give a minimum of 0, so only C qualifies;
				// with just A 2 and B 1, only B does.
				newRule = Round.PossibleRules
					.Where(r => !_ruleUsageCount.ContainsKey(r) || _ruleUsageCount[r] == minRuleUsages)
					.Random();
				ruleIndex = Round.PossibleRules.IndexOf(newRule);

				if (!_ruleUsageCount.ContainsKey(newRule))
				{
					_ruleUsageCount[newRule] = 0;
				}

				_ruleUsageCount[newRule]++;
			}
			else
			{
				// A recorded index is used directly and leaves the usage counts unchanged.
				newRule = Round.PossibleRules[ruleIndex];
			}

			return newRule.Instantiate(ref descriptionIndex);
		}

		/// <summary>
		/// Returns true only on the call that wins the round.
		/// </summary>
		private bool CheckWin()
		{
			if (State == GameState.Playing)
			{
				// Example: with rules R0, R1 and R2 and no R2 matches left, checking falls back to
				// R1, then R0; stepping past R0 wins the round.
				while (!Table.MatchingCardsExist && RuleIndex != -1)
				{
					RuleIndex--;
					if (RuleIndex == -1)
					{
						State = GameState.WonRound;
						FinishRound();
						return true;
					}

					Table.Rule = Rules[RuleIndex];
				}
			}

			return false;
		}

		private void FinishRound()
		{
			// The round-end score grows with the round number; round 4 with multiplier 2 adds 8.
			Score += RoundIndex * Difficulty.ScoreMultiplier;

			// Sorts the config lists in place, so the tier scans below walk the thresholds upward.
			_config.TimeBonuses.Sort((a, b) => a.MaxWastedTime.CompareTo(b.MaxWastedTime));
			_config.ErrorBonuses.Sort((a, b) => a.MaxErrors.CompareTo(b.MaxErrors));

			for (var i = 0; i < _config.ErrorBonuses.Count; i++)
			{
				// Picks the last tier whose threshold the count has reached, or the first tier
				// when the count is below them all. With thresholds 0, 2 and 5, three errors
				// select the tier at 2 and seven errors the tier at 5.
				if (i == _config.ErrorBonuses.Count - 1 || _config.ErrorBonuses[i + 1].MaxErrors > RoundErrorsMade)
				{
					ErrorBonus = _config.ErrorBonuses[i];
					Score += ErrorBonus.ScoreAdd * Difficulty.ScoreMultiplier;
					// Positive time is cut by TakenBonusTime and kept within 0..TimeAdd, so 5 with
					// 2 taken adds 3, and with 7 taken adds 0. Zero or negative time applies as it
					// is.
					_bonusTime += ErrorBonus.TimeAdd <= 0 ? ErrorBonus.TimeAdd : Mathf.Clamp(ErrorBonus.TimeAdd - Difficulty.TakenBonusTime, 0,
						ErrorBonus.TimeAdd);
					
					break;
				}
			}

			for (var i = 0; i < _config.TimeBonuses.Count; i++)
			{
				// Same tier choice as above, keyed on the seconds spent this round.
				if (i == _config.TimeBonuses.Count - 1 || _config.TimeBonuses[i + 1].MaxWastedTime > RoundTimeWasted)
				{
					TimeBonus = _config.TimeBonuses[i];
					Score += TimeBonus.ScoreAdd * Difficulty.ScoreMultiplier;
					_bonusTime += TimeBonus.TimeAdd <= 0 ? TimeBonus.TimeAdd : Mathf.Clamp(TimeBonus.TimeAdd - Difficulty.TakenBonusTime, 0,
						TimeBonus.TimeAdd);
					
					break;
				}
			}

			// Caps the bonus against the round played next, which may belong to the next
			// difficulty.
			ConsumeExcessTime(NextStageDifficulity.RoundTime);

			var tempInd = -1;
			if (State == GameState.WonRound && RoundBox.GetNext(ref tempInd) == null && DifficulityIndex == _config.Difficulities.Count - 1)
			{
				State = GameState.WonWholeGame;
			}
		}

		private void ConsumeExcessTime(float roundTime)
		{
			// Example: round time 30, bonus 15 and max 40 give 5 excess seconds; at 10 score per
			// second and multiplier 2 that adds 100, and the bonus becomes 10.
			if (roundTime + _bonusTime > _config.MaxRoundDuration)
			{
				var excess = roundTime + _bonusTime - _config.MaxRoundDuration;
				Score += Mathf.RoundToInt(excess * _config.BonusScoreForExcessSecond * Difficulty.ScoreMultiplier);
				_bonusTime -= excess;
			}
		}

		protected virtual bool EndGame(ref int roundIndex)
		{
			// At the last difficulty the game is won, RoundBox stays null and the method returns
			// true.
			if (DifficulityIndex == _config.Difficulities.Count - 1)
			{
				State = GameState.WonWholeGame;
				return true;
			}

			// Otherwise it resets the per-difficulty round count and the stacked rules, then
			// starts from an initial box chosen the same way as the first round's.
			CurrentDifficulityRoundIndex = 0;
			DifficulityIndex++;
			Rules.Clear();
			DifficultyIncreased = true;
			if (roundIndex == -1)
			{
				roundIndex = _initialRoundBoxes.RandomIndex();
			}

			RoundBox = _initialRoundBoxes[roundIndex];

			return false;
		}
	}
}
