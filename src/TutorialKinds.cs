namespace CC
{
    /// <summary>
    /// The tutorials. The battle mode's comes first: a TutorialControl that has shown none yet
    /// (its tutorial was seen in an earlier session) shows this one from its tutorial button, the
    /// tutorial of the page it is placed on.
    /// </summary>
    public enum TutorialKinds
    {
        eBattleMode,
        eActionCard,
        eBattle,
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
