/*
 * Drives several defence-page panels that share this partial class's state: room and monster
 * succession at setup, dungeon-visit buff totals, the auto-attack toggle, two-room exchange, hero
 * and monster upgrade buffs, the demon lord's buff list, area damage, room upgrade, monster sale
 * and the free-pick list. Most flows follow the same order: a select call fills a temporary pick
 * and shows cards, a save or start call commits it through GC, and a refresh call redraws the area
 * marks, list items and buttons from the stored picks. The sort handlers step a sort key through a
 * fixed cycle and then rebuild their list.
 */
using UnityEngine;
using System.Collections.Generic;
using CC;
using System;
using UnityEngine.UI;
using System.Linq;

public partial class pageDefence : UIMgr
{
    /// <summary>
    /// Routes inherited rooms to the dungeon-set screen and, when there are none, inherited
    /// monsters to the monster-set screen. When both exist, rooms go first and bDungeonSetToMonSet
    /// is raised.
    /// </summary>
    public void Succession()
    {
        if (GC.current.listSuccRoom.Count > 0)
        {
            // The rooms are gathered in a new list, so the AddRange below puts them into
            // listDungeonSetData without touching the list GC.current.listSuccRoom itself.
            List<PlayerAreaData> currentSuccList = new List<PlayerAreaData>();
            currentSuccList.AddRange(GC.current.listSuccRoom);
            if(GC.GetRebirthStoreFactor(ValueKey.eSuccessionRoomExp) > 0)
            {
                // The factor is truncated, not rounded. For example, 2.7 gives 2 exp to each
                // inherited room, and AutoLevelUpRoom is run on each room after its exp is added.
                int expValue = (int)GC.GetRebirthStoreFactor(ValueKey.eSuccessionRoomExp);
                for(int i=0; i < currentSuccList.Count; ++i)
                {
                    var removedExpRoomData = currentSuccList[i];
                    removedExpRoomData.nNewExp += expValue;

                    GC.AutoLevelUpRoom(removedExpRoomData);
                }
            }
            GC.listDungeonSetData.AddRange(currentSuccList);
            SettingUI(UIActionType.eDungeonSet, true);
            if (GC.current.listSuccMonster.Count > 0)
            {
                // Raised only when monster succession is also pending. StartExchangeRoom raises
                // the same flag.
                GC.bDungeonSetToMonSet = true;
            }
        }
        else if (GC.current.listSuccMonster.Count > 0)
        {
            SettingUI(UIActionType.eMonsterSet, true);
        }
    }

    /// <summary>
    /// Rebuilds the dungeon-visit buff totals from scratch. The dictionary is cleared first, so
    /// removed or dead monsters stop counting. Only living monsters that have skills of type
    /// eDungeonVisit add to the totals.
    /// </summary>
    public void RefreshDungeonVisitBuff()
    {
        dictDungeonVisitBuff.Clear();
        // This is the same list object as listAllMonster, not a copy, so the loop sees the current
        // roster.
        List<Unit> listUnits = listAllMonster;
        for (int i = 0; i < listUnits.Count; ++i)
        {
            if (listUnits[i].isDead)
                continue;
            for (int j = 0; j < listUnits[i].listSkill.Count; ++j)
            {
                SkillData skillData = BData.GetSkill(listUnits[i].listSkill[j]);
                if (skillData.eType != SkillType.eDungeonVisit)
                    continue;

                // arrBuffValue is read with the same index as arrBuffKey, so it must be at least
                // as long. Example: two living monsters, each with a visit skill giving some key
                // 3, leave that key at 6.
                for (int k = 0; k < skillData.arrBuffKey.Length; ++k)
                {
                    AddDungeonVisitBuff(skillData.arrBuffKey[k], skillData.arrBuffValue[k]);
                }
                //일단은 화룡만
                if (skillData.eID == SkillKey.eRedWyvern)
                {
                    // This adds to any burn from the skill's own buff arrays. The amount is the
                    // monster's level, so a level 5 unit adds 5.
                    AddDungeonVisitBuff(BuffKey.eBurn, listUnits[i].nLevel);
                }
            }
        }
    }
    /// <summary>
    /// Sums into one total per buff key. A key that is not yet present starts at 0, so the first
    /// call stores nValue, and a negative nValue lowers the total.
    /// </summary>
    public void AddDungeonVisitBuff(BuffKey eID, int nValue)
    {
        if (!dictDungeonVisitBuff.ContainsKey(eID))
        {
            dictDungeonVisitBuff.Add(eID, 0);
        }
        dictDungeonVisitBuff[eID] += nValue;
    }

