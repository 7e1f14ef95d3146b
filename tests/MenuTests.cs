/*
 * Drives the defence page of a fresh run through its top-bar menus, relics, popups, tooltips,
 * tutorials, rebirth store, sound options and sort and scroll helpers, then asserts on what the
 * player would see. Each test builds its own Game, so player data, options and the persistent-data
 * folder start new every time. Tests reach the page through the static pageDefence.obj and the
 * popup on top through UIMgr.focused. Time moves only through Wait, Tap or a frame, so animations,
 * popups and scene loads need one of these before their results are checked.
 */
using System.Collections.Generic;
using System.Linq;
using CC;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The top-bar menus, relics, popups, tooltips, tutorials, the rebirth store and settings.</summary>
public class MenuTests
{
    /// <summary>
    /// The page reads the key only when a frame runs, so each press is followed by exactly one
    /// Program.Frame before the caller asserts.
    /// </summary>
    static void Escape()
    {
        Input.SetKey(KeyCode.Escape);
        Program.Frame();
    }

    /// <summary>
    /// Hidden cards are left out and order follows the list as displayed, so asserts compare the
    /// visible sort order.
    /// </summary>
    static List<string> Names(IEnumerable<ScrollItemCard> cards) =>
        cards.Where(c => c.gameObject.activeSelf).Select(c => c.textName.text).ToList();

    /// <summary>
    /// Passing false skips inactive children and empty strings are dropped, so index 0 is the first
    /// visible non-empty text, which serves as a popup's title.
    /// </summary>
    static List<string> Texts(Component root) =>
        root.GetComponentsInChildren<Text>(false).Select(t => t.text).Where(t => t != "").ToList();

    /// <summary>
    /// Returns the new monster's uID, which GetPlayerMonster takes back.
    /// </summary>
    static long AddMonster(short sID) => GC.CreateNewPlayerMonster(GC.GetNewPlayerMonsterData(sID));

    // ---- the top-bar menus ----

    [Fact]
    public void TopBarMenusOpenOverTheScreenAndBackRestoresIt()
    {
        Game.NewRun();
        var page = pageDefence.obj;
        // Prisoner id 10001 is expected to be listed as "Villager", with "Prisoner" as its
        // sub-label.
        GC.CreateNewPlayerPrisoner(10001);

        // Opening a top menu hides the action-event panel and shows the rollback button.
        page.OnClickDungeonMenu();
        Assert.False(page.goUIActionEvent.activeSelf);
        Assert.Equal("Dungeon Info", page.txtMenuTitle.text);
        Assert.True(page.topMenuRollbackButton.activeSelf);

        page.OnClickPrisonerListMenu();
        Assert.True(page.goUIMonsterList.activeSelf);
        Assert.Equal("Prisoners", page.textMonsterTitle.text);
        Assert.Equal(new[] { "Villager" }, Names(page.listMonsterLists));
        Assert.Equal("Prisoner", page.listMonsterLists[0].textSub.text);

        // Switching from one menu to another swaps their panels directly, without going back
        // first.
        page.OnClickActionCardMenu();
        Assert.True(page.goUIMiniMap.activeSelf);
        Assert.False(page.goUIMonsterList.activeSelf);

        // Going back restores the screen from before the first menu, including the eStartOption UI
        // type a new run starts on.
        page.OnBack();
        Assert.True(page.goUIActionEvent.activeSelf);
        Assert.False(page.goUIMiniMap.activeSelf);
        Assert.False(page.topMenuRollbackButton.activeSelf);
        Assert.Equal(UIActionType.eStartOption, GC.eDungeonUIType);
    }

