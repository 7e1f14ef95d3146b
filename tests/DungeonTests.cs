/*
 * Tests for the defence page's dungeon set, monster set, room upgrade, room exchange and
 * succession, run through a game harness with no screen. Each test starts a new run with NewRun,
 * TreeRun or the title page, writes rooms and monsters straight into GC, then calls RefreshDungeon
 * or SettingUI so the page shows them. The player's input is then played through Tap and the
 * page's button handlers, and game.Wait moves time on so timed changes of mode finish before the
 * asserts read GC.eDungeonUIType. GC is static and the page is read from pageDefence.obj, so the
 * state that matters is whatever the last started game left there.
 */
using System.Collections.Generic;
using System.Linq;
using CC;
using Xunit;

/// <summary>Dungeon set, monster set, room upgrade, room exchange and succession.</summary>
public class DungeonTests
{
    /// <summary>
    /// Harness of the current test; its Wait advances the run's clock so the page's delays
    /// complete.
    /// </summary>
    Game game;
    /// <summary>
    /// Read again on each use, so it always gives the page of the game started last rather than one
    /// held from an earlier test.
    /// </summary>
    pageDefence page => pageDefence.obj;

    /// <summary>A new run, on the start options; the commands run as an event's choice runs them.</summary>
    void NewRun(params string[] arrCmd)
    {
        // Each command is a key and its argument split by a comma, such as
        // "eGainSpecificRoom,eBattle", and they run in the given order, so queued rooms keep that
        // order.
        game = Game.NewRun();
        page.CalcActionEvent(arrCmd);
        game.Wait(1f);
    }

    /// <summary>A new run past its start options, on the action tree.</summary>
    void TreeRun()
    {
        game = Game.NewRun();
        // Picking the end option leaves the start options and opens the action tree, which the
        // assert below checks after four seconds.
        StartOptionData end = BData.GetStartOption(EventKey.eStartOptionEnd);
        page.OnSelectEventDist(end.arrSubDist, end.arrCmd, true);
        game.Wait(4f);
        Assert.Equal(UIActionType.eActionCardTree, GC.eDungeonUIType);
    }

    /// <summary>The player taps the area with this uID (areas 2-10 are the start's empty cells, 11 the demon lord's room).</summary>
    void Tap(long uID)
    {
        // Runs the same handler a mouse release on that area's object would, then waits briefly so
        // the page can react.
        Program.Click(page.dictArea[uID], "OnMouseUpAsButton");
        game.Wait(0.1f);
    }

    /// <summary>
    /// Makes a fresh room record, sets its level, exp and upgrade flag, and stores it at uID.
    /// Nothing is redrawn here, so callers follow it with RefreshDungeon.
    /// </summary>
    static PlayerAreaData Build(long uID, RoomKey eRoom, int nLevel = 1, long nExp = 0, bool bUpgrade = false)
    {
        PlayerAreaData data = GC.GetNewPlayerRoom(eRoom);
        data.nLevel = nLevel;
        data.nNewExp = nExp;
        data.bRoomUpgrade = bUpgrade;
        return GC.CreateNewPlayerRoom(uID, data);
    }

    /// <summary>
    /// Counts the monsters GC has assigned to that area, whether or not the page has drawn them.
    /// </summary>
    static int Placed(long uID) => GC.GetBatchMonsterByArea(uID).Count;

    /// <summary>
    /// First throws when no card carries the command, so a card that is not offered fails the test
    /// there.
    /// </summary>
    void DungeonCard(CardCmd eCmd)
    {
        page.LoadActionCard(TaskKey.eDungeon);
        game.Wait(1f);
        page.listCardSelectItem.Select(g => g.GetComponent<ActionCard>()).First(c => c.eCmd == eCmd).OnClick();
        game.Wait(0.5f);
    }

