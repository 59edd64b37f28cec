/*
 * Game variant that runs a second Game one round ahead, so the next round's rule and table data
 * can be shown before that round starts. Random.state is saved before the lookahead advances and
 * restored before this game advances. As a result, a randomly chosen round replays the same draws
 * and matches the preview.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LanleLia.Core
{
	public class NextRoundStatisticsSavedGame : StatisticsSavedGame
	{
		/// <summary>
		/// Null when the current game is another Game type.
		/// </summary>
		public static NextRoundStatisticsSavedGame Current
		{
			get
			{
				return Game.Current as NextRoundStatisticsSavedGame;
			}
		}

		private Game _nextRuleGame;

		public Rule NextRule
		{
			get { return _nextRuleGame.Rule; }
		}

		public override void Init(List<RoundBox> roundBoxes, GameConfig config)
		{
			_nextRuleGame = new Game();
			_nextRuleGame.Init(roundBoxes, config);

			base.Init(roundBoxes, config);

			_nextRoundRandomState = Random.state;
			_nextRuleGame.NextRound();
		}

		private Random.State _nextRoundRandomState;

		public override void NextRound(ref int roundIndex, ref int ruleIndex, ref int descriptionIndex, ref int randomRoundIndex)
		{
			if (roundIndex == -1)
			{
				// The lookahead must be exactly one round ahead; a mismatch is logged but play
				// continues.
				if (_nextRuleGame.RoundIndex != RoundIndex + 1)
				{
					Debug.LogError("_nextRuleGame.RoundIndex != RoundIndex + 1");
				}

				Random.state = _nextRoundRandomState;
				base.NextRound(ref roundIndex, ref ruleIndex, ref descriptionIndex, ref randomRoundIndex);

				// Saved here so the lookahead's next draw starts from the same state this game
				// will restore on its next advance.
				_nextRoundRandomState = Random.state;

				_nextRuleGame.NextRound();
			}
			else
			{
				base.NextRound(ref roundIndex, ref ruleIndex, ref descriptionIndex, ref randomRoundIndex);
				_nextRuleGame.NextRound(ref roundIndex, ref ruleIndex, ref descriptionIndex, ref randomRoundIndex);
			}
		}

		public void GetTableGenerationDataForNextRound
			(
			out int tableWidth,
			out int tableHeight,
			out float randomReplacementChance,
			out float jumpChance,
			out List<GenerationIconInfo> icons,
			out List<List<Rule.SingleCardSet>> singleCardSets
			)
		{
			_nextRuleGame.GetTableGenerationData
				(
					out tableWidth, out tableHeight, out randomReplacementChance, out jumpChance, out icons, out singleCardSets
				);
		}
	}
}