    [Fact]
    public void TheMonsterListIsSortedAndItsSortButtonCyclesTheOrder()
    {
        Game.NewRun();
        var page = pageDefence.obj;
        // Ids 13 and 1 appear as "Red Wyvern" and "Goblin"; the default HP order puts the wyvern
        // first.
        AddMonster(13);
        AddMonster(1);

        page.OnClickMonsterListMenu();
        // The demon lord's own card is shown apart from the list of monsters.
        Assert.Equal("Lilith", page.MWMonsterLists.textName.text);
        Assert.Equal("HP", page.BtTextMonsterList.text);
        Assert.Equal(new[] { "Red Wyvern", "Goblin" }, Names(page.listMonsterLists));

        var labels = new List<string>();
        // Four presses move the order from HP through ATK, DEF and Level to Acquired; under
        // Acquired the goblin is listed first.
        for (int i = 0; i < 4; i++)
        {
            page.SortMonsterList();
            labels.Add(page.BtTextMonsterList.text);
        }
        Assert.Equal(new[] { "ATK", "DEF", "Level", "Acquired" }, labels);
        Assert.Equal(new[] { "Goblin", "Red Wyvern" }, Names(page.listMonsterLists));

        // The list opens again on the order last chosen; Grade wraps back to HP.
        page.OnBack();
        page.OnClickMonsterListMenu();
        Assert.Equal("Acquired", page.BtTextMonsterList.text);
        // Two presses from Acquired land on HP, which puts the wyvern first again.
        page.SortMonsterList();
        page.SortMonsterList();
        Assert.Equal("HP", page.BtTextMonsterList.text);
        Assert.Equal(new[] { "Red Wyvern", "Goblin" }, Names(page.listMonsterLists));
    }

    [Fact]
    public void EscapeDoesWhatThePageTableSaysOnEachScreen()
    {
        Game.NewRun();
        var page = pageDefence.obj;

        // A top menu: Escape rolls back (the dungeon menu's eNone, the lists' second click).
        page.OnClickDungeonMenu();
        // In the dungeon menu a single Escape goes straight back to the action-event screen.
        Escape();
        Assert.True(page.goUIActionEvent.activeSelf);
        page.OnClickMonsterListMenu();
        Escape();
        Assert.False(page.goUIMonsterList.activeSelf);
        Assert.True(page.goUIActionEvent.activeSelf);

        // Screens without an entry of their own open the option menu, which Escape closes again.
        page.OnClickActionCardMenu();
        // The mini map has no Escape entry of its own, so the option menu opens over it while the
        // mini map stays shown.
        Escape();
        Assert.Equal("PopupMenu", UIMgr.focused.gameObject.name);
        Assert.True(page.goUIMiniMap.activeSelf);
        Escape();
        Assert.Same(page, UIMgr.focused);
        Assert.True(page.goUIMiniMap.activeSelf);
        page.OnBack();

        // The card selector asks to skip its pick while the skip button shows.
        page.LoadActionCard(TaskKey.eTreasure);
        Assert.True(page.goCardSkip.activeSelf);
        Escape();
        // The skip question is the UI0176 string, shown in a message box that takes focus.
        Assert.Equal(BData.GetStrings("UI0176"), Assert.IsType<MsgBox>(UIMgr.focused).textMsg.text);
    }

    [Fact]
    public void TheRollbackSnapshotIsTakenByTheFirstMenuOpened()
    {
        Game.NewRun();
        var page = pageDefence.obj;
        // The build cursor of one area stands for the screen state the snapshot must keep.
        var cursor = page.dictArea.Values.First().goBuildChk;
        cursor.SetActive(true);
        // The button is disabled before any menu opens, so the snapshot records it as disabled;
        // re-enabling it later shows that going back restores the recorded value.
        page.btnTopBarDungeon.interactable = false;

        // Switching menus keeps the first snapshot; the dungeon menu hides the area cursors.
        page.OnClickMonsterListMenu();
        page.OnClickDungeonMenu();
        Assert.False(cursor.activeSelf);
        page.btnTopBarDungeon.interactable = true;
        page.OnClickActionCardMenu();
        // Cursor shown and button disabled again: the restore came from the snapshot taken at the
        // first menu, not from the later switches.
        page.OnBack();
        Assert.True(page.goUIActionEvent.activeSelf);
        Assert.True(cursor.activeSelf);
        Assert.False(page.btnTopBarDungeon.interactable);

        // After a rollback the next menu takes a new snapshot of the screen shown then.
        page.SettingUI(UIActionType.eMonsterSet);
        page.OnClickDungeonMenu();
        page.OnBack();
        Assert.True(page.goUIMonsterSet.activeSelf);
        Assert.False(page.goUIActionEvent.activeSelf);
        Assert.Equal(UIActionType.eMonsterSet, GC.eDungeonUIType);
    }

