namespace UniversalLib
{
    /// <summary>
    /// A store product that can be bought for real money and restored, e.g. ProductType.GoldPack1.
    /// </summary>
    public enum ProductType
    {
        RemoveAds,
        GoldPack1,
        GoldPack2,
        GoldPack3,
        GoldPack4,
        GoldPack5,
        SilverPack1,
        SilverPack2,
        SilverPack3,
        SilverPack4,
        SilverPack5,
        LivePack4,
        SkillSlot4,
        SkillSlot5,
        SkillEarthQuake,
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
    }
}
