/*
 * Plays the run's main loop through pageDefence and the title page. It covers start options and
 * their gains, picking cards on the action tree, the screen each card kind opens, the minimap, the
 * review prompt after day 20, and continuing a saved run after a simulated app restart. Pick taps
 * a tree card and then its raised copy, forcing the random seed so that an event card does or does
 * not turn into a battle. Rest ends a day from the card selector. Restart clears the engine and
 * the player data but keeps the data path, so continue finds the save. Scene loads are counted
 * through the "scene 2_Defence" lines in game.log, which Restart empties and reattaches.
 */
using System.Collections.Generic;
using System.Linq;
using CC;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

using Random = UnityEngine.Random;

/// <summary>The run's main loop: start options, the action tree, the minimap, the way back to the tree, save and resume.</summary>
public class RunLoopTests
{
    static pageDefence page => pageDefence.obj;

    /// <summary>
    /// Only active cards in row y count; cards of unused slots are inactive and left out.
    /// </summary>
    static List<ActionCard> Cards(int y) => page.actionTreeCanvas.listCard.Where(c => c.gameObject.activeSelf && c.nY == y).ToList();

    // The player taps the tree card at (x, y), then the raised pick; an event card turns into a
    // battle when the pick's first roll is under 15.
    static void Pick(Game game, int x, int y, bool bEventBattle = false)
    {
        Cards(y).First(c => c.nX == x).OnClick();
        game.Wait(0.5f);
        // Scans seeds 0 to 99 for the first whose first Random.Range(0, 100) roll falls on the
        // wanted side of 15, since the comparison binds before ==. With bEventBattle false, a seed
        // whose first roll is, say, 42 qualifies. First throws if none of the hundred seeds match.
        int nSeed = Enumerable.Range(0, 100).First(s => { Random.InitState(s); return Random.Range(0, 100) < 15 == bEventBattle; });
        // Reseeding just before the click makes the pick's first roll the very value tested above.
        Random.InitState(nSeed);
        page.selectActionCard.OnClick();
        game.Wait(3f);
    }

    // On the dungeon card selector, the player rests: the day is done.
    static void Rest(Game game)
    {
        // The rest card is found by command; First throws if no such card is shown, so callers
        // must be on the card selector.
        page.listCardSelectItem.Select(g => g.GetComponent<ActionCard>()).First(c => c.eCmd == CardCmd.eRest).OnClick();
        game.Wait(3f);
    }

    // The app started again on the same save, at the title; the log starts again too.
    static pageTitle Restart(Game game)
    {
        // The path is kept across EngineLoop.Reset and set back afterwards, so the restarted app
        // reads the same save.
        string strPath = Application.persistentDataPath;
        EngineLoop.Reset();
        GC.current = new PlayerData();
        Application.persistentDataPath = strPath;
        game.log.Clear();
        // The log is reattached after the reset, so scene loads are counted from zero again.
        EngineLoop.Log += game.log.Add;
        Scenes.Register();
        SceneManager.LoadScene("1_Title");
        game.Wait(0.5f);
        return game.Page<pageTitle>();
    }

    [Fact]
    public void AStartOptionRunsItsCommandsShowsTheGainAndTheEndLeadsToTheTree()
    {
        var game = Game.NewRun();
        page.InitStartOptionEvnet(new List<StartOptionData> { BData.GetStartOption(EventKey.eStartOptionRelic),
            BData.GetStartOption(EventKey.eStartOptionGold), BData.GetStartOption(EventKey.eStartOptionMW) });
        // Before any option is taken the prompt is UI0128; after one gain it turns to UI0129.
        Assert.Equal(BData.GetStrings("UI0128"), page.txtEventDesc.text);
        Assert.Equal("Gain 100 gold.", page.listEventItem[1].textDist.text);

        page.listEventItem[1].OnClick();
        game.Wait(1f);
        // The run starts with 100 gold and the option adds 100, giving 200.
        Assert.Equal(200, GC.nGold);
        Assert.Equal("200", page.textGoldText.text);
        Assert.Equal(BData.GetStrings("UI0129"), page.txtEventDesc.text);
        // After the gain only one row stays active, and taking it leads to the tree.
        Assert.Single(page.listEventItem, i => i.gameObject.activeSelf);

        page.listEventItem[0].OnClick();
        game.Wait(4f);
        // The end reloads the defence scene, so its load line appears twice: once for the run
        // start, once now.
        Assert.Equal(2, game.log.Count(l => l == "scene 2_Defence"));
        Assert.Equal(UIActionType.eActionCardTree, GC.eDungeonUIType);
        Assert.True(page.actionTreeCanvas.gameObject.activeSelf);
        Assert.False(page.goUIActionEvent.activeSelf);
        Assert.Equal("D+1", page.textDay.text);
        // The reload keeps the gold at 200.
        Assert.Equal(200, GC.nGold);
        game.NoError();
    }

