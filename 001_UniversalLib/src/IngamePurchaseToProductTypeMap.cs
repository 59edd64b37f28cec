/*
 * Translates in-game purchases into ProductType values through one static dictionary, built when
 * the class is first used and shared by the whole process.
 */
namespace UniversalLib
{
    using System.Collections.Generic;

    public static class IngamePurchaseToProductTypeMap
    {
        /// <summary>
        /// Holds 26 entries: RemoveAds, gold and silver packs 1 to 5, GoldMedal, both skill slots
        /// and twelve skills. Boosters, HealthPack, StaminaPack, MedalPack1, Silver1 and the
        /// Resurrection purchases have no entry, so the indexer throws KeyNotFoundException for
        /// them and TryGetValue returns false. Every product name matches its key except GoldMedal,
        /// which maps to ProductType.LivePack4.
        /// </summary>
        public static Dictionary<IngameCurrencyPurchase, ProductType> Map = new Dictionary<IngameCurrencyPurchase, ProductType>()
            {
                {IngameCurrencyPurchase.RemoveAds,               ProductType.RemoveAds},
                {IngameCurrencyPurchase.GoldPack1,               ProductType.GoldPack1},
                {IngameCurrencyPurchase.GoldPack2,               ProductType.GoldPack2},
                {IngameCurrencyPurchase.GoldPack3,               ProductType.GoldPack3},
                {IngameCurrencyPurchase.GoldPack4,               ProductType.GoldPack4},
                {IngameCurrencyPurchase.GoldPack5,               ProductType.GoldPack5},
                {IngameCurrencyPurchase.SilverPack1,             ProductType.SilverPack1},
                {IngameCurrencyPurchase.SilverPack2,             ProductType.SilverPack2},
                {IngameCurrencyPurchase.SilverPack3,             ProductType.SilverPack3},
                {IngameCurrencyPurchase.SilverPack4,             ProductType.SilverPack4},
                {IngameCurrencyPurchase.SilverPack5,             ProductType.SilverPack5},
                {IngameCurrencyPurchase.GoldMedal,               ProductType.LivePack4},
                {IngameCurrencyPurchase.SkillSlot4,              ProductType.SkillSlot4},
                {IngameCurrencyPurchase.SkillSlot5,              ProductType.SkillSlot5},
                {IngameCurrencyPurchase.SkillFrostRay,           ProductType.SkillFrostRay},
                {IngameCurrencyPurchase.SkillHeavenlySword,      ProductType.SkillHeavenlySword},
                {IngameCurrencyPurchase.SkillInternalReserves,   ProductType.SkillInternalReserves},
                {IngameCurrencyPurchase.SkillKiStrikes,          ProductType.SkillKiStrikes},
                {IngameCurrencyPurchase.SkillLesserDeflection,   ProductType.SkillLesserDeflection},
                {IngameCurrencyPurchase.SkillRangedMastery,      ProductType.SkillRangedMastery},
                {IngameCurrencyPurchase.SkillWeakness,           ProductType.SkillWeakness},
                {IngameCurrencyPurchase.SkillWeaponMastery,      ProductType.SkillWeaponMastery},
                {IngameCurrencyPurchase.SkillWingsOfThePhoenix,  ProductType.SkillWingsOfThePhoenix},
                {IngameCurrencyPurchase.SkillWinterChill,        ProductType.SkillWinterChill},
                {IngameCurrencyPurchase.SkillTornado,            ProductType.SkillTornado},
                {IngameCurrencyPurchase.SkillEarthQuake,         ProductType.SkillEarthQuake},
            };
    }
}
