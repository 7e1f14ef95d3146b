/*
 * Drives pageDefence the way the host scene would, tapping members by path string through
 * Program.Click and pressing Escape through Input and Program.Frame. It checks the second power
 * slot at rebirth level 1, the menu opening over the tree, and a refused card from a later row.
 */
using CC;
using UnityEngine;
using Xunit;

/// <summary>The defence scene as the host builds it: the power slots, what starts hidden, and buttons that are off.</summary>
public class SceneTests
{
    static pageDefence page => pageDefence.obj;

    [Fact]
    public void TheSecondPowerOfARebirthLevelHasItsSlotAndItsButtonReadiesIt()
    {
        var game = Game.ToTree(TaskKey.eGeneralBattle);
        // The rebirth level is set before the battle card is picked, so the battle opens with the
        // second power slot.
        GC.GetMWRebirthData(GC.current.eMawang).nRebirthLv = 1;
        Program.Click(page, "actionTreeCanvas.listCard[0].OnClick");
        game.Wait(0.5f);
        Program.Click(page, "selectActionCard.OnClick");
        game.Wait(3f);

        Program.Click(page, "listPower[1].OnClick");
        Assert.Equal("Obey", page.listPower[1].txtName.text);
        Assert.Equal(PowerKey.eObey, page.eSelectedPower);
        game.NoError();
    }

    [Fact]
    public void EscapeOnTheTreeOpensTheMenuAndTheTreeStays()
    {
        Game.ToTree();
        Assert.False(page.imgTopUnderScreen.gameObject.activeSelf);

        Input.SetKey(KeyCode.Escape);
        Program.Frame();
        Assert.Equal("PopupMenu", UIMgr.focused.gameObject.name);
        Assert.True(page.actionTreeCanvas.gameObject.activeSelf);
        Assert.Equal(UIActionType.eActionCardTree, GC.eDungeonUIType);
    }

    [Fact]
    public void ACardOfARowThatIsNotNextIsRefused()
    {
        var game = Game.ToTree();
        // An active card in row 4, well past the only pickable row 0.
        int nLoc = page.actionTreeCanvas.listCard.FindIndex(c => c.gameObject.activeSelf && c.nY == 4);

        Program.Click(page, "actionTreeCanvas.listCard[" + nLoc + "].OnClick");
        game.Wait(1f);
        // A refused tap raises no pick and leaves the card in place.
        Assert.False(page.selectActionCard.gameObject.activeSelf);
        Assert.True(page.actionTreeCanvas.listCard[nLoc].gameObject.activeSelf);
    }
}
