using System;
using UnityEngine;

namespace ZentaRia.Utility
{
	/// <summary>
	/// It's just marker for unity editor, used in google spreadsheeet keys search
	/// </summary>
	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
	class LocalizationKeyAttribute : PropertyAttribute
	{
	}
}
