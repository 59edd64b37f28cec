/*
 * Holds for cards of exactly one configured color. Placed cards and candidate combinations are
 * checked the same way.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

namespace LanleLia.Core.Conditions
{
    [CreateAssetMenu(menuName = "LanleLia.Core/Conditions/IncludesColorCondition")]
    public class IncludesColorCondition : Condition
    {
        public CardColor Color;

        public override IEnumerable<CardIcon> AffectedIcons { get { return new CardIcon[0]; } }
        public override IEnumerable<CardCategory> AffectedCategories { get { return new CardCategory[0]; } }
        /// <summary>
        /// Only the configured color is reported as affected.
        /// </summary>
        public override IEnumerable<CardColor> AffectedColors { get { return new[] { Color }; } }

        public override bool IsSatisfyingDontFilter([NotNull] Card card, [NotNull] Card mainCard)
        {
            return card.Color == Color;
        }

        public override bool IsValid(int tableWidth, int tableHeight, List<int> numbers)
        {
            // Valid whatever the table size or numbers.
            return true;
        }

        public override bool CanPassDontFilter(CardIcon icon, CardColor color, int number, List<IconColorNumberInfo> iconColorPairs)
        {
            // Compares the candidate color only; the icon and number are ignored.
            return color == Color;
        }
    }
}
