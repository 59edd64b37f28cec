/*
 * A consumable type and count. Unlike Price, the int constructor takes the type number first, and
 * the typed constructor defaults count to 1.
 */
namespace UniversalLib
{
    using System;

    [Serializable]
    public class Product
    {
        public ConsumableType Type;

        public int Value;

        public Product()
        {
        }

        public Product(int type, int count)
            : this((ConsumableType)type, count)
        {
        }

        public Product(ConsumableType type, int count = 1)
        {
            this.Value = count;
            this.Type = type;
        }
    }
}
