namespace CC
{
    /// <summary>
    /// The tutorials. The battle mode's comes first: TutorialControl never sets its kind, so its
    /// tutorial button shows this one, the tutorial of the page it is placed on.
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
