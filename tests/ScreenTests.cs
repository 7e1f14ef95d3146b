/*
 * Covers screens around battle results and rewards, what events and start options give, room
 * special modification and exchange, reused compare lists, the top bar's gold, repeatable relics
 * and the title's level rows. Each test reaches its screen through helpers from BattleTests,
 * EventStoreTests and CardSelectTests. WinBattle makes the demon lord strong and waits up to 90
 * game seconds for the battle to end. ToEvent stores the event key before picking an event card,
 * so that event is the one that opens.
 */
using System.Collections.Generic;
using System.Linq;
using CC;
using Xunit;

/// <summary>
/// Screens that ended wrong: the battle result and its rewards, what an event or a start option
/// gives, special modification, reused lists, the top bar's gold, repeatable relics and the title.
/// </summary>
public class ScreenTests
{
    static pageDefence page => pageDefence.obj;

    // A day-2 battle that the demon lord, made strong, wins alone.
    static Game WinBattle()
    {
        // The stat bonuses go in the setup callback, before the battle starts.
        var game = BattleTests.ToBattle(TaskKey.eGeneralBattle, 0, () => { GC.AddMWStat(BuffKey.eAttack, 200); GC.AddMWStat(BuffKey.eHP, 2000); });
        // Waits one second at a time and stops once InBattle turns false or after 90 waits.
        for (int i = 0; i < 90 && BattleTests.InBattle; i++)
            game.Wait(1f);
        return game;
    }

    // The event the run stopped on opens on the next row's event card.
    static Game ToEvent(EventKey eKey)
    {
        var game = Game.ToTree();
        GC.current.eLastActionEventKey = eKey;
        EventStoreTests.Pick(game, TaskKey.eEvent);
        return game;
    }

    [Fact]
    public void TheBattleResultListsTheMonstersAndTheRoomsThatGotExp()
    {
        WinBattle();
        var rows = page.listBattleResultItem.Where(r => r.gameObject.activeSelf).ToList();
        Assert.Equal(new[] { BData.GetStrings("UI0012"), BData.GetStrings("UI0065") }, rows.Select(r => r.textTitle.text));
        // The demon lord row shows nLevel + 1: a stored level 0 reads "Lilith Lv.1".
        Assert.Equal("Lilith Lv." + (GC.current.dataMW.nLevel + 1), rows[0].textList.text);
        Assert.Equal(BData.GetRoom(RoomKey.eDarkRoad).strName + " Lv.1", rows[1].textList.text);   // as its card shows it
    }

    [Fact]
    public void ARewardCardLeftWithBackWaitsToBeTaken()
    {
        WinBattle();
        // Gold is taken first, so the reward card is the one left pending.
        page.listBattleRewardItem.First(i => i.textName.text == "Gold").OnClick();
        var card = page.listBattleRewardItem.First(i => i.textName.text == "Reward Card");
        card.OnClick();
        Assert.Equal(UIActionType.eCardSelector, GC.eDungeonUIType);

        page.BackBattleReward();
        Assert.True(card.gameObject.activeSelf);
        // Going back leaves a single battle reward entry still owed.
        Assert.Equal(new[] { ItemType.eBattleReward }, GC.listBattleReward);
        page.NextDay();
        // Moving on to the next day with that reward untaken brings up the UI0115 message.
        Assert.Equal(BData.GetStrings("UI0115"), Assert.IsType<MsgBox>(UIMgr.focused).textMsg.text);
    }

    [Fact]
    public void ARoomAnEventGivesIsBuiltWhereThePlayerPutsIt()
    {
        var game = ToEvent(EventKey.eHotSpring);
        page.listEventItem[2].OnClick();                        // "Turn it into a lounge."
        game.Wait(2f);
        Assert.Equal(UIActionType.eDungeonSet, GC.eDungeonUIType);
        Assert.True(page.goUIDungeonSet.activeSelf);

        // Area 2 is tapped and the placement confirmed, and the lounge is built there.
        page.dictArea[2].OnMouseUpAsButton();
        page.OnDungeonRoomSet();
        game.Wait(3f);
        Assert.Equal(RoomKey.eLounge, GC.GetPlayerAreaData(2).eRoomID);
        Assert.Empty(GC.listDungeonSetData);
        Assert.Equal(UIActionType.eActionCardTree, GC.eDungeonUIType);
    }

