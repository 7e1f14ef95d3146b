/*
 * Drives whole battle days through the defence page with fixed random seeds, then asserts on the
 * shared GC state and on the page's texts and objects. ToBattle builds a run to a known point: the
 * battle kind in tree cell (0, 0), the rooms and goblins built, the start options cleared, Auto
 * Place done and the battle card played. Dungeon stops after Auto Place, out of battle, so that
 * unit methods for damage, buffs and targets can be called directly. Every test begins through one
 * of these two helpers, which call Game.NewRun, and moves time only through game.Wait. The polling
 * loops are capped, so a battle that never ends fails an assertion instead of hanging.
 */
using System.Collections.Generic;
using System.Linq;
using CC;
using UnityEngine;
using Xunit;

using Random = UnityEngine.Random;

/// <summary>A battle day: the battle, the demon lord's powers, the result and its rewards, game over and the boss battle's end.</summary>
public class BattleTests
{
    /// <summary>
    /// Every helper and test reads the one live defence page through this static, so a step taken
    /// by one call is seen by the next.
    /// </summary>
    static pageDefence page => pageDefence.obj;

    /// <summary>
    /// Maps a grid position to the blueprint area's uID. First throws when no area sits at (x, y),
    /// so a wrong position fails the test here rather than building a room somewhere else.
    /// </summary>
    static long Area(int x, int y) => GC.current.dictAreaBlueprint.Values.First(a => a.nGridX == x && a.nGridY == y).uID;

    // A new run with nMonster goblins and the rooms (x, y, key) built; the player ends the start
    // options, lets Auto Place put the goblins, and picks the battle card at the start of the tree.
    static Game ToBattle(TaskKey eKind, int nMonster, params (int x, int y, RoomKey eRoom)[] arrRoom) => ToBattle(eKind, nMonster, null, arrRoom);

    /// <summary>
    /// The setup action runs after NewRun and before the tree cell, rooms and goblins are set.
    /// Stats it adds, as the boss and reward tests do, are therefore in place before the battle.
    /// Seed 3 makes the UnityEngine.Random draws repeat from run to run, and the exact counts the
    /// tests expect depend on that.
    /// </summary>
    internal static Game ToBattle(TaskKey eKind, int nMonster, System.Action setup, params (int x, int y, RoomKey eRoom)[] arrRoom)
    {
        Random.InitState(3);
        var game = Game.NewRun();
        setup?.Invoke();
        // Overwriting tree cell (0, 0) decides which battle the card clicked below starts.
        GC.current.eTaskTree[0, 0] = eKind;
        foreach (var r in arrRoom)
            GC.CreateNewPlayerRoom(Area(r.x, r.y), GC.GetNewPlayerRoom(r.eRoom));
        for (int i = 0; i < nMonster; i++)
            GC.CreateNewPlayerMonster(GC.GetNewPlayerMonsterData(1));
        // Only the gold start option is offered, and its first event item is clicked twice with a
        // wait between, leaving the start event before placement.
        page.InitStartOptionEvnet(new List<StartOptionData> { BData.GetStartOption(EventKey.eStartOptionGold) });
        page.listEventItem[0].OnClick();
        game.Wait(1f);
        page.listEventItem[0].OnClick();
        game.Wait(4f);
        page.RefreshBatchMonsterListSort();
        page.AutoMonsterBatch();
        // Only an active card at (0, 0) is taken, and First throws if the tree shows none. The
        // click selects it and selectActionCard then confirms it.
        page.actionTreeCanvas.listCard.First(c => c.gameObject.activeSelf && c.nX == 0 && c.nY == 0).OnClick();
        game.Wait(0.5f);
        page.selectActionCard.OnClick();
        // Three seconds pass before the caller starts asserting on the battle screen.
        game.Wait(3f);
        return game;
    }

    /// <summary>
    /// False once a popup such as game over takes focus or once the UI type moves on to the battle
    /// result; the polling loops stop on it.
    /// </summary>
    internal static bool InBattle => GC.eDungeonUIType == UIActionType.eBattle && UIMgr.focused == page;

    // Once a second the player taps the background, which whips the hero nearest the demon lord;
    // the screen texts seen meanwhile are kept.
    static List<string> FightWithWhip(Game game)
    {
        var listShown = new List<string>();
        // At most 90 taps, so a battle that never ends stops the loop and the test's later
        // assertions fail instead of the test hanging.
        for (int t = 0; t < 90 && InBattle; t++)
        {
            page.OnClickBackground();
            game.Wait(1f);
            // Program.Show gives the focused screen's texts as lines. The first test searches them
            // for battle messages and for the demon lord's HP.
            listShown.AddRange(Program.Show(UIMgr.focused));
        }
        return listShown;
    }

