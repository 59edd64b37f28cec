/*
 * Holds for cards whose number appears in the configured Numbers list.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

namespace LanleLia.Core.Conditions
{
    [CreateAssetMenu(menuName = "LanleLia.Core/Conditions/NumberCondition")]
    public class NumberCondition : Condition
    {
        public List<int> Numbers = new List<int>();

        public override IEnumerable<CardIcon> AffectedIcons { get { return new CardIcon[0]; } }
        public override IEnumerable<CardCategory> AffectedCategories { get { return new CardCategory[0]; } }
        public override IEnumerable<CardColor> AffectedColors { get { return new CardColor[0]; } }

        public override bool IsSatisfyingDontFilter([NotNull] Card card, [NotNull] Card mainCard)
        {
            return Numbers.Contains(card.Number);
        }

        public override bool IsValid(int tableWidth, int tableHeight, List<int> numbers)
        {
            // Valid when at least one configured number occurs in the numbers passed in, so an
            // empty Numbers list is invalid. Example: Numbers {3,9} with numbers {1,2,3,4,5} is
            // valid through 3.
            return Numbers.Exists(n => numbers.Contains(n));
        }

        public override bool CanPassDontFilter(CardIcon icon, CardColor color, int number, List<IconColorNumberInfo> iconColorPairs)
        {
            // Checks the candidate number only; the icon and color are ignored.
            return Numbers.Contains(number);
        }
    }
}
