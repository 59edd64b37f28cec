namespace LanleLia.UI
{
	using UnityEngine;

	/// <summary>
	/// Gives access to the component behind a window interface.
	/// </summary>
	public static class AnimatedWindowExtensions
	{
		/// <summary>
		/// Windows are components (AnimatedWindow), so the cast holds for every implementation.
		/// </summary>
		public static MonoBehaviour AsMonoBehaviour(this IAnimatedWindow window)
		{
			return (MonoBehaviour)window;
		}
	}
}
