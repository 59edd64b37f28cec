/*
 * Holds when any child in the inherited Conditions list holds. Children are tried in ascending
 * Priority order, and evaluation stops at the first success.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

namespace LanleLia.Core.Conditions
{
    [CreateAssetMenu(menuName = "LanleLia.Core/Conditions/OrCondition")]
    public class OrCondition : AndCondition
    {
        public override void Init(Table table, Condition parentCondition)
        {
            base.Init(table, parentCondition);

            // Sorts the inherited list in place, so the stored order changes. Children with
            // Priority 1, such as the number conditions, run after any with lower Priority.
            Conditions.Sort((a, b) => a.Priority.CompareTo(b.Priority));

            foreach (var condition in Conditions)
            {
                // Each child is initialized with null as its parent.
                condition.Init(table, null);
            }
        }

        public override bool IsSatisfyingDontFilter([NotNull] Card card, [NotNull] Card mainCard)
        {
            foreach (var condition in Conditions)
            {
                // Returns on the first child that holds; an empty list yields false.
                if (condition.IsSatisfying(card, mainCard))
                {
                    return true;
                }
            }

            return false;
        }

        public override bool CanPassDontFilter(CardIcon icon, CardColor color, int number, List<IconColorNumberInfo> iconColorPairs)
        {
            foreach (var condition in Conditions)
            {
                // Same first-success shortcut, but using CanPassWithFilter for a candidate icon,
                // color and number.
                if (condition.CanPassWithFilter(icon, color, number, iconColorPairs))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
