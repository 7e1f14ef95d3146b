/*
 * Kinds of unit; eHero, the first value, is zero and the default.
 */
namespace CC
{
    public enum UnitType
    {
        eHero,
        eHeroFallen,
        eHeroGeneral,
        eHeroSpecial,
        eMonGirl,
        eMonster
    }
}
