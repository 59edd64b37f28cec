/*
 * Holds for cards whose number equals the lowest number among the table cards that the parent
 * condition accepts. The minimum is cached in _minNumber, computed in Init and recomputed after
 * each removal. StopOnFirstNumber keeps the first result instead.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

namespace LanleLia.Core.Conditions
{
    [CreateAssetMenu(menuName = "LanleLia.Core/Conditions/LowerNumberCondition")]
    public class LowerNumberCondition : Condition
    {
        public override int Priority { get { return 1; } }
        public bool StopOnFirstNumber;

        public override IEnumerable<CardIcon> AffectedIcons { get { return new CardIcon[0]; } }
        public override IEnumerable<CardCategory> AffectedCategories { get { return new CardCategory[0]; } }
        public override IEnumerable<CardColor> AffectedColors { get { return new CardColor[0]; } }

        /// <summary>
        /// Cached minimum. 0 means not yet computed, and int.MaxValue remains when no card passes
        /// the parent condition.
        /// </summary>
        private int _minNumber;

        public override void Init(Table table, Condition parentCondition)
        {
            // Reset to 0 before Refresh so that Init always rescans, regardless of
            // StopOnFirstNumber.
            _minNumber = 0;
            base.Init(table, parentCondition);
            Refresh();
        }

        public override void CardRemoved(Card card)
        {
            base.CardRemoved(card);
            Refresh();
        }

        private void Refresh()
        {
            // Example: with StopOnFirstNumber set and a first result of 2, later removals keep 2.
            // A stored 0 is treated as uncomputed and forces a rescan.
            if (_minNumber == 0 || !StopOnFirstNumber)
            {
                _minNumber = int.MaxValue;

                foreach (var c in Table.Cards)
                {
                    // Each card is passed to ParentSatisfying as both card and main card.
                    if (ParentSatisfying(c, c) && c.Number < _minNumber)
                    {
                        _minNumber = c.Number;
                    }
                }
            }
        }

        public override bool IsSatisfyingDontFilter([NotNull] Card card, [NotNull] Card mainCard)
        {
            return card.Number == _minNumber;
        }

        public override bool IsValid(int tableWidth, int tableHeight, List<int> numbers)
        {
            return true;
        }

        public override bool CanPassDontFilter(CardIcon icon, CardColor color, int number, List<IconColorNumberInfo> iconColorPairs)
        {
            // Accepts every candidate; the minimum only matters for placed cards.
            return true;
        }
    }
}
