namespace LanleLia.UI
{
	/// <summary>
	/// The full screens ScreenManager can show; each has one prefab in ScreenManager's list. The
	/// prefab list refers to members by name, so members may be added but not renamed.
	/// </summary>
	public enum ScreenType
	{
		MainMenu,
		PreLevel,
		Game,
		PostLevel,
		SaveMe,
		Results,
		Pause,
		HowToPlay,
		Options,
		Language,
		Profile,
		Status,
		PlayerStatistics,
		Leaderboard,
		Share,
		Rate,
		MoreGames,
		Authors,
		FeedbackBegin,
		FeedbackEnd
	}
}
