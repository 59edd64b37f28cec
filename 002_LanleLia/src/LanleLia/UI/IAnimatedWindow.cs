namespace LanleLia.UI
{
	using RSG;

	/// <summary>
	/// A screen or popup with show and hide animations (see AnimatedWindow).
	/// </summary>
	public interface IAnimatedWindow
	{
		/// <summary>
		/// True from the start of the hide animation until the window is shown again.
		/// </summary>
		bool IsBeingHidden { get; }

		void PlayShowAnimation();

		/// <summary>
		/// The promise resolves when the window has been hidden; skipNextScreenAnimation tells whether
		/// the next screen should appear without its show animation.
		/// </summary>
		IPromise PlayHideAnimation(out bool skipNextScreenAnimation);
	}
}
