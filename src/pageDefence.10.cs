/*
 * Drives the defence page's card-driven flow: it fills the card grid, reacts when a card is
 * confirmed, and decides which UI step comes next. OnSelectCard dispatches on eCardSelectCmd and
 * the chosen objSeleItem, changes the game state through GC, and then usually either opens a
 * further UI or calls NextScene. NextScene checks the unfinished steps in a fixed order, using the
 * completion flags (bEventEnd, bStoreEnd, bMonCompose and the like) that this page's other methods
 * set. It only falls through to saving and fading back to the action tree when none of those steps
 * is still pending. The compose, equipment and monster list methods rebuild their item lists from
 * GC data each time they are opened or re-sorted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CC;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public partial class pageDefence : UIMgr
{
    /// <summary>
    /// Adds the dungeon action cards to the grid in the order they are called, which is the order
    /// they appear. The first five cards are always added. The room-exchange card is added only
    /// when its rebirth store item has been bought, so the early return has to stay just before
    /// that last card.
    /// </summary>
    public void SetDungeonAction()
    {
        // 휴식
        this.GetDungeonCardItem().InitActionCard(CardCmd.eRest, BData.GetAction(TaskKey.eRest), -1, -1, -1, 1, false);
        // 방 개조
        this.GetDungeonCardItem().InitActionCard(CardCmd.eRoomUpgrade, BData.GetAction(TaskKey.eRoomUpgrade), -1, -1, -1, 1, false);
        // 몬스터 개조
        this.GetDungeonCardItem().InitActionCard(CardCmd.eMonUpgrade, BData.GetAction(TaskKey.eMonUpgrade), -1, -1, -1, 1, false);
        // 서책 독송
        this.GetDungeonCardItem().InitActionCard(CardCmd.eReadBook, BData.GetAction(TaskKey.eReadBook), -1, -1, -1, 1, false);
        // 몬스터 육성
        this.GetDungeonCardItem().InitActionCard(CardCmd.eTorture, BData.GetAction(TaskKey.eTorture), -1, -1, -1, 1, false);
        // 방 교환
        if (!GC.CheckBuyRebirthStoreItem(ValueKey.eRoomExchange))
            return;
        this.GetDungeonCardItem().InitActionCard(CardCmd.eRoomExchange, BData.GetAction(TaskKey.eRoomExchange), -1, -1, -1, 1, false);
    }

    /// <summary>
    /// Instantiates one ActionCard prefab under the card-select grid. worldPositionStays is false
    /// so that the grid's local layout applies, and the scale is then forced to 1. The object is
    /// recorded in listCardSelectItem, which lets AllCardUnClick and OnSelectCard's particle pass
    /// reach it later.
    /// </summary>
    private ActionCard GetDungeonCardItem()
    {
        ActionCard actionCard = null;
        GameObject _goItem = UnityEngine.Object.Instantiate<GameObject>(ResourceMgr.GetEtcPrefab("ActionCardItem"));
        RectTransform component = _goItem.transform as RectTransform;
        component.SetParent(this.glgCardSelect.transform, false);
        component.localScale = Vector2.one;
        actionCard = _goItem.GetComponent<ActionCard>();
        this.listCardSelectItem.Add(_goItem);
        return actionCard;
    }

    /// <summary>
    /// Same steps as GetDungeonCardItem, but with the CardItem prefab. Both kinds of card therefore
    /// share listCardSelectItem, so any code walking that list cannot assume a single component
    /// type.
    /// </summary>
    private ScrollItemCard GetCardSelectItem()
    {
        ScrollItemCard scrollItemCard = (ScrollItemCard) null;
        GameObject _goItem = UnityEngine.Object.Instantiate<GameObject>(ResourceMgr.GetEtcPrefab("CardItem"));
        RectTransform component = _goItem.transform as RectTransform;
        component.SetParent(this.glgCardSelect.transform, false);
        component.localScale = Vector2.one;
        scrollItemCard = _goItem.GetComponent<ScrollItemCard>();
        this.listCardSelectItem.Add(_goItem);
        return scrollItemCard;
    }

    /// <summary>
    /// Clears the click state on every visible card list on the page. Inactive items are skipped.
    /// Most lists only act on items whose isClick is set.
    /// </summary>
    public void AllCardUnClick()
    {
        this.MWMonsterLists.OnUnClick();
        for (int index = 0; index < this.listCardSelectItem.Count; ++index)
        {
            // listCardSelectItem also holds ActionCard objects created by GetDungeonCardItem, so
            // the ScrollItemCard component is checked for null before OnUnClick is called.
            if (this.listCardSelectItem[index].gameObject.activeInHierarchy && (UnityEngine.Object) this.listCardSelectItem[index].GetComponent<ScrollItemCard>() != (UnityEngine.Object) null)
                this.listCardSelectItem[index].GetComponent<ScrollItemCard>().OnUnClick();
        }
        for (int index = 0; index < this.listPlayerCardItem.Count; ++index)
        {
            if (this.listPlayerCardItem[index].gameObject.activeInHierarchy && this.listPlayerCardItem[index].isClick)
                this.listPlayerCardItem[index].OnUnClick();
        }
        for (int index = 0; index < this.listStoreCard.Count; ++index)
        {
            if (this.listStoreCard[index].gameObject.activeInHierarchy && this.listStoreCard[index].isClick)
                this.listStoreCard[index].OnUnClick();
        }
        for (int index = 0; index < this.listTopbarMonViewItem.Count; ++index)
        {
            if (this.listTopbarMonViewItem[index].gameObject.activeInHierarchy && this.listTopbarMonViewItem[index].isClick)
                this.listTopbarMonViewItem[index].OnUnClick();
        }
        for (int index = 0; index < this.listMonsterLists.Count; ++index)
        {
            if (this.listMonsterLists[index].gameObject.activeInHierarchy && this.listMonsterLists[index].isClick)
                this.listMonsterLists[index].OnUnClick();
        }
        for (int index = 0; index < this.listMWComposeMon.Count; ++index)
        {
            if (this.listMWComposeMon[index].gameObject.activeInHierarchy && this.listMWComposeMon[index].isClick)
                this.listMWComposeMon[index].OnClick();
        }
        for (int index = 0; index < this.listChoiceMonCom.Count; ++index)
        {
            if (this.listChoiceMonCom[index].gameObject.activeInHierarchy && this.listChoiceMonCom[index].isClick)
                this.listChoiceMonCom[index].OnUnClick();
        }
    }

    /// <summary>
    /// The store flag must be set before NextScene runs, or its dealer gate would open the store
    /// again.
    /// </summary>
    public void StoreBuyEnd()
    {
        this.bStoreEnd = true;
        this.NextScene(true);
    }

    /// <summary>
    /// Each call advances at most one step. A queued card selection wins first. After that come the
    /// yes/no prompts for an unfinished compose, equip or skill-change task, and then the remaining
    /// steps in this order: event, battle reward, dealer, start option, boss-battle end, monster
    /// placement. Only when all of these are done does the call reach the final save and fade.
    /// </summary>
    public void NextScene(bool bShutPlay = true)
    {
        if (GC.listCardSelector.Count == 0)
        {
            // These gates return before eNowWork is reset at the end of the method. The pending
            // task therefore survives, and the same prompt appears again on the next call until
            // its done-flag is set.
            if (this.eNowWork == CardCmd.eMonEquipmentSet && !this.bMonEquipSet)
            {
                UIMgr.SetYesOrNo("SkipMonEquipSet", BData.GetStrings("UI0170"), false);
                return;
            }
            if (this.eNowWork == CardCmd.eMWCompose && !this.bMWCompose)
            {
                UIMgr.SetYesOrNo("SkipMWCompose", BData.GetStrings("UI0171"), false);
                return;
            }
            if (this.eNowWork == CardCmd.eMonCompose && !this.bMonCompose)
            {
                UIMgr.SetYesOrNo("SkipMonCompose", BData.GetStrings("UI0172"), false);
                return;
            }
            if (this.eNowWork == CardCmd.eMonSkillChange && !this.bUnitSkillChangeEnd)
            {
                UIMgr.SetYesOrNo("SkipUnitSkillChange", BData.GetStrings("UI0268"), false);
                return;
            }
            if (!this.bEventEnd)
            {
                this.SettingUI(UIActionType.eActionEvent, true, string.Empty);
                return;
            }
            // The reward screen is skipped when GC.listBattleReward is empty, even if
            // bBattleRewardEnd is still false.
            if (!this.bBattleRewardEnd && GC.listBattleReward.Count > 0)
            {
                this.SettingUI(UIActionType.eBattleResult, true, string.Empty);
                return;
            }
            if (!this.bStoreEnd)
            {
                this.SettingUI(UIActionType.eActionDealer, true, string.Empty);
                return;
            }
            if (!this.bStartOptionEnd)
            {
                this.SettingUI(UIActionType.eStartOption, true, string.Empty);
                return;
            }
            if (this.eBattleKind.Equals((object) TaskKey.eBossBattle) && this.bEnterNight)
            {
                this.SettingUI(UIActionType.eEndBossBattle, true, string.Empty);
                return;
            }
            if (GC.bDungeonSetToMonSet)
            {
                this.SettingUI(UIActionType.eMonsterSet, true, string.Empty);
                return;
            }
            // Reached only when no step is pending. The last action point, store item and event
            // key are cleared before SaveData, so the saved state no longer refers to the finished
            // action.
            this.eCardSelectCmd = CardCmd.eNone;
            GC.current.arrLastActionPoint = (int[,]) null;
            GC.current.eLastActionStoreItem = ActionStoreKey.eNone;
            GC.current.eLastActionEventKey = EventKey.eNone;
            this.bDarkDealerEnd = true;
            if (GC.nDungeonPrisoner == 0)
                GC.ResetPrisoner();
            this.SaveData();
            // bShutPlay picks the two fade arguments: true passes 1 and 1, false passes 0 and 0.
            Shutter.single.Fade("InitActionTree", 0.0f, !bShutPlay ? 0 : 1, !bShutPlay ? 0 : 1);
        }
        else
            this.SettingUI(UIActionType.eCardSelector, true, string.Empty);
        this.eNowWork = CardCmd.eNone;
    }

    /// <summary>
    /// RelicKey.eNone, and a relic the player already holds, both advance straight to NextScene and
    /// grant nothing. eLifePotion and eLittleCoin are exempt from the duplicate check, so they can
    /// be added again. Any other relic is added, its sound and animation start, and its one-time
    /// effect is applied by the switch. This path does not call NextScene itself.
    /// </summary>
    public void GetRelic(RelicKey eKey)
    {
        if (eKey.Equals((object) RelicKey.eNone))
        {
            this.NextScene(true);
        }
        else
        {
            if (!eKey.Equals((object) RelicKey.eLifePotion) && !eKey.Equals((object) RelicKey.eLittleCoin) && GC.CheckRelic(eKey))
            {
                this.NextScene(true);
                return;
            }
            GC.AddRelic(eKey);
            PlaySoundOneShot("DropAmuletGemsRingsSounds07_getReward");
            crGetRelicAni = WaitAndSettingUIUnder(0f, 0.5f, 2f, 0.5f, true, UIActionType.eNone);
            bGetRelicAni = true;
            // listData starts empty. Only the shrine-removal and eUnknowRelic4 cases fill it, each
            // with its own set of areas.
            List<PlayerAreaData> listData = new List<PlayerAreaData>();
            switch (eKey)
            {
                case RelicKey.eDungeonExpand:
                case RelicKey.eDungeonExpand2:
                case RelicKey.eDungeonExpand3:
                    GC.PlayerDungeonExpand();
                    break;
                case RelicKey.eDungeonExpandTop:
                    GC.PlayerDungeonExpandVertical(1);
                    break;
                case RelicKey.eDungeonExpandBottom:
                    GC.PlayerDungeonExpandVertical(-1);
                    break;
                case RelicKey.eRemoveAllShrine:
                    // The blueprint values are copied into a list before the loop because
                    // GC.RemovePlayerArea removes entries while the loop runs.
                    listData = new List<PlayerAreaData>(GC.current.dictAreaBlueprint.Values);
                    for (int index = 0; index < listData.Count; ++index)
                    {
                        if (listData[index].eRoomID != RoomKey.eNone && BData.GetRoom(listData[index].eRoomID).eRoomType == RoomType.eShrine)
                        {
                            ShowDisappearRoom(listData[index]);
                            GC.RemovePlayerArea(listData[index].uID, true, 0f);
                        }
                    }
                    this.RefreshDungeon();
                    break;
                case RelicKey.eUnknowRelic4:
                {
                    // The relic's value sets the number of upgrade passes. The candidate list is
                    // fetched again on each pass, and the loop stops early once it is empty. For
                    // example, with a value of 3 and no unupgraded areas, nothing is upgraded and
                    // ShowUpgradeRoom is skipped.
                    for (int i = 0; i < GC.GetRelicValue01ToInt(RelicKey.eUnknowRelic4); i++)
                    {
                        List<long> upgradePlayerAreas = GC.GetUnupgradePlayerAreas();
                        if (upgradePlayerAreas.Count == 0) break;
                        PlayerAreaData playerAreaData = GC.GetPlayerAreaData(upgradePlayerAreas[GC.GetRandom(0, upgradePlayerAreas.Count)]);
                        GC.UpgradePlayerAreaRoom(playerAreaData);
                        listData.Add(playerAreaData);
                    }
                    if (listData.Count > 0)
                        ShowUpgradeRoom(listData);
                    break;
                }
                case RelicKey.eCompleteRandomBook:
                {
                    // A book can be picked only if it is not fully read and either has no
                    // prerequisite or has a prerequisite that is itself fully read. One such book
                    // is chosen at random and completed. If none qualify, nothing happens.
                    List<PlayerBookData> data = new List<PlayerBookData>(GC.current.dictBook.Values);
                    var usableList = new List<PlayerBookData>();
                    for (var i = 0; i < data.Count; i++)
                    {
                        var bd = BData.GetBook(data[i].eKey);
                        var bdb = bd.ePreRead == BookKey.eNone ? true : GC.GetPlayerBook(bd.ePreRead).isAllRead;
                        if (!data[i].isAllRead && bdb) usableList.Add(data[i]);
                    }
                    if (usableList.Count > 0)
                    {
                        GC.ReadBook(usableList[GC.GetRandom(0, usableList.Count)].eKey, true);
                        Debug.Log("Relickey.eCompleteRandomBook 유물에 의한 완독!!!");
                    }
                    break;
                }
                case RelicKey.eReduceReadCount:
                {
                    var data = new List<PlayerBookData>(GC.current.dictBook.Values);
                    for (var i = 0; i < data.Count; i++)
                    {
                        // Only books that are exactly one read short are completed. For example,
                        // with a maximum of 5 and nTotalReadCnt at 4, the difference is 1 and the
                        // book is read to completion, while a book at 3 of 5 is left alone.
                        if (!data[i].isAllRead && BData.GetMaxBookReadCnt(data[i].eKey, data[i].nReadClearCnt, true) - data[i].nTotalReadCnt == 1)
                        {
                            GC.ReadBook(data[i].eKey, true);
                        }
                    }
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Does nothing unless GC.CheckComposeMaterial accepts listComposeMon. On success it marks the
    /// compose step done, so NextScene will not prompt about it, and after the delay it switches to
    /// monster placement.
    /// </summary>
    public void OnClickMonCompose()
    {
        if (!GC.CheckComposeMaterial(this.listComposeMon))
            return;
        GC.UnitCompose(this.listComposeMon);
        this.RefreshBatchMonster();
        this.bMonCompose = true;
        this.WaitAndSettingUIUnder(0.0f, 0.5f, 2.5f, 1f, false, UIActionType.eMonsterSet);
    }

    /// <summary>
    /// Shows two possible compose results for the player to choose from. Each candidate uses one
    /// material as the base and the whole material list as input: the first uses listData[0], the
    /// second listData[1]. This needs at least two material IDs. The confirm button stays hidden
    /// until SelectMonComposeChoice shows it.
    /// </summary>
    public void InitChoiceMonCompose(List<long> listMaterial)
    {
        this.SetTopDesc(true, BData.GetStrings("UI0264"));
        this.goUIChoiceMonCompose.SetActive(true);
        this.goUIMonsterComposeList.SetActive(false);
        this.btnChoiceConfirm.gameObject.SetActive(false);
        this.listChoiceMaterial = listMaterial;
        for (int index = 0; index < this.listChoiceMonCom.Count; ++index)
            this.listChoiceMonCom[index].gameObject.SetActive(false);
        List<PlayerMonsterData> listData = new List<PlayerMonsterData>();
        for (int index = 0; index < listMaterial.Count; ++index)
        {
            var monData1 = GC.GetPlayerMonster(listMaterial[index]);
            listData.Add(monData1.copy);
        }
        var monData = listData[0].copy;

        var newData1 = GC.UnitNewCompose(listData[0], listData);

        var needExp = 0f;

        // needExp is the progress fraction toward the next level. For example, 30 new exp against
        // 120 needed gives 0.25. It stays 0 when either value is 0, which avoids dividing by zero.
        if (newData1.nNewExp > 0 && GC.CalcNeedExpMonster(newData1.nLevel, newData1.byGrade) > 0)
            needExp = (float) newData1.nNewExp / (float) GC.CalcNeedExpMonster(newData1.nLevel, newData1.byGrade);

        // The base monster's stats and the result's stats are computed with the same flags, so
        // their difference reflects only the compose.
        BattleStat stat1 = GC.CalcBaseStat(monData.sID, monData.bUpgrade, false, false, monData.nLevel, monData.byGrade, monData.listSkill, monData.dictLevelUp, monData.listEquipment, 0);
        BattleStat stat2 = GC.CalcBaseStat(newData1.sID, newData1.bUpgrade, false, false, newData1.nLevel, newData1.byGrade, newData1.listSkill, newData1.dictLevelUp, newData1.listEquipment, 0);

        var monData2 = listData[1].copy;

        var newData2 = GC.UnitNewCompose(listData[1], listData);

        var needExp2 = 0f;

        if (newData2.nNewExp > 0 && GC.CalcNeedExpMonster(newData2.nLevel, newData2.byGrade) > 0)
            needExp2 = (float) newData2.nNewExp / (float) GC.CalcNeedExpMonster(newData2.nLevel, newData2.byGrade);

        BattleStat stat3 = GC.CalcBaseStat(monData2.sID, monData2.bUpgrade, false, false, monData2.nLevel, monData2.byGrade, monData2.listSkill, monData2.dictLevelUp, monData2.listEquipment, 0);
        BattleStat stat4 = GC.CalcBaseStat(newData2.sID, newData2.bUpgrade, false, false, newData2.nLevel, newData2.byGrade, newData2.listSkill, newData2.dictLevelUp, newData2.listEquipment, 0);

        // The stat deltas are truncated by the int cast. For example, HP going from 120.2 to 150.7
        // shows as +30. The level delta is the result's level minus the base's level.
        this.itemChoiceMonCom.InitUnitCard(CardCmd.eMonComposeChoice, newData1, null, true, (newData1.nLevel - monData.nLevel), (int) (stat2.fCalcHP - stat1.fCalcHP), (int) (stat2.fCalcAtk - stat1.fCalcAtk), (int) (stat2.fCalcDef - stat1.fCalcDef), needExp, 1f, null);
        this.itemChoiceMonCom.InitUnitCard(CardCmd.eMonComposeChoice, newData2, null, true, (newData2.nLevel - monData2.nLevel), (int) (stat4.fCalcHP - stat3.fCalcHP), (int) (stat4.fCalcAtk - stat3.fCalcAtk), (int) (stat4.fCalcDef - stat3.fCalcDef), needExp2, 1f, null);
        this.itemChoiceMonCom.InitMonComposeCard(CardCmd.eMonComposeChoice);
    }

    /// <summary>
    /// Called by a choice card. bClick false hides the confirm button again, but dataChoiceMon
    /// still keeps the last data passed in.
    /// </summary>
    public void SelectMonComposeChoice(PlayerMonsterData data, bool bClick)
    {
        this.dataChoiceMon = data;
        this.btnChoiceConfirm.gameObject.SetActive(bClick);
    }

    /// <summary>
    /// With no candidate chosen, falls back to the standard compose on the stored materials.
    /// Otherwise the chosen result is created as a new monster. The materials are then shown in the
    /// combine animation and removed.
    /// </summary>
    public void OnChoiceMonCompose()
    {
        if (this.dataChoiceMon == null)
        {
            if (!GC.CheckComposeMaterial(this.listChoiceMaterial))
                return;
            GC.UnitCompose(this.listChoiceMaterial);
        }
        else
        {
            GC.CreateNewPlayerMonster(this.dataChoiceMon, false);
            // The two material monsters are looked up while building this array, before the
            // removal loop below runs, so the lookups still find them.
            this.ShowCombineMonsters(new PlayerMonsterData[2]
            {
                GC.GetPlayerMonster(this.listChoiceMaterial[0]),
                GC.GetPlayerMonster(this.listChoiceMaterial[1])
            }, this.dataChoiceMon);
            for (int index = 0; index < this.listChoiceMaterial.Count; ++index)
                GC.RemovePlayerMonster(this.listChoiceMaterial[index], false);
        }
        this.bMonCompose = true;
        this.RefreshBatchMonster();
        this.WaitAndSettingUIUnder(0.0f, 0.5f, 2.5f, 1f, false, UIActionType.eMonsterSet);
    }

    /// <summary>
    /// Clears the selected materials and rebuilds the compose list, so the player restarts material
    /// selection from scratch.
    /// </summary>
    public void CancleMonComposeChoice()
    {
        this.goUIChoiceMonCompose.SetActive(false);
        this.listComposeMon.Clear();
        this.SettingUI(UIActionType.eMonsterCompose, true, string.Empty);
        this.InitMonsterComposeList();
    }

    /// <summary>
    /// Turns a monster into an equipment piece. If the price check fails, nothing happens. For a
    /// fallen hero the equipment ID is 2000 plus the amount by which sID exceeds 20000, so sID
    /// 20005 gives 2005. Any other unit uses 1000 plus sID, so sID 37 gives 1037.
    /// </summary>
    public void OnConsciousness(PlayerMonsterData data)
    {
        if ((long) GC.uRefSoul < (long) GC.GetConsciousnessPrice(data.sID))
            return;
        // The copy is taken before the monster is removed so that the change animation and the
        // grade total can still use its data.
        var copy = data.copy;
        var unitData = BData.GetUnit(data.sID);
        if (unitData.eUnitType == UnitType.eHeroFallen)
            GC.dataTempEquipment = GC.GetNewPlayerEquipmentData((short) (2000 + (data.sID - 20000)));
        else
            GC.dataTempEquipment = GC.GetNewPlayerEquipmentData((short) (1000 + data.sID));
        GC.RemovePlayerMonster(data.uID, true);
        GC.uSoul -= GC.GetConsciousnessPrice(data.sID);
        // Counts grade plus one, so a grade-2 monster adds 3 to the running total.
        GC.nTotalConsMonsterGrade += copy.byGrade + 1;
        this.ShowChangeMonsterToEquipment(copy, GC.dataTempEquipment, true);
        this.SettingUI(UIActionType.eCompareAndList, true, string.Empty);
        // The new equipment goes straight into the equip-to-monster list with the MW included.
        // InitCompareList also flags the equip step as pending for NextScene.
        this.InitCompareList(CardCmd.eEquipmentDetail, (object) GC.dataTempEquipment, CardCmd.eMonEquipmentSet, true);
        this.SetTopDesc(true, BData.GetStrings("UI0157"));
        this.PlaySoundOneShot("DropAmuletGemsRingsSounds07_getReward");
        this.itemSelectDarkDealerItem = null;
        this.listSelectDarkDealerItem.Clear();
    }

    /// <summary>
    /// Applies whichever card selection is active. Nothing happens when no command is set. Most
    /// cases return without effect when objSeleItem is null, and such an early return also skips
    /// the save check at the end.
    /// </summary>
    public void OnSelectCard()
    {
        if (this.eCardSelectCmd == CardCmd.eNone)
            return;
        this.goCardSelectSave.SetActive(false);
        if (this.crShowCardSelect != null)
            this.StopCoroutine(this.crShowCardSelect);
        if (this.goUICardSelect.activeInHierarchy)
        {
            for (int index = 0; index < this.listCardSelectItem.Count; ++index)
            {
                // A card whose x scale is not 1 is the one enlarged by selection, so only that
                // card gets the particle burst.
                if ((double) this.listCardSelectItem[index].transform.localScale.x != 1.0)
                    ParticleMgr.Play("UICardSelect", this.listCardSelectItem[index].transform.position);
            }
        }
        switch (this.eCardSelectCmd)
        {
            case CardCmd.ePrisoner:
                if (this.objSeleItem == null)
                    return;
                GC.CreateNewPlayerPrisoner((short) this.objSeleItem);
                this.NextScene(true);
                break;
            case CardCmd.eBook:
                if (this.objSeleItem == null)
                    return;
                GC.AddBook((BookKey) this.objSeleItem, 0);
                this.PlaySoundOneShot("DropAmuletGemsRingsSounds07_getReward");
                this.NextScene(true);
                break;
            case CardCmd.eSpAstrologerMon:
                if (this.objSeleItem == null)
                    return;
                this.SettingUI(UIActionType.eUnitSkillChange, true, string.Empty);
                this.InitUnitSkillChangeUI((PlayerMonsterData) this.objSeleItem);
                break;
            case CardCmd.eMonEquipmentSet:
                if (this.objSeleItem == null)
                    return;
                // An ID of 0 stands for the MW entry that InitCompareList adds, so the equipment
                // goes to GC.current.dataMW instead of a looked-up monster.
                if ((long) this.objSeleItem == 0L)
                    GC.AddMonsterEquipment(GC.current.dataMW, GC.dataTempEquipment);
                else
                    GC.AddMonsterEquipment(GC.GetPlayerMonster((long) this.objSeleItem), GC.dataTempEquipment);
                this.bMonEquipSet = true;
                this.PlaySoundOneShot("DropGauntlets01_setEq");
                this.NextScene(true);
                break;
            case CardCmd.eEquipment:
            case CardCmd.eRareEquipment:
                if (this.objSeleItem == null)
                    return;
                GC.dataTempEquipment = (PlayerEquipmentData) this.objSeleItem;
                this.SettingUI(UIActionType.eCompareAndList, true, string.Empty);
                this.InitCompareList(CardCmd.eEquipmentDetail, (object) GC.dataTempEquipment, CardCmd.eMonEquipmentSet, true);
                this.SetTopDesc(true, BData.GetStrings("UI0157"));
                this.PlaySoundOneShot("DropAmuletGemsRingsSounds07_getReward");
                break;
            case CardCmd.eMWComposeItem:
                GC.MWCompose(this.listComposeMon);
                this.RefreshBatchMonster();
                this.bMWCompose = true;
                this.WaitAndSettingUIUnder(0.0f, 0.5f, 2.5f, 1f, false, UIActionType.eMonsterSet);
                break;
            case CardCmd.eMWCompose:
                // The list is emptied just before the count is read, so the [V1] placeholder is
                // replaced with 0 while [V2] becomes 2.
                this.listComposeMon.Clear();
                this.PlaySoundOneShot("DropAmuletGemsRingsSounds07_getReward");
                this.SettingUI(UIActionType.eCompareAndList, true, string.Empty);
                this.InitCompareList(CardCmd.eUnitDetail, (object) GC.current.dataMW, CardCmd.eMWComposeItem, false);
                this.SetTopDesc(true, BData.GetStrings("UI0155").Replace("[V1]", this.listComposeMon.Count.ToString()).Replace("[V2]", string.Concat((object) 2, (object) string.Empty)));
                break;
            case CardCmd.eMonComposeItem:
                // The compose skill roll is seeded from the stored eMonsterCompose value. The seed
                // therefore depends on that value and not on earlier random draws.
                GC.SetRandomSeed(RandomKey.eMonComposeSkill, (int) GC.GetLong(ValueKey.eMonsterCompose));
                // Once the choice-mode rebirth item has been bought, a valid compose opens the
                // two-result choice UI instead of composing at once.
                if (GC.CheckBuyRebirthStoreItem(ValueKey.eChoiceComposeMode))
                {
                    if (!GC.CheckComposeMaterial(this.listComposeMon))
                        return;
                    this.InitChoiceMonCompose(this.listComposeMon);
                    break;
                }
                if (!GC.CheckComposeMaterial(this.listComposeMon))
                    return;
                GC.UnitCompose(this.listComposeMon);
                this.RefreshBatchMonster();
                this.bMonCompose = true;
                this.WaitAndSettingUIUnder(0.0f, 0.5f, 2.5f, 1f, false, UIActionType.eMonsterSet);
                break;
            case CardCmd.eMonCompose:
                this.listComposeMon.Clear();
                this.InitMonsterComposeList();
                this.SetTopDesc(true, BData.GetStrings("UI0148").Replace("[V1]", this.listComposeMon.Count.ToString()).Replace("[V2]", string.Concat((object) 2, (object) string.Empty)));
                break;
            case CardCmd.eRoom:
                if (this.objSeleItem == null)
                    return;
                GC.listDungeonSetData.Add((PlayerAreaData) this.objSeleItem);
                this.PlaySoundOneShot("DropAmuletGemsRingsSounds07_getReward");
                this.SettingUI(UIActionType.eDungeonSet, true, string.Empty);
                break;
            case CardCmd.eRelic:
                if (this.objSeleItem == null)
                    return;
                this.GetRelic((RelicKey) this.objSeleItem);
                break;
            case CardCmd.eEgg:
                this.PlaySoundOneShot("DropAmuletGemsRingsSounds07_getReward");
                // Putting "eCulture,3" at the front of the selector queue makes the culture
                // selection the next one shown. NextScene keeps returning to the card selector
                // while the queue is not empty.
                GC.listCardSelector.Insert(0, "eCulture,3");
                this.SettingUI(UIActionType.eCardSelector, true, string.Empty);
                GC.SetQuestFail(QuestType.eNoCultureSurvival);
                break;
            case CardCmd.eCulture:
                if (this.objSeleItem == null)
                    return;
                var pmData = (PlayerMonsterData) this.objSeleItem;
                GC.CreateNewPlayerMonster(pmData, true);
                this.PlaySoundOneShot("PowerUp04_culture");
                // Culturing a monster deactivates the eBiography relic if the player holds it.
                if (GC.CheckRelic(RelicKey.eBiography))
                    GC.InActiveRelic(RelicKey.eBiography);
                this.SettingUI(UIActionType.eMonsterSet, true, string.Empty);
                break;
            case CardCmd.eRoomUpgradeItem:
                if (this.objSeleItem == null)
                    return;
                GC.UpgradePlayerAreaRoom(GC.GetPlayerAreaData((long) this.objSeleItem));
                this.ShowUpgradeRoom(GC.GetPlayerAreaData((long) this.objSeleItem));
                this.WaitAndSettingUIUnder(0.0f, 0.25f, 2f, 1f, true, UIActionType.eNone);
                break;
            case CardCmd.eMonUpgradeItem:
                if (this.objSeleItem == null)
                    return;
                GC.UpgradePlayerMonster((long) this.objSeleItem);
                this.ShowUpgradeMonster(GC.GetPlayerMonster((long) this.objSeleItem));
                this.WaitAndSettingUIUnder(0.0f, 0.25f, 2f, 1f, true, UIActionType.eNone);
                break;
            case CardCmd.eMonChangeItem:
                if (this.objSeleItem == null)
                    return;
                var allMonster = BData.listUnlockMonster;
                var playerMonster = GC.GetPlayerMonster((long) this.objSeleItem);
                GC.ChangePlayerMonster(playerMonster, allMonster[GC.GetRandom(0, allMonster.Count)].sID);
                this.RefreshBatchMonster();
                this.NextScene(true);
                break;
            case CardCmd.eMonPromoteItem:
                if (this.objSeleItem == null)
                    return;
                var playerMonster1 = GC.GetPlayerMonster((long) this.objSeleItem);
                var copy1 = playerMonster1.copy;
                // The grade is raised to at least 4 and never lowered. Each of the five passes
                // then adds exactly the exp the current level needs before calling the level-up.
                if (playerMonster1.byGrade < 4)
                    playerMonster1.byGrade = (byte) 4;
                for (int index = 0; index < 5; ++index)
                {
                    playerMonster1.nNewExp += GC.CalcNeedExpMonster(playerMonster1.nLevel, playerMonster1.byGrade);
                    GC.LevelUpPlayerMonster(playerMonster1, true);
                }
                // copy1 was taken before the changes, so the animation compares the old monster
                // with the promoted one.
                obj.ShowChangeMonster(copy1, playerMonster1);
                this.WaitAndSettingUIUnder(0.0f, 0.25f, 2f, 1f, true, UIActionType.eNone);
                break;
            case CardCmd.eRoomChangeItem:
                if (this.objSeleItem == null)
                    return;
                var playerAreaData = GC.GetPlayerAreaData((long) this.objSeleItem);
                // The replacement room inherits the old area's accumulated exp and is levelled
                // while its type allows exp and the next level's requirement fits. For example,
                // with 250 exp and requirements of 100 and then 300, the loop stops after one
                // level-up call. The room is then created under the old area's uID.
                var newPlayerRoom = GC.GetNewPlayerRoom(GC.eRandomRoom, -1, -1);
                newPlayerRoom.nNewExp += GC.GetAccuRoomExp(playerAreaData);
                while (BData.GetRoom(newPlayerRoom.eRoomID).nExp > 0 && GC.CalcNeedExpRoom(newPlayerRoom.eRoomID, newPlayerRoom.nLevel) <= newPlayerRoom.nNewExp)
                    GC.LevelUpPlayerRoom(newPlayerRoom);
                GC.CreateNewPlayerRoom(playerAreaData.uID, newPlayerRoom);
                this.RefreshDungeon();
                this.NextScene(true);
                // Started after NextScene so the placed rooms and monsters are shown again.
                // No rollback: NextScene goes on to the tree.
                this.StartCoroutine(this.ViewBatchRoomMonster(false));
                break;
            case CardCmd.eRoomDestroyItem:
                if (this.objSeleItem == null)
                    return;
                GC.RemovePlayerArea((long) this.objSeleItem, true, 0f);
                this.RefreshDungeon();
                this.NextScene(true);
                break;
            case CardCmd.eRelicDestroyItem:
                if (this.objSeleItem == null)
                    return;
                GC.RemoveRelic((RelicKey) this.objSeleItem);
                this.NextScene(true);
                break;
            case CardCmd.eMonDestroyItem:
                if (this.objSeleItem == null)
                    return;
                GC.RemovePlayerMonster((long) this.objSeleItem, true);
                this.RefreshBatchMonster();
                this.NextScene(true);
                break;
        }
        // Saves only when the last action point was an event task that was not a battle. Other
        // outcomes are saved through NextScene's final step.
        if (GC.current.arrLastActionPoint != null && GC.GetTaskCard(GC.current.arrLastActionPoint[0, 0], GC.current.arrLastActionPoint[0, 1]) == TaskKey.eEvent && GC.current.eLastActionEventKey != EventKey.eBattle)
            this.SaveData();
    }

    /// <summary>
    /// Hides the existing compare items and resets the scroll to the left before rebuilding. In
    /// equip mode the MW card comes first and the monsters are sorted with the equipment sort key.
    /// In all other modes the compose sort key is used. The confirm button is hidden until a new
    /// selection is made.
    /// </summary>
    public void SortCompareMonster(bool isInit = true)
    {
        for (int index = 0; index < this.listMWComposeMon.Count; ++index)
            this.listMWComposeMon[index].gameObject.SetActive(false);
        this.ScrollRectCompareItems.horizontalNormalizedPosition = 0.0f;
        List<PlayerMonsterData> playerMonsterList = GC.GetPlayerMonsterList(true);
        List<MonsterDataAddBattleStat> _data;
        if (this.eCardSelectCmd.Equals(CardCmd.eMonEquipmentSet))
        {
            this.GetMWComposeItem().InitUnitCard(this.eCardSelectCmd, GC.current.dataMW, null, false, 0, 0, 0, 0, -1f, 1f, null);
            _data = this.SortPlayersMonsters(this.BtCompareSortText, isInit, playerMonsterList, "monsterSortEquipment");
        }
        else
            _data = this.SortPlayersMonsters(this.BtCompareSortText, isInit, playerMonsterList, "monsterSortCompose");
        this.SetSelectItem(ItemType.eUnit, (object) null, true);
        this.goMWComposeConfirm.SetActive(false);
        for (int index = 0; index < _data.Count; ++index)
            this.GetMWComposeItem().InitUnitCard(this.eCardSelectCmd, _data[index].data, null, false, 0, 0, 0, 0, -1f, 1f, null);
        this.PlaySoundOneShot("DropScroll02");
    }

    /// <summary>
    /// _listCmd becomes eCardSelectCmd, which decides what OnSelectCard does when the list is
    /// confirmed. For equip and MW-compose mode, the done-flag is cleared and eNowWork is set. If
    /// the player leaves before finishing, NextScene then shows the skip prompt.
    /// </summary>
    public void InitCompareList(CardCmd _compareCardCmd, object dataCompare, CardCmd _listCmd, bool bIncludeMW = false)
    {
        this.eCardSelectCmd = _listCmd;
        this.goMWComposeBack.SetActive(false);
        this.goMWComposeConfirm.SetActive(false);
        if (_compareCardCmd == CardCmd.eUnitDetail)
            this.itemMWComposeCard.InitUnitCard(_compareCardCmd, (PlayerMonsterData) dataCompare, null, false, 0, 0, 0, 0, -1f, 1f, null);
        else if (_compareCardCmd == CardCmd.eEquipmentDetail)
            this.itemMWComposeCard.InitEquipmentCard(_compareCardCmd, (PlayerEquipmentData) dataCompare);
        if (bIncludeMW)
            this.GetMWComposeItem().InitUnitCard(this.eCardSelectCmd, GC.current.dataMW, null, false, 0, 0, 0, 0, -1f, 1f, null);
        if (this.eCardSelectCmd.Equals(CardCmd.eMonEquipmentSet))
        {
            this.bMonEquipSet = false;
            this.eNowWork = CardCmd.eMonEquipmentSet;
        }
        else if (this.eCardSelectCmd.Equals(CardCmd.eMWComposeItem))
        {
            this.bMWCompose = false;
            this.eNowWork = CardCmd.eMWCompose;
        }
        this.SortCompareMonster(true);
    }

    /// <summary>
    /// The title background width is (preferred text width + 70) × 1.3, so a 200-pixel title gives
    /// 351. The scroll area's left edge is pushed to 350, apparently to leave room for the separate
    /// MW card.
    /// </summary>
    public void InitMonsterList()
    {
        this.textMonsterTitle.text = BData.GetStrings("UI0112");
        this.imgMonsterTitle.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, (this.textMonsterTitle.preferredWidth + 70.0f) * 1.3f);
        var transform = (RectTransform) this.ScrollRectMonsterLists.transform;
        transform.offsetMin = new Vector2(350f, transform.offsetMin.y);
        this.MWMonsterLists.InitUnitCard(CardCmd.ePlayerMonView, GC.current.dataMW, null, false, 0, 0, 0, 0, -1f, 1f, null);
        this.SortMonsterList(true);
        this.goPlayerMonsterListSort.gameObject.SetActive(true);
    }

    /// <summary>
    /// Hides every pooled list item, resets the scroll to the left, and re-adds the sorted monsters
    /// under the "monsterList" sort key. Unlike the compare list, it calls GC.GetPlayerMonsterList
    /// with false.
    /// </summary>
    public void SortMonsterList(bool isInit = false)
    {
        for (int index = 0; index < this.listMonsterLists.Count; ++index)
            this.listMonsterLists[index].gameObject.SetActive(false);
        this.ScrollRectMonsterLists.horizontalNormalizedPosition = 0.0f;
        List<PlayerMonsterData> playerMonsterList = GC.GetPlayerMonsterList(false);
        List<MonsterDataAddBattleStat> _data = this.SortPlayersMonsters(this.BtTextMonsterList, isInit, playerMonsterList, "monsterList");
        for (int index = 0; index < _data.Count; ++index)
            this.GetMonsterListItem().InitUnitCard(CardCmd.ePlayerMonView, _data[index].data, null, false, 0, 0, 0, 0, -1f, 1f, null);
        this.PlaySoundOneShot("DropScroll02");
    }
}
