/*
 * Names each hero upgrade card and is held in HeroUpgradeCardData.eKey; the card's command, buff
 * and value fields hold what it does.
 */
namespace CC
{
    public enum HeroUpgradeKey
    {
        eHeroImmunePoison,
        eHeroImmuneBurn,
        eHeroImmuneSlow,
        eHeroImmuneFear,
        eHeroShield,
        eHeroEvade,
        eHeroArmorByHP,
        eHeroRegenByHP,
        eHeroRageByDay,
        eHeroThornsByDay,
        eHeroAttack,
        eHeroDefence,
        eMonsterWeak,
        eMonsterSlow,
        eMonsterPoisonByHP,
        eMonsterBurnByHP
    }
}
