/*
 * Inverts one wrapped condition. Its affected icons, categories and colors, its validity and its
 * Init are forwarded to that condition unchanged.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

namespace LanleLia.Core.Conditions
{
    [CreateAssetMenu(menuName = "LanleLia.Core/Conditions/NotCondition")]
    public class NotCondition : Condition
    {
        public Condition Condition;

        public override IEnumerable<CardIcon> AffectedIcons { get { return Condition.AffectedIcons; } }
        public override IEnumerable<CardCategory> AffectedCategories { get { return Condition.AffectedCategories; } }
        public override IEnumerable<CardColor> AffectedColors { get { return Condition.AffectedColors; } }

        public override void Init(Table table, Condition parentCondition)
        {
            base.Init(table, parentCondition);
            // The inner condition is initialized with this condition's parent, not with the
            // wrapper itself.
            Condition.Init(table, parentCondition);
        }

        public override bool IsSatisfyingDontFilter([NotNull] Card card, [NotNull] Card mainCard)
        {
            // Negates the inner IsSatisfying result rather than its DontFilter variant.
            return !Condition.IsSatisfying(card, mainCard);
        }

        public override bool IsValid(int tableWidth, int tableHeight, List<int> numbers)
        {
            // Validity is not inverted: the wrapper is valid exactly when the inner condition is.
            return Condition.IsValid(tableWidth, tableHeight, numbers);
        }

        public override bool CanPassDontFilter(CardIcon icon, CardColor color, int number, List<IconColorNumberInfo> iconColorPairs)
        {
            // Negates CanPassWithFilter in the same way for candidates.
            return !Condition.CanPassWithFilter(icon, color, number, iconColorPairs);
        }
    }
}