    static Unit WaitForHero(Game game, System.Func<Unit, bool> match)
    {
        // Polls every 0.1 s for up to 300 steps, about 30 s of game time. If no hero matches by
        // then, First throws and the test fails here.
        for (int i = 0; i < 300 && !page.listAllHero.Any(match); i++)
            game.Wait(0.1f);
        return page.listAllHero.First(match);
    }

    [Fact]
    public void HeroesComeInPassTheRoomsAndFallToTheDemonLordAndItsMonstersThenNightComes()
    {
        // A trap at the entrance, an iron wall next to the demon lord's room, two goblins.
        var game = ToBattle(TaskKey.eGeneralBattle, 2, (0, 0, RoomKey.eOverawe), (2, 1, RoomKey.eIronWall));
        Assert.Equal(UIActionType.eBattle, GC.eDungeonUIType);
        Assert.True(page.goUIBattle.activeSelf);
        // The log entry may name either battle track.
        Assert.Contains(game.log, l => l == "music Music/battle03" || l == "music Music/battle04");
        // Both goblins stand with the demon lord, shielded by the wall next door.
        Assert.Equal(3, page.MWRoom.listMonster.Count);
        Assert.All(page.MWRoom.listMonster.Where(m => !m.isMW), m => Assert.True(m.CheckBuff(BuffKey.eShield)));

        // The first hero comes in on the right, at column 0, and walks left; the trap hurt it.
        var hero = WaitForHero(game, h => h.nowArea != null && GC.GetPlayerAreaData(h.nowArea.uAreaUID).nGridX == 1);
        // The hero stands left of the entrance area and right of the demon lord's room, so it has
        // already walked through the trap.
        Assert.True(hero.transform.position.x < page.dictArea[Area(0, 0)].transform.position.x);
        Assert.True(hero.transform.position.x > page.MWRoom.transform.position.x);
        // Exactly 1 HP is gone, so the trap's hit is the only damage taken so far; the third
        // argument compares to 3 decimals.
        Assert.Equal(hero.fFixMaxHP - 1, hero.fCurrentHP, 3);

        // Bio Weapons II and IV, once read, each take their share off a hero's attack.
        float fAtk = hero.fFixAtk;
        // Each book is added with its read count, which marks it read. The top bar and the hero's
        // stats are then refreshed so that fFixAtk is computed again before the check.
        GC.AddBook(BookKey.eChemiBioWeapon2, BData.GetBook(BookKey.eChemiBioWeapon2).nReadCnt);
        GC.AddBook(BookKey.eChemiBioWeapon4, BData.GetBook(BookKey.eChemiBioWeapon4).nReadCnt);
        page.RefreshTopBar();
        hero.RefreshStat();
        // The two read values are subtracted together from 1. With values of, say, 0.1 and 0.2, an
        // attack of 10 must fall to 7.
        Assert.Equal(fAtk * (1f - GC.GetBookReadValue(BookKey.eChemiBioWeapon2) - GC.GetBookReadValue(BookKey.eChemiBioWeapon4)), hero.fFixAtk, 3);

        var listShown = FightWithWhip(game);
        // The extra second after the fight lets the result screen come up before the checks.
        game.Wait(1f);
        Assert.Contains(listShown, l => l.StartsWith("pageDefence/listBattleText") && l.Contains("/txtText \""));
        // The HP text must at some point have shown something other than 100/100, so the demon
        // lord was hit during the fight.
        Assert.Contains(listShown, l => l.StartsWith("pageDefence/textMawangHP \"") && !l.Contains("\"100/100\""));

        Assert.Contains("sound Sound/victory2", game.log);
        // Every hero of the day is in the kill list, one per point of notoriety, and none is left
        // on the page.
        Assert.Equal(GC.nNotoriety, page.listKill.Count);
        Assert.Empty(page.listAllHero);
        Assert.Equal(UIActionType.eBattleResult, GC.eDungeonUIType);
        Assert.True(page.goUIBattleResult.activeSelf);
        // After the win the speed is back at 1 and the speed button is hidden.
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(51f, page.rtBionicPanel.anchoredPosition.x);
        Assert.False(page.goGameSpeed.activeSelf);
        game.NoError();
    }

