/*
 * Walks the card selector and the pickers it leads to through the live defence page. Each test
 * starts a run with Game.NewRun and fills GC with monsters, relics or rebirth items. It opens an
 * offer by queuing a kind-and-count string, by playing an action card or by calling the page's
 * Init method, then clicks a card and confirms with OnSelectCard, which acts on the earlier click.
 * Offer, Shown and ActionNames read what is on screen, counting only active items because the
 * lists keep hidden ones. Waits after a confirm come before the checks on the next screen.
 */
using System.Collections.Generic;
using System.Linq;
using CC;
using Xunit;

/// <summary>
/// The card selector and the picks it leads to: target lists, compose, the compare list, hero
/// upgrades, the astrologer and the free pick.
/// </summary>
public class CardSelectTests
{
    /// <summary>
    /// All helpers go through the one live defence page.
    /// </summary>
    static pageDefence Page => pageDefence.obj;

    /// <summary>The cards of the offer on screen.</summary>
    internal static List<ScrollItemCard> Offer() =>
        Page.listCardSelectItem.Select(g => g.GetComponent<ScrollItemCard>()).ToList();

    /// <summary>
    /// Names of the action cards on the selector, for offers made of actions rather than items.
    /// </summary>
    static List<string> ActionNames() =>
        Page.listCardSelectItem.Select(g => g.GetComponent<ActionCard>().textName.text).ToList();

    /// <summary>
    /// The item lists keep hidden entries, so only active ones count as shown.
    /// </summary>
    internal static List<ScrollItemCard> Shown(List<ScrollItemCard> list) =>
        list.Where(c => c.gameObject.activeSelf).ToList();

    /// <summary>Queues an offer ("eRoom,3") and opens the selector on it.</summary>
    internal static void Queue(Game game, string strOffer)
    {
        // The half second lets the selector put up the offer before the caller reads it.
        GC.listCardSelector.Add(strOffer);
        Page.SettingUI(UIActionType.eCardSelector);
        game.Wait(0.5f);
    }

    static PlayerMonsterData AddMonster(short sID, int nLevel = 0)
    {
        // The second argument is passed as 0, and the level defaults to 0.
        PlayerMonsterData data = GC.GetNewPlayerMonsterData(sID, 0, nLevel);
        GC.CreateNewPlayerMonster(data);
        return data;
    }

    static void BuyRebirthItem(ValueKey eKey)
    {
        // The item is stored under its own key, with that key as its only detail entry, set to 1.
        PlayerRebirthStoreData data = new PlayerRebirthStoreData();
        data.dictDetail[eKey] = 1;
        GC.current.dictRebirthStore[eKey] = data;
    }

    static string Name(TaskKey eKey) => BData.GetAction(eKey).strName;

    // ---- The card selector ----

    [Fact]
    public void ADungeonCardOffersItsActionsAndATreasureCardGivesTheRelicPicked()
    {
        var game = Game.NewRun();
        // Playing the dungeon card at tree cell (0, 0) opens the selector with these five actions
        // in this order and no skip button.
        Page.SelectActionCard(TaskKey.eDungeon, 0, 0);
        game.Wait(1f);
        Assert.True(Page.goUICardSelect.activeSelf);
        Assert.Equal(new[] { Name(TaskKey.eRest), Name(TaskKey.eRoomUpgrade), Name(TaskKey.eMonUpgrade), Name(TaskKey.eReadBook), Name(TaskKey.eTorture) }, ActionNames());
        Assert.False(Page.goCardSkip.activeSelf);

        // Resting heals the demon lord fully.
        GC.current.fMWHP = 10;
        // HP is dropped to 10 first so the rest visibly refills it to the computed maximum.
        Page.listCardSelectItem[0].GetComponent<ActionCard>().OnClick();
        Assert.Equal(GC.statMW.fCalcHP, (float)GC.current.fMWHP);

        // With the room-exchange rebirth item, the dungeon card at the next cell adds room
        // exchange as its last action.
        BuyRebirthItem(ValueKey.eRoomExchange);
        Page.SelectActionCard(TaskKey.eDungeon, 0, 1);
        game.Wait(1f);
        Assert.Equal(Name(TaskKey.eRoomExchange), ActionNames().Last());

        // A treasure offers 3 cards with 3 different names, each marked with the UI0010 text; the
        // save button stays hidden until a card is clicked.
        Page.SelectActionCard(TaskKey.eTreasure, 0, 2);
        game.Wait(1f);
        List<ScrollItemCard> cards = Offer();
        Assert.Equal(3, cards.Count);
        Assert.Equal(3, cards.Select(c => c.textName.text).Distinct().Count());
        Assert.All(cards, c => Assert.Equal(BData.GetStrings("UI0010"), c.textSub.text));
        Assert.False(Page.goCardSelectSave.activeSelf);

        cards[1].OnClick();
        Assert.True(Page.goCardSelectSave.activeSelf);
        Page.OnSelectCard();
        // Only the relic clicked is added, and its name matches the card.
        RelicKey eKey = Assert.Single(GC.current.dictRelic.Keys);
        Assert.Equal(cards[1].textName.text, BData.GetRelic(eKey).strName);
        game.Wait(3f);
        // After three seconds the selector has closed.
        Assert.NotEqual(UIActionType.eCardSelector, GC.eDungeonUIType);
    }

