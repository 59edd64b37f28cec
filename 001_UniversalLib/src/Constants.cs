/*
 * Defines the shared numeric vocabulary for player progress, shop purchases and messages: enums
 * for arena statistics, boosters, consumables, purchases, item kinds and leaderboards, pack size
 * constants, and a serializer contract. Booster values 3 to 9 are the same in ConsumableType,
 * Boosters, IngameCurrencyPurchase and ItemType. ItemType also repeats ConsumableType's numbers
 * for stamina and most currencies, so a matching member can be cast from one enum to another.
 * Other files use ConsumableType as the key for stored amounts, prices and products.
 */
namespace UniversalLib
{
    using System;

    /// <summary>
    /// Members take the implicit values 0 to 8 in declaration order, so inserting one in the middle
    /// renumbers every later member. PlayerProgressBase uses these as the keys of ArenaStatistics.
    /// </summary>
    public enum ArenaStats
    {
        Time, 

        MaxMultiplier, 

        Kills, 

        WeaponKills, 

        CriticalKills, 

        SubbossKills, 

        PropDestroyed, 

        SkillsUsed, 

        CombosUsed
    }

    /// <summary>
    /// Every value is explicit and equals the ConsumableType member of the same name, which is why
    /// HealthBooster can sit last while being 3.
    /// </summary>
    public enum Boosters
    {
        ScoreBooster = 4, 

        GetRichBooster = 5, 

        PainkillerBooster = 6, 

        DeathStrikeBooster = 7, 

        ResurrectionBooster = 8, 

        AdrenalineBooster = 9, 

        HealthBooster = 3
    }

    [Serializable]
    public enum ConsumableType
    {
        /// <summary>
        /// Invalid is 0, so a default or unset ConsumableType field reads as Invalid.
        /// </summary>
        Invalid = 0, 
        Live = 1, 

        Stamina = 2, 

        HealthBooster = 3, 

        ScoreBooster = 4, 

        GetRichBooster = 5, 

        PainkillerBooster = 6, 

        DeathStrikeBooster = 7, 

        ResurrectionBooster = 8, 

        AdrenalineBooster = 9, 

        Silver = 10, 

        Gold = 11, 

        Glory = 12, 

        ExtraStamina = 13, 

        Real = 14, 

        Amulet = 15, 

        Star = 16,
    }

    /// <summary>
    /// These are compile-time constants, so code that uses them gets the value built into it.
    /// </summary>
    public static class ConsumablesPackConfig
    {
        public const int GoldPack1 = 100;

        public const int SilverPack1 = 10000;

        public const int StaminaPack1 = 10;
    }

    /// <summary>
    /// Declares two independent round trips for a type T, one through strings and one through byte
    /// arrays. The interface does not say which format either one uses.
    /// </summary>
    public interface ISerializer
    {
        T DeserializeText<T>(string text);

        string SerializeText<T>(T obj);

        T DeserializeBytes<T>(byte[] data);

        byte[] SerializeToBytes<T>(T obj);
    }

    /// <summary>
    /// Puts purchases of several kinds in one number space: boosters reuse ConsumableType numbers 3
    /// to 9, and shop items and packs start at 200.
    /// </summary>
    public enum IngameCurrencyPurchase
    {
        Invalid = 0, 
        HealthBooster = 3, 

        ScoreBooster = 4, 

        GetRichBooster = 5, 

        PainkillerBooster = 6, 

        DeathStrikeBooster = 7, 

        ResurrectionBooster = 8, 

        AdrenalineBooster = 9, 

        Facebook = 200, 

        SilverHat = 201, 

        GoldHat = 202, 

        GirlCharacter = 203, 

        GirlAccessoryAngelWings = 204, 

        GirlAccessoryBuddhaStatue = 205, 

        GirlAccessoryChineseSword = 206, 

        GirlAccessoryDemonShield = 207, 

        GirlAccessoryDragonWings = 208, 

        GirlAccessoryDualKatanas = 209, 

        GirlAccessoryFan = 210, 

        GirlAccessoryGiantScroll = 211, 

        GirlAccessoryMagicCrystal = 212, 

        GirlAccessoryNinjaRacoon = 213, 

        GirlAccessoryQuilver = 214, 

        GirlAccessoryShuriken = 215, 

        GirlCostumeAmazon = 216, 

        GirlCostumeBride = 217, 

        GirlCostumeEnforcer = 218, 

        GirlCostumeKunoichi = 219, 

        GirlCostumeShrineMaiden = 220, 

        GirlCostumeTraditional = 221, 

        GirlCostumeWarrior = 222, 

        GirlHatAssassinsHood = 223, 

        GirlHatBandana = 224, 

        GirlHatBlackSunglasses = 225, 

        GirlHatDiamondCrown = 226, 

        GirlHatFlamingSkull = 227, 

        GirlHatGoldenDiadem = 228, 

        GirlHatHighHair = 229, 

        GirlHatKunoichiMask = 230, 

        GirlHatPeasantHat = 231, 

        GirlHatSpectacles = 232, 

        GirlHatVikingHelmet = 233, 

        GirlHatWarriorHelmet = 234, 

