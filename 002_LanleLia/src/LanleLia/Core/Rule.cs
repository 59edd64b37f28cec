/*
 * Rule asset describing which cards the player must act on, together with the action, its text
 * variants, its sounds and optional fixed card sets. OnEnable combines copies of the configured
 * conditions into one AndCondition, which Init binds to a table and IsSatisfying evaluates per
 * card. Instantiate makes a per-round copy and fixes which description it uses. The text keys and
 * click sounds are then resolved lazily on first read, with generated fallbacks. Equality and
 * hashing go by asset name, so a copy equals its source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanleLia.Core.Conditions;
using HeavyDutyInspector;
using JetBrains.Annotations;
using ZentaRia.Localization;
using ZentaRia.Utility;
using UnityEngine;
using Random = UnityEngine.Random;

namespace LanleLia.Core
{
	// ReSharper disable once UnusedMember.Global
	[CreateAssetMenu(menuName = "LanleLia.Core/Rule")]
	public class Rule : ScriptableObject, IEquatable<Rule>
	{
		// ReSharper disable once UnusedMember.Global
		public const string TestedRuleKey = "zle3n73nq96nq-2mcv85";

		// ReSharper disable once UnusedMember.Global
		public const string TestUnlockKey = "n9820cbn3986bs-yb8a0o9";

		public PlayerAction Action;
		public List<CardColor> AnimationColors = new List<CardColor>();
		[LocalizationKey]
		public string DepartmentNoticeKey;
		public List<Description> Descriptions = new List<Description>();
		[UsedImplicitly(ImplicitUseKindFlags.Assign)]
		[SerializeField]
		private List<ConditionFilterPair> _specialConditions = new List<ConditionFilterPair>();
		public bool ShowAdBeforeRule;
		[Comment("If checked, only one matching card from predefined set will be generated.")]
		public bool SingleCard;
		public List<SingleCardSet> SingleCardSets;
		public CardIcon PreLevelIcon;
		/// <summary>
		/// Null until InitText runs; once set it is never recomputed, so a later
		/// SetDescriptionIndex does not change the text.
		/// </summary>
		[CanBeNull]
		private string _descriptionTextKey;
		[CanBeNull]
		private string _loseTextKey;
		private int _descriptionIndex;

		/// <summary>
		/// Filled only by InitText, so it stays null until a text key has been read.
		/// </summary>
		public AudioClip[] ClickSounds { get; private set; }

		public Condition Condition { get; private set; }

		public string DescriptionText
		{
			get { return Localization.Get(DescriptionTextKey); }
		}

		public string LoseText
		{
			get { return Localization.Get(LoseTextKey); }
		}

		/// <summary>
		/// Text after the last underscore of the lose key.
		/// </summary>
		public string LoseActionName
		{
			get { return GetLoseActionName(LoseTextKey); }
		}

		public string ClickActionName
		{
			get { return GetLoseActionName(DescriptionTextKey); }
		}

		public bool FakeRule
		{
			get { return _specialConditions.Count == 0; }
		}

		public string LoseTextKey
		{
			get
			{
				InitText();
				return _loseTextKey;
			}
		}

		public string DescriptionTextKey
		{
			get
			{
				InitText();
				return _descriptionTextKey;
			}
		}

		[Serializable]
		public class Description
		{
			[LocalizationKey]
			public string DescriptionKey;
			[LocalizationKey]
			public string LoseKey;
			public AudioClip[] ClickSounds;
		}

		[Serializable]
		public class ConditionFilterPair
		{
			public Condition Condition;
			[CanBeNull]
			public CardFilter Filter;
		}

		[Serializable]
		public class SingleCardSet
		{
			public List<CardIcon> Icons;
			public List<CardColor> Colors;
			public List<int> Numbers;
		}

		private void OnEnable()
		{
			AndCondition andCondition = CreateInstance<AndCondition>();

			andCondition.Conditions =
				_specialConditions
					.Select
					(
						c =>
						{
							// Each condition is copied so that assigning its Filter does not alter
							// the shared condition asset. Unity also runs this on every
							// Instantiate, giving each copy its own conditions.
							Condition condition = Instantiate(c.Condition);
							condition.Filter = c.Filter;
							return condition;
						}
					)
					.ToList();

			Condition = andCondition;
		}

		[Pure]
		public bool IsSatisfying([CanBeNull] Card card)
		{
			// Null cards and rules without conditions never match.
			if (card == null || _specialConditions.Count == 0)
			{
				return false;
			}

			return Condition.IsSatisfying(card, card);
		}

		public void Init(Table table)
		{
			Condition.Init(table, null);
		}

		public void SetDescriptionIndex(ref int index)
		{
			if (index == -1)
			{
				// With three descriptions this yields 0, 1 or 2.
				index = Random.Range(0, Descriptions.Count);
			}

			_descriptionIndex = index;
		}

		private void InitText()
		{
			if (_descriptionTextKey == null)
			{
				if (Descriptions.Count != 0)
				{
					Description description = Descriptions[_descriptionIndex];
					_descriptionTextKey = description.DescriptionKey;
					_loseTextKey = description.LoseKey;
					ClickSounds = description.ClickSounds;
				}

				if (string.IsNullOrEmpty(_descriptionTextKey))
				{
					// Fallback built from the action and each condition's string form, e.g. action
					// Click with conditions A and B gives "(Click, A B)".
					_descriptionTextKey = $"({Action},{_specialConditions.Aggregate(string.Empty, (acc, cond) => acc + " " + cond.Condition)})";
				}

				if (string.IsNullOrEmpty(_loseTextKey))
				{
					// A missing lose key reuses the description key, so both keys always hold
					// something.
					_loseTextKey = _descriptionTextKey;
				}
			}
		}

		public override string ToString()
		{
			return DescriptionText;
		}

		[Pure]
		public static string GetLoseActionName(string loseTextKey)
		{
			// Reverses the key, keeps characters up to the first underscore and reverses back, so
			// "rule_lose_tap" gives "tap"; a key without underscores is returned whole.
			return new string(loseTextKey.Reverse().TakeWhile(c => c != '_').Reverse().ToArray());
		}

		public Rule Instantiate(ref int descriptionIndex)
		{
			Rule instance = Instantiate(this);
			// Dropping the clone suffix keeps the name equal to the source asset's, which the
			// name-based equality relies on.
			instance.name = instance.name.Replace("(Clone)", string.Empty);
			instance.SetDescriptionIndex(ref descriptionIndex);
			return instance;
		}

		public void OnValidate()
		{
			// Editor-time checks only: problems are logged as warnings and nothing is changed.
			if (Descriptions.Count == 0)
			{
				Debug.LogWarning("Descriptions not set for " + name);
			}

			foreach (Description description in Descriptions)
			{
				if (string.IsNullOrEmpty(description.DescriptionKey) || !Localization.Exists(description.DescriptionKey))
				{
					Debug.LogWarning("Something wrong with Description Key at rule " + name);
				}

				if (string.IsNullOrEmpty(description.LoseKey) || !Localization.Exists(description.LoseKey))
				{
					Debug.LogWarning("Something wrong with Lose Key at rule " + name);
				}

				if (description.ClickSounds == null || description.ClickSounds.All(s => s == null))
				{
					Debug.LogWarning("ClickSound is empty in " + name + " / " + description.DescriptionKey);
				}
			}

			if (PreLevelIcon == null)
			{
				Debug.LogWarning("PreLevelIcon is not set for rule " + name);
			}

			if (AnimationColors.Count == 0)
			{
				Debug.LogWarning("AnimationColors is not set for rule " + name);
			}

			if (string.IsNullOrEmpty(DepartmentNoticeKey) || !Localization.Exists(DepartmentNoticeKey))
			{
				Debug.LogWarning("Something wrong with DepartmentNoticeKey at " + name);
			}

			if (SingleCard && SingleCardSets.Count == 0)
			{
				Debug.LogWarning("SingleCard && SingleCardSets.Count == 0 in rule " + name);
			}

			foreach (SingleCardSet singleCardSet in SingleCardSets)
			{
				if (singleCardSet.Colors.Count == 0 || singleCardSet.Numbers.Count == 0 || singleCardSet.Icons.Count == 0
				    || singleCardSet.Colors.Any(c => c == null) || singleCardSet.Icons.Any(i => i == null))
				{
					Debug.LogWarning("Something wrong with SingleCardSets in rule " + name);
				}
			}
		}

		public bool Equals(Rule other)
		{
			if (ReferenceEquals(null, other))
			{
				return false;
			}

			if (ReferenceEquals(this, other))
			{
				return true;
			}

			// Different instances with the same name are equal.
			return string.Equals(name, other.name);
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj))
			{
				return false;
			}

			if (ReferenceEquals(this, obj))
			{
				return true;
			}

			if (obj.GetType() != GetType())
			{
				return false;
			}

			return Equals((Rule) obj);
		}

		public override int GetHashCode()
		{
			return name.GetHashCode();
		}

		/// <summary>
		/// Replaces UnityEngine.Object's ==, so comparisons go through name equality; object.Equals
		/// handles null operands before calling Equals(object).
		/// </summary>
		public static bool operator ==(Rule left, Rule right)
		{
			return Equals(left, right);
		}

		public static bool operator !=(Rule left, Rule right)
		{
			return !Equals(left, right);
		}
	}
}