    [Fact]
    public void QueuedOffersShowInTurnAndSkippingAsksFirst()
    {
        var game = Game.NewRun();
        // Two offers are queued, and the selector shows the first.
        GC.listCardSelector.Add("eRareRelic,3");
        GC.listCardSelector.Add("eEgg,2");
        Page.SettingUI(UIActionType.eCardSelector);
        game.Wait(0.5f);
        List<ScrollItemCard> cards = Offer();
        // Every card of the rare relic offer is found by its name and has a relic of grade 2.
        Assert.All(cards, c => Assert.Equal(2, BData.GetRelic(BData.dictRelic.Values.First(r => r.strName == c.textName.text).eKey).byGrade));

        cards[0].OnClick();
        Page.OnSelectCard();
        game.Wait(3f);
        // The next offer comes up: eggs, and the egg picked hatches into a choice of monsters.
        Assert.Equal(UIActionType.eCardSelector, GC.eDungeonUIType);
        cards = Offer();
        Assert.Equal(2, cards.Count);
        Assert.All(cards, c => Assert.Equal(CardCmd.eEgg, c.eCmd));
        // Picking an egg replaces the offer with 3 culture cards after only half a second.
        cards[1].OnClick();
        Page.OnSelectCard();
        game.Wait(0.5f);
        cards = Offer();
        Assert.Equal(3, cards.Count);
        Assert.All(cards, c => Assert.Equal(CardCmd.eCulture, c.eCmd));
        cards[2].OnClick();
        Page.OnSelectCard();
        // The monster made is the one named on the third culture card, and the page moves on to
        // placing it.
        PlayerMonsterData mon = Assert.Single(GC.current.dictMonster.Values);
        Assert.Equal(cards[2].textName.text, BData.GetUnit(mon.sID).strName);
        Assert.Equal(UIActionType.eMonsterSet, GC.eDungeonUIType);

        // Skip asks; yes leaves the offer with nothing taken.
        Queue(game, "eRoom,3");
        // Room cards show Lv.1.
        Assert.All(Offer(), c => Assert.Equal("Lv.1", c.textSub.text));
        Page.SkipCardSelect();
        var msg = Assert.IsType<MsgBox>(UIMgr.focused);
        Assert.Equal(BData.GetStrings("UI0176"), msg.textMsg.text);
        msg.OnYes();
        // Answering yes closes the selector with no room set.
        Assert.NotEqual(UIActionType.eCardSelector, GC.eDungeonUIType);
        Assert.Empty(GC.listDungeonSetData);
    }

    [Fact]
    public void RelicsShapeTheCultureOfferAndTheDungeonCard()
    {
        var game = Game.NewRun();
        // Girl Panties makes the first culture card a monster girl and is spent once the offer
        // opens. Biography puts a + on every card and is spent only when a pick is taken, which
        // makes that monster upgraded.
        GC.AddRelic(RelicKey.eGirlPanties);
        GC.AddRelic(RelicKey.eBiography);
        Queue(game, "eCulture,3");
        List<ScrollItemCard> cards = Offer();
        UnitData first = BData.listUnlockMonster.First(u => u.strName + "+" == cards[0].textName.text);
        Assert.Equal(UnitType.eMonGirl, first.eUnitType);
        Assert.All(cards, c => Assert.EndsWith("+", c.textName.text));
        Assert.False(GC.CheckRelic(RelicKey.eGirlPanties));

        cards[1].OnClick();
        Page.OnSelectCard();
        Assert.True(GC.current.dictMonster.Values.Single().bUpgrade);
        Assert.False(GC.CheckRelic(RelicKey.eBiography));

        // Each full 5 monsters heal the demon lord by the parlor's value.
        GC.AddRelic(RelicKey.eMassageParlor);
        // Ten monsters make two full fives, so from 50 the HP gains twice the parlor's value when
        // the dungeon offer opens.
        for (int i = 0; i < 10; i++)
            AddMonster(1);
        GC.current.fMWHP = 50;
        Queue(game, "eDungeon,3");
        Assert.Equal(50 + 2 * BData.GetRelic(RelicKey.eMassageParlor).fValue01, (float)GC.current.fMWHP);
    }

