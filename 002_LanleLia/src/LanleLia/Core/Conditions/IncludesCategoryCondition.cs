/*
 * Holds for cards whose icon has one configured category. It is checked on placed cards and on
 * candidate icon/color combinations alike.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

namespace LanleLia.Core.Conditions
{
    [CreateAssetMenu(menuName = "LanleLia.Core/Conditions/IncludesCategoryCondition")]
    public class IncludesCategoryCondition : Condition
    {
        public CardCategory IncludedCategory;

        public override IEnumerable<CardIcon> AffectedIcons { get { return new CardIcon[0]; } }
        /// <summary>
        /// Reports only the included category as affected; the icon and color lists are empty.
        /// </summary>
        public override IEnumerable<CardCategory> AffectedCategories { get { return new[] { IncludedCategory }; } }
        public override IEnumerable<CardColor> AffectedColors { get { return new CardColor[0]; } }

        public override bool IsSatisfyingDontFilter([NotNull] Card card, [NotNull] Card mainCard)
        {
            return card.Icon.Categories.Contains(IncludedCategory);
        }

        public override bool IsValid(int tableWidth, int tableHeight, List<int> numbers)
        {
            // Invalid only when no category is assigned; table size and numbers are ignored.
            return IncludedCategory != null;
        }

        public override bool CanPassDontFilter(CardIcon icon, CardColor color, int number, List<IconColorNumberInfo> iconColorPairs)
        {
            // Looks only at the candidate icon; color, number and the pair list are not used.
            return icon.Categories.Contains(IncludedCategory);
        }
    }
}