    /// <summary>
    /// Redraws the auto-attack toggle from the saved option. When the rebirth-store item eAutoPower
    /// is not bought, the element is hidden and the method returns before bMWAutoAtk is synced.
    /// </summary>
    void toggleAutoAtkStateChange()
    {
        bool isSkillPoweAvaliable = GC.CheckBuyRebirthStoreItem(ValueKey.eAutoPower);

        goAutoAtkElt.SetActive(isSkillPoweAvaliable);
        if (!isSkillPoweAvaliable)
            return;

        bMWAutoAtk = GC.option.isAutoMWAtk;

        if (!GC.option.isAutoMWAtk)
        {
            // Off state: black track, knob at x = -40, and auto power cleared with eNone.
            imgToggleAutoAtk.color = new Color(0, 0, 0);
            trToggleAutoAtk.localPosition = new Vector3(-40, 0, 0);
            RefreshPowerAuto(PowerKey.eNone);
        }
        else
        {
            // On state: purple track and knob at x = 0. Auto power resumes with GC.eLastPower, or
            // with obj.eSelectedPower when no last power is recorded.
            imgToggleAutoAtk.color = new Color(87f / 255f, 57f / 255f, 164f / 255f);
            trToggleAutoAtk.localPosition = new Vector3(0, 0, 0);
            RefreshPowerAuto(GC.eLastPower != PowerKey.eNone ? GC.eLastPower : obj.eSelectedPower);

        }
    }
    public void toggledAutoAtk()
    {
        // Flips the saved option before the redraw, so toggleAutoAtkStateChange reads the new
        // value.
        GC.option.isAutoMWAtk = GC.option.isAutoMWAtk ? false : true;
        toggleAutoAtkStateChange();
    }