        MonkAccessoryAngelWings = 235, 

        MonkAccessoryBackpack = 236, 

        MonkAccessoryChineseSword = 237, 

        MonkAccessoryDragonWings = 238, 

        MonkAccessoryDualKatanas = 239, 

        MonkAccessoryFlag = 240, 

        MonkAccessoryFoodBasket = 241, 

        MonkAccessoryGiantScroll = 242, 

        MonkAccessoryQuilver = 243, 

        MonkAccessorySuspiciousBrew = 244, 

        MonkAccessoryToolbox = 245, 

        MonkAccessoryTotem = 246, 

        MonkCostumeBlackBelt = 247, 

        MonkCostumeBusinessSuit = 248, 

        MonkCostumeFurious = 249, 

        MonkCostumeGeneral = 250, 

        MonkCostumePanda = 251, 

        MonkCostumeRavaged = 252, 

        MonkCostumeTraditional = 253, 

        MonkHatBandana = 254, 

        MonkHatBlackSunglasses = 255, 

        MonkHatDemonMask = 256, 

        MonkHatFlamingSkull = 257, 

        MonkHatGeneralHelmet = 258, 

        MonkHatGrinder = 259, 

        MonkHatPandaHead = 260, 

        MonkHatPeasantHat = 261, 

        MonkHatRedCap = 262, 

        MonkHatSpectacles = 263, 

        MonkHatTraditionalHat = 264, 

        MonkHatVikingHelmet = 265, 

        MonkCharacter = 266, 

        Kuno = 267, 

        Monk = 268, 

        Girl = 269, 

        MonkHatPumpkinHead = 270, 

        SkillTreeOfLife = 271, 

        SkillRipper = 272, 

        SkillHiddenPerfection = 273, 

        SkillPathOfCrushingStream = 274, 

        SkillPathOfEmptyHand = 275, 

        SkillPathOfHumility = 276, 

        SkillRageBlast = 277, 

        SkillHellfire = 278, 

        /// <summary>
        /// Each pack group numbers itself from its first member: gold is 283 to 287, health 288 to
        /// 292, silver 293 to 297 and stamina 298 to 302, which leaves 303 for GirlHatWitchHat.
        /// </summary>
        GoldPack1 = 283, 
        GoldPack2, 
        GoldPack3, 
        GoldPack4, 
        GoldPack5, 

        HealthPack1 = 288, 
        HealthPack2, 
        HealthPack3, 
        HealthPack4, 
        HealthPack5, 

        SilverPack1 = 293, 
        SilverPack2, 
        SilverPack3, 
        SilverPack4, 
        SilverPack5, 

        StaminaPack1 = 298, 
        StaminaPack2, 
        StaminaPack3, 
        StaminaPack4, 
        StaminaPack5, 

        GirlHatWitchHat = 303,
        GirlCostumeWitch,
        MonkCostumeZombie,
        MonkPumpkinHead,
        MonkAccessoryNinjaVoodooDoll,
        GirlAccessoryNinjaVoodooDoll,

        // ingame currency-based purchases
        MedalPack1 = 401, 
        /// <summary>
        /// Everything after MedalPack1 is numbered implicitly, from Silver1 at 402 through
        /// GoldMedal at 423, so adding or reordering a member here changes the numbers of all that
        /// follow.
        /// </summary>
        Silver1, 
        Resurrection1, 
        Resurrection2, 
        Resurrection3, 
        Resurrection4, 
        Resurrection5,
        SkillSlot4,
        SkillSlot5,
        RemoveAds,
        SkillFrostRay,
        SkillHeavenlySword,
        SkillInternalReserves,
        SkillKiStrikes,
        SkillLesserDeflection,
        SkillRangedMastery,
        SkillWeakness,
        SkillWeaponMastery,
        SkillWingsOfThePhoenix,
        SkillWinterChill,
        SkillTornado,
        SkillEarthQuake,
        GoldMedal,
    }

    /// <summary>
    /// Every value is explicit, so declaration order does not matter. Health takes 1, the number
    /// ConsumableType gives Live, and equipment, skills and ad removal start at 100.
    /// </summary>
    public enum ItemType
    {
        Other = 0, 

        Health = 1,

        Gold = 11, 

        Silver = 10, 

        Stamina = 2, 

        Real = 14, 

        AdrenalineBooster = 9, 

        DeathStrikeBooster = 7, 

        GetRichBooster = 5, 

        HealthBooster = 3, 

        PainkillerBooster = 6, 

        ResurrectionBooster = 8, 

        ScoreBooster = 4, 

        Amulet = 15, 

        ExtraStamina = 13,

        Star = 16,

        Character = 100, 

        Hat = 101, 

        Shirt = 102, 

        Accessory = 103, 

        Pet = 104, 

        Stance = 105, 

        Skill = 106,

        RemoveAds = 107,
    }

    /// <summary>
    /// Backed by a byte, so values must stay within 0 to 255. AllTime and Daily are 0 and 1, and
    /// FriendAllTime jumps to 10.
    /// </summary>
    public enum LeaderboardType : byte
    {
        AllTime, 

        Daily, 

        FriendAllTime = 10
    }
}
