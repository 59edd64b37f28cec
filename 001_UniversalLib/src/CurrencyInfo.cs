/*
 * Value type pairing an amount with a currency kind, with arithmetic that keeps the kind. Adding
 * or subtracting amounts of different kinds throws ArgumentException, while scaling by a float
 * works on any kind.
 */
using System;

namespace UniversalLib
{
    [Serializable]
    [PlatformSpecific]
    public struct CurrencyInfo
    {
        public enum Currency { Silver, DoubleSilver, Gold, Booster, Amulet, Stamina }

        public string GUID;
        public float Value;
        public Currency Type;

        public CurrencyInfo(float value, Currency type)
        {
            Value = value;
            Type = type;
            // Every operator builds its result through this constructor, so results always carry a
            // null GUID.
            GUID = null;
        }

        public static CurrencyInfo operator +(CurrencyInfo c1, CurrencyInfo c2)
        {
            ThrowIfTypesNotMatch(c1, c2);
            return new CurrencyInfo(c1.Value + c2.Value, c1.Type);
        }

        public static CurrencyInfo operator -(CurrencyInfo c1, CurrencyInfo c2)
        {
            ThrowIfTypesNotMatch(c1, c2);
            return new CurrencyInfo(c1.Value - c2.Value, c1.Type);
        }

        public static CurrencyInfo operator *(float c1, CurrencyInfo c2)
        {
            return new CurrencyInfo(c1 *c2.Value, c2.Type);
        }

        public static CurrencyInfo operator *(CurrencyInfo c1, float c2)
        {
            return new CurrencyInfo(c2 * c1.Value, c1.Type);
        }

        private static void ThrowIfTypesNotMatch(CurrencyInfo c1, CurrencyInfo c2)
        {
            // For example, Gold plus Silver throws with the message "Gold not equals to Silver".
            if (c1.Type != c2.Type)
                throw new ArgumentException(c1.Type + " not equals to " + c2.Type);
        }
    }
}
