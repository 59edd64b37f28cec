namespace LanleLia.Common
{
	/// <summary>
	/// Menu and game sounds played through SoundController.PlayMenuSound; SoundConfig lists the clips
	/// of each type.
	/// </summary>
	public enum MenuSoundType
	{
		NextScreen,
		Close,
		WindowHidden,
		TimerWarning,
		RuleChanged,
		GameWon,
		GameLost
	}
}
