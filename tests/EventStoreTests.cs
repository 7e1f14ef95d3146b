/*
 * Drives the game's action-card screens through their UI objects in xUnit facts: events and their
 * command strings, the dealer store and its rising prices, monster sale, room and monster special
 * modifications, the dark dealer's awakening, decadence and sacrifice, and torture. Most facts
 * start at the task tree with Game.ToTree and set gold, souls, rooms, monsters or prisoners
 * directly through GC. They then take a card with Pick and click through the page's items, using
 * game.Wait so timed transitions finish before asserting. The helpers share the static page
 * property. Build, Monster and Prisoner return the uID of what they create, which later asserts
 * look up.
 */
using System;
using System.IO;
using System.Linq;
using CC;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

using Random = UnityEngine.Random;

/// <summary>Action events, the dealer store, monster sale, special modification, the dark dealer and torture.</summary>
public class EventStoreTests
{
    /// <summary>
    /// This is an expression-bodied property, so it reads pageDefence.obj on every access; after a
    /// scene reload it returns whatever instance pageDefence.obj then holds.
    /// </summary>
    static pageDefence page => pageDefence.obj;

    // The player picks a card of the next row of the tree, made eKey, and takes it; a seed set
    // just before the take fixes its rolls.
    internal static void Pick(Game game, TaskKey eKey, int nSeed = -1)
    {
        // The card goes into column 0 of the row just past the current one; with nNowTaskTreeY at
        // 2, eKey is written to [0, 3].
        int y = GC.nNowTaskTreeY + 1;
        GC.current.eTaskTree[0, y] = eKey;
        // The tree is rebuilt from eTaskTree so the card list reflects the key just written.
        page.actionTreeCanvas.InitActionTree(true);
        // First throws if no active card sits at column 0 of that row, which fails the fact.
        page.actionTreeCanvas.listCard.First(c => c.gameObject.activeSelf && c.nX == 0 && c.nY == y).OnClick();
        // Seeding happens after the card is selected and before it is taken, so rolls made while
        // taking it come from the known seed; the default of -1 leaves Random untouched.
        if (nSeed >= 0) Random.InitState(nSeed);
        page.selectActionCard.OnClick();
        game.Wait(2f);
    }

    // A seed whose first draw passes the test.
    static int Seed(Func<bool> draw) => Enumerable.Range(0, 1000).First(s => { Random.InitState(s); return draw(); });

    // A room built on an empty area of the dungeon.
    internal static long Build(RoomKey eKey)
    {
        // An area whose eRoomID is eNone counts as empty; First throws if none is left.
        long uID = GC.current.dictAreaBlueprint.Values.First(a => a.eRoomID == RoomKey.eNone).uID;
        GC.CreateNewPlayerRoom(uID, GC.GetNewPlayerRoom(eKey));
        // Both refreshes run so the dungeon view and top bar show the new room before anything
        // reads them.
        page.RefreshDungeon();
        page.RefreshTopBar();
        // The area's uID is returned; tests pass it to SelectSpecialModiMaterial and read it back
        // with GetPlayerAreaData.
        return uID;
    }

    /// <summary>
    /// Returns the new monster's uID, which tests pass to GetPlayerMonster.
    /// </summary>
    static long Monster(short sID) => GC.CreateNewPlayerMonster(GC.GetNewPlayerMonsterData(sID));

    static long Prisoner(short sID)
    {
        // The creation call's result is not used; the new uID is read from GC.current.uLastUID
        // immediately afterwards, so no other creation may come in between.
        GC.CreateNewPlayerPrisoner(sID);
        return GC.current.uLastUID;
    }

    /// <summary>
    /// IsType fails the fact if the focused UI is not a MsgBox, and otherwise gives access to its
    /// text.
    /// </summary>
    static string Msg() => Assert.IsType<MsgBox>(UIMgr.focused).textMsg.text;

    static void CloseMsg(Game game)
    {
        ((MsgBox)UIMgr.focused).OnOk();
        // The half-second wait lets the box close before the next click.
        game.Wait(0.5f);
    }

    /// <summary>
    /// Only active store cards are searched, so pooled cards left hidden are skipped.
    /// </summary>
    static ScrollItemActionStore StoreItem(ActionStoreKey eKey) =>
        page.listStoreCard.First(c => c.gameObject.activeSelf && c.data.eKey == eKey);

    internal static void Buy(Game game, ActionStoreKey eKey)
    {
        // The click selects the item; BuyStoreItem then acts on that selection, so the order
        // matters.
        StoreItem(eKey).OnClick();
        page.BuyStoreItem();
        game.Wait(1f);
    }

    // ---- action events ----