    /// <summary>
    /// Redraws the exchange panel from dictSelectRoomExchange, which holds at most two picked rooms
    /// keyed by area uID.
    /// </summary>
    public void RefreshRoomExchange()
    {
        goSaveExchangeRoom.SetActive(false);
        for (int i = 0; i < listSelectedRoomExchangeItem.Count; ++i)
        {
            listSelectedRoomExchangeItem[i].gameObject.SetActive(false);
        }
        List<PlayerAreaData> listSelectRoom = new List<PlayerAreaData>(dictSelectRoomExchange.Values);
        // Exactly two slots are activated each time, and only slots with a matching pick get
        // InitItem. With one pick, the second slot is activated with no room data set here.
        for (int i=0; i < 2; ++i)
        {
            ScrollItemPlayerRoom item = nextSelectRoomExchange;
            item.ItemActive();
            if (i < listSelectRoom.Count)
            {
                item.InitItem(listSelectRoom[i]);
            }
        }

        List<Area> listArea = new List<Area>(dictArea.Values);
        for (int i = 0; i < listArea.Count; ++i)
        {
            // Areas with no room script, a default room key or a shrine get no check mark update,
            // because they cannot take part in an exchange.
            if (listArea[i].scRoom == null)
                continue;

            if (listArea[i].scRoom.eRoom == default(RoomKey))
                continue;

            if (BData.GetRoom(listArea[i].scRoom.eRoom).eRoomType == RoomType.eShrine)
                continue;

            if (dictSelectRoomExchange.ContainsKey(listArea[i].uAreaUID))
            {
                // Picked areas are shown green.
                listArea[i].goBuildChk.SetActive(true);
                listArea[i].srBuildChk.color = new Color(0f, 77f / 255f, 35f / 255f);
            }
            else
            {
                // Unpicked areas are red and stay visible as candidates only while fewer than two
                // rooms are picked. Once two are picked, their marks are hidden.
                listArea[i].srBuildChk.color = new Color(114f / 255f, 0f, 0f);
                if (dictSelectRoomExchange.Count < 2)
                    listArea[i].goBuildChk.SetActive(true);
                else
                    listArea[i].goBuildChk.SetActive(false);
            }


        }

        // The exchange button appears only when both slots are filled.
        goExchangeRoom.SetActive(dictSelectRoomExchange.Count >= 2 ? true : false);
    }
    /// <summary>
    /// First step of a pick. When two rooms are already chosen it shows a message and returns, even
    /// if uID is one of them. Otherwise it keeps the area's data as the pending pick and shows the
    /// save button; SaveExchangeRoom commits it.
    /// </summary>
    public void SelectExchangeRoom(long uID)
    {
        if (dictSelectRoomExchange.Count >= 2)
        {
            SetMsg(BData.GetStrings("UI0303"));
            return;
        }
        dataTempSelectExchnRoom = GC.GetPlayerAreaData(uID);
        SettingLeftCard(ItemType.eRoom, dataTempSelectExchnRoom);
        goSaveExchangeRoom.SetActive(true);
    }
    public void SaveExchangeRoom()
    {
        goSaveExchangeRoom.SetActive(false);
        // A room saved again keeps its one place in the pick. SelectExchangeRoom must have set
        // dataTempSelectExchnRoom first. A copy is stored, so later edits to the player's room
        // data do not change the pending swap.
        dictSelectRoomExchange[dataTempSelectExchnRoom.uID] = dataTempSelectExchnRoom.copy;
        // The pending pick is cleared, so a second save without a new SelectExchangeRoom call
        // would read null.
        dataTempSelectExchnRoom = null;
        itemLeftCard.gameObject.SetActive(false);
        RefreshRoomExchange();
    }
    /// <summary>
    /// Dropping a pick that is not in the dictionary changes nothing, but the panel is still
    /// redrawn.
    /// </summary>
    public void RemoveExchangeRoom(ScrollItemPlayerRoom item)
    {
        if (dictSelectRoomExchange.ContainsKey(item.data.uID))
        {
            dictSelectRoomExchange.Remove(item.data.uID);
        }
        RefreshRoomExchange();
    }
    /// <summary>
    /// Commits the exchange of the picked rooms. GC.ExchangeRoom gets its own list, so whatever it
    /// does to that list cannot change listSelectRoom, which is used afterwards.
    /// </summary>
    public void StartExchangeRoom()
    {
        goExchangeRoom.SetActive(false);
        List<PlayerAreaData> listSelectRoom = new List<PlayerAreaData>(dictSelectRoomExchange.Values);
        List<PlayerAreaData> copyListSelectRoom = new List<PlayerAreaData>();
        copyListSelectRoom.AddRange(listSelectRoom);
        GC.ExchangeRoom(copyListSelectRoom);
        for (int i = 0; i < listSelectRoom.Count; ++i)
        {
            // Each exchanged area's uID is queued in listBatchParticleArea, which
            // ViewBatchRoomMonster reads.
            listBatchParticleArea.Add(listSelectRoom[i].uID);
        }
        RefreshDungeon();
        GC.bDungeonSetToMonSet = true;
        StartCoroutine(ViewBatchRoomMonster(false));
        // The dungeon is redrawn and the batch view started at once, then "NextScene" runs after
        // 1.5 seconds. dictSelectRoomExchange is not cleared here.
        StartCoroutine(WaitAndAction(1.5f, "NextScene"));
    }
    /// <summary>
    /// Applies the player's stored upgrades to a unit card. Heroes read five command groups and
    /// monsters two; a unit that is neither gets nothing. Each group lists upgrade keys whose data
    /// gives a buff key and an fValue.
    /// </summary>
    public void SetHeroUpgradeCard(Unit unit)
    {
        List<HeroUpgradeKey> listHeroUpgradeKey;
        if (unit.isHero)
        {
            // Immunity upgrades add only the buff key as an immunity, with no amount.
            if (dictPlayerHeroUpgrade.ContainsKey(HeroUpgradeCmd.eUpgHeroImmune))
            {
                listHeroUpgradeKey = dictPlayerHeroUpgrade[HeroUpgradeCmd.eUpgHeroImmune];
                for (int i = 0; i < listHeroUpgradeKey.Count; ++i)
                {
                    unit.AddImmune(BData.GetHeroUpgradeData(listHeroUpgradeKey[i]).eBuffkey);
                }
            }
            if (dictPlayerHeroUpgrade.ContainsKey(HeroUpgradeCmd.eUpgHeroGiveBuff))
            {
                listHeroUpgradeKey = dictPlayerHeroUpgrade[HeroUpgradeCmd.eUpgHeroGiveBuff];
                for (int i = 0; i < listHeroUpgradeKey.Count; ++i)
                {
                    // Flat amounts truncate fValue, so 2.9 adds 2.
                    unit.AddBuff(BData.GetHeroUpgradeData(listHeroUpgradeKey[i]).eBuffkey, (int)BData.GetHeroUpgradeData(listHeroUpgradeKey[i]).fValue);
                }
            }
            if (dictPlayerHeroUpgrade.ContainsKey(HeroUpgradeCmd.eUpgHeroBuffByHP))
            {
                listHeroUpgradeKey = dictPlayerHeroUpgrade[HeroUpgradeCmd.eUpgHeroBuffByHP];
                for (int i = 0; i < listHeroUpgradeKey.Count; ++i)
                {
                    // The amount scales with the unit's fixed max HP and is rounded. Example:
                    // fFixMaxHP 500 and fValue 0.1 give 50.
                    unit.AddBuff(BData.GetHeroUpgradeData(listHeroUpgradeKey[i]).eBuffkey, Mathf.RoundToInt(unit.fFixMaxHP * BData.GetHeroUpgradeData(listHeroUpgradeKey[i]).fValue));
                }
            }
            if (dictPlayerHeroUpgrade.ContainsKey(HeroUpgradeCmd.eUpgHeroBuffByDay))
            {
                listHeroUpgradeKey = dictPlayerHeroUpgrade[HeroUpgradeCmd.eUpgHeroBuffByDay];
                for (int i = 0; i < listHeroUpgradeKey.Count; ++i)
                {
                    // The amount scales with GC.nRefDay. Example: day 7 and fValue 0.3 give 2.1,
                    // which rounds to 2.
                    unit.AddBuff(BData.GetHeroUpgradeData(listHeroUpgradeKey[i]).eBuffkey, Mathf.RoundToInt(GC.nRefDay * BData.GetHeroUpgradeData(listHeroUpgradeKey[i]).fValue));
                }
            }
            if (dictPlayerHeroUpgrade.ContainsKey(HeroUpgradeCmd.eUpgHeroStatus))
            {
                listHeroUpgradeKey = dictPlayerHeroUpgrade[HeroUpgradeCmd.eUpgHeroStatus];
                for (int i = 0; i < listHeroUpgradeKey.Count; ++i)
                {
                    unit.AddBuff(BData.GetHeroUpgradeData(listHeroUpgradeKey[i]).eBuffkey, (int)BData.GetHeroUpgradeData(listHeroUpgradeKey[i]).fValue);
                }
            }
        }
        else if (unit.isMonster)
        {
            if (dictPlayerHeroUpgrade.ContainsKey(HeroUpgradeCmd.eUpgMonGiveBuff))
            {
                listHeroUpgradeKey = dictPlayerHeroUpgrade[HeroUpgradeCmd.eUpgMonGiveBuff];
                for (int i = 0; i < listHeroUpgradeKey.Count; ++i)
                {
                    unit.AddBuff(BData.GetHeroUpgradeData(listHeroUpgradeKey[i]).eBuffkey, (int)BData.GetHeroUpgradeData(listHeroUpgradeKey[i]).fValue);
                }
            }
            if (dictPlayerHeroUpgrade.ContainsKey(HeroUpgradeCmd.eUpgMonBuffByHP))
            {
                listHeroUpgradeKey = dictPlayerHeroUpgrade[HeroUpgradeCmd.eUpgMonBuffByHP];
                for (int i = 0; i < listHeroUpgradeKey.Count; ++i)
                {
                    // Same max-HP scaling as the hero group, using the monster's own fFixMaxHP.
                    unit.AddBuff(BData.GetHeroUpgradeData(listHeroUpgradeKey[i]).eBuffkey, Mathf.RoundToInt(unit.fFixMaxHP * BData.GetHeroUpgradeData(listHeroUpgradeKey[i]).fValue));
                }
            }
        }

    }
    /// <summary>
    /// Syncs the demon lord's buff list with MWUnit.dictUnitBuff. It does nothing when MWUnit is
    /// null.
    /// </summary>
    public void RefreshMWBuff()
    {
        if (MWUnit == null) return;

        List<BuffKey> listKeys = new List<BuffKey>(MWUnit.dictUnitBuff.Keys);
        List<ScrollItemPlayerBuff> values = new List<ScrollItemPlayerBuff>(dictMWBuffItem.Values);
        for (int i = 0; i < values.Count; ++i)
        {
            // Every item is hidden first. An item whose buff has ended is never refreshed below,
            // so it stays hidden, and its dictionary entry is kept for reuse.
            values[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < listKeys.Count; ++i)
        {
            if (dictMWBuffItem.ContainsKey(listKeys[i]))
            {
                // Existing items are refreshed with the current amount and a flag telling whether
                // this buff is the one selected in itemSelectBuff.
                dictMWBuffItem[listKeys[i]].Refresh(listKeys[i], MWUnit.dictUnitBuff[listKeys[i]], itemSelectBuff != null && itemSelectBuff.eKey == listKeys[i]);
            }
            else
            {
                // A buff with no item yet takes a fresh one from itemMWBuff and is registered
                // under its key, so later refreshes reuse it.
                ScrollItemPlayerBuff item = itemMWBuff;
                item.InitItem(listKeys[i], MWUnit.dictUnitBuff[listKeys[i]]);
                dictMWBuffItem.Add(listKeys[i], item);
            }
        }

    }
    /// <summary>
    /// Shows the pick mark and the tooltip for the clicked buff and remembers it. The next
    /// RefreshMWBuff passes the selected state to each item by comparing keys with itemSelectBuff.
    /// </summary>
    public void SelectMWBuff(ScrollItemPlayerBuff item)
    {
        item.imgPick.gameObject.SetActive(true);
        itemBuffDesc.InitTooltipItem(BData.GetBuff(item.eKey).strName, BData.GetBuff(item.eKey).strDesc);
        itemSelectBuff = item;
    }
    /// <summary>
    /// Shows floating buff text at the unit's position. Nothing is shown when the buff-text option
    /// is off or the buff is eHardSkin.
    /// </summary>
    public void ShowBuffText(BuffKey eKey, int nCnt, int nTotal, Unit unit)
    {
        if (!GC.option.bShowBuffText)
            return;

        if (eKey == BuffKey.eHardSkin)
            return;

        // Only the sign of nCnt is passed: above zero gives true, and zero or below gives false.
        nextBuffText.SetBuffText(eKey, nCnt > 0 ? true : false, nTotal, unit.transform.position);
    }
    /// <summary>
    /// Damages every living unit of one side in an area. Null and dead entries are skipped. Each
    /// unit's own CalcTakeDamage turns the raw fDmg into the amount dealt.
    /// </summary>
    public void DealDamageToArea(bool isHero, long uAreaID, float fDmg, bool bBookDeadManCity = false)
    {
        List<Unit> listUnit = GetUnitInArea(uAreaID, isHero);
        for (int i = 0; i < listUnit.Count; ++i)
        {
            if (listUnit[i] == null)
                continue;

            if (listUnit[i].isDead)
                continue;

            listUnit[i].SetDamage(listUnit[i].CalcTakeDamage(fDmg, SkillKey.eNone), false);
            // The eDeadManCity book buff goes only to heroes, and only when the caller sets the
            // flag.
            if (listUnit[i].isHero && bBookDeadManCity)
                listUnit[i].AddBuff(BookKey.eDeadManCity);
        }
    }

    /// <summary>
    /// Previews the room upgrade for the clicked area. The left card shows the current room, the
    /// right card shows the upgraded result, and the confirm button arms StartRoomUpgrade.
    /// </summary>
    public void SelectRoomUpgrade(long uID)
    {
        var targetRoomData = GC.GetPlayerAreaData(uID);

        //선택된 걸 확인하기 위해 우선 모든 셀을 초기화 한 다음
        //전체 체크해준으면 된다.. 곱하거나 더하지 말고 항상 색을 통일하자, 색이 틀리면 항상 확인이 힘들수 있음
        List<Area> listArea = new List<Area>(dictArea.Values);
        for (int i = 0; i < listArea.Count; ++i)
        {
            // Every mark is reset to the same red, so only the area chosen below turns green.
            listArea[i].srBuildChk.color = new Color(114f / 255f, 0f, 0f);
        }
        // Empty areas, the demon lord's room (value 0), shrines and rooms already upgraded cannot
        // be upgraded. The cards are cleared and the confirm button hidden, but the area is still
        // selected.
        if (targetRoomData.eRoomID == RoomKey.eNone || targetRoomData.eRoomID == default(RoomKey) || BData.GetRoom(targetRoomData.eRoomID).eRoomType == RoomType.eShrine
            || targetRoomData.bRoomUpgrade)
        {
            SettingLeftCard(ItemType.eRoom, null);
            SettingRightCard(ItemType.eRoom, null);
            SetSelectItem(ItemType.eUID, targetRoomData.uID);
            goRoomUpgradeConfirm.SetActive(false);
            return;
        }
        if (dictArea.ContainsKey(uID))
        {
            // The green mark is set only when the area exists in dictArea.
            dictArea[uID].srBuildChk.color = new Color(0f, 77f / 255f, 35f / 255f);
        }
        obj.SetSelectItem(ItemType.eUID, targetRoomData.uID, false);
        SettingLeftCard(ItemType.eRoom, targetRoomData);
        // The preview is a copy with bRoomUpgrade set, so the player's stored room data stays
        // unchanged until StartRoomUpgrade.
        PlayerAreaData roomUpgradeData = targetRoomData.copy;
        roomUpgradeData.bRoomUpgrade = true;
        SettingRightCard(ItemType.eRoom, roomUpgradeData);
        goRoomUpgradeConfirm.SetActive(true);

    }
    /// <summary>
    /// Commits the upgrade previewed by SelectRoomUpgrade. Both cards are cleared first. A missing
    /// selection only hides the confirm button.
    /// </summary>
    public void StartRoomUpgrade()
    {
        SettingLeftCard(ItemType.eRoom, null);
        SettingRightCard(ItemType.eRoom, null);
        if(objSeleItem == null)
        {
            goRoomUpgradeConfirm.SetActive(false);
            return;
        }
        // objSeleItem must hold a boxed long; unboxing any other type throws InvalidCastException.
        // The area data is fetched again after the upgrade, so ShowUpgradeRoom gets the current
        // state.
        GC.UpgradePlayerAreaRoom(GC.GetPlayerAreaData((long)objSeleItem));
        ShowUpgradeRoom(GC.GetPlayerAreaData((long)objSeleItem));
        WaitAndSettingUIUnder(0f, 0.25f, 2f, 1, true);
    }

    /// <summary>
    /// Rebuilds the sale list. Picks are cleared first, so the price button is reset as well, and
    /// the items are redrawn under the current eMonsterSaleSort.
    /// </summary>
    public void InitMonsterSale()
    {
        listSaleMonsterUID.Clear();
        RefreshSaleMosnterPrice();
        for (int i = 0; i < listMonsterSaleItem.Count; ++i)
        {
            listMonsterSaleItem[i].gameObject.SetActive(false);
        }
        List<PlayerMonsterData> listPlayerMonster = GC.GetPlayerMonsterList(true);
        // The comparer sorts in ascending order and Reverse then makes the order descending.
        // Example, HP sort: 300 HP before 200 HP. Stats come from GetBaseStat with each monster's
        // own bUpgrade, and eGet shows the highest uID first.
        listPlayerMonster.Sort(delegate (PlayerMonsterData x, PlayerMonsterData y)
        {
            BattleStat xStat = GC.GetBaseStat(x, x.bUpgrade);
            BattleStat yStat = GC.GetBaseStat(y, y.bUpgrade);

            if (eMonsterSaleSort == SortType.eHP)
            {
                return xStat.fCalcHP.CompareTo(yStat.fCalcHP);
            }
            else if (eMonsterSaleSort == SortType.eDef)
            {
                return xStat.fCalcDef.CompareTo(yStat.fCalcDef);
            }
            else if (eMonsterSaleSort == SortType.eAtk)
            {
                return xStat.fCalcAtk.CompareTo(yStat.fCalcAtk);
            }
            else if (eMonsterSaleSort == SortType.eGrade)
            {
                return x.byGrade.CompareTo(y.byGrade);
            }
            else if (eMonsterSaleSort == SortType.eGet)
            {
                return x.uID.CompareTo(y.uID);
            }
            else if (eMonsterSaleSort == SortType.eLv)
            {
                return ((int)x.nLevel).CompareTo((int)y.nLevel);
            }

            return 1;
        });
        listPlayerMonster.Reverse();
        SettingSortText(textMonsterSaleSort, eMonsterSaleSort);
        for (int i = 0; i < listPlayerMonster.Count; ++i)
        {
            nextMonsterSaleItem.InitMonsterSale(listPlayerMonster[i]);
        }
    }
    /// <summary>
    /// Sums the sale price of every picked monster. A total of 0 shows the text for UI0329.
    /// Otherwise the total is shown with the culture's group separators and a G, for example
    /// 12,500G.
    /// </summary>
    public void RefreshSaleMosnterPrice()
    {
        int nPrice = 0;
        for (int i = 0; i < listSaleMonsterUID.Count; ++i)
        {
            nPrice += GC.GetMonsterSalePrice(GC.GetPlayerMonster(listSaleMonsterUID[i]));
        }

        if (nPrice == 0)
        {
            textMonsterSaleBtn.text = BData.GetStrings("UI0329");
        }
        else
        {
            textMonsterSaleBtn.text = nPrice.ToString("N0") + "G";
        }
    }
    /// <summary>
    /// Keeps each uID at most once, so clicking the same monster twice does not count its price
    /// twice.
    /// </summary>
    public void AddSaleMonster(long UID)
    {
        if (!listSaleMonsterUID.Contains(UID))
        {
            listSaleMonsterUID.Add(UID);
        }
        RefreshSaleMosnterPrice();
    }
    public void RemoveSaleMonster(long UID)
    {
        if (listSaleMonsterUID.Contains(UID))
        {
            listSaleMonsterUID.Remove(UID);
        }
        RefreshSaleMosnterPrice();
    }
    /// <summary>
    /// Sells all picked monsters. It returns when nothing is picked.
    /// </summary>
    public void MonsterSale()
    {
        if (listSaleMonsterUID.Count == 0)
            return;

        List<PlayerMonsterData> dataList = new List<PlayerMonsterData>();
        for (int i = 0; i < listSaleMonsterUID.Count; ++i)
        {
            // Copies are taken before GC.MonsterSale runs, and the card-removal animation is given
            // these copies.
            dataList.Add(GC.GetPlayerMonster(listSaleMonsterUID[i]).copy);
        }
        int nGold = GC.MonsterSale(listSaleMonsterUID);
        // The popup is shown only when gold comes back, and it closes after 4 seconds. The list is
        // rebuilt and the game saved either way.
        if (nGold > 0)
        {
            PopupCardAnimation item = (PopupCardAnimation)UIMgr.AddPage("PopupCardAnimation");
            item.StartRemoveCardAni(dataList);
            item.StartGetGoodsAni(ItemType.eGold, nGold);
            item.ExitPopup(4.0f);
        }
        InitMonsterSale();
        SaveData();
    }

    /// <summary>
    /// Opens the free-pick screen for one kind. It clears any earlier detail choice and sets that
    /// kind's default sort: HP for monsters, grade for rooms and equipment. Other kinds keep the
    /// current sort and get no top text.
    /// </summary>
    public void OnFreeSelectItem(DicKinds eType)
    {
        SettingUI(UIActionType.eFreeSelectItem, true);
        itemSelectFreeItem = null;
        eFreeSelectKind = eType;
        switch (eType)
        {
            case DicKinds.eMonster:
                eFreeSelectSortType = SortType.eHP;
                SetTopDesc(true, BData.GetStrings("UI0257"));
                break;
            case DicKinds.eRoom:
                eFreeSelectSortType = SortType.eGrade;
                SetTopDesc(true, BData.GetStrings("UI0258"));
                break;
            case DicKinds.eEquipment:
                eFreeSelectSortType = SortType.eGrade;
                SetTopDesc(true, BData.GetStrings("UI0334"));
                break;
            default:
                break;
        }
        RefrshFreeSelectItemList(eType);
    }
    /// <summary>
    /// Fills the free-pick list. The candidates are the IDs in the current run's log merged with
    /// the unlocked IDs, without duplicates, and then sorted.
    /// </summary>
    public void RefrshFreeSelectItemList(DicKinds eType)
    {
        for (int i = 0; i < listFreeSelectItem.Count; ++i)
        {
            listFreeSelectItem[i].gameObject.SetActive(false);
        }
        SettingSortText(textFreeSelectSortType, eFreeSelectSortType);
        switch (eType)
        {
            case DicKinds.eMonster:
                List<short> listMonsterSID = new List<short>();
                listMonsterSID.AddRange(GC.current.listLogUnit);

                for (int i=0; i < BData.listUnlockMonster.Count; ++i)
                {
                    if (!listMonsterSID.Contains(BData.listUnlockMonster[i].sID))
                        listMonsterSID.Add(BData.listUnlockMonster[i].sID);
                }

                // Returns 1 when x is smaller, so the list runs from high to low. Example, grade
                // sort: grade 3 comes before grade 1. Sort types with no branch leave both values
                // at 0, so they compare equal.
                listMonsterSID.Sort(delegate (Int16 x, Int16 y)
                {
                    UnitData xData = BData.GetUnit(x);
                    UnitData yData = BData.GetUnit(y);
                    float xValue = 0;
                    float yValue = 0;

                    if (eFreeSelectSortType == SortType.eAtk)
                    {
                        xValue = xData.fATKBase;
                        yValue = yData.fATKBase;
                    }
                    else if (eFreeSelectSortType == SortType.eHP)
                    {
                        xValue = xData.fHPBase;
                        yValue = yData.fHPBase;
                    }
                    else if (eFreeSelectSortType == SortType.eDef)
                    {
                        xValue = xData.fDEFBase;
                        yValue = yData.fDEFBase;
                    }
                    else if (eFreeSelectSortType == SortType.eGrade)
                    {
                        xValue = xData.byGrade;
                        yValue = yData.byGrade;
                    }
                    if (xValue < yValue)
                    {
                        return 1;
                    }
                    else if (yValue < xValue)
                    {
                        return -1;
                    }
                    else
                    {
                        return 0;
                    }
                });
                for (int i = 0; i < listMonsterSID.Count; ++i)
                {
                    nextFreeSelectItem.InitMonster(eType, BData.GetUnit(listMonsterSID[i]));
                }

                break;
            case DicKinds.eRoom:
                List<RoomKey> listRoomKey = new List<RoomKey>();
                listRoomKey.AddRange(GC.current.listLogRoom);
                for (int i=0; i < BData.listUnlockRoom.Count; ++i)
                {
                    if (!listRoomKey.Contains(BData.listUnlockRoom[i].eRoomKey))
                        listRoomKey.Add(BData.listUnlockRoom[i].eRoomKey);
                }

                listRoomKey.Sort(delegate (RoomKey x, RoomKey y)
                {
                    RoomData xData = BData.GetRoom(x);
                    RoomData yData = BData.GetRoom(y);
                    float xValue = 0;
                    float yValue = 0;

                    // Rooms sort only by grade. Any other sort type makes all rooms compare equal.
                    if (eFreeSelectSortType == SortType.eGrade)
                    {
                        xValue = xData.byGrade;
                        yValue = yData.byGrade;
                    }
                    if (xValue < yValue)
                    {
                        return 1;
                    }
                    else if (yValue < xValue)
                    {
                        return -1;
                    }
                    else
                    {
                        return 0;
                    }
                });
                for (int i = 0; i < listRoomKey.Count; ++i)
                {
                    // Empty keys, the demon lord's room (value 0) and shrines are skipped here, after
                    // sorting, so they never get a list item.
                    if (listRoomKey[i] == RoomKey.eNone || listRoomKey[i] == default(RoomKey) || BData.GetRoom(listRoomKey[i]).eRoomType == RoomType.eShrine)
                        continue;

                    nextFreeSelectItem.InitRoom(eType, BData.GetRoom(listRoomKey[i]));
                }

                break;
            case DicKinds.eEquipment:
                List<Int16> listEquipSID = new List<Int16>();
                listEquipSID.AddRange(GC.current.listLogEquipment);
                for (int i=0; i < BData.listUnlockEquipment.Count; ++i)
                {
                    if (!listEquipSID.Contains(BData.listUnlockEquipment[i].sID))
                        listEquipSID.Add(BData.listUnlockEquipment[i].sID);
                }
                // Unlocked rare equipment is merged in as a second source, with the same duplicate
                // check.
                for (int i = 0; i < BData.listUnlockRareEquip.Count; ++i)
                {
                    if (!listEquipSID.Contains(BData.listUnlockRareEquip[i].sID))
                        listEquipSID.Add(BData.listUnlockRareEquip[i].sID);
                }

                listEquipSID.Sort(delegate (Int16 x, Int16 y)
                {
                    EquipmentData xData = BData.GetEquipment(x);
                    EquipmentData yData = BData.GetEquipment(y);
                    int xValue = 0;
                    int yValue = 0;

                    if (eFreeSelectSortType == SortType.eAtk)
                    {
                        xValue = xData.nAttack;
                        yValue = yData.nAttack;
                    }
                    else if (eFreeSelectSortType == SortType.eHP)
                    {
                        xValue = xData.nHP;
                        yValue = yData.nHP;
                    }
                    else if (eFreeSelectSortType == SortType.eDef)
                    {
                        xValue = xData.nDefence;
                        yValue = yData.nDefence;
                    }
                    else if (eFreeSelectSortType == SortType.eGrade)
                    {
                        xValue = xData.byGrade;
                        yValue = yData.byGrade;
                    }
                    if (xValue < yValue)
                    {
                        return 1;
                    }
                    else if (yValue < xValue)
                    {
                        return -1;
                    }
                    else
                    {
                        return 0;
                    }
                });
                for (int i = 0; i < listEquipSID.Count; ++i)
                {
                    nextFreeSelectItem.InitEquipment(eType, BData.GetEquipment(listEquipSID[i]));
                }
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Opens the detail card for a list entry and remembers it for GetFreeSelectItem. The card's
    /// button is disabled while the detail is shown.
    /// </summary>
    public void OnFreeSelectItemDetail(DicItem item)
    {
        goFreeSelectDetail.SetActive(true);

        itemFreeSelectDetail.btnCard.enabled = false;
        itemFreeSelectDetail.isClick = true;
        string strSkillKeys = string.Empty;

        switch (item.DicKind)
        {
            case DicKinds.eMonster:
                itemFreeSelectDetail.InitUnitCardForDic(item.unitData);
                for (int i = 0; i < item.unitData.listStartSkill.Count; ++i)
                {
                    // Builds a comma-separated list such as SkillKey followed by the skill key
                    // text and a comma for each start skill. The tooltip is set only when this
                    // list is not empty, so rooms never get one.
                    strSkillKeys += "SkillKey" + item.unitData.listStartSkill[i] + ",";
                }
                break;
            case DicKinds.eRoom:
                itemFreeSelectDetail.InitRoomCardForDic(item.roomData.eRoomKey);

                break;
            case DicKinds.eEquipment:
                itemFreeSelectDetail.InitEquipmentCardForDic(item.equipmentData);

                for (int i = 0; i < item.equipmentData.listSkill.Count; ++i)
                {
                    strSkillKeys += "SkillKey" + item.equipmentData.listSkill[i] + ",";
                }

                break;
            default:
                break;
        }
        if (strSkillKeys.Length > 0)
        {
            GC.SetTooltip(strSkillKeys, itemFreeSelectDetail.rtTransform, obj.rtTopBoard);
        }

        itemSelectFreeItem = item;
    }
    public void OnFreeSelectItemDetailClose()
    {
        itemSelectFreeItem = null;
        goFreeSelectDetail.SetActive(false);
    }
    /// <summary>
    /// Grants the entry chosen in the detail view. With no choice it only closes the detail panel.
    /// </summary>
    public void GetFreeSelectItem()
    {
        if(itemSelectFreeItem == null)
        {
            goFreeSelectDetail.SetActive(false);
            return;
        }

        switch (itemSelectFreeItem.DicKind)
        {
            case DicKinds.eMonster:
                // Monsters are created at once and the screen moves to monster set.
                GC.CreateNewPlayerMonster(GC.GetNewPlayerMonsterData(itemSelectFreeItem.unitData.sID));
                SettingUI(UIActionType.eMonsterSet, true);
                break;
            case DicKinds.eRoom:
                // Rooms are queued in listDungeonSetData for the dungeon-set screen, the same list
                // Succession fills.
                GC.listDungeonSetData.Add(GC.GetNewPlayerRoom(itemSelectFreeItem.roomData.eRoomKey));
                UIMgr.PlaySoundOneShot("DropAmuletGemsRingsSounds07_getReward");
                SettingUI(UIActionType.eDungeonSet, true);
                break;
            case DicKinds.eEquipment:
                // Equipment is held in GC.dataTempEquipment and opened in the compare list to be
                // fitted onto a monster.
                GC.dataTempEquipment = GC.GetNewPlayerEquipmentData(itemSelectFreeItem.equipmentData.sID);
                SettingUI(UIActionType.eCompareAndList, true);
                InitCompareList(CardCmd.eEquipmentDetail, GC.dataTempEquipment, CardCmd.eMonEquipmentSet, true);
                SetTopDesc(true, BData.GetStrings("UI0157"));
                UIMgr.PlaySoundOneShot("DropAmuletGemsRingsSounds07_getReward");
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Steps the free-pick sort to the next key for the open kind and wraps at the end. For
    /// monsters: HP, Atk, Def, Grade, then HP again. Rooms have only Grade, so the list is just
    /// rebuilt. A sort type that is not in the cycle leaves everything unchanged.
    /// </summary>
    public void SortFreeSelectItem()
    {
        if (eFreeSelectKind == DicKinds.eNone)
            return;

        List<SortType> listSortType = new List<SortType>();
        if (eFreeSelectKind == DicKinds.eMonster)
        {
            listSortType.Add(SortType.eHP);
            listSortType.Add(SortType.eAtk);
            listSortType.Add(SortType.eDef);
            listSortType.Add(SortType.eGrade);
        }
        else if (eFreeSelectKind == DicKinds.eRoom)
        {
            listSortType.Add(SortType.eGrade);
        }
        else if (eFreeSelectKind == DicKinds.eEquipment)
        {
            listSortType.Add(SortType.eHP);
            listSortType.Add(SortType.eAtk);
            listSortType.Add(SortType.eDef);
            listSortType.Add(SortType.eGrade);
        }

        if (listSortType.Contains(eFreeSelectSortType))
        {
            int nIndex = listSortType.IndexOf(eFreeSelectSortType);
            nIndex++;
            if (nIndex >= listSortType.Count)
                nIndex = 0;

            eFreeSelectSortType = listSortType[nIndex];
            RefrshFreeSelectItemList(eFreeSelectKind);
        }
    }
    /// <summary>
    /// Same cycle for the sale list: Atk, Def, Get, Grade, HP, Lv, then Atk again. InitMonsterSale
    /// is called after each step, so the sale picks are cleared.
    /// </summary>
    public void SortMonsterSale()
    {
        List<SortType> listSortType = new List<SortType>();
            listSortType.Add(SortType.eAtk);
            listSortType.Add(SortType.eDef);
            listSortType.Add(SortType.eGet);
            listSortType.Add(SortType.eGrade);
            listSortType.Add(SortType.eHP);
            listSortType.Add(SortType.eLv);

        if (listSortType.Contains(eMonsterSaleSort))
        {
            int nIndex = listSortType.IndexOf(eMonsterSaleSort);
            nIndex++;
            if (nIndex >= listSortType.Count)
                nIndex = 0;

            eMonsterSaleSort = listSortType[nIndex];
            InitMonsterSale();
        }
    }

    /// <summary>
    /// Writes the label for a sort key. A key with no case falls back to the same label as eHP.
    /// </summary>
    public void SettingSortText(Text text, SortType eType)
    {
        switch (eType)
        {
            case SortType.eAtk:
                text.text = BData.GetStrings("UI0150");
                break;
            case SortType.eHP:
                text.text = BData.GetStrings("UI0149");
                break;
            case SortType.eDef:
                text.text = BData.GetStrings("UI0151");
                break;
            case SortType.eLv:
                text.text = BData.GetStrings("UI0173");
                break;
            case SortType.eGet:
                text.text = BData.GetStrings("UI0174");
                break;
            case SortType.eGrade:
                text.text = BData.GetStrings("UI0175");
                break;
            default:
                text.text = BData.GetStrings("UI0149");
                break;
        }
    }
}
