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
        var game = BattleTests.ToBattle(TaskKey.eGeneralBattle, 0, () => { GC.AddMWStat(BuffKey.eAttack, 200); GC.AddMWStat(BuffKey.eHP, 2000); });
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
        Assert.Equal("Lilith Lv." + (GC.current.dataMW.nLevel + 1), rows[0].textList.text);
        Assert.StartsWith(BData.GetRoom(RoomKey.eDarkRoad).strName + " Lv.", rows[1].textList.text);
    }

    [Fact]
    public void ARewardCardLeftWithBackWaitsToBeTaken()
    {
        WinBattle();
        page.listBattleRewardItem.First(i => i.textName.text == "Gold").OnClick();
        var card = page.listBattleRewardItem.First(i => i.textName.text == "Reward Card");
        card.OnClick();
        Assert.Equal(UIActionType.eCardSelector, GC.eDungeonUIType);

        page.BackBattleReward();
        Assert.True(card.gameObject.activeSelf);
        Assert.Equal(new[] { ItemType.eBattleReward }, GC.listBattleReward);
        page.NextDay();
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
        EventStoreTests.Build(RoomKey.ePrison);
        page.listEventItem[nChoice].OnClick();
        game.Wait(0.5f);
        if (nChoice == 0)
        {
            page.listPlayerCardItem.First(c => c.gameObject.activeSelf).OnClick();
            page.OnSelectCard();
        }
        game.Wait(3f);
        Assert.Equal(UIActionType.eActionCardTree, GC.eDungeonUIType);
        Assert.True(page.actionTreeCanvas.gameObject.activeSelf);
        Assert.False(page.goUIActionEvent.activeSelf);
    }

    [Fact]
    public void NoStartOptionLeavesACardPickBehind()
    {
        Game.NewRun();
        foreach (StartOptionData data in System.Enum.GetValues<EventKey>().Select(BData.GetStartOption).Where(d => d != null))
        {
            page.InitStartOptionEvnet(new List<StartOptionData> { data });
            page.listEventItem[0].OnClick();
            Assert.Empty(GC.listCardSelector);
        }
    }
}
