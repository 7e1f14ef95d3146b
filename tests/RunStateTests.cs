/*
 * Exercises the run state held by GC directly, without touching pages. It covers relics and books,
 * experience turning into levels, creating, placing and removing monsters and rooms, quest steps,
 * seeded random draws and a save and load round trip. NewRun loads the start scene, replaces the
 * player data and starts a level-1 run, and every test calls it first. Draw takes six values from
 * UnityEngine.Random, so the outputs of two seedings can be compared as arrays.
 */
using System.Collections.Generic;
using System.Linq;
using CC;
using Xunit;

using Random = UnityEngine.Random;

public class RunStateTests
{
    // A player without a save starts a run.
    static void NewRun()
    {
        new Game("0_Start");
        GC.current = new PlayerData();
        GC.StartNewRun(MawangKey.eMWTest, 1);
    }

    static int[] Draw()
    {
        // Six draws from 0 to 99999 each; two seedings count as equal only if all six values
        // match.
        return Enumerable.Range(0, 6).Select(i => Random.Range(0, 100000)).ToArray();
    }

    [Fact]
    public void RelicsAndBooksCountOnlyWhileHeld()
    {
        NewRun();
        RelicKey eDeed = RelicKey.eTransDeed;
        Assert.False(GC.CheckRelic(eDeed));
        Assert.Equal(0f, GC.GetRelicValue01(eDeed));
        // A relic not held is still in the random pool.
        Assert.Contains(eDeed, GC.listRandomRelic);

        GC.AddRelic(eDeed);
        GC.AddRelic(eDeed);                        // held once
        Assert.True(GC.CheckRelic(eDeed));
        Assert.Equal(BData.GetRelic(eDeed).fValue01, GC.GetRelicValue01(eDeed));
        // Once held, the relic leaves the random pool.
        Assert.DoesNotContain(eDeed, GC.listRandomRelic);

        GC.AddRelic(RelicKey.eFlawedAmber);        // repeatable: counts up
        GC.AddRelic(RelicKey.eFlawedAmber);
        Assert.Equal(2, GC.GetRelicCount(RelicKey.eFlawedAmber));
        // Two copies add their values: if fValue01 were 0.05, the total would be 0.1, compared to
        // 4 decimal places.
        Assert.Equal(2 * BData.GetRelic(RelicKey.eFlawedAmber).fValue01, GC.GetRelicValue01(RelicKey.eFlawedAmber), 4);

        GC.InActiveRelic(eDeed);                   // switched off, still in the inventory
        Assert.False(GC.CheckRelic(eDeed));
        Assert.Equal(0f, GC.GetRelicValue01(eDeed));
        Assert.Contains(eDeed, GC.current.dictRelic.Keys);
        // Removing it drops the key from dictRelic altogether.
        GC.RemoveRelic(eDeed);
        Assert.DoesNotContain(eDeed, GC.current.dictRelic.Keys);

        // A book counts once read through; the relic eReduceReadCount takes one read off.
        BookKey eBook = BookKey.eArtOfWar;
        Assert.False(GC.isBookRead(eBook));
        Assert.Contains(eBook, GC.listRandomBook);
        // Adding the book takes it out of the random pool at once, before it is read.
        GC.AddBook(eBook, 0);
        Assert.DoesNotContain(eBook, GC.listRandomBook);
        // Reads nReadCnt - 1 times. For nReadCnt 3 that is two reads, which leaves the book
        // unread, and the third read completes it.
        for (int i = 1; i < BData.GetBook(eBook).nReadCnt; i++)
            GC.ReadBook(eBook, true);
        Assert.False(GC.isBookRead(eBook));
        GC.ReadBook(eBook, true);
        Assert.True(GC.isBookRead(eBook));

        GC.AddRelic(RelicKey.eReduceReadCount);
        BookKey eBook2 = BookKey.eRealization;
        GC.AddBook(eBook2, 0);
        // With eReduceReadCount held, nReadCnt - 1 reads are enough for the second book.
        for (int i = 1; i < BData.GetBook(eBook2).nReadCnt; i++)
            GC.ReadBook(eBook2, true);
        Assert.True(GC.isBookRead(eBook2));
    }