    // ---- Target lists ----

    [Fact]
    public void TrainingListsTheMonstersNotYetUpgradedAndUpgradesThePick()
    {
        var game = Game.NewRun();
        // Index 2 of the dungeon card's actions is Monster Upgrade. With no monsters yet the list
        // is empty and shows UI0182 with no select button.
        Page.SelectActionCard(TaskKey.eDungeon, 0, 0);
        game.Wait(0.5f);
        Page.listCardSelectItem[2].GetComponent<ActionCard>().OnClick();
        Assert.True(Page.goUIPlayerCardList.activeSelf);
        Assert.Equal(BData.GetStrings("UI0182"), Page.txtMiddleDesc.text);
        Assert.False(Page.goPlayerCardListSelect.activeSelf);

        // The already-upgraded hound is left off, leaving only the goblin.
        PlayerMonsterData done = AddMonster(4);
        done.bUpgrade = true;
        PlayerMonsterData goblin = AddMonster(1);
        // Calling InitPlayerCardList again rebuilds the list with the monsters just added.
        Page.InitPlayerCardList(CardCmd.eMonUpgrade);
        ScrollItemCard card = Assert.Single(Shown(Page.listPlayerCardItem));
        Assert.Equal(BData.GetUnit(1).strName, card.textName.text);
        Assert.Equal(BData.GetStrings("UI0050"), Page.txtTopDesc.text);

        card.OnClick();
        Page.OnSelectCard();
        // The pick is upgraded once confirmed, and the page leaves the list after the wait.
        Assert.True(goblin.bUpgrade);
        game.Wait(3f);
        Assert.NotEqual(UIActionType.eViewCardList, GC.eDungeonUIType);
    }

    [Fact]
    public void EventListsChangeDestroyAndPromoteThePick()
    {
        var game = Game.NewRun();
        PlayerMonsterData goblin = AddMonster(1);
        // One relic, and a room built in the first empty blueprint area, give each list something
        // to offer.
        GC.AddRelic(RelicKey.eTransDeed);
        PlayerAreaData area = GC.current.dictAreaBlueprint.Values.First(a => a.eRoomID == RoomKey.eNone);
        GC.CreateNewPlayerRoom(area.uID, GC.GetNewPlayerRoom(GC.listRandomRoom[0]));
        Page.RefreshDungeon();

        // A promoted monster is raised to grade 4 and gains five levels.
        Page.InitPlayerCardList(CardCmd.eMonPromote);
        Page.listPlayerCardItem[0].OnClick();
        Page.OnSelectCard();
        Assert.Equal(4, goblin.byGrade);
        Assert.Equal(5, goblin.nLevel);
        game.Wait(3f);

        // The relic list holds only that relic; destroying it empties dictRelic.
        Page.InitPlayerCardList(CardCmd.eRelicDestroy);
        ScrollItemCard relic = Assert.Single(Shown(Page.listPlayerCardItem));
        Assert.Equal(BData.GetRelic(RelicKey.eTransDeed).strName, relic.textName.text);
        relic.OnClick();
        Page.OnSelectCard();
        Assert.Empty(GC.current.dictRelic);

        // The dark road is never offered.
        Page.InitPlayerCardList(CardCmd.eRoomDestroy);
        ScrollItemCard room = Assert.Single(Shown(Page.listPlayerCardItem));
        room.OnClick();
        Page.OnSelectCard();
        // The one room listed is the room built above; destroying it sets its area back to no
        // room.
        Assert.Equal(RoomKey.eNone, GC.GetPlayerAreaData(area.uID).eRoomID);
    }

    // ---- Monster compose ----

    static ScrollItemCard ComposeTarget(PlayerMonsterData data) =>
        Shown(Page.listMonsterComposeTargetLists).First(c => c.textName.text == BData.GetUnit(data.sID).strName);

