namespace ZentaRia.Utility
{
	/// <summary>
	/// What a vibration reports: a correct or a wrong action.
	/// </summary>
	public enum VibrationType
	{
		Success,
		Fail
	}
}
