/*
 * Ten keys under the name RandomKey; as C# enum defaults, their values run 0 to 9 in declaration
 * order.
 */
namespace CC
{
    public enum RandomKey
    {
        eActionStoreBuildPack,
        eActionStoreEgg,
        eBattleReward,
        eBattleRewardRelicOne,
        eChangeSkill,
        eDecadence,
        eHeroUpgrade,
        eMonComposeSkill,
        eMonSpecialModiSkill,
        eTreasure
    }
}