    [Fact]
    public void DungeonSetBuildsEachQueuedRoomThenGoesOnToMonsterPlacement()
    {
        // The queue holds Battle Room then Arena, and the left card shows its head.
        NewRun("eGainSpecificRoom,eBattle", "eGainSpecificRoom,eArena");
        Assert.True(page.goUIDungeonSet.activeSelf);
        Assert.Equal("Battle Room", page.itemLeftCard.textName.text);

        // On an empty cell only the set button appears; the upgrade button is kept for built
        // rooms.
        Tap(2);
        Assert.True(page.btnDungeonSet.gameObject.activeSelf);
        Assert.False(page.btnDungeonUpg.gameObject.activeSelf);
        Assert.Equal(BData.GetStrings("UI0158"), page.txtDungeonSet.text);
        Assert.Equal(("Battle Room", "Lv.1"), (page.itemDungeonSet.textName.text, page.itemDungeonSet.textSub.text));
        page.OnDungeonRoomSet();
        game.Wait(2f);
        Assert.Equal(RoomKey.eBattle, GC.GetPlayerAreaData(2).eRoomID);
        Assert.NotNull(page.dictArea[2].scRoom);
        Assert.Equal(UIActionType.eDungeonSet, GC.eDungeonUIType);
        // Setting a room takes it off the queue, so the left card moves on to the next one.
        Assert.Equal("Arena", page.itemLeftCard.textName.text);

        Tap(5);
        page.OnDungeonRoomSet();
        game.Wait(2f);
        Assert.Equal(RoomKey.eArena, GC.GetPlayerAreaData(5).eRoomID);
        Assert.Empty(GC.listDungeonSetData);
        // A fight room waits for its monsters.
        Assert.Equal(UIActionType.eMonsterSet, GC.eDungeonUIType);
        Assert.True(page.goUIMonsterSet.activeSelf);
    }

    [Fact]
    public void SkippingTheBuildAsksThenDropsTheQueuedRoomsOneByOne()
    {
        NewRun("eGainSpecificRoom,eBattle", "eGainSpecificRoom,eArena");
        PlayerAreaData succ = GC.listDungeonSetData[0];
        GC.current.listSuccRoom.Add(succ);

        // Skipping asks first, and the No answer below leaves both queued rooms in place.
        page.SkipBuild();
        var msg = Assert.IsType<MsgBox>(UIMgr.focused);
        Assert.Equal(BData.GetStrings("UI0162"), msg.textMsg.text);
        msg.OnNo();
        Assert.Equal(2, GC.listDungeonSetData.Count);

        page.SkipBuild();
        ((MsgBox)UIMgr.focused).OnYes();
        // Each Yes drops only the head of the queue. Because the Battle Room was also the
        // succession entry, it leaves listSuccRoom as well.
        Assert.Equal(new[] { RoomKey.eArena }, GC.listDungeonSetData.Select(d => d.eRoomID));
        Assert.Empty(GC.current.listSuccRoom);
        Assert.Equal(UIActionType.eDungeonSet, GC.eDungeonUIType);

        page.SkipBuild();
        ((MsgBox)UIMgr.focused).OnYes();
        game.Wait(1f);
        Assert.Empty(GC.listDungeonSetData);
        Assert.NotEqual(UIActionType.eDungeonSet, GC.eDungeonUIType);
        // With every room skipped nothing was built, so each area is still empty or the demon
        // lord's road.
        Assert.All(GC.current.dictAreaBlueprint.Values, a => Assert.Contains(a.eRoomID, new[] { RoomKey.eNone, RoomKey.eDarkRoad }));
    }

    [Fact]
    public void ExperienceCarriesOverOnUpgradeAndOnChange()
    {
        NewRun();
        Build(2, RoomKey.eBattle, 1, 5);
        page.RefreshDungeon();
        PlayerAreaData queued = GC.GetNewPlayerRoom(RoomKey.eArena);
        queued.nNewExp = 3;
        GC.listDungeonSetData.Add(queued);
        page.SettingUI(UIActionType.eDungeonSet);

        // Upgrade: the built room takes the queued room's exp; change: the queued room takes the
        // built room's. 5 + 3 of the 10 that level 1 needs: no level, the bar at 0.8.
        Tap(2);
        // On a built room, set gives way to upgrade and change.
        Assert.False(page.btnDungeonSet.gameObject.activeSelf);
        Assert.True(page.btnDungeonUpg.gameObject.activeSelf && page.btnDungeonChn.gameObject.activeSelf);
        Assert.Equal(("Battle Room", "Lv +0"), (page.itemDungeonUpg.textName.text, page.itemDungeonUpg.textGain.text));
        Assert.Equal(0.8f, page.itemDungeonUpg.imgExp.fillAmount, 3);
        Assert.Equal(("Arena", "Lv +0"), (page.itemDungeonChn.textName.text, page.itemDungeonChn.textGain.text));
        Assert.Equal(0.8f, page.itemDungeonChn.imgExp.fillAmount, 3);
        page.OnDungeonRoomUpg();
        PlayerAreaData area = GC.GetPlayerAreaData(2);
        Assert.Equal((RoomKey.eBattle, 1, 8L), (area.eRoomID, area.nLevel, area.nNewExp));
        // Each upgrade and each change adds one to its own counter, eRoomRein or eRoomChange.
        Assert.Equal(1, GC.GetLong(ValueKey.eRoomRein));

        // 8 + 25 = 33: level 1 takes 10, level 2 takes 20, 3 are left of the 30 that level 3 needs.
        queued = GC.GetNewPlayerRoom(RoomKey.eArena);
        queued.nNewExp = 25;
        GC.listDungeonSetData.Add(queued);
        page.SettingUI(UIActionType.eDungeonSet);
        Tap(2);
        Assert.Equal("Lv +2", page.itemDungeonChn.textGain.text);
        Assert.Equal(0.1f, page.itemDungeonChn.imgExp.fillAmount, 3);
        page.OnDungeonRoomChn();
        area = GC.GetPlayerAreaData(2);
        Assert.Equal((RoomKey.eArena, 3, 3L), (area.eRoomID, area.nLevel, area.nNewExp));
        // The total counts the levels passed as well: 10 + 20 + 3 = 33.
        Assert.Equal(33, GC.GetAccuRoomExp(area));
        Assert.Equal(1, GC.GetLong(ValueKey.eRoomChange));
    }

