/*
 * Kinds of item; eNone is the first member, so an unset field of this type reads eNone.
 */
namespace CC
{
    public enum ItemType
    {
        eNone,
        eBattleReward,
        eBook,
        eEgg,
        eEquipment,
        eGold,
        eHero,
        eMW,
        ePlayerMonster,
        eRareRelics,
        eRelic,
        eRelicOne,
        eRoom,
        eSoul,
        eStoreItem,
        eUID,
        eUnit
    }
}
