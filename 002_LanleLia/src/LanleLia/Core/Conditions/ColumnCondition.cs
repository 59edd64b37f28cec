/*
 * Accepts cards in the listed columns, which are counted from 1 while Card.X counts from 0. It
 * affects no icons, categories or colors and lets every icon, color and number pass.
 */
namespace LanleLia.Core.Conditions
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;

	[CreateAssetMenu(menuName = "LanleLia.Core/Conditions/ColumnCondition")]
	public class ColumnCondition : Condition
	{
		public List<int> Columns = new List<int>();

		public override IEnumerable<CardIcon> AffectedIcons => new CardIcon[0];
		public override IEnumerable<CardCategory> AffectedCategories => new CardCategory[0];
		public override IEnumerable<CardColor> AffectedColors => new CardColor[0];

		public override bool IsSatisfyingDontFilter(Card card, Card mainCard)
		{
			// A card at X = 0 matches column 1.
			return Columns.Contains(card.X + 1);
		}

		public override bool IsValid(int tableWidth, int tableHeight, List<int> numbers)
		{
			// Every column must lie between 1 and the table width; an empty list is valid because
			// TrueForAll returns true on empty input.
			return Columns.TrueForAll(c => c <= tableWidth && c >= 1);
		}

		public override bool CanPassDontFilter(CardIcon icon, CardColor color, int number, List<IconColorNumberInfo> iconColorPairs)
		{
			return true;
		}
	}
}
