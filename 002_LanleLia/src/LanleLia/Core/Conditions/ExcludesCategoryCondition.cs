/*
 * Holds for cards whose icon lacks one configured category. The same test is applied to placed
 * cards and to candidate icon/color combinations.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

namespace LanleLia.Core.Conditions
{
    [CreateAssetMenu(menuName = "LanleLia.Core/Conditions/ExcludesCategoryCondition")]
    public class ExcludesCategoryCondition : Condition
    {
        public CardCategory ExcludedCategory;
        /// <summary>
        /// Reports only the excluded category as affected, and leaves the icon and color lists
        /// empty.
        /// </summary>
        public override IEnumerable<CardIcon> AffectedIcons { get { return new CardIcon[0]; } }
        public override IEnumerable<CardCategory> AffectedCategories { get { return new[] { ExcludedCategory }; } }
        public override IEnumerable<CardColor> AffectedColors { get { return new CardColor[0]; } }

        public override bool IsSatisfyingDontFilter([NotNull] Card card, [NotNull] Card mainCard)
        {
            return !card.Icon.Categories.Contains(ExcludedCategory);
        }

        public override bool IsValid(int tableWidth, int tableHeight, List<int> numbers)
        {
            // Invalid only when no category is assigned; table size and numbers are not consulted.
            return ExcludedCategory != null;
        }

        public override bool CanPassDontFilter(CardIcon icon, CardColor color, int number, List<IconColorNumberInfo> iconColorPairs)
        {
            // Judges the candidate icon alone; color, number and the pair list play no part.
            return !icon.Categories.Contains(ExcludedCategory);
        }
    }
}
