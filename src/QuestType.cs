/*
 * Names the kinds of quest; each QuestData holds one of these in eType, beside its description and
 * the goal of each step.
 */
namespace CC
{
    public enum QuestType
    {
        eBuildTrap,
        eHighestDamage,
        eMaxDebuffCount,
        eMonsterBatch,
        eNoBuildFunctionSurvival,
        eNoCultureSurvival,
        eNoDearlerSurvival,
        eNoSpecialModiRoomSurvival,
        eOneMonsterAccRage,
        ePerfectGame,
        eSurvivalLeastGradeMonster2,
        eSurvivalLeastGradeMonster3,
        eSurvivalLeastGradeMonster4,
        eSurvivalLeastGradeMonster5,
        eSurvivalNoEvent,
        eSurvivalNoSpecial,
        eSurvivalNoTrap
    }
}
