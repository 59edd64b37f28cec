/*
 * Holds for cards standing on one of a configured list of positions. Positions use 1-based
 * coordinates, while card X and Y are 0-based.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

namespace LanleLia.Core.Conditions
{
    [CreateAssetMenu(menuName = "LanleLia.Core/Conditions/PositionCondition")]
    public class PositionCondition : Condition
    {
        /// <summary>
        /// Serializable so that the position entries can be edited in the Unity inspector.
        /// </summary>
        [Serializable]
        public class Position
        {
            public int X;
            public int Y;
        }

        public List<Position> Positions = new List<Position>();

        public override IEnumerable<CardIcon> AffectedIcons { get { return new CardIcon[0]; } }
        public override IEnumerable<CardCategory> AffectedCategories { get { return new CardCategory[0]; } }
        public override IEnumerable<CardColor> AffectedColors { get { return new CardColor[0]; } }

        public override bool IsSatisfyingDontFilter([NotNull] Card card, [NotNull] Card mainCard)
        {
            // Adds 1 to each card coordinate before comparing. A card at X=0, Y=2 matches the
            // entry (1,3).
            return Positions.Exists(p => p.X == card.X + 1 && p.Y == card.Y + 1);
        }

        public override bool IsValid(int tableWidth, int tableHeight, List<int> numbers)
        {
            // Every entry must lie within 1..width and 1..height. An empty list is valid, but then
            // no card satisfies it.
            return Positions.TrueForAll(p => p.X <= tableWidth && p.Y <= tableHeight && p.X >= 1 && p.Y >= 1);
        }

        public override bool CanPassDontFilter(CardIcon icon, CardColor color, int number, List<IconColorNumberInfo> iconColorPairs)
        {
            // Accepts every candidate; position plays no part here.
            return true;
        }
    }
}
