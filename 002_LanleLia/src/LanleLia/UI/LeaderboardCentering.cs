namespace LanleLia.UI
{
	/// <summary>
	/// Which place a leaderboard scrolls to: the player's own place or the first place.
	/// </summary>
	public enum LeaderboardCentering
	{
		Me,
		Top
	}
}