    [Fact]
    public void MonsterSetPlacesByHandAutoPlacesReplacesAndSaves()
    {
        TreeRun();
        Build(2, RoomKey.eBattle);
        Build(3, RoomKey.eArena);
        for (int i = 0; i < 5; i++)
            GC.CreateNewPlayerMonster(GC.GetNewPlayerMonsterData((short)(4 + i)));
        page.RefreshDungeon();
        page.SettingUI(UIActionType.eMonsterSet);
        // Only active scroll items are unplaced monsters, so this count falls as monsters go into
        // rooms.
        List<ScrollItemPlayerMonster> Shown() => page.listBatchMonItem.Where(i => i.gameObject.activeSelf).ToList();
        Assert.Equal(5, Shown().Count);

        // The sort button steps to the next order.
        string strSort = page.btTextMonsterBatchSort.text;
        // Only a change of label is checked, not which order comes next.
        page.SortMonsterBatch();
        Assert.NotEqual(strSort, page.btTextMonsterBatchSort.text);

        // The picked card goes into the room tapped.
        ScrollItemPlayerMonster item = Shown()[2];
        PlayerMonsterData picked = item.data;
        item.OnClick();
        Assert.Equal(BData.GetUnit(picked.sID).strName, page.itemLeftCard.textName.text);
        Tap(2);
        Assert.Equal(2, picked.uBattleArea);
        // Three taps after one pick place three monsters, so each placement moves the pick on to
        // another unplaced monster: two in area 2 and one in area 3.
        Tap(2);
        Tap(3);
        Assert.Equal((2, 1), (Placed(2), Placed(3)));
        Assert.Equal(2, Shown().Count);
        Assert.Equal(2, page.dictRoom[2].listMonster.Count);

        // Auto placement sends the two left over as well; all five end in areas 2, 3 and 11.
        page.AutoMonsterBatch();
        Assert.Empty(Shown());
        Assert.Equal(5, Placed(2) + Placed(3) + Placed(11));

        // Re-placing sets every monster's area back to 0, and all five show again.
        page.PlayerMonsterReBatch();
        Assert.Equal(5, Shown().Count);
        Assert.All(GC.GetPlayerMonsterList(), m => Assert.Equal(0, m.uBattleArea));

        // Free slots and monsters left over: the player is asked first.
        Shown()[0].OnClick();
        Tap(2);
        GC.current.listSuccMonster.Add(GC.GetPlayerMonsterList()[0]);
        // A monster stays unplaced while rooms have free slots, so saving asks with UI0169 first.
        page.SaveMonsterBatch();
        var msg = Assert.IsType<MsgBox>(UIMgr.focused);
        Assert.Equal(BData.GetStrings("UI0169"), msg.textMsg.text);
        msg.OnYes();
        game.Wait(3f);
        // Saving empties the succession monsters, returns to the action tree and keeps the one
        // placed monster.
        Assert.Empty(GC.current.listSuccMonster);
        Assert.Equal(UIActionType.eActionCardTree, GC.eDungeonUIType);
        Assert.Equal(1, Placed(2));
    }

