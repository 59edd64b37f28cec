/*
 * Holds for cards whose number equals the highest number among the table cards that the parent
 * condition accepts. The maximum is cached in _maxNumber. It is computed in Init and recomputed
 * after each removed card, unless StopOnFirstNumber keeps the first result.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

namespace LanleLia.Core.Conditions
{
    [CreateAssetMenu(menuName = "LanleLia.Core/Conditions/HigherNumberCondition")]
    public class HigherNumberCondition : Condition
    {
        public bool StopOnFirstNumber;

        public override int Priority { get { return 1; } }

        public override IEnumerable<CardIcon> AffectedIcons { get { return new CardIcon[0]; } }
        public override IEnumerable<CardCategory> AffectedCategories { get { return new CardCategory[0]; } }
        public override IEnumerable<CardColor> AffectedColors { get { return new CardColor[0]; } }

        /// <summary>
        /// Cached maximum. A value of 0 means it has not been computed yet. int.MinValue remains
        /// when no card passes the parent condition.
        /// </summary>
        private int _maxNumber;

        public override void Init(Table table, Condition parentCondition)
        {
            // Reset to 0 before Refresh, so Init always rescans even when StopOnFirstNumber is
            // set.
            _maxNumber = 0;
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
            // Example: with StopOnFirstNumber set and a first result of 7, later removals keep 7.
            // A stored 0 is treated as uncomputed and forces a rescan.
            if (_maxNumber == 0 || !StopOnFirstNumber)
            {
                _maxNumber = int.MinValue;

                foreach (var c in Table.Cards)
                {
                    // ParentSatisfying receives each card as both card and main card.
                    if (ParentSatisfying(c, c) && c.Number > _maxNumber)
                    {
                        _maxNumber = c.Number;
                    }
                }
            }
        }

        public override bool IsSatisfyingDontFilter([NotNull] Card card, [NotNull] Card mainCard)
        {
            return card.Number == _maxNumber;
        }

        public override bool IsValid(int tableWidth, int tableHeight, List<int> numbers)
        {
            return true;
        }

        public override bool CanPassDontFilter(CardIcon icon, CardColor color, int number, List<IconColorNumberInfo> iconColorPairs)
        {
            // Accepts every candidate; the maximum is only compared for placed cards.
            return true;
        }
    }
}