    [Fact]
    public void TwoMonstersComposeIntoOne()
    {
        var game = Game.NewRun();
        // Hound and fairy at level 1 and a goblin at level 0. The reward offer of 9 takes the
        // whole pool, so it has a compose card.
        PlayerMonsterData hound = AddMonster(4, 1);
        PlayerMonsterData fairy = AddMonster(12, 1);
        AddMonster(1);
        Queue(game, "eBattleReward,9");
        Offer().First(c => c.eCmd == CardCmd.eMonCompose).OnClick();
        Page.OnSelectCard();
        Assert.True(Page.goUIMonsterComposeList.activeSelf);
        // All three monsters are listed.
        Assert.Equal(3, Shown(Page.listMonsterComposeTargetLists).Count);

        // One pick fills the first slot; the confirm shows only after the second.
        ComposeTarget(hound).OnClick();
        Assert.True(Page.monsterComposeFirst.gameObject.activeSelf);
        Assert.False(Page.goMonsterComposeSelect.activeSelf);
        ComposeTarget(fairy).OnClick();
        Assert.True(Page.goMonsterComposeSelect.activeSelf);
        // The description fills both [V1] and [V2] with 2.
        Assert.Equal(BData.GetStrings("UI0148").Replace("[V1]", "2").Replace("[V2]", "2"), Page.txtTopDesc.text);

        // The fairy's exp is read before the compose removes it.
        long uFairyExp = GC.GetAccuMonExp(fairy);
        Page.OnSelectCard();
        Assert.Null(GC.GetPlayerMonster(fairy.uID));
        PlayerMonsterData result = GC.GetPlayerMonster(hound.uID);
        Assert.Contains(SkillKey.eFairy, result.listSkill);
        // The hound survives with the fairy's skill and the sum of both exp totals; the page then
        // goes to monster placement.
        Assert.Equal(GC.GetAccuMonExp(hound) + uFairyExp, GC.GetAccuMonExp(result));
        game.Wait(4f);
        Assert.Equal(UIActionType.eMonsterSet, GC.eDungeonUIType);
    }

    [Fact]
    public void ChoiceComposeKeepsThePreviewChosen()
    {
        var game = Game.NewRun();
        // The choice-mode item turns the compose into a pick among previews.
        BuyRebirthItem(ValueKey.eChoiceComposeMode);
        PlayerMonsterData hound = AddMonster(4, 1);
        PlayerMonsterData fairy = AddMonster(12);
        Page.InitMonsterComposeList();
        ComposeTarget(hound).OnClick();
        ComposeTarget(fairy).OnClick();
        Page.OnSelectCard();

        Assert.True(Page.goUIChoiceMonCompose.activeSelf);
        List<ScrollItemCard> choices = Shown(Page.listChoiceMonCom);
        // Three choices: keep the hound, keep the fairy, or the UI0144 option. Nothing changes and
        // no confirm shows until one is clicked.
        Assert.Equal(new[] { "Flame Hound", "Fairy", BData.GetStrings("UI0144") }, choices.Select(c => c.textName.text));
        Assert.False(Page.btnChoiceConfirm.gameObject.activeSelf);
        Assert.Equal(2, GC.current.dictMonster.Count);

        choices[1].OnClick();
        Assert.True(Page.btnChoiceConfirm.gameObject.activeSelf);
        // Keeping the fairy: it takes the hound's exp to nLevel 1 and the hound's skill after its
        // own, and the hound is gone.
        Page.OnChoiceMonCompose();
        PlayerMonsterData kept = Assert.Single(GC.current.dictMonster.Values);
        Assert.Equal(fairy.sID, kept.sID);
        Assert.Equal(1, kept.nLevel);
        Assert.Equal(new[] { SkillKey.eFairy, SkillKey.eFlameHound }, kept.listSkill);
        game.Wait(4f);
        Assert.Equal(UIActionType.eMonsterSet, GC.eDungeonUIType);
        // No log line starts with error.
        Assert.DoesNotContain(game.log, l => l.StartsWith("error"));
    }

    [Fact]
    public void AComposePreviewCarriesTheGainsOverItsOwnBase()
    {
        var game = Game.NewRun();
        BuyRebirthItem(ValueKey.eChoiceComposeMode);
        PlayerMonsterData hound = AddMonster(4, 1);
        PlayerMonsterData fairy = AddMonster(12);
        // Opening the preview directly skips the compose list; the previews only read the
        // materials.
        Page.InitChoiceMonCompose(new List<long> { hound.uID, fairy.uID });
        List<ScrollItemCard> choices = Shown(Page.listChoiceMonCom);

        // The fairy takes the hound's 25 exp: one level, 10 % more of each stat, cut to whole
        // points (65 HP gives 6, 9 attack and 2 defence give 0).
        string strHP = BData.GetStrings("UI0096"), strAtk = BData.GetStrings("UI0094"), strDef = BData.GetStrings("UI0095");
        Assert.Equal("Lv +1\n" + strHP + " +6\n" + strAtk + " +0\n" + strDef + " +0", choices[1].textGain.text);
        Assert.Equal("Lv.2", choices[1].textSub.text);
        // The hound takes nothing from a level-1 fairy but its skill.
        Assert.Equal("Lv +0\n" + strHP + " +0\n" + strAtk + " +0\n" + strDef + " +0", choices[0].textGain.text);
        Assert.Contains(BData.GetSkill(SkillKey.eFairy).strName, choices[0].textDesc.text);
        // The third choice has no gain text.
        Assert.False(choices[2].textGain.gameObject.activeSelf);
        // The previews leave the materials as they were.
        Assert.Equal(0, fairy.nLevel);
        Assert.Single(hound.listSkill);
    }

