/*
 * Base class for card conditions. Subclasses test one card against a main card, check validity for
 * a table size, and say whether an icon, color and number can pass. The base adds an optional
 * CardFilter that applies the single-card test across the table cells the filter selects around
 * the main card. Init supplies the Table that filtered checks and OneOrEmpty edge tests read.
 */
namespace LanleLia.Core.Conditions
{
	using System;
	using System.Collections.Generic;
	using JetBrains.Annotations;
	using UnityEngine;

	public abstract class Condition : ScriptableObject
	{
		[CanBeNull]
		public CardFilter Filter;

		public abstract IEnumerable<CardIcon> AffectedIcons { get; }
		public abstract IEnumerable<CardCategory> AffectedCategories { get; }
		public abstract IEnumerable<CardColor> AffectedColors { get; }

		[Pure]
		public abstract bool IsSatisfyingDontFilter(Card card, Card mainCard);
		[Pure]
		public abstract bool IsValid(int tableWidth, int tableHeight, List<int> numbers);
		[Pure]
		public abstract bool CanPassDontFilter(CardIcon icon, CardColor color, int number, List<IconColorNumberInfo> iconColorPairs);

		public virtual int Priority => 0;
    
		protected Table Table { get; private set; }
		[CanBeNull]
		protected Condition ParentCondition { get; private set; }

		public virtual void Init(Table table, [CanBeNull] Condition parentCondition)
		{
			Table = table;
			ParentCondition = parentCondition;
		}

		public virtual void CardRemoved(Card card)
		{
		}

		public bool IsSatisfying(Card card, Card mainCard)
		{
			if (Filter == null)
			{
				return IsSatisfyingDontFilter(card, mainCard);
			}
			
			var oneOrEmpty = Filter.FilterMode == CardFilter.CardFilterMode.OneOrEmpty;
			var oneNotEmpty = Filter.FilterMode == CardFilter.CardFilterMode.OneNotEmpty;
			var allNoneEmpty = Filter.FilterMode == CardFilter.CardFilterMode.AllNoneEmpty;
			var allOrEmpty = Filter.FilterMode == CardFilter.CardFilterMode.AllOrEmpty;

			if (oneOrEmpty)
			{
				// For OneOrEmpty, a main card on any edge of the table passes at once.
				if (mainCard.X == 0 || mainCard.Y == 0 || mainCard.X == Table.Width - 1 || mainCard.Y == Table.Height - 1)
				{
					return true;
				}
			}

			bool anySatisfying = false;
			bool anyEmpty = false;
			bool oneNotSatisfying = false;
			// Only cells that pass the filter count: empty ones set anyEmpty, and others are
			// tested against the main card.
			for (var x = 0; x < Table.Width; x++)
			{
				for (var y = 0; y < Table.Height; y++)
				{
					Card current = Table[x, y];
					if (!Filter.Passes(current, x, y, mainCard, Table))
					{
						continue;
					}

					if (current == null)
					{
						anyEmpty = true;
					}
					else
					{
						bool currentSatisfying = IsSatisfyingDontFilter(current, mainCard);
						if (currentSatisfying)
						{
							anySatisfying = true;
						}
						else
						{
							oneNotSatisfying = true;
						}
					}

					// OneOrEmpty passes on the first satisfying or empty cell, and OneNotEmpty
					// passes on the first satisfying cell.
					if (oneOrEmpty)
					{
						if (anySatisfying || anyEmpty)
						{
							return true;
						}
					}

					if (oneNotEmpty && anySatisfying)
					{
						return true;
					}

					// AllNoneEmpty fails on any empty or failing cell, and AllOrEmpty fails on any
					// failing cell.
					if (allNoneEmpty)
					{
						if (oneNotSatisfying || anyEmpty)
						{
							return false;
						}
					}

					if (allOrEmpty && oneNotSatisfying)
					{
						return false;
					}
				}
			}
			
			if (oneOrEmpty || oneNotEmpty)
			{
				return false;
			}

			// Reaching here with neither flag set means no cell passed the filter, which fails
			// AllOrEmpty. Other modes, including Ignore, pass.
			if (allOrEmpty && !anySatisfying && !anyEmpty)
			{
				return false;
			}

			return true;
		}

		[Pure]
		public bool CanPassWithFilter(CardIcon icon, CardColor color, int number, List<IconColorNumberInfo> iconColorPairs)
		{
			if (Filter != null)
			{
				// Ignore and OneOrEmpty filters always pass this check.
				if (Filter.FilterMode == CardFilter.CardFilterMode.Ignore || Filter.FilterMode == CardFilter.CardFilterMode.OneOrEmpty)
				{
					return true;
				}
			}

			if (Filter != null)
			{
				// With any other filter, this passes if any listed icon-color-number entry can
				// pass; the given icon, color and number are not tested.
				foreach (IconColorNumberInfo info in iconColorPairs)
				{
					if (CanPassDontFilter(info.Icon, info.Color, info.Number, iconColorPairs))
					{
						return true;
					}
				}
				return false;
			}
			
			return CanPassDontFilter(icon, color, number, iconColorPairs);
		}

		[Pure]
		protected bool ParentSatisfying([CanBeNull] Card card, Card mainCard)
		{
			// True when the card exists and each condition up the parent chain accepts it.
			return card != null && (ParentCondition == null || (ParentCondition.IsSatisfying(card, mainCard) && ParentCondition.ParentSatisfying(card, mainCard)));
		}

		public override string ToString()
		{
			// "ColumnCondition(Clone)" becomes "Column"; every occurrence of either text is
			// removed.
			return name.Replace("(Clone)", string.Empty).Replace("Condition", string.Empty);
		}
	}
}
