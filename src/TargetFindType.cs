/*
 * Lists the fourteen target choices for SkillData.eTarget; eNone is first, so an unset field holds
 * it.
 */
namespace CC
{
    public enum TargetFindType
    {
        eNone,
        eAllAllies,
        eAllEnemies,
        eAllHero,
        eAllMonster,
        eAlly,
        eAttacker,
        eBattleHero,
        eEnemy,
        eLastDeal,
        eMawang,
        eNearAllies,
        eNearEnemies,
        eSelf
    }
}
