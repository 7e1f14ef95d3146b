using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The room built on an area: its values at the room's level, the monsters placed in it and the
/// heroes fighting in it. Heroes stand on the right of the room and monsters on the left.
/// </summary>
public class Room : MonoBehaviour
{
    [HideInInspector] public Area scArea;
    public CC.RoomKey eRoom;
    public CC.RoomType eType;
    public float fValue1;
    public float fValue2;
    public CC.BuffKey[] arrBuffKey;
    public int[] arrBuffValue;
    public int nMaxBatchMonster;
    public int nAdjacentTrap;
    public int nAdjacentFunction;
    [HideInInspector] public List<Unit> listHero = new List<Unit>();
    [HideInInspector] public List<Unit> listMonster = new List<Unit>();

    // Fight places: this far right (heroes) or left (monsters) of the room centre, one row apart.
    public float fFightPosX = 20f;
    public float fFightGapY = 16f;

    // A sealed room (not usable) holds no monsters and does nothing to the heroes passing it.
    bool bUsable;

    /// <summary> Monsters placed in this room by the player, whether spawned or not. </summary>
    public int nMonsterCntInRoom
    {
        get
        {
            return GC.GetBatchMonsterByArea(scArea.uAreaUID).Count;
        }
    }

    public void InitRoom(Area area, CC.RoomKey eRoom, bool isUsable)
    {
        CC.RoomData data = BData.GetRoom(eRoom);
        CC.PlayerAreaData areaData = GC.GetPlayerAreaData(area.uAreaUID);

        scArea = area;
        area.scRoom = this;
        this.eRoom = eRoom;
        eType = data.eRoomType;
        bUsable = isUsable;
        fValue1 = areaData.fValue1;
        fValue2 = areaData.fValue2;
        arrBuffKey = data.arrBuffKey;
        arrBuffValue = data.arrBuffValue;
        nMaxBatchMonster = isUsable ? data.nBatchMonster : 0;
        listHero.Clear();
    }

