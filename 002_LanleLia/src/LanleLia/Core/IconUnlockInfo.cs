/*
 * Plain record tying a card icon to its rounds played and a difficulty index.
 */
using UnityEngine;

namespace LanleLia.Core
{
    internal class IconUnlockInfo
    {
        public CardIcon Icon;
        public int RoundsPlayed;
        public int LastOpenedDifficulityIndex;
    }
}
