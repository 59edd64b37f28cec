using System.Collections.Generic;

namespace LanleLia.Core
{
	/// <summary>
	/// Adds round statistics on top of the recording done by SavedGame.
	/// </summary>
	public class StatisticsSavedGame : SavedGame
	{
		public StatisticsSavedGame()
		{
		}

		public override void Init(List<RoundBox> roundBoxes, GameConfig config)
		{
			// Started before base.Init so rounds completed while replaying a save are also
			// counted.
			GameStatistics.StartGame();
			base.Init(roundBoxes, config);
		}

		public override bool Update(float deltaTime)
		{
			if (base.Update(deltaTime))
			{
				CheckComplete();
				return true;
			}
			return false;
		}

		public override GameActResult TryAct(PlayerAction action, int cardX = 0, int cardY = 0)
		{
			var result = base.TryAct(action, cardX, cardY);
			// Moves that did nothing cannot end a round, so no check is made for them.
			if (result != GameActResult.NoAction)
			{
				CheckComplete();
			}
			return result;
		}

		public override void SaveMe()
		{
			// A lost round that save-me puts back into play is recorded again, with its final figures, when it ends.
			var lost = State != GameState.Playing;
			base.SaveMe();
			if (lost && State == GameState.Playing)
			{
				GameStatistics.RoundRevived();
			}
		}

		private void CheckComplete()
		{
			// Any state other than Playing counts as a finished round.
			if (State != GameState.Playing)
			{
				GameStatistics.RoundComplete();
			}
		}
	}
}