    // ---- relics ----

    [Fact]
    public void ARelicFromATreasureCardPlaysItsAnimationAClickSkipsAndTheInventoryListsIt()
    {
        var game = Game.NewRun();
        var page = pageDefence.obj;
        page.LoadActionCard(TaskKey.eTreasure);
        // The card selector keeps its card objects and shows only some of them; a treasure card is
        // expected to offer three relics.
        var cards = page.listCardSelectItem.Where(c => c.activeSelf).Select(c => c.GetComponent<ScrollItemCard>()).ToList();
        Assert.Equal(3, cards.Count);
        Assert.All(cards, c => Assert.Equal("Relic", c.textSub.text));

        // A non-repeatable relic (bRepaet false) is picked so that gaining it again below tests
        // the held-once rule.
        var card = cards.First(c => !BData.dictRelic.Values.Single(r => r.strName == c.textName.text).bRepaet);
        card.OnClick();
        page.OnSelectCard();
        // Single also asserts that exactly one relic is held after the pick.
        var eRelic = GC.current.dictRelic.Keys.Single();
        Assert.Equal(BData.GetRelic(eRelic).strName, card.textName.text);
        // While the relic animation plays, the under-screen shows and grTopbar is disabled.
        Assert.True(page.imgTopUnderScreen.gameObject.activeSelf);
        Assert.False(page.grTopbar.enabled);

        // After half a second a tap ends the animation and gives the top bar and action-event
        // screen back.
        game.Wait(0.5f);
        game.Tap();
        Assert.False(page.imgTopUnderScreen.gameObject.activeSelf);
        Assert.True(page.grTopbar.enabled);
        Assert.True(page.goUIActionEvent.activeSelf);

        // Held once; only the repeatable ones are gained again, and counted.
        page.GetRelic(eRelic);
        // Gaining a relic already held starts no animation and keeps its count at 1.
        Assert.False(page.imgTopUnderScreen.gameObject.activeSelf);
        Assert.Equal(1, GC.GetRelicCount(eRelic));
        // Each life potion plays its animation, and a tap ends it before the next gain.
        page.GetRelic(RelicKey.eLifePotion);
        game.Tap();
        page.GetRelic(RelicKey.eLifePotion);
        game.Tap();
        Assert.Equal(2, GC.GetRelicCount(RelicKey.eLifePotion));

        // The inventory popup needs a short wait before it is focused.
        page.OnClickRelicInvenMenu();
        game.Wait(0.1f);
        var inven = Assert.IsType<popupRelicInven>(UIMgr.focused);
        var rows = inven.listRelic.Where(r => r.gameObject.activeSelf).ToList();
        Assert.Equal(2, rows.Count);
        // Of the two rows, only the relic held twice shows a count.
        Assert.Equal(new[] { "2" }, rows.Where(r => r.goCount.activeSelf).Select(r => r.textCount.text));

        // Clicking a row marks it and shows its tooltip; clicking another row unmarks the first.
        rows[0].OnClick();
        Assert.True(rows[0].isClick);
        Assert.Contains("Relic : " + BData.GetRelic(eRelic).strName, Texts(GC.tooltipScroll));
        rows[1].OnClick();
        Assert.False(rows[0].isClick);
        Assert.Contains("Relic : Life Potion", Texts(GC.tooltipScroll));
        // Escape closes the relic tooltip.
        Escape();
        Assert.False(GC.tooltipScroll.gameObject.activeSelf);
    }