    [Fact]
    public void APowerReadiedAndAHeroTappedCastsItAndWithoutManaItIsRefused()
    {
        var game = ToBattle(TaskKey.eGeneralBattle, 0);
        // With no monsters the first power slot is the whip, and the auto-power toggle starts
        // hidden.
        Assert.Equal("Whip", page.listPower[0].txtName.text);
        Assert.False(page.goAutoAtkElt.activeSelf);
        var hero = WaitForHero(game, h => h.nowArea != null);
        Assert.True(GC.fMana >= 1f);
        // The mana counter shows only the whole part of the fractional mana.
        Assert.Equal(Mathf.FloorToInt(GC.fMana).ToString(), page.textManaCnt.text);

        // The first power is readied when the battle starts; a tap on a hero casts it.
        float fMana = GC.fMana, fHP = hero.fCurrentHP;
        // Tapping a hero spends 1 mana on the readied whip. The damage expected is the whip's
        // power from the demon lord's attack, passed through the hero's own damage intake.
        hero.OnMouseUpAsButton();
        Assert.Equal(fMana - 1f, GC.fMana, 3);
        Assert.Equal(fHP - hero.CalcTakeDamage(GC.GetPowerDmg(PowerKey.eWhip, page.MWUnit.fFixAtk)), hero.fCurrentHP, 3);
        Assert.True(hero.CheckBuff(BuffKey.eObey));
        Assert.Equal("<color='orange'>Power : Whip</color>", page.AlertBox.txtTitle.text);

        // An area power readied goes off with a tap on the background, on every hero.
        while (GC.fMana < 2f)
            game.Wait(0.1f);
        // Mana is first left to build up to 2, the cost this power is shown to take.
        page.OnReadyPower(PowerKey.eObey);
        fMana = GC.fMana;
        page.OnClickBackground();
        Assert.Equal(fMana - 2f, GC.fMana, 3);
        Assert.All(page.listAllHero, h => Assert.True(h.CheckBuff(BuffKey.eObey)));

        // Short of mana the cast is refused: nothing lands, and the alert tells so if asked.
        page.OnReadyPower(PowerKey.eWhip);
        // Background taps with the whip readied spend 1 mana each until less than 1 is left; 20 is
        // only a cap on the taps.
        for (int i = 0; i < 20 && GC.fMana >= 1f; i++)
            page.OnClickBackground();
        fMana = GC.fMana;
        // The alert is hidden first, so if it shows again that can only come from the refused
        // cast.
        page.AlertBox.gameObject.SetActive(false);
        hero = page.listAllHero.First(h => h.nowArea != null);
        fHP = hero.fCurrentHP;
        hero.OnMouseUpAsButton();
        Assert.Equal(fHP, hero.fCurrentHP);
        Assert.Equal(fMana, GC.fMana);
        Assert.True(page.AlertBox.gameObject.activeSelf);
        // With power descriptions turned off in the options, a refused cast leaves the alert
        // hidden.
        GC.option.bShowPowerDesc = false;
        page.AlertBox.gameObject.SetActive(false);
        hero.OnMouseUpAsButton();
        Assert.False(page.AlertBox.gameObject.activeSelf);

        // The demon lord's buffs show on its bar; a click describes one.
        page.MWUnit.AddBuff(BuffKey.eShield, 2);
        // A short wait lets the buff bar refresh; exactly one bar item is active, showing the 2
        // stacks.
        game.Wait(0.1f);
        var item = page.listMWBuff.Single(b => b.gameObject.activeSelf);
        Assert.Equal("2", item.textStack.text);
        item.OnClick();
        Assert.True(page.itemBuffDesc.gameObject.activeSelf);
        Assert.Equal(BData.GetBuff(BuffKey.eShield).strName, page.itemBuffDesc.txtName.text);
        Assert.Equal(BData.GetBuff(BuffKey.eShield).strDesc, page.itemBuffDesc.txtDesc.text);

        // The auto-power toggle shows only with its rebirth item.
        page.toggledAutoAtk();
        Assert.False(page.goAutoAtkElt.activeSelf);
        // With a rebirth pack whose detail holds eAutoPower, the same call now shows the toggle;
        // the store key is the pack itself.
        GC.current.dictRebirthStore[ValueKey.eRebirthPack1] = new PlayerRebirthStoreData { dictDetail = { [ValueKey.eAutoPower] = 1 } };
        page.toggledAutoAtk();
        Assert.True(page.goAutoAtkElt.activeSelf);

        // The speed button goes x1, x2, pause, x0.5; the speed chosen is where the next battle starts.
        page.ChageAttach();
        // From x1, one press gives x2 and timeScale 2, a second gives timeScale 0, which is the
        // pause, and a third gives x0.5.
        Assert.Equal("x2", page.AttachTxt.text);
        Assert.Equal(2f, Time.timeScale);
        page.ChageAttach();
        Assert.Equal(0f, Time.timeScale);
        page.ChageAttach();
        Assert.Equal("x0.5", page.AttachTxt.text);
        // Loading a new battle card keeps the speed that was chosen.
        page.LoadActionCard(TaskKey.eGeneralBattle);
        game.Wait(3f);
        Assert.Equal("x0.5", page.AttachTxt.text);
        Assert.Equal(0.5f, Time.timeScale);
        game.NoError();
    }