    [Fact]
    public void AGainThatOpensItsOwnScreenComesBackToTheEndOfTheOptions()
    {
        var game = Game.NewRun();
        page.InitStartOptionEvnet(new List<StartOptionData> { BData.GetStartOption(EventKey.eStartOptionRoom) });
        page.listEventItem[0].OnClick();
        game.Wait(1f);
        Assert.Equal(UIActionType.eDungeonSet, GC.eDungeonUIType);
        // The room option opens dungeon setup with exactly one room queued.
        Assert.Single(GC.listDungeonSetData);

        page.SkipBuild();
        // SkipBuild asks for confirmation, and OnYes on the message box gives it.
        Assert.IsType<MsgBox>(UIMgr.focused).OnYes();
        game.Wait(1f);
        Assert.Equal(UIActionType.eStartOption, GC.eDungeonUIType);
        Assert.True(page.goUIActionEvent.activeSelf);
        Assert.Equal(BData.GetStrings("UI0129"), page.txtEventDesc.text);
        // IndexOf finds the first load; skipping past it shows that going back to the options
        // loaded no scene again.
        Assert.DoesNotContain("scene 2_Defence", game.log.Skip(game.log.IndexOf("scene 2_Defence") + 1));
        game.NoError();
    }

    [Fact]
    public void TheTreeShowsTheTaskTreeAndOnlyTheNextRowCanBePicked()
    {
        var game = Game.ToTree(TaskKey.eDungeon, TaskKey.eTreasure, TaskKey.eDungeon);
        var tree = GC.current.eTaskTree;
        var shown = page.actionTreeCanvas.listCard.Where(c => c.gameObject.activeSelf).ToList();
        // One shown card per tree cell, since Length of the 2D array counts every (x, y).
        Assert.Equal(tree.Length, shown.Count);
        Assert.All(shown, c => Assert.Equal(BData.GetAction(tree[c.nX, c.nY]).strName, c.textName.text));
        // Only row 0 is pickable on a fresh tree.
        Assert.All(shown, c => Assert.Equal(c.nY == 0, c.btn.interactable));

        // Picking moves the day from D+1 to D+2 and stores the picked position (2, 0).
        Pick(game, 2, 0);
        Assert.Equal("D+2", page.textDay.text);
        Assert.Equal(2, GC.nNowTaskTreeX);
        Assert.Equal(0, GC.nNowTaskTreeY);
        Assert.Equal(UIActionType.eCardSelector, GC.eDungeonUIType);
        Assert.False(page.actionTreeCanvas.gameObject.activeSelf);

        Rest(game);
        Assert.True(page.actionTreeCanvas.gameObject.activeSelf);
        // After the rest, rows 0 and 2 are locked and row 1 is open: only the row after the last
        // pick can be picked.
        Assert.All(Cards(0).Concat(Cards(2)), c => Assert.False(c.btn.interactable));
        Assert.All(Cards(1), c => Assert.True(c.btn.interactable));
        Assert.Same(page, UIMgr.focused);
        game.NoError();
    }

