using System;

namespace ZentaRia.Utility
{
	/// <summary>
	/// Callback helpers.
	/// </summary>
	public static class ActionExtensions
	{
		/// <summary>
		/// Invokes the callback unless it is null.
		/// </summary>
		public static void SafeInvoke<T>(this Action<T> action, T arg)
		{
			if (action != null)
			{
				action(arg);
			}
		}
	}
}
