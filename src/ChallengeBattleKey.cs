/*
 * Names a challenge battle; GC keys its cleared difficulty by it.
 */
namespace CC
{
    public enum ChallengeBattleKey
    {
        eBreakIllusion,
        eCareMawang,
        eChoiceAB,
        eMetronome,
        eUnknownFate
    }
}
