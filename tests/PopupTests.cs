/*
 * Opens the option menu and the quest, recipe, dungeon-info and battle-info popups in a new run
 * and checks what they show. Rows waits for the popup, then reads every visible text after its
 * title in order, empty strings included.
 */
using System.Collections.Generic;
using System.Linq;
using CC;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The menu's settings, and the rows of the quest, recipe, dungeon-info and battle-info popups.</summary>
public class PopupTests
{
    static pageDefence page => pageDefence.obj;

    // The texts of the popup on top, its title left out.
    static List<string> Rows(Game game)
    {
        game.Wait(0.1f);
        // Skip(1) drops the title; empty texts are kept, so row positions stay fixed.
        return UIMgr.focused.GetComponentsInChildren<Text>(false).Skip(1).Select(t => t.text).ToList();
    }

    [Fact]
    public void AMenuChangeIsAppliedAtOnceAndReadBackAtTheNextStart()
    {
        var game = Game.NewRun();
        page.OnClickOptionMenu();
        var menu = Assert.IsType<PopupMenu>(UIMgr.focused);
        // Mute turns on, and the music volume steps to 75 %.
        menu.OnClickOption("bMute");
        menu.OnClickOption("fBgmVolume");
        Assert.Equal(new[] { "Mute : On", "Music volume : 75 %" }, Rows(game).Take(2));
        // While muted, the playing music and one-shot sounds both get volume 0.
        Assert.Equal(0f, UIMgr.audioMusic.volume);          // the music playing
        UIMgr.PlaySoundOneShot("whip");
        Assert.Equal("sound Sound/whip volume 0", game.log.Last());

        // Reloading the start scene reads the options back from the test's persistent folder.
        GC.current = new PlayerData();
        SceneManager.LoadScene("0_Start");
        game.Wait(0.1f);
        Assert.True(GC.option.bMute);
        Assert.Equal(0.75f, GC.option.fBgmVolume);
    }

    [Fact]
    public void TheQuestsShowTheirStepAndProgress()
    {
        var game = Game.NewRun();
        GC.current.dictQuestStep[QuestType.eBuildTrap] = 1;
        GC.SetLog(LogKey.eBuildTrapCnt, 3);
        page.OnClickQuestInvenMenu();
        var rows = Rows(game);
        // Each quest adds three texts: its step text, a count and a percentage.
        Assert.Equal(BData.dictQuest.Count * 3, rows.Count);
        Assert.Equal(new[] { "Have 6 traps in the dungeon.", "1/3", "50 %" }, rows.SkipWhile(t => !t.Contains("traps in the dungeon")).Take(3));
    }

    [Fact]
    public void TheRecipesShowTheIngredientsHeld()
    {
        var game = Game.NewRun();
        GC.CreateNewPlayerMonster(GC.GetNewPlayerMonsterData(8));
        page.OnClickRecipeMenu();
        Assert.Equal(new[] { "Minotaur King", "Minotaur", "White Fang" }, Rows(game).Take(3));
        var row = ((PopupRecipe)UIMgr.focused).listItem[0];
        Assert.Equal(new[] { true, false }, row.listMaterialItem.Select(m => m.bHave));
    }

    [Fact]
    public void TheDungeonInfoShowsTheRoomsAndTheSouls()
    {
        var game = Game.NewRun();
        var altar = GC.GetNewPlayerRoom(RoomKey.eAltar);
        altar.nLevel = 2;
        GC.CreateNewPlayerRoom(GC.current.dictAreaBlueprint.Values.First(a => a.eRoomID == RoomKey.eNone).uID, altar);
        GC.RefreshGlobalBonus();
        GC.uSoul = 20;
        page.CallDungeonInfo();
        // Souls come first, then each room with its level.
        Assert.Equal(new[] { "Souls 20/50", "Altar", "2", "Demon Lord's Room", "1" }, Rows(game));
    }

    [Fact]
    public void TheBattleInfoShowsTheHeroesKilled()
    {
        var game = Game.NewRun();
        page.listKill.Add(new KillData { sID = 10001, nLv = 0 });
        page.listKill.Add(new KillData { sID = 10003, nLv = 2 });
        page.ShowBattleInfo();
        Assert.Equal(new[] { "Villager", "1", "Thief", "3" }, Rows(game));
    }
}
