/*
 * Holds for cards whose color differs from one configured color. It checks placed cards and
 * candidate combinations the same way.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

namespace LanleLia.Core.Conditions
{
    [CreateAssetMenu(menuName = "LanleLia.Core/Conditions/ExcludesColorCondition")]
    public class ExcludesColorCondition : Condition
    {
        public CardColor Color;

        public override IEnumerable<CardIcon> AffectedIcons { get { return new CardIcon[0]; } }
        public override IEnumerable<CardCategory> AffectedCategories { get { return new CardCategory[0]; } }
        /// <summary>
        /// Only the configured color is reported as affected; the icon and category lists stay
        /// empty.
        /// </summary>
        public override IEnumerable<CardColor> AffectedColors { get { return new[] { Color }; } }

        public override bool IsSatisfyingDontFilter([NotNull] Card card, [NotNull] Card mainCard)
        {
            return card.Color != Color;
        }

        public override bool IsValid(int tableWidth, int tableHeight, List<int> numbers)
        {
            // Valid for any table size and any list of numbers.
            return true;
        }

        public override bool CanPassDontFilter(CardIcon icon, CardColor color, int number, List<IconColorNumberInfo> iconColorPairs)
        {
            // Compares only the candidate color; the icon and number are ignored.
            return color != Color;
        }
    }
}
