/*
 * Exercises the defence page of a fresh run: its popup stack, the skip-build prompt and its card
 * pickers. Back presses pass through a real frame, so only the topmost focused page handles each
 * one. Pages added with UIMgr.AddPage take the focus, and closing them gives it back down the
 * stack. Yes on the skip prompt drops the first queued room, and No keeps both. The build-pack
 * picker holds one card at a time, and the demon lord compose holds two monsters.
 */
using System.Collections.Generic;
using System.Linq;
using CC;
using UnityEngine;
using Xunit;

public class UiTests
{
    /// <summary>
    /// Sets the Escape key and runs one frame, so that whichever page holds the focus sees a single
    /// back press.
    /// </summary>
    static void Escape()
    {
        Input.SetKey(KeyCode.Escape);
        Program.Frame();
    }

    [Fact]
    public void EachPopupTakesTheFocusAndBackClosesOnlyTheTopOne()
    {
        var game = Game.NewRun();
        var page = pageDefence.obj;

        Escape();                                   // the page's back opens the menu
        var menu = Assert.IsType<PopupMenu>(UIMgr.focused);
        Assert.Equal("PopupMenu", menu.gameObject.name);
        Assert.False(page.isFocusedMain);
        page.OnClickOptionMenu();                   // the page under it takes no clicks
        UIMgr quest = UIMgr.AddPage("PopupQuest");
        Assert.Same(quest, UIMgr.focused);
        game.Wait(0.1f);
        Assert.Equal(BData.GetStrings("PopupQuest"), ((PopupQuest)quest).textTitle.text);

        Escape();
        Assert.Same(menu, UIMgr.focused);
        Escape();                                   // the page does not take the same back again
        Assert.Same(page, UIMgr.focused);
        // With both popups closed, the page is the only entry left in the list.
        Assert.Equal(new UIMgr[] { page }, UIMgr.listPage);

        UIMgr.AddPage("PopupRecipe");
        // Closing the recipe popup from the top hands the main focus back to the page.
        UIMgr.RemoveTop();
        Assert.True(page.isFocusedMain);
    }

    [Fact]
    public void AYesToSkipBuildDropsTheQueuedRoomAndANoLeavesIt()
    {
        var game = Game.NewRun();
        var page = pageDefence.obj;
        // The start option of two traps queues them for building.
        page.InitStartOptionEvnet(new List<StartOptionData> { BData.GetStartOption(EventKey.eStartOptionTrap) });
        // Picking the trap option switches the page to building and queues two entries; the second
        // is kept to compare after the skip.
        page.listEventItem.First(i => i.gameObject.activeSelf).OnClick();
        Assert.Equal(UIActionType.eDungeonSet, GC.eDungeonUIType);
        var second = GC.listDungeonSetData[1];

        page.SkipBuild();
        var msg = Assert.IsType<MsgBox>(UIMgr.focused);
        Assert.Equal(BData.GetStrings("UI0162"), msg.textMsg.text);
        Assert.True(msg.goYesNo.activeSelf);
        msg.OnNo();
        Assert.Same(page, UIMgr.focused);
        // No leaves both queued entries in place.
        Assert.Equal(2, GC.listDungeonSetData.Count);

        page.SkipBuild();
        ((MsgBox)UIMgr.focused).OnYes();
        Assert.Same(page, UIMgr.focused);
        // Yes drops only the first queued room; the remaining one is shown on the left card and
        // building mode stays on.
        Assert.Equal(new[] { second }, GC.listDungeonSetData);
        Assert.Equal(UIActionType.eDungeonSet, GC.eDungeonUIType);
        Assert.Equal(BData.GetRoom(second.eRoomID).strName, page.itemLeftCard.textName.text);
    }

    [Fact]
    public void ASelectorCardIsPickedAloneWhileTheDemonLordComposeTakesTwo()
    {
        var game = Game.NewRun();
        var page = pageDefence.obj;
        page.LoadActionCardStore(ActionStoreKey.eBuildPack);
        // Only active items that carry a ScrollItemCard count; the build pack shows three of them.
        var cards = page.listCardSelectItem.Select(g => g.GetComponent<ScrollItemCard>()).Where(c => c != null && c.gameObject.activeSelf).ToList();
        Assert.Equal(3, cards.Count);

        cards[0].OnClick();
        cards[1].OnClick();
        // Picking the second card unpicks the first, so one card stays picked and the save button
        // shows.
        Assert.Equal(new[] { false, true, false }, cards.Select(c => c.isClick));
        Assert.True(page.goCardSelectSave.activeSelf);
        cards[1].OnClick();                         // a second click takes the pick back
        Assert.DoesNotContain(cards, c => c.isClick);
        Assert.False(page.goCardSelectSave.activeSelf);
        cards[2].OnClick();
        page.OnSelectCard();
        // The single queued room is the card picked last.
        Assert.Equal(cards[2].textName.text, BData.GetRoom(GC.listDungeonSetData.Single().eRoomID).strName);
        Assert.Equal(UIActionType.eDungeonSet, GC.eDungeonUIType);

        // Three new player monsters fill the compose list.
        for (int i = 0; i < 3; i++)
            GC.CreateNewPlayerMonster(GC.GetNewPlayerMonsterData(1));
        page.LoadActionCardStore(ActionStoreKey.eMWCompose);
        var mons = page.listMWComposeMon.Where(c => c.gameObject.activeSelf).ToList();
        Assert.Equal(3, mons.Count);
        foreach (var card in mons)
            card.OnClick();                         // a third pick is refused
        Assert.Equal(new[] { true, true, false }, mons.Select(c => c.isClick));
        // Only the two accepted picks are kept, and the confirm button shows.
        Assert.Equal(2, page.listComposeMon.Count);
        Assert.True(page.goMWComposeConfirm.activeSelf);
        // Clearing the picks also empties the compose list and hides the confirm button.
        page.AllCardUnClick();
        Assert.DoesNotContain(mons, c => c.isClick);
        Assert.Empty(page.listComposeMon);
        Assert.False(page.goMWComposeConfirm.activeSelf);
    }
}
