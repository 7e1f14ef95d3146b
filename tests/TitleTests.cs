/*
 * Checks how the title scene enters a run. Continue starts out non-interactable. A new run loads
 * the defence scene and focuses its page, which shows day one, the demon lord's name, the current
 * gold and three distinct start options. Picking a locked demon lord or a refused level raises a
 * message box instead and loads no scene.
 */
using System.Linq;
using CC;
using Xunit;

public class TitleTests
{
    [Fact]
    public void ANewRunOpensTheDefencePageOnThreeStartOptions()
    {
        var game = new Game("1_Title");
        game.Wait(0.1f);
        Assert.False(game.Page<pageTitle>().itemContinue.interactable);
        // NewRun replaces the game, so the checks after this run on the new run's log and pages.
        game = Game.NewRun();

        Assert.Contains("scene 2_Defence", game.log);
        var page = pageDefence.obj;
        Assert.Same(page, UIMgr.focused);
        Assert.Equal("D+1", page.textDay.text);
        Assert.Equal("Lilith", page.textMawangName.text);
        Assert.Equal(GC.nGold.ToString(), page.textGoldText.text);
        // Only active items are counted; three distinct texts mean that no start option is offered
        // twice.
        var options = page.listEventItem.Where(i => i.gameObject.activeSelf).Select(i => i.textDist.text).ToList();
        Assert.Equal(3, options.Distinct().Count());
        Assert.Equal(UIActionType.eStartOption, GC.eDungeonUIType);
    }

    [Fact]
    public void ALockedDemonLordOrADarkenedLevelIsRefused()
    {
        var game = new Game("1_Title");
        var title = game.Page<pageTitle>();
        game.Wait(0.1f);
        title.OnClickNewGame();

        title.SelectMawang(MawangKey.eMWTest3);
        var msg = Assert.IsType<MsgBox>(UIMgr.focused);
        Assert.Equal(BData.GetStrings("TitleLocked"), msg.textMsg.text);
        // The level list stays hidden while the picked demon lord is locked.
        Assert.False(title.listLvPickItem[0].gameObject.activeSelf);
        game.Wait(3f);

        title.SelectMawang(MawangKey.eMWTest);
        Assert.True(title.listLvPickItem[0].gameObject.activeSelf);
        // Level 2 is refused for this demon lord, so a message box takes the focus and the defence
        // scene is never loaded.
        title.SelectLevel(2);
        Assert.IsType<MsgBox>(UIMgr.focused);
        game.Wait(3f);
        Assert.DoesNotContain("scene 2_Defence", game.log);
    }
}