    [Fact]
    public void ComposeRefusesMaterialsThatDoNotFit()
    {
        var game = Game.NewRun();
        PlayerMonsterData goblin = AddMonster(1);
        PlayerMonsterData imp = AddMonster(2);
        PlayerMonsterData sahagin = AddMonster(3);
        PlayerMonsterData held = AddMonster(4);
        // A monster held by a torture is left off the list, so 3 of the 4 show.
        held.isTorture = true;
        Page.InitMonsterComposeList();
        Assert.Equal(3, Shown(Page.listMonsterComposeTargetLists).Count);

        // A third pick is refused.
        ComposeTarget(goblin).OnClick();
        ComposeTarget(imp).OnClick();
        ComposeTarget(sahagin).OnClick();
        // The list keeps the first two picks only.
        Assert.Equal(new[] { goblin.uID, imp.uID }, Page.listComposeMon);

        // One pick, the same monster twice, a monster held by a torture, one that is gone.
        var lists = new[]
        {
            new List<long> { goblin.uID },
            new List<long> { goblin.uID, goblin.uID },
            new List<long> { goblin.uID, held.uID },
            new List<long> { goblin.uID, 999 },
        };
        foreach (List<long> list in lists)
        {
            // Each bad list is put in by hand, then both confirm paths are tried. All 4 monsters
            // must remain and the page must stay on compose.
            Page.listComposeMon.Clear();
            Page.listComposeMon.AddRange(list);
            Page.OnSelectCard();
            Page.OnClickMonCompose();
            Assert.Equal(4, GC.current.dictMonster.Count);
            Assert.Equal(UIActionType.eMonsterCompose, GC.eDungeonUIType);
        }
    }

    // ---- The compare list ----

    [Fact]
    public void EquipmentGoesToTheMonsterPickedAndTheDemonLordTakesInTwoMonsters()
    {
        var game = Game.NewRun();
        PlayerMonsterData hound = AddMonster(4, 1);
        PlayerMonsterData fairy = AddMonster(12);
        Queue(game, "eEquipment,3");
        // The first equipment card is picked. The compare list then shows the demon lord first,
        // then the monsters in the order they were made.
        ScrollItemCard equip = Offer()[0];
        equip.OnClick();
        Page.OnSelectCard();
        Assert.True(Page.goUIMWCompose.activeSelf);
        Assert.Equal(equip.textName.text, Page.itemMWComposeCard.textName.text);
        Assert.Equal(equip.textStat.text, Page.itemMWComposeCard.textStat.text);
        List<ScrollItemCard> list = Shown(Page.listMWComposeMon);
        Assert.Equal(new[] { "Lilith", "Flame Hound", "Fairy" }, list.Select(c => c.textName.text));
        // Confirm stays hidden until a target is clicked.
        Assert.False(Page.goMWComposeConfirm.activeSelf);

        EquipmentData data = BData.GetEquipment(GC.dataTempEquipment.sID);
        // The hound's base stats are taken before the equipment goes on.
        BattleStat before = GC.GetBaseStat(hound, false);
        list[1].OnClick();
        Assert.True(Page.goMWComposeConfirm.activeSelf);
        Page.OnSelectCard();
        Assert.Equal(data.sID, Assert.Single(hound.listNewEquipment).sID);
        // The equipment is added once, and its attack adds to the hound's base attack.
        Assert.Equal(before.fCalcAtk + data.nAttack, GC.GetBaseStat(hound, false).fCalcAtk, 3);

        Queue(game, "eBattleReward,9");
        // The demon lord card of the reward offer lists the same targets under Lilith.
        Offer().First(c => c.eCmd == CardCmd.eMWCompose).OnClick();
        Page.OnSelectCard();
        Assert.Equal("Lilith", Page.itemMWComposeCard.textName.text);
        list = Shown(Page.listMWComposeMon);
        list[0].OnClick();
        // Clicking the demon lord itself shows no confirm. Clicking the hound shows it and fills
        // the description with 2 and 2.
        Assert.False(Page.goMWComposeConfirm.activeSelf);
        list[1].OnClick();
        Assert.True(Page.goMWComposeConfirm.activeSelf);
        Assert.Equal(BData.GetStrings("UI0155").Replace("[V1]", "2").Replace("[V2]", "2"), Page.txtTopDesc.text);
        // The demon lord's exp must end at its own plus both monsters'. Both are taken in, leaving
        // dictMonster empty and the demon lord at nLevel 1.
        long uExp = GC.GetAccuMonExp(GC.current.dataMW) + GC.GetAccuMonExp(hound) + GC.GetAccuMonExp(fairy);
        Page.OnSelectCard();
        Assert.Empty(GC.current.dictMonster);
        Assert.Equal(uExp, GC.GetAccuMonExp(GC.current.dataMW));
        Assert.Equal(1, GC.current.dataMW.nLevel);
    }

