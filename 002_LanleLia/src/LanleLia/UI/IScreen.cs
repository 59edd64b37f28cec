namespace LanleLia.UI
{
	/// <summary>
	/// A full screen on ScreenManager's stack (see ScreenBase).
	/// </summary>
	public interface IScreen : IAnimatedWindow
	{
		/// <summary>
		/// The name reported to analytics when the screen is shown.
		/// </summary>
		string Name { get; }

		/// <summary>
		/// Called when the back key is pressed while this screen is on top and no popup is open.
		/// </summary>
		void Back();
	}
}