    [Fact]
    public void AWonBattleGivesExperienceWithLevelUpsAndRewardsThatApplyWhenTaken()
    {
        var game = ToBattle(TaskKey.eGeneralBattle, 2);
        FightWithWhip(game);
        game.Wait(3f);

        // The 11 heroes of day 2 killed: 55 exp for the demon lord and each monster (20 make a
        // level), 11 for each room.
        Assert.Equal(11, page.listKill.Count);
        // 55 is 5 for each of the 11 kills. The stored level is 1 while the result text reads
        // Lv.2, so these values pair nLevel 1 with Lv.2.
        Assert.Equal(1, GC.current.dataMW.nLevel);
        Assert.Equal("Lv.2<color=orange>(▲1)</color>", page.textBattleResultMWLevel.text);
        Assert.Equal("+55exp(35/40)", page.textBattleResultMWExp.text);
        Assert.Equal("+55exp", page.textBattleResultMonExp.text);
        Assert.Equal("+11exp", page.textBattleResultRoomExp.text);
        // Each goblin also ends at nLevel 1.
        Assert.All(GC.GetPlayerMonsterList(), m => Assert.Equal(1, m.nLevel));

        // The rewards are listed gold first, then the card; taking an item removes it from the
        // list.
        Assert.Equal(new[] { ItemType.eGold, ItemType.eBattleReward }, GC.listBattleReward);
        var items = page.listBattleRewardItem.Where(i => i.gameObject.activeSelf).ToList();
        Assert.Equal(new[] { "Gold", "Reward Card" }, items.Select(i => i.textName.text));
        // The gold shown is the page's nBattleGold cast to a whole number, and clicking it adds
        // that same amount to GC.nGold.
        Assert.Equal("+" + (long)page.nBattleGold, items[0].textValue.text);
        long nGold = GC.nGold;
        items[0].OnClick();
        Assert.Equal(nGold + (long)page.nBattleGold, GC.nGold);
        // The top bar shows nRefGold with group separators, the N0 format.
        Assert.Equal(GC.nRefGold.ToString("N0"), page.textGoldText.text);
        Assert.Equal(new[] { ItemType.eBattleReward }, GC.listBattleReward);

        // Going on with the reward card unclaimed asks first; a yes leaves it.
        page.NextDay();
        // The day does not advance while the question is open: the message box has focus and the
        // UI type is still the battle result.
        var msg = Assert.IsType<MsgBox>(UIMgr.focused);
        Assert.Equal(BData.GetStrings("UI0115"), msg.textMsg.text);
        Assert.Equal(UIActionType.eBattleResult, GC.eDungeonUIType);
        // A yes moves on without the card, back to the action card tree.
        msg.OnYes();
        game.Wait(2f);
        Assert.Equal(UIActionType.eActionCardTree, GC.eDungeonUIType);
        game.NoError();
    }

    [Fact]
    public void WhenTheDemonLordFallsTheBattleStopsAndTheRunEndsOnItsScore()
    {
        var game = ToBattle(TaskKey.eGeneralBattle, 0);
        // With no monsters the heroes beat the demon lord; the loop waits up to 90 s for the
        // game-over popup.
        for (int i = 0; i < 90 && !(UIMgr.focused is PopupGameOver); i++)
            game.Wait(1f);
        var popup = Assert.IsType<PopupGameOver>(UIMgr.focused);
        Assert.Equal("0/100", page.textMawangHP.text);
        // The battle is frozen: time scale is 0 and every hero is back in state eNone.
        Assert.Equal(0f, Time.timeScale);
        Assert.All(page.listAllHero, h => Assert.Equal(Unit.State.eNone, h.eState));
        Assert.Equal("Game Over", popup.textTitle.text);
        var lines = popup.listLine.Where(l => l.gameObject.activeSelf).ToList();
        // The first active line is days survived, 2. The popup has 5 active lines, and the 2
        // maseog shown are also the run's total.
        Assert.Equal(("Days survived", "2"), (lines[0].txtDesc.text, lines[0].txtPt.text));
        Assert.Equal(5, lines.Count);
        Assert.Equal("2", popup.itemMaseog.textMaseog.text);
        Assert.Equal(2, GC.current.uMaseog);

        popup.OnClickClose();
        game.Wait(3f);
        // Closing the popup returns to the title scene, whose Continue item is then not
        // interactable.
        Assert.Equal("scene 1_Title", game.log.Last(l => l.StartsWith("scene")));
        Assert.False(game.Page<pageTitle>().itemContinue.interactable);
        game.NoError();
    }

