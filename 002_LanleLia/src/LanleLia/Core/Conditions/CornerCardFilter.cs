/*
 * Passes only the table's four corner cells, and each corner has its own flag that switches it on
 * or off.
 */
using LanleLia.Core.Conditions;
using JetBrains.Annotations;
using UnityEngine;

namespace LanleLia.Core.Conditions
{
    [CreateAssetMenu(menuName = "LanleLia.Core/Filters/CornerCardFilter")]
    internal class CornerCardFilter : CardFilter
    {
        public bool TopLeft = true;
        public bool TopRight = true;
        public bool BottomLeft = true;
        public bool BottomRight = true;

        public override bool Passes(Card card, int cardX, int cardY, Card mainCard, Table table)
        {
            // Coordinates are zero-based, with Y=0 in the top corners. On a 4x3 table the corners
            // are (0,0), (3,0), (0,2) and (3,2).
            return (TopLeft && cardX == 0 && cardY == 0) ||
                   (TopRight && cardX == table.Width - 1 && cardY == 0) ||
                   (BottomLeft && cardX == 0 && cardY == table.Height - 1) ||
                   (BottomRight && cardX == table.Width - 1 && cardY == table.Height - 1);
        }
    }
}
