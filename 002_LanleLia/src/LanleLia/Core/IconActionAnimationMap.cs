/*
 * Unity asset that pairs action names with animation prefabs and holds one shared animation
 * duration, editable as a list in the inspector.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LanleLia.Core
{
	[CreateAssetMenu(menuName = "LanleLia.Core/IconActionAnimation")]
	public class IconActionAnimationMap : ScriptableObject
	{
		public float AnimationDuration = 2;
		public List<ActionAnimationPair> ActionAnimationMap = new List<ActionAnimationPair>();

		[System.Serializable]
		public class ActionAnimationPair
		{
			public string ActionName;
			public GameObject AnimationPrefab;
		}
	}
}
