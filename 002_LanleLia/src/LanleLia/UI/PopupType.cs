namespace LanleLia.UI
{
	/// <summary>
	/// The popups ScreenManager can show over a screen; None stands for no popup.
	/// </summary>
	public enum PopupType
	{
		None,
		Ok,
		YesNo,
		Wait,
		AskSaveMe,
		AdError,
		DoYouLikeGame,
		Premium
	}
}