    [Fact]
    public void AnEventShowsItsChoicesAndAFailedRobberyTurnsIntoTheRevenge()
    {
        var game = Game.ToTree();
        GC.current.eLastActionEventKey = EventKey.eWanderingMerchant;    // the event the run stopped on
        // The event shown is checked against the eWanderingMerchant row, the key set just above.
        Pick(game, TaskKey.eEvent);

        EventData data = BData.GetEvent(EventKey.eWanderingMerchant);
        Assert.Equal(UIActionType.eActionEvent, GC.eDungeonUIType);
        Assert.Equal(data.strMsg, page.txtEventDesc.text);
        var choices = page.listEventItem.Where(i => i.gameObject.activeSelf).ToList();
        Assert.Equal(new[] { data.strDist01, data.strDist02, data.strDist03 }, choices.Select(i => i.textDist.text));

        long nGold = GC.nGold;
        // The seed makes the first float draw at least 0.5, which the test treats as a failed
        // robbery roll.
        Random.InitState(Seed(() => Random.Range(0f, 1f) >= 0.5f));
        choices[2].OnClick();                                   // "Rob him." fails its roll
        // A failed robbery pays nothing.
        Assert.Equal(nGold, GC.nGold);
        // The failure replaces the screen with eMerchantRevenge's text and its single choice.
        Assert.Equal(BData.GetEvent(EventKey.eMerchantRevenge).strMsg, page.txtEventDesc.text);
        choices = page.listEventItem.Where(i => i.gameObject.activeSelf).ToList();
        Assert.Equal("Endure it.", Assert.Single(choices).textDist.text);

        float fHP = GC.current.fMWHP;
        choices[0].OnClick();
        // Enduring costs exactly 15 HP.
        Assert.Equal(fHP - 15, (float)GC.current.fMWHP);
        game.Wait(3f);
        Assert.Equal(UIActionType.eActionCardTree, GC.eDungeonUIType);
        // Once the tree is back, the stored event key is cleared to eNone.
        Assert.Equal(EventKey.eNone, GC.current.eLastActionEventKey);
    }

    [Fact]
    public void AnEventCardThatTurnsIntoABattleGoesToBattle()
    {
        var game = Game.ToTree();
        // The seed makes the first integer draw in [0, 100) fall below 15; Pick applies it just
        // before the take, so the event card turns into a battle.
        int nSeed = Seed(() => Random.Range(0, 100) < 15);
        // The log is cleared first so the scene entry asserted below can only come from this pick.
        game.log.Clear();
        Pick(game, TaskKey.eEvent, nSeed);
        game.Wait(2f);
        Assert.Contains("scene 2_Defence", game.log);
        Assert.Equal(UIActionType.eBattle, GC.eDungeonUIType);
        Assert.Equal(EventKey.eBattle, GC.current.eLastActionEventKey);
    }

    [Fact]
    public void EventCommandsGainAndLoseAndAFailedRandomStepStopsTheRest()
    {
        var game = Game.ToTree();
        GC.nGold = 100;
        float fMax = GC.statMW.fCalcHP;
        // Each command is a "name,value" string run in order, and true means every step ran. For
        // gold, 100 + 50 gives 150.
        Assert.True(page.CalcActionEvent(new[] { "eGainGold,50", "eLoseHP,30", "eHealHP,10", "eGainMaxHP,20", "eGainAtk,3" }));
        Assert.Equal(150, GC.nGold);
        // HP starts at fMax: -30 and +10 leave fMax - 20, and raising max HP by 20 also heals 20,
        // back to fMax.
        Assert.Equal(fMax, (float)GC.current.fMWHP);             // -30 +10, and the 20 more max HP healed
        Assert.Equal(fMax + 20, GC.statMW.fCalcHP);
        Assert.Equal(3, GC.current.dictMWStat[BuffKey.eAttack]);

        // Losing 999 gold from 150 clamps at 0. eLoseHPRate,0.5 takes half of the current max
        // (fMax + 20), then eLoseMaxHP,20 returns the max to fMax.
        page.CalcActionEvent(new[] { "eLoseGold,999", "eLoseHPRate,0.5", "eLoseMaxHP,20" });
        Assert.Equal(0, GC.nGold);                              // gold never goes below 0
        // Compared to three decimal places because the halving is a float.
        Assert.Equal(fMax - (fMax + 20) / 2, (float)GC.current.fMWHP, 3);
        // eHealMaxHP takes no value and fills HP up to the max, fMax.
        page.CalcActionEvent(new[] { "eHealMaxHP" });
        Assert.Equal(fMax, (float)GC.current.fMWHP);

        // A failed roll returns false and leaves what follows undone; what came before stays.
        Assert.False(page.CalcActionEvent(new[] { "eGainGold,5", "eRandom,0", "eGainGold,100" }));
        // eRandom,0 fails, so the 5 already gained stays and the following 100 is skipped.
        Assert.Equal(5, GC.nGold);
        // With seed 1, eRandom,1 passes, and gold goes from 5 to 105.
        Random.InitState(1);
        Assert.True(page.CalcActionEvent(new[] { "eRandom,1", "eGainGold,100" }));
        Assert.Equal(105, GC.nGold);
        // A null command list counts as success.
        Assert.True(page.CalcActionEvent(null));
    }

