/*
 * Passes any card other than mainCard. An empty cell with a null card also passes.
 */
using LanleLia.Core.Conditions;
using JetBrains.Annotations;
using UnityEngine;

namespace LanleLia.Core.Conditions
{
    [CreateAssetMenu(menuName = "LanleLia.Core/Filters/OthersCardFilter")]
    internal class OthersCardFilter : CardFilter
    {
        public override bool Passes(Card card, int cardX, int cardY, Card mainCard, Table table)
        {
            return card != mainCard;
        }
    }
}