    [Fact]
    public void ARoomTakesNoMoreMonstersThanItsSlots()
    {
        NewRun("eGainMonsters,5");
        Build(2, RoomKey.eGiant);       // one slot
        Build(3, RoomKey.eFrostwind);   // a trap: none
        page.RefreshDungeon();
        page.SettingUI(UIActionType.eMonsterSet);
        Assert.Equal(BData.GetRoom(RoomKey.eGiant).nBatchMonster, page.dictRoom[2].nMaxBatchMonster);
        // The check mark shows a room with a free slot; a trap has no slots, so none shows.
        Assert.True(page.dictArea[2].goBuildChk.activeSelf);
        Assert.False(page.dictArea[3].goBuildChk.activeSelf);

        Tap(2);
        Assert.False(page.dictArea[2].goBuildChk.activeSelf);
        Tap(2);
        Tap(3);
        Tap(4);
        // Only one tap found a free slot; the second tap on the one-slot room and the tap on the
        // trap placed nothing.
        Assert.Equal((1, 0), (Placed(2), Placed(3)));
        // So four of the five monsters are still waiting.
        Assert.Equal(4, page.listUnLocationMonstersAddBattleStat.Count);

        // Monsters set past a room's slots go back.
        Build(3, RoomKey.eBattle);
        page.RefreshDungeon();
        // The unplaced monsters are put into the new room directly, which skips the slot check the
        // taps make.
        foreach (PlayerMonsterData data in GC.GetPlayerMonsterList().Where(m => m.uBattleArea == 0))
            data.uBattleArea = 3;
        // Refreshing trims the room to its slot count and sends the extra monsters back.
        page.RefreshBatchMonster();
        Assert.Equal(BData.GetRoom(RoomKey.eBattle).nBatchMonster, Placed(3));
    }

    [Fact]
    public void AutoPlacementFillsTheRoomsInTurn()
    {
        NewRun("eGainMonsters,6");
        Build(2, RoomKey.eBattle);      // three slots
        Build(3, RoomKey.eGiant);       // one
        Build(4, RoomKey.eArena);       // three, one taken
        page.RefreshDungeon();
        page.SettingUI(UIActionType.eMonsterSet);
        // This tap places one monster in the arena before auto placement, leaving five.
        Tap(4);

        // One monster a room a turn, the demon lord's room (two slots) too; a full room drops out.
        page.AutoMonsterBatch();
        // In the first round rooms 2, 3, 4 and 11 each take one, four in all, and room 3 is then
        // full. The one monster left goes to room 2 in the second round, giving 2, 1, 2 and 1.
        Assert.Equal((2, 1, 2, 1), (Placed(2), Placed(3), Placed(4), Placed(11)));
        // The pick goes back to the first item once nothing is left to place.
        Assert.Equal(0, page.nSelectBatchMonsterPos);
        Assert.Empty(page.listUnLocationMonstersAddBattleStat);
        // The monsters stand in their rooms, beside the demon lord in hers.
        Assert.Equal(2, page.dictRoom[11].listMonster.Count);
    }

    [Fact]
    public void RoomUpgradeShowsTheRoomBesideItsUpgradeAndUpgradesIt()
    {
        TreeRun();
        Build(2, RoomKey.eBattle, 2);
        Build(3, RoomKey.eArena, 1, 0, true);
        Build(4, RoomKey.eAltar);
        page.RefreshDungeon();
        DungeonCard(CardCmd.eRoomUpgrade);
        Assert.Equal(UIActionType.eRoomUpgrade, GC.eDungeonUIType);
        Assert.True(page.goUIRoomUpgrade.activeSelf);
        Assert.Equal(BData.GetStrings("UI0051"), page.txtTopDesc.text);
        // In upgrade mode the check marks only rooms not yet upgraded: area 2 shows one, the
        // upgraded area 3 does not.
        Assert.True(page.dictArea[2].goBuildChk.activeSelf);
        Assert.False(page.dictArea[3].goBuildChk.activeSelf);

        // An empty area, an upgraded room and a shrine: no cards, no confirm.
        foreach (long u in new long[] { 5, 3, 4 })
        {
            Tap(u);
            Assert.False(page.goRoomUpgradeConfirm.activeSelf);
            Assert.False(page.itemLeftCard.gameObject.activeSelf || page.itemRightCard.gameObject.activeSelf);
        }

        Tap(2);
        Assert.True(page.goRoomUpgradeConfirm.activeSelf);
        Assert.Equal(("Battle Room", "Lv.2"), (page.itemLeftCard.textName.text, page.itemLeftCard.textSub.text));
        Assert.Equal(("Battle Room+", "Lv.2"), (page.itemRightCard.textName.text, page.itemRightCard.textSub.text));
        Assert.False(GC.GetPlayerAreaData(2).bRoomUpgrade);
        // The flag is set at once; the wait below lets the page go back to the action tree.
        page.StartRoomUpgrade();
        Assert.True(GC.GetPlayerAreaData(2).bRoomUpgrade);
        game.Wait(4f);
        Assert.Equal(UIActionType.eActionCardTree, GC.eDungeonUIType);
    }