    [Fact]
    public void EveryCommandTheInterpreterHandlesIsUsedByAnEventRow()
    {
        // Only the start scene is loaded here, which is enough for BData lookups.
        new Game("0_Start");
        // Collects every command from all three choice arrays of each event row plus the start
        // option's arrCmd. arrCmd01 is read without a null check, while the other two arrays may
        // be null.
        var rows = Enum.GetValues(typeof(EventKey)).Cast<EventKey>().SelectMany(e =>
        {
            EventData d = BData.GetEvent(e);
            StartOptionData o = BData.GetStartOption(e);
            return (d == null ? new string[0] : d.arrCmd01.Concat(d.arrCmd02 ?? new string[0]).Concat(d.arrCmd03 ?? new string[0]))
                .Concat(o == null ? new string[0] : o.arrCmd);
        }).Select(c => (EventCmd)Enum.Parse(typeof(EventCmd), c.Split(',')[0])).ToList();
        // Enum.Parse above throws on any name outside EventCmd; this loop checks that every
        // EventCmd value appears in at least one row.
        foreach (EventCmd eCmd in Enum.GetValues(typeof(EventCmd)))
            Assert.Contains(eCmd, rows);
    }

    // ---- the dealer store ----

    [Fact]
    public void TheDealerSellsItsItemsForGoldAndOpensWhatWasBought()
    {
        var game = Game.ToTree();
        GC.nGold = 1000;
        Pick(game, TaskKey.eDealer);
        Assert.Equal(UIActionType.eActionDealer, GC.eDungeonUIType);
        var items = page.listStoreCard.Where(c => c.gameObject.activeSelf).ToList();
        // There is one active card for each store row typed eDealer.
        Assert.Equal(BData.dictActionStore.Values.Count(d => d.eType == TaskKey.eDealer), items.Count);
        // Each price label is GetStorePrice formatted with N0.
        Assert.All(items, i => Assert.Equal(GC.GetStorePrice(i.data.eKey).ToString("N0"), i.textPrice.text));

        // Each tuple holds the item bought, the screen it should open and the gold it should cost
        // at that point.
        var opens = new (ActionStoreKey, UIActionType, long)[] {
            (ActionStoreKey.eBuildPack, UIActionType.eCardSelector, 60), (ActionStoreKey.eEgg, UIActionType.eCardSelector, 50),
            (ActionStoreKey.eMonCompose, UIActionType.eMonsterCompose, 40), (ActionStoreKey.eMWCompose, UIActionType.eCompareAndList, 80),
            (ActionStoreKey.eMonSale, UIActionType.eMonsterSale, 0), (ActionStoreKey.eRoomModi, UIActionType.eRoomSpecialModiList, 0),
            (ActionStoreKey.eMonModi, UIActionType.eMonsterSpeicalModiList, 0) };
        foreach (var (eKey, eUI, nPrice) in opens)
        {
            // Each purchase starts again from the dealer screen, since a buy moves to another
            // screen.
            page.SettingUI(UIActionType.eActionDealer);
            long nGold = GC.nGold;
            Buy(game, eKey);
            Assert.Equal(eUI, GC.eDungeonUIType);
            Assert.Equal(nGold - nPrice, GC.nGold);             // the modifications and the sale are paid on their own screens
            // The last purchase is recorded in eLastActionStoreItem.
            Assert.Equal(eKey, GC.current.eLastActionStoreItem);
        }
        // Null entries and objects without a ScrollItemCard are skipped when counting the active
        // cards.
        Assert.Equal(3, page.listCardSelectItem.Count(g => g != null && g.GetComponent<ScrollItemCard>() != null && g.activeSelf));

        // Too little gold: the offer shows red, the buy button stays off, and a buy is refused.
        page.SettingUI(UIActionType.eActionDealer);
        GC.nGold = 10;
        // The list is rebuilt after gold drops to 10 so the prices are compared against the new
        // amount.
        page.InitStoreList(TaskKey.eDealer);
        var pack = StoreItem(ActionStoreKey.eBuildPack);
        Assert.Equal(Color.red, pack.textPrice.color);
        pack.OnClick();
        Assert.False(page.btnActionStoreSelect.interactable);
        // A direct buy with the button off still changes neither gold nor the screen.
        page.BuyStoreItem();
        Assert.Equal(10, GC.nGold);
        Assert.Equal(UIActionType.eActionDealer, GC.eDungeonUIType);
    }