    [Fact]
    public void RelicEffectsExpandTheDungeonRemoveShrinesUpgradeRoomsAndFinishBooks()
    {
        Game.NewRun();
        var page = pageDefence.obj;
        var areas = GC.current.dictAreaBlueprint.Values;
        var darkRoad = areas.Single(a => a.eRoomID == RoomKey.eDarkRoad);
        var empty = areas.Where(a => a.eRoomID == RoomKey.eNone).ToList();
        // One altar and one fight room fill two empty areas; RefreshDungeon rebuilds the page's
        // rooms from that data.
        GC.CreateNewPlayerRoom(empty[0].uID, GC.GetNewPlayerRoom(RoomKey.eAltar));
        GC.CreateNewPlayerRoom(empty[1].uID, GC.GetNewPlayerRoom(BData.dictRoomKind.Values.First(r => r.eRoomType == RoomType.eFight).eRoomKey));
        page.RefreshDungeon();

        // Expanding widens the dark road to 4 and brings the area count to 13, both in the player
        // data and on the page.
        page.GetRelic(RelicKey.eDungeonExpand);
        Assert.Equal(4, darkRoad.nGridX);
        Assert.Equal(13, areas.Count);
        Assert.Equal(13, page.dictArea.Count);
        // The top expansion adds a row: 17 areas, with the maximum dungeon Y raised to 2.
        page.GetRelic(RelicKey.eDungeonExpandTop);
        Assert.Equal(17, page.dictArea.Count);
        Assert.Equal(2, GC.current.nNowMaxDungeonY);

        // Removing shrines clears the altar from the player's areas and from the page's rooms.
        page.GetRelic(RelicKey.eRemoveAllShrine);
        Assert.DoesNotContain(areas, a => a.eRoomID == RoomKey.eAltar);
        Assert.DoesNotContain(page.dictRoom.Values, r => r.eRoom == RoomKey.eAltar);

        // With the altar gone, the fight room is the only room left, and it is upgraded exactly
        // once.
        page.GetRelic(RelicKey.eUnknowRelic4);
        Assert.True(GC.GetPlayerAreaData(empty[1].uID).bRoomUpgrade);
        Assert.Equal(1, areas.Count(a => a.bRoomUpgrade));

        // Books: one more read of a random book; a book one read short is finished.
        GC.AddBook(BookKey.eArtOfWar, 0);
        // The book is added with 0 reads; one random read makes its total read count 1.
        page.GetRelic(RelicKey.eCompleteRandomBook);
        Assert.Equal(1, GC.GetPlayerBook(BookKey.eArtOfWar).nTotalReadCnt);
        page.GetRelic(RelicKey.eReduceReadCount);
        Assert.True(GC.isBookRead(BookKey.eArtOfWar));
    }

    // ---- popups opened by name ----