    [Theory]
    [InlineData(TaskKey.eGeneralBattle)]
    [InlineData(TaskKey.eDealer)]
    [InlineData(TaskKey.eEvent)]
    [InlineData(TaskKey.eDungeon)]
    [InlineData(TaskKey.eTreasure)]
    [InlineData(TaskKey.eHeroUpgrade)]
    [InlineData(TaskKey.eAstrologer)]
    [InlineData(TaskKey.eDarkDealer)]
    public void EachKindOfCardOpensItsScreen(TaskKey eKey)
    {
        var game = Game.ToTree(eKey);
        int nScene = game.log.Count(l => l == "scene 2_Defence");
        Pick(game, 0, 0);
        Assert.Equal("D+2", page.textDay.text);

        bool bBattle = eKey == TaskKey.eGeneralBattle;
        // Only a general battle reloads the defence scene; every other kind keeps the load count.
        Assert.Equal(bBattle ? nScene + 1 : nScene, game.log.Count(l => l == "scene 2_Defence"));
        // Dungeon and treasure cards fall through to the default, the card selector panel.
        var (eType, goPanel) = bBattle ? (UIActionType.eBattle, page.goUIBattle) : eKey switch
        {
            TaskKey.eDealer => (UIActionType.eActionDealer, page.goUIDealerStore),
            TaskKey.eEvent => (UIActionType.eActionEvent, page.goUIActionEvent),
            TaskKey.eHeroUpgrade => (UIActionType.eHeroUpgrade, page.goUIHeroUpgrade),
            TaskKey.eAstrologer => (UIActionType.eViewCardList, page.goUIPlayerCardList),
            TaskKey.eDarkDealer => (UIActionType.eDarkDealer, page.goUIDarkDealerMain),
            _ => (UIActionType.eCardSelector, page.goUICardSelect),
        };
        Assert.Equal(eType, GC.eDungeonUIType);
        Assert.True(goPanel.activeSelf);
        Assert.False(page.actionTreeCanvas.gameObject.activeSelf);
        if (eKey == TaskKey.eEvent)
            Assert.Equal(BData.GetEvent(GC.current.eLastActionEventKey).strMsg, page.txtEventDesc.text);
        if (eKey == TaskKey.eTreasure)
            Assert.Equal(3, page.listCardSelectItem.Count(g => g.GetComponent<ScrollItemCard>().eCmd == CardCmd.eRelic));
        if (eKey == TaskKey.eDungeon)
            Assert.Contains(page.listCardSelectItem, g => g.GetComponent<ActionCard>().textName.text == BData.GetAction(TaskKey.eRest).strName);
        if (eKey == TaskKey.eHeroUpgrade)
            Assert.Equal(3, page.listHeroUpgradeItem.Count(i => i.gameObject.activeSelf));
        if (eKey == TaskKey.eDarkDealer)
            Assert.Equal(3, page.listDarkDealerActionCard.Count(c => c.gameObject.activeSelf));
        game.NoError();
    }

    [Fact]
    public void TheMinimapShowsTheRouteAndAStopTellsWhatItIs()
    {
        var game = Game.ToTree(TaskKey.eDungeon, TaskKey.eDungeon, TaskKey.eDungeon);
        Pick(game, 1, 0);
        page.OnClickActionCardMenu();
        Assert.True(page.goUIMiniMap.activeSelf);

        // Filled from the last row and column down, the boss row left off.
        var items = page.listMiniMapImg.Where(i => i.gameObject.activeSelf).ToList();
        // The tree's first dimension is its column count.
        int nCntX = GC.current.eTaskTree.GetLength(0);
        // One item per cell, minus one row's worth for the boss row.
        Assert.Equal(GC.current.eTaskTree.Length - nCntX, items.Count);
        for (int i = 0; i < items.Count; i++)
        {
            // Maps item i back to its cell, last column first and rows counting down. With 3
            // columns and 5 rows, i=0 is (2,3), i=2 is (0,3) and i=3 is (2,2).
            int x = nCntX - 1 - i % nCntX, y = GC.current.eTaskTree.GetLength(1) - 2 - i / nCntX;
            Assert.Equal(x == 1 && y == 0, items[i].imgSelectFrame.gameObject.activeSelf);
            // Only the picked stop (1, 0) has the select frame; other row-0 stops are dimmed to
            // alpha 0.3, and all the rest are at full alpha.
            Assert.Equal(y == 0 && x != 1 ? 0.3f : 1f, items[i].imgThumb.color.a);
        }

        var stop = items[0];
        var eKey = GC.current.eTaskTree[nCntX - 1, GC.current.eTaskTree.GetLength(1) - 2];
        // A dark dealer stop is expected to show the general battle action's name and description.
        if (eKey == TaskKey.eDarkDealer) eKey = TaskKey.eGeneralBattle;
        stop.OnClick();
        // Program.Show returns the focused UI's fields as text lines, which are searched for the
        // name and description fields.
        var lines = Program.Show(UIMgr.focused);
        Assert.Contains(lines, l => l.Contains("txtName \"" + BData.GetAction(eKey).strName + "\""));
        Assert.Contains(lines, l => l.Contains("txtDesc \"" + BData.GetAction(eKey).strDesc + "\""));
        game.NoError();
    }

