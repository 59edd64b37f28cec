/*
 * An asset for one card color, holding a Unity Color value.
 */
namespace LanleLia.Core
{
	using UnityEngine;

	[CreateAssetMenu(menuName = "LanleLia.Core/CardColor")]
	public class CardColor : ScriptableObject
	{
		public Color Color;
	}
}
