namespace LanleLia.Common
{
	/// <summary>
	/// Custom metrics sent with analytics events. The value of each member is its Google Analytics
	/// custom metric index, which starts at 1.
	/// </summary>
	public enum AnalyticsMetric
	{
		AccurateRounds = 1,
		DifficultyIndex = 2,
		Errors = 3,
		QuickRounds = 4,
		RoundIndex = 5,
		RoundTimeWasted = 6,
		TotalCorrectActions = 7,
		TotalErrorsMade = 8
	}
}
