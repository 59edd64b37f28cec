/*
 * Compares a card's number with the main card's number, and passes if any enabled relation among
 * greater, lesser and equal holds. Priority 1 places it after default conditions inside an
 * AndCondition.
 */
namespace LanleLia.Core.Conditions
{
	using System.Collections.Generic;
	using UnityEngine;
	
	[CreateAssetMenu(menuName = "LanleLia.Core/Conditions/CompareWithMyNumberCondition")]
	public class CompareWithMyNumberCondition : Condition
	{
		public override int Priority => 1;
		public override IEnumerable<CardIcon> AffectedIcons => new CardIcon[0];
		public override IEnumerable<CardCategory> AffectedCategories => new CardCategory[0];
		public override IEnumerable<CardColor> AffectedColors => new CardColor[0];

		public bool MyNumberLesser;
		public bool MyNumberGreater;
		public bool NumbersEquals;

		public override bool IsSatisfyingDontFilter(Card card, Card mainCard)
		{
			// With main 7, card 4 and MyNumberGreater set, 7 > 4 gives true; with no flag set,
			// this is always false.
			return (MyNumberGreater && mainCard.Number > card.Number) || (MyNumberLesser && mainCard.Number < card.Number) || (NumbersEquals && mainCard.Number == card.Number);
		}

		public override bool IsValid(int tableWidth, int tableHeight, List<int> numbers)
		{
			return true;
		}

		public override bool CanPassDontFilter(CardIcon icon, CardColor color, int number, List<IconColorNumberInfo> iconColorPairs)
		{
			return true;
		}
	}
}