    [Fact]
    public void PopupsOpenedByNameOpenTheirPageAndCloseOnBack()
    {
        var game = Game.NewRun();
        var page = pageDefence.obj;
        // Each entry holds an opener, the game object name of the popup it should open, and that
        // popup's first visible text.
        var openers = new (System.Action open, string name, string title)[]
        {
            (page.OnClickOptionMenu, "PopupMenu", "Menu"), (page.OnClickQuestInvenMenu, "PopupQuest", "Quests"),
            (page.OnClickRecipeMenu, "PopupRecipe", "Monster Recipes"), (page.CallDungeonInfo, "PopupDungeonInfo", "Dungeon Info"),
            (page.ShowBattleInfo, "PopupBattleInfo", "Battle Info"), (() => page.OnClickNightMenu("PopupRecipe"), "PopupRecipe", "Monster Recipes"),
        };
        // Each popup is closed with Escape before the next opens, so focus returns to the page
        // between entries.
        foreach (var (open, name, title) in openers)
        {
            open();
            game.Wait(0.1f);
            Assert.Equal(name, UIMgr.focused.gameObject.name);
            Assert.Equal(title, Texts(UIMgr.focused)[0]);
            Escape();
            Assert.Same(page, UIMgr.focused);
        }

        // The difficulty: one card for each kind of hero upgrade taken, with its count.
        GC.current.dictHeroUpgrade.Add(1, new PlayerHeroUpgradeData { uID = 1, eKey = HeroUpgradeKey.eHeroImmuneBurn });
        // The uIDs are dictionary keys and must differ; two burn upgrades and one poison upgrade
        // make two kinds.
        GC.current.dictHeroUpgrade.Add(2, new PlayerHeroUpgradeData { uID = 2, eKey = HeroUpgradeKey.eHeroImmuneBurn });
        GC.current.dictHeroUpgrade.Add(3, new PlayerHeroUpgradeData { uID = 3, eKey = HeroUpgradeKey.eHeroImmunePoison });
        page.OnClickDifficultMenu();
        var diff = Assert.IsType<PopupDifficult>(UIMgr.focused);
        // The level label is "Lv." followed by the current difficulty.
        Assert.Equal("Lv." + GC.nDifficult, diff.textLevel.text);
        var cards = diff.listHeroUpgrade.Where(c => c.gameObject.activeSelf).ToList();
        Assert.Equal(2, cards.Count);
        Assert.Equal(new[] { "2" }, cards.Where(c => c.rtHeroCardCnt.gameObject.activeSelf).Select(c => c.textHeroCardCnt.text));
        Escape();

        // In challenge mode the challenge page opens instead, with its battle-mode tutorial the first time.
        GC.current.eBattleMode = BattleMode.eChallenge;
        // Challenge key eChoiceAB at difficulty 2 is expected to show as "Either Or" and "Lv.2".
        GC.current.eChallengeBatteKey = ChallengeBattleKey.eChoiceAB;
        GC.current.nChallengeBattleDiff = 2;
        page.OnClickDifficultMenu();
        var challenge = Assert.IsType<PopupChallengeBattle>(UIMgr.focused);
        Assert.Equal(new[] { "Either Or", "Lv.2" }, new[] { challenge.textName.text, challenge.textLevel.text });
        Assert.True(challenge.tutorial.goTutorial.activeSelf);
        Assert.Equal("Battle Mode", challenge.tutorial.textTitle.text);
        // The battle-mode tutorial has a single page, so Next closes it.
        challenge.tutorial.OnClickTutorialNextButton();
        Assert.False(challenge.tutorial.goTutorial.activeSelf);
        Escape();
        Assert.Same(page, UIMgr.focused);
        // On the second opening the tutorial is not shown again, but its button still brings it
        // up.
        page.OnClickDifficultMenu();
        challenge = Assert.IsType<PopupChallengeBattle>(UIMgr.focused);
        Assert.False(challenge.tutorial.goTutorial.activeSelf);
        challenge.tutorial.ClickTutorialButton();
        Assert.Equal("Battle Mode", challenge.tutorial.textTitle.text);
    }

    // ---- tooltips ----

    static List<string> TooltipRows() =>
        GC.tooltipScroll.listItem.Where(i => i.gameObject.activeSelf).Select(i => i.txtName.text).ToList();

    [Fact]
    public void ACardTooltipListsItsTagsBesideTheCardAndClosesOnAClickOrEscape()
    {
        var game = Game.NewRun();
        var page = pageDefence.obj;
        // Monster id 2 is given two skills; the tooltip lists each skill, and the Burn tag follows
        // Fire Spit.
        GC.CreateNewPlayerMonster(GC.GetNewPlayerMonsterData(2, 0, -1, new List<SkillKey> { SkillKey.eFireImp, SkillKey.eFlameHound }));
        page.OnClickMonsterListMenu();
        var card = page.listMonsterLists.First(c => c.gameObject.activeSelf);

        card.OnClick();
        Assert.Equal(new[] { "Skill : Fire Spit", "Burn", "Skill : Flame Fang" }, TooltipRows());
        // The tooltip is parented to the top board with a top-left pivot (0, 1).
        var rt = GC.tooltipScroll.rtTooltip;
        Assert.Same(page.rtTopBoard, rt.parent);
        Assert.Equal(new Vector2(0, 1), rt.pivot);
        // A tap closes the tooltip; after two clicks on the same card it is still open.
        game.Tap();
        Assert.False(GC.tooltipScroll.gameObject.activeSelf);

        card.OnClick();
        card.OnClick();
        Assert.True(GC.tooltipScroll.gameObject.activeSelf);
        Escape();
        Assert.False(GC.tooltipScroll.gameObject.activeSelf);
    }

