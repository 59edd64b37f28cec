namespace LanleLia.UI
{
	/// <summary>
	/// Components anywhere under a screen that ScreenManager tells when the screen is shown and when
	/// it has been hidden.
	/// </summary>
	public interface IScreenActivationListener
	{
		void OnScreenActivated();

		void OnScreenDeactivated();
	}
}