    [Fact]
    public void StorePricesRiseWithEachPurchaseOfTheirKind()
    {
        var game = Game.ToTree();
        GC.nGold = 1000;
        Pick(game, TaskKey.eDealer);
        Buy(game, ActionStoreKey.eEgg);
        page.SettingUI(UIActionType.eActionDealer);
        Buy(game, ActionStoreKey.eEgg);
        page.SettingUI(UIActionType.eActionDealer);
        // The first egg costs 50 and the second 65: 1000 - 115 = 885.
        Assert.Equal(1000 - 50 - 65, GC.nGold);
        // The third egg would cost 80, so egg prices go up by 15 with each purchase.
        Assert.Equal("80", StoreItem(ActionStoreKey.eEgg).textPrice.text);
        Assert.Equal("60", StoreItem(ActionStoreKey.eBuildPack).textPrice.text);   // other kinds keep theirs
        Assert.Equal("0", StoreItem(ActionStoreKey.eMonSale).textPrice.text);

        // A modification pays its price when it is made; the next one costs more.
        GC.AddInt(ValueKey.eStoreBuyRoomModi, 2);
        // Room modifications cost 100, then 130, so after two counted purchases the price is 160.
        Assert.Equal(160, GC.GetStorePrice(ActionStoreKey.eRoomModi));
        GC.AddRelic(RelicKey.eTransDeed);                       // the deed takes its share off
        // The relic cuts the price by the fraction fValue01, and CeilToInt rounds the result up.
        Assert.Equal(Mathf.CeilToInt(160 * (1f - BData.GetRelic(RelicKey.eTransDeed).fValue01)), GC.GetStorePrice(ActionStoreKey.eRoomModi));
    }

    [Fact]
    public void APurchaseSurvivesQuittingAndContinuing()
    {
        var game = Game.ToTree();
        Pick(game, TaskKey.eDealer);
        Buy(game, ActionStoreKey.eBuildPack);
        // These are the names of the rooms on offer, kept in order to compare after reloading.
        var rooms = page.listCardSelectItem.Where(g => g != null && g.activeSelf).Select(g => g.GetComponent<ScrollItemCard>().textName.text).ToList();
        long nGold = GC.nGold;

        // Quit, start again, and continue from the title.
        string strSave = Application.persistentDataPath;
        // A new game may use a different persistentDataPath, so the old save files are copied into
        // it, overwriting any that are already there.
        game = new Game("0_Start");
        // Makes sure the target folder exists before copying.
        Directory.CreateDirectory(Application.persistentDataPath);
        foreach (string f in Directory.GetFiles(strSave))
            File.Copy(f, Path.Combine(Application.persistentDataPath, Path.GetFileName(f)), true);
        SceneManager.LoadScene("1_Title");
        game.Wait(0.1f);
        // Continue is clicked only after a short wait for the title page to load.
        game.Page<pageTitle>().OnClickContinue();
        game.Wait(3f);

        Assert.Equal(UIActionType.eCardSelector, GC.eDungeonUIType);
        Assert.Equal(nGold, GC.nGold);
        // The same card selector, gold and room names in the same order come back, so the offer
        // was restored rather than drawn again.
        Assert.Equal(rooms, page.listCardSelectItem.Where(g => g != null && g.activeSelf).Select(g => g.GetComponent<ScrollItemCard>().textName.text));
    }

    // ---- monster sale ----

