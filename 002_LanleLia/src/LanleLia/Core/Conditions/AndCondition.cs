/*
 * Combines several conditions so that a card must satisfy every one of them. Affected icons,
 * categories and colors are gathered from each child. Init sorts the children by Priority and
 * chains each child to the one before it as its parent. Card removals are passed on to every
 * child.
 */
namespace LanleLia.Core.Conditions
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using UnityEngine;
	
	[CreateAssetMenu(menuName = "LanleLia.Core/Conditions/AndCondition")]
	public class AndCondition : Condition
	{
		public List<Condition> Conditions;
		
		public override IEnumerable<CardIcon> AffectedIcons => Conditions.SelectMany(c => c.AffectedIcons);
		public override IEnumerable<CardCategory> AffectedCategories => Conditions.SelectMany(c => c.AffectedCategories); 
		public override IEnumerable<CardColor> AffectedColors => Conditions.SelectMany(c => c.AffectedColors);
    
		public override void Init(Table table, Condition parentCondition)
		{
			base.Init(table, parentCondition);
        
			// Ascending sort puts priority-0 conditions before CompareWithMyNumberCondition
			// (priority 1); the serialized list itself is reordered.
			Conditions.Sort((a, b) => a.Priority.CompareTo(b.Priority));
			for (var i = 0; i < Conditions.Count; i++)
			{
				Condition condition = Conditions[i];
				// The first child gets no parent and each later child gets its predecessor, so
				// ParentSatisfying walks back along this chain.
				condition.Init(table, i == 0 ? null : Conditions[i - 1]);
			}
		}

		public override void CardRemoved(Card card)
		{
			base.CardRemoved(card);
			foreach (Condition condition in Conditions)
			{
				condition.CardRemoved(card);
			}
		}

		public override bool IsSatisfyingDontFilter(Card card, Card mainCard)
		{
			foreach (Condition condition in Conditions)
			{
				// Each child applies its own Filter through IsSatisfying, and the first failure
				// ends the check.
				if (!condition.IsSatisfying(card, mainCard))
				{
					return false;
				}
			}
			return true;
		}

		public override bool IsValid(int tableWidth, int tableHeight, List<int> numbers)
		{
			foreach (Condition condition in Conditions)
			{
				if (!condition.IsValid(tableWidth, tableHeight, numbers))
				{
					return false;
				}
			}
			return true;
		}

		public override bool CanPassDontFilter(CardIcon icon, CardColor color, int number, List<IconColorNumberInfo> iconColorPairs)
		{
			foreach (Condition condition in Conditions)
			{
				// Children are asked through CanPassWithFilter, so each child's filter mode is
				// honoured.
				if (!condition.CanPassWithFilter(icon, color, number, iconColorPairs))
				{
					return false;
				}
			}
			return true;
		}
		
		public override string ToString()
		{
			string baseToString = base.ToString();
			// An asset named exactly "AndCondition" trims to an empty string, so its children are
			// joined instead, giving "A and B and C".
			return !string.IsNullOrEmpty(baseToString) ? baseToString : Conditions.Aggregate(string.Empty, (acc, c) => acc == string.Empty ? c.ToString() : $"{acc} and {c}");
		}
	}
}
