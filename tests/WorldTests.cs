using System;
using System.Collections.Generic;
using System.Linq;
using CC;
using UnityEngine;
using Xunit;

using Object = UnityEngine.Object;

public class WorldTests
{
    static long AreaAt(int x, int y) =>
        GC.current.dictAreaBlueprint.Values.First(a => a.nGridX == x && a.nGridY == y).uID;

    [Fact]
    public void AdjacencyTakesTheEightCellsAroundAndRoomsCountTheTrapsAndFunctionRoomsThere()
    {
        Game.NewRun();
        var page = pageDefence.obj;
        // Built the player's way: each room queued, then set on its area.
        var build = new (RoomKey, int, int)[] { (RoomKey.eAltar, 0, -1), (RoomKey.eLounge, 0, 0), (RoomKey.eBattle, 0, 1),
            (RoomKey.eFrostwind, 1, 0), (RoomKey.eOverawe, 1, 1), (RoomKey.eTailwind, 2, 1) };
        foreach (var (eRoom, x, y) in build)
            GC.listDungeonSetData.Add(GC.GetNewPlayerRoom(eRoom));
        page.SettingUI(UIActionType.eDungeonSet);
        foreach (var (eRoom, x, y) in build)
        {
            page.SetBuildArea(AreaAt(x, y));
            page.OnDungeonRoomSet();
        }

        Assert.Equal(new[] { AreaAt(2, -1), AreaAt(2, 0), AreaAt(2, 1) }, GC.dictAdjacentArea[AreaAt(3, 0)].OrderBy(u => u));
        // The altar reaches its own cell and the three around the corner.
        var altar = new[] { AreaAt(0, -1), AreaAt(0, 0), AreaAt(1, -1), AreaAt(1, 0) };
        Assert.Equal(altar, page.dictArea.Values.Where(a => a.isAdjacentAlter).Select(a => a.uAreaUID).OrderBy(u => u));

        // (0,1): the lounge beside, the traps beside and on the diagonal; the tailwind two cells
        // off and the empty cells do not count.
        Room fight = page.dictRoom[AreaAt(0, 1)];
        Assert.Equal((2, 1), (fight.nAdjacentTrap, fight.nAdjacentFunction));
        // (1,0): a trap does not count itself; the altar is neither.
        Room trap = page.dictRoom[AreaAt(1, 0)];
        Assert.Equal((1, 2), (trap.nAdjacentTrap, trap.nAdjacentFunction));
    }

    [Fact]
    public void SideDamageHitsTheLivingUnitsOfThatSideInTheRoomOnly()
    {
        Game.NewRun();
        var page = pageDefence.obj;
        Room room = page.MWRoom;
        Unit mw = page.MWUnit;
        short sHero = BData.GetHeroByGrade(0, 0, false)[0].sID;
        for (int i = 0; i < 3; i++)
            Program.Click(page, "CreateHero", sHero.ToString());
        List<Unit> heroes = page.listAllHero.ToList();
        // Two heroes reach the demon lord's room; the third is in another area.
        foreach (Unit h in heroes.Take(2))
        {
            h.nowArea = room.scArea;
            room.OnUnitRoomEnter(h);
        }
        heroes[2].nowArea = page.dictArea[AreaAt(2, 0)];
        Assert.True(mw.isBattle);

        float[] hp = heroes.Select(h => h.fCurrentHP).ToArray();
        float fDmg = hp.Min() / 2f;                 // a hit that kills none
        float[] dmg = heroes.Select(h => h.CalcTakeDamage(fDmg)).ToArray();
        float fMW = mw.fCurrentHP;
        room.GiveDamageToSide(true, fDmg, true);
        Assert.Equal(new[] { hp[0] - dmg[0], hp[1] - dmg[1], hp[2] }, heroes.Select(h => h.fCurrentHP));
        Assert.True(heroes[0].CheckBuff(BuffKey.eCorrupt));    // the City of the Dead marks heroes hit
        Assert.Equal(fMW, mw.fCurrentHP);

        float fMWDmg = mw.CalcTakeDamage(fMW / 2f);
        room.GiveDamageToSide(false, fMW / 2f, true);
        Assert.Equal(fMW - fMWDmg, mw.fCurrentHP);
        Assert.False(mw.CheckBuff(BuffKey.eCorrupt));
        Assert.Equal(hp[1] - dmg[1], heroes[1].fCurrentHP);

        // Both heroes die, though each leaves the room's list as it dies; the demon lord stands down.
        room.GiveDamageToSide(true, 1e7f);
        Assert.True(heroes[0].isDead && heroes[1].isDead);
        Assert.False(heroes[2].isDead);
        Assert.Empty(room.listHero);
        Assert.False(mw.isBattle);
    }

    [Fact]
    public void EachLoadedPrefabCarriesTheComponentItsCallerTakes()
    {
        new Game("0_Start");
        var etc = new (string, Type)[] { ("Room", typeof(Room)), ("HeroUnit", typeof(Hero)), ("CardItem", typeof(ScrollItemCard)),
            ("ActionCardItem", typeof(ActionCard)), ("TooltipScroll", typeof(TooltipScroll)) };
        foreach (var (strName, type) in etc)
            Assert.NotNull(Object.Instantiate(ResourceMgr.GetEtcPrefab(strName)).GetComponent(type));
        foreach (string strKey in new[] { "C01", "C02", "C03", "R01", "R02", "R03", "L01", "L02", "L03" })
            Assert.NotNull(Object.Instantiate(ResourceMgr.GetMapPrefab(strKey)).GetComponent<Area>());
    }
}