    // ---- Hero upgrade ----

    [Fact]
    public void TheHeroUpgradePickedIsKeptAndSpawnedHeroesCarryIt()
    {
        var game = Game.NewRun();
        // Seed 7 fixes which upgrades are offered; three different ones show.
        GC.current.nRandomSeed = 7;
        Page.SelectActionCard(TaskKey.eHeroUpgrade, 0, 0);
        game.Wait(0.5f);
        Assert.True(Page.goUIHeroUpgrade.activeSelf);
        List<ScrollItemHeroUpgrade> items = Page.listHeroUpgradeItem.Where(i => i.gameObject.activeSelf).ToList();
        Assert.Equal(3, items.Select(i => i.eKey).Distinct().Count());
        Assert.False(Page.goHeroUpgradeConfirm.activeSelf);

        // One hero upgrade and one other are clicked in turn; the second click unselects the
        // first, and the confirm then shows.
        ScrollItemHeroUpgrade item = items.First(i => i.data.eUserType == UnitType.eHero);
        ScrollItemHeroUpgrade other = items.First(i => i != item);
        other.OnClick();
        item.OnClick();
        Assert.False(other.isClick);
        Assert.True(Page.goHeroUpgradeConfirm.activeSelf);
        Page.OnSaveHeroUpgrade();
        // The saved upgrade is the one clicked last.
        Assert.Equal(item.eKey, Assert.Single(GC.current.dictHeroUpgrade.Values).eKey);
        game.Wait(1f);

        var tree = GC.current.eTaskTree;
        // The first general battle cell is found by scanning x, then y, across the tree.
        var cell = Enumerable.Range(0, tree.GetLength(0)).SelectMany(x => Enumerable.Range(0, tree.GetLength(1)).Select(y => (x, y)))
            .First(p => tree[p.x, p.y] == TaskKey.eGeneralBattle);
        Page.SelectActionCard(TaskKey.eGeneralBattle, cell.x, cell.y);
        // Ten seconds let heroes spawn. Each must carry the upgrade's buff or list it among its
        // immunities.
        game.Wait(10f);
        List<Unit> heroes = Page.listAllUnit.Where(u => u.isHero).ToList();
        Assert.NotEmpty(heroes);
        BuffKey eBuff = item.data.eBuffkey;
        Assert.All(heroes, h => Assert.True(h.dictUnitBuff.ContainsKey(eBuff) || h.listImmune.Contains(eBuff)));
    }

    // ---- The astrologer ----

    static void OpenSkillChange(Game game, PlayerMonsterData mon)
    {
        // The astrologer card opens the monster list, and picking mon and confirming opens the
        // skill change panel.
        Page.SelectActionCard(TaskKey.eAstrologer, 0, 0);
        game.Wait(0.5f);
        Assert.False(Page.goPlayerCardListSelect.activeSelf);
        ScrollItemCard card = Shown(Page.listPlayerCardItem).First(c => c.textName.text == BData.GetUnit(mon.sID).strName);
        card.OnClick();
        Assert.True(Page.goPlayerCardListSelect.activeSelf);
        Page.OnSelectCard();
        Assert.True(Page.goUIUnitSkillChange.activeSelf);
    }

