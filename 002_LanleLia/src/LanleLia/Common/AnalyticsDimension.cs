namespace LanleLia.Common
{
	/// <summary>
	/// Custom dimensions sent with analytics events. The value of each member is its Google Analytics
	/// custom dimension index, which starts at 1.
	/// </summary>
	public enum AnalyticsDimension
	{
		AdWatched = 1,
		GameState = 2,
		LastClickedButton = 3,
		LastClickedCard = 4,
		RoundName = 5,
		Screen = 6
	}
}