    [Fact]
    public void MonsterSaleTotalsThePickedMonstersAndSellingPaysTheGold()
    {
        var game = Game.ToTree();
        // Monsters 8, 1 and 14 appear below as Minotaur, Goblin and Cerberos.
        long a = Monster(8), b = Monster(1), c = Monster(14);
        Pick(game, TaskKey.eDealer);
        Buy(game, ActionStoreKey.eMonSale);
        var rows = page.listMonsterSaleItem.Where(i => i.gameObject.activeSelf).ToList();
        Assert.Equal(3, rows.Count);
        // With nothing picked, the button shows the UI0329 string.
        Assert.Equal(BData.GetStrings("UI0329"), page.textMonsterSaleBtn.text);

        int nPriceA = GC.GetMonsterSalePrice(GC.GetPlayerMonster(a)), nPriceB = GC.GetMonsterSalePrice(GC.GetPlayerMonster(b));
        // A Minotaur sells for 30.
        Assert.Equal(30, nPriceA);
        // Finds a sale row by the monster name shown on its card.
        ScrollItemActionStore Row(string strName) => rows.First(r => r.itemCard.textName.text == strName);
        Row("Minotaur").OnClick();
        Row("Goblin").OnClick();
        Row("Cerberos").OnClick();
        Row("Cerberos").OnClick();                                       // picked again: off the sale
        // The button shows the total of the picked monsters formatted with N0 and followed by "G".
        Assert.Equal((nPriceA + nPriceB).ToString("N0") + "G", page.textMonsterSaleBtn.text);

        long nGold = GC.nGold;
        page.MonsterSale();
        // Gold rises by both prices, and only the unpicked monster is left.
        Assert.Equal(nGold + nPriceA + nPriceB, GC.nGold);
        Assert.Equal(new[] { c }, GC.current.dictMonster.Keys);
        // Program.Show lists lines for the focused UI, and the first path segment names the popup.
        Assert.Contains("popup PopupCardAnimation", Program.Show(UIMgr.focused).Select(l => "popup " + l.Split('/')[0]));
        // Only the unsold monster's row stays active.
        Assert.Single(page.listMonsterSaleItem, i => i.gameObject.activeSelf);
        Assert.Equal(BData.GetStrings("UI0329"), page.textMonsterSaleBtn.text);

        page.SortMonsterSale();                                 // HP -> Lv
        Assert.Equal(BData.GetStrings("UI0173"), page.textMonsterSaleSort.text);
    }

    // ---- special modification ----

    [Fact]
    public void RoomSpecialModificationMergesThePickedRoomsIntoTheNewRoom()
    {
        var game = Game.ToTree();
        long r1 = Build(RoomKey.ePrison), r2 = Build(RoomKey.ePrison);
        GC.nGold = 150;
        Pick(game, TaskKey.eDealer);
        Buy(game, ActionStoreKey.eRoomModi);
        game.Wait(2f);
        // The prison labour room needs two materials, and only the prison is present.
        var labor = page.listSpecialModiList.First(r => r.gameObject.activeSelf && r.itemMain.eRoomKey == RoomKey.ePrisonWork1);
        Assert.Equal(new[] { true, false }, labor.listMaterialItem.Select(m => m.bHave));   // a prison, but no lounge
        labor.OnClick();
        // The select button stays off while any material is missing.
        Assert.False(page.btnSpecialModiSelect.interactable);

        var sturdy = page.listSpecialModiList.First(r => r.gameObject.activeSelf && r.itemMain.eRoomKey == RoomKey.ePrisonUpg1);
        sturdy.OnClick();
        // The upgrade needs only prisons, and two are built, so it can be selected.
        Assert.True(page.btnSpecialModiSelect.interactable);
        page.InitSpecialModiRoomMake();
        Assert.Equal(UIActionType.eRoomSpecialModi, GC.eDungeonUIType);
        page.SelectSpecialModiMaterial(r1);
        page.SelectSpecialModiMaterial(r1);                     // a room fills one slot
        page.StartSpecialModi();
        // One room cannot fill both slots, so starting is refused.
        Assert.Equal("Not enough materials are selected.", Msg());
        CloseMsg(game);

        page.SelectSpecialModiMaterial(r2);
        page.StartSpecialModi();
        game.Wait(4f);
        // The first room modification costs 100: 150 - 100 = 50.
        Assert.Equal(50, GC.nGold);
        Assert.Equal(RoomKey.eNone, GC.GetPlayerAreaData(r1).eRoomID);
        // Both material areas are emptied.
        Assert.Equal(RoomKey.eNone, GC.GetPlayerAreaData(r2).eRoomID);
        Assert.Equal(RoomKey.ePrisonUpg1, GC.listDungeonSetData.Last().eRoomID);
        Assert.Equal(UIActionType.eDungeonSet, GC.eDungeonUIType);

        // Now the next one costs 130, more than is left.
        Build(RoomKey.ePrison); Build(RoomKey.ePrison);
        // LoadActionCardStore opens the modification list directly, without another dealer card.
        page.LoadActionCardStore(ActionStoreKey.eRoomModi);
        game.Wait(2f);
        page.listSpecialModiList.First(r => r.gameObject.activeSelf && r.itemMain.eRoomKey == RoomKey.ePrisonUpg1).OnClick();
        // The next modification costs 130, more than the 50 gold left.
        Assert.False(page.btnSpecialModiSelect.interactable);
        page.InitSpecialModiRoomMake();
        Assert.Equal("Not enough gold.", Msg());
    }

