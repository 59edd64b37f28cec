/*
 * Serializable set of float chances and integer maximum counts, one per drop kind, with defaults
 * such as 0.25 for single silver.
 */
using System;

namespace UniversalLib
{
    [Serializable]
    public class DropSettings
    {
        public float SingleSilverChance = 0.25f;
        public float DoubleSilverChance = 0.05f;
        public float SingleGoldChance = 0.025f;
        public float DoubleGoldChance = 0.005f;
        public float BoosterChance = 0.001f;
        public float StaminaChance = 0.001f;
        public int MaxBoosterDropCount = 3;
        public int MaxStaminaDropCount = 1;
    }
}
