/*
 * Amount and consumable type of a cost. The int constructor takes the amount first and the type
 * number second.
 */
namespace UniversalLib
{
    using System;

    [Serializable]
    public class Price
    {
        public ConsumableType Type;

        public int Value;

        public Price()
        {
        }

        public Price(int price, int type)
            : this(price, (ConsumableType)type)
        {
        }

        public Price(int price, ConsumableType type)
        {
            this.Value = price;
            this.Type = type;
        }
    }
}