    [Fact]
    public void MonsterSpecialModificationMergesTheMaterialsAndIsMadeOnce()
    {
        var game = Game.ToTree();
        GC.nGold = 1000;
        long a = Monster(8), b = Monster(9);
        Pick(game, TaskKey.eDealer);
        Buy(game, ActionStoreKey.eMonModi);
        game.Wait(2f);
        // Monster 23's materials are monsters 8 and 9.
        var king = page.listSpecialMonsterModiList.First(r => r.gameObject.activeSelf && r.itemMain.sUnitID == 23);
        Assert.Equal(new[] { "Minotaur", "White Fang" }, king.listMaterialItem.Select(m => m.textName.text));
        Assert.All(king.listMaterialItem, m => Assert.True(m.bHave));
        king.OnClick();
        page.InitSpecialModiMonsterMake();
        Assert.Equal(UIActionType.eMonsterSpeicalModi, GC.eDungeonUIType);

        var mats = page.listSpecialMonsterModiMaterial.Where(c => c.gameObject.activeSelf).ToList();
        // Both owned materials are offered.
        Assert.Equal(2, mats.Count);
        mats[0].OnClick();
        Assert.Single(page.listSpecialMonsterModiMaterial, c => c.gameObject.activeSelf);   // the picked one leaves the list
        page.StartSpecialMonsterModi();
        // With one of two materials picked, starting is refused.
        Assert.Equal("Not enough materials are selected.", Msg());
        CloseMsg(game);
        page.listSpecialMonsterModiMaterial.First(c => c.gameObject.activeSelf).OnClick();
        page.StartSpecialMonsterModi();
        game.Wait(4f);
        // The first monster modification costs 100: 1000 - 100 = 900.
        Assert.Equal(900, GC.nGold);
        // Both materials are used up, and only the new monster remains.
        Assert.Equal((short)23, Assert.Single(GC.current.dictMonster.Values).sID);

        // A second king is refused.
        Monster(8); Monster(9);
        page.LoadActionCardStore(ActionStoreKey.eMonModi);
        game.Wait(2f);
        page.listSpecialMonsterModiList.First(r => r.gameObject.activeSelf && r.itemMain.sUnitID == 23).OnClick();
        page.InitSpecialModiMonsterMake();
        // A second monster 23 is refused with the UI0286 message, and no gold is taken.
        Assert.Equal(BData.GetStrings("UI0286"), Msg());
        Assert.Equal(900, GC.nGold);
    }

    // ---- the dark dealer ----

    [Fact]
    public void TheDarkDealerAwakensAMonsterIntoEquipmentAndCorruptsAPrisonerForSoul()
    {
        var game = Game.ToTree();
        // The altar is built before the dark dealer is taken.
        Build(RoomKey.eAltar);
        GC.uSoul = 25;
        long m1 = Monster(8), m2 = Monster(1);
        long p1 = Prisoner(10001);
        Pick(game, TaskKey.eDarkDealer);
        Assert.Equal(UIActionType.eDarkDealer, GC.eDungeonUIType);
        Assert.Equal(new[] { "Awakening", "Decadence", "Sacrifice" }, page.listDarkDealerActionCard.Where(c => c.gameObject.activeSelf).Select(c => c.textName.text));

        page.listDarkDealerActionCard[0].OnClick();
        var cards = page.listDarkStoreCard.Where(c => c.gameObject.activeSelf).ToList();
        // The prices 30 and 10 belong to monsters 8 and 1, in list order.
        Assert.Equal(new[] { "30", "10" }, cards.Select(c => c.txtPrice.text));    // soul by grade
        cards[0].OnClick();                                     // 30 souls: more than held
        Assert.False(page.btnDarkDealerSelect.interactable);
        cards[1].OnClick();
        // Picking one card clears the other, so only one is picked at a time.
        Assert.False(cards[0].isClick);
        Assert.True(page.btnDarkDealerSelect.interactable);
        cards[1].OnClick();                                     // unpicked: nothing to confirm
        page.OnConfirmDarkDealerItem();
        // A confirm with nothing picked leaves both monsters in place.
        Assert.Equal(2, GC.current.dictMonster.Count);
        cards[1].OnClick();
        page.OnConfirmDarkDealerItem();
        // Awakening monster 1 costs 10 souls: 25 - 10 = 15.
        Assert.Equal(15, GC.uSoul);
        Assert.Null(GC.GetPlayerMonster(m2));
        // The monster is removed and becomes the temporary equipment 1001, which is then compared
        // on the next screen.
        Assert.Equal((short)1001, GC.dataTempEquipment.sID);
        Assert.Equal(UIActionType.eCompareAndList, GC.eDungeonUIType);
        // The change shows fading card copies, gone from the scene once they have faded.
        Transform trAnim = page.goChangeCardAnim.transform;
        // Counts siblings of goChangeCardAnim whose names start with its name, that is, the copies
        // it spawned.
        int Copies() => trAnim.parent.Cast<Transform>().Count(t => t != trAnim && t.name.StartsWith(trAnim.name));
        game.Wait(0.5f);
        Assert.NotEqual(0, Copies());
        game.Wait(3f);
        Assert.Equal(0, Copies());

        // Decadence is opened from the dealer's card selector.
        page.ReturnToDungeonCardSelector();
        page.listDarkDealerActionCard[1].OnClick();
        cards = page.listDarkStoreCard.Where(c => c.gameObject.activeSelf).ToList();
        // The only prisoner costs 5 souls for decadence.
        Assert.Equal("5", Assert.Single(cards).txtPrice.text);
        GC.GetPlayerPrisoner(p1).nMental = 0;                   // broken: it turns into its fallen form
        cards[0].OnClick();
        page.OnConfirmDarkDealerItem();
        // 15 - 5 = 10 souls are left.
        Assert.Equal(10, GC.uSoul);
        Assert.Empty(GC.current.dictPrisoner);
        // The broken prisoner is removed and monster 20001 is added.
        Assert.Contains(GC.current.dictMonster.Values, d => d.sID == 20001);
        Assert.Equal(UIActionType.eMonsterSet, GC.eDungeonUIType);
    }