    [Fact]
    public void TheAstrologerRerollsThePickedSkillsForItsPrice()
    {
        var game = Game.NewRun();
        // A fairy made at level 2 with the further arguments shown. The panel lists its skills in
        // order and marks only the first with goFirst.
        PlayerMonsterData mon = GC.GetNewPlayerMonsterData(12, 0, 2, null, -1, true);
        GC.CreateNewPlayerMonster(mon);
        OpenSkillChange(game, mon);
        List<ScrollItemSkill> skills = Page.listSkillCngItem.Where(s => s.gameObject.activeSelf).ToList();
        Assert.Equal(mon.listSkill.Select(s => BData.GetSkill(s).strName), skills.Select(s => s.textName.text));
        Assert.True(skills[0].goFirst.activeSelf);
        Assert.False(skills[1].goFirst.activeSelf);
        // The price is 0 with nothing picked. The second skill alone costs 15, and both together
        // cost 20.
        Assert.Equal("0", Page.textChangeUnitSkillPrice.text);

        skills[1].OnClick();
        Assert.Equal("15", Page.textChangeUnitSkillPrice.text);
        skills[0].OnClick();
        Assert.Equal("20", Page.textChangeUnitSkillPrice.text);
        Assert.True(Page.goSkillCng.activeSelf);

        // Paying 20 leaves 80 gold and raises the reroll count to 2. The panel redraws the new
        // skills and the price is back to 0.
        Page.OnChangeSkill();
        Assert.Equal(80, GC.nGold);
        Assert.Equal(2, GC.GetInt(ValueKey.eChangeUnitSkill));
        game.Wait(2f);
        skills = Page.listSkillCngItem.Where(s => s.gameObject.activeSelf).ToList();
        Assert.Equal(mon.listSkill.Select(s => BData.GetSkill(s).strName), skills.Select(s => s.textName.text));
        Assert.Equal("0", Page.textChangeUnitSkillPrice.text);

        // Cancel returns to the monster list.
        Page.CancelChangeUnitSkill();
        Assert.True(Page.goUIPlayerCardList.activeSelf);
    }

    [Fact]
    public void TheSkillChangePriceGrowsWithThePicksAndTheRerollsDoneAndIsRefusedUnpaid()
    {
        var game = Game.NewRun();
        PlayerMonsterData mon = GC.GetNewPlayerMonsterData(12, 0, 2, null, -1, true);
        GC.CreateNewPlayerMonster(mon);
        // Three earlier rerolls raise the price: the first skill alone now costs 30, more than the
        // 29 gold held.
        GC.AddInt(ValueKey.eChangeUnitSkill, 3);
        GC.nGold = 29;
        OpenSkillChange(game, mon);
        List<ScrollItemSkill> skills = Page.listSkillCngItem.Where(s => s.gameObject.activeSelf).ToList();

        skills[0].OnClick();
        Assert.Equal("30", Page.textChangeUnitSkillPrice.text);
        Assert.False(Page.goSkillCng.activeSelf);
        List<SkillKey> listBefore = new List<SkillKey>(mon.listSkill);
        // Unpaid, the change is refused and the skills and gold stay as they were.
        Page.OnChangeSkill();
        Assert.Equal(listBefore, mon.listSkill);
        Assert.Equal(29, GC.nGold);

        // Taking the pick back clears the price.
        skills[0].OnClick();
        Assert.Equal("0", Page.textChangeUnitSkillPrice.text);
        // With exactly 30 gold the change button shows.
        GC.nGold = 30;
        skills[0].OnClick();
        Assert.True(Page.goSkillCng.activeSelf);
    }

    // ---- Free select ----

