/*
 * Drives several steps of the defence screen. It auto-places unplaced monsters into power rooms,
 * previews and applies the placement of the room waiting at the front of GC.listDungeonSetData,
 * and routes to the next UI step or scene. It also pools monster objects, looks up goddess values,
 * applies effects when a hero enters the room with MWUnit, fills the left and right detail cards,
 * loads the special-modify lists over several frames, and runs delayed actions. The shared state
 * is GC.listDungeonSetData: SetBuildArea reads its front entry to build dataDungeonSet/Upg/Chn.
 * OnDungeonRoomSet/Upg/Chn must come after SetBuildArea, because they apply those prepared copies
 * and then remove that front entry.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class pageDefence : UIMgr {

    /// <summary>
    /// 일괄배치 눌렀을 때.
    /// </summary>
    public void AutoMonsterBatch()
    {
        // The values are copied into a list so the loop can index them.
        List<Area> listArea = new List<Area>(dictArea.Values);
        List<Area> listAreaIsBat = new List<Area>();

        for (int i = 0; i < listArea.Count; i++)
        {
            if (listArea[i].scRoom == null)
                continue;

            // Rooms whose table data has key eNone are skipped, and so are rooms that are not
            // power rooms.
            CC.RoomData data = BData.GetRoom(listArea[i].scRoom.eRoom);

            if (data.eRoomKey == CC.RoomKey.eNone)
                continue;

            if (data.eRoomType != CC.RoomType.ePower)
                continue;

            // Entrance rooms qualify even when full, because the test uses >=. Other rooms need a
            // free slot. Example: nBatchMonster 3 with 3 monsters present includes an entrance
            // room but excludes any other room.
            if (data.eRoomKey == CC.RoomKey.eEntrance)
            {
                if (data.nBatchMonster >= listArea[i].scRoom.listMonster.Count)
                    listAreaIsBat.Add(listArea[i]);
            }
            else
            {
                if (data.nBatchMonster > listArea[i].scRoom.listMonster.Count)
                    listAreaIsBat.Add(listArea[i]);
            }
        }

        // The number of unplaced monsters sets the number of rounds. In each round, every area
        // still in the list gets one OnAutoMonsterBatch call, so placement is spread round-robin
        // rather than filling one room first.
        int nNumber = listUnLocationMonstersAddBattleStat.Count;
        int nRealNumber = listAreaIsBat.Count;

        for (int i = 0; i < nNumber; i++)
        {
            // Full areas are gathered here and removed after the inner loop, so listAreaIsBat is
            // never changed while it is being iterated. The full check runs before the call, so an
            // area that fills during a round is only dropped in the next round.
            List<Area> listRemove = new List<Area>();
            for (int j = 0; j < listAreaIsBat.Count; j++)
            {
                if (listAreaIsBat[j].scRoom.nMaxBatchMonster <= listAreaIsBat[j].scRoom.nMonsterCntInRoom)
                    listRemove.Add(listAreaIsBat[j]);
                else
                    listAreaIsBat[j].OnAutoMonsterBatch();
            }

            for (int k = 0; k < listRemove.Count; k++)
                listAreaIsBat.Remove(listRemove[k]);
        }

        // The selection position is reset before the monster list is refreshed and re-sorted.
        nSelectBatchMonsterPos = 0;

        RefreshBatchMonster();
        RefreshBatchMonsterListSort(true);
    }

    //건설위치를 설정한다.
    public void SetBuildArea(long uID)
    {
        // The marker on the previously chosen area is hidden through the old uID; a value of 0 or
        // less means nothing was chosen before.
        if (uBuildAreaUID > 0)
        {
            dictArea[uBuildAreaUID].goBuildChk.SetActive(false);
        }

        uBuildAreaUID = uID;

        // Every area's marker is then hidden as well, so no area is left marked.
        List<Area> listArea = new List<Area>(dictArea.Values);
        for (int i = 0; i < listArea.Count; i++)
        {
            listArea[i].goBuildChk.SetActive(false);
        }

        CC.PlayerAreaData data = GC.GetPlayerAreaData(uBuildAreaUID);

        // All option buttons and cards are hidden first, so only the branch chosen below shows its
        // own controls.
        btnDungeonSet.gameObject.SetActive(false);
        btnDungeonUpg.gameObject.SetActive(false);
        btnDungeonChn.gameObject.SetActive(false);

        itemDungeonSet.gameObject.SetActive(false);
        itemDungeonUpg.gameObject.SetActive(false);
        itemDungeonChn.gameObject.SetActive(false);

        itemLeftCard.gameObject.SetActive(false);
        itemRightCard.gameObject.SetActive(false);

        // With no queued room, the method returns here and every option stays hidden.
        if (GC.listDungeonSetData.Count < 1)
            return;

        // The front queued room is the one being placed. OnDungeonRoom* and RealSkipBuild later
        // remove this same entry.
        CC.PlayerAreaData dataSetData = GC.listDungeonSetData[0];
        bool bRelic = false;
        // Holding relic eUnknowRelic3 deactivates it here and marks the previewed rooms for
        // upgrade.
        if (GC.CheckRelic(CC.RelicKey.eUnknowRelic3))
        {
            bRelic = true;
            GC.InActiveRelic(CC.RelicKey.eUnknowRelic3);
        }

        // An empty area offers only "set": a copy of the queued room that takes over this area's
        // uID.
        if (data.eRoomID == CC.RoomKey.eNone)
        {
            txtDungeonSet.text = BData.GetStrings("UI0158");
            btnDungeonSet.gameObject.SetActive(true);

            //dungeonSet창 만들 던전
            dataDungeonSet = dataSetData.copy;
            dataDungeonSet.uID = data.uID;

            // This keeps an existing true value and otherwise takes bRelic, which amounts to a
            // logical OR.
            dataDungeonSet.bRoomUpgrade = (!dataDungeonSet.bRoomUpgrade) ? bRelic : dataDungeonSet.bRoomUpgrade;

            itemDungeonSet.InitRoomCard(CC.CardCmd.eRoomDetail, dataDungeonSet);
        }
        else
        {
            // An occupied area offers two options. Upgrade keeps the existing room and adds the
            // queued room's accumulated exp. Change puts the queued room in place and adds the
            // existing room's exp.
            txtDungeonUpg.text = BData.GetStrings("UI0159");
            btnDungeonUpg.gameObject.SetActive(true);
            txtDungeonChn.text = BData.GetStrings("UI0160");
            btnDungeonChn.gameObject.SetActive(true);

            //돔전에서 레벨업 할 던전.
            dataDungeonUpg = data.copy;
            // Example: an existing room with nNewExp 10 and a queued room whose GetAccuRoomExp is
            // 25 gives 35.
            dataDungeonUpg.nNewExp += GC.GetAccuRoomExp(dataSetData);
            dataDungeonUpg.bRoomUpgrade = (!dataDungeonUpg.bRoomUpgrade) ? bRelic : dataDungeonUpg.bRoomUpgrade;

            //dungeonSet창 만들 던전
            dataDungeonChn = dataSetData.copy;
            dataDungeonChn.uID = data.uID;
            dataDungeonChn.nNewExp += GC.GetAccuRoomExp(data);
            dataDungeonChn.bRoomUpgrade = (!dataDungeonChn.bRoomUpgrade) ? bRelic : dataDungeonChn.bRoomUpgrade;

            // Levels up repeatedly while the room's table nExp is positive and the exp reaches the
            // need for the current level. Rooms whose table nExp is 0 are never levelled here.
            // Ending the loop depends on LevelUpPlayerRoom changing nLevel or nNewExp.
            while (BData.GetRoom(dataDungeonChn.eRoomID).nExp > 0 && dataDungeonChn.nNewExp >= GC.CalcNeedExpRoom(dataDungeonChn.eRoomID, dataDungeonChn.nLevel))
                GC.LevelUpPlayerRoom(dataDungeonChn);

            while (BData.GetRoom(dataDungeonUpg.eRoomID).nExp > 0 && dataDungeonUpg.nNewExp >= GC.CalcNeedExpRoom(dataDungeonUpg.eRoomID, dataDungeonUpg.nLevel))
                GC.LevelUpPlayerRoom(dataDungeonUpg);

            // Levels gained are measured against the unlevelled originals. Example: level 2 rising
            // to 4 gives 2.
            int nAdditionUpg = dataDungeonUpg.nLevel - data.nLevel;
            int nAdditionChn = dataDungeonChn.nLevel - dataSetData.nLevel;

            float fValUpg = 0f;
            float fValChn = 0f;

            // This is the fraction toward the next level. It stays 0 when there is no exp or the
            // need is 0, which also prevents dividing by zero. Example: 30 exp with a need of 60
            // gives 0.5.
            if (dataDungeonUpg.nNewExp > 0 && GC.CalcNeedExpRoom(dataDungeonUpg.eRoomID, dataDungeonUpg.nLevel) > 0)
                fValUpg = (float)dataDungeonUpg.nNewExp / (float)GC.CalcNeedExpRoom(dataDungeonUpg.eRoomID, dataDungeonUpg.nLevel);

            if (dataDungeonChn.nNewExp > 0 && GC.CalcNeedExpRoom(dataDungeonChn.eRoomID, dataDungeonChn.nLevel) > 0)
                fValChn = (float)dataDungeonChn.nNewExp / (float)GC.CalcNeedExpRoom(dataDungeonChn.eRoomID, dataDungeonChn.nLevel);

            // The cards show copies of the original rooms, with the gained levels and progress
            // passed in separately. The levelled copies are the ones OnDungeonRoomUpg/Chn apply.
            itemDungeonUpg.InitRoomCard(CC.CardCmd.eRoomDetail, data.copy, true, nAdditionUpg, fValUpg);
            itemDungeonChn.InitRoomCard(CC.CardCmd.eRoomDetail, dataSetData.copy, true, nAdditionChn, fValChn);
        }
    }

    /// <summary>
    /// Applies the upgrade prepared by SetBuildArea. It indexes listDungeonSetData[0], so the queue
    /// must not be empty.
    /// </summary>
    public void OnDungeonRoomUpg()
    {
        GC.CreateNewPlayerRoom(dataDungeonUpg.uID, dataDungeonUpg);

        // The success-list entry is removed before RemoveAt, while index 0 still refers to the
        // entry that was just placed.
        if (GC.current.listSuccRoom.Contains(GC.listDungeonSetData[0]))
            GC.current.listSuccRoom.Remove(GC.listDungeonSetData[0]);

        GC.listDungeonSetData.RemoveAt(0);
        RefreshDungeon();

        PlaySoundOneShot("PowerUp04_culture");

        DungeonSettingNextWork(dataDungeonUpg);

        // Counts one room upgrade.
        GC.AddLong(CC.ValueKey.eRoomRein);
    }

    /// <summary>
    /// Applies the change prepared by SetBuildArea, with the same queue handling as the upgrade.
    /// </summary>
    public void OnDungeonRoomChn()
    {
        GC.CreateNewPlayerRoom(dataDungeonChn.uID, dataDungeonChn);

        if (GC.current.listSuccRoom.Contains(GC.listDungeonSetData[0]))
            GC.current.listSuccRoom.Remove(GC.listDungeonSetData[0]);

        GC.listDungeonSetData.RemoveAt(0);
        RefreshDungeon();

        PlaySoundOneShot("DropScroll02");

        DungeonSettingNextWork(dataDungeonChn);

        // Relic eUnknowRelic5 adds its value to eMonsterHP on every room change.
        if (GC.CheckRelic(CC.RelicKey.eUnknowRelic5))
            GC.AddFloat(CC.ValueKey.eMonsterHP, GC.GetRelicValue01(CC.RelicKey.eUnknowRelic5));

        GC.AddLong(CC.ValueKey.eRoomChange);

        // Putting a function-type room in place fails the eNoBuildFunctionSurvival quest.
        if (BData.GetRoom(dataDungeonChn.eRoomID).eRoomType == CC.RoomType.eFunction)
            GC.SetQuestFail(CC.QuestType.eNoBuildFunctionSurvival);

        SettingActionMiniMap();
    }

    /// <summary>
    /// Applies the new room prepared by SetBuildArea for an empty area. There is no sound and no
    /// counter, unlike upgrade and change.
    /// </summary>
    public void OnDungeonRoomSet()
    {
        GC.CreateNewPlayerRoom(dataDungeonSet.uID, dataDungeonSet);

        if (GC.current.listSuccRoom.Contains(GC.listDungeonSetData[0]))
            GC.current.listSuccRoom.Remove(GC.listDungeonSetData[0]);

        GC.listDungeonSetData.RemoveAt(0);
        RefreshDungeon();

        DungeonSettingNextWork(dataDungeonSet);

        if (BData.GetRoom(dataDungeonSet.eRoomID).eRoomType == CC.RoomType.eFunction)
            GC.SetQuestFail(CC.QuestType.eNoBuildFunctionSurvival);

        SettingActionMiniMap();
    }

    /// <summary>
    /// 던전세팅을 얼마나 남겨놨는지 체크해서 남아있으면 리스트채우고 UI띄우고 없으면 그대로 넘김.
    /// </summary>
    public void DungeonSettingNextWork(CC.PlayerAreaData data)
    {
        // Compares the monsters already placed in the area with the room's nBatchMonster. With an
        // empty queue and a mismatch, it opens monster setup. With rooms still queued, it stays in
        // dungeon setup and records the mismatch in bDungeonSetToMonSet. Otherwise it moves to the
        // next scene after 1.5 s. Example: nBatchMonster 2, 0 placed and an empty queue leads to
        // eMonsterSet.
        int nCnt = GC.GetBatchMonsterByArea(data.uID).Count;
        if (GC.listDungeonSetData.Count == 0 && nCnt != BData.GetRoom(data.eRoomID).nBatchMonster)
        {
            SettingUI(CC.UIActionType.eMonsterSet);
            StartCoroutine(ViewBatchRoomMonster(true));
        }
        else if (GC.listDungeonSetData.Count > 0)
        {
            if (nCnt != BData.GetRoom(data.eRoomID).nBatchMonster)
                GC.bDungeonSetToMonSet = true;

            SettingUI(CC.UIActionType.eDungeonSet);
            StartCoroutine(ViewBatchRoomMonster(true));
        }
        else
        {
            StartCoroutine(ViewBatchRoomMonster(false));
            StartCoroutine(WaitAndAction(1.5f, "NextScene"));
        }
    }

    //몬스터 배치가 끝난 뒤 결과 확인.
    public void SaveMonsterBatch(bool bSave = false)
    {
        // When bSave is false, it checks whether any room still has a free slot while unplaced
        // monsters remain. If both hold, it asks for confirmation with "MonsterBatch" and stops.
        // When bSave is true, the check and the sound are skipped.
        List<Area> listArea = new List<Area>(dictArea.Values);

        if (!bSave)
        {
            bool bIsZero = true;
            for (int i = 0; i < listArea.Count; i++)
            {
                if (listArea[i].scRoom == null)
                    continue;

                // Unlike AutoMonsterBatch, this check counts rooms of every type, not only power
                // rooms.
                if (BData.GetRoom(listArea[i].scRoom.eRoom).nBatchMonster > listArea[i].scRoom.listMonster.Count)
                {
                    bIsZero = false;
                    break;
                }
            }

            if (!bIsZero && listUnLocationMonstersAddBattleStat.Count > 0)
            {
                SetYesOrNo("MonsterBatch", BData.GetStrings("UI0169"), false);
                return;
            }
        }

        for (int i = 0; i < listArea.Count; i++)
        {
            listArea[i].goBuildChk.SetActive(false);
        }

        if(!bSave)
            PlaySoundOneShot("Sword confirm");

        // The succeeded-monster list and the compose flag are reset before leaving the scene.
        GC.current.listSuccMonster.Clear();
        GC.current.bFinishMonsterCompose = false;
        NextScene(true);
    }

    //건설스킵 버튼 눌렀을때.
    public void SkipBuild()
    {
        // Only opens the yes/no dialog under the command "SkipBuild"; the skip itself happens in
        // RealSkipBuild.
        GetMsg().SetYesNo("SkipBuild", BData.GetStrings("UI0162"));
    }

    //건설스킵 예스시
    public void RealSkipBuild()
    {
        // Drops the front queued room without placing it, and also removes its entry from
        // listSuccRoom. The next queued room, if any, reopens dungeon setup; otherwise the scene
        // advances.
        itemRightCard.gameObject.SetActive(false);

        if (GC.listDungeonSetData.Count > 0)
        {
            CC.PlayerAreaData data2 = GC.listDungeonSetData[0];
            GC.listDungeonSetData.RemoveAt(0);
            if (GC.current.listSuccRoom.Count > 0 && GC.current.listSuccRoom.Contains(data2))
                GC.current.listSuccRoom.Remove(data2);
        }

        if (GC.listDungeonSetData.Count > 0)
            SettingUI(CC.UIActionType.eDungeonSet);
        else
            NextScene(true);
    }

    public void UIDataCancel()
    {
    }

    /// <summary>
    /// 적 추가시 프리팹을 새로 하나 만들고 리턴해줌.
    /// </summary>
    /// <returns></returns>
    public Unit GetMonsterPrefab()
    {
        // Reuses the first inactive pooled unit that is not in listDeadMonster, so dead monsters
        // stay reserved even while hidden.
        for (int i = 0; i < listMonsterPool.Count; i++)
        {
            if (!listMonsterPool[i].gameObject.activeSelf && !listDeadMonster.Contains(listMonsterPool[i]))
                return listMonsterPool[i];
        }

        // When nothing is free, listMonsterPool[0] is cloned under the same parent with reset
        // scale and position, and the clone is added to the pool. The pool must already hold at
        // least one entry.
        GameObject goTemp = Instantiate(listMonsterPool[0].gameObject);
        goTemp.transform.SetParent(listMonsterPool[0].transform.parent, false);
        goTemp.transform.localScale = Vector2.one;
        goTemp.transform.localPosition = Vector2.zero;
        Unit monster = goTemp.GetComponent<Monster>();
        listMonsterPool.Add(monster);
        return monster;
    }

    public bool CheckGoddess(CC.GoddessType type)
    {
        // Whether a goddess is held comes from listGoddess, while its values come from
        // dictGoddess. The value getters return 0 for a type missing from dictGoddess.
        return listGoddess.Contains(type);
    }

    public float GetGoddessValue01(CC.GoddessType type)
    {
        if (dictGoddess.ContainsKey(type))
            return dictGoddess[type].fValue01;
        else
            return 0f;
    }

    public int GetGoddessValue01ToInt(CC.GoddessType type)
    {
        // Mathf.RoundToInt rounds halves to the even integer, so 2.5 gives 2 and 3.5 gives 4.
        return Mathf.RoundToInt(GetGoddessValue01(type));
    }

    public float GetGoddessValue02(CC.GoddessType type)
    {
        if (dictGoddess.ContainsKey(type))
            return dictGoddess[type].fValue02;
        else
            return 0f;
    }

    public int GetGoddessValue02ToInt(CC.GoddessType type)
    {
        return Mathf.RoundToInt(GetGoddessValue02(type));
    }

    public void AddGoddessToHero(Unit unit)
    {
        // Each held goddess adds its buffs. eGoddessGiant and eGoddessTrap can both add eHP, and
        // eGoddessSpeed uses only its second value.
        if (CheckGoddess(CC.GoddessType.eGoddessGiant))
            unit.AddBuff(CC.BuffKey.eHP, GetGoddessValue01ToInt(CC.GoddessType.eGoddessGiant));

        if (CheckGoddess(CC.GoddessType.eGoddessRage))
        {
            unit.AddBuff(CC.BuffKey.eAttack, GetGoddessValue01ToInt(CC.GoddessType.eGoddessRage));
            unit.AddBuff(CC.BuffKey.eRage, GetGoddessValue02ToInt(CC.GoddessType.eGoddessRage));
        }

        if (CheckGoddess(CC.GoddessType.eGoddessBlock))
        {
            unit.AddBuff(CC.BuffKey.eDefence, GetGoddessValue01ToInt(CC.GoddessType.eGoddessBlock));
            unit.AddBuff(CC.BuffKey.eBlock, GetGoddessValue02ToInt(CC.GoddessType.eGoddessBlock));
        }

        if (CheckGoddess(CC.GoddessType.eGoddessSpeed))
            unit.AddBuff(CC.BuffKey.eHaste, GetGoddessValue02ToInt(CC.GoddessType.eGoddessSpeed));

        if (CheckGoddess(CC.GoddessType.eGoddessTrap))
        {
            unit.AddBuff(CC.BuffKey.eTrapevade, GetGoddessValue01ToInt(CC.GoddessType.eGoddessTrap));
            unit.AddBuff(CC.BuffKey.eHP, GetGoddessValue02ToInt(CC.GoddessType.eGoddessTrap));
        }

        if (CheckGoddess(CC.GoddessType.eGoddessEvade))
        {
            unit.AddBuff(CC.BuffKey.eEvade, GetGoddessValue01ToInt(CC.GoddessType.eGoddessEvade));
            unit.AddBuff(CC.BuffKey.eFocus, GetGoddessValue02ToInt(CC.GoddessType.eGoddessEvade));
        }

        if (CheckGoddess(CC.GoddessType.eGoddessImmune))
            unit.AddBuff(CC.BuffKey.eImmune, GetGoddessValue01ToInt(CC.GoddessType.eGoddessImmune));

        if (CheckGoddess(CC.GoddessType.eGoddessShield))
            unit.AddBuff(CC.BuffKey.eShield, GetGoddessValue01ToInt(CC.GoddessType.eGoddessShield));

        if (CheckGoddess(CC.GoddessType.eGoddessRegen))
            unit.AddBuff(CC.BuffKey.eRegen, GetGoddessValue01ToInt(CC.GoddessType.eGoddessRegen));

        if (CheckGoddess(CC.GoddessType.eGoddessAbsorb))
            unit.AddBuff(CC.BuffKey.eAbsorb, GetGoddessValue01ToInt(CC.GoddessType.eGoddessAbsorb));

        if (CheckGoddess(CC.GoddessType.eGoddessUndead))
            unit.AddBuff(CC.BuffKey.eUndead, GetGoddessValue01ToInt(CC.GoddessType.eGoddessUndead));

        // The attack bonus scales the unit's fFixAtk and rounds up. Example: 40 × 0.15 = 6.
        if (CheckGoddess(CC.GoddessType.eGoddessAttack))
            unit.AddBuff(CC.BuffKey.eAttack, Mathf.CeilToInt(unit.fFixAtk * GetGoddessValue01(CC.GoddessType.eGoddessAttack)));
    }

    //몬스터가 있는 방에 들어갈때.
    public void OnMWRoomEnter(Unit unit)
    {
        // Only heroes trigger these effects. bMWRoomEnter is set only while MWUnit is alive.
        if (!unit.isHero)
            return;

        if(!MWUnit.isDead)
            bMWRoomEnter = true;

        //보스한테 신의 재능 버프 설정
        if (obj.CheckGoddess(CC.GoddessType.eGoddessBomb))
            MWUnit.SetDamage(MWUnit.fCurrentHP * obj.GetGoddessValue01(CC.GoddessType.eGoddessBomb));

        // The cast truncates this relic value, while the other relic and rebirth values here use
        // ToInt getters.
        if (GC.CheckRelic(CC.RelicKey.eCharmMawangRoom))
            unit.AddBuff(CC.BuffKey.eCharm, (int)GC.GetRelicValue01(CC.RelicKey.eCharmMawangRoom));

        if (GC.CheckRelic(CC.RelicKey.eShieldMWRoom))
            MWUnit.AddBuff(CC.BuffKey.eShield, GC.GetRelicValue01ToInt(CC.RelicKey.eShieldMWRoom));

        if (GC.CheckMWRebirth(CC.MWRebirthKey.eLilithMWRoomCharm))
        {
            unit.AddBuff(CC.BuffKey.eCharm, GC.GetMWRebirthValueToInt(CC.MWRebirthKey.eLilithMWRoomCharm));
            unit.AddBuff(CC.BuffKey.eFocus, GC.GetMWRebirthValueToInt(CC.MWRebirthKey.eLilithMWRoomCharm));
        }

        if (GC.CheckMWRebirth(CC.MWRebirthKey.eElizabethMWRoomVamp))
            MWUnit.AddBuff(CC.BuffKey.eVamp, GC.GetMWRebirthValueToInt(CC.MWRebirthKey.eElizabethMWRoomVamp));

        if (GC.CheckMWRebirth(CC.MWRebirthKey.eRebeccaMWRoomFear))
            unit.AddBuff(CC.BuffKey.eFear, GC.GetMWRebirthValueToInt(CC.MWRebirthKey.eRebeccaMWRoomFear));

        if (GC.CheckMWRebirth(CC.MWRebirthKey.eEmmaMWRoomStun))
            unit.AddBuff(CC.BuffKey.eStun, GC.GetMWRebirthValueToInt(CC.MWRebirthKey.eEmmaMWRoomStun));

        if (GC.CheckMWRebirth(CC.MWRebirthKey.eTaniaMWRoomHaste))
            MWUnit.AddBuff(CC.BuffKey.eHaste, GC.GetMWRebirthValueToInt(CC.MWRebirthKey.eTaniaMWRoomHaste));

        if (GC.CheckMWRebirth(CC.MWRebirthKey.eFlorialMWRoomSeed))
            MWUnit.AddBuff(CC.BuffKey.eSeed, GC.GetMWRebirthValueToInt(CC.MWRebirthKey.eFlorialMWRoomSeed));

        if (GC.CheckMWRebirth(CC.MWRebirthKey.eMaryelleMWRoomEvade))
            MWUnit.AddBuff(CC.BuffKey.eEvade, GC.GetMWRebirthValueToInt(CC.MWRebirthKey.eMaryelleMWRoomEvade));

        // Relic eUnknowRelic16 deals its fixed value to every living hero in listAllHero, not just
        // the one entering, and does so on each hero's entry. listHeroes refers to the same list,
        // not a copy.
        if (GC.CheckRelic(CC.RelicKey.eUnknowRelic16))
        {
            float fOrigDmg = GC.GetRelicValue01(CC.RelicKey.eUnknowRelic16);
            List<Unit> listHeroes = listAllHero;
            for (int i = 0; i < listHeroes.Count; i++)
            {
                if (!listHeroes[i].isHero)
                    continue;

                if (listHeroes[i].isDead)
                    continue;

                listHeroes[i].SetDamage(fOrigDmg);
            } //모든 영웅 데미지.
        }
    }

    public void SettingLeftCard(CC.ItemType _eItemType, object _objItem)
    {
        // A null item hides the card. Otherwise _eItemType picks the cast, so an object of another
        // type throws InvalidCastException. Unlisted types leave the card shown without
        // initialising it.
        if (_objItem == null)
        {
            itemLeftCard.gameObject.SetActive(false);
            return;
        }

        itemLeftCard.gameObject.SetActive(true);

        switch (_eItemType)
        {
            case CC.ItemType.eRoom:
                itemLeftCard.InitRoomCard(CC.CardCmd.eRoomDetail, (CC.PlayerAreaData)_objItem, false);
                break;

            case CC.ItemType.eUnit:
                itemLeftCard.InitUnitCard(CC.CardCmd.eUnitDetail, (CC.PlayerMonsterData)_objItem, null, false);
                break;

            case CC.ItemType.eRelic:
                itemLeftCard.InitRelicCard(CC.CardCmd.eRelicDetail, (CC.RelicKey)_objItem);
                break;

            case CC.ItemType.ePlayerMonster:
                CC.PlayerMonsterData data = (CC.PlayerMonsterData)_objItem;
                long uID = data.uID;
                // A uID of 0 means GC.current.dataMW; any other uID is looked up among the
                // player's monsters.
                CC.PlayerMonsterData playerData = (uID == 0) ? GC.current.dataMW : GC.GetPlayerMonster(uID);
                itemLeftCard.InitUnitCard(CC.CardCmd.ePlayerMonsterDetail, playerData, null, false);
                break;
        }
    }
    /// <summary>
    /// Mirrors SettingLeftCard for the right card.
    /// </summary>
    public void SettingRightCard(CC.ItemType _eItemType, object _objItem)
    {
        if (_objItem == null)
        {
            itemRightCard.gameObject.SetActive(false);
            return;
        }

        itemRightCard.gameObject.SetActive(true);

        switch (_eItemType)
        {
            case CC.ItemType.eRoom:
                itemRightCard.InitRoomCard(CC.CardCmd.eRoomDetail, (CC.PlayerAreaData)_objItem, false);
                break;

            case CC.ItemType.eUnit:
                itemRightCard.InitUnitCard(CC.CardCmd.eUnitDetail, (CC.PlayerMonsterData)_objItem, null, false);
                break;

            case CC.ItemType.eRelic:
                itemRightCard.InitRelicCard(CC.CardCmd.eRelicDetail, (CC.RelicKey)_objItem);
                break;

            case CC.ItemType.ePlayerMonster:
                CC.PlayerMonsterData data = (CC.PlayerMonsterData)_objItem;
                long uID = data.uID;
                CC.PlayerMonsterData playerData = (uID == 0) ? GC.current.dataMW : GC.GetPlayerMonster(uID);
                itemRightCard.InitUnitCard(CC.CardCmd.ePlayerMonsterDetail, playerData, null, false);
                break;
        }
    }

    /// <summary>
    /// Hides the existing list items, then stops any loader still running, so two loaders never
    /// fill the list at once.
    /// </summary>
    public void RefreshRoomSpecialModiList()
    {
        for (int i = 0; i < listSpecialModiList.Count; i++)
            listSpecialModiList[i].gameObject.SetActive(false);

        if (crLoadingRoomSpeList != null)
            StopCoroutine(crLoadingRoomSpeList);

        crLoadingRoomSpeList = StartCoroutine(LoadingRoomSpecialModiList());
    }

    /// <summary>
    /// Fills one item per frame through nextSpecialModiListItem and shows the loading object until
    /// the last item is done. Owned counts by room key are read once, before the loop.
    /// </summary>
    IEnumerator LoadingRoomSpecialModiList()
    {
        goRoomSpecialLoading.SetActive(true);

        Dictionary<CC.RoomKey, int> dicHaveRoom = GC.GetCountByRoomKey();

        List<CC.RoomData> list = BData.listSpeialModiRoom;
        for (int i = 0; i < list.Count; i++)
        {
            nextSpecialModiListItem.InitItem(list[i], dicHaveRoom, rtTopBoard);
            yield return null;
        }

        goRoomSpecialLoading.SetActive(false);
    }

    /// <summary>
    /// Same restart pattern as the room list, for the monster list.
    /// </summary>
    public void RefreshMonsterSpecialModiList()
    {
        for (int i = 0; i < listSpecialMonsterModiList.Count; i++)
            listSpecialMonsterModiList[i].gameObject.SetActive(false);

        if (crLoadingMonsterSpeList != null)
            StopCoroutine(crLoadingMonsterSpeList);

        crLoadingMonsterSpeList = StartCoroutine(LoadingMonsterSpecialModiList());
    }

    IEnumerator LoadingMonsterSpecialModiList()
    {
        goMonsterSpecialLoading.SetActive(true);

        Dictionary<short, int> dictHaveUnit = GC.GetPlayerMonsterCountBySID();

        List<CC.UnitData> list = BData.listSpecialModiMonster;
        for (int i = 0; i < list.Count; i++)
        {
            nextSpecialMonsterModiListItem.InitItem(list[i], dictHaveUnit, rtTopBoard);
            yield return null;
        }

        goMonsterSpecialLoading.SetActive(false);
    }

    /// <summary>
    /// Uses up one owned id for the key and removes the key once its list empties. It returns true
    /// whenever the key was present, even if its list was already empty. Example: [5,9] leaves [9]
    /// and returns true; the next call removes the key and returns true; a third call returns
    /// false. The caller's dictionary and list are changed in place.
    /// </summary>
    public bool CheckSpecialModiAble(CC.RoomKey eKey, Dictionary<CC.RoomKey, List<long>> dicHaveRoom)
    {
        if (dicHaveRoom.ContainsKey(eKey))
        {
            List<long> list = dicHaveRoom[eKey];
            if (list.Count > 0)
            {
                list.RemoveAt(0);
                dicHaveRoom[eKey] = list;
            }

            if (list.Count == 0)
                dicHaveRoom.Remove(eKey);

            return true;
        }
        else
            return false;
    }

    /// <summary>
    /// Same consume-one rule as the RoomKey overload, keyed by sID.
    /// </summary>
    public bool CheckSpecialModiAble(short sID, Dictionary<short, List<long>> dictHaveUnit)
    {
        if (dictHaveUnit.ContainsKey(sID))
        {
            List<long> list = dictHaveUnit[sID];
            if (list.Count > 0)
            {
                list.RemoveAt(0);
                dictHaveUnit[sID] = list;
            }

            if (list.Count == 0)
                dictHaveUnit.Remove(sID);

            return true;
        }
        else
            return false;
    }

    //모든 UI 끈다.
    public void AllUIViewOff()
    {
        // The dictionary is built once, on the first call. Only its keys are used: each call
        // deactivates every listed UI root.
        if (dictUIActive == null)
        {
            dictUIActive = new Dictionary<GameObject, bool>();
            dictUIActive.Add(goUIBattle, false);
            dictUIActive.Add(actionTreeCanvas.gameObject, false);
            dictUIActive.Add(goUICardSelect, false);
            dictUIActive.Add(goUIPlayerCardList, false);
            dictUIActive.Add(goUIDealerStore, false);
            dictUIActive.Add(goUIActionEvent, false);
            dictUIActive.Add(goUIMonsterSet, false);
            dictUIActive.Add(goUIDungeonSet, false);
            dictUIActive.Add(itemLeftCard.gameObject, false);
            dictUIActive.Add(itemRightCard.gameObject, false);
            dictUIActive.Add(goUIBattleResult, false);
            dictUIActive.Add(goUIQuest, false);
            dictUIActive.Add(goMenuTitle, false);
            dictUIActive.Add(goTopDesc, false);
            dictUIActive.Add(goMiddleDesc, false);
            dictUIActive.Add(goUITopbarMonView, false);
            dictUIActive.Add(goUIMWCompose, false);
            dictUIActive.Add(goUIMonsterList, false);
            dictUIActive.Add(goUIRoomSpecialModiList, false);
            dictUIActive.Add(goUIRoomSpecialModi, false);
            dictUIActive.Add(goUIMonsterComposeList, false);
            dictUIActive.Add(goUIMonsterSpecialModiList, false);
            dictUIActive.Add(goUIMonsterSpecialModi, false);
            dictUIActive.Add(goTutorial, false);
            dictUIActive.Add(goTutorialButton, false);
            dictUIActive.Add(goUIChoiceMonCompose, false);
            dictUIActive.Add(goUIUnitSkillChange, false);
            dictUIActive.Add(goUIRoomExchange, false);
            dictUIActive.Add(goUIHeroUpgrade, false);
            dictUIActive.Add(goUIRoomUpgrade, false);
            dictUIActive.Add(goUIMonsterSale, false);
            dictUIActive.Add(goUIFreeSelectItem, false);
            dictUIActive.Add(goFreeSelectDetail, false);
            dictUIActive.Add(goUIMiniMap, false);
            dictUIActive.Add(goUITorture, false);
            dictUIActive.Add(goUIDarkDealer, false);
            dictUIActive.Add(goUIDarkDealerMain, false);
        }

        List<GameObject> list = new List<GameObject>(dictUIActive.Keys);
        for (int i = 0; i < list.Count; i++)
            list[i].SetActive(false);

        // Also resets the action tree's position and hides the selected action card, neither of
        // which is in the dictionary.
        actionTreeCanvas.actionTreertTransform.localPosition = Vector3.zero;
        selectActionCard.gameObject.SetActive(false);
    }

    /// <summary>
    /// After the wait, an optional room is appended to the end of the queue before the UI is set,
    /// so it is handled after rooms already queued.
    /// </summary>
    public IEnumerator WaitAndSettingUI(float fWait, CC.UIActionType eType, CC.PlayerAreaData _dataRoom = null, bool bSound = true)
    {
        yield return new WaitForSeconds(fWait);

        if (_dataRoom != null)
            GC.listDungeonSetData.Add(_dataRoom);

        SettingUI(eType, bSound);
    }

    /// <summary>
    /// Starts WaitAndAction as a coroutine on this component.
    /// </summary>
    public void WaitAndActionEnter(float fWait, string strCmd, CC.PlayerAreaData dataArea = null, bool bShutPlay =true)
    {
        StartCoroutine(WaitAndAction(fWait, strCmd, dataArea, bShutPlay));
    }


    /// <summary>
    /// Commands are plain strings. An unknown command does nothing after the wait, and "RemoveRoom"
    /// with no room data is ignored.
    /// </summary>
    public IEnumerator WaitAndAction(float fWait, string strCmd, CC.PlayerAreaData dataArea = null, bool bShutPlay = true)
    {
        yield return new WaitForSeconds(fWait);

        switch (strCmd)
        {
            case "NextScene":
                NextScene(bShutPlay);
                break;

            case "RemoveRoom":
                if (dataArea != null)
                    ShowDisappearRoom(dataArea);
                break;
        }
    }
}
