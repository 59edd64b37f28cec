namespace ZentaRia.Ads
{
	/// <summary>
	/// The kinds of ads the game shows: a fullscreen ad between screens, and a fullscreen rewarded ad
	/// the player chooses to watch for a reward.
	/// </summary>
	public enum AdBannerType
	{
		FullScreenForced,
		FullScreenRewarded
	}
}