    [Fact]
    public void DecadenceOfAnUnbrokenPrisonerGivesAMonsterOfItsGradeOrLower()
    {
        var game = Game.ToTree();
        Build(RoomKey.eAltar);
        // Five rounds check the grade rule over several draws.
        for (int i = 0; i < 5; i++)
        {
            GC.uSoul = 50;
            GC.nDay++;                                          // another day, another draw
            long uID = Prisoner(10010);
            // OnDecadence is called directly on an unbroken prisoner.
            page.OnDecadence(GC.GetPlayerPrisoner(uID));
            // The monster just created is found through uLastUID.
            PlayerMonsterData mon = GC.GetPlayerMonster(GC.current.uLastUID);
            // An unbroken prisoner never becomes the 20010 form.
            Assert.NotEqual((short)20010, mon.sID);
            // InRange includes both ends, so grades 0, 1 and 2 pass.
            Assert.InRange(BData.GetUnit(mon.sID).byGrade, 0, 2);
            // Each decadence costs 15: 50 - 15 = 35.
            Assert.Equal(35, GC.uSoul);
            game.Wait(0.1f);
        }
        GC.uSoul = 10;                                          // 15 needed
        long uLow = Prisoner(10010);
        page.OnDecadence(GC.GetPlayerPrisoner(uLow));
        // With 10 souls the prisoner is kept and nothing is made.
        Assert.NotNull(GC.GetPlayerPrisoner(uLow));
    }

    [Fact]
    public void TheTopBarShowsTheSoulsAnAwakeningLeaves()
    {
        Game.ToTree();
        Build(RoomKey.eAltar);
        GC.uSoul = 27;
        // Awakening monster 1 costs 10 souls, so 27 becomes 17.
        page.OnConsciousness(GC.GetPlayerMonster(Monster(1)));  // 10 souls
        // The label reads current souls, a slash, then the dungeon maximum.
        Assert.Equal("17/" + GC.nDungeonMaxSoul, page.textSoulText.text);
    }

    [Fact]
    public void SacrificeCountsOnlyThePickedPrisonersAndAsksBeforeSoulIsLost()
    {
        var game = Game.ToTree();
        Build(RoomKey.eAltar);
        GC.uSoul = 40;                                          // of 50
        long p1 = Prisoner(10001), p2 = Prisoner(10005);
        Pick(game, TaskKey.eDarkDealer);
        page.listDarkDealerActionCard[2].OnClick();
        var cards = page.listDarkStoreCard.Where(c => c.gameObject.activeSelf).ToList();
        // The prices 10 and 20 belong to prisoners 10001 and 10005.
        Assert.Equal(new[] { "10", "20" }, cards.Select(c => c.txtPrice.text));
        // With nothing picked, confirm stays off.
        Assert.False(page.btnDarkDealerSelect.interactable);

        cards[0].OnClick();
        cards[1].OnClick();
        page.OnConfirmDarkDealerItem();                         // 30 more, room for 10
        // 40 + 30 = 70 against a maximum of 50, so 10 fit and 20 would be lost, and the player is
        // asked first.
        Assert.Equal("The dungeon can hold only <color=yellow>10</color> more souls; <color=red>20</color> souls will be lost. Continue?", Msg());
        ((MsgBox)UIMgr.focused).OnNo();
        // Declining keeps both prisoners.
        Assert.Equal(2, GC.current.dictPrisoner.Count);

        cards[1].OnClick();                                     // unpicked: out of the total
        Assert.True(page.btnDarkDealerSelect.interactable);
        // 40 + 10 = 50 fills the dungeon exactly, so no question is asked.
        page.OnConfirmDarkDealerItem();
        Assert.IsNotType<MsgBox>(UIMgr.focused);
        Assert.Equal(50, GC.uSoul);
        // Only the sacrificed prisoner is removed.
        Assert.Equal(new[] { p2 }, GC.current.dictPrisoner.Keys);
        game.Wait(6f);
        Assert.Equal(UIActionType.eActionCardTree, GC.eDungeonUIType);
    }