    [Fact]
    public void AWonBossBattleEndsOnItsTextHealsTheDemonLordAndOpensTheNextTree()
    {
        // The added 200 attack and 2000 HP let the demon lord win the boss battle on its own.
        var game = ToBattle(TaskKey.eBossBattle, 0, () => { GC.AddMWStat(BuffKey.eAttack, 200); GC.AddMWStat(BuffKey.eHP, 2000); });

        // The boss comes first, three times as strong, with its goddess's blessings.
        var boss = WaitForHero(game, h => true);
        // The first hero of any kind is taken, and it must be the boss named by boss battle data
        // 0.
        Assert.True(boss.isBoss);
        Assert.Equal(BData.GetBossBattleData(0).sBossID, boss.sUnitID);
        Assert.True(boss.CheckBuff(BuffKey.eShield) && boss.CheckBuff(BuffKey.eRegen));
        Assert.StartsWith("Heroes enter with 3 <color='orange'>Regen</color>.", page.txtGoddess.text);
        // The demon lord itself starts the battle confused.
        Assert.True(page.MWUnit.CheckBuff(BuffKey.eConfuse));

        // Up to 90 s for the battle to end; a rare-relics reward marks the boss win.
        for (int i = 0; i < 90 && InBattle; i++)
            game.Wait(1f);
        Assert.Contains(ItemType.eRareRelics, GC.listBattleReward);
        // The old tree reference is kept so the NotSame check below can see a new tree object
        // replace it.
        var tree = GC.current.eTaskTree;
        page.NextDay();
        // The unclaimed-reward question is answered yes, as in the reward test.
        Assert.IsType<MsgBox>(UIMgr.focused).OnYes();
        game.Wait(3f);
        Assert.Equal("\"I will return... Boss battle 1 is over.\"", page.txtTempBossEnd.text);
        Assert.Equal(1, GC.nBossBattle);
        // After the boss text the demon lord's HP is set back to its full computed HP.
        Assert.Equal(GC.statMW.fCalcHP, (float)GC.current.fMWHP);
        game.Wait(4f);
        Assert.Equal(UIActionType.eActionCardTree, GC.eDungeonUIType);
        Assert.NotSame(tree, GC.current.eTaskTree);
        Assert.True(page.actionTreeCanvas.gameObject.activeSelf);
        // The boss music entry appears exactly once in the whole log.
        Assert.Single(game.log, l => l == "music Music/boss_battle");
        game.NoError();
    }

    // A new run with nMonster goblins placed by Auto Place with the demon lord, out of battle.
    static Game Dungeon(int nMonster)
    {
        // Same seed and placement as ToBattle, but with no start options, no tree card and no
        // battle, so the units stand still for direct calls.
        Random.InitState(3);
        var game = Game.NewRun();
        for (int i = 0; i < nMonster; i++)
            GC.CreateNewPlayerMonster(GC.GetNewPlayerMonsterData(1));
        page.RefreshBatchMonsterListSort();
        page.AutoMonsterBatch();
        return game;
    }

    /// <summary>
    /// The monsters in the demon lord's room other than the demon lord itself, in list order.
    /// </summary>
    static List<Unit> Goblins => page.MWRoom.listMonster.Where(m => !m.isMW).ToList();

    [Fact]
    public void DefenceAndBlockCutAHitShieldAndArmourStopItAndUndeadRevives()
    {
        var game = Dungeon(2);
        Unit mw = page.MWUnit, goblin = Goblins[0], other = Goblins[1];
        // These two values fix the demon lord's intake: 10 comes through as 7 and 2 as 1.
        Assert.Equal(7f, mw.CalcTakeDamage(10f));
        Assert.Equal(1f, mw.CalcTakeDamage(2f));

        mw.AddBuff(BuffKey.eBlock, 1);
        // Block halves the 7 to 3.5 and is used up by that one hit.
        Assert.Equal(3.5f, mw.SetDamage(mw.CalcTakeDamage(10f)));
        Assert.False(mw.CheckBuff(BuffKey.eBlock));
        mw.AddBuff(BuffKey.eShield, 1);
        // A shield takes a whole hit however large and is then spent.
        Assert.Equal(0f, mw.SetDamage(50f));
        Assert.False(mw.CheckBuff(BuffKey.eShield));
        mw.AddBuff(BuffKey.eArmor, 5);
        // Armour absorbs point for point: 5 stacks take the 3 and keep 2, and the next hit of 6
        // uses those 2, lets 4 through and removes the armour.
        Assert.Equal(0f, mw.SetDamage(3f));
        Assert.Equal(2, mw.GetBuffStack(BuffKey.eArmor));
        Assert.Equal(4f, mw.SetDamage(6f));
        Assert.False(mw.CheckBuff(BuffKey.eArmor));
        game.Wait(0.1f);
        // HP is 100 - 3.5 - 4 = 92.5; the text shows 92, dropping the fraction.
        Assert.Equal(92.5f, mw.fCurrentHP);
        Assert.Equal("92/100", page.textMawangHP.text);

        goblin.AddBuff(BuffKey.eUndead, 1);
        // Undead holds the goblin at 1 HP from one killing hit and is removed; the next hit kills
        // it and puts it in the dead list.
        goblin.SetDamage(1000f);
        Assert.Equal(1f, goblin.fCurrentHP);
        Assert.False(goblin.CheckBuff(BuffKey.eUndead));
        goblin.SetDamage(5f);
        Assert.Equal(Unit.State.eDead, goblin.eState);
        Assert.Contains(goblin, page.listDeadMonster);

        // Thetis takes its share off the hits of a slowed attacker.
        other.AddSkill(SkillKey.eThetis);
        // The base damage is taken before the slow is added, so the only change between the two
        // calls is the slow on the attacker.
        float fDmg = mw.CalcGiveDamage(SkillKey.eAttack, other);
        mw.AddBuff(BuffKey.eSlow, 1);
        Assert.Equal(fDmg * (1f - BData.GetSkill(SkillKey.eThetis).fValue01), mw.CalcGiveDamage(SkillKey.eAttack, other), 3);
        game.NoError();
    }

