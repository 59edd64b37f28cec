/*
 * Holds a player's saved state: consumable amounts, level progress, restored products, opened and
 * selected skills, shop customization, arena statistics, and some timestamps and flags. Every
 * amount property reads and writes one list of type-amount pairs through GetConsumable and
 * SetConsumable, optionally XOR-masked with an in-memory key. The dictionary and set are not
 * serialized directly. OnSerializing copies them into list fields before saving, and
 * OnDeserialized rebuilds them afterwards. Both calls also reduce SelectedSkills to one entry per
 * character.
 */
namespace UniversalLib
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Xml.Serialization;

    using MoreLinq;

    using UniversalLib;

    using Random = System.Random;

    [Serializable]
    public class PlayerProgressBase
    {
        #region Static Fields

        public static readonly TimeSpan NewDayLocalTime = TimeSpan.FromHours(20);

        #endregion

        #region Public Properties

        public int ExtraAmulets
        {
            get
            {
                return this.GetConsumable(ConsumableType.Amulet);
            }
            set
            {
                this.SetConsumable(ConsumableType.Amulet, value);
            }
        }

        public int LivesCount
        {
            get
            {
                return this.GetConsumable(ConsumableType.Live);
            }
            set
            {
                this.SetConsumable(ConsumableType.Live, value);
            }
        }

        public int StaminaAmount
        {
            get
            {
                return this.GetConsumable(ConsumableType.Stamina);
            }
            set
            {
                this.SetConsumable(ConsumableType.Stamina, value);
            }
        }

        public int GoldAmount
        {
            get
            {
                return this.GetConsumable(ConsumableType.Gold);
            }
            set
            {
                this.SetConsumable(ConsumableType.Gold, value);
            }
        }

        public int SilverAmount
        {
            get
            {
                return this.GetConsumable(ConsumableType.Silver);
            }
            set
            {
                this.SetConsumable(ConsumableType.Silver, value);
            }
        }

        public int GloryAmount
        {
            get
            {
                return this.GetConsumable(ConsumableType.Glory);
            }
            set
            {
                this.SetConsumable(ConsumableType.Glory, value);
            }
        }

        public int ExtraStaminaAmount
        {
            get
            {
                return this.GetConsumable(ConsumableType.ExtraStamina);
            }
            set
            {
                this.SetConsumable(ConsumableType.ExtraStamina, value);
            }
        }

        public int SkillSlots
        {
            get
            {
                // Three base slots plus bought ones: with ExternalSkillSlots at 2 this gives 5,
                // equal to MaxSkills.
                return this.ExternalSkillSlots + MinSkillSlots;
            }
        }

        public int Score
        {
            get
            {
                // Sums Score over every entry in Progress, so an empty dictionary gives 0.
                return this.Progress.Sum(kv => kv.Value.Score);
            }
        }

        /// <summary>
        /// Returns the live list for the current character, not a copy, so callers edit stored
        /// state directly. Even a read stamps LastModificationTime, which decides which entry
        /// survives FixSelectedSkills. A missing entry is created on first access.
        /// </summary>
        public List<string> SelectedSkillsModifiable
        {
            get
            {
                IngameCurrencyPurchase currentCharacter = CustomizeationShopItems.CurrentChatacter;
                foreach (SelectedSkill selectedSkill in this.SelectedSkills)
                {
                    if (selectedSkill.Character == currentCharacter)
                    {
                        selectedSkill.LastModificationTime = DateTime.UtcNow;
                        return selectedSkill.SelectedSkills;
                    }
                }

                List<string> skillsList = new List<string>();
                this.SelectedSkills.Add(new SelectedSkill
                    {
                        Character = currentCharacter,
                        LastModificationTime = DateTime.UtcNow, 
                        SelectedSkills = skillsList
                    });
                return skillsList;
            }

            // Replaces the list for the current character, or adds an entry for that character,
            // and stamps the time either way.
            set
            {
                IngameCurrencyPurchase currentCharacter = CustomizeationShopItems.CurrentChatacter;
                foreach (SelectedSkill selectedSkill in this.SelectedSkills)
                {
                    if (selectedSkill.Character == currentCharacter)
                    {
                        selectedSkill.SelectedSkills = value;
                        selectedSkill.LastModificationTime = DateTime.UtcNow;
                        return;
                    }
                }

                this.SelectedSkills.Add(new SelectedSkill
                    {
                        Character = currentCharacter,
                        LastModificationTime = DateTime.UtcNow,
                        SelectedSkills = value
                    });
            }
        }

        #endregion

        #region Fields

        public bool InfinityLives;

        public DateTime LastLiveUpdateTime;

        public DateTime LastStaminaUpdateTime;

        public int ExternalSkillSlots;

        public DateTime LastFacebookInviteTime;

        public List<string> InvitedFacebookFriendsIds = new List<string>();

        /// <summary>
        /// List form of Progress, filled by OnSerializing and read by OnDeserialized.
        /// </summary>
        public List<KeyValuePair<string, LevelProgressData>> ProgressKeyValuePairs;

        /// <summary>
        /// Excluded from serialization; RestoredProductsList carries its contents.
        /// </summary>
        [XmlIgnore]
        [NonSerialized]
        public HashSet<ProductType> RestoredProducts = new HashSet<ProductType>();

        /// <summary>
        /// Excluded from serialization; ProgressKeyValuePairs carries its contents, and Score reads
        /// it.
        /// </summary>
        [XmlIgnore]
        [NonSerialized]
        public Dictionary<string, LevelProgressData> Progress = new Dictionary<string, LevelProgressData>();

        /// <summary>
        /// Stored amounts can only be read back together with this key and IsConsumablesEncrypted,
        /// which is why CopyFrom copies all three.
        /// </summary>
        [NonSerialized]
        public int EncryptionKey;

        [NonSerialized]
        public bool IsConsumablesEncrypted = false;

        public List<ProductType> RestoredProductsList;

        public List<string> OpenedSkills = new List<string>();

        public int[] BoosterUsagesCount = new int[0];

        public bool GameRated;

        public const int GameRateGold = 25;

        public const int MinSkillSlots = 3;

        public const int MaxSkills = 5;

        public CustomizationShopItems CustomizeationShopItems = new CustomizationShopItems();

        public List<KeyValuePair<ArenaStats, int>> ArenaStatistics = new List<KeyValuePair<ArenaStats, int>>();

        /// <summary>
        /// Lookups use the first pair that matches, and SetConsumable adds a pair only when the
        /// type is missing, so each type keeps a single pair.
        /// </summary>
        public List<KeyValuePair<ConsumableType, int>> ConsumablesAmountKeyValuePairs = new List<KeyValuePair<ConsumableType, int>>();

        /// <summary>
        /// Several entries can build up for one character; FixSelectedSkills keeps only the latest.
        /// </summary>
        public List<SelectedSkill> SelectedSkills = new List<SelectedSkill>();

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Must run before the object is serialized, since the dictionary and set are excluded and
        /// only these lists are written.
        /// </summary>
        public void OnSerializing()
        {
            ProgressKeyValuePairs = Progress.ToList();
            RestoredProductsList = RestoredProducts.ToList();

            this.CustomizeationShopItems.OnSerializing();

            FixSelectedSkills();
        }

        /// <summary>
        /// Must run after deserialization. A null list leaves the matching field unchanged, and
        /// ToDictionary throws if two pairs share a key.
        /// </summary>
        public void OnDeserialized()
        {
            if (ProgressKeyValuePairs != null)
            Progress = ProgressKeyValuePairs.ToDictionary(kv => kv.Key, kv => kv.Value);
            if (RestoredProductsList != null)
                RestoredProducts = new HashSet<ProductType>(RestoredProductsList);

            this.CustomizeationShopItems.OnDeserialized();

            FixSelectedSkills();
        }

        public void FixSelectedSkills()
        {
            if (SelectedSkills != null)
            {
                // Groups entries by character and keeps the one with the latest
                // LastModificationTime. Two entries for one character stamped 10:00 and 11:00
                // reduce to the 11:00 one.
                SelectedSkills =
                    this.SelectedSkills.GroupBy(s => s.Character).Select(g => g.MaxBy(s => s.LastModificationTime)).ToList();

                // Also drops repeated skill names within each kept list.
                foreach (SelectedSkill selectedSkill in SelectedSkills)
                    selectedSkill.SelectedSkills = selectedSkill.SelectedSkills.Distinct().ToList();
            }
        }
        
        public int GetConsumable(ConsumableType type)
        {
            int idx = this.ConsumablesAmountKeyValuePairs.FindIndex(kv => kv.Key == type);

            // A missing type reads as 0 in both modes: when masked, the default is the key itself,
            // and key XOR key is 0. With key 5, a stored 6 reads as 6 ^ 5 = 3.
            var encrypedValue = idx == -1 ?
                (this.IsConsumablesEncrypted ? this.EncryptionKey : 0)
                    : this.ConsumablesAmountKeyValuePairs[idx].Value;

            return this.IsConsumablesEncrypted ? encrypedValue ^ this.EncryptionKey : encrypedValue;
        }

        public void SetConsumable(ConsumableType type, int count)
        {
            int idx = this.ConsumablesAmountKeyValuePairs.FindIndex(kv => kv.Key == type);
            // A missing type is first added holding a masked zero, then overwritten at the same
            // index with the new amount, masked if encryption is on.
            if (idx == -1)
            {
                idx = this.ConsumablesAmountKeyValuePairs.Count;
                this.ConsumablesAmountKeyValuePairs.Add(new KeyValuePair<ConsumableType, int>(type, this.IsConsumablesEncrypted ? this.EncryptionKey : 0));
            }

            this.ConsumablesAmountKeyValuePairs[idx] = new KeyValuePair<ConsumableType, int>(type, this.IsConsumablesEncrypted ? count ^ this.EncryptionKey : count);
        }

        public void AddConsumable(ConsumableType type, int added)
        {
            // No bounds are applied: a negative value can push the amount below zero, and int
            // overflow wraps in the default unchecked context. For example, 100 gold plus 25
            // stores 125.
            this.SetConsumable(type, this.GetConsumable(type) + added);
        }

        public void TryEncryptConsumables()
        {
            // Acts only once until TryDecryptConsumables clears the flag, so a second call keeps
            // the current key and values.
            if (!this.IsConsumablesEncrypted)
            {
                this.IsConsumablesEncrypted = true;

                // Random.Next returns a non-negative int. A result of 0 leaves the stored values
                // unchanged while the flag is still set.
                EncryptionKey = new Random().Next();
                if (ConsumablesAmountKeyValuePairs != null)
                    ConsumablesAmountKeyValuePairs =
                        ConsumablesAmountKeyValuePairs.Select(
                            kv => new KeyValuePair<ConsumableType, int>(kv.Key, kv.Value ^ this.EncryptionKey)).ToList();
            }
        }

        public void TryDecryptConsumables()
        {
            if (this.IsConsumablesEncrypted)
            {
                // XOR with the same key restores the plain amounts, and the key is reset to 0
                // afterwards.
                if (ConsumablesAmountKeyValuePairs != null)
                    ConsumablesAmountKeyValuePairs =
                        ConsumablesAmountKeyValuePairs.Select(
                            kv => new KeyValuePair<ConsumableType, int>(kv.Key, kv.Value ^ this.EncryptionKey)).ToList();

                this.IsConsumablesEncrypted = false;
                EncryptionKey = 0;
            }
        }

        /// <summary>
        /// Assigns references, so the lists, dictionary, set and customization items are shared
        /// with src afterwards rather than copied. SelectedSkills, ProgressKeyValuePairs and
        /// RestoredProductsList are not assigned here.
        /// </summary>
        public virtual void CopyFrom(PlayerProgressBase src)
        {
            InfinityLives = src.InfinityLives;
            LastLiveUpdateTime = src.LastLiveUpdateTime;
            LastStaminaUpdateTime = src.LastStaminaUpdateTime;
            ExternalSkillSlots = src.ExternalSkillSlots;
            GameRated = src.GameRated;
            LastFacebookInviteTime = src.LastFacebookInviteTime;
            InvitedFacebookFriendsIds = src.InvitedFacebookFriendsIds;
            RestoredProducts = src.RestoredProducts;
            OpenedSkills = src.OpenedSkills;
            BoosterUsagesCount = src.BoosterUsagesCount;
            CustomizeationShopItems = src.CustomizeationShopItems;
            ArenaStatistics = src.ArenaStatistics;
            ConsumablesAmountKeyValuePairs = src.ConsumablesAmountKeyValuePairs;
            Progress = src.Progress;
            IsConsumablesEncrypted = src.IsConsumablesEncrypted;
            EncryptionKey = src.EncryptionKey;
        }

        /// <summary>
        /// Calling this at the cap changes nothing: from 2 the value stays 2, because MaxSkills
        /// minus MinSkillSlots is 2.
        /// </summary>
        public void AddExternalSkillSlot()
        {
            // Caps bought slots so that SkillSlots, the three base slots plus these, reaches
            // MaxSkills at most.
            ExternalSkillSlots = Math.Min(ExternalSkillSlots + 1, MaxSkills - MinSkillSlots);
        }

        #endregion
    }
}