    /// <summary>
    /// Counts the trap and function rooms among the areas around this one (diagonals included).
    /// </summary>
    public void CalcAdjacentRoomCount()
    {
        List<CC.RoomKey> list = pageDefence.obj.GetAdjacentRoom(scArea.uAreaUID);
        nAdjacentTrap = 0;
        nAdjacentFunction = 0;
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] == CC.RoomKey.eNone)
                continue;
            switch (BData.GetRoom(list[i]).eRoomType)
            {
                case CC.RoomType.eTrap:
                    nAdjacentTrap++;
                    break;
                case CC.RoomType.eFunction:
                    nAdjacentFunction++;
                    break;
            }
        }
    }

    /// <summary>
    /// Takes a unit from the monster pool and sets it up in this room for the monster data; the
    /// demon lord's own data makes the demon lord.
    /// </summary>
    public Unit CreateMonster(CC.PlayerMonsterData data)
    {
        Unit unit = pageDefence.obj.GetMonsterPrefab();
        unit.gameObject.SetActive(true);
        unit.SetUnit(data.sID, data.nLevel, data.byGrade, scArea, data.uID, data == GC.current.dataMW, false, data.eSkinKey);
        unit.SetState(Unit.State.eIdle);
        listMonster.Add(unit);
        RefreshFightPosForMonster();
        return unit;
    }

    /// <summary>
    /// A hero reached the room and waits there. A room with a living monster (a fight room, or the
    /// dark road with the demon lord) takes it into the fight; a trap strikes it; otherwise it
    /// walks on.
    /// </summary>
    public void OnUnitRoomEnter(Unit unit)
    {
        if (bUsable && eRoom == CC.RoomKey.eDarkRoad)
            pageDefence.obj.OnMWRoomEnter(unit);

        if (bUsable && unit.isDead == false && listMonster.Exists(m => m.isDead == false))
        {
            listHero.Add(unit);
            unit.RefreshStat();
            unit.SetState(Unit.State.eBattle);
            for (int i = 0; i < listMonster.Count; i++)
            {
                if (listMonster[i].isBattle == false)
                    listMonster[i].SetState(Unit.State.eBattle);
            }
            RefreshFightPos(listHero, true);
            return;
        }

        if (bUsable && eType == CC.RoomType.eTrap)
            OnTrap(unit);

        unit.eMoving = Unit.MovingState.eNone;
    }

    /// <summary>
    /// Trap damage is the room's value plus the dungeon's trap bonus, times the trap rate, and
    /// more against a slowed hero. A Trapevade stack dodges the hit; the room's buffs land either
    /// way.
    /// </summary>
    void OnTrap(Unit unit)
    {
        if (unit.CheckBuff(CC.BuffKey.eTrapevade))
        {
            unit.ReduceBuff(CC.BuffKey.eTrapevade);
        }
        else
        {
            float fDmg = (fValue1 + GC.fTrapBonusDmg) * GC.fTrapBonusDmgRate * (unit.CheckBuff(CC.BuffKey.eSlow) ? GC.fSlowTrapBonusDmg : 1f);
            unit.SetDamage(unit.CalcTakeDamage(fDmg, CC.SkillKey.eNone), false);
        }
        if (unit.isDead == false)
            unit.AddBuff(this);
    }

    /// <summary>
    /// Deals the damage to every living unit of one side in this room, each through its own
    /// CalcTakeDamage; with the Dead Man City book the heroes hit also get its buffs.
    /// </summary>
    public void GiveDamageToSide(bool isHero, float fDmg, bool bBookDeadManCity = false)
    {
        // A copy, since a unit that dies here leaves the room's list.
        List<Unit> list = new List<Unit>(isHero ? listHero : listMonster);
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].isDead)
                continue;
            list[i].SetDamage(list[i].CalcTakeDamage(fDmg, CC.SkillKey.eNone), false);
            if (list[i].isHero && bBookDeadManCity)
                list[i].AddBuff(CC.BookKey.eDeadManCity);
        }
    }

    /// <summary>
    /// A dead unit leaves the room. When no monster is left alive the heroes walk on; when no
    /// hero is left the monsters go back to their places.
    /// </summary>
    public void OnUnitDeadInRoom(Unit unit)
    {
        listHero.Remove(unit);
        listMonster.Remove(unit);

        if (listMonster.Exists(m => m.isDead == false) == false)
        {
            List<Unit> list = new List<Unit>(listHero);
            listHero.Clear();
            for (int i = 0; i < list.Count; i++)
                list[i].BattleLeave();
        }
        if (listHero.Count == 0)
            EndBattle();
    }

    /// <summary>
    /// A hero whose fight time ran out (or who hid) walks on out of the room; monsters never leave
    /// their room.
    /// </summary>
    public void OnUnitBattleLeave(Unit unit)
    {
        if (unit.isHero == false)
            return;
        listHero.Remove(unit);
        unit.BattleLeave();
        if (listHero.Count == 0)
            EndBattle();
        else
            RefreshFightPos(listHero, true);
    }

    void EndBattle()
    {
        for (int i = 0; i < listMonster.Count; i++)
        {
            if (listMonster[i].isBattle)
                listMonster[i].SetState(Unit.State.eIdle);
        }
        RefreshFightPosForMonster();
    }

    public void RefreshFightPosForMonster()
    {
        RefreshFightPos(listMonster, false);
    }

    /// <summary> Lines the units up in a column on their side of the room, centred on its middle. </summary>
    void RefreshFightPos(List<Unit> list, bool isHero)
    {
        for (int i = 0; i < list.Count; i++)
        {
            list[i].vMyObjDefalutPos = transform.position + new Vector3(isHero ? fFightPosX : -fFightPosX, (i - (list.Count - 1) * 0.5f) * fFightGapY, 0f);
            list[i].transform.position = list[i].vMyObjDefalutPos;
        }
    }
}