    [Theory]
    [InlineData(0)]     // "Rebuild a room of your choice.": the player picks the room.
    [InlineData(1)]     // "Let him rebuild as he likes."
    public void TheArchitectsRebuildEndsOnTheTree(int nChoice)
    {
        var game = ToEvent(EventKey.eArchitect);
        // A prison is built first, so the architect has a room to rebuild.
        EventStoreTests.Build(RoomKey.ePrison);
        page.listEventItem[nChoice].OnClick();
        game.Wait(0.5f);
        if (nChoice == 0)
        {
            // Choice 0 opens the player card list; the first active card is picked and confirmed.
            page.listPlayerCardItem.First(c => c.gameObject.activeSelf).OnClick();
            page.OnSelectCard();
        }
        game.Wait(3f);
        Assert.Equal(UIActionType.eActionCardTree, GC.eDungeonUIType);
        Assert.True(page.actionTreeCanvas.gameObject.activeSelf);
        Assert.False(page.goUIActionEvent.activeSelf);
    }

    [Fact]
    public void TheArchitectsRandomRebuildSparesTheDemonLordsRoomAndTheBattleStarts()
    {
        var game = ToEvent(EventKey.eArchitect);               // the demon lord's room stands alone
        page.listEventItem[1].OnClick();                        // "Let him rebuild as he likes."
        game.Wait(3f);
        // Only one built room remains, the demon lord's dark road.
        Assert.Equal(RoomKey.eDarkRoad, Assert.Single(GC.current.dictAreaBlueprint.Values, a => a.eRoomID != RoomKey.eNone).eRoomID);
        EventStoreTests.Pick(game, TaskKey.eGeneralBattle);
        game.Wait(2f);
        Assert.True(BattleTests.InBattle);
    }

    [Fact]
    public void NoStartOptionLeavesACardPickBehind()
    {
        Game.NewRun();
        // Each EventKey that has start option data is shown alone and taken. None of them may
        // leave anything in GC.listCardSelector.
        foreach (StartOptionData data in System.Enum.GetValues<EventKey>().Select(BData.GetStartOption).Where(d => d != null))
        {
            page.InitStartOptionEvnet(new List<StartOptionData> { data });
            page.listEventItem[0].OnClick();
            Assert.Empty(GC.listCardSelector);
        }
    }

    [Fact]
    public void TappedRoomsAreTheRoomSpecialModificationsMaterials()
    {
        var game = Game.ToTree();
        // Two prisons, both tapped later as materials.
        long r1 = EventStoreTests.Build(RoomKey.ePrison), r2 = EventStoreTests.Build(RoomKey.ePrison);
        GC.nGold = 150;
        EventStoreTests.Pick(game, TaskKey.eDealer);
        EventStoreTests.Buy(game, ActionStoreKey.eRoomModi);
        game.Wait(2f);
        // Picks the prison upgrade among the active special modification rows.
        page.listSpecialModiList.First(r => r.gameObject.activeSelf && r.itemMain.eRoomKey == RoomKey.ePrisonUpg1).OnClick();
        page.InitSpecialModiRoomMake();

        page.dictArea[r1].OnMouseUpAsButton();
        page.dictArea[r2].OnMouseUpAsButton();
        page.StartSpecialModi();
        game.Wait(4f);
        // The result is queued as the last dungeon set entry, and the first material area is left
        // empty.
        Assert.Equal(RoomKey.ePrisonUpg1, GC.listDungeonSetData.Last().eRoomID);
        Assert.Equal(RoomKey.eNone, GC.GetPlayerAreaData(r1).eRoomID);
    }

