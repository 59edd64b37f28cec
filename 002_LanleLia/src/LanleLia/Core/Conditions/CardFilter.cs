/*
 * Abstract base for Unity asset filters that judge one table cell at a time, from the card there,
 * its coordinates, the main card and the table.
 */
using LanleLia.Core.Conditions;
using JetBrains.Annotations;
using UnityEngine;

namespace LanleLia.Core.Conditions
{
    public abstract class CardFilter : ScriptableObject
    {
        public enum CardFilterMode
        {
            AllOrEmpty,
            AllNoneEmpty,
            OneOrEmpty,
            OneNotEmpty,
            Ignore
        }

        public CardFilterMode FilterMode;
        /// <summary>
        /// The card may be null, so a subclass can judge empty cells by position alone.
        /// </summary>
        public abstract bool Passes([CanBeNull] Card card, int cardX, int cardY, [NotNull] Card mainCard, [NotNull] Table table);
    }
}