    [Fact]
    public void ExperienceTurnsIntoLevelsAndTheRemainderStays()
    {
        NewRun();
        PlayerMonsterData mon = GC.GetPlayerMonster(GC.CreateNewPlayerMonster(GC.GetNewPlayerMonsterData(4)));
        // The exp needed to go from level 0 to 1 and from 1 to 2 depends on the monster's grade.
        long uNeed0 = GC.CalcNeedExpMonster(0, mon.byGrade);
        long uNeed1 = GC.CalcNeedExpMonster(1, mon.byGrade);
        int nPower = mon.nPower;

        // One point short of the need, so AutoLevelUpMonster keeps level 0 and all the exp.
        GC.AddExpPlayerMonster(mon, uNeed0 - 1);
        GC.AutoLevelUpMonster(mon);
        Assert.Equal(0, mon.nLevel);
        Assert.Equal(uNeed0 - 1, mon.nNewExp);

        GC.AddExpPlayerMonster(mon, 1);                // exactly the level's need
        GC.AutoLevelUpMonster(mon);
        Assert.Equal((1, 0L), (mon.nLevel, mon.nNewExp));

        // Adding uNeed1 + 7 gives one more level with 7 left over. The accumulated exp is both
        // needs plus that remainder: needs of 10 and 20 would give 37.
        GC.AddExpPlayerMonster(mon, uNeed1 + 7);
        GC.AutoLevelUpMonster(mon);
        Assert.Equal(2, mon.nLevel);
        Assert.Equal(7, mon.nNewExp);
        Assert.Equal(uNeed0 + uNeed1 + 7, GC.GetAccuMonExp(mon));
        // Levelling up also raised the monster's power.
        Assert.True(mon.nPower > nPower);

        // Rooms level the same way; a room whose data has no exp base never levels.
        PlayerAreaData room = GC.GetNewPlayerRoom(RoomKey.eBattle);
        // A room starts at level 1; the level-1 need plus 3 gives level 2 with 3 exp left.
        GC.AddExpPlayerRoom(room, GC.CalcNeedExpRoom(RoomKey.eBattle, 1) + 3);
        GC.AutoLevelUpRoom(room);
        Assert.Equal(2, room.nLevel);
        Assert.Equal(3, room.nNewExp);
        PlayerAreaData altar = GC.GetNewPlayerRoom(RoomKey.eAltar);
        // The altar takes 500 exp and stays at level 1.
        GC.AddExpPlayerRoom(altar, 500);
        GC.AutoLevelUpRoom(altar);
        Assert.Equal(1, altar.nLevel);
    }

    [Fact]
    public void MonstersAndRoomsAreCreatedPlacedAndRemoved()
    {
        NewRun();
        // The first empty blueprint slot; its grid position is kept to check that building and
        // removing leave it alone.
        PlayerAreaData area = GC.current.dictAreaBlueprint.Values.First(a => a.eRoomID == RoomKey.eNone);
        int nGridX = area.nGridX, nGridY = area.nGridY;

        // The room is passed grid -1, -1 but takes the area's uID and grid, as the next check
        // shows.
        PlayerAreaData room = GC.CreateNewPlayerRoom(area.uID, GC.GetNewPlayerRoom(RoomKey.eBattle, -1, -1));
        Assert.Same(room, GC.GetPlayerAreaData(area.uID));
        Assert.Equal((area.uID, nGridX, nGridY), (room.uID, room.nGridX, room.nGridY));
        // The first room count rises to 1 with this room and falls back to 0 when it is removed.
        Assert.Equal(1, GC.GetRoomCount()[0]);

        long uID = GC.CreateNewPlayerMonster(GC.GetNewPlayerMonsterData(4));
        // A monster's uID is kept apart from area keys and from the demon lord's own uID.
        Assert.DoesNotContain(uID, GC.current.dictAreaBlueprint.Keys);
        Assert.NotEqual(GC.current.dataMW.uID, uID);
        Assert.Contains(GC.GetPlayerMonster(uID), GC.GetPlayerMonsterList());
        // The monster list leaves out the demon lord.
        Assert.DoesNotContain(GC.current.dataMW, GC.GetPlayerMonsterList());
        // Creating unit 4 records it in listLogUnit.
        Assert.Contains((short)4, GC.current.listLogUnit);

        GC.GetPlayerMonster(uID).uBattleArea = room.uID;
        // Setting uBattleArea is all it takes for the area lookup to find the monster.
        Assert.Single(GC.GetBatchMonsterByArea(room.uID));

        // The area stays, empty, and its monsters go back to the list.
        GC.RemovePlayerArea(room.uID, true);
        PlayerAreaData empty = GC.GetPlayerAreaData(room.uID);
        Assert.Equal(RoomKey.eNone, empty.eRoomID);
        Assert.Equal((nGridX, nGridY), (empty.nGridX, empty.nGridY));
        Assert.Equal(0, GC.GetRoomCount()[0]);
        Assert.Empty(GC.GetBatchMonsterByArea(room.uID));
        Assert.NotNull(GC.GetPlayerMonster(uID));

        // Removing the only monster makes the lookup return null and leaves the list empty.
        GC.RemovePlayerMonster(uID, true);
        Assert.Null(GC.GetPlayerMonster(uID));
        Assert.Empty(GC.GetPlayerMonsterList());
    }