    [Fact]
    public void BuffsStackTurnBuffsWearOffAnActionAtATimeAndImmuneOrCurseStopsOne()
    {
        var game = Dungeon(1);
        var goblin = Goblins[0];
        float fAtk = goblin.fFixAtk;
        goblin.AddBuff(BuffKey.eWeak, 1);
        goblin.AddBuff(BuffKey.eWeak, 1);
        goblin.AddBuff(BuffKey.eVamp, 9);
        // Two Weak additions stack to 2, and after the refresh wait the attack is a quarter of
        // what it was.
        Assert.Equal(2, goblin.GetBuffStack(BuffKey.eWeak));
        game.Wait(0.1f);
        Assert.Equal(fAtk * 0.25f, goblin.fFixAtk, 3);

        // Ending an action takes one Weak stack off but leaves Vamp at 9. ReduceBuff then brings
        // Vamp from 9 down to 5.
        goblin.OnUnitEndAction();
        Assert.Equal(1, goblin.GetBuffStack(BuffKey.eWeak));
        Assert.Equal(9, goblin.GetBuffStack(BuffKey.eVamp));
        goblin.ReduceBuff(BuffKey.eVamp);
        Assert.Equal(5, goblin.GetBuffStack(BuffKey.eVamp));
        goblin.OnUnitEndAction();
        // The second action ends Weak, and after the refresh the attack is back where it started.
        Assert.False(goblin.CheckBuff(BuffKey.eWeak));
        game.Wait(0.1f);
        Assert.Equal(fAtk, goblin.fFixAtk, 3);

        goblin.AddBuff(BuffKey.eImmune, 1);
        // Immune blocks the stun added through the dictionary overload and is itself used up.
        goblin.AddBuff(new Dictionary<BuffKey, int> { [BuffKey.eStun] = 1 });
        Assert.False(goblin.CheckBuff(BuffKey.eStun) || goblin.CheckBuff(BuffKey.eImmune));
        goblin.AddBuff(BuffKey.eCurse, 1);
        goblin.AddBuff(BuffKey.eRage, 3);
        // Curse likewise stops the Rage and is spent.
        Assert.False(goblin.CheckBuff(BuffKey.eRage) || goblin.CheckBuff(BuffKey.eCurse));
        game.NoError();
    }

