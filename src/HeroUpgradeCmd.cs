/*
 * The kind of effect a hero upgrade card applies, held in HeroUpgradeCardData.eCmd.
 */
namespace CC
{
    public enum HeroUpgradeCmd
    {
        eUpgHeroBuffByDay,
        eUpgHeroBuffByHP,
        eUpgHeroGiveBuff,
        eUpgHeroImmune,
        eUpgHeroStatus,
        eUpgMonBuffByHP,
        eUpgMonGiveBuff
    }
}
