/*
 * Searches random seeds in the background for a table on which the rule about to be played can be
 * satisfied often enough. Restart gathers generation data for the current table, or for the next
 * round if a table exists, resets the results and starts SeedSearchCoroutine. Each frame the
 * coroutine runs IterationStep within a time budget until BestSeedFound is set. Callers read
 * BestSeed from this instance.
 */
using System.Collections.Generic;
using System.Diagnostics;
using LanleLia.Common;
using UnityEngine;
using ZentaRia.Utility;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

namespace LanleLia.Core
{
	public class TableGenerator : MonoBehaviour
	{
		private int _width;
		private int _height;
		private List<GenerationIconInfo> _icons;
		private List<List<Rule.SingleCardSet>> _singleCardSets;
		private Rule _importantRule;
		private float _randomReplacementChance;
		private float _jumpChance;

		private Stopwatch _prevFrameStopwatch = Stopwatch.StartNew();

		private const float MinUsedFrameTime = 0.01f;
		private const float MaxUsedFrameTime = 0.025f;
		private const float NormalTotalFrameTime = 1f / 30;
		public const int MinImportantRuleCells = 4;

		public static TableGenerator Instance { get; private set; }

		public int BestSeed { get; private set; }
		public bool BestSeedFound { get; private set; }
		public int BestSeedActions { get; private set; }
		public bool UseMaximumTime { get; set; }

		private void Awake()
		{
			Instance = this;
		}

		public void Restart(bool waitBeforeGenerating)
		{
			// With no table yet, the current rule is used. Otherwise the search targets the next
			// round's rule.
			_importantRule = Game.Current.Table == null ? Game.Current.Rule : NextRoundStatisticsSavedGame.Current.NextRule;

			if (Game.Current.Table == null)
			{
				Game.Current.GetTableGenerationData(out _width, out _height, out _randomReplacementChance, out _jumpChance, out _icons, out _singleCardSets);
			}
			else
			{
				NextRoundStatisticsSavedGame.Current.GetTableGenerationDataForNextRound(out _width, out _height, out _randomReplacementChance, out _jumpChance, out _icons, out _singleCardSets);
			}

			// Starting with a random seed means BestSeed always holds a usable value, even before
			// the search finishes.
			BestSeed = Random.Range(0, int.MaxValue);
			BestSeedFound = false;
			BestSeedActions = 0;
			UseMaximumTime = false;

			// Stops any search still running from an earlier Restart.
			StopAllCoroutines();
			StartCoroutine(SeedSearchCoroutine(waitBeforeGenerating));
		}

		private System.Collections.IEnumerator SeedSearchCoroutine(bool waitBeforeGenerating)
		{
			if (waitBeforeGenerating)
			{
				yield return new WaitForSeconds(1f);
			}
			while (!BestSeedFound)
			{
				// The budget is 1/30 s minus the time since the last reset, clamped to 0.01–0.025
				// s. For example, 0.015 s elapsed gives about 0.018 s, while 0.03 s elapsed gives
				// the 0.01 s floor. UseMaximumTime forces 0.025 s.
				var maxIterationTime = UseMaximumTime ? MaxUsedFrameTime : Mathf.Clamp(NormalTotalFrameTime - (float)_prevFrameStopwatch.Elapsed.TotalSeconds, MinUsedFrameTime, MaxUsedFrameTime);

				_prevFrameStopwatch.Reset();
				_prevFrameStopwatch.Start();

				while (!BestSeedFound && _prevFrameStopwatch.Elapsed.TotalSeconds < maxIterationTime)
				{
					IterationStep();
				}
				yield return null;
			}
		}

		private void IterationStep()
		{
			var seed = Random.Range(0, int.MaxValue);
			var table = Table.Generate(seed, _width, _height, _icons, _singleCardSets, _randomReplacementChance, _jumpChance);
			table.Rule = _importantRule;

			var passedActions = GetPassedActions(table, _importantRule);

			// Single-card and fake rules accept the first seed tried.
			if (_importantRule.SingleCard || _importantRule.FakeRule)
			{
				BestSeed = seed;
				BestSeedFound = true;
				return;
			}

			// Keeps the best seed so far, in case the search is read before it finishes.
			if (passedActions > BestSeedActions)
			{
				BestSeedActions = passedActions;
				BestSeed = seed;
			}
			if (passedActions >= MinImportantRuleCells)
			{
				BestSeed = seed;
				BestSeedFound = true;
				return;
			}
		}

		/// <summary>
		/// Plays the rule on the table itself, so the table is used up by the check. Each pass
		/// takes the first cell where TryAct succeeds and removes cards, and adds the removed
		/// count. It stops when no cell works, or once the total passes 20.
		/// </summary>
		private int GetPassedActions(Table table, Rule importantRule)
		{
			var passedActions = 0;
			while (true)
			{
				var cardFound = false;
				for (var cardX = 0; !cardFound && cardX < table.Width; ++cardX)
				{
					for (var cardY = 0; !cardFound && cardY < table.Height; ++cardY)
					{
						int removedCardsCount;
						if (table.TryAct(importantRule.Action, out removedCardsCount, cardX, cardY) == GameActResult.Success && removedCardsCount != 0)
						{
							cardFound = true;
							passedActions += removedCardsCount;
						}
					}
				}
				if (!cardFound)
				{
					break;
				}
				if (passedActions > 20) // Too much, it will get infinite cycle
				{
					break;
				}
			}
			return passedActions;
		}
	}
}
