/*
 * Holds for cards in one of the configured rows. Rows are numbered from 1, while card Y is
 * 0-based.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

namespace LanleLia.Core.Conditions
{
    [CreateAssetMenu(menuName = "LanleLia.Core/Conditions/RowCondition")]
    public class RowCondition : Condition
    {
        public List<int> Rows = new List<int>();

        public override IEnumerable<CardIcon> AffectedIcons { get { return new CardIcon[0]; } }
        public override IEnumerable<CardCategory> AffectedCategories { get { return new CardCategory[0]; } }
        public override IEnumerable<CardColor> AffectedColors { get { return new CardColor[0]; } }

        public override bool IsSatisfyingDontFilter([NotNull] Card card, [NotNull] Card mainCard)
        {
            // Example: Rows {1} matches cards with Y=0, and Rows {3} matches Y=2.
            return Rows.Contains(card.Y + 1);
        }

        public override bool IsValid(int tableWidth, int tableHeight, List<int> numbers)
        {
            // Each row must lie in 1..tableHeight. An empty list is valid, but then no card
            // satisfies it.
            return Rows.TrueForAll(r => r <= tableHeight && r >= 1);
        }

        public override bool CanPassDontFilter(CardIcon icon, CardColor color, int number, List<IconColorNumberInfo> iconColorPairs)
        {
            // Every candidate passes, whatever its icon, color or number.
            return true;
        }
    }
}