    [Fact]
    public void TooltipRowsComeOnceForEachTag()
    {
        Game.NewRun();
        var page = pageDefence.obj;

        // The text mixes key names, bracketed tags, a braced tag and repeated entries; each tag
        // yields a single row, in the order asserted.
        GC.SetTooltip("RelicKeyeBiteVampAffect [Vamp] SkillKeyeShieldBash,SkillKeyeShieldBash, [Armor] [RoomeAltar][RoomeAltar] {Bite}",
            page.rtTopBoard, page.rtTopBoard);
        Assert.Equal(new[] { "Vamp", "Bite", "Armor", "Skill : Shield Bash", "Altar" }, TooltipRows());

        // A tag that matches nothing hides the tooltip.
        GC.SetTooltip("no tag", page.rtTopBoard, page.rtTopBoard);
        Assert.False(GC.tooltipScroll.gameObject.activeSelf);
    }

    // ---- tutorials ----

    [Fact]
    public void TutorialsShowOnceAndNextAndBackPageThroughThem()
    {
        Game.NewRun();
        var page = pageDefence.obj;

        // The first dungeon card shows a one-page tutorial titled "Dungeon", with no Next button.
        page.LoadActionCard(TaskKey.eDungeon);
        Assert.True(page.goTutorial.activeSelf);
        Assert.Equal("Dungeon", page.textTitle.text);
        Assert.False(page.goTutoNextButton.activeSelf);
        page.OnClickTutorialNextButton();
        Assert.False(page.goTutorial.activeSelf);
        // Loaded a second time, the card shows no tutorial, but the tutorial button remains.
        page.LoadActionCard(TaskKey.eDungeon);
        Assert.False(page.goTutorial.activeSelf);
        Assert.True(page.goTutorialButton.activeSelf);

        // The card tree's tutorial was kept as seen when the run started; its button shows it.
        page.SettingUI(UIActionType.eActionCardTree);
        Assert.False(page.goTutorial.activeSelf);
        page.ClickTutorialButton();
        // The card-tree tutorial has three pages: UI0226 first, UI0228 last, with Next hidden on
        // the last page and Back hidden on the first.
        var seen = new List<string> { page.TextTutorial.text };
        Assert.False(page.goTutoBackButton.activeSelf);
        page.OnClickTutorialNextButton();
        Assert.True(page.goTutoBackButton.activeSelf);
        page.OnClickTutorialNextButton();
        seen.Add(page.TextTutorial.text);
        Assert.False(page.goTutoNextButton.activeSelf);
        Assert.Equal(new[] { BData.GetStrings("UI0226"), BData.GetStrings("UI0228") }, seen);
        page.OnClickTutorialBackButton();
        page.OnClickTutorialBackButton();
        Assert.Equal(BData.GetStrings("UI0226"), page.TextTutorial.text);
        Assert.False(page.goTutoBackButton.activeSelf);
        // Back on the first page closes the tutorial.
        page.OnClickTutorialBackButton();
        Assert.False(page.goTutorial.activeSelf);
    }

    // ---- the rebirth store ----

    static PopupRebirthStore OpenStore(Game game)
    {
        // The store is opened by name and needs a short wait before it is focused; the type assert
        // names the wrong popup if another one opens.
        pageDefence.obj.OnClickNightMenu("PopupRebirthStore");
        game.Wait(0.1f);
        return Assert.IsType<PopupRebirthStore>(UIMgr.focused);
    }

    /// <summary>
    /// Single fails unless exactly one visible row carries the key.
    /// </summary>
    static ScrollItemMaseogStore Row(PopupRebirthStore store, ValueKey eKey) =>
        store.listItem.Single(r => r.gameObject.activeSelf && r.eKey == eKey);

