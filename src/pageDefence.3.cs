/*
 * Rebuilds the defence dungeon for a new day and seeds its battle. SetDay resets UI and battle
 * state and scales notoriety, then calls RefreshDungeon, SetBattle and RefreshDungeonVisitBuff in
 * that order. RefreshDungeon recreates area and room objects from GC.current.dictAreaBlueprint and
 * stores neighbour and altar-range data in GC. It then calls RefreshBatchMonster, which trims each
 * room's placements to its capacity, respawns the MWUnit and placed monsters, and grants room
 * buffs to neighbouring units. SetBattle turns the notoriety budget into a hero spawn list and
 * hero stat scaling, while the gold, soul and mana helpers update GC values and their on-screen
 * counters.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using CC;
using CodeStage.AntiCheat.ObscuredTypes;

public partial class pageDefence : UIMgr
{
    #region PRIVATE_METHODS

    /// <summary>
    /// Needs MWRoom, which RefreshDungeon assigns from the eDarkRoad room before calling this. The
    /// first pass unassigns surplus monsters, and the later passes respawn every unit from the
    /// trimmed assignments.
    /// </summary>
    public void RefreshBatchMonster()
    {
        // 나가기 - 필드에서만 나가기
        List<PlayerAreaData> areaList = new List<PlayerAreaData>(GC.current.dictAreaBlueprint.Values);
        List<PlayerMonsterData> batchMonsterList = GC.GetPlayerMonsterList(true);
        int div = 0;
        for (int i = 0; i < areaList.Count; i++)
        {
            if (!areaList[i].isUsable) continue;
            // Empties the room's list before the spawn loop below fills it again, so units from
            // the last refresh are not kept in it.
            if (!areaList[i].eRoomID.Equals(RoomKey.eNone)) dictArea[areaList[i].uID].scRoom.listMonster.Clear(); // 몬스터 Out
            // This is the room type's capacity. The first nBatchMonster monsters found for this
            // area, in batchMonsterList order, keep their placement, and each later one gets
            // uBattleArea 0, which the spawn loop skips. Example: capacity 2 with four assigned
            // monsters leaves the last two unplaced.
            div = BData.GetRoom(areaList[i].eRoomID).nBatchMonster;

            for (int e = 0; e < batchMonsterList.Count; e++)
            {
                if (batchMonsterList[e].uBattleArea != areaList[i].uID) continue;
                if (div > 0)
                {
                    div--;
                    continue;
                }
                batchMonsterList[e].uBattleArea = 0L;
            }
        }

        // Old units are only deactivated, not destroyed, before being dropped from listAllUnit.
        for (int i = 0; i < listAllUnit.Count; i++) listAllUnit[i].gameObject.SetActive(false);

        listAllUnit.Clear();

        if (MWUnit != null)
        {
            MWUnit.gameObject.SetActive(false);
            MWRoom.listMonster.Clear(); // 몬스터 Out
        }
        // A new MWUnit is created on every refresh from GC.current.dataMW, and its stats and buffs
        // are refreshed right away so it starts with current values.
        MWUnit = MWRoom.CreateMonster(GC.current.dataMW); // 마왕 Create
        MWUnit.RefreshStat();
        RefreshMWBuff();

        int nBatchCnt = 0;
        // Reset here and rebuilt by the loop, so it counts only placed eHeroFallen monsters,
        // including those whose area later turns out not to be a fight room.
        GC.nBatchFallenHeroCount = 0;

        // 몬스터 Create
        for (int i = 0; i < batchMonsterList.Count; i++)
        {
            // 출격하지 않았다면
            if (batchMonsterList[i].uBattleArea == 0L) continue;

            // 몬스터가 타락한 용사라면
            if (BData.GetUnit(batchMonsterList[i].sID).eUnitType == UnitType.eHeroFallen) GC.nBatchFallenHeroCount += 1;

            // 출격 장소가 정상적인 방이 아니라면
            Area scArea = dictArea[batchMonsterList[i].uBattleArea];
            // A monster placed in an area with no room, or in a non-fight room, keeps its
            // assignment but gets no unit and is not counted.
            if (scArea.scRoom == null || !scArea.scRoom.eType.Equals(RoomType.eFight)) continue;

            // 몬스터 Create
            Unit scUnit = scArea.scRoom.CreateMonster(batchMonsterList[i]);
            SetHeroUpgradeCard(scUnit);

            // 몬스터 Count
            nBatchCnt++;

            // Grade
            if (batchMonsterList[i].byGrade > 1) GC.SetQuestFail(QuestType.eSurvivalLeastGradeMonster2);
            // The grade checks cascade: a grade 4 monster fails the Monster2, Monster3 and
            // Monster4 quests but not Monster5, and a grade 1 monster fails none.
            if (batchMonsterList[i].byGrade > 2) GC.SetQuestFail(QuestType.eSurvivalLeastGradeMonster3);
            if (batchMonsterList[i].byGrade > 3) GC.SetQuestFail(QuestType.eSurvivalLeastGradeMonster4);
            if (batchMonsterList[i].byGrade > 4) GC.SetQuestFail(QuestType.eSurvivalLeastGradeMonster5);
        }// for (몬스터 Create)

        // 지역 버프 적용
        List<Area> rooms = new List<Area>(dictArea.Values);
        // Each buff case overwrites adjaUnits with the units next to that room. The amount is
        // fValue1 rounded by Mathf.RoundToInt, which sends .5 to the even integer, so 2.5 gives 2
        // and 3.5 gives 4.
        List<Unit> adjaUnits = new List<Unit>();
        for (int i = 0; i < rooms.Count; i++)
        {
            if (rooms[i].scRoom == null) continue;

            switch (rooms[i].scRoom.eRoom)
            {
                case RoomKey.eDarkVeil:
                    {
                        adjaUnits = GetAdjacentUnit(rooms[i].uAreaUID, false);
                        for (int j = 0; j < adjaUnits.Count; j++) adjaUnits[j].AddBuff(BuffKey.eBlock, Mathf.RoundToInt(rooms[i].scRoom.fValue1), false);
                    }
                    break;
                case RoomKey.eTreeofLife:
                    {
                        adjaUnits = GetAdjacentUnit(rooms[i].uAreaUID, false);
                        for (int j = 0; j < adjaUnits.Count; j++) adjaUnits[j].AddBuff(BuffKey.eAbsorb, Mathf.RoundToInt(rooms[i].scRoom.fValue1), false);
                    }
                    break;
                // eIronWall and eSteelShield share one case and both grant eShield.
                case RoomKey.eIronWall:
                case RoomKey.eSteelShield:
                    {
                        adjaUnits = GetAdjacentUnit(rooms[i].uAreaUID, false);
                        for (int j = 0; j < adjaUnits.Count; j++) adjaUnits[j].AddBuff(BuffKey.eShield, Mathf.RoundToInt(rooms[i].scRoom.fValue1), false);
                    }
                    break;
            }
        }

        // Stat
        if (GC.GetLog(LogKey.eBatchMonsterCnt) < nBatchCnt) GC.SetLog(LogKey.eBatchMonsterCnt, nBatchCnt);
        // The log above is a high-water mark and is never lowered; the quest completion call runs
        // on every refresh.
        GC.CompleteQuest(QuestType.eMonsterBatch);

        RefreshTopBar();
    }

    /// <summary>
    /// Expects SetDay to have set nTempNotoriety and nMaxHeroCreate. It uses up nTempNotoriety down
    /// to zero while filling listTempCreateHero.
    /// </summary>
    void SetBattle()
    {
        GC.fHighestDmg = 0f;
        fHeroKillScore = 0f;
        fEliteKillScore = 0f;
        fBossKillScore = 0f;
        txtGoddess.text = string.Empty;

        // Caps the grade range for the common-battle pool at 14, however many boss battles have
        // passed.
        byte idx = (byte)Mathf.Min(14, GC.nBossBattle);
        // The gold bounds grow with the boss battle count; with nBossBattle 2 they are 16 and 35.
        nBattleGold = GC.GetRandom(14 + GC.nBossBattle, 25 + 5 * GC.nBossBattle);

        listTempCreateHero.Clear();
        List<UnitData> createHeroTemp = new List<UnitData>();

        // Boss
        BossBattleData bossData = null;
        bool bBossBattle = eBattleKind == TaskKey.eBossBattle;
        UnitData cardBoss = null;
        if (bBossBattle)
        {
            bossData = BData.GetBossBattleData(GC.nBossBattle);
            cardBoss = BData.GetUnit(bossData.sBossID);
            // The boss uses up one notoriety point. On difficulty 15 a second copy of the boss is
            // queued, and minions go only into the random pool, never the boss.
            nTempNotoriety--;
            listTempCreateHero.Add(cardBoss.sID);
            if (GC.CheckDifficult(15) && cardBoss != null) listTempCreateHero.Add(cardBoss.sID);

            List<UnitData> lMinion = new List<UnitData>();
            for (int i = 0; i < bossData.listMinionSID.Count; i++)
            {
                lMinion.Add(BData.GetUnit(bossData.listMinionSID[i]));
            }

            // 보스 제외
            createHeroTemp.AddRange(lMinion);
        }
        // Common
        else
        {
            bool isSpecialBattle = eBattleKind.Equals(TaskKey.eSpecialBattle);
            createHeroTemp.AddRange(BData.GetHeroByGrade(0, idx, isSpecialBattle));
        }

        // 기존 10%에 비해 늘어난 적을 스탯 보상으로 줌.
        fHeroBonus = 1f;
        // Each remaining point adds one random hero from the pool until nMaxHeroCreate entries
        // exist, and each point past the cap adds 0.01 to fHeroBonus. Example: 120 points with a
        // cap of 100 in a common battle give 100 heroes and a bonus of 1.2.
        while (nTempNotoriety > 0)
        {
            if (listTempCreateHero.Count < nMaxHeroCreate)
            {
                UnitData createHero = createHeroTemp[GC.GetRandom(0, createHeroTemp.Count)];
                listTempCreateHero.Add(createHero.sID);
            }
            else
            {
                // 떨어지는 비율이 1%로 조정됨.
                fHeroBonus += 0.01f;
            }

            nTempNotoriety--;
        }

        // Example with nDifficult 0, nRefDay 10, nBossBattle 0 and bonus 1: 28 + 30 * (1.5 + 0.12
        // + 1) = 28 + 78.6 = 106.6.
        GC.fHeroHealth = (28 + GC.nDifficult + ((30 + GC.nDifficult) * ((GC.nRefDay * 0.15f) + (GC.nRefDay * GC.nRefDay * 0.0012f) + (GC.nBossBattle + 1) * (GC.nBossBattle + 2) * 0.5f))) * fHeroBonus;
        // With the same inputs: 8 + 0 + 2 + 1 * 2 * 0.4 = 10.8, then multiplied by fHeroBonus.
        GC.fHeroAttack = (8 + (GC.nBossBattle * 2) + (GC.nRefDay * 0.2f) + (GC.nBossBattle + 1) * (GC.nBossBattle + 2) * 0.4f) * fHeroBonus;
        // In boss battles nBossIndex is 0, the queued boss card; otherwise it is a random index
        // drawn from 2 up to the list count.
        nBossIndex = bBossBattle ? 0 : GC.GetRandom(2, listTempCreateHero.Count);
        // Example: 10 queued heroes give (30 + 10) * fHeroCreateEndTimePer / 10 = 4 *
        // fHeroCreateEndTimePer, so the cycle shortens as the list grows.
        fHeroCreateCycle = (30 + listTempCreateHero.Count) * fHeroCreateEndTimePer / listTempCreateHero.Count;

        listGoddess.Clear();
        dictGoddess.Clear();

        // Goddess effects apply only to boss battles shown in the eBattle UI type. Their values
        // come from lists in bossData that run parallel to listGoddess by index.
        if (eBattleKind == TaskKey.eBossBattle && GC.eDungeonUIType.Equals(UIActionType.eBattle))
        {
            List<BuffData> lBuff = new List<BuffData>(BData.dictBuff.Values);
            List<GoddessType> goddessList = bossData.listGoddess;
            for (int i = 0; i < goddessList.Count; i++)
            {
                GoddessData goddessData = new GoddessData();
                goddessData.eType = bossData.listGoddess[i];
                goddessData.fValue01 = bossData.listValue01[i];
                goddessData.fValue02 = bossData.listValue02[i];
                // Dictionary.Add throws if bossData lists the same goddess type twice.
                dictGoddess.Add(goddessData.eType, goddessData);
                listGoddess.Add(goddessData.eType);

                var strDesc = goddessData.strDesc;
                for (int j = 0; j < lBuff.Count; j++)
                {
                    // Every buff placeholder becomes its localized name in orange. [V1] and [V2]
                    // become the raw values, and [V1P] shows fValue01 as a percentage with no
                    // decimals, so 0.25 shows as 25.
                    strDesc = strDesc.Replace(lBuff[j].strReplace, "<color='orange'>" + BData.GetStrings(lBuff[j].strName) + "</color>")
                        .Replace("[V1]", goddessData.fValue01.ToString())
                        .Replace("[V2]", goddessData.fValue02.ToString())
                        .Replace("[V1P]", goddessData.fValue01.ToString("P0"));
                }
                txtGoddess.text += strDesc;
                // Descriptions are joined with newlines, with none after the last.
                if (i != goddessList.Count - 1) txtGoddess.text += "\n";
            }
        }
    }

    /// <summary>
    /// The order matters: adjacency and altar lists must exist before RefreshBatchMonster grants
    /// neighbour buffs, and MWRoom must be assigned before it creates MWUnit.
    /// </summary>
    public void RefreshDungeon()
    {
        int MaxX = 0, MinX = 0, MaxY = 0, MinY = 0;
        // 기존 에어리어 & 룸 Destroy
        foreach (var item in dictArea)
        {
            GameObject.Destroy(item.Value.gameObject);
        }
        dictArea.Clear();
        dictRoom.Clear();
        GC.dictAdjacentArea.Clear();
        GC.listAdjacentAlter.Clear();

        dictAreaByInout.Clear();
        dictAreaByCenter.Clear();

        dictStartPos.Clear();
        // trYM is always a start point, while trYT and trYB join only at difficulty 18.
        // Vector2.zero marks a start point that AddAreaInout has not yet set.
        dictStartPos.Add(trYM, Vector2.zero);
        if (GC.CheckDifficult(18))
        {
            dictStartPos.Add(trYT, Vector2.zero);
            dictStartPos.Add(trYB, Vector2.zero);
            trYT.gameObject.SetActive(true);
            trYB.gameObject.SetActive(true);
        }
        else
        {
            trYT.gameObject.SetActive(false);
            trYB.gameObject.SetActive(false);
        }

        // 새로 Create
        List<PlayerAreaData> areaList = new List<PlayerAreaData>(GC.current.dictAreaBlueprint.Values);
        for (int i = 0; i < areaList.Count; i++)
        {
            if (areaList[i].eRoomID.Equals(RoomKey.eDarkRoad)) continue;
            // Bounds start at 0, so the origin is always inside them, and eDarkRoad areas are left
            // out. The else skips the max test for a new minimum, because a value below MinX
            // cannot also be above MaxX when both began at 0.
            int x = areaList[i].nGridX;
            int y = areaList[i].nGridY;
            if (x < MinX) MinX = x;
            else if (x > MaxX) MaxX = x;
            if (y < MinY) MinY = y;
            else if (y > MaxY) MaxY = y;
        }

        long AlterAreaUID = -1;

        // 인접한 칸 정보 설정
        for (int i = 0; i < areaList.Count; i++)
        {
            GC.dictAdjacentArea.Add(areaList[i].uID, new List<long>());
            for (int j = 0; j < areaList.Count; j++)
            {
                // Two areas are adjacent when both grid offsets are at most 1, diagonals included,
                // so (0,0) neighbours (1,1) but not (2,0). Areas sharing the same cell are
                // skipped.
                if (areaList[i].nGridX == areaList[j].nGridX && areaList[i].nGridY == areaList[j].nGridY) continue;
                if (areaList[j].nGridX < areaList[i].nGridX - 1) continue;
                if (areaList[j].nGridX > areaList[i].nGridX + 1) continue;
                if (areaList[j].nGridY < areaList[i].nGridY - 1) continue;
                if (areaList[j].nGridY > areaList[i].nGridY + 1) continue;
                GC.dictAdjacentArea[areaList[i].uID].Add(areaList[j].uID);
            }

            // If several rooms have bAlter, the last one in the list wins. With none, AlterAreaUID
            // stays -1, and the block below runs only if -1 is a key.
            if (BData.GetRoom(areaList[i].eRoomID).bAlter) AlterAreaUID = areaList[i].uID;
        }

        // 인접한 제단 정보 설정
        if (GC.dictAdjacentArea.ContainsKey(AlterAreaUID))
        {
            GC.listAdjacentAlter.Add(AlterAreaUID);
            for (int i = 0; i < GC.dictAdjacentArea[AlterAreaUID].Count; i++)
            {
                if (!GC.listAdjacentAlter.Contains(GC.dictAdjacentArea[AlterAreaUID][i])) GC.listAdjacentAlter.Add(GC.dictAdjacentArea[AlterAreaUID][i]);
            }
            // With the relic, neighbours of neighbours join too, so the range grows from a 3x3
            // block around the altar to a 5x5 block, limited to existing areas. The Contains
            // checks keep each uID listed once.
            if (GC.CheckRelic(RelicKey.eAltarRangeInc))
            {
                for (int i = 0; i < GC.dictAdjacentArea[AlterAreaUID].Count; i++)
                {
                    for (int j = 0; j < GC.dictAdjacentArea[GC.dictAdjacentArea[AlterAreaUID][i]].Count; j++)
                    {
                        if (!GC.listAdjacentAlter.Contains(GC.dictAdjacentArea[GC.dictAdjacentArea[AlterAreaUID][i]][j])) GC.listAdjacentAlter.Add(GC.dictAdjacentArea[GC.dictAdjacentArea[AlterAreaUID][i]][j]);
                    }
                }
            }
        }

        int nTrapCnt = 0;

        for (int i = 0; i < areaList.Count; i++)
        {
            Area area = null;
            if (!dictArea.ContainsKey(areaList[i].uID))
            {
                var Prefabkey = string.Empty;
                // The prefab key depends on the cell's place in the bounding box: corners, the
                // left and right columns, and the top and bottom rows each get their own key. Row
                // 0 in a side column falls through to the later cases. At difficulty 18 the two
                // left corners use C keys and move trYT or trYB to that cell's height.
                if (areaList[i].nGridX == MinX && areaList[i].nGridY == MaxY)
                {
                    Prefabkey = dictStartPos.ContainsKey(trYT) ? "C01" : "R01";
                    if (dictStartPos.ContainsKey(trYT)) trYT.position = new Vector2(trYT.position.x, GC.GetPlayerAreaPosition(areaList[i].uID).y);
                }
                else if (areaList[i].nGridX == MinX && areaList[i].nGridY == MinY)
                {
                    Prefabkey = dictStartPos.ContainsKey(trYB) ? "C03" : "R03";
                    if (dictStartPos.ContainsKey(trYB)) trYB.position = new Vector2(trYB.position.x, GC.GetPlayerAreaPosition(areaList[i].uID).y);
                }
                else if (areaList[i].nGridX == MinX && areaList[i].nGridY < MaxY && areaList[i].nGridY != 0) Prefabkey = "R02";
                else if (areaList[i].nGridX == MaxX && areaList[i].nGridY == MaxY) Prefabkey = "L01";
                else if (areaList[i].nGridX == MaxX && areaList[i].nGridY == MinY) Prefabkey = "L03";
                else if (areaList[i].nGridX == MaxX && areaList[i].nGridY < MaxY && areaList[i].nGridY != 0) Prefabkey = "L02";
                else if (areaList[i].nGridY == MinY) Prefabkey = "C03";
                else if (areaList[i].nGridY == MaxY) Prefabkey = "C01";
                else Prefabkey = "C02";
                GameObject goArea = Instantiate(ResourceMgr.GetMapPrefab(Prefabkey));
                goArea.transform.SetParent(trAreaGrp);
                goArea.transform.localPosition = GC.GetPlayerAreaPosition(areaList[i].uID);
                area = goArea.GetComponent<Area>();
                area.InitArea(areaList[i].uID);
                dictArea.Add(areaList[i].uID, area);
            }

            dictArea[areaList[i].uID].goBuildChk.SetActive(false);
            // The build indicator starts hidden and tinted a dark red with no green or blue.
            dictArea[areaList[i].uID].srBuildChk.color = new Color(114f / 255f, 0, 0);

            // 방 Create
            if (!areaList[i].eRoomID.Equals(RoomKey.eNone))
            {
                RoomData data = BData.GetRoom(areaList[i].eRoomID);

                if (data.eRoomType == RoomType.eTrap)
                {
                    nTrapCnt++;
                }

                // Reuses the existing Room component only if dictRoom still has this uID,
                // resetting its monster list before re-initialising it.
                if (dictRoom.ContainsKey(areaList[i].uID))
                {
                    dictRoom[areaList[i].uID].listMonster.Clear();
                    dictRoom[areaList[i].uID].InitRoom(dictArea[areaList[i].uID], areaList[i].eRoomID, areaList[i].isUsable);
                }
                else
                {
                    GameObject goRoom = Instantiate(ResourceMgr.GetEtcPrefab("Room"));
                    goRoom.transform.SetParent(dictArea[areaList[i].uID].transform);
                    goRoom.transform.localPosition = Vector2.zero;
                    Room room = goRoom.GetComponent<Room>();
                    room.InitRoom(dictArea[areaList[i].uID], areaList[i].eRoomID, areaList[i].isUsable);
                    dictRoom.Add(areaList[i].uID, room);

                    // The eDarkRoad room becomes MWRoom, which RefreshBatchMonster uses to create
                    // MWUnit.
                    if (room.eRoom.Equals(RoomKey.eDarkRoad)) MWRoom = room;
                }
            }
        }// for()

        // Trap count is kept as a high-water mark, and any trap at all fails the no-trap survival
        // quest.
        if (GC.GetLog(LogKey.eBuildTrapCnt) < nTrapCnt) GC.SetLog(LogKey.eBuildTrapCnt, nTrapCnt);
        if (nTrapCnt > 0) GC.SetQuestFail(QuestType.eSurvivalNoTrap);
        GC.CompleteQuest(QuestType.eBuildTrap);

        GC.RefreshBattleArea();

        // 포탈 설정
        listPortal.Clear();
        foreach (var item in dictRoom)
        {
            // Runs only after every room in the blueprint has been initialised and registered in
            // dictRoom.
            item.Value.CalcAdjacentRoomCount();
        }

        // 배치도 처리.
        RefreshBatchMonster();    // 몬스터들을 Create
        GC.RefreshGlobalBonus();
        GC.uSoul = GC.uSoul;
    }


    #endregion // PRIVATE_METHODS

    #region PUBLIC_METHODS

    /// <summary> Xray 인접 칸 목록 </summary>
    public List<RoomKey> GetAdjacentRoom(long uID)
    {
        // 인접한 방의 요소를 모두 가져온다.
        List<RoomKey> list = new List<RoomKey>();
        // An unknown uID gives an empty list. Otherwise the keys follow dictAdjacentArea order and
        // can include eNone for neighbours without a room.
        if (!GC.dictAdjacentArea.ContainsKey(uID)) return list;
        for (int i = 0; i < GC.dictAdjacentArea[uID].Count; i++)
        {
            list.Add(GC.GetPlayerAreaData(GC.dictAdjacentArea[uID][i]).eRoomID);
        }
        return list;
    }

    /// <summary> 지역 Inout Dictionary에 지역을 추가한다. </summary>
    public void AddAreaInout(long AreaUID, Vector2 vInout)
    {
        List<long> list;

        // Several areas can share one inout point, so each position maps to a list of area uIDs.
        // The write-back stores the same list object again.
        if (dictAreaByInout.ContainsKey(vInout))
        {
            list = dictAreaByInout[vInout];
            list.Add(AreaUID);
            dictAreaByInout[vInout] = list;
        }
        else
        {
            list = new List<long>();
            list.Add(AreaUID);
            dictAreaByInout.Add(vInout, list);
        }

        PlayerAreaData data = GC.GetPlayerAreaData(AreaUID);

        // Only column 0 cells move start points: row 0 updates trYM, and the top and bottom rows
        // update trYT and trYB when those exist. Each keeps the inout with the largest x, and
        // Vector2.zero counts as unset, so the first value always replaces it.
        if (data.nGridX == 0)
        {
            if (data.nGridY == 0)
            {
                // Indexing trYM needs the entry RefreshDungeon adds to dictStartPos before any
                // area is created.
                if (dictStartPos[trYM] == Vector2.zero || dictStartPos[trYM].x < vInout.x) dictStartPos[trYM] = vInout;
            }
            else if (dictStartPos.ContainsKey(trYT) && data.nGridY == GC.nNowMaxDungeonY)
            {
                if (dictStartPos[trYT] == Vector2.zero || dictStartPos[trYT].x < vInout.x) dictStartPos[trYT] = vInout;
            }
            else if (dictStartPos.ContainsKey(trYB) && data.nGridY == GC.nNowMinDungeonY)
            {
                if (dictStartPos[trYB] == Vector2.zero || dictStartPos[trYB].x < vInout.x) dictStartPos[trYB] = vInout;
            }
        }
    }

    public void AddGold(long _nGold)
    {
        // The relic bonus multiplies the gain, then the cast truncates. 100 gold with a 0.25
        // eWetPurse value adds 125, and 3 gold adds 3 because 3.75 is cut down.
        GC.nGold += (long)(_nGold * (1f + GC.GetRelicValue01(RelicKey.eWetPurse)));
        textGoldText.text = GC.nRefGold.ToString("N0");
        // Stopping the running animation first means only one scale animation runs on the text at
        // a time.
        if (crAddGoldAni != null) StopCoroutine(crAddGoldAni);
        crAddGoldAni = ToBigAnimation(textGoldText.rectTransform, 1f, 1.1f, 10f);
    }

    public void AddSoul(int _uSoul)
    {
        GC.uSoul += _uSoul;
        // Shows current and maximum soul side by side, each with thousand separators.
        textSoulText.text = GC.uRefSoul.ToString("N0") + "/" + GC.nDungeonMaxSoul.ToString("N0");
        if (crAddSoulAni != null) StopCoroutine(crAddSoulAni);
        crAddSoulAni = ToBigAnimation(textSoulText.rectTransform, 1f, 1.1f, 10f);
    }

    public void SaveData()
    {
        SaveManager.PlayerDataSave();
    }

    /// <summary>
    /// Resets per-day state, then rebuilds in a fixed order: RefreshDungeon works on the cleared
    /// unit lists, and SetBattle reads the nTempNotoriety and nMaxHeroCreate values set here. With
    /// bBattle true it also starts mana recharge and the effects that apply only to battle.
    /// </summary>
    void SetDay(bool bBattle = false)
    {
        while (!isFocusedMain) RemoveTop();

        // nAttackSpdIdx indexes this list, so the order matters. The value 3 is present only with
        // the store item, and 0 sits last.
        listAttackSpd = new List<float>();
        listAttackSpd.Add(.5f);
        listAttackSpd.Add(1f);
        listAttackSpd.Add(2f);
        if (GC.CheckBuyRebirthStoreItem(ValueKey.eBattleSpeedx3)) listAttackSpd.Add(3f);
        listAttackSpd.Add(0f);

        goGameSpeed.SetActive(true);
        goUIStartGame.SetActive(false);
        goTopbarMWTitle.SetActive(true);
        AttachTxt.gameObject.SetActive(true);
        AlertBox.gameObject.SetActive(false);
        BossAlertBox.gameObject.SetActive(false);
        itemGetRelic.gameObject.SetActive(false);
        itemBuffDesc.gameObject.SetActive(false);
        goMonsterSpecialLoading.SetActive(false);
        goRoomSpecialLoading.SetActive(false);
        goShowCardBG.SetActive(false);
        for (int i = 0; i < listMWBuff.Count; i++) listMWBuff[i].gameObject.SetActive(false);
        fBattleSpeed = 1f;

        bEnterNight = false;

        if (MWUnit != null)
        {
            MWUnit.gameObject.SetActive(false);
            MWRoom.listMonster.Clear(); // 몬스터 Out
        }

        // Units flagged isMW are not deactivated here. MWUnit itself was already hidden above and
        // is set to null below.
        for (int i = 0; i < listAllUnit.Count; i++)
            if (!listAllUnit[i].isMW) listAllUnit[i].gameObject.SetActive(false);

        listTempPrisoner.Clear();

        listAllUnit.Clear();
        // True when current prisoners reach or exceed nDungeonPrisoner; for example, capacity 5
        // with 5 prisoners gives 0, so true.
        bFullPrison = (int)GC.nDungeonPrisoner - GC.GetPlayerPrisonerList(false).Count <= 0;
        MWUnit = null;

        // 텍스트들.
        GC.nDay = GC.nDay;
        textDay.text = "D+" + GC.nDay.ToString("N0");

        // 전투 관련 설정
        nTempNotoriety = GC.nNotoriety;
        nMaxHeroCreate = 100;

        // 악평에 따른 난이도 설정
        float fNotorietyPer = 1f;
        if (GC.isBookRead(BookKey.eGodPromotion1)) fNotorietyPer += GC.GetBookReadValue(BookKey.eGodPromotion1); // 신가문위상1
        if (GC.isBookRead(BookKey.eGodPromotion2)) fNotorietyPer += GC.GetBookReadValue(BookKey.eGodPromotion2); // 신가문위상2
        if (GC.isBookRead(BookKey.eGodPromotion3)) fNotorietyPer += GC.GetBookReadValue(BookKey.eGodPromotion3); // 신가문위상3
        if (GC.isBookRead(BookKey.eGodPromotion4)) fNotorietyPer += GC.GetBookReadValue(BookKey.eGodPromotion4); // 신가문위상4
        if (GC.isBookRead(BookKey.eGodPromotion5)) fNotorietyPer += GC.GetBookReadValue(BookKey.eGodPromotion5); // 신가문위상5
        if (GC.CheckRelic(RelicKey.eCursedAmber)) fNotorietyPer += GC.GetRelicValue01(RelicKey.eCursedAmber); // 저주받은 호박
        // The book and relic values add to one multiplier applied to both the notoriety budget and
        // the hero cap. Example: two books worth 0.1 each give 1.2, so 50 notoriety becomes 60 and
        // the cap becomes 120.
        nTempNotoriety = Mathf.CeilToInt(nTempNotoriety * fNotorietyPer);
        nMaxHeroCreate = Mathf.CeilToInt(nMaxHeroCreate * fNotorietyPer);

        nCreateHeroListIdx = 0;

        // 보상
        nBattleGold = 0L;
        uBattleSoul = 0L;
        listKill.Clear();
        listDeadMonster.Clear();

        bClearHero = false;
        fBuffTimer = 0f;
        txtGoddess.text = string.Empty;
        bMWRoomEnter = false;
        bManaChanged = false;
        bAutoAtk = false;

        // 새 업그레이드 UI
        dictPlayerHeroUpgrade.Clear();
        List<PlayerHeroUpgradeData> list = new List<PlayerHeroUpgradeData>(GC.current.dictHeroUpgrade.Values);
        // Groups the player's hero upgrade keys into one list per HeroUpgradeCmd, creating the
        // list the first time a command appears.
        for (int i = 0; i < list.Count; i++)
        {
            List<HeroUpgradeKey> data;
            HeroUpgradeCmd cmd = BData.GetHeroUpgradeData(list[i].eKey).eCmd;
            if (dictPlayerHeroUpgrade.ContainsKey(cmd)) data = dictPlayerHeroUpgrade[cmd];
            else
            {
                data = new List<HeroUpgradeKey>();
                dictPlayerHeroUpgrade.Add(cmd, data);
            }
            data.Add(list[i].eKey);
            dictPlayerHeroUpgrade[cmd] = data;
        }

        RefreshDungeon();
        SetBattle();
        RefreshDungeonVisitBuff();

        // Any running recharge coroutine is stopped on every call, so a day started without battle
        // has no mana recharge running.
        if (crRechargeMana != null) StopCoroutine(crRechargeMana);

        // 전투 시작
        if (bBattle)
        {
            bMWAutoAtk = GC.option.isAutoMWAtk;

            crRechargeMana = StartCoroutine(RechargeMana());
            if (eBattleKind == TaskKey.eBossBattle) GC.current.bBossKill = true;

            fBattleSpeed = PlayerPrefs.GetFloat("BattleSpeed", 1f);
            // A saved speed of 0 is turned into 1 so the battle never starts at the 0 entry. A
            // saved value missing from listAttackSpd, such as 3 without the store item, makes
            // IndexOf return -1.
            if (fBattleSpeed == 0f) fBattleSpeed = 1f;
            nAttackSpdIdx = listAttackSpd.IndexOf(fBattleSpeed);

            if (GC.CheckRelic(RelicKey.eGrindingLamp)) GC.HealMawangByRate(GC.GetRelicValue01(RelicKey.eGrindingLamp));
            if (eBattleKind.Equals(TaskKey.eBossBattle) && GC.CheckRelic(RelicKey.eUnknowRelic15)) GC.HealMawangByRate(GC.GetRelicValue01(RelicKey.eUnknowRelic15));
            OnReadyPower(BData.GetMawang(GC.current.eMawang).listPower[0]);
            StartCoroutine(ShowBattlePanel(true));

            RefreshPower();
            RefreshPowerAuto(GC.eLastPower);
            RefreshMana();

            if (GC.CheckRelic(RelicKey.eBattleStartMana1)) GC.fMana += GC.GetRelicValue01(RelicKey.eBattleStartMana1);
            if (GC.CheckRelic(RelicKey.eBattleStartMana2)) GC.fMana += GC.GetRelicValue01(RelicKey.eBattleStartMana2);
            if (GC.CheckRelic(RelicKey.eBattleStartMana3)) GC.fMana += GC.GetRelicValue01(RelicKey.eBattleStartMana3);

            List<Unit> listUnit = listAllMonster;
            // Both goddess effects reach every unit in listAllMonster, with the amount taken from
            // GetGoddessValue01ToInt for that goddess type.
            if (CheckGoddess(GoddessType.eGoddessConfuse)) for (int i = 0; i < listUnit.Count; i++) listUnit[i].AddBuff(BuffKey.eConfuse, GetGoddessValue01ToInt(GoddessType.eGoddessConfuse), false);

            if (CheckGoddess(GoddessType.eGoddessPoison)) for (int i = 0; i < listUnit.Count; i++) listUnit[i].AddBuff(BuffKey.ePoison, GetGoddessValue01ToInt(GoddessType.eGoddessPoison), false);
        }

        toggleAutoAtkStateChange();
    }

    /// <summary>
    /// Runs until stopped, and time does not advance while isFocusedMain is false. Time scaled by
    /// fRechargeManaSpd adds one mana per full unit and keeps the remainder, at most one point per
    /// frame. Example: speed 2 at 60 fps adds about 0.033 per frame, so one mana every 30 frames,
    /// or half a second.
    /// </summary>
    IEnumerator RechargeMana()
    {
        float fTime = 0f;
        while (true)
        {
            if (!isFocusedMain)
            {
                yield return null;
                continue;
            }

            fTime += Time.deltaTime * GC.fRechargeManaSpd;
            if (fTime >= 1f)
            {
                GC.fMana++;
                fTime -= 1f;
            }
            yield return null;
        }
    }
    #endregion // PUBLIC_METHODS
}
