using System.Collections.Generic;
using System.Linq;
using CC;
using Xunit;

/// <summary>
/// Screens that ended wrong: the battle result and its rewards, what an event or a start option
/// gives, special modification, reused lists, the top bar's gold, repeatable relics and the title.
/// </summary>
public class ScreenTests
{
    static pageDefence page => pageDefence.obj;

    // A day-2 battle that the demon lord, made strong, wins alone.
    static Game WinBattle()
    {
        var game = BattleTests.ToBattle(TaskKey.eGeneralBattle, 0, () => { GC.AddMWStat(BuffKey.eAttack, 200); GC.AddMWStat(BuffKey.eHP, 2000); });
        for (int i = 0; i < 90 && BattleTests.InBattle; i++)
            game.Wait(1f);
        return game;
    }

    [Fact]
    public void TheBattleResultListsTheMonstersAndTheRoomsThatGotExp()
    {
        WinBattle();
        var rows = page.listBattleResultItem.Where(r => r.gameObject.activeSelf).ToList();
        Assert.Equal(new[] { BData.GetStrings("UI0012"), BData.GetStrings("UI0065") }, rows.Select(r => r.textTitle.text));
        Assert.Equal("Lilith Lv." + (GC.current.dataMW.nLevel + 1), rows[0].textList.text);
        Assert.StartsWith(BData.GetRoom(RoomKey.eDarkRoad).strName + " Lv.", rows[1].textList.text);
    }

    [Fact]
    public void ARewardCardLeftWithBackWaitsToBeTaken()
    {
        WinBattle();
        page.listBattleRewardItem.First(i => i.textName.text == "Gold").OnClick();
        var card = page.listBattleRewardItem.First(i => i.textName.text == "Reward Card");
        card.OnClick();
        Assert.Equal(UIActionType.eCardSelector, GC.eDungeonUIType);

        page.BackBattleReward();
        Assert.True(card.gameObject.activeSelf);
        Assert.Equal(new[] { ItemType.eBattleReward }, GC.listBattleReward);
        page.NextDay();
        Assert.Equal(BData.GetStrings("UI0115"), Assert.IsType<MsgBox>(UIMgr.focused).textMsg.text);
    }
}
