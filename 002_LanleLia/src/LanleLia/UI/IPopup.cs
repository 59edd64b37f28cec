namespace LanleLia.UI
{
	using RSG;

	/// <summary>
	/// A popup shown by ScreenManager, one at a time (see PopupBase).
	/// </summary>
	public interface IPopup : IAnimatedWindow
	{
		/// <summary>
		/// The name reported to analytics when the popup is shown.
		/// </summary>
		string Name { get; }

		/// <summary>
		/// Called before the popup is shown; the popup resolves the promise with the player's answer
		/// when it closes.
		/// </summary>
		void Init(string textKey, Promise<bool> promise);

		/// <summary>
		/// Called when the back key is pressed while this popup is open.
		/// </summary>
		void Back();
	}
}