    [Fact]
    public void BurnFeedsPoisonAndCorpseBombWithTheirRelicsAndCerberosBitesOnlyBurningTargetsMore()
    {
        var game = Dungeon(2);
        Unit mw = page.MWUnit, goblin = Goblins[0], other = Goblins[1];

        // Toxic Smoke: a poison tick deals half the burn stack more.
        GC.AddRelic(RelicKey.ePoisonWithBurnDmg);
        other.AddBuff(BuffKey.ePoison, 4);
        other.AddBuff(BuffKey.eBurn, 6);
        // nExtra is half the burn stack, rounded; with the 6 added here that is 3. The stack is
        // read back from the unit rather than assumed.
        long nBurn = other.GetBuffStack(BuffKey.eBurn), nExtra = Mathf.RoundToInt(0.5f * nBurn);
        float fHP = other.fCurrentHP;
        other.CheckPreActionBuff();
        // One tick runs here: 4 poison plus 3 extra, through the target's intake, times the global
        // poison multiplier.
        Assert.Equal(fHP - other.CalcTakeDamage(4 + nExtra) * GC.fPoisonDmgInc, other.fCurrentHP, 3);

        // Funeral Pyre: a corpse bomb that Death Grip sets off deals half the burn stack more to
        // its side of the room.
        GC.AddRelic(RelicKey.eCorpsebombWithBurn);
        // Charm turns the goblin's attack on its own side and the taunt draws it to the other
        // goblin, whose corpse bomb Death Grip sets off. The demon lord then takes the 5 bomb
        // stacks plus the same extra.
        goblin.AddSkill(SkillKey.eEqDeathGrip);
        goblin.AddBuff(BuffKey.eCharm, 1);
        other.AddBuff(BuffKey.eTaunt, 1);
        other.AddBuff(BuffKey.eCorpsebomb, 5);
        fHP = mw.fCurrentHP;
        page.OnSkillAttack(goblin, SkillKey.eAttack);
        Assert.Equal(fHP - mw.CalcTakeDamage(5 + nExtra), mw.fCurrentHP, 3);

        // Cerberos bites each of three targets, a burning one three times.
        other.RemoveBuffByType(BuffKey.eTaunt);
        // 20 Evade stacks on each unit count the bites: each bite that lands spends one.
        foreach (Unit u in new[] { mw, goblin, other })
            u.AddBuff(BuffKey.eEvade, 20);
        for (int i = 0; i < 4; i++)
            page.OnSkillAttack(goblin, SkillKey.eCerberos);
        // Four casts: the demon lord and the goblin lose 4 each, 20 to 16, while the burning
        // target loses 12, 20 to 8, three bites a cast.
        Assert.Equal(new long[] { 16, 16, 8 }, new[] { mw, goblin, other }.Select(u => u.GetBuffStack(BuffKey.eEvade)));
        game.NoError();
    }

    [Fact]
    public void CharmTurnsAUnitsAttacksOnItsOwnSideConfuseHalfTheTimeAndTauntDrawsThem()
    {
        var game = Dungeon(2);
        long uRoom = page.MWRoom.scArea.uAreaUID;
        Unit goblin = Goblins[0], other = Goblins[1];
        // Out of battle the goblin has no enemy in the room.
        Assert.Empty(page.GetTarget(uRoom, false, TargetFindType.eEnemy, 1, goblin));

        goblin.AddBuff(BuffKey.eCharm, 1);
        // Charmed, its one enemy target is a non-hero of its own side, and all enemies come to the
        // room's three units.
        Assert.False(page.GetTarget(uRoom, false, TargetFindType.eEnemy, 1, goblin).Single().isHero);
        Assert.Equal(3, page.GetTarget(uRoom, false, TargetFindType.eAllEnemies, 1, goblin).Count);
        other.AddBuff(BuffKey.eTaunt, 1);
        // Asked for 3 targets in 20 tries, it gets the taunting monster alone every time.
        Assert.All(Enumerable.Range(0, 20), _ => Assert.Same(other, page.GetTarget(uRoom, false, TargetFindType.eEnemy, 3, goblin).Single()));

        goblin.RemoveBuffByType(BuffKey.eCharm);
        goblin.AddBuff(BuffKey.eConfuse, 1);
        // Confused, between 70 and 130 of 200 tries find a target, about half.
        Assert.InRange(Enumerable.Range(0, 200).Count(_ => page.GetTarget(uRoom, false, TargetFindType.eEnemy, 1, goblin).Count > 0), 70, 130);
        game.NoError();
    }

    [Fact]
    public void ManaIsCappedACastNeedsItsWholeCostAndAPausedBattleCastsNothing()
    {
        var game = ToBattle(TaskKey.eGeneralBattle, 0);
        GC.fMana = 15f;
        // Setting 15 reads back 10, the cap.
        Assert.Equal(10f, GC.fMana);
        var hero = WaitForHero(game, h => h.nowArea != null);

        page.OnReadyPower(PowerKey.eObey);
        GC.fMana = 1.9f;
        page.OnClickBackground();
        // 1.9 is short of the area power's 2, so nothing is spent and no buff lands; exactly 2
        // casts it and leaves 0.
        Assert.Equal(1.9f, GC.fMana);
        Assert.False(hero.CheckBuff(BuffKey.eObey));
        GC.fMana = 2f;
        page.OnClickBackground();
        Assert.Equal(0f, GC.fMana);
        Assert.True(hero.CheckBuff(BuffKey.eObey));

        // Speed x0 is a pause: the battle stands still and no power goes off.
        page.OnReadyPower(PowerKey.eWhip);
        GC.fMana = 5f;
        // Two presses from x1 reach x0. The tapped hero then keeps its HP and position, and the 5
        // mana stay, over a full second.
        page.ChageAttach();
        page.ChageAttach();
        Assert.Equal("x0", page.AttachTxt.text);
        float fHP = hero.fCurrentHP;
        Vector3 vPos = hero.transform.position;
        hero.OnMouseUpAsButton();
        game.Wait(1f);
        Assert.Equal(5f, GC.fMana);
        Assert.Equal(fHP, hero.fCurrentHP);
        Assert.Equal(vPos, hero.transform.position);
        game.NoError();
    }

