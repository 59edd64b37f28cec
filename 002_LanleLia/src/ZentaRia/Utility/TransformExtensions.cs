using UnityEngine;

namespace ZentaRia.Utility
{
	/// <summary>
	/// Hierarchy helpers.
	/// </summary>
	public static class TransformExtensions
	{
		/// <summary>
		/// Finds a descendant by name, depth first; returns null when there is none.
		/// </summary>
		public static Transform FindChildRecursive(this Transform parent, string name)
		{
			foreach (Transform child in parent)
			{
				if (child.name == name)
				{
					return child;
				}
				Transform found = child.FindChildRecursive(name);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}
	}
}