    [Fact]
    public void ALevelUpEventUpgradesOnlyRoomsThatCanStillBeUpgraded()
    {
        NewRun();
        Build(2, RoomKey.eBattle);
        Build(3, RoomKey.eArena, 1, 0, true);
        Build(4, RoomKey.eAltar);
        // Asserted as the code stands: the unupgraded room reports false and the upgraded room and
        // the shrine report true.
        Assert.False(GC.GetPlayerAreaData(2).isUpgradable);
        Assert.True(GC.GetPlayerAreaData(3).isUpgradable && GC.GetPlayerAreaData(4).isUpgradable);

        // Only area 2 is a candidate, so three tries can use one at most.
        Assert.Contains(2L, GC.GetUnupgradePlayerAreas());
        Assert.DoesNotContain(3L, GC.GetUnupgradePlayerAreas());
        Assert.DoesNotContain(4L, GC.GetUnupgradePlayerAreas());

        // More tries than rooms left to upgrade.
        page.CalcActionEvent(new[] { "eUpgradeRandRoom,3" });
        // The shrine in area 4 is never touched and the candidate list empties, so the extra tries
        // do nothing.
        Assert.True(GC.GetPlayerAreaData(2).bRoomUpgrade);
        Assert.False(GC.GetPlayerAreaData(4).bRoomUpgrade);
        Assert.Empty(GC.GetUnupgradePlayerAreas());
    }

    [Fact]
    public void RoomExchangeSwapsTwoRoomsWithTheirLevelsAndRefusesAThird()
    {
        TreeRun();
        Build(2, RoomKey.eBattle, 3, 7, true);
        Build(3, RoomKey.eFrostwind);
        Build(4, RoomKey.eArena);
        long uMon = GC.CreateNewPlayerMonster(GC.GetNewPlayerMonsterData(4));
        GC.GetPlayerMonster(uMon).uBattleArea = 2;
        page.RefreshDungeon();

        // The card is there only once its rebirth item is bought.
        page.LoadActionCard(TaskKey.eDungeon);
        Assert.DoesNotContain(page.listCardSelectItem, g => g.GetComponent<ActionCard>().eCmd == CardCmd.eRoomExchange);
        // A count of 1 for eRoomExchange in a rebirth pack is enough for the card to be offered.
        GC.current.dictRebirthStore[ValueKey.eRebirthPack1] = new PlayerRebirthStoreData { dictDetail = { [ValueKey.eRoomExchange] = 1 } };
        DungeonCard(CardCmd.eRoomExchange);
        Assert.True(page.goUIRoomExchange.activeSelf);
        Assert.False(page.goExchangeRoom.activeSelf);
        // The area holding eDarkRoad is the demon lord's room; tapping it gives no save button.
        Tap(GC.current.dictAreaBlueprint.Values.First(a => a.eRoomID == RoomKey.eDarkRoad).uID);
        Assert.False(page.goSaveExchangeRoom.activeSelf);       // the demon lord's room stays out

        Tap(2);
        Assert.Equal("Battle Room+", page.itemLeftCard.textName.text);
        page.SaveExchangeRoom();
        Tap(2);                                                 // picked again: still one pick
        page.SaveExchangeRoom();
        Assert.Single(page.dictSelectRoomExchange);
        Tap(4);
        page.SaveExchangeRoom();
        // Removing one of two picks hides the exchange button again.
        page.RemoveExchangeRoom(page.listSelectedRoomExchangeItem.First(i => i.data != null && i.data.uID == 4));
        Assert.False(page.goExchangeRoom.activeSelf);
        Tap(3);
        page.SaveExchangeRoom();
        Assert.True(page.goExchangeRoom.activeSelf);
        Assert.Equal(new[] { "Battle Room+", "Frost Wind" }, page.listSelectedRoomExchangeItem.Where(i => i.data != null).Select(i => i.itemCard.textName.text));

        // With two picks already held, a third room is refused with message UI0303.
        Tap(4);
        var msg = Assert.IsType<MsgBox>(UIMgr.focused);
        Assert.Equal(BData.GetStrings("UI0303"), msg.textMsg.text);
        msg.OnOk();

        page.StartExchangeRoom();
        PlayerAreaData a2 = GC.GetPlayerAreaData(2), a3 = GC.GetPlayerAreaData(3);
        // Level, exp and upgrade flag go with the room: the empty Frost Wind reaches area 2 and
        // the level 3 Battle Room+ reaches area 3.
        Assert.Equal((RoomKey.eFrostwind, 1, 0L, false), (a2.eRoomID, a2.nLevel, a2.nNewExp, a2.bRoomUpgrade));
        Assert.Equal((RoomKey.eBattle, 3, 7L, true), (a3.eRoomID, a3.nLevel, a3.nNewExp, a3.bRoomUpgrade));
        // The monster of the fight room now a trap goes back to be placed again.
        Assert.Equal(0, GC.GetPlayerMonster(uMon).uBattleArea);
        // The exchange then opens monster set so the returned monster can be placed.
        game.Wait(3f);
        Assert.Equal(UIActionType.eMonsterSet, GC.eDungeonUIType);
        Assert.True(page.goUIMonsterSet.activeSelf);
        Assert.False(page.goUIRoomExchange.activeSelf);
    }