    // ---- torture ----

    [Fact]
    public void TortureTakesAPrisonerAToolAndAMonsterAndTheToolsShowWhatTheyHold()
    {
        var game = Game.ToTree();
        Build(RoomKey.ePrison);
        long m = Monster(8);
        long p = Prisoner(10005);
        Pick(game, TaskKey.eDungeon);
        // The dungeon card opens a selector of action cards, and the torture card is the one
        // taken.
        page.listCardSelectItem.Select(g => g.GetComponent<ActionCard>()).First(c => c != null && c.eCmd == CardCmd.eTorture).OnClick();
        Assert.Equal(UIActionType.eTorture, GC.eDungeonUIType);
        // No tool is picked yet, so the day count reads ???.
        Assert.Equal("D-\n???", page.textTortureExpectDay.text);

        page.NextTorture();                                     // nothing picked: stays
        var cards = page.listTortureMaterialCard.Where(c => c.gameObject.activeSelf).ToList();
        // The first step lists the prisoners; the only one is an Archer.
        Assert.Equal("Archer", Assert.Single(cards).textName.text);
        cards[0].OnClick();
        // With only a prisoner picked, the expected mental bar is full.
        Assert.Equal(1f, page.imgTortureExpectMental.fillAmount);
        page.NextTorture();
        cards = page.listTortureMaterialCard.Where(c => c.gameObject.activeSelf).ToList();
        Assert.Equal(new[] { "Thumb Screw", "Rack", "Water Board" }, cards.Select(c => c.textName.text));
        cards[1].OnClick();
        // The rack takes 3 days.
        Assert.Equal("D-\n3", page.textTortureExpectDay.text);
        Assert.True(page.imgTortureExpectEffect.gameObject.activeSelf);
        Assert.True(page.imgTortureExpectMental.fillAmount < page.imgTortureDefMental.fillAmount);   // the rack works on an archer
        page.BackTorture();
        // Going back keeps the prisoner pick.
        Assert.True(page.listTortureMaterialCard.Single(c => c.gameObject.activeSelf).isClick);     // the pick stays
        page.NextTorture();
        // The two steps move from the prisoner list through the tools to the monsters, where the
        // start button appears.
        page.NextTorture();
        Assert.True(page.goStartTorture.activeSelf);
        cards = page.listTortureMaterialCard.Where(c => c.gameObject.activeSelf).ToList();
        Assert.Equal("Minotaur", Assert.Single(cards).textName.text);
        cards[0].OnClick();
        page.StartTorture();
        // Starting opens a confirmation popup that repeats the day count.
        var popup = Assert.IsType<PopupTorture>(UIMgr.focused);
        Assert.Equal("D-3", popup.textDay.text);
        popup.OnClickStart();
        game.Wait(3f);
        Assert.True(GC.GetPlayerPrisoner(p).isTorture);
        // The prisoner and the monster are both marked as under torture.
        Assert.True(GC.GetPlayerMonster(m).isTorture);
        Assert.Equal(UIActionType.eActionCardTree, GC.eDungeonUIType);

        page.OnClickNightMenu("PopupTortureTool");
        game.Wait(0.1f);
        var tools = Assert.IsType<PopupTortureTool>(UIMgr.focused).listItem.Where(i => i.gameObject.activeSelf).ToList();
        Assert.Equal(3, tools.Count);
        // The first tool is free, and the rack (the second) holds the prisoner with 3 days left.
        Assert.False(tools[0].goPrisonerSlot.activeSelf);
        Assert.True(tools[1].goPrisonerSlot.activeSelf);
        Assert.Equal("D-\n3", tools[1].textDDay.text);
        tools[1].ShowPrisonerTooltip();
        // The tooltip text is taken from between the first pair of quotes in each shown line.
        Assert.Contains("Prisoner : Archer", Program.Show(UIMgr.focused).Select(l => l.Split('"')[1]));
        tools[1].ShowTortureToolTooltip();
        Assert.Contains("Torture Tool : Rack", Program.Show(UIMgr.focused).Select(l => l.Split('"')[1]));
    }
}
