/*
 * Passes only the cells directly beside the main card on its four sides, each side controlled by
 * its own flag. Diagonal cells and the main card's own cell never pass.
 */
using LanleLia.Core.Conditions;
using JetBrains.Annotations;
using UnityEngine;

namespace LanleLia.Core.Conditions
{
    [CreateAssetMenu(menuName = "LanleLia.Core/Filters/NeighbourFiler")]
    internal class NeighbourFiler : CardFilter
    {
        public bool Top = true;
        public bool Bottom = true;
        public bool Left = true;
        public bool Right = true;

        public override bool Passes([CanBeNull] Card card, int cardX, int cardY, [NotNull] Card mainCard, [NotNull] Table table)
        {
            // Top tests Y+1 and Bottom tests Y-1. For a main card at (2,3): Top passes (2,4),
            // Bottom (2,2), Left (1,3) and Right (3,3).
            return (Top && cardX == mainCard.X && cardY == mainCard.Y + 1) ||
                   (Bottom && cardX == mainCard.X && cardY == mainCard.Y - 1) ||
                   (Left && cardX == mainCard.X - 1 && cardY == mainCard.Y) ||
                   (Right && cardX == mainCard.X + 1 && cardY == mainCard.Y);
        }
    }
}
