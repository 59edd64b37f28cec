/*
 * Holds for a card that has the configured category and also has at least one card from
 * Table.GetNearCards with the same category.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;

namespace LanleLia.Core.Conditions
{
    [CreateAssetMenu(menuName = "LanleLia.Core/Conditions/NearWithSameCategoryCondition")]
    public class NearWithSameCategoryCondition : Condition
    {
        public CardCategory Category;

        public override IEnumerable<CardIcon> AffectedIcons { get { return new CardIcon[0]; } }
        public override IEnumerable<CardCategory> AffectedCategories { get { return new[] { Category }; } }
        public override IEnumerable<CardColor> AffectedColors { get { return new CardColor[0]; } }

        public override bool IsSatisfyingDontFilter([NotNull] Card card, [NotNull] Card mainCard)
        {
            // Both tests must pass. A card with the category but no matching neighbour fails, and
            // so does a card without it that sits beside one.
            return (card.Icon.Categories.Contains(Category) && Table.GetNearCards(card).Any(c => c.Icon.Categories.Contains(Category)));
        }

        public override bool IsValid(int tableWidth, int tableHeight, List<int> numbers)
        {
            // Invalid only when no category is assigned.
            return Category != null;
        }

        public override bool CanPassDontFilter(CardIcon icon, CardColor color, int number, List<IconColorNumberInfo> iconColorPairs)
        {
            // For candidates, only the icon's own category is checked; the neighbour test is not
            // made here.
            return icon.Categories.Contains(Category);
        }
    }
}
