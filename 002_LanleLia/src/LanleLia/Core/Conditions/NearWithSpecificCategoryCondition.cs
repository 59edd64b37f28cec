/*
 * Holds for a card that has at least one nearby card whose icon carries NearCategory. The card's
 * own categories play no part.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;

namespace LanleLia.Core.Conditions
{
    [CreateAssetMenuAttribute(menuName = "LanleLia.Core/Conditions/NearWithSpecificCategoryCondition")]
    public class NearWithSpecificCategoryCondition : Condition
    {
        public CardCategory NearCategory;

        public override IEnumerable<CardIcon> AffectedIcons { get { return new CardIcon[0]; } }
        public override IEnumerable<CardCategory> AffectedCategories { get { return new[] { NearCategory }; } }
        public override IEnumerable<CardColor> AffectedColors { get { return new CardColor[0]; } }

        public override bool IsSatisfyingDontFilter([NotNull] Card card, [NotNull] Card mainCard)
        {
            // Table.GetNearCards supplies the neighbours, and one match is enough.
            return Table.GetNearCards(card).Any(c => c.Icon.Categories.Contains(NearCategory));
        }

        public override bool IsValid(int tableWidth, int tableHeight, List<int> numbers)
        {
            return NearCategory != null;
        }

        public override bool CanPassDontFilter(CardIcon icon, CardColor color, int number, List<IconColorNumberInfo> iconColorPairs)
        {
            // Searches the whole iconColorPairs list for any icon with NearCategory and ignores
            // the candidate icon itself. An empty list yields false.
            return iconColorPairs.Exists(p => p.Icon.Categories.Contains(NearCategory));
        }
    }
}
