/*
 * Defines an icon asset: sprite, jump settings, pre-level animation prefab, categories and
 * character sounds. It also holds lists of per-round unlocks for colors and numbers, icon
 * replacements and color fixes. The nested serializable classes are plain data rows for those
 * lists. OnValidate only logs warnings about missing or inconsistent settings and changes no data.
 */
namespace LanleLia.Core
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using UnityEngine;
	using UnityEngine.Serialization;
	
	[CreateAssetMenu(menuName = "LanleLia.Core/CardIcon")]
	public class CardIcon : ScriptableObject
	{
		public Sprite Sprite;
		public bool CanJump;
		public int JumpRoundsToUnlock;
		public GameObject PreLevelAnimationPrefab;
		
		[Serializable]
		public class ColorUnlock
		{
			public int RoundsToUnlock;
			public CardColor Color;
		}

		[Serializable]
		public class NumberUnlock
		{
			public int RoundsToUnlock;
			public int Number;

			/// <summary>
			/// Gives numbers 1 to 10, each unlocked at round zero, so a new icon starts with every
			/// number available.
			/// </summary>
			public static List<NumberUnlock> GetDefault()
			{
				var result = new List<NumberUnlock>();

				for (var i = 1; i <= 10; i++)
				{
					result.Add(new NumberUnlock
					           {
						           Number = i,
						           RoundsToUnlock = 0
					           });
				}

				return result;
			}
		}

		[Serializable]
		public class IconReplacement
		{
			public CardIcon Replacement;
			public int RoundsToUnlock;
			public bool ReplaceAtRandom;
			public bool ReplaceAfterRemove;

			public bool OnlySelectedVerbs;
			public List<string> ReplacementVerbs;
		}
		
		[Serializable]
		public class ColorReplacement
		{
			public CardColor OldColor;
			public Color NewColor = Color.white;
		}

		public List<CardCategory> Categories = new List<CardCategory>();

		/// <summary>
		/// FormerlySerializedAs lets Unity load values stored under the name NewColorUnlocks into
		/// this field.
		/// </summary>
		[FormerlySerializedAs("NewColorUnlocks")]
		public List<ColorUnlock> ColorUnlocks = new List<ColorUnlock>();
		public List<NumberUnlock> NumberUnlocks = NumberUnlock.GetDefault();

		public List<IconReplacement> IconReplacements = new List<IconReplacement>();
		/// <summary>
		/// Values stored under the name ColorReplacements load into ColorFixes.
		/// </summary>
		[FormerlySerializedAs("ColorReplacements")]
		public List<ColorReplacement> ColorFixes = new List<ColorReplacement>();

		public List<AudioClip> CharacterSounds = new List<AudioClip>();

		public void OnValidate()
		{
			if (Categories.Count == 0)
			{
				Debug.LogWarning($"Empty Categories in icon {name}");
			}

			if (Categories.Any(c => c == null))
			{
				Debug.LogWarning($"Null category in icon {name}");
			}

			if (PreLevelAnimationPrefab == null)
			{
				Debug.LogWarning($"PreLevelAnimationPrefab is not set for {name}");
			}

			if (CharacterSounds == null || CharacterSounds.Count == 0)
			{
				Debug.LogWarning($"CharacterSounds is empty in {name}");
			}

			foreach (ColorUnlock unlock in ColorUnlocks)
			{
				if (unlock.Color == null)
				{
					Debug.LogWarning($"Error in ColorUnlocks in icon {name}");
				}
			}

			foreach (IconReplacement replacement in IconReplacements)
			{
				// A warning is logged when there is no replacement icon, or when the replacement
				// happens after removal and is limited to selected verbs but lists none.
				if (replacement.Replacement == null ||
				    (replacement.ReplaceAfterRemove && replacement.OnlySelectedVerbs && replacement.ReplacementVerbs.Count == 0))
				{
					Debug.LogWarning($"Error in IconReplacements in icon {name}");
				}
			}

			// All returns true on an empty list, so an icon with no color unlocks also gets this
			// warning.
			if (ColorUnlocks.All(u => u.RoundsToUnlock != 0))
			{
				Debug.LogWarning($"All colors may be locked in {name}");
			}

			// As above, an empty number list also triggers this warning.
			if (NumberUnlocks.All(u => u.RoundsToUnlock != 0))
			{
				Debug.LogWarning($"All numbers may be locked in {name}");
			}
		}
	}
}