    [Fact]
    public void AfterDayTwentyTheReviewIsAskedOnceOnTheWayBackToTheTree()
    {
        var game = Game.ToTree(TaskKey.eDungeon);
        // Column 0 of rows 1 and 2 is made a dungeon card, so each later pick ends on the card
        // selector where Rest applies.
        GC.current.eTaskTree[0, 1] = TaskKey.eDungeon;
        GC.current.eTaskTree[0, 2] = TaskKey.eDungeon;
        Pick(game, 0, 0);
        Rest(game);
        Assert.Same(page, UIMgr.focused);
        // Before day 20, resting shows no prompt and the review flag stays false.
        Assert.False(GC.GetBool(ValueKey.eReview));

        // The next pick moves the day from 20 to 21, past the threshold.
        GC.nDay = 20;
        Pick(game, 0, 1);
        Assert.Equal("D+21", page.textDay.text);
        Rest(game);
        var msg = Assert.IsType<MsgBox>(UIMgr.focused);
        Assert.Equal(BData.GetStrings("UI0163"), msg.textMsg.text);
        // The flag is set when the prompt is shown, even though the answer given is No.
        Assert.True(GC.GetBool(ValueKey.eReview));
        msg.OnNo();

        // A third pick and rest show no prompt, because the flag is already set.
        Pick(game, 0, 2);
        Rest(game);
        Assert.Same(page, UIMgr.focused);
        Assert.True(page.actionTreeCanvas.gameObject.activeSelf);
        game.NoError();

        // The answer lasts into the next run.
        GC.StartNewRun(MawangKey.eMWTest, 1);
        Assert.True(GC.GetBool(ValueKey.eReview));
    }

    [Fact]
    public void ContinueComesBackToTheSameDayAndCard()
    {
        var game = new Game("1_Title");
        game.Wait(0.1f);
        game.Page<pageTitle>().OnClickContinue();
        game.Wait(3f);
        // With no run saved, Continue loads no defence scene.
        Assert.DoesNotContain("scene 2_Defence", game.log);

        // A fresh run replaces the title-only game for the save-and-continue part.
        game = Game.ToTree(TaskKey.eDarkDealer);
        Pick(game, 0, 0);
        var title = Restart(game);
        // The continue button is enabled because the save now holds a run.
        Assert.True(title.itemContinue.interactable);
        title.OnClickContinue();
        game.Wait(3f);
        Assert.Equal("D+2", page.textDay.text);
        Assert.Equal(UIActionType.eDarkDealer, GC.eDungeonUIType);
        Assert.True(page.goUIDarkDealerMain.activeSelf);
        Assert.Equal(3, page.listDarkDealerActionCard.Count(c => c.gameObject.activeSelf));
        game.NoError();
    }

    [Fact]
    public void AnEventTurnedBattleIsABattleAgainOnContinue()
    {
        var game = Game.ToTree(TaskKey.eEvent);
        Pick(game, 0, 0, true);
        // The forced low roll turned the event into eBattle, and that is stored as the last event
        // key.
        Assert.Equal(EventKey.eBattle, GC.current.eLastActionEventKey);
        Assert.Equal(UIActionType.eBattle, GC.eDungeonUIType);

        Restart(game).OnClickContinue();
        game.Wait(5f);
        // The log restarted empty, so both defence scene loads come from continuing back into the
        // battle.
        Assert.Equal(2, game.log.Count(l => l == "scene 2_Defence"));
        Assert.Equal(UIActionType.eBattle, GC.eDungeonUIType);
        Assert.True(page.goUIBattle.activeSelf);
        Assert.Equal("D+2", page.textDay.text);
        game.NoError();
    }

    [Fact]
    public void ContinueWithNoCardInProgressOpensTheTree()
    {
        var game = Game.NewRun();
        page.InitStartOptionEvnet(new List<StartOptionData> { BData.GetStartOption(EventKey.eStartOptionGold) });
        // The gold option is taken, and no tree card is picked before the restart.
        page.listEventItem[0].OnClick();
        game.Wait(1f);
        Restart(game).OnClickContinue();
        game.Wait(3f);
        Assert.Equal(UIActionType.eActionCardTree, GC.eDungeonUIType);
        Assert.True(page.actionTreeCanvas.gameObject.activeSelf);
        Assert.Equal("200", page.textGoldText.text);
        // No card has been picked yet, so all of row 0 is open.
        Assert.All(Cards(0), c => Assert.True(c.btn.interactable));

        // The tree is rebuilt after changing cell (0, 0), so the pick opens a card selector where
        // Rest works.
        GC.current.eTaskTree[0, 0] = TaskKey.eDungeon;
        page.actionTreeCanvas.InitActionTree(true);
        Pick(game, 0, 0);
        Rest(game);
        Restart(game).OnClickContinue();
        game.Wait(3f);
        Assert.Equal("D+2", page.textDay.text);
        Assert.Equal(UIActionType.eActionCardTree, GC.eDungeonUIType);
        Assert.True(page.actionTreeCanvas.gameObject.activeSelf);
        // After a finished day, continue opens the tree with the next row, row 1, pickable.
        Assert.All(Cards(1), c => Assert.True(c.btn.interactable));
        game.NoError();
    }
}
