/*
 * An empty asset type that icons list to group themselves.
 */
namespace LanleLia.Core
{
	using UnityEngine;

	[CreateAssetMenu(menuName = "LanleLia.Core/CardCategory")]
	public class CardCategory : ScriptableObject
	{
	}
}