    [Fact]
    public void MaseogFromAFinishedRunBuysARebirthItemWhichTakesEffectInTheRun()
    {
        var game = Game.NewRun();
        // Ending the run must award some maseog, which carries over into the next run started from
        // the title.
        pageDefence.obj.GameOver();
        var over = Assert.IsType<PopupGameOver>(UIMgr.focused);
        long uMaseog = GC.current.uMaseog;
        Assert.True(uMaseog > 0);
        over.OnClickClose();
        game.Wait(3f);
        game.Page<pageTitle>().OnClickNewGame();
        game.Page<pageTitle>().SelectMawang(MawangKey.eMWTest);
        game.Page<pageTitle>().SelectLevel(1);
        game.Wait(3f);

        var store = OpenStore(game);
        // The store shows the maseog with N0 grouping.
        Assert.Equal(uMaseog.ToString("N0"), store.textMaseog.text);
        var pack = Row(store, ValueKey.eRebirthPack1);
        // The pack costs 1 and none of its 35 items are bought yet.
        Assert.Equal(new[] { "Rebirth Pack", "1", "(0/35)" }, new[] { pack.textName.text, pack.textPrice.text, pack.textCnt.text });
        Assert.True(pack.btn.interactable);
        var skin = Row(store, ValueKey.eMWIfrit);
        // The skin row shows no maseog price, and Buy stays disabled until a row is selected.
        Assert.Equal("", skin.textPrice.text);
        Assert.False(store.btnBuy.interactable);

        // One row is selected at a time.
        skin.OnClick();
        pack.OnClick();
        Assert.False(skin.isClick);
        Assert.True(store.btnBuy.interactable);

        // Buying spends 1 and records one item from the pack with value 1; that item then counts
        // as bought.
        store.OnClickBuy();
        Assert.Equal((uMaseog - 1).ToString("N0"), store.textMaseog.text);
        Assert.Equal("(1/35)", pack.textCnt.text);
        var bought = GC.GetPlayerRebirthStoreData(ValueKey.eRebirthPack1).dictDetail.Single(d => d.Value == 1).Key;
        Assert.True(GC.CheckBuyRebirthStoreItem(bought));

        // The real-money offer stays unbought: the store answers unpaid.
        skin.OnClick();
        // Without a paid answer from the store, neither the skin nor its shop purchase is
        // recorded.
        store.OnClickBuy();
        Assert.False(GC.CheckBuyRebirthStoreItem(ValueKey.eMWIfrit));
        Assert.False(GC.CheckShopPurchase(ShopID.eMWIfrit));
    }

    [Fact]
    public void TheRebirthStoreSellsOnlyWhatCanStillBeBought()
    {
        var game = Game.NewRun();
        var record = new PlayerRebirthStoreData();
        GC.current.dictRebirthStore.Add(ValueKey.eRebirthPack1, record);
        // Every item of the first pack is set to its maximum except eStartRelic, which stays at 0,
        // giving 34 of 35.
        foreach (var eKey in BData.listRebirthStorePack[0].listDetail)
            record.dictDetail[eKey] = eKey == ValueKey.eStartRelic ? 0 : BData.GetRebirthStore(eKey).nMax;
        GC.current.uMaseog = 3;

        var store = OpenStore(game);
        var pack = Row(store, ValueKey.eRebirthPack1);
        Assert.Equal("(34/35)", pack.textCnt.text);
        // The two rows are asserted in opposite states: eOriInheritMonster cannot be bought,
        // eOriTania still can.
        Assert.False(Row(store, ValueKey.eOriInheritMonster).btn.interactable);
        Assert.True(Row(store, ValueKey.eOriTania).btn.interactable);

        // The one item left is the one bought; then the pack is sold out.
        pack.OnClick();
        store.OnClickBuy();
        Assert.Equal(1, record.dictDetail[ValueKey.eStartRelic]);
        pack = Row(store, ValueKey.eRebirthPack1);
        // The sold-out pack is greyed and disabled; a further click and Buy leave the maseog at 2,
        // down from 3 by the one purchase.
        Assert.False(pack.btn.interactable);
        Assert.Equal(Color.gray, pack.imgItemThumb.color);
        pack.OnClick();
        store.OnClickBuy();
        Assert.Equal(2, GC.current.uMaseog);

        // A purchase the store answers paid records the offer and its items; the original skin goes with the demon lord.
        Purchaser.single.SetPurchase(ShopID.eMWIfrit);
        Row(store, ValueKey.eMWIfrit).OnClick();
        store.OnClickBuy();
        Assert.True(GC.CheckShopPurchase(ShopID.eMWIfrit));
        Assert.True(GC.CheckBuyRebirthStoreItem(ValueKey.eOriTania));
        Assert.False(Row(store, ValueKey.eMWIfrit).btn.interactable);
        Assert.False(Row(store, ValueKey.eOriTania).btn.interactable);

        // The start relic takes effect in the next run.
        pageDefence.obj.GameOver();
        UIMgr.focused.OnClickClose();
        game.Wait(3f);
        game.Page<pageTitle>().OnClickNewGame();
        game.Page<pageTitle>().SelectMawang(MawangKey.eMWTest);
        game.Page<pageTitle>().SelectLevel(1);
        game.Wait(3f);
        // The next run starts holding exactly one relic.
        Assert.Single(GC.current.dictRelic);
    }