    [Fact]
    public void FreeSelectAddsTheMonsterRoomOrEquipmentPicked()
    {
        var game = Game.NewRun();
        // The monster picker lists every unlocked monster.
        Page.OnFreeSelectItem(DicKinds.eMonster);
        Assert.True(Page.goUIFreeSelectItem.activeSelf);
        List<DicItem> items = Page.listFreeSelectItem.Where(i => i.gameObject.activeSelf).ToList();
        Assert.Equal(BData.listUnlockMonster.Count, items.Count);
        // Highest HP first; the sort button steps on to attack.
        Assert.Equal(BData.listUnlockMonster.Max(u => u.fHPBase), items[0].unitData.fHPBase);
        Assert.Equal(BData.GetStrings("UI0149"), Page.textFreeSelectSortType.text);
        // The list is first sorted by HP; one press moves the sort label on to the next sort.
        Page.SortFreeSelectItem();
        Assert.Equal(BData.GetStrings("UI0150"), Page.textFreeSelectSortType.text);

        // Fairy, id 12, is picked and taken, and the page goes to placement.
        DicItem item = Page.listFreeSelectItem.First(i => i.gameObject.activeSelf && i.unitData.sID == 12);
        item.OnClick();
        Assert.True(Page.goFreeSelectDetail.activeSelf);
        Assert.Equal("Fairy", Page.itemFreeSelectDetail.textName.text);
        Page.GetFreeSelectItem();
        Assert.Equal(12, Assert.Single(GC.current.dictMonster.Values).sID);
        Assert.Equal(UIActionType.eMonsterSet, GC.eDungeonUIType);

        Page.OnFreeSelectItem(DicKinds.eRoom);
        // Room picks leave out shrines. The detail shows Lv.1, and the room taken becomes the one
        // dungeon-set entry.
        item = Page.listFreeSelectItem.First(i => i.gameObject.activeSelf);
        Assert.DoesNotContain(Page.listFreeSelectItem, i => i.gameObject.activeSelf && i.roomData.eRoomType == RoomType.eShrine);
        item.OnClick();
        Assert.Equal("Lv.1", Page.itemFreeSelectDetail.textSub.text);
        Page.GetFreeSelectItem();
        Assert.Equal(item.roomData.eRoomKey, Assert.Single(GC.listDungeonSetData).eRoomID);
        Assert.Equal(UIActionType.eDungeonSet, GC.eDungeonUIType);

        Page.OnFreeSelectItem(DicKinds.eEquipment);
        // Equipment becomes the temporary equipment and opens the compare list.
        item = Page.listFreeSelectItem.First(i => i.gameObject.activeSelf);
        item.OnClick();
        Page.GetFreeSelectItem();
        Assert.Equal(item.equipmentData.sID, GC.dataTempEquipment.sID);
        Assert.Equal(item.equipmentData.strName, Page.itemMWComposeCard.textName.text);
        Assert.Equal(UIActionType.eCompareAndList, GC.eDungeonUIType);

        // Without a pick the detail just closes.
        Page.OnFreeSelectItem(DicKinds.eMonster);
        // With nothing picked in the new monster list, getting the pick closes the detail and adds
        // no monster.
        Page.GetFreeSelectItem();
        Assert.False(Page.goFreeSelectDetail.activeSelf);
        Assert.Single(GC.current.dictMonster);
    }

    // ---- The battle-reward offer ----

    [Fact]
    public void ABattleRewardOfferWeighsRoomsAndEggsAndNeverRepeatsTheOthers()
    {
        var game = Game.NewRun();
        // Nine cards take the whole pool: 4 rooms, one egg for 3 egg entries, one of each other
        // kind; the prisoner needs room in a prison.
        Queue(game, "eBattleReward,9");
        // Grouped by card kind: 4 rooms plus one each of five other kinds make the 9.
        var kinds = Offer().GroupBy(c => c.eCmd).ToDictionary(g => g.Key, g => g.Count());
        Assert.Equal(4, kinds[CardCmd.eRoom]);
        Assert.Equal(new[] { CardCmd.eEgg, CardCmd.eMonCompose, CardCmd.eMWCompose, CardCmd.eEquipment, CardCmd.eBook }.OrderBy(k => k),
            kinds.Where(k => k.Key != CardCmd.eRoom).Select(k => k.Key).OrderBy(k => k));
        Assert.All(kinds.Where(k => k.Key != CardCmd.eRoom), k => Assert.Equal(1, k.Value));

        // With every book read, no book is offered.
        foreach (BookKey eBook in GC.listRandomBook)
            GC.AddBook(eBook, 0);
        Queue(game, "eBattleReward,8");
        Assert.DoesNotContain(Offer(), c => c.eCmd == CardCmd.eBook);

        // A single card is a room about 4 times in 10, an egg 3 in 10.
        UnityEngine.Random.InitState(11);
        // Seed 11 makes the 400 single-card draws repeat; counts starts each kind at 0 through
        // GetValueOrDefault.
        var counts = new Dictionary<CardCmd, int>();
        for (int i = 0; i < 400; i++)
        {
            Page.InitSelector(CardCmd.eBattleReward, 1);
            CardCmd eCmd = Page.listCardSelectItem[0].GetComponent<ScrollItemCard>().eCmd;
            counts[eCmd] = counts.GetValueOrDefault(eCmd) + 1;
            if (i % 50 == 0)
                game.Wait(0.05f);
        }
        // Expected are 400 × 0.4 = 160 rooms and 400 × 0.3 = 120 eggs, each within 40, and 40
        // equipment cards within 25.
        Assert.InRange(counts[CardCmd.eRoom], 160 - 40, 160 + 40);
        Assert.InRange(counts[CardCmd.eEgg], 120 - 40, 120 + 40);
        Assert.InRange(counts[CardCmd.eEquipment], 40 - 25, 40 + 25);
    }
}
