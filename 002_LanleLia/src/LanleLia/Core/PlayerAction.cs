namespace LanleLia.Core
{
	/// <summary>
	/// The ways a player can act on the table. The int values are written into saved games
	/// (TryActAction), so members must keep their values.
	/// </summary>
	public enum PlayerAction
	{
		Click = 0,
		Sing = 1,
		Shake = 2
	}
}