    [Fact]
    public void QuestStepsCompleteAtTheirGoalAndNotOnceFailed()
    {
        NewRun();
        QuestData trap = BData.dictQuest[QuestType.eBuildTrap];
        // The log is one short of the first step's goal, so CompleteQuest advances nothing.
        GC.SetLog(LogKey.eBuildTrapCnt, trap.listMax[0] - 1);
        GC.CompleteQuest(QuestType.eBuildTrap);
        Assert.Equal(0, GC.GetPlayerQuestCompleteStep(QuestType.eBuildTrap));

        // One more log entry reaches the goal, so CheckQuest reaches 1 or more.
        GC.AddLog(LogKey.eBuildTrapCnt);
        Assert.True(GC.CheckQuest(trap) >= 1f);
        GC.CompleteQuest(QuestType.eBuildTrap);
        Assert.Equal(1, GC.GetPlayerQuestCompleteStep(QuestType.eBuildTrap));
        Assert.True(GC.CheckQuest(trap) < 1f);     // the next step's goal is higher

        // Survival quests count the days; a failed one is over for the run.
        GC.nDay = BData.dictQuest[QuestType.eSurvivalNoTrap].listMax[0];
        GC.SetQuestFail(QuestType.eSurvivalNoTrap);
        Assert.False(GC.PossibleQuest(QuestType.eSurvivalNoTrap));
        Assert.Equal(0f, GC.CheckQuest(BData.dictQuest[QuestType.eSurvivalNoTrap]));
        GC.CompleteQuest(QuestType.eSurvivalNoTrap);
        Assert.Equal(0, GC.GetPlayerQuestCompleteStep(QuestType.eSurvivalNoTrap));
        // The unfailed survival quest completes its first step on this same day.
        GC.CompleteQuest(QuestType.eSurvivalNoEvent);
        Assert.Equal(1, GC.GetPlayerQuestCompleteStep(QuestType.eSurvivalNoEvent));
    }

    [Fact]
    public void TheSameSeedGivesTheSameDraw()
    {
        NewRun();
        GC.SetRandomSeed(RandomKey.eBattleReward);
        int[] arrDraw = Draw();
        // Reseeding Random in between changes nothing, because SetRandomSeed sets the state again
        // from its own inputs.
        Random.InitState(12345);
        GC.SetRandomSeed(RandomKey.eBattleReward);
        Assert.Equal(arrDraw, Draw());

        GC.SetRandomSeed(RandomKey.eBattleReward, 1);   // a counter moved on
        Assert.NotEqual(arrDraw, Draw());
        GC.SetRandomSeed(RandomKey.eTreasure);
        Assert.NotEqual(arrDraw, Draw());
        GC.nDay++;
        // Only the day changed, and the draw still differs.
        GC.SetRandomSeed(RandomKey.eBattleReward);
        Assert.NotEqual(arrDraw, Draw());

        GC.StartNewRun(MawangKey.eMWTest, 1);           // another run, same key and day
        GC.SetRandomSeed(RandomKey.eBattleReward);
        Assert.NotEqual(arrDraw, Draw());
    }

