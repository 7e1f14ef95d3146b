/*
 * Builds and refreshes the card lists on the defence page and carries out several actions chosen
 * from them. These include sorting monsters, composing monsters, upgrading monsters or rooms,
 * changing a unit's skills, buying store items, ending a boss battle and picking an action-tree
 * step. Most lists draw cards from pools of ScrollItemCard or ScrollItemActionStore objects that
 * are hidden first and then reactivated, or cloned from the pool's first element when none is
 * free. Purchases and skill changes raise counters in GC before drawing random results, and those
 * counters are used as random seeds. Actions that change game state end with SaveData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CC;

public partial class pageDefence : UIMgr
{
    /// <summary>
    /// Reads the saved sort order for SortKey, moves it one step forward unless isInit is true, and
    /// stores it back, so each button press cycles to the next order. It returns the monsters
    /// wrapped in MonsterDataAddBattleStat, sorted in descending order by that stat, and also
    /// updates the label on BtSortText.
    /// </summary>
    List<MonsterDataAddBattleStat> SortPlayersMonsters(Text BtSortText, bool isInit, List<PlayerMonsterData> listMon, string SortKey)
    {
        // When nothing is saved yet, the stored value defaults to 1 and is cast straight to
        // SortType.
        SortType monsterSort = (SortType)PlayerPrefs.GetInt(SortKey, 1);

        if (!isInit)
        {
            // eGrade wraps back to eHP, and any other value moves to the next enum member. The
            // cycle therefore runs over the enum members from eHP through eGrade in declaration
            // order.
            if (monsterSort == SortType.eGrade)
            {
                monsterSort = SortType.eHP;
            }
            else
            {
                monsterSort = monsterSort + 1;
            }
        }

        SettingSortText(BtSortText, monsterSort);

        List<MonsterDataAddBattleStat> sortArr = new List<MonsterDataAddBattleStat>();
        for (int i = 0; i < listMon.Count; i++)
        {
            sortArr.Add(new MonsterDataAddBattleStat(listMon[i]));
        }

        // CompareTo sorts in ascending order by the chosen stat, and the Reverse call then puts
        // the highest first. For example, HP values 30, 10 and 20 sort to 10, 20, 30 and are
        // returned as 30, 20, 10.
        sortArr.Sort((x, y) => { return x.CompareTo(y, monsterSort); });
        sortArr.Reverse();

        // The order is saved even when isInit is true, so a defaulted value is written back on the
        // first call.
        PlayerPrefs.SetInt(SortKey, (int)monsterSort);

        return sortArr;
    }

    public void InitTopbarPlayerCardList()
    {
        // The player's Mawang card is added before the monster cards, so it always appears first
        // in the top bar.
        GetTopbarMonViewListItem().InitUnitCard(CardCmd.ePlayerMonView, GC.current.dataMW);

        var listMon = GC.GetPlayerMonsterList(true);
        for (int i = 0; i < listMon.Count; i++)
        {
            GetTopbarMonViewListItem().InitUnitCard(CardCmd.ePlayerMonView, listMon[i]);
        }

        // Clears any highlight left on a card from an earlier selection.
        AllCardUnClick();
    }

    public void InitMonsterComposeList()
    {
        SettingUI(UIActionType.eMonsterCompose);

        eCardSelectCmd = CardCmd.eMonComposeItem;
        monsterComposeFirst.gameObject.SetActive(false);
        monsterComposeSecond.gameObject.SetActive(false);

        // isInit is true, so the saved sort order is reused instead of advanced. This sort runs
        // before listComposeMon is cleared on the next line.
        SortMonsterComposeList(true);

        listComposeMon.Clear();

        goMonsterComposeSelect.SetActive(false);
        goMonsterComposeNext.SetActive(true);
        bMonCompose = false;
        eNowWork = CardCmd.eMonCompose;
        // [V1] is filled with the current selection count, which is 0 after the clear, and [V2]
        // with the 2 monsters a composition needs.
        SetTopDesc(true, (BData.GetStrings("UI0148").Replace("[V1]", listComposeMon.Count.ToString())).Replace("[V2]", 2+""));
    }

    /// <summary>
    /// Rebuilds the compose list in the saved sort order, or in the next order when isInit is
    /// false. Monsters already picked go into dedicated slots: the first uID in listComposeMon goes
    /// to monsterComposeFirst and any other selected uID goes to monsterComposeSecond. All
    /// remaining monsters go to pooled target cards.
    /// </summary>
    public void SortMonsterComposeList(bool isInit = false)
    {
        // Hides every pooled target card so that getMonsterComposeTarget hands them out again from
        // the start of the pool.
        for (int i = 0; i < listMonsterComposeTargetLists.Count; i++)
        {
            listMonsterComposeTargetLists[i].gameObject.SetActive(false);
        }
        // Scrolls the list back to its left edge so the newly sorted first card can be seen.
        ScrollRectMonsterComposeLists.horizontalNormalizedPosition = 0;

        var list = GC.GetPlayerMonsterList(true);

        //MonsterCard 배열을 SortKey에 맞게 다시 정렬 후 
        var sortArr = SortPlayersMonsters(txtMonsterComposeList, isInit, list, "monsterComposeList");


        //정렬된대로 게임오브젝트에 카드 붙여줌
        for (int i = 0; i < sortArr.Count; i++)
        {
            if (listComposeMon.Count > 0 && listComposeMon[0] == sortArr[i].data.uID)
            {
                monsterComposeFirst.InitUnitCard(CardCmd.eMonComposeItem, sortArr[i].data);
                monsterComposeFirst.isClick = true;
            }
            else if (listComposeMon.Contains(sortArr[i].data.uID))
            {
                var itemMon1 = GetMonsterListItem();
                monsterComposeSecond.InitUnitCard(CardCmd.eMonComposeItem, sortArr[i].data);
                monsterComposeSecond.isClick = true;
            }
            else
            {
                getMonsterComposeTarget().InitUnitCard(CardCmd.eMonComposeItem, sortArr[i].data);
            }


        }
        // Moves the scrolling list's left edge past whichever selected slot is showing, checking
        // the second slot before the first. If neither slot is shown, the edge goes back to 0. For
        // example, a second slot whose offsetMax.x is 200 puts the list's edge at 210.
        if (monsterComposeSecond.gameObject.activeSelf)
        {
            rtMonsterComposeLists.offsetMin = new Vector2(monsterComposeSecond.rtTransform.offsetMax.x * 1.05f, rtMonsterComposeLists.offsetMin.y);
        }
        else if (monsterComposeFirst.gameObject.activeSelf)
        {
            rtMonsterComposeLists.offsetMin = new Vector2(monsterComposeFirst.rtTransform.offsetMax.x * 1.1f, rtMonsterComposeLists.offsetMin.y);
        }
        else
        {
            rtMonsterComposeLists.offsetMin = new Vector2(0, rtMonsterComposeLists.offsetMin.y);
        }

        UIMgr.PlaySoundOneShot("DropScroll02");
    }

    /// <summary>
    /// Pool getter for compose target cards: it returns the first inactive card, or else clones
    /// element 0 under the same parent at the same local position and scale 1, then adds the clone
    /// to the pool. The list must hold at least one card. Callers rely on InitUnitCard making the
    /// card active; otherwise the same inactive card would be returned again.
    /// </summary>
    ScrollItemCard getMonsterComposeTarget()
    {
        for (int i = 0; i < listMonsterComposeTargetLists.Count; i++)
        {
            if (!listMonsterComposeTargetLists[i].gameObject.activeSelf)
            {
                return listMonsterComposeTargetLists[i];
            }
        }
        //프리팹에서 생성
        ScrollItemCard itemCard = null;
        GameObject goItem = GameObject.Instantiate<GameObject>(listMonsterComposeTargetLists[0].gameObject);
        RectTransform rtItem = goItem.transform as RectTransform;
        goItem.transform.SetParent(listMonsterComposeTargetLists[0].transform.parent, false);
        goItem.transform.localScale = new Vector2(1f, 1f);
        goItem.transform.localPosition = listMonsterComposeTargetLists[0].transform.localPosition;
        itemCard = goItem.GetComponent<ScrollItemCard>();
        listMonsterComposeTargetLists.Add(itemCard);
        return itemCard;
    }
    /// <summary>
    /// Fills the shared player card list for the command eCmd. It hides every pooled card, resets
    /// the buttons to only Select showing, then adds cards for the matching case. A command with no
    /// matching case leaves the list empty.
    /// </summary>
    public void InitPlayerCardList(CardCmd eCmd)
    {
        eCardSelectCmd = eCmd;
        srPlayerCardListScroll.horizontalNormalizedPosition = 0;
        //모든 리스트 감추기
        for (int i = 0; i < listPlayerCardItem.Count; i++)
        {
            listPlayerCardItem[i].gameObject.SetActive(false);
        }
        //사용될 버튼 이니셜라이즈
        goPlayerCardListSelect.SetActive(true);
        goPlayerCardListSkip.SetActive(false);
        goPlayerCardListNext.SetActive(false);
        mgrSortPlayerCardList.gameObject.SetActive(false);

        //카드 분류해서 생성    
        List<PlayerAreaData> playerList;
        List<PlayerMonsterData> listRoom;
        // The switch reads eCardSelectCmd, which equals eCmd at this point. The eMonCompose case
        // later changes it to eMonComposeItem.
        switch (eCardSelectCmd)
        {
            case CardCmd.eSpAstrologerMon:
                List<PlayerMonsterData> listMon = new List<PlayerMonsterData>();
                listMon.Add(GC.current.dataMW);
                var list = GC.GetPlayerMonsterList(true);
                // Orders monsters by number of skills, most first, after the Mawang that was
                // already added at the front.
                list.Sort((x, y) =>
                {
                    if (x.listSkill.Count > y.listSkill.Count)
                        return -1;
                    if (x.listSkill.Count < y.listSkill.Count)
                        return 1;
                    return 0;
                });
                listMon.AddRange(list);
                for (int i = 0; i < listMon.Count; i++)
                {
                    GetListItem().InitUnitCard(CardCmd.eSpAstrologerMon, listMon[i]);
                }
                break;
            case CardCmd.eRoomUpgrade:
                playerList = new List<PlayerAreaData>(GC.current.dictAreaBlueprint.Values);
                int cnt = 0;
                for (int i = 0; i < playerList.Count; i++)
                {
                    // Empty areas and the dark road are never offered as rooms. For upgrades,
                    // shrines and rooms already marked bRoomUpgrade are also skipped.
                    if (playerList[i].eRoomID.Equals(RoomKey.eNone) || playerList[i].eRoomID.Equals(RoomKey.eDarkRoad))
                        continue;

                    if (BData.GetRoom(playerList[i].eRoomID).eRoomType.Equals(RoomType.eShrine))
                        continue;

                    if (playerList[i].bRoomUpgrade)
                        continue;

                    GetListItem().InitRoomCard(CardCmd.eRoomUpgradeItem, playerList[i]);
                    cnt++;
                }

                goPlayerCardListSkip.SetActive(true);
                // When no room qualifies, the Select button is hidden and a message is shown,
                // which leaves Skip as the only way forward.
                if (cnt == 0)
                {
                    SetMiddleDesc(true, BData.GetStrings("UI0181"));
                    goPlayerCardListSelect.SetActive(false);
                }
                SetTopDesc(true, BData.GetStrings("UI0051"));

                break;
            case CardCmd.eMonUpgrade:
                List<SortMgr.SortType> listSortType = new List<SortMgr.SortType>();
                listSortType.Add(SortMgr.SortType.eHP);
                listSortType.Add(SortMgr.SortType.eAtk);
                listSortType.Add(SortMgr.SortType.eDef);
                listSortType.Add(SortMgr.SortType.eLv);
                listSortType.Add(SortMgr.SortType.eGrade);
                listSortType.Add(SortMgr.SortType.eGet);
                // Sets the six sort orders the sort manager cycles through, starting from eNone.
                // RefreshTrainingMonsterList then builds the cards using the manager's current
                // order.
                mgrSortPlayerCardList.Init(listSortType, SortMgr.SortType.eNone);

                RefreshTrainingMonsterList();
                SetTopDesc(true, BData.GetStrings("UI0050"));
                break;
            case CardCmd.eRoomChange:
                playerList = new List<PlayerAreaData>(GC.current.dictAreaBlueprint.Values);
                for (int i = 0; i < playerList.Count; i++)
                {
                    if (playerList[i].eRoomID.Equals(RoomKey.eNone) || playerList[i].eRoomID.Equals(RoomKey.eDarkRoad))
                        continue;

                    GetListItem().InitRoomCard(CardCmd.eRoomChangeItem, playerList[i]);
                }
                break;
            case CardCmd.eRoomDestroy:
                playerList = new List<PlayerAreaData>(GC.current.dictAreaBlueprint.Values);
                for (int i = 0; i < playerList.Count; i++)
                {
                    if (playerList[i].eRoomID.Equals(RoomKey.eNone) || playerList[i].eRoomID.Equals(RoomKey.eDarkRoad))
                        continue;

                    GetListItem().InitRoomCard(CardCmd.eRoomDestroyItem, playerList[i]);
                }
                break;
            case CardCmd.eRelicDestroy:
                List<RelicKey> listRelic = new List<RelicKey>(GC.current.dictRelic.Keys);
                for (int i = 0; i < listRelic.Count; i++)
                {
                    if (!GC.CheckRelic(listRelic[i]))
                        continue;

                    GetListItem().InitRelicCard(CardCmd.eRelicDestroyItem, listRelic[i]);
                }
                break;
            case CardCmd.eMonCompose:
                listRoom = GC.GetPlayerMonsterList(true);
                for (int i = 0; i < listRoom.Count; i++)
                {
                    GetListItem().InitUnitCard(CardCmd.eMonComposeItem, listRoom[i]);
                }
                //몬스터 합성버튼같은거 보이게하기
                goPlayerCardListNext.SetActive(true);
                goPlayerCardListSelect.SetActive(false);
                bMonCompose = false;
                // The selection mode becomes eMonComposeItem, and eNowWork records that a compose
                // is in progress.
                eCardSelectCmd = CardCmd.eMonComposeItem;
                eNowWork = CardCmd.eMonCompose;
                break;
            case CardCmd.eMonDestroy:
            case CardCmd.eMonChange:
            case CardCmd.eMonPromote:
                // Maps each list command to the item command its cards use; for example,
                // eMonDestroy becomes eMonDestroyItem.
                CardCmd eCmdList = eCardSelectCmd;
                if (eCardSelectCmd == CardCmd.eMonDestroy)
                {
                    eCmdList = CardCmd.eMonDestroyItem;
                }
                else if (eCardSelectCmd == CardCmd.eMonChange)
                {
                    eCmdList = CardCmd.eMonChangeItem;
                }
                else if (eCardSelectCmd == CardCmd.eMonPromote)
                {
                    eCmdList = CardCmd.eMonPromoteItem;
                }

                listRoom = GC.GetPlayerMonsterList(true);
                for (int i = 0; i < listRoom.Count; i++)
                {
                    GetListItem().InitUnitCard(eCmdList, listRoom[i]);
                }
                break;
        }
        AllCardUnClick();
    }

    /// <summary>
    /// Moves the sort manager to its next order. The list is rebuilt only while monster upgrade is
    /// the current mode, since the other lists are not sorted by this manager.
    /// </summary>
    public void SortPlayerCardList()
    {
        mgrSortPlayerCardList.Next();
        if(eCardSelectCmd == CardCmd.eMonUpgrade || eCardSelectCmd == CardCmd.eMonUpgradeItem)
        {
            RefreshTrainingMonsterList();
        }
    }

    ///<summary> 몬스터 강화 선택시, 강화했던 몬스터 제외하고 리로드된다 </summary>
    public void RefreshTrainingMonsterList()
    {
        // Clears the current highlight and selection before the cards beneath them are hidden and
        // reused.
        AllCardUnClick();
        SetSelectItem(ItemType.eNone, null, true);

        for (int i = 0; i < listPlayerCardItem.Count; i++)
        {
            if (listPlayerCardItem[i].gameObject.activeSelf)
            {
                listPlayerCardItem[i].gameObject.SetActive(false);
            }
        }

        var listRoom = GC.GetPlayerMonsterList(true);
        // Sorts the fetched list in place by the manager's current order, before the cards are
        // created from it.
        mgrSortPlayerCardList.Sort(listRoom);
        int id = 0;
        for (int i = 0; i < listRoom.Count; i++)
        {
            // Monsters already marked bUpgrade are left out. id counts the cards shown, and when
            // it is 0 a message replaces the Select button.
            if (!listRoom[i].bUpgrade)
            {
                GetListItem().InitUnitCard(CardCmd.eMonUpgradeItem, listRoom[i]);
                id++;
            }
        }
        goPlayerCardListSkip.SetActive(true);
        mgrSortPlayerCardList.gameObject.SetActive(true);
        if(id == 0)
        {
            SetMiddleDesc(true, BData.GetStrings("UI0182"));
            goPlayerCardListSelect.SetActive(false);
        }
    }

    /// <summary>
    /// Pool getter for listMonsterLists, using the same reuse-or-clone rule as
    /// getMonsterComposeTarget. It needs element 0 to exist so that it can clone it.
    /// </summary>
    ScrollItemCard GetMonsterListItem()
    {
        ScrollItemCard itemCard = null;
        for (int i = 0; i <listMonsterLists.Count; i++)
        {
            if (!listMonsterLists[i].gameObject.activeSelf)
            {
                return listMonsterLists[i];
            }
        }
        //프리팹에서 생성
        GameObject goMonsterCard = GameObject.Instantiate<GameObject>(listMonsterLists[0].gameObject);
        RectTransform rtMonsterCard = goMonsterCard.transform as RectTransform;
        goMonsterCard.transform.SetParent(listMonsterLists[0].transform.parent, false);
        goMonsterCard.transform.localScale = new Vector2(1f, 1f);
        goMonsterCard.transform.localPosition = listMonsterLists[0].transform.localPosition;
        itemCard = goMonsterCard.GetComponent<ScrollItemCard>();
        listMonsterLists.Add(itemCard);
        return itemCard;
    }
    /// <summary>
    /// Pool getter for listMWComposeMon, using the same reuse-or-clone rule. It needs element 0 to
    /// exist.
    /// </summary>
    ScrollItemCard GetMWComposeItem()
    {
        ScrollItemCard itemCard = null;
        for (int i = 0; i < listMWComposeMon.Count; i++)
        {
            if (!listMWComposeMon[i].gameObject.activeSelf)
            {
                return listMWComposeMon[i];
            }
        }
        //프리팹에서 생성
        GameObject itemObj = GameObject.Instantiate<GameObject>(listMWComposeMon[0].gameObject);
        RectTransform rtMonsterCard = itemObj.transform as RectTransform;
        itemObj.transform.SetParent(listMWComposeMon[0].transform.parent, false);
        itemObj.transform.localScale = new Vector2(1f, 1f);
        itemObj.transform.localPosition = listMWComposeMon[0].transform.localPosition;
        itemCard = itemObj.GetComponent<ScrollItemCard>();
        listMWComposeMon.Add(itemCard);
        return itemCard;
    }

    /// <summary>
    /// Pool getter for listPlayerCardItem, the pool behind InitPlayerCardList and
    /// RefreshTrainingMonsterList. Cards are cloned from element 0 when none is inactive.
    /// </summary>
    ScrollItemCard GetListItem()
    {
        ScrollItemCard itemCard = null;
        for (int i = 0; i < listPlayerCardItem.Count; i++)
        {
            if (!listPlayerCardItem[i].gameObject.activeSelf)
            {
                return listPlayerCardItem[i];
            }
        }
        //프리팹에서 생성
        GameObject goPlayerCard = GameObject.Instantiate<GameObject>(listPlayerCardItem[0].gameObject);
        RectTransform rtPlayerCard = goPlayerCard.transform as RectTransform;
        goPlayerCard.transform.SetParent(listPlayerCardItem[0].transform.parent, false);
        goPlayerCard.transform.localScale = new Vector2(1f, 1f);
        goPlayerCard.transform.localPosition = listPlayerCardItem[0].transform.localPosition;
        itemCard = goPlayerCard.GetComponent<ScrollItemCard>();
        listPlayerCardItem.Add(itemCard);
        return itemCard;
    }

    /// <summary>
    /// Pool getter for the store cards, using the same reuse-or-clone rule. Here the clone is
    /// placed through its RectTransform.
    /// </summary>
    ScrollItemActionStore GetStoreItem()
    {
        ScrollItemActionStore itemCard = null;
        for (int i = 0; i < listStoreCard.Count; i++)
        {
            if (!listStoreCard[i].gameObject.activeSelf)
            {
                return listStoreCard[i];
            }
        }
        //프리팹에서 생성
        GameObject goPlayerCard = GameObject.Instantiate<GameObject>(listStoreCard[0].gameObject);
        RectTransform rtPlayerCard = goPlayerCard.transform as RectTransform;
        rtPlayerCard.SetParent(listStoreCard[0].transform.parent, false);
        rtPlayerCard.localScale = new Vector2(1f, 1f);
        rtPlayerCard.localPosition = listStoreCard[0].transform.localPosition;
        itemCard = goPlayerCard.GetComponent<ScrollItemActionStore>();
        listStoreCard.Add(itemCard);
        return itemCard;
    }

    public void NextDay()
    {
        // If battle rewards are still unclaimed, a "NextDay" confirmation is shown instead of
        // moving on.
        bBattleRewardEnd = GC.listBattleReward.Count == 0;
        if (!bBattleRewardEnd)
        {
            SetYesOrNo("NextDay", BData.GetStrings("UI0115"));
            return;
        }
        PlaySoundOneShot("Sword confirm");
        NextScene();
    }

    /// <summary>
    /// Fades the black overlay from transparent to opaque over fFadeIn seconds and shows the
    /// boss-defeat line. It then applies the boss-win results to GC and reloads the defence scene.
    /// </summary>
    IEnumerator EndBossBattle(float fFadeIn, float fFadeOut)
    {
        //검은 화면으로 마왕 사망씬 만들기
        float fTimer = 0;
        float fRate = 0;
        Color clTemp = imgTempBossEndBlack.color;
        clTemp.a = 0;
        // The fade uses unscaled time so it still runs while the game is paused. The timer is
        // clamped to fFadeIn so the final frame reaches alpha 1 exactly and the Equals check ends
        // the loop. For example, with fFadeIn 0.5 and 0.2-second frames, alpha goes 0.4, 0.8, then
        // 1. When fFadeIn is 0 or below, the loop is skipped and the overlay keeps its existing
        // colour.
        while (fFadeIn > 0)
        {
            fTimer = Mathf.Min(fTimer + Time.unscaledDeltaTime, fFadeIn);
            fRate = fTimer / fFadeIn;
            clTemp.a = fRate;
            imgTempBossEndBlack.color = clTemp;

            if (fTimer.Equals(fFadeIn)) break;

            yield return null;
        }
        txtTempBossEnd.gameObject.SetActive(true);
        // The boss number shown is nBossBattle plus 1, read before the eBossBattle counter is
        // increased below.
        txtTempBossEnd.text = "\"" + BData.GetStrings("UI0097").Replace("[1]", (GC.nBossBattle + 1).ToString()) + "\"";
        // This pause uses WaitForSeconds, which follows the scaled game time, unlike the fade
        // above.
        yield return new WaitForSeconds(1f);

        //전투 화면으로 돌아가기
        GC.HealMawangByRate(1f);
        GC.AddInt(ValueKey.eBossBattle, 1);
        // A boss beaten in a challenge run clears the challenge at its difficulty, when higher.
        if (GC.isPlayingChallenge(GC.current.eChallengeBatteKey) && !GC.CheckChallengeBattleClear(GC.current.eChallengeBatteKey, GC.current.nChallengeBattleDiff))
            GC.current.dictChallengeClear[GC.current.eChallengeBatteKey] = GC.current.nChallengeBattleDiff;
        GPGSMgr.single.CheckAchievement();
        GC.SetActionTree();
        ChangeScene("2_Defence", 1f, 2f, Color.black);
    }

    public void SkipCardSelect()
    {
        UIMgr.PlaySoundOneShot("Pickup&Clicks114_btClick");
        SetYesOrNo("SkipRewardSelect", BData.GetStrings("UI0176"));
    }

    public void BuyStoreItem()
    {
        // objSeleItem must be the store card selected at this point, because the cast here has no
        // type check.
        ScrollItemActionStore item = (ScrollItemActionStore)objSeleItem;
        long uPrice = item.uPrice;
        // These three store entries cost nothing.
        if (item.data.eKey == ActionStoreKey.eRoomModi || item.data.eKey == ActionStoreKey.eMonModi || item.data.eKey == ActionStoreKey.eMonSale)
            uPrice = 0;
        if (GC.nRefGold < uPrice)
            return;

        // Purchase counters are increased before LoadActionCardStore runs, because that method
        // uses the eStoreBuyBuild and eStoreBuyEgg counts as random seeds. For example, the first
        // egg bought seeds with 1.
        switch (item.data.eKey)
        {
            case ActionStoreKey.eBuildPack:
                GC.AddInt(ValueKey.eStoreBuyBuild, 1);
                break;
            case ActionStoreKey.eEgg:
                GC.AddInt(ValueKey.eStoreBuyEgg, 1);
                //이벤트퀘 갱신용
                GC.SetQuestFail(QuestType.eNoCultureSurvival);
                break;
            case ActionStoreKey.eMonCompose:
                GC.AddInt(ValueKey.eStoreBuyMonCompose, 1);
                break;
            case ActionStoreKey.eMWCompose:
                GC.AddInt(ValueKey.eStoreBuyMWCompose, 1);
                break;
        }

        GC.current.eLastActionStoreItem = item.data.eKey;

        LoadActionCardStore(item.data.eKey);

        PlaySoundOneShot("se_108_gold");
        // Gold is taken only after the action has loaded, and the store list is then rebuilt and
        // saved.
        GC.nGold -= uPrice;
        InitStoreList(GC.eBattleType);

        SaveData();
    }

    /// <summary>
    /// Opens the UI for a store entry. Card-selector entries are queued in GC.listCardSelector:
    /// build packs are added at the end, and eggs are put at the front so they come before any
    /// selections already waiting.
    /// </summary>
    public void LoadActionCardStore(ActionStoreKey eKey)
    {
        switch (eKey)
        {
            case ActionStoreKey.eMonSale:
                SettingUI(UIActionType.eMonsterSale);
                break;
            case ActionStoreKey.eMonModi:
                SetSelectItem(ItemType.eNone, null, true);
                btnSpecialMonsterModiSelect.interactable = false;
                RefreshMonsterSpecialModiList();
                SettingUI(UIActionType.eMonsterSpeicalModiList);
                break;
            case ActionStoreKey.eRoomModi:
                SetSelectItem(ItemType.eNone, null, true);
                btnSpecialModiSelect.interactable = false;
                RefreshRoomSpecialModiList();
                SettingUI(UIActionType.eRoomSpecialModiList);
                break;
            case ActionStoreKey.eBuildPack:
                // Seeding with the purchase count makes each purchase number draw the same way
                // every time.
                GC.SetRandomSeed(RandomKey.eActionStoreBuildPack, GC.GetInt(ValueKey.eStoreBuyBuild));
                GC.listCardSelector.Add("eRoom,3");
                SettingUI(UIActionType.eCardSelector);
                break;
            case ActionStoreKey.eEgg:
                GC.SetRandomSeed(RandomKey.eActionStoreEgg, GC.GetInt(ValueKey.eStoreBuyEgg));
                if (GC.listCardSelector.Count == 0)
                {
                    GC.listCardSelector.Add("eCulture,3");
                }
                else
                {
                    GC.listCardSelector.Insert(0, "eCulture,3");
                }
                SettingUI(UIActionType.eCardSelector);
                break;
            case ActionStoreKey.eMonCompose:
                listComposeMon.Clear();
                // If a monster composition is already finished, the monster set view opens instead
                // of the compose list.
                if (GC.current.bFinishMonsterCompose)
                {
                    SettingUI(UIActionType.eMonsterSet);
                }
                else
                {
                    SettingUI(UIActionType.eMonsterCompose);
                    InitMonsterComposeList();
                }
                break;
            case ActionStoreKey.eMWCompose:
                listComposeMon.Clear();
                SettingUI(UIActionType.eCompareAndList);
                // The Mawang is shown as the detail card, with compose items to pick from. [V1]
                // starts at 0 because of the clear above, against the 2 required.
                InitCompareList(CardCmd.eUnitDetail, GC.current.dataMW, CardCmd.eMWComposeItem, false);
                SetTopDesc(true, (BData.GetStrings("UI0155").Replace("[V1]", listComposeMon.Count.ToString())).Replace("[V2]", 2 + ""));
                break;
        }
    }

    /// <summary>
    /// Resets the skill change screen for data. It clears the picked skills, sets the price to 0
    /// and hides the confirm button, then lays out one item per current skill. Each item is flagged
    /// when the skill is one of the unit's starting skills.
    /// </summary>
    public void InitUnitSkillChangeUI(PlayerMonsterData data)
    {
        SetTopDesc(true, BData.GetStrings("UI0270"));

        listSeleCngItem.Clear();
        dataSkillCngMon = data;
        itemSkillCngUnit.InitUnitCard(CardCmd.ePlayerMonsterDetail, dataSkillCngMon);
        textChangeUnitSkillPrice.text = "0";
        goSkillCng.SetActive(false);

        for (int i = 0; i < listSkillCngItem.Count; i++)
        {
            listSkillCngItem[i].gameObject.SetActive(false);
        }
        List<SkillKey> listFirstSkill = new List<SkillKey>();
        listFirstSkill.AddRange(BData.GetUnit(data.sID).listStartSkill);
        List<SkillKey> listCurSKill = new List<SkillKey>();
        listCurSKill.AddRange(data.listSkill);
        for (int i=0;i< listCurSKill.Count;i++)
        {
            if (listFirstSkill.Contains(listCurSKill[i]))
            {
                // The index i is stored in the item as nIdx, and OnChangeSkill uses it to replace
                // that slot in data.listSkill.
                nextSkillChnItem.InitItem(listCurSKill[i], i, true);
            }
            else
            {
                nextSkillChnItem.InitItem(listCurSKill[i], i, false);
            }

        }
    }

    /// <summary>
    /// Adds or removes a picked skill item and updates the price for the new count. The confirm
    /// button shows only when at least one skill is picked and the player has enough gold.
    /// </summary>
    public void SelectChnageSkill(ScrollItemSkill item, bool bRemove = false)
    {
        if (bRemove)
        {
            listSeleCngItem.Remove(item);
        }
        else
        {
            listSeleCngItem.Add(item);
        }

        int price = GC.GetChangeUnitSkillPrice(listSeleCngItem.Count);
        textChangeUnitSkillPrice.text = listSeleCngItem.Count > 0 ? price.ToString() : "0";

        goSkillCng.SetActive(listSeleCngItem.Count > 0 && GC.nRefGold >= price);
    }

    /// <summary>
    /// Replaces each picked skill with a random one drawn from the learnable skills plus the
    /// player's unlocked skills. It then charges gold, starts the reveal animation and saves.
    /// </summary>
    public void OnChangeSkill()
    {
        if (GC.nRefGold < GC.GetChangeUnitSkillPrice(listSeleCngItem.Count))
            return;

        List<SkillKey> listSeleSKill = new List<SkillKey>();
        listSeleSKill.AddRange(BData.listLearableSkill);
        listSeleSKill.AddRange(GC.current.listUnlockSkill);

        // The seed is the number of earlier skill changes, so the results depend only on that
        // history. The count is raised after the loop by however many skills were changed.
        GC.SetRandomSeed(RandomKey.eChangeSkill, GC.GetInt(ValueKey.eChangeUnitSkill));
        //여기에서 ChangeItem리스트에 있는거만큼 랜덤으로 변경해야함
        for (int i=0;i< listSeleCngItem.Count; i++)
        {
            int idx = GC.GetRandom(0, listSeleSKill.Count);
            Debug.Log("random idx : " + idx);
            var key = listSeleSKill[idx];
            // Writes straight into the monster's skill list at the slot the item was built for.
            dataSkillCngMon.listSkill[listSeleCngItem[i].nIdx] = key;
            listSeleCngItem[i].SetChange(key);
        }
        GC.AddInt(ValueKey.eChangeUnitSkill, listSeleCngItem.Count);
        // The count just added makes GetChangeUnitSkillPrice(0) the price shown and checked above.
        GC.nGold -= GC.GetChangeUnitSkillPrice(0);
        textChangeUnitSkillPrice.text = "0";
        goSkillCng.SetActive(false);
        bUnitSkillChangeEnd = true;
        eNowWork = CardCmd.eMonSkillChange;
        // The animation still reads listSeleCngItem. The list is cleared only when the animation
        // ends and InitUnitSkillChangeUI runs, while SaveData below runs right away.
        StartCoroutine(ChangeSkillAni());

        SaveData();
    }

    /// <summary>
    /// Refreshes the unit card, then flips each changed item 0.1 seconds apart. After a 1-second
    /// pause it rebuilds the screen, which clears the picks.
    /// </summary>
    IEnumerator ChangeSkillAni()
    {
        itemSkillCngUnit.InitUnitCard(CardCmd.ePlayerMonsterDetail, dataSkillCngMon);
        for (int i = 0; i < listSeleCngItem.Count; i++)
        {
            listSeleCngItem[i].Changing();
            yield return new WaitForSeconds(0.1f);
        }
        yield return new WaitForSeconds(1f);
        InitUnitSkillChangeUI(dataSkillCngMon);
    }

    public void CancelChangeUnitSkill()
    {
        InitAstrologer();
    }

    /// <summary>
    /// Opens the astrologer's unit list. It resets the skill change seed to 0, clears the
    /// selection, lists the Mawang and monsters by skill count, and leaves Next showing instead of
    /// Select.
    /// </summary>
    public void InitAstrologer()
    {
        GC.SetRandomSeed(RandomKey.eChangeSkill, 0);
        SetSelectItem(ItemType.eUnit, null, true);
        SettingUI(UIActionType.eViewCardList);
        InitPlayerCardList(CardCmd.eSpAstrologerMon);
        obj.goPlayerCardListSelect.SetActive(false);
        obj.goPlayerCardListNext.SetActive(true);
        SetTopDesc(true, BData.GetStrings("UI0269"));
    }

    public void InitHeroUpgradeCard()
    {
        for (int i=0;i< listHeroUpgradeItem.Count; i++)
        {
            listHeroUpgradeItem[i].gameObject.SetActive(false);
        }
        var list = GC.listRandomHeroUpgrade;
        // Always shows the first three entries of GC.listRandomHeroUpgrade, so that list must hold
        // at least three.
        for (int i = 0; i < 3; i ++)
        {
            nextHeroUpgradeItem.InitHeroUpgradeCard(list[i], rtTopBoard,null);
        }
        goHeroUpgradeConfirm.SetActive(false);
    }

    /// <summary>
    /// Shows the chosen action tree card, taken from GC.current.eTaskTree at the given indices,
    /// while grTopbar is disabled, and moves the tree cards. Choosing the dealer fails the
    /// no-dealer survival quest.
    /// </summary>
    public void selectActionTree(TaskKey eKey, int nIdxX, int nIdxY, int loc)
    {
        grTopbar.enabled = false;
        selectActionCard.InitActionCard(CardCmd.eActionSelect, BData.GetAction(GC.current.eTaskTree[nIdxX,nIdxY]), nIdxX, nIdxY);
        actionTreeCanvas.SelectActionCard();
        actionTreeCanvas.moveCards(eKey, nIdxX, nIdxY, loc, selectActionCard);
        //이벤트퀘 갱신용
        if(eKey == TaskKey.eDealer)
        {
            GC.SetQuestFail(QuestType.eNoDearlerSurvival);
        }
    }

    /// <summary>
    /// Commits an action tree choice. It marks the point, records it as the last action point,
    /// advances the day, loads the action, adds dungeon gold, then refreshes the minimap and saves.
    /// </summary>
    public void SelectActionCard(TaskKey eKey, int nIdxX, int nIdxY)
    {
        GC.SetTaskTreePoint(nIdxX, nIdxY);
        GC.current.arrLastActionPoint = new int[,] { { nIdxX, nIdxY } };

        GC.nDay++;
        // N0 adds group separators and no decimals; for example, day 1234 shows as "D+1,234" in an
        // English culture.
        textDay.text = "D+" + GC.nDay.ToString("N0");

        LoadActionCard(eKey);

        if (eKey == TaskKey.eDungeon)
        {
            // The cast applies only to nDungeonVisitGold, which is then multiplied by the prisoner
            // count; for example, 15 gold with 3 prisoners adds 45.
            GC.nGold += (int)GC.nDungeonVisitGold * GC.current.dictPrisoner.Count;
        }

        SettingActionMiniMap();
        SaveData();
    }
}
