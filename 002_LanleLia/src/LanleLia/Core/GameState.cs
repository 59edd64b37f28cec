namespace LanleLia.Core
{
	/// <summary>
	/// Where a game stands: still playing, lost by a wrong action or by running out of time, or won
	/// (one round or the whole game).
	/// </summary>
	public enum GameState
	{
		Playing,
		LostByAction,
		LostByTime,
		WonRound,
		WonWholeGame
	}
}
