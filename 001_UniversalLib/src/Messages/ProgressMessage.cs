/*
 * Serializable records of progress changes: a consumable used at a given time, amounts of
 * consumables gained, a level completion with its earnings, and a purchase paid in game currency
 * that carries its price and product. The outer class has no fields and only groups these types,
 * and each ToString gives a short one-line form.
 */
namespace UniversalLib.Messages
{
    using System;

    [Serializable]
    public class ProgressMessage
    {
        #region Nested Types

        [Serializable]
        public class UsedConsumable
        {
            #region Fields

            public DateTime UseTimeUtc;

            public ConsumableType Type;

            public string Guid;

            #endregion

            #region Public Methods and Operators

            public override string ToString()
            {
                // Shows only the first eight characters of Guid, so a non-null Guid needs at least
                // eight characters or Substring throws. A null Guid prints as null.
                return string.Format("{{ {0}; Time {1}; ID {2} }}", this.Type, this.UseTimeUtc, (this.Guid?.Substring(0, 8) ?? "null"));
            }

            #endregion
        }

        [Serializable]
        public class ConsumableData
        {
            #region Fields

            public ConsumableType Type;

            public int AddedAmount;

            #endregion

            #region Public Methods and Operators

            public override string ToString()
            {
                return string.Format("{{ {0} {1} }}", this.AddedAmount, this.Type);
            }

            #endregion
        }

        [Serializable]
        public class LevelCompleteData
        {
            #region Fields

            public DateTime CompleteTimeUtc;

            public ConsumableData[] ConsumablesEarned;

            #endregion

            #region Public Methods and Operators

            public override string ToString()
            {
                // ConsumablesEarned is left out of this text, so the output shows only the
                // completion time.
                return string.Format("{{ LevelCompleteData; Time {0} }}", this.CompleteTimeUtc);
            }

            #endregion
        }

        [Serializable]
        public struct NonSyncedPurchase
        {
            #region Fields

            public string Guid;

            public IngameCurrencyPurchase Type;

            public Price Price;

            public Product Product;

            #endregion

            #region Public Methods and Operators

            public override string ToString()
            {
                return string.Format("{{ {0}; ID {1} }}", this.Type, (this.Guid?.Substring(0, 8) ?? "null"));
            }

            #endregion
        }

        #endregion
    }
}
