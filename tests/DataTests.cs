using System;
using System.Collections.Generic;
using System.Linq;
using CC;
using Xunit;

public class DataTests
{
    [Fact]
    public void MissingKeysAnswerNothingAndRoomsTheDataLacksAreEmptied()
    {
        new Game("0_Start");
        GC.current = new PlayerData();
        GC.StartNewRun(MawangKey.eMWTest, 1);

        // The mini map shows no tooltip for an empty stop, and the store price of a key
        // without a row is out of reach: both test the table first.
        Assert.False(BData.dictAction.ContainsKey(TaskKey.eNone));
        Assert.Null(BData.GetAction(TaskKey.eNone));
        Assert.NotNull(BData.GetAction(TaskKey.eGeneralBattle));
        Assert.False(BData.dictActionStore.ContainsKey(ActionStoreKey.eNone));
        Assert.Null(BData.GetActionStoreData(ActionStoreKey.eNone));

        // A saved room the data no longer holds: the page's start empties its area and keeps
        // the rest.
        List<PlayerAreaData> listEmpty = GC.current.dictAreaBlueprint.Values.Where(a => a.eRoomID == RoomKey.eNone).ToList();
        GC.CreateNewPlayerRoom(listEmpty[0].uID, GC.GetNewPlayerRoom(RoomKey.eBattle));
        GC.GetPlayerAreaData(listEmpty[1].uID).eRoomID = (RoomKey)999;
        Assert.Null(BData.GetRoom((RoomKey)999));
        GC.RefreshAbsent();
        Assert.Equal(RoomKey.eNone, GC.GetPlayerAreaData(listEmpty[1].uID).eRoomID);
        Assert.Equal(RoomKey.eBattle, GC.GetPlayerAreaData(listEmpty[0].uID).eRoomID);
        Assert.Single(GC.current.dictAreaBlueprint.Values, a => a.eRoomID == RoomKey.eDarkRoad);
    }

    [Fact]
    public void NoBuffIsBothBuffAndDebuffAndTheDebuffListAgrees()
    {
        new Game("0_Start");

        // Every key a unit can carry has an answer; Immune spends itself on debuffs and Curse on
        // buffs, so no key may be both.
        foreach (BuffKey e in Enum.GetValues<BuffKey>())
        {
            Assert.False(BData.IsBuff(e) && BData.IsDebuff(e), e.ToString());
            Assert.Equal(BData.IsDebuff(e), BData.listDebuff.Contains(e));
        }
        Assert.True(BData.IsBuff(BuffKey.eImmune));
        Assert.True(BData.IsDebuff(BuffKey.eCurse));
        Assert.True(BData.IsBuff(BuffKey.eAttack));
        Assert.True(BData.IsDebuff(BuffKey.eStun));
        // Dispel clears debuffs: Immune must not block it. Remove clears buffs: Curse must not.
        Assert.False(BData.IsDebuff(BuffKey.eDispel));
        Assert.False(BData.IsBuff(BuffKey.eRemove));
    }

    [Fact]
    public void RandomStartOptionsYieldThreeDistinctOpeningsAndNeverTheEnd()
    {
        new Game("0_Start");
        UnityEngine.Random.InitState(7);

        // The defence page draws until it holds three different options.
        var listOp = new List<StartOptionData>();
        int nDraws = 0;
        while (listOp.Count < 3 && nDraws++ < 1000)
        {
            StartOptionData genOp = BData.eRandomStartOption;
            if (!listOp.Contains(genOp))
                listOp.Add(genOp);
        }
        Assert.Equal(3, listOp.Count);

        // The end is reached through a choice only.
        var setKey = new HashSet<EventKey>();
        for (int i = 0; i < 300; i++)
            setKey.Add(BData.eRandomStartOption.eKey);
        Assert.DoesNotContain(EventKey.eStartOptionEnd, setKey);
    }

    [Fact]
    public void UnlockListsHoldTheDataUnlocksPlusThePlayersOwn()
    {
        new Game("0_Start");
        GC.current = new PlayerData();
        BData.ResetMWUnlockItem();
        BData.RefreshGameData();

        Assert.Contains(BData.GetUnit(1), BData.listUnlockMonster);
        Assert.DoesNotContain(BData.GetUnit(13), BData.listUnlockMonster);      // locked
        Assert.DoesNotContain(BData.GetUnit(10001), BData.listUnlockMonster);   // a hero
        Assert.Contains(BData.GetUnit(23), BData.listUnlockModiMonster);        // has a recipe
        Assert.DoesNotContain(BData.GetUnit(23), BData.listUnlockMonster);
        Assert.Contains(BData.GetEquipment(1023), BData.listUnlockRareEquip);   // made from unit 23
        Assert.DoesNotContain(BData.GetEquipment(1024), BData.listUnlockRareEquip);
        Assert.Contains(BData.GetRoom(RoomKey.eBattle), BData.listUnlockRoom);
        Assert.DoesNotContain(BData.GetRoom(RoomKey.eGunpowder), BData.listUnlockRoom);
        Assert.DoesNotContain(BData.GetRoom(RoomKey.eDoubleGiant), BData.listUnlockRoom);

        // The player's own unlocks, as the page's start reads them (reset, then refresh). An
        // unlock the player got twice, or one the data already gives, is listed once.
        GC.current.listUnlockUnit.AddRange(new short[] { 13, 13, 1, 24 });
        GC.current.listUnlockRoom.AddRange(new[] { RoomKey.eGunpowder, RoomKey.eBattle });
        BData.ResetMWUnlockItem();
        BData.RefreshGameData();
        Assert.Single(BData.listUnlockMonster, u => u.sID == 13);
        Assert.Single(BData.listUnlockMonster, u => u.sID == 1);
        Assert.Single(BData.listUnlockRoom, r => r.eRoomKey == RoomKey.eBattle);
        Assert.Contains(BData.GetUnit(13), BData.GetMonsterByGrade(3, 3));
        Assert.Single(BData.listUnlockModiMonster, u => u.sID == 24);
        Assert.Single(BData.listUnlockRareEquip, e => e.sID == 1024);
        Assert.Single(BData.GetUnlockRoomByType(RoomType.eFight), r => r.eRoomKey == RoomKey.eGunpowder);

        // Another player's data leaves them out again.
        GC.current = new PlayerData();
        BData.ResetMWUnlockItem();
        BData.RefreshGameData();
        Assert.DoesNotContain(BData.GetUnit(13), BData.listUnlockMonster);
        Assert.DoesNotContain(BData.GetEquipment(1024), BData.listUnlockRareEquip);
        Assert.DoesNotContain(BData.GetRoom(RoomKey.eGunpowder), BData.listUnlockRoom);
    }
}