    [Fact]
    public void SuccessionListsWhatTheLastRunHandedOnAndQueuesIt()
    {
        game = new Game("1_Title");
        PlayerAreaData room = GC.GetNewPlayerRoom(RoomKey.eBattle);
        room.nLevel = 2;
        room.nNewExp = 15;
        GC.current.listSuccRoom.Add(room);
        PlayerMonsterData mon = GC.GetNewPlayerMonsterData(4, 0, 3);
        GC.current.listSuccMonster.Add(mon);
        // Bought, this item adds succession room exp when the popup is closed.
        GC.current.dictRebirthStore[ValueKey.eRebirthPack1] = new PlayerRebirthStoreData { dictDetail = { [ValueKey.eSuccessionRoomExp] = 1 } };
        var title = game.Page<pageTitle>();
        game.Wait(0.1f);
        // The new game flow on the title page, choosing a lord and then a level, starts the run.
        title.OnClickNewGame();
        title.SelectMawang(MawangKey.eMWTest);
        title.SelectLevel(1);
        game.Wait(3f);
        // The succession monster joins the run at its start, not yet in any room.
        Assert.Contains(mon, GC.GetPlayerMonsterList());
        Assert.Equal(0, mon.uBattleArea);

        // Past the start options the page opens again, with the succession on top.
        StartOptionData end = BData.GetStartOption(EventKey.eStartOptionEnd);
        page.OnSelectEventDist(end.arrSubDist, end.arrCmd, true);
        game.Wait(4f);
        var popup = Assert.IsType<PopupSuccession>(UIMgr.focused);
        Assert.Equal(BData.GetStrings("PopupSuccession"), popup.textTitle.text);
        Assert.Equal(("Battle Room", "Lv.2"), (popup.listRoom[0].itemCard.textName.text, popup.listRoom[0].itemCard.textSub.text));
        Assert.Equal(BData.GetUnit(4).strName, popup.listMonster[0].itemCard.textName.text);

        // The rebirth item adds its exp: 15 + 10 of the 20 level 2 needs.
        popup.OnClickClose();
        game.Wait(0.5f);
        Assert.Equal(UIActionType.eDungeonSet, GC.eDungeonUIType);
        Assert.Same(room, Assert.Single(GC.listDungeonSetData));
        // 15 + 10 = 25 passes the 20 that level 2 needs, so the room reaches level 3 with 5 exp
        // left over.
        Assert.Equal((3, 5L), (room.nLevel, room.nNewExp));
        // This flag makes the build go on to monster set once the queue is empty.
        Assert.True(GC.bDungeonSetToMonSet);

        Tap(2);
        page.OnDungeonRoomSet();
        game.Wait(3f);
        // Building the succession room takes it off listSuccRoom.
        Assert.Empty(GC.current.listSuccRoom);
        Assert.Equal(UIActionType.eMonsterSet, GC.eDungeonUIType);
        // The succession monster is the only one waiting to be placed.
        Assert.Equal(mon, Assert.Single(page.listUnLocationMonstersAddBattleStat).data);
    }
}
