using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A cell of the dungeon map. Its doors lie halfway to each side-by-side cell, and a cell of the
/// first column also has a door to the outside, on the side away from the dark road, where the
/// heroes come in. A hero crosses the cell through its centre to the door towards the dark road.
/// </summary>
public class Area : MonoBehaviour
{
    public long uAreaUID;
    [HideInInspector] public Room scRoom;
    public GameObject goBuildChk;
    public SpriteRenderer srBuildChk;
    public BoxCollider boxCollider;
    // The door units come in by.
    public Vector2 vPortal;
    public Vector2 vAreaSize = new Vector2(96f, 72f);
    // The room's doors lie this far from the centre towards the cell's doors.
    public float fRoomDoorRate = 0.5f;

    List<Vector3> listInout = new List<Vector3>();
    // The doors on the shortest way to the dark road; none in the dark road itself.
    List<Vector3> listExit = new List<Vector3>();

    public bool isAdjacentAlter
    {
        get
        {
            return GC.listAdjacentAlter.Contains(uAreaUID);
        }
    }

    /// <summary>
    /// Binds the cell to its blueprint area and registers its doors with the page, which finds the
    /// next cell by a shared door.
    /// </summary>
    public void InitArea(long uAreaUID)
    {
        this.uAreaUID = uAreaUID;
        CC.PlayerAreaData data = GC.GetPlayerAreaData(uAreaUID);
        Dictionary<long, int> dictSteps = GetStepsToDarkRoad();
        Vector3 vOrigin = transform.parent == null ? Vector3.zero : transform.parent.position;
        int nSteps = dictSteps.ContainsKey(uAreaUID) ? dictSteps[uAreaUID] : int.MaxValue;
        int nMinSteps = nSteps;
        int nMaxSteps = -1;
        Vector3 vDarkRoad = transform.position;

        listInout.Clear();
        listExit.Clear();
        foreach (CC.PlayerAreaData other in GC.current.dictAreaBlueprint.Values)
        {
            if (other.eRoomID == CC.RoomKey.eDarkRoad)
                vDarkRoad = vOrigin + GC.GetPlayerAreaPosition(other.uID);
            if (IsSideBySide(data, other) == false)
                continue;
            // Both cells work the door out from the same two centres, so they share it exactly.
            Vector3 vDoor = (transform.position + (vOrigin + GC.GetPlayerAreaPosition(other.uID))) * 0.5f;
            int nOther = dictSteps.ContainsKey(other.uID) ? dictSteps[other.uID] : int.MaxValue;
            listInout.Add(vDoor);
            if (nOther < nMinSteps)
            {
                nMinSteps = nOther;
                listExit.Clear();
            }
            if (nOther == nMinSteps && nOther < nSteps)
                listExit.Add(vDoor);
            if (nOther > nMaxSteps)
            {
                nMaxSteps = nOther;
                vPortal = vDoor;
            }
        }
        if (data.nGridX == 0 && data.eRoomID != CC.RoomKey.eDarkRoad)
        {
            vPortal = transform.position + new Vector3((transform.position.x < vDarkRoad.x ? -0.5f : 0.5f) * vAreaSize.x, 0f, 0f);
            listInout.Add(vPortal);
        }

        for (int i = 0; i < listInout.Count; i++)
            pageDefence.obj.AddAreaInout(uAreaUID, listInout[i]);
        pageDefence.obj.dictAreaByCenter[transform.position] = this;
    }

    static bool IsSideBySide(CC.PlayerAreaData a, CC.PlayerAreaData b)
    {
        return Mathf.Abs(a.nGridX - b.nGridX) + Mathf.Abs(a.nGridY - b.nGridY) == 1;
    }

