/*
 * Drives whole runs through the title and defence pages and checks what one run leaves to the
 * next. A game over raises the rebirth level, which opens a level pick and the power that level
 * reaches. Monsters and a room marked on the game-over popup reappear in the next run's succession
 * popup. A challenge picked on the title is played, and its boss win is recorded for that
 * challenge level only. Each test starts its own run and waits in game seconds for scene loads and
 * transitions, and three of the four end with game.NoError. GameOverToTitle needs the game-over
 * popup to be the focused UI, so callers must call page.GameOver first.
 */
using System.Linq;
using CC;
using UnityEngine;
using Xunit;

/// <summary>What one run leaves to the next: the rebirth level, succession, challenge clears.</summary>
public class ProgressionTests
{
    static pageDefence page => pageDefence.obj;

    // The run ends; back on the title the player starts a new run of Lilith.
    static pageTitle GameOverToTitle(Game game)
    {
        // Assert.IsType throws unless the game-over popup is the focused UI, which is what ties
        // this helper to a prior page.GameOver call.
        Assert.IsType<PopupGameOver>(UIMgr.focused).OnClickClose();
        game.Wait(3f);
        var title = game.Page<pageTitle>();
        title.OnClickNewGame();
        title.SelectMawang(MawangKey.eMWTest);
        return title;
    }

    [Fact]
    public void AGameOverIsTheRebirthTheNextLevelLightsAndItsPowerOpens()
    {
        var game = Game.NewRun();
        page.GameOver();
        var title = GameOverToTitle(game);
        // Only the first three level picks are checked: levels 1 and 2 lit white after one game
        // over, level 3 still black.
        Assert.Equal(new[] { Color.white, Color.white, Color.black }, title.listLvPickItem.Take(3).Select(i => i.img.color));

        title.SelectLevel(2);
        game.Wait(3f);
        Assert.Equal(2, GC.current.nMWLevel);
        // The power bar shows each power whose level the rebirth level reaches: Obey now.
        page.RefreshPower();
        Assert.Equal("Obey", page.listPower[1].txtName.text);
        game.NoError();
    }

    [Fact]
    public void ALowerLevelRunNeverLowersTheRebirthLevel()
    {
        Game.NewRun();
        // The level is preset above what one game over from a level-1 run could give, so GameOver
        // must keep the higher value rather than overwrite it.
        GC.GetMWRebirthData(MawangKey.eMWTest).nRebirthLv = 3;
        page.GameOver();
        Assert.Equal(3, GC.GetMWRebirthData(MawangKey.eMWTest).nRebirthLv);
    }

    [Fact]
    public void AtGameOverTheMarkedMonstersAndRoomsAreHandedOnToTheNextRun()
    {
        var game = Game.NewRun();
        // The pack sets eSuccessionMon to 2, the mark limit the {true, true, false} check below
        // relies on.
        GC.current.dictRebirthStore[ValueKey.eRebirthPack1] = new PlayerRebirthStoreData { dictDetail = { [ValueKey.eSuccessionMon] = 2 } };
        for (short sID = 1; sID <= 3; sID++)
            GC.CreateNewPlayerMonster(GC.GetNewPlayerMonsterData(sID));
        // Builds a battle room on the first empty blueprint slot so the popup has exactly one room
        // to offer.
        GC.CreateNewPlayerRoom(GC.current.dictAreaBlueprint.Values.First(a => a.eRoomID == RoomKey.eNone).uID, GC.GetNewPlayerRoom(RoomKey.eBattle));
        page.GameOver();
        var over = Assert.IsType<PopupGameOver>(UIMgr.focused);
        Assert.Equal(3, over.listMonster.Count(i => i.gameObject.activeSelf));
        Assert.Equal("Battle Room", Assert.Single(over.listRoom, i => i.gameObject.activeSelf).itemCard.textName.text);

        // Two monsters at most: the third is refused, and a second tap takes a mark back.
        for (int i = 0; i < 3; i++)
            over.OnClickSuccMonster(i);
        // Two taps on the same room mark it and then clear it, so no room is handed on.
        over.OnClickSuccRoom(0);
        over.OnClickSuccRoom(0);
        Assert.Equal(new[] { true, true, false }, over.listMonster.Select(i => i.imgState.gameObject.activeSelf));
        Assert.False(over.listRoom[0].imgState.gameObject.activeSelf);

        GameOverToTitle(game).SelectLevel(1);
        game.Wait(3f);
        // Running the end option's commands by hand moves the new run past its start options,
        // where the succession popup comes up.
        StartOptionData end = BData.GetStartOption(EventKey.eStartOptionEnd);
        page.OnSelectEventDist(end.arrSubDist, end.arrCmd, true);
        game.Wait(4f);
        var popup = Assert.IsType<PopupSuccession>(UIMgr.focused);
        // Only units 1 and 2 come back; unit 3 was the third mark and was refused.
        Assert.Equal(new[] { BData.GetUnit(1).strName, BData.GetUnit(2).strName },
            popup.listMonster.Where(i => i.gameObject.activeSelf).Select(i => i.itemCard.textName.text));
        popup.OnClickClose();
        game.Wait(0.5f);
        Assert.Equal(UIActionType.eMonsterSet, GC.eDungeonUIType);
        game.NoError();
    }

    [Fact]
    public void AChallengePickedOnTheTitleIsPlayedAndItsBossWinRecordsTheClear()
    {
        var game = new Game("1_Title");
        var title = game.Page<pageTitle>();
        game.Wait(0.1f);
        title.OnClickChallenge();
        var rows = title.listChallengeItem.Where(i => i.gameObject.activeSelf).Select(i => i.textName.text).ToList();
        // The challenge list shows 15 active rows, the last being unknown fate at level 2.
        Assert.Equal(15, rows.Count);
        Assert.Equal("Unknown Fate Lv.2", rows.Last());

        title.SelectChallenge(ChallengeBattleKey.eUnknownFate, 1);
        title.SelectMawang(MawangKey.eMWTest);
        title.SelectLevel(1);
        game.Wait(3f);
        // The unknown fate hides the tree past the next row.
        page.actionTreeCanvas.InitActionTree(true);
        // Every active card with nY above 0 must read ???, and no row-0 card may.
        Assert.All(page.actionTreeCanvas.listCard.Where(c => c.gameObject.activeSelf && c.nY > 0), c => Assert.Equal("???", c.textName.text));
        Assert.DoesNotContain(page.actionTreeCanvas.listCard.Where(c => c.gameObject.activeSelf && c.nY == 0), c => c.textName.text == "???");

        // Switching the UI straight to the boss battle's end counts as the boss win; only level 1
        // is recorded, and level 2 stays uncleared.
        page.SettingUI(UIActionType.eEndBossBattle);
        game.Wait(3f);
        Assert.True(GC.CheckChallengeBattleClear(ChallengeBattleKey.eUnknownFate, 1));
        Assert.False(GC.CheckChallengeBattleClear(ChallengeBattleKey.eUnknownFate, 2));
        game.NoError();
    }
}
