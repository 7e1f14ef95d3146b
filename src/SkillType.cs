/*
 * Lists the seven values a SkillData.eType can hold.
 */
namespace CC
{
    public enum SkillType
    {
        eAttack,
        eDamaged,
        eDead,
        eDeal,
        eDungeonVisit,
        eImmune,
        eLive
    }
}