    /// <summary> Steps from each blueprint area to the dark road, going through side-by-side cells. </summary>
    static Dictionary<long, int> GetStepsToDarkRoad()
    {
        List<CC.PlayerAreaData> list = new List<CC.PlayerAreaData>(GC.current.dictAreaBlueprint.Values);
        Dictionary<long, int> dict = new Dictionary<long, int>();
        Queue<CC.PlayerAreaData> queue = new Queue<CC.PlayerAreaData>();
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].eRoomID != CC.RoomKey.eDarkRoad)
                continue;
            dict.Add(list[i].uID, 0);
            queue.Enqueue(list[i]);
        }
        while (queue.Count > 0)
        {
            CC.PlayerAreaData data = queue.Dequeue();
            for (int i = 0; i < list.Count; i++)
            {
                if (dict.ContainsKey(list[i].uID) || IsSideBySide(data, list[i]) == false)
                    continue;
                dict.Add(list[i].uID, dict[data.uID] + 1);
                queue.Enqueue(list[i]);
            }
        }
        return dict;
    }

    /// <summary>
    /// The way on from vFrom: the centre, then the door towards the dark road; of two such doors,
    /// the one farther from vFrom, so the unit goes straight on. In the dark road itself the way
    /// ends in its room: the room's door, then the centre.
    /// </summary>
    public List<Vector3> GetMovePoint(Vector3 vFrom)
    {
        List<Vector3> list = new List<Vector3>();
        if (listExit.Count == 0)
            list.Add(GetNearRoomInoutPos(vFrom));
        list.Add(transform.position);
        if (listExit.Count > 0)
        {
            Vector3 vExit = listExit[0];
            for (int i = 1; i < listExit.Count; i++)
            {
                if (Vector3.Distance(vFrom, listExit[i]) > Vector3.Distance(vFrom, vExit))
                    vExit = listExit[i];
            }
            list.Add(vExit);
        }
        return list;
    }

    /// <summary> The room's door nearest vFrom; the room has one facing each door of the cell. </summary>
    public Vector3 GetNearRoomInoutPos(Vector3 vFrom)
    {
        Vector3 vResult = transform.position;
        for (int i = 0; i < listInout.Count; i++)
        {
            Vector3 vDoor = transform.position + (listInout[i] - transform.position) * fRoomDoorRate;
            if (i == 0 || Vector3.Distance(vFrom, vDoor) < Vector3.Distance(vFrom, vResult))
                vResult = vDoor;
        }
        return vResult;
    }

    public void SetCollider(bool bEnable)
    {
        boxCollider.enabled = bEnable;
    }

    /// <summary>
    /// The cell tapped. The build, room upgrade, room exchange and room special modification
    /// screens take the area; while monsters are placed, the picked monster goes into this cell's
    /// room when it has a free slot (a placed monster tapped goes back, see Unit.OnMouseUpAsButton).
    /// </summary>
    public void OnMouseUpAsButton()
    {
        pageDefence page = pageDefence.obj;
        switch (GC.eDungeonUIType)
        {
            case CC.UIActionType.eDungeonSet:
                page.SetBuildArea(uAreaUID);
                break;
            case CC.UIActionType.eRoomUpgrade:
                page.SelectRoomUpgrade(uAreaUID);
                break;
            case CC.UIActionType.eRoomExchange:
                // The demon lord's room is never exchanged; RefreshRoomExchange leaves it unmarked.
                if (GC.GetPlayerAreaData(uAreaUID).eRoomID != CC.RoomKey.eDarkRoad)
                    page.SelectExchangeRoom(uAreaUID);
                break;
            case CC.UIActionType.eRoomSpecialModi:
                if (scRoom != null)
                    page.SelectSpecialModiMaterial(uAreaUID);
                break;
            case CC.UIActionType.eMonsterSet:
                List<pageDefence.MonsterDataAddBattleStat> list = page.listUnLocationMonstersAddBattleStat;
                if (scRoom == null || scRoom.nMaxBatchMonster <= scRoom.nMonsterCntInRoom || page.nSelectBatchMonsterPos >= list.Count)
                    return;
                list[page.nSelectBatchMonsterPos].data.uBattleArea = uAreaUID;
                // The list shrinks by the monster placed, so the pick goes back to the first card.
                page.nSelectBatchMonsterPos = 0;
                page.RefreshBatchMonster();
                page.RefreshBatchMonsterListSort(true);
                break;
        }
    }

    /// <summary>
    /// Places the first monster of the page's unplaced list that is still unplaced into this
    /// cell's room.
    /// </summary>
    public void OnAutoMonsterBatch()
    {
        List<pageDefence.MonsterDataAddBattleStat> list = pageDefence.obj.listUnLocationMonstersAddBattleStat;
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].data.uBattleArea != 0)
                continue;
            list[i].data.uBattleArea = uAreaUID;
            return;
        }
    }
}