    [Fact]
    public void ARunInProgressSurvivesSaveAndLoad()
    {
        NewRun();
        // Every field below is set away from its start value, so each check after the load shows
        // that it was saved.
        GC.nGold = 345;
        GC.nDay = 7;
        GC.fMana = 4.5f;
        GC.HealMawangByNumber(-5);
        GC.eDungeonUIType = UIActionType.eActionCardTree;
        GC.SetTaskTreePoint(1, 2);
        GC.current.arrLastActionPoint = new int[,] { { 1, 2 } };
        PlayerMonsterData mon = GC.GetPlayerMonster(GC.CreateNewPlayerMonster(GC.GetNewPlayerMonsterData(4)));
        GC.AddExpPlayerMonster(mon, 30);
        GC.AddMonsterEquipment(mon, GC.GetNewPlayerEquipmentData(1));
        PlayerAreaData area = GC.current.dictAreaBlueprint.Values.First(a => a.eRoomID == RoomKey.eNone);
        GC.CreateNewPlayerRoom(area.uID, GC.GetNewPlayerRoom(RoomKey.eBattle));
        mon.uBattleArea = area.uID;
        GC.AddRelic(RelicKey.eTransDeed);
        GC.AddBook(BookKey.eArtOfWar, 1);
        GC.SetLog(LogKey.eBuildTrapCnt, 2);
        GC.AddInt(ValueKey.eStoreBuyEgg, 2);
        GC.SetQuestFail(QuestType.eSurvivalNoTrap);
        GC.current.dictShop[ShopID.eMWMino] = 1;
        GC.current.listUnlockUnit.Add(13);
        GC.current.uMaseog = 50;
        // The old reference is kept to compare with, and the load must replace GC.current with a
        // new object.
        PlayerData before = GC.current;
        GC.SetRandomSeed(RandomKey.eTreasure);
        // This draw is taken before saving; after the load the same key must give the same six
        // values.
        int[] arrDraw = Draw();

        SaveManager.PlayerDataSave();
        Assert.True(SaveManager.isSavedRun);
        GC.current = new PlayerData();
        // bNewGame is set true so that the load has to clear it.
        GC.bNewGame = true;
        Assert.True(SaveManager.PlayerDataLoad());

        PlayerData after = GC.current;
        Assert.NotSame(before, after);
        Assert.False(GC.bNewGame);
        Assert.False(GC.bLoadDefence);
        Assert.True(after.isPlaying);
        // Gold and day are read back through nRefGold and nRefDay.
        Assert.Equal((before.eMawang, before.nMWLevel, 345L, 7, 4.5f), (after.eMawang, after.nMWLevel, GC.nRefGold, GC.nRefDay, GC.fMana));
        // Both HP values are cast to float before comparing.
        Assert.Equal((float)before.fMWHP, (float)after.fMWHP);
        Assert.Equal(UIActionType.eActionCardTree, GC.eDungeonUIType);
        Assert.Equal((1, 2), (GC.nNowTaskTreeX, GC.nNowTaskTreeY));
        Assert.Equal(before.eTaskTree, after.eTaskTree);
        // Equal on the 2D arrays compares their elements; the second dimension's length is checked
        // too, so the tree's shape survives.
        Assert.Equal(before.eTaskTree.GetLength(1), after.eTaskTree.GetLength(1));
        Assert.Equal(before.arrLastActionPoint, after.arrLastActionPoint);
        Assert.Equal(before.uLastUID, after.uLastUID);

        Assert.Equal(before.dataMW.sID, after.dataMW.sID);
        PlayerMonsterData mon2 = GC.GetPlayerMonster(mon.uID);
        Assert.Equal((mon.sID, mon.nLevel, mon.nNewExp, mon.uBattleArea, mon.nPower), (mon2.sID, mon2.nLevel, mon2.nNewExp, mon2.uBattleArea, mon2.nPower));
        Assert.Equal(mon.listSkill, mon2.listSkill);
        // The one equipment added, sID 1, comes back on the monster.
        Assert.Equal((short)1, mon2.listNewEquipment.Single().sID);
        Assert.Equal(before.dictAreaBlueprint.Keys, after.dictAreaBlueprint.Keys);
        Assert.Equal(RoomKey.eBattle, GC.GetPlayerAreaData(area.uID).eRoomID);
        Assert.Equal((area.nGridX, area.nGridY), (GC.GetPlayerAreaData(area.uID).nGridX, GC.GetPlayerAreaData(area.uID).nGridY));

        Assert.True(GC.CheckRelic(RelicKey.eTransDeed));
        Assert.Equal(1, GC.GetPlayerBook(BookKey.eArtOfWar).nTotalReadCnt);
        Assert.Equal(2, GC.GetLog(LogKey.eBuildTrapCnt));
        Assert.Equal(2, GC.GetInt(ValueKey.eStoreBuyEgg));
        Assert.False(GC.PossibleQuest(QuestType.eSurvivalNoTrap));
        Assert.Equal(1, (int)after.dictShop[ShopID.eMWMino]);
        Assert.Equal(new List<short> { 13 }, after.listUnlockUnit);
        Assert.Equal(50L, after.uMaseog);

        // The seed came back with the run: the resumed run draws the same.
        GC.SetRandomSeed(RandomKey.eTreasure);
        Assert.Equal(arrDraw, Draw());
    }
}