    // ---- settings and sorting ----

    [Fact]
    public void TheSoundOptionsApplyToThePagesAudio()
    {
        Game.NewRun();
        var page = pageDefence.obj;
        // Both volumes apply to the page's audio sources; muting sets both to 0.
        GC.option.fBgmVolume = 0.4f;
        GC.option.fEffectVolume = 0.7f;
        page.SetOptionValue();
        Assert.Equal(new[] { 0.4f, 0.7f }, new[] { page.aBgmAudio.volume, page.aEffectAudio.volume });
        GC.option.bMute = true;
        page.SetOptionValue();
        Assert.Equal(new[] { 0f, 0f }, new[] { page.aBgmAudio.volume, page.aEffectAudio.volume });
    }

    [Fact]
    public void SortMgrCyclesItsSortsAndAppliesThem()
    {
        Game.NewRun();
        var page = pageDefence.obj;
        AddMonster(13);
        // Level 5 puts the goblin first under the Level sort, reached at the third press (i == 2).
        var goblin = GC.GetPlayerMonster(AddMonster(1));
        goblin.nLevel = 5;
        page.SettingUI(UIActionType.eViewCardList);
        page.InitPlayerCardList(CardCmd.eMonUpgrade);
        var sort = page.mgrSortPlayerCardList;
        // The player card list starts on HP, wyvern first; six presses run the full cycle back to
        // HP.
        Assert.Equal("HP", sort.textSort.text);
        Assert.Equal(new[] { "Red Wyvern", "Goblin" }, Names(page.listPlayerCardItem));

        var labels = new List<string>();
        for (int i = 0; i < 6; i++)
        {
            page.SortPlayerCardList();
            labels.Add(sort.textSort.text);
            if (i == 2)
                Assert.Equal(new[] { "Goblin", "Red Wyvern" }, Names(page.listPlayerCardItem));
        }
        Assert.Equal(new[] { "ATK", "DEF", "Level", "Grade", "Acquired", "HP" }, labels);
    }

    [Fact]
    public void ScrollPickMgrShowsTheEdgeMarkersWhereTheViewCanStillMove()
    {
        var game = new Game("1_Title");
        // A bare scroll view carrying ScrollPickMgr is built on the title scene, with no run
        // needed.
        var pick = EngineLoop.Build("ScrollView", new[] { typeof(ScrollPickMgr) }).GetComponent<ScrollPickMgr>();
        pick.sr.vertical = false;
        pick.sr.viewport.sizeDelta = new Vector2(300, 100);
        // Content three times as wide as the viewport, scrolled to the left edge, can still move
        // right only.
        pick.sr.content.sizeDelta = new Vector2(900, 100);
        pick.sr.horizontalNormalizedPosition = 0f;
        game.Wait(0.1f);
        // The markers are read in the order left, right, top.
        bool[] Markers() => new[] { pick.rtLeftPick.gameObject.activeSelf, pick.rtRightPick.gameObject.activeSelf, pick.rtTopPick.gameObject.activeSelf };
        Assert.Equal(new[] { false, true, false }, Markers());

        // MoveMax scrolls over time, so the wait lets it reach position 1; OnChangeScroll then
        // updates the markers.
        pick.MoveMax();
        game.Wait(0.5f);
        Assert.Equal(1f, pick.sr.horizontalNormalizedPosition);
        pick.OnChangeScroll();
        Assert.Equal(new[] { true, false, false }, Markers());
        // From the middle the view can move both ways, so both side markers show.
        pick.sr.horizontalNormalizedPosition = 0.5f;
        pick.OnChangeScroll();
        Assert.Equal(new[] { true, true, false }, Markers());

        // Content that fits the view needs no marker.
        pick.sr.content.sizeDelta = new Vector2(200, 100);
        pick.OnChangeScroll();
        Assert.Equal(new[] { false, false, false }, Markers());
    }
}