    [Fact]
    public void AKilledHeroGivesManaByItsRankNextToAnAltarItsSoulMayStayAndItIsCountedOnceGone()
    {
        // An altar of souls (a 60% chance) beside the way.
        var game = ToBattle(TaskKey.eGeneralBattle, 0, (1, -1, RoomKey.eAltarUpg3));
        // Each of the day's heroes is killed in turn with mana zeroed first, so afterwards
        // GC.fMana holds exactly that kill's grant: 1 for a boss, 0.2 otherwise.
        for (int i = 0; i < GC.nNotoriety; i++)
        {
            var hero = WaitForHero(game, h => h.nowArea != null && !h.isDead);
            GC.fMana = 0f;
            hero.SetDamage(1000f);
            Assert.Equal(hero.isBoss ? 1f : 0.2f, GC.fMana, 3);
        }
        game.Wait(2f);
        Assert.Equal(GC.nNotoriety, page.listKill.Count);
        // The soul count can be anything from 1 up to the number of heroes, since each altar roll
        // may fail; seed 3 makes the count repeat.
        Assert.InRange((long)page.uBattleSoul, 1, GC.nNotoriety);
        Assert.Contains("sound Sound/victory2", game.log);
        Assert.Equal(new[] { ItemType.eGold, ItemType.eSoul, ItemType.eBattleReward }, GC.listBattleReward);
        long nSoul = page.uBattleSoul;
        // The soul reward is found by its localized name, and taking it makes the soul total equal
        // to the amount won.
        page.listBattleRewardItem.First(r => r.gameObject.activeSelf && r.textName.text == BData.GetStrings("eSoul")).OnClick();
        Assert.Equal(nSoul, (long)GC.uRefSoul);
        game.NoError();
    }

    [Theory]
    [InlineData(TaskKey.eGeneralBattle, new[] { ItemType.eGold, ItemType.eBattleReward })]
    [InlineData(TaskKey.eSpecialBattle, new[] { ItemType.eGold, ItemType.eBattleReward, ItemType.eRelicOne })]
    [InlineData(TaskKey.eBossBattle, new[] { ItemType.eGold, ItemType.eBattleReward, ItemType.eRareRelics })]
    public void TheRewardsAreGoldAndACardAnEliteBattleAddsARelicAndABossBattleARareOne(TaskKey eKind, ItemType[] arrReward)
    {
        // The boost from the boss test lets every battle kind end in a win.
        var game = ToBattle(eKind, 0, () => { GC.AddMWStat(BuffKey.eAttack, 200); GC.AddMWStat(BuffKey.eHP, 2000); });
        for (int i = 0; i < 90 && InBattle; i++)
            game.Wait(1f);
        // The order is checked too: gold, then the card, then any relic.
        Assert.Equal(arrReward, GC.listBattleReward);

        // An elite battle's relic is taken on the page's decide panel.
        var relics = page.listBattleRewardItem.Where(r => r.gameObject.activeSelf)
            .Select(r => (item: r, data: BData.dictRelic.Values.FirstOrDefault(d => d.strName == r.textName.text))).Where(x => x.data != null).ToList();
        // Relic cards are found by matching the shown name to a relic's name; only the elite
        // battle has one.
        Assert.Equal(eKind == TaskKey.eSpecialBattle ? 1 : 0, relics.Count);
        foreach (var (item, data) in relics)
        {
            item.OnClick();
            Assert.True(page.goBattleResultDecide.activeSelf);
            // Clicking the relic opens the decide panel, and taking it adds the relic and closes
            // the panel.
            page.GetBattleRewardRelic();
            Assert.True(GC.CheckRelic(data.eKey));
            Assert.False(page.goBattleResultDecide.activeSelf);
        }
        game.NoError();
    }

    [Fact]
    public void APooledMonsterSetUpAgainWearsItsOwnEquipmentOnce()
    {
        var game = Dungeon(0);
        var data = GC.GetPlayerMonster(GC.CreateNewPlayerMonster(GC.GetNewPlayerMonsterData(1)));
        // The goblin gets one piece of equipment before it is placed.
        GC.AddMonsterEquipment(data, GC.GetNewPlayerEquipmentData(1));
        page.RefreshBatchMonsterListSort();
        page.AutoMonsterBatch();
        // A further refresh of the placed monsters must not add the armour skill again: the skills
        // are exactly the goblin's own and the armour's, in that order.
        page.RefreshBatchMonster();
        Assert.Equal(new[] { SkillKey.eGoblin, SkillKey.eLeatherArmor }, Goblins.Single().listSkill);
        game.NoError();
    }
}
