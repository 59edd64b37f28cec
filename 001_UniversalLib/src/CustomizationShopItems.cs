/*
 * Tracks which items each character has equipped and which character is current. Reads and changes
 * go through the per-character dictionary entry for CurrentChatacter. These dictionaries are
 * XML-ignored, so OnSerializing must copy them into lists of pairs before writing, and
 * OnDeserialized must rebuild them after reading. The flat EquipedItems map takes part only when
 * there is no per-character data.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Linq;

namespace UniversalLib
{
    [System.Serializable]
    public class CustomizationShopItems
    {
        [XmlIgnore]
        public Dictionary<ItemType, IngameCurrencyPurchase> EquipedItems = new Dictionary<ItemType, IngameCurrencyPurchase>();

        /// <summary>
        /// Starts with an empty entry for Monk, the default current character, so GetItem works on
        /// a new instance without a prior SetItem.
        /// </summary>
        [XmlIgnore]
        public Dictionary<IngameCurrencyPurchase, Dictionary<ItemType, IngameCurrencyPurchase>> EquipedCharacterItems = new Dictionary<IngameCurrencyPurchase, Dictionary<ItemType, IngameCurrencyPurchase>> { { IngameCurrencyPurchase.Monk, new Dictionary<ItemType, IngameCurrencyPurchase>() } };
        public IngameCurrencyPurchase CurrentChatacter = IngameCurrencyPurchase.Monk;

        /// <summary>
        /// Serialized form of EquipedCharacterItems, filled by OnSerializing and read back by
        /// OnDeserialized.
        /// </summary>
        public List<KeyValuePair<IngameCurrencyPurchase, List<KeyValuePair<ItemType, IngameCurrencyPurchase>>>> EquipedCharacterItemsKeyValuePairs = 
            new List<KeyValuePair<IngameCurrencyPurchase, List<KeyValuePair<ItemType, IngameCurrencyPurchase>>>>();
        public List<KeyValuePair<ItemType, IngameCurrencyPurchase>> EquipedItemsKeyValuePairs = new List<KeyValuePair<ItemType, IngameCurrencyPurchase>>();
        public List<IngameCurrencyPurchase> PurchasedItems = new List<IngameCurrencyPurchase>();

        /// <summary>
        /// For the Character slot this returns the current character; for other slots, the current
        /// character's item, or null if the slot is empty. It throws KeyNotFoundException if the
        /// current character has no dictionary entry.
        /// </summary>
        public IngameCurrencyPurchase? GetItem(ItemType type)
        {
            if (type == ItemType.Character)
                return CurrentChatacter;
            IngameCurrencyPurchase v;
            if (EquipedCharacterItems[CurrentChatacter].TryGetValue(type, out v))
                return v;
            return null;
        }

        /// <summary>
        /// Choosing a character creates its empty slot map on first use, so later GetItem and
        /// SetItem calls find the key; other slots are stored for the current character only.
        /// </summary>
        public void SetItem(ItemType type, IngameCurrencyPurchase item)
        {
            if (type == ItemType.Character)
            {
                CurrentChatacter = item;
                if (!EquipedCharacterItems.ContainsKey(CurrentChatacter))
                    EquipedCharacterItems[CurrentChatacter] = new Dictionary<ItemType, IngameCurrencyPurchase>();
            }
            else
                EquipedCharacterItems[CurrentChatacter][type] = item;
        }

        /// <summary>
        /// Removing the character goes through SetItem, which selects Monk and creates Monk's map
        /// if absent.
        /// </summary>
        public void RemoveItem(ItemType type)
        {
            if (type == ItemType.Character)
                SetItem(ItemType.Character, IngameCurrencyPurchase.Monk);
            else
                EquipedCharacterItems[CurrentChatacter].Remove(type);
        }

        public void OnSerializing()
        {
            // With per-character data, that data is rewritten to the pair list; otherwise only the
            // flat map is copied, and EquipedCharacterItemsKeyValuePairs keeps whatever it already
            // held.
            if (EquipedCharacterItems.Count != 0)
            {
                EquipedCharacterItemsKeyValuePairs = new List<KeyValuePair<IngameCurrencyPurchase, List<KeyValuePair<ItemType, IngameCurrencyPurchase>>>>();
                foreach (var kv in EquipedCharacterItems)
                {
                    var list = kv.Value.ToList();
                    EquipedCharacterItemsKeyValuePairs.Add(new KeyValuePair<IngameCurrencyPurchase, List<KeyValuePair<ItemType, IngameCurrencyPurchase>>>(kv.Key, list));
                }
            }
            else
                EquipedItemsKeyValuePairs = EquipedItems.ToList();
        }

        public void OnDeserialized()
        {
            // ToDictionary throws ArgumentException if the list holds a duplicate key.
            if (EquipedItemsKeyValuePairs != null)
                EquipedItems = EquipedItemsKeyValuePairs.ToDictionary(kv => kv.Key, kv => kv.Value);

            // Rebuilt from scratch, so the initializer's Monk entry survives only if it was
            // serialized.
            EquipedCharacterItems = new Dictionary<IngameCurrencyPurchase, Dictionary<ItemType, IngameCurrencyPurchase>>();
            // Without per-character pairs, the flat map object itself becomes Monk's entry, so
            // later changes through either reference show in both.
            if (EquipedCharacterItemsKeyValuePairs.Count != 0)
            {
                foreach (var kv in EquipedCharacterItemsKeyValuePairs)
                {
                    var dict = kv.Value.ToDictionary(e => e.Key, e => e.Value);
                    EquipedCharacterItems.Add(kv.Key, dict);
                }
            }
            else
                // replace old version data
                EquipedCharacterItems.Add(IngameCurrencyPurchase.Monk, EquipedItems);
        }
    }
}
