/*
 * Serializable record of a character's selected skill names and when that selection last changed.
 */
using System;
using System.Collections.Generic;

namespace UniversalLib
{
    [Serializable]
    public class SelectedSkill
    {
        public IngameCurrencyPurchase Character;
        public DateTime LastModificationTime;
        public List<string> SelectedSkills;
    }
}