    [Fact]
    public void ASecondRoomExchangeStartsWithNoPicks()
    {
        var game = Game.ToTree();
        long r1 = EventStoreTests.Build(RoomKey.ePrison), r2 = EventStoreTests.Build(RoomKey.eArena);
        // The pack gives eRoomExchange, so the dungeon card selector offers the exchange card.
        GC.current.dictRebirthStore[ValueKey.eRebirthPack1] = new PlayerRebirthStoreData { dictDetail = { [ValueKey.eRoomExchange] = 1 } };
        for (int i = 0; i < 2; i++)
        {
            page.LoadActionCard(TaskKey.eDungeon);
            game.Wait(1f);
            page.listCardSelectItem.Select(g => g.GetComponent<ActionCard>()).First(c => c.eCmd == CardCmd.eRoomExchange).OnClick();
            // The exchange panel starts hidden in both rounds, so no pick is left over from the
            // first.
            Assert.False(page.goExchangeRoom.activeSelf);
            foreach (long uID in new[] { r1, r2 })
            {
                page.dictArea[uID].OnMouseUpAsButton();
                page.SaveExchangeRoom();
            }
            page.StartExchangeRoom();
            game.Wait(3f);
        }
        // Round one swaps the prison and the arena, and round two swaps them back, so r1 is a
        // prison again.
        Assert.Equal(RoomKey.ePrison, GC.GetPlayerAreaData(r1).eRoomID);
    }

    [Fact]
    public void ASecondCompareListTakesTheFirstTap()
    {
        var game = Game.NewRun();
        for (int i = 0; i < 2; i++)
        {
            CardSelectTests.Queue(game, "eEquipment,3");
            CardSelectTests.Offer()[0].OnClick();
            page.OnSelectCard();
            ScrollItemCard mw = CardSelectTests.Shown(page.listMWComposeMon)[0];
            mw.OnClick();
            // In both rounds the first tap registers on the compare list and opens the confirm
            // panel.
            Assert.True(mw.isClick);
            Assert.True(page.goMWComposeConfirm.activeSelf);
            page.OnSelectCard();
            game.Wait(2f);
        }
    }

    [Fact]
    public void TheTopBarShowsTheGoldLeftAfterAPurchase()
    {
        var game = Game.ToTree();
        EventStoreTests.Pick(game, TaskKey.eDealer);
        long nGold = GC.nGold;
        EventStoreTests.Buy(game, ActionStoreKey.eBuildPack);
        Assert.True(GC.nGold < nGold);
        // The top bar shows nRefGold formatted with N0, which adds group separators.
        Assert.Equal(GC.nRefGold.ToString("N0"), page.textGoldText.text);
    }

    [Fact]
    public void ALifePotionHealsAndALittleCoinGivesGoldEachTimeOneIsTaken()
    {
        var game = Game.ToTree();
        GC.current.fMWHP = 10;
        long nGold = GC.nGold;
        foreach (RelicKey eKey in new[] { RelicKey.eLifePotion, RelicKey.eLittleCoin, RelicKey.eLittleCoin })
        {
            CardSelectTests.Queue(game, "eRelic,3");
            ScrollItemCard card = CardSelectTests.Offer()[0];
            // The offered card's relic is set to eKey, so the relic taken is known.
            card.InitRelicCard(CardCmd.eRelic, eKey);           // the relic offered
            card.OnClick();
            page.OnSelectCard();
            game.Wait(3f);
        }
        Assert.Equal("40/100", page.textMawangHP.text);        // 10 and 30% of 100
        // The two Little Coins add 100 gold between them.
        Assert.Equal(nGold + 100, GC.nGold);
    }

    [Fact]
    public void TheTitlesLevelRowsShowTheirValues()
    {
        var game = new Game("1_Title");
        var title = game.Page<pageTitle>();
        game.Wait(0.1f);
        title.OnClickNewGame();
        title.SelectMawang(MawangKey.eMWTest);
        var descs = title.listLvPickItem.Where(i => i.gameObject.activeSelf).Select(i => i.txtDesc.text).ToList();
        Assert.Contains("{Obey} also gives 1 [Charm].", descs);
        // 0.3 is formatted with P0, so the expected text follows the current culture's percent
        // format.
        Assert.Contains("{Whip} has a " + 0.3f.ToString("P0") + " chance to give the demon lord [Haste].", descs);
        // Level 6 has two perks, and its row names both.
        Assert.Equal("Loving Pain, Heartbreak", title.listLvPickItem.First(i => i.gameObject.activeSelf && i.nLv == 6).txtTitle.text);
        // A row with two perks joins their descriptions with a newline.
        Assert.Contains("{Whip} on a charmed hero heals the demon lord by 10.\nGaining [Charm] also gives 1 [Vulnerable].", descs);
    }
}
