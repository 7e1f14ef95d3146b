using System;
using System.Linq;
using CC;
using Xunit;
using Xunit.Abstractions;

public class DungeonTests
{
    readonly ITestOutputHelper output;
    public DungeonTests(ITestOutputHelper o) { output = o; }
    void W(string s) => output.WriteLine(s);
    void Areas() { foreach (var a in GC.current.dictAreaBlueprint.Values.Where(a => a.eRoomID != RoomKey.eNone)) W($"area {a.uID} {a.nGridX},{a.nGridY} {a.eRoomID} L{a.nLevel} x{a.nNewExp} u{a.bRoomUpgrade} mons {GC.GetBatchMonsterByArea(a.uID).Count}"); }

    [Fact]
    public void Scratch()
    {
        var game = new Game("1_Title");
        var room = GC.GetNewPlayerRoom(RoomKey.eBattle); room.nLevel = 2; room.nNewExp = 15;
        GC.current.listSuccRoom.Add(room);
        GC.current.listSuccMonster.Add(GC.GetNewPlayerMonsterData(4, 77, 3));
        GC.current.dictRebirthStore[ValueKey.eRebirthPack1] = new PlayerRebirthStoreData { dictDetail = { [ValueKey.eSuccessionRoomExp] = 1 } };
        var title = game.Page<pageTitle>();
        game.Wait(0.1f);
        title.OnClickNewGame();
        title.SelectMawang(MawangKey.eMWTest);
        title.SelectLevel(1);
        game.Wait(3f);
        var page = pageDefence.obj;
        Program.Click(page, "listEventItem[0].OnClick");
        game.Wait(1f);
        Program.Click(page, "listEventItem[0].OnClick");
        game.Wait(5f);
        W("focused " + UIMgr.focused.GetType().Name + " ui " + GC.eDungeonUIType);
        foreach (var l in Program.Show(UIMgr.focused).Where(l => l.Contains("Popup"))) W(l);
        Program.Click(UIMgr.focused, "OnClickClose");
        game.Wait(1f);
        W("focused " + UIMgr.focused.GetType().Name + " ui " + GC.eDungeonUIType + " queue " + GC.listDungeonSetData.Count + " " + string.Join(",", GC.listDungeonSetData.Select(d => d.eRoomID + " L" + d.nLevel + " x" + d.nNewExp)) + " tomon " + GC.bDungeonSetToMonSet + " mons " + GC.GetPlayerMonsterList().Count);
        page = pageDefence.obj;
        for (long u = 2; GC.listDungeonSetData.Count > 0; u++)
        {
            Program.Click(page.dictArea[u], "OnMouseUpAsButton");
            page.OnDungeonRoomSet();
            game.Wait(3f);
        }
        W("ui " + GC.eDungeonUIType + " succ " + GC.current.listSuccRoom.Count + " list " + page.listUnLocationMonstersAddBattleStat.Count);
        Areas();
        foreach (var l in game.log) W(l);
    }
}
