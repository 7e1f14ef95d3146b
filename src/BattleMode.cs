/*
 * Kind of battle a run plays; GC.isPlayingChallenge checks for eChallenge.
 */
namespace CC
{
    public enum BattleMode
    {
        eNone,
        eChallenge,
        eNormal
    }
}
