/*
 * eNone is first, so an unset field holds it; the nineteen tasks after it are alphabetical, so
 * inserting one shifts later values.
 */
namespace CC
{
    public enum TaskKey
    {
        eNone,
        eAstrologer,
        eBossBattle,
        eConsciousness,
        eDarkDealer,
        eDealer,
        eDecadence,
        eDungeon,
        eEvent,
        eGeneralBattle,
        eHeroUpgrade,
        eMonUpgrade,
        eReadBook,
        eRest,
        eRoomExchange,
        eRoomUpgrade,
        eSacrifice,
        eSpecialBattle,
        eTorture,
        eTreasure
    }
}
