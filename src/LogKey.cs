/*
 * Keys of the run's statistics, counted in PlayerData.dictLog through AddLog, GetLog and SetLog.
 */
namespace CC
{
    public enum LogKey
    {
        eBatchMonsterCnt,
        eBuildTrapCnt,
        eMaxHeroDebuff,
        eMonNoBatchDays,
        eMonNoDieAlive,
        eMonsterRage,
        eNoMWRoomEnter,
        eOneAtkDamage,
        eSpecialModiMonOneGame,
        eSpecialModiRoomOneGame
    }
}
