/*
 * Drives several dungeon panels of pageDefence: the task-tree mini map, the relic reward choice,
 * the prisoner list, a three-step torture setup, the dark dealer actions, and a set of card
 * animations run as coroutines on unscaled time. The torture steps share dataTempTorture and
 * nTortureProcessIdx. The Select methods write a choice into dataTempTorture and call InitTorture
 * to redraw. NextTorture and BackTorture move the step index, and StartTorture opens its popup
 * only once all three choices are set. The dark dealer flow runs InitDarkDealer, then
 * SelectDarkDealerItem, then OnConfirmDarkDealerItem, and these share eNowDarkDealerAction,
 * itemSelectDarkDealerItem and listSelectDarkDealerItem.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using CC;

public partial class pageDefence : UIMgr
{
    /// <summary>
    /// Rebuilds the mini map from scratch: every pooled image is hidden first, then one item is
    /// taken from nextMiniMapItem for each task-tree cell that is not a boss battle.
    /// </summary>
    public void SettingActionMiniMap()
    {
        for(int i=0; i< listMiniMapImg.Count; i++)
        {
            listMiniMapImg[i].gameObject.SetActive(false);
        }

        // Dimension 0 is used as x and dimension 1 as y, matching the order of the
        // GC.GetTaskCard(x, y) arguments below.
        int nKeyCntX = GC.current.eTaskTree.GetLength(0);
        int nCntY = GC.current.eTaskTree.GetLength(1);
        // Counts nCntY - 1 cells and gaps. With 5 rows, a cell height of 100 and spacing of 20,
        // this is 4*100 + 4*20 = 480.
        float fHeight = (glgMiniMapScroll.cellSize.y * (nCntY - 1)) +  (glgMiniMapScroll.spacing.y * (nCntY - 1));

        // Rows and columns are walked from the highest index down to 0, so the first item taken
        // belongs to the highest y and x.
        for (int y = nCntY - 1; y >= 0; y--)
        {
            for (int x = nKeyCntX - 1; x >= 0; x--)
            {
                TaskKey eKey = GC.GetTaskCard(x, y);
                // Boss battle cells take no item, so the number of items can be smaller than the
                // number of cells.
                if (eKey == TaskKey.eBossBattle) continue;

                ScrollItemMiniMap dataItem = nextMiniMapItem;
                // The second flag is true only in the eUnknownFate challenge and only for rows
                // more than one past GC.nNowTaskTreeY. The third flag marks the exact current
                // cell. The fourth is true for every row up to and including the current one.
                dataItem.Init(eKey,
                    (GC.current.eChallengeBatteKey == ChallengeBattleKey.eUnknownFate) 
                    && (y > GC.nNowTaskTreeY + 1),
                    y == GC.nNowTaskTreeY && x == GC.nNowTaskTreeX, 
                    y < GC.nNowTaskTreeY + 1
                    );
            }
        }

        // Adds a fixed 200 to the grid height. With the 480 from the example above, the content
        // becomes 680 high.
        float fRtMax = 200f + fHeight;
        rtMiniMapContent.sizeDelta = new Vector2(rtMiniMapContent.sizeDelta.x, fRtMax);

        float fContentHeight = srMiniMap.viewport.rect.height;

        // Offset of the current row: cell * Y + spacing * (Y - 1). With Y = 2, cell 100 and
        // spacing 20 this is 200 + 20 = 220. If the viewport is 400 high, the position is 220 /
        // (680 - 400), about 0.786.
        float fCurPos = ((glgMiniMapScroll.cellSize.y * GC.nNowTaskTreeY)+ (glgMiniMapScroll.spacing.y * (GC.nNowTaskTreeY-1)));
        miniMapPos = fCurPos / (fRtMax - fContentHeight);

        srMiniMap.verticalNormalizedPosition = miniMapPos;
    }

    /// <summary>
    /// Only stores the chosen relic and shows the confirm panel. The relic is granted later by
    /// GetBattleRewardRelic, which reads eSelectBattleResultRelicKey.
    /// </summary>
    public void SelectBattleRewardRelic(RelicKey eKey)
    {
        eSelectBattleResultRelicKey = eKey;
        itemBattleResultDecideCard.InitRelicCard(CardCmd.eRelicDetail, eKey);
        goBattleResultDecide.SetActive(true);
    }

    /// <summary>
    /// Acts on the relic stored by SelectBattleRewardRelic. Accepting grants it through obj and
    /// opens the card selector when GC.listCardSelector has entries. Giving up drops the eRelicOne
    /// reward instead. Both paths close the confirm panel.
    /// </summary>
    public void GetBattleRewardRelic(bool bGiveUp = false)
    {
        if (!bGiveUp)
        {
            obj.GetRelic(eSelectBattleResultRelicKey);

            if (GC.listCardSelector.Count > 0)
            {
                obj.SettingUI(UIActionType.eCardSelector, true, string.Empty);
            }
        }
        else
        {
            GC.listBattleReward.Remove(ItemType.eRelicOne);
        }

        goBattleResultDecide.SetActive(false);
    }

    public void ShowBattleInfo()
    {
        AddPage("PopupBattleInfo");
    }

    /// <summary>
    /// Reuses the monster-list panel to show prisoners. It retitles the panel, hides its sort
    /// control and moves the scroll area's left edge to 0, then hides every pooled card before
    /// filling the list again.
    /// </summary>
    public void InitPrisonerList()
    {
        textMonsterTitle.text = BData.GetStrings("ui_have_prisoner");
        // Title image width is (text width + 70) * 1.3. A title 100 wide gives 221.
        imgMonsterTitle.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, (textMonsterTitle.preferredWidth + 70f) * 1.3f);
        goPlayerMonsterListSort.gameObject.SetActive(false);
        RectTransform rt = (RectTransform)ScrollRectMonsterLists.transform;
        rt.offsetMin = new Vector2(0, rt.offsetMin.y);

        MWMonsterLists.gameObject.SetActive(false);

        for (int i = 0; i < listMonsterLists.Count; i++)
        {
            listMonsterLists[i].gameObject.SetActive(false);
        }

        ScrollRectMonsterLists.horizontalNormalizedPosition = 0f;

        // This view requests the list with false, whereas the torture and dark dealer lists below
        // request it with true.
        List<PlayerPrisonerData> listPrisoner = GC.GetPlayerPrisonerList(false);

        for (int i = 0; i < listPrisoner.Count; i++)
        {
            ScrollItemCard cardPrisoner = GetMonsterListItem();

            CardCmd eCmd = CardCmd.ePlayerPrisonerView;
            short sID = listPrisoner[i].sID;
            long uID = listPrisoner[i].uID;
            bool isTorture = listPrisoner[i].isTorture;

            // Prisoner cards here use scale 1 and carry each prisoner's isTorture flag. The
            // torture material cards use 0.8.
            cardPrisoner.InitPrisonerCard(eCmd, sID, uID, 1f, isTorture);
        }

        PlaySoundOneShot("DropScroll02");
    }

    /// <summary>
    /// Redraws the torture panel for the current step: 0 chooses a prisoner, 1 chooses a tool, 2
    /// chooses the monster that carries it out. Reads dataTempTorture without a null check, so one
    /// of the Select methods must have created it first.
    /// </summary>
    public void InitTorture()
    {
        for(int i=0; i< listTortureMaterialCard.Count; i++)
        {
            listTortureMaterialCard[i].gameObject.SetActive(false);
        }

        mgrSortTorture.gameObject.SetActive(false);

        // The next button shows on steps 0 and 1 and the start button only on step 2, which
        // matches NextTorture refusing to advance past 2.
        goNextTorture.SetActive(nTortureProcessIdx == 0 || nTortureProcessIdx == 1);
        goStartTorture.SetActive(nTortureProcessIdx == 2);

        // Shows "???" until a tool is chosen. After that it shows the tool's nDay, formatted with
        // N0 group separators.
        textTortureExpectDay.text = "D-\n" + ((dataTempTorture.eTortureKey == TortureToolKey.eNone) ? "???" : BData.GetTortureToolData(dataTempTorture.eTortureKey).nDay.ToString("N0"));
        // Each slot falls back to a placeholder sprite (slot_h, slot_t, slot_m) while its ID is 0
        // or its key is eNone.
        imgTorturePrisoner.sprite = (dataTempTorture.uPrisonerID == 0) ? ResourceMgr.GetEtcSprite("slot_h") : BData.GetUnit(GC.GetPlayerPrisoner(dataTempTorture.uPrisonerID).sID).imgIcon;
        imgTortureTool.sprite = (dataTempTorture.eTortureKey == TortureToolKey.eNone) ? ResourceMgr.GetEtcSprite("slot_t") : BData.GetTortureToolData(dataTempTorture.eTortureKey).icon;
        imgTorturer.sprite = (dataTempTorture.uTortureMonsterID == 0) ? ResourceMgr.GetEtcSprite("slot_m") : BData.GetUnit(GC.GetPlayerMonster(dataTempTorture.uTortureMonsterID).sID).imgIcon;
        imgTortureDefMental.fillAmount = 0f;

        if(nTortureProcessIdx == 0)
        {
            List<PlayerPrisonerData> listPrisoner = GC.GetPlayerPrisonerList(true);

            for(int i=0; i<listPrisoner.Count; i++)
            {
                // One card is taken from itemTortureMaterial per prisoner, and isClick marks the
                // prisoner already held in dataTempTorture.
                ScrollItemCard card = itemTortureMaterial;
                card.InitPrisonerCard(CardCmd.eMaterialPrisoner, listPrisoner[i].sID, listPrisoner[i].uID, 0.8f);
                card.isClick = dataTempTorture.uPrisonerID == listPrisoner[i].uID;
            }
        }
        else if(nTortureProcessIdx == 1)
        {
            // Candidate tools are the basic list followed by the unlocked list.
            List<TortureToolKey> listTorture = new List<TortureToolKey>();
            listTorture.AddRange(BData.listBasicTortureTool);
            listTorture.AddRange(GC.current.listUnlockTortureTool);

            for (int i=0; i<listTorture.Count; i++)
            {
                // Tools listed in GC.current.listUseTortureTool are left out of the choices.
                if (GC.current.listUseTortureTool.Contains(listTorture[i])) continue;

                TortureToolData tunnelData = BData.GetTortureToolData(listTorture[i]);

                ScrollItemCard card = itemTortureMaterial;
                card.InitSimpleCard(CardCmd.eMaterialTortureTool, tunnelData.strName, BData.GetStrings("ui_torturetool"), tunnelData.strDesc, tunnelData.icon, GC.vComposeCardSize, 0.8f, listTorture[i]);
                card.isClick = dataTempTorture.eTortureKey == listTorture[i];
            }
        }
        else if(nTortureProcessIdx == 2)
        {
            mgrSortTorture.gameObject.SetActive(true);

            RefreshTortureMonsterList(); 
        }

        // Runs on every step, so the mental gauge tracks whichever prisoner and tool are currently
        // chosen.
        RefreshTortureExpectMental(dataTempTorture);
    }

    /// <summary>
    /// Moves mgrSortTorture to its next sort order, then rebuilds the list in that order.
    /// </summary>
    public void SortTortureMonsterList()
    {
        mgrSortTorture.Next();
        RefreshTortureMonsterList();
    }

    /// <summary>
    /// Hides only the cards that are active, then lists the player monsters sorted by
    /// mgrSortTorture, marking the one already chosen as torturer. Called from step 2 of
    /// InitTorture and from SortTortureMonsterList.
    /// </summary>
    public void RefreshTortureMonsterList()
    {
        for (int i = 0; i < listTortureMaterialCard.Count; i++)
        {
            if (listTortureMaterialCard[i].gameObject.activeSelf)
                listTortureMaterialCard[i].gameObject.SetActive(false);
        }

        List<PlayerMonsterData> listData = GC.GetPlayerMonsterList(true);

        mgrSortTorture.Sort(listData);

        for (int i = 0; i < listData.Count; i++)
        {
            ScrollItemCard card = itemTortureMaterial;
            card.InitUnitCard(CardCmd.eMaterialTortureMonster, listData[i], null, false, 0, 0, 0, 0, -1f, 0.8f);

            card.isClick = dataTempTorture.uTortureMonsterID == listData[i].uID;
        }
    }
    
    /// <summary>
    /// Going back keeps everything already written into dataTempTorture, so choices are still
    /// marked when the player returns to a step. From step 0 the panel is left for the dungeon card
    /// selector.
    /// </summary>
    public void BackTorture()
    {
        if(nTortureProcessIdx == 0)
        {
            ReturnToDungeonCardSelector();
        }
        else
        {
            nTortureProcessIdx--;
            InitTorture();
        }
    }

    /// <summary>
    /// Advances only when the current step has a choice: a prisoner ID above 0 for step 0, or a
    /// tool other than eNone for step 1.
    /// </summary>
    public void NextTorture()
    {
        if (nTortureProcessIdx == 2) return;

        if (nTortureProcessIdx == 0 && dataTempTorture.uPrisonerID <= 0) return;
        if (nTortureProcessIdx == 1 && dataTempTorture.eTortureKey == TortureToolKey.eNone) return;

        nTortureProcessIdx++;
        InitTorture();
    }

    /// <summary>
    /// Creates dataTempTorture on first use. When bNull is true the prisoner is cleared to 0 and
    /// uID is ignored.
    /// </summary>
    public void SelectTorturePrisoner(long uID, bool bNull = false)
    {
        if (dataTempTorture == null)
        {
            dataTempTorture = new PlayerTortureData();
        }

        if (bNull)
        {
            dataTempTorture.uPrisonerID = 0L;
        }
        else
        {
            dataTempTorture.uPrisonerID = uID;
        }

        InitTorture();
    }

    /// <summary>
    /// Same pattern as SelectTorturePrisoner, but for the tool. Clearing resets it to eNone.
    /// </summary>
    public void SelectTortureTool(TortureToolKey eKey, bool bNull = false)
    {
        if (dataTempTorture == null)
        {
            dataTempTorture = new PlayerTortureData();
        }

        if (bNull)
        {
            dataTempTorture.eTortureKey = TortureToolKey.eNone;
        }
        else
        {
            dataTempTorture.eTortureKey = eKey;
        }

        InitTorture();
    }

    /// <summary>
    /// Fills two gauges. imgTortureDefMental shows the current mental ratio and
    /// imgTortureExpectMental the expected ratio after torture. All gauges are reset first, so a
    /// null data value leaves them empty.
    /// </summary>
    public void RefreshTortureExpectMental(PlayerTortureData data)
    {
        imgTortureExpectMental.fillAmount = 0f;
        imgTortureDefMental.fillAmount = 0f;
        imgTortureExpectEffect.gameObject.SetActive(false);

        if (data == null) return;

        int nDmgValue = 0;
        int nMental = 0;
        int nMaxMental = 0;
        int nEffect = -1;
        float fExpectMental = 0f;
        float fMental = 0f;
        PlayerPrisonerData prisoner = null;
        bool bSuccess = false;

        if (data.uPrisonerID > 0)
        {
            prisoner = GC.GetPlayerPrisoner(data.uPrisonerID);

            if (prisoner != null)
            {
                nMental = prisoner.nMental;
                nMaxMental = prisoner.nMaxMental;
                nDmgValue = prisoner.nDmgMental;
                // Current ratio: with nMental 80 and nMaxMental 100, fMental is 0.8.
                fMental = (float)nMental / (float)nMaxMental;
            }
        }

        if (data.eTortureKey != TortureToolKey.eNone && prisoner != null)
        {
            nEffect = BData.GetTortureEffect(prisoner.sID, data.eTortureKey);
            // The expected damage is only worked out when GC.GetExperienceTorture returns true for
            // this prisoner and effect.
            bSuccess = GC.GetExperienceTorture(prisoner.sID, nEffect);
            if (bSuccess)
            {
                // Expected remaining mental = nMental - (nDmgMental + round(tool damage * (1 +
                // bonus))). With 80, 10, damage 20 and bonus 0.5: 80 - (10 + 30) = 40, giving a
                // ratio of 0.4.
                int dmgValue = nMental - (nDmgValue + Mathf.RoundToInt(GC.GetTortureDmgValue(data.eTortureKey, nEffect) * (1f + GC.GetTortureDmgBonus(data.eTortureKey))));
                // Clamps at 0, so the expected gauge never goes negative.
                dmgValue = dmgValue < 0 ? 0 : dmgValue;
                fExpectMental = (float)dmgValue / (float)nMaxMental;
            }
        }

        // With both a prisoner and a tool chosen: on failure the expect gauge shows the current
        // ratio and the def gauge is empty. On success the def gauge shows the current ratio and
        // the expect gauge shows what remains. The effect icon is "tl_" plus nEffect, or "tl_0" on
        // failure.
        if (data.uPrisonerID > 0 && data.eTortureKey != TortureToolKey.eNone)
        {
            if (!bSuccess)
            {
                imgTortureExpectMental.fillAmount = fMental;
                imgTortureDefMental.fillAmount = 0f;
            }
            else
            {
                imgTortureDefMental.fillAmount = fMental;
                imgTortureExpectMental.fillAmount = fExpectMental;
            }

            imgTortureExpectEffect.gameObject.SetActive(true);
            imgTortureExpectEffect.sprite = bSuccess ? ResourceMgr.GetEtcSprite("tl_" + nEffect) : ResourceMgr.GetEtcSprite("tl_0");
        }
        else if (data.uPrisonerID > 0)
        {
            imgTortureExpectMental.fillAmount = fMental;
            imgTortureDefMental.fillAmount = 0f;
        }
    }

    /// <summary>
    /// Same pattern as SelectTorturePrisoner, for the torturer monster ID.
    /// </summary>
    public void SelectTortureMosnter(long uID, bool bNull = false)
    {
        if (dataTempTorture == null)
        {
            dataTempTorture = new PlayerTortureData();
        }

        if (bNull)
        {
            dataTempTorture.uTortureMonsterID = 0L;
        }
        else
        {
            dataTempTorture.uTortureMonsterID = uID;
        }

        InitTorture();
    }

    /// <summary>
    /// Does nothing unless the prisoner, the tool and the torturer are all set. The popup receives
    /// dataTempTorture itself.
    /// </summary>
    public void StartTorture()
    {
        if (dataTempTorture == null) return;
        if (dataTempTorture.uPrisonerID <= 0) return;
        if (dataTempTorture.eTortureKey == TortureToolKey.eNone) return;
        if (dataTempTorture.uTortureMonsterID <= 0) return;

        PopupTorture page = (PopupTorture)AddPage("PopupTorture");
        page.InitStart(dataTempTorture);
    }

    /// <summary>
    /// Records which action is open and clears the multi-selection, then hides all store cards and
    /// lists candidates with their prices. Consciousness lists monsters; decadence and sacrifice
    /// list prisoners. Any other command leaves the list empty. itemSelectDarkDealerItem is not
    /// reset here.
    /// </summary>
    public void InitDarkDealer(CardCmd cardcmd)
    {
        eNowDarkDealerAction = cardcmd;

        listSelectDarkDealerItem.Clear();
        btnDarkDealerSelect.interactable = false;

        for (int i = 0; i < listDarkStoreCard.Count; i++)
        {
            listDarkStoreCard[i].gameObject.SetActive(false);
        }

        if (cardcmd == CardCmd.eMonConsciousness)
        {
            SetTopDesc(true, BData.GetStrings("ui_consciousness_action_desc"));

            List<PlayerMonsterData> listPlayerMonster = new List<PlayerMonsterData>();
            // The monster list is copied into a new list before cards are built from it.
            listPlayerMonster.AddRange(GC.GetPlayerMonsterList(true));

            for (int i = 0; i < listPlayerMonster.Count; i++)
            {
                ScrollItemDarkStore card = nextDarkStoreCard;
                card.InitStoreItem(cardcmd, listPlayerMonster[i], GC.GetConsciousnessPrice(listPlayerMonster[i].sID));
            }
        }
        else if (cardcmd == CardCmd.ePrisonerDeca)
        {
            SetTopDesc(true, BData.GetStrings("ui_decadence_action_desc"));

            List<PlayerPrisonerData> listPrisoner = GC.GetPlayerPrisonerList(true);

            for (int i = 0; i < listPrisoner.Count; i++)
            {
                ScrollItemDarkStore card = nextDarkStoreCard;
                card.InitStoreItem(cardcmd, listPrisoner[i], GC.GetDecadencePrice(listPrisoner[i].sID));
            }
        }
        else if (cardcmd == CardCmd.ePrisonerSacrifice)
        {
            SetTopDesc(true, BData.GetStrings("ui_sacrifice_action_desc"));

            List<PlayerPrisonerData> listPrisoner = GC.GetPlayerPrisonerList(true);

            for (int i = 0; i < listPrisoner.Count; i++)
            {
                ScrollItemDarkStore card = nextDarkStoreCard;
                card.InitStoreItem(cardcmd, listPrisoner[i], GC.GetSacrificePrice(listPrisoner[i].sID));
            }
        }
    }

    /// <summary>
    /// Consciousness and decadence are single-select, and sacrifice is multi-select. The confirm
    /// button is disabled first and enabled again only when the selection is valid.
    /// </summary>
    public void SelectDarkDealerItem(ScrollItemDarkStore item, bool bNull = false)
    {
        btnDarkDealerSelect.interactable = false;

        if (eNowDarkDealerAction == CardCmd.eMonConsciousness ||
            eNowDarkDealerAction == CardCmd.ePrisonerDeca)
        {
            if (bNull)
            {
                // Deselecting in single-select mode clears the choice and leaves the confirm
                // button disabled.
                itemSelectDarkDealerItem = null;
                return;
            }

            itemSelectDarkDealerItem = item;

            // Unclicks every other active card so that only one stays selected.
            for(int i=0; i<listDarkStoreCard.Count; i++)
            {
                if (!listDarkStoreCard[i].gameObject.activeSelf) continue;

                if (itemSelectDarkDealerItem != listDarkStoreCard[i])
                {
                    listDarkStoreCard[i].OnUnClick();
                }
            }

            int nPrice = 0;

            if (eNowDarkDealerAction == CardCmd.eMonConsciousness)
            {
                nPrice = GC.GetConsciousnessPrice(itemSelectDarkDealerItem.dataMonster.sID);
            }
            else if (eNowDarkDealerAction == CardCmd.ePrisonerDeca)
            {
                nPrice = GC.GetDecadencePrice(itemSelectDarkDealerItem.dataPrisoner.sID);
            }

            // Enabled only if GC.uSoul covers the price of the selected item.
            btnDarkDealerSelect.interactable = GC.uSoul >= nPrice;
        }
        else if (eNowDarkDealerAction == CardCmd.ePrisonerSacrifice)
        {
            if (bNull)
            {
                // Sacrifice adds or removes the card in listSelectDarkDealerItem, and confirm is
                // allowed once at least one card is held.
                listSelectDarkDealerItem.Remove(item);
            }
            else
            {
                listSelectDarkDealerItem.Add(item);
            }

            btnDarkDealerSelect.interactable = listSelectDarkDealerItem.Count > 0;
        }
    }

    /// <summary>
    /// Disables the button, then sends the confirm to the handler for the open action. Each branch
    /// returns without acting if nothing is selected. Sacrifice passes false so the soul cap check
    /// in OnSacrifice runs.
    /// </summary>
    public void OnConfirmDarkDealerItem()
    {
        btnDarkDealerSelect.interactable = false;

        if (eNowDarkDealerAction == CardCmd.eMonConsciousness)
        {
            if (itemSelectDarkDealerItem == null) return;

            OnConsciousness(itemSelectDarkDealerItem.dataMonster);
        }
        else if (eNowDarkDealerAction == CardCmd.ePrisonerDeca)
        {
            if (itemSelectDarkDealerItem == null) return;

            OnDecadence(itemSelectDarkDealerItem.dataPrisoner);
        }
        else if (eNowDarkDealerAction == CardCmd.ePrisonerSacrifice)
        {
            if (listSelectDarkDealerItem.Count == 0) return;

            OnSacrifice(false);
        }
    }

    /// <summary>
    /// Turns a prisoner into a player monster. It returns early if GC.uRefSoul is below the price.
    /// It then seeds the eDecadence random source and rolls against how much mental the prisoner
    /// has lost.
    /// </summary>
    public void OnDecadence(PlayerPrisonerData data)
    {
        if (GC.uRefSoul < GC.GetDecadencePrice(data.sID)) return;

        float fRatio = (float)data.nMental / (float)data.nMaxMental;
        GC.SetRandomSeed(RandomKey.eDecadence);
        float fRandom = GC.GetRandom(0f, 1f);
        short sID = 0;

        // The chance of the +10000 ID grows as mental falls. At 30/100 mental, fRatio is 0.3, so
        // any roll up to 0.7 takes this branch.
        if (1f - fRatio >= fRandom)
        {
            sID = (short)(data.sID + 10000);
        }
        else
        {
            int nGrade = BData.GetUnit(data.sID).byGrade;
            List<UnitData> listMonster = BData.GetMonsterByGrade((byte)nGrade, BData.GetUnit(data.sID).byGrade);

            // If no monster exists at the prisoner's grade, the grade is lowered one step at a
            // time until the lookup returns something.
            while (listMonster.Count == 0)
            {
                nGrade--;
                listMonster = BData.GetMonsterByGrade((byte)nGrade, BData.GetUnit(data.sID).byGrade);
            }

            sID = listMonster[GC.GetRandom(0, listMonster.Count)].sID;
        }

        long uID = GC.CreateNewPlayerMonster(GC.GetNewPlayerMonsterData(sID));

        // Copied before the prisoner is removed, so the grade lookup and the change animation
        // below still have its data.
        PlayerPrisonerData prevPrisoner = data.copy;

        GC.RemovePlayerPrisoner(data.uID);
        GC.uSoul -= GC.GetDecadencePrice(data.sID);

        // Adds grade + 1, so a grade 2 prisoner adds 3.
        GC.nTotalFalledHeroGrade += BData.GetUnit(prevPrisoner.sID).byGrade + 1;

        nSelectBatchMonsterUID = uID;
        SettingUI(UIActionType.eMonsterSet, true, string.Empty);
        // The monster set screen is opened with the new monster as the selected batch, then the
        // prisoner-to-monster change is shown.
        ShowChangeMonsterFromPrisoner(prevPrisoner, GC.GetPlayerMonster(uID), true);

        itemSelectDarkDealerItem = null;
        listSelectDarkDealerItem.Clear();

        RefreshDungeon();

        Debug.Log(fRatio + "/" + sID);
    }

    /// <summary>
    /// Sums the sacrifice price of every selected prisoner. Unless bSkip is set, a sum that would
    /// push GC.uRefSoul past GC.nDungeonMaxSoul stops here with a yes/no prompt tagged
    /// "EnoughSoul".
    /// </summary>
    public void OnSacrifice(bool bSkip = false)
    {
        long uCurSoul = 0;
        for (int i = 0; i < listSelectDarkDealerItem.Count; i++)
        {
            uCurSoul += GC.GetSacrificePrice(listSelectDarkDealerItem[i].dataPrisoner.sID);
        }

        if (!bSkip && uCurSoul + GC.uRefSoul > GC.nDungeonMaxSoul)
        {
            // Room left under the cap, floored at 0. With a max of 1000, ref 900 and a sum of 250,
            // the message shows 100 as the spare and 150 as the overflow.
            long uSpare = GC.nDungeonMaxSoul - GC.uRefSoul < 0L ? 0L : GC.nDungeonMaxSoul - GC.uRefSoul;
            SetYesOrNo("EnoughSoul", BData.GetStrings("ui_enough_soul_msg").Replace("[V1]", "<color=yellow>" + uSpare.ToString("N0") + "</color>").Replace("[V2]", "<color=red>" + (uCurSoul - uSpare) + "</color>"), false);
            return;
        }

        List<PlayerPrisonerData> listPrisoner = new List<PlayerPrisonerData>();
        for (int i = 0; i < listSelectDarkDealerItem.Count; i++)
        {
            // Copies are kept for the removal animation before each prisoner is removed.
            listPrisoner.Add(listSelectDarkDealerItem[i].dataPrisoner.copy);
            GC.RemovePlayerPrisoner(listSelectDarkDealerItem[i].dataPrisoner.uID);
        }

        // The long sum is cast to int for AddSoul and for the goods animation.
        AddSoul((int)uCurSoul);

        // The removal animation starts at once, the soul gain plays from 2 s, and the popup exits
        // at 4 s. NextScene is entered at 4.1 s, after that exit.
        PopupCardAnimation p = (PopupCardAnimation)AddPage("PopupCardAnimation");
        p.StartRemoveCardAni(listPrisoner);
        p.StartGetGoodsAni(ItemType.eSoul, (int)uCurSoul, 2f);
        p.ExitPopup(4f);

        WaitAndActionEnter(4.1f, "NextScene");

        itemSelectDarkDealerItem = null;
        listSelectDarkDealerItem.Clear();
    }

    /// <summary>
    /// Grows the before cards from scale 1 toward 2 over about one unscaled second, then hides
    /// them. The after cards are zero-scaled and hidden at the start, and this coroutine does not
    /// show them again.
    /// </summary>
    IEnumerator ChangeCardAnimation(List<RectTransform> rtBefore, List<RectTransform> rtAfter, bool bShowBG = false)
    {
        for (int i = 0; i < rtAfter.Count; i++)
        {
            rtAfter[i].localScale = Vector3.zero;
            rtAfter[i].gameObject.SetActive(false);
        }

        float fTime = 0f;
        float fRate = 0f;
        // The effect copies, destroyed once the last has faded.
        List<GameObject> listEffect = new List<GameObject>();

        while(true)
        {
            fTime += Time.unscaledDeltaTime * 1f;
            fRate = Easing.Exponential.Out(fTime);

            for(int i=0; i<rtBefore.Count; i++)
            {
                rtBefore[i].localScale = Vector3.one * (1f + fTime);
            }

            // When bShowBG is set, one effect copy per after card is spawned on every frame of the
            // loop. Each copy is driven by DisappearCardAnimaion.
            if(bShowBG)
            {
                for(int i=0; i<rtAfter.Count; i++)
                {
                    GameObject Go = Instantiate(goChangeCardAnim);
                    Go.SetActive(true);
                    RectTransform rt = ((RectTransform)Go.transform);
                    rt.SetParent(((RectTransform)goChangeCardAnim.transform.parent));
                    rt.anchoredPosition = Vector2.zero;
                    Image img = Go.GetComponentInChildren<Image>();
                    CanvasGroup cg = Go.GetComponentInChildren<CanvasGroup>();
                    cg.alpha = 1f;
                    img.color = new Color(1f, 1f, 1f, img.color.a);
                    Go.transform.localScale = Vector3.one;

                    listEffect.Add(Go);
                    StartCoroutine(DisappearCardAnimaion(rt));
                }
            }

            // Once fTime reaches 1 the before cards are zeroed and hidden, and the loop ends.
            if (fTime >= 1f)
            {
                for (int i = 0; i < rtBefore.Count; i++)
                {
                    rtBefore[i].localScale = Vector3.zero;
                    rtBefore[i].gameObject.SetActive(false);
                }

                break;
            }

            yield return null;
        }

        // A copy fades in 1/0.7 s, so the last is gone 1.5 s after the loop.
        yield return new WaitForSecondsRealtime(1.5f);
        for (int i = 0; i < listEffect.Count; i++)
            Destroy(listEffect[i]);

        yield break;
    }

    /// <summary>
    /// Flies an effect copy from the dungeon top-bar button's position. The x offset is -100 minus
    /// up to 200 and the y offset is -250 minus up to 150. Over 1 / 0.7 s, about 1.43 s, the copy
    /// fades, scales toward 0.8 and moves by the eased offset, then deactivates.
    /// </summary>
    IEnumerator DisappearCardAnimaion(RectTransform rt)
    {
        RectTransform rtStart = (RectTransform)obj.btnTopBarDungeon.transform;
        var v_start = rtStart.anchoredPosition;
        rt.anchoredPosition = v_start;
        Vector2 vMovePos = new Vector2(-100 - GC.GetRandom(0, 200), -250 - GC.GetRandom(0, 150));
        CanvasGroup cg = rt.GetComponent<CanvasGroup>();
        if(cg == null)
        {
            // A CanvasGroup is added if the copy has none, set so that it does not block raycasts.
            cg = rt.gameObject.AddComponent<CanvasGroup>();
            cg.blocksRaycasts = false;
            cg.interactable = false;
        }
        rt.pivot = Vector2.one * 0.5f;
        cg.alpha = 1f;
        float fTime = 0f;
        float fRate = 0f;
        while (true)
        {
            fTime += Time.unscaledDeltaTime * 0.7f;
            fRate = Easing.Exponential.Out(fTime);
            cg.alpha = 1f - fTime;
            rt.transform.localScale = Vector3.one * 0.8f * fRate;
            rt.anchoredPosition = v_start + vMovePos * fRate;
            if (fTime >= 1f)
            {
                rt.gameObject.SetActive(false);
                break;
            }
            yield return null;
        }

        yield break;
    }

    /// <summary>
    /// Pops the cards in from scale 0 over 0.5 s, with a particle at each card, holds for 1 s, then
    /// fades them out over 1 s. Only cards that have a CanvasGroup are faded and hidden; the rest
    /// stay at full scale.
    /// </summary>
    IEnumerator UpgradeAnimation(List<RectTransform> listRT)
    {
        List<CanvasGroup> listCG = new List<CanvasGroup>();

        for (int i = 0; i < listRT.Count; i++)
        {
            CanvasGroup cg = listRT[i].GetComponent<CanvasGroup>();
            if (cg != null)
            {
                cg.blocksRaycasts = false;
                cg.interactable = false;
                cg.alpha = 1f;
                listCG.Add(cg);
            }
            listRT[i].localScale = Vector3.zero;
            ShowUpgradeParticle(listRT[i].anchoredPosition);
        }

        float fTime = 0f;
        float fRate = 0f;

        while (true)
        {
            fTime += Time.unscaledDeltaTime * 2f;
            fRate = Easing.Exponential.Out(fTime);

            for (int i = 0; i < listRT.Count; i++)
            {
                listRT[i].localScale = Vector3.one * fRate;
            }

            if (fTime >= 1f) break;

            yield return null;
        }

        // WaitForSeconds runs on scaled time, unlike the unscaled loops around it.
        yield return new WaitForSeconds(1f);

        fTime = 0f;

        for (int i = 0; i < listCG.Count; i++) listCG[i].alpha = 1f;

        while (true)
        {
            fTime += Time.unscaledDeltaTime;

            for (int i = 0; i < listCG.Count; i++)
            {
                listCG[i].alpha = 1f - fTime;
                if (fTime >= 1f) listCG[i].gameObject.SetActive(false);
            }

            if (fTime >= 1f) break;

            yield return null;
        }

        yield break;
    }

    /// <summary>
    /// Slides each card's x toward 0 over 1 s, keeping its y, then swaps them for rtAfterCard. The
    /// result card spins 720 degrees, holds for 0.5 s and fades over 0.5 s. The list must hold at
    /// least one card, and rtAfterCard must have a CanvasGroup.
    /// </summary>
    IEnumerator CombineAnimation(List<RectTransform> listRectTransform, RectTransform rtAfterCard)
    {
        rtAfterCard.gameObject.SetActive(false);
        List<float> fX = new List<float>();
        List<float> fY = new List<float>();

        for (int i = 0; i < listRectTransform.Count; i++)
        {
            CanvasGroup cg = listRectTransform[i].GetComponent<CanvasGroup>();
            if (cg != null)
            {
                cg.blocksRaycasts = false;
                cg.interactable = false;
                cg.alpha = 1f;
            }
            
            listRectTransform[i].localScale = Vector3.one;

            // Start positions are stored so that each frame can scale x by (1 - rate) from its
            // original value.
            fX.Add(listRectTransform[i].anchoredPosition.x);
            fY.Add(listRectTransform[i].anchoredPosition.y);

            listRectTransform[i].gameObject.SetActive(true);
        }

        float fTime = 0f;
        float fRate = 0f;

        while (true)
        {
            fTime += Time.unscaledDeltaTime * 1f;
            fRate = Easing.Exponential.In(fTime);

            for (int i = 0; i < listRectTransform.Count; i++)
            {
                listRectTransform[i].anchoredPosition = new Vector2((1f - fRate) * fX[i], fY[i]);
            }

            if (fTime >= 1f) break;

            yield return null;
        }

        for (int i = 0; i < listRectTransform.Count; i++)
        {
            listRectTransform[i].gameObject.SetActive(false);
        }
        rtAfterCard.gameObject.SetActive(true);

        ShowUpgradeParticle(listRectTransform[0].anchoredPosition);

        float fMaxRoY = 720f;
        fTime = 0f;

        CanvasGroup cgAfter = rtAfterCard.GetComponent<CanvasGroup>();
        cgAfter.alpha = 1f;

        ParticleMgr.Play("UICardSelect", rtAfterCard.transform.position);

        while (true)
        {
            // Clamped at 1 so the loop below can end on fRate == 1f, which relies on
            // Quartic.Out(1) returning exactly 1.
            fTime = Mathf.Min(fTime + Time.unscaledDeltaTime, 1f);
            fRate = Easing.Quartic.Out(fTime);

            rtAfterCard.localRotation = Quaternion.Euler(0f, fMaxRoY * fRate, 0f);

            if (fRate == 1f) break;

            yield return null;
        }

        yield return new WaitForSeconds(0.5f);
        fTime = 0f;

        while (true)
        {
            fTime += Time.unscaledDeltaTime * 2f;
            cgAfter.alpha = 1f - fTime;

            if (fTime >= 1f)
            {
                rtAfterCard.gameObject.SetActive(false);
                break;
            }

            yield return null;
        }

        yield break;
    }

    /// <summary>
    /// Returns the Coroutine so the caller can wait on it or stop it.
    /// </summary>
    public Coroutine ToBigAnimation(RectTransform rt, float fMinScale, float fMaxScale, float fSpeed)
    {
        return StartCoroutine(ToBigAnimationThread(rt, fMinScale, fMaxScale, fSpeed));
    }

    /// <summary>
    /// Pulses the scale from fMinScale to fMaxScale and back, each half lasting 1 / fSpeed unscaled
    /// seconds. With fSpeed 4 each half is 0.25 s. fSpeed must be positive for the loops to end.
    /// </summary>
    IEnumerator ToBigAnimationThread(RectTransform rt, float fMinScale, float fMaxScale, float fSpeed)
    {
        float fDefSize = fMinScale;
        float fDifSize = fMaxScale - fDefSize;

        float fTime = 0f;
        float fRate = 0f;

        rt.localScale = new Vector2(fDefSize, fDefSize);

        while (true)
        {
            fTime = Mathf.Min(fTime + Time.unscaledDeltaTime * fSpeed, 1f);
            fRate = Easing.Cubic.Out(fTime);

            float fTempSize = fDefSize + (fDifSize * fRate);

            // The last step breaks before setting a scale. The exact end value is then set after
            // the loop.
            if (fTime == 1f) break;

            rt.localScale = new Vector2(fTempSize, fTempSize);

            yield return null;
        }

        rt.localScale = new Vector2(fMaxScale, fMaxScale);

        fTime = 0f;
        fRate = 0f;

        while (true)
        {
            fTime = Mathf.Min(fTime + Time.unscaledDeltaTime * fSpeed, 1f);
            fRate = Easing.Cubic.Out(fTime);

            float fTempSize = fDefSize + (fDifSize * (1f - fRate));

            if (fTime == 1f) break;

            rt.localScale = new Vector2(fTempSize, fTempSize);

            yield return null;
        }

        rt.localScale = new Vector2(fDefSize, fDefSize);
        yield break;
    }

    /// <summary>
    /// Wraps a player monster together with its base stats, which are computed once in the
    /// constructor. Equality and the hash use data.uID only. Comparison is ascending, with HP as
    /// the default key.
    /// </summary>
    public class MonsterDataAddBattleStat : IEquatable<MonsterDataAddBattleStat>, IComparable<MonsterDataAddBattleStat>
    {
        public PlayerMonsterData data;
        public BattleStat battleStat;

        public MonsterDataAddBattleStat(PlayerMonsterData _data)
        {
            data = _data;
            battleStat = GC.GetBaseStat(
                data,
                false,
                false
                );
        }

        /// <summary>
        /// Returns true only for another MonsterDataAddBattleStat with the same data.uID.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            MonsterDataAddBattleStat objAsPart = obj as MonsterDataAddBattleStat;
            if (objAsPart == null) return false;
            else return Equals(objAsPart);
        }

        public bool Equals(MonsterDataAddBattleStat other)
        {
            if (other == null) return false;
            return (this.data.uID.Equals(other.data.uID));
        }

        /// <summary>
        /// The hash is the uID's, so it follows the uID equality.
        /// </summary>
        public override int GetHashCode()
        {
            return this.data.uID.GetHashCode();
        }

        public override string ToString()
        {
            return string.Format("[MonsterDataAddBattleStat: battleStat={0}]", battleStat);
        }

        public int CompareTo(MonsterDataAddBattleStat other)
        {
            return CompareTo(other, SortType.eHP);
        }

        /// <summary>
        /// A null other sorts first, because this instance compares as greater. An unlisted
        /// SortType always returns 1.
        /// </summary>
        public int CompareTo(MonsterDataAddBattleStat other, SortType monsterSort)
        {
            if (other == null) return 1;

            switch (monsterSort)
            {
                case SortType.eHP: return battleStat.fCalcHP.CompareTo(other.battleStat.fCalcHP);
                case SortType.eAtk: return battleStat.fCalcAtk.CompareTo(other.battleStat.fCalcAtk);
                case SortType.eDef: return battleStat.fCalcDef.CompareTo(other.battleStat.fCalcDef);
                case SortType.eLv: return data.nLevel.CompareTo(other.data.nLevel);
                case SortType.eGet: return data.uID.CompareTo(other.data.uID);
                case SortType.eGrade: return data.byGrade.CompareTo(other.data.byGrade);
                default: return 1;
            }
        }
    }
}
