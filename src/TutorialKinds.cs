namespace CC
{
    public enum TutorialKinds
    {
        eActionCard,
        eBattle,
        eBattleMode,
        eBattleReward,
        eDungeon,
        eDungeonSet,
        eMonsterSet,
        eMonsterSpeicalModi,
        eMonsterSpeicalModiList,
        eRoomSpecialModi,
        eRoomSpecialModiList
    }
}
