namespace LanleLia.Core
{
	/// <summary>
	/// Outcome of a player action: nothing happened (the action did not apply), a correct action, or
	/// an error.
	/// </summary>
	public enum GameActResult
	{
		NoAction,
		Success,
		Failure
	}
}
