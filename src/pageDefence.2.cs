using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using System;

public partial class pageDefence : UIMgr
{
    /// <summary>
    /// Hands out a dealer action card from listDarkDealerActionCard, reusing a hidden one before
    /// making a new one. The list must already hold at least one card, because index 0 is the clone
    /// template. A reused card comes back still inactive, so the caller must activate it. If the
    /// caller doesn't, the next call returns the same card again.
    /// </summary>
    private ActionCard nextDarkDealerActionCard
    {
        get
        {
            // The first card with activeSelf false counts as free. Cards are only ever added to
            // the list, never removed, so the pool grows to the largest number shown at once.
            for (int i = 0; i < listDarkDealerActionCard.Count; i++)
            {
                if (!listDarkDealerActionCard[i].gameObject.activeSelf)
                    return listDarkDealerActionCard[i];
            }

            // This point is reached only when every pooled card is active, including the template,
            // so the clone also starts active.
            GameObject goCard = Instantiate(listDarkDealerActionCard[0].gameObject);
            RectTransform rtCard = goCard.transform as RectTransform;
            // Passing false keeps the clone's local layout values instead of preserving its world
            // position under the new parent. Scale and position are then forced to match the
            // template.
            goCard.transform.SetParent(listDarkDealerActionCard[0].transform.parent, false);
            goCard.transform.localScale = new Vector2(1f, 1f);
            goCard.transform.localPosition = listDarkDealerActionCard[0].transform.localPosition;

            ActionCard result = goCard.GetComponent<ActionCard>();
            // The clone joins the pool, so later calls can reuse it once it is hidden.
            listDarkDealerActionCard.Add(result);

            return result;
        }
    }
    /// <summary>
    /// Works the same way as the dealer card pool, over listDarkStoreCard, and returns the
    /// component found on the clone.
    /// </summary>
    public ScrollItemDarkStore nextDarkStoreCard
    {
        get
        {
            for (int i = 0; i < listDarkStoreCard.Count; i++)
            {
                if (!listDarkStoreCard[i].gameObject.activeSelf)
                    return listDarkStoreCard[i];
            }

            GameObject goItem = Instantiate(listDarkStoreCard[0].gameObject);
            RectTransform rtCard = goItem.transform as RectTransform;
            goItem.transform.SetParent(listDarkStoreCard[0].transform.parent, false);
            goItem.transform.localScale = new Vector2(1f, 1f);
            goItem.transform.localPosition = listDarkStoreCard[0].transform.localPosition;

            ScrollItemDarkStore result = goItem.GetComponent<ScrollItemDarkStore>();
            listDarkStoreCard.Add(result);

            return result;
        }
    }
    /// <summary>
    /// The same reuse-or-clone rule, for torture material cards. It shares the ScrollItemCard type
    /// with itemChoiceMonCom and itemSpecialMonsterModiMaterial, but each uses its own list, so the
    /// three pools never lend items to each other.
    /// </summary>
    public ScrollItemCard itemTortureMaterial
    {
        get
        {
            for (int i = 0; i < listTortureMaterialCard.Count; i++)
            {
                if (!listTortureMaterialCard[i].gameObject.activeSelf)
                    return listTortureMaterialCard[i];
            }

            GameObject goItem = Instantiate(listTortureMaterialCard[0].gameObject);
            RectTransform rtCard = goItem.transform as RectTransform;
            goItem.transform.SetParent(listTortureMaterialCard[0].transform.parent, false);
            goItem.transform.localScale = new Vector2(1f, 1f);
            goItem.transform.localPosition = listTortureMaterialCard[0].transform.localPosition;

            ScrollItemCard result = goItem.GetComponent<ScrollItemCard>();
            listTortureMaterialCard.Add(result);

            return result;
        }
    }
    /// <summary>
    /// The pool of minimap entries. The template is listMiniMapImg[0], and a new entry is created
    /// only when every existing one is visible.
    /// </summary>
    public ScrollItemMiniMap nextMiniMapItem
    {
        get
        {
            for (int i = 0; i < listMiniMapImg.Count; i++)
            {
                if (!listMiniMapImg[i].gameObject.activeSelf)
                    return listMiniMapImg[i];
            }

            GameObject goItem = Instantiate(listMiniMapImg[0].gameObject);
            RectTransform rtCard = goItem.transform as RectTransform;
            goItem.transform.SetParent(listMiniMapImg[0].transform.parent, false);
            goItem.transform.localScale = new Vector2(1f, 1f);
            goItem.transform.localPosition = listMiniMapImg[0].transform.localPosition;

            ScrollItemMiniMap result = goItem.GetComponent<ScrollItemMiniMap>();
            listMiniMapImg.Add(result);

            return result;
        }
    }
    public DicItem nextFreeSelectItem
    {
        get
        {
            for (int i = 0; i < listFreeSelectItem.Count; i++)
            {
                if (!listFreeSelectItem[i].gameObject.activeSelf)
                    return listFreeSelectItem[i];
            }

            GameObject goItem = Instantiate(listFreeSelectItem[0].gameObject);
            RectTransform rtItem = goItem.transform as RectTransform;
            goItem.transform.SetParent(listFreeSelectItem[0].transform.parent, false);
            goItem.transform.localScale = new Vector2(1f, 1f);
            goItem.transform.localPosition = listFreeSelectItem[0].transform.localPosition;

            DicItem result = goItem.GetComponent<DicItem>();
            listFreeSelectItem.Add(result);

            return result;
        }
    }
    public ScrollItemActionStore nextMonsterSaleItem
    {
        get
        {
            for (int i = 0; i < listMonsterSaleItem.Count; i++)
            {
                if (!listMonsterSaleItem[i].gameObject.activeSelf)
                    return listMonsterSaleItem[i];
            }

            GameObject goItem = Instantiate(listMonsterSaleItem[0].gameObject);
            RectTransform rtItem = goItem.transform as RectTransform;
            goItem.transform.SetParent(listMonsterSaleItem[0].transform.parent, false);
            goItem.transform.localScale = new Vector2(1f, 1f);
            goItem.transform.localPosition = listMonsterSaleItem[0].transform.localPosition;

            ScrollItemActionStore result = goItem.GetComponent<ScrollItemActionStore>();
            listMonsterSaleItem.Add(result);

            return result;
        }
    }
    public ScrollItemHeroUpgrade nextHeroUpgradeItem
    {
        get
        {
            for (int i = 0; i < listHeroUpgradeItem.Count; i++)
            {
                if (!listHeroUpgradeItem[i].gameObject.activeSelf)
                    return listHeroUpgradeItem[i];
            }

            GameObject goCard = Instantiate(listHeroUpgradeItem[0].gameObject);
            RectTransform rtCard = goCard.transform as RectTransform;
            goCard.transform.SetParent(listHeroUpgradeItem[0].transform.parent, false);
            goCard.transform.localScale = new Vector2(1f, 1f);
            goCard.transform.localPosition = listHeroUpgradeItem[0].transform.localPosition;

            ScrollItemHeroUpgrade result = goCard.GetComponent<ScrollItemHeroUpgrade>();
            listHeroUpgradeItem.Add(result);

            return result;
        }
    }
    /// <summary>
    /// This pool and nextSkillChnItem are private, so only this class draws from them. The lookup
    /// and clone steps are the same as the public pools.
    /// </summary>
    private ScrollItemPlayerRoom nextSelectRoomExchange
    {
        get
        {
            for (int i = 0; i < listSelectedRoomExchangeItem.Count; i++)
            {
                if (!listSelectedRoomExchangeItem[i].gameObject.activeSelf)
                    return listSelectedRoomExchangeItem[i];
            }

            GameObject goCard = Instantiate(listSelectedRoomExchangeItem[0].gameObject);
            RectTransform rtCard = goCard.transform as RectTransform;
            goCard.transform.SetParent(listSelectedRoomExchangeItem[0].transform.parent, false);
            goCard.transform.localScale = new Vector2(1f, 1f);
            goCard.transform.localPosition = listSelectedRoomExchangeItem[0].transform.localPosition;

            ScrollItemPlayerRoom result = goCard.GetComponent<ScrollItemPlayerRoom>();
            listSelectedRoomExchangeItem.Add(result);

            return result;
        }
    }
    private ScrollItemSkill nextSkillChnItem
    {
        get
        {
            for (int i = 0; i < listSkillCngItem.Count; i++)
            {
                if (!listSkillCngItem[i].gameObject.activeSelf)
                    return listSkillCngItem[i];
            }

            GameObject go = Instantiate(listSkillCngItem[0].gameObject);
            RectTransform rt = go.transform as RectTransform;
            go.transform.SetParent(listSkillCngItem[0].transform.parent, false);
            go.transform.localScale = new Vector2(1f, 1f);
            go.transform.localPosition = listSkillCngItem[0].transform.localPosition;

            ScrollItemSkill result = go.GetComponent<ScrollItemSkill>();
            listSkillCngItem.Add(result);

            return result;
        }
    }
    public ScrollItemCard itemChoiceMonCom
    {
        get
        {
            for (int i = 0; i < listChoiceMonCom.Count; i++)
            {
                if (!listChoiceMonCom[i].gameObject.activeSelf)
                    return listChoiceMonCom[i];
            }

            GameObject go = Instantiate(listChoiceMonCom[0].gameObject);
            RectTransform rt = go.transform as RectTransform;
            go.transform.SetParent(listChoiceMonCom[0].transform.parent, false);
            go.transform.localScale = new Vector2(1f, 1f);
            go.transform.localPosition = listChoiceMonCom[0].transform.localPosition;

            ScrollItemCard result = go.GetComponent<ScrollItemCard>();
            listChoiceMonCom.Add(result);

            return result;
        }
    }
    public ScrollItemCard itemSpecialMonsterModiMaterial
    {
        get
        {
            for (int i = 0; i < listSpecialMonsterModiMaterial.Count; i++)
            {
                if (!listSpecialMonsterModiMaterial[i].gameObject.activeSelf)
                    return listSpecialMonsterModiMaterial[i];
            }

            GameObject go = Instantiate(listSpecialMonsterModiMaterial[0].gameObject);
            RectTransform rt = go.transform as RectTransform;
            go.transform.SetParent(listSpecialMonsterModiMaterial[0].transform.parent, false);
            go.transform.localScale = new Vector2(1f, 1f);
            go.transform.localPosition = listSpecialMonsterModiMaterial[0].transform.localPosition;

            ScrollItemCard result = go.GetComponent<ScrollItemCard>();
            listSpecialMonsterModiMaterial.Add(result);

            return result;
        }
    }
    /// <summary>
    /// Unlike the other pools, a new reward entry is placed at local position zero instead of at
    /// the template's position.
    /// </summary>
    private ScrollItemBattleReward nextBattleReward
    {
        get
        {
            for (int i = 0; i < listBattleRewardItem.Count; i++)
            {
                if (!listBattleRewardItem[i].gameObject.activeSelf)
                    return listBattleRewardItem[i];
            }

            GameObject goCard = Instantiate(listBattleRewardItem[0].gameObject);
            RectTransform rtCard = goCard.transform as RectTransform;
            // The code works on the RectTransform directly. Because worldPositionStays is false,
            // the zero position below is measured inside the template's parent.
            rtCard.SetParent(listBattleRewardItem[0].transform.parent, false);
            rtCard.localScale = new Vector2(1f, 1f);
            rtCard.localPosition = Vector2.zero;

            ScrollItemBattleReward result = goCard.GetComponent<ScrollItemBattleReward>();
            listBattleRewardItem.Add(result);

            return result;
        }
    }
    public ScrollItemPlayerBuff itemMWBuff
    {
        get
        {
            for (int i = 0; i < listMWBuff.Count; i++)
            {
                if (!listMWBuff[i].gameObject.activeSelf)
                    return listMWBuff[i];
            }

            GameObject goCard = Instantiate(listMWBuff[0].gameObject);
            RectTransform rtCard = goCard.transform as RectTransform;
            goCard.transform.SetParent(listMWBuff[0].transform.parent, false);
            goCard.transform.localScale = new Vector2(1f, 1f);
            goCard.transform.localPosition = listMWBuff[0].transform.localPosition;

            ScrollItemPlayerBuff result = goCard.GetComponent<ScrollItemPlayerBuff>();
            listMWBuff.Add(result);

            return result;
        }
    }
    /// <summary>
    /// Differs from the other pools in two ways: what counts as free, and how a new entry is
    /// scaled. The result stays null until a free entry is found or created.
    /// </summary>
    public BuffText nextBuffText
    {
        get
        {
            BuffText result = null;
            for (int i = 0; i < listBuffText.Count; i++)
            {
                // activeInHierarchy is used here, not activeSelf. An entry that is switched on but
                // sits under an inactive parent therefore also counts as free and may be returned.
                if (!listBuffText[i].gameObject.activeInHierarchy)
                {
                    result = listBuffText[i];
                    break;
                }
            }

            if (result == null)
            {
                GameObject goBuffText = Instantiate(listBuffText[0].gameObject);
                goBuffText.transform.SetParent(listBuffText[0].transform.parent, false);
                goBuffText.transform.localPosition = Vector3.zero;
                // The clone copies the template's scale instead of being reset to 1, and it is
                // placed at the parent's origin.
                goBuffText.transform.localScale = listBuffText[0].transform.localScale;

                result = goBuffText.GetComponent<BuffText>();
                listBuffText.Add(result);
            }
            return result;
        }
    }
    /// <summary>
    /// Assigning a value also changes the global Time.timeScale and the speed label. Setting 2
    /// makes Time.deltaTime twice as large per real second, which also speeds up the hero spawn
    /// timer in Update. The label then reads "x2".
    /// </summary>
    private float fBattleSpeed
    {
        get
        {
            return fAttachVal;
        }
        set
        {
            fAttachVal = value;

            Time.timeScale = fAttachVal;
            AttachTxt.text = "x" + fAttachVal;
        }
    }
    public bool isFocusedMain
    {
        get
        {
            // True only while this page is the focused UI. Update relies on this to ignore input
            // and battle work while another page is on top.
            return UIMgr.focused == this;
        }
    }
    public int nPortalCnt
    {
        get
        {
            // Twice GC.nDifficult, plus one for each started block of ten in GC.nRefDay. For
            // example, nDifficult 3 and nRefDay 15 give 6 + CeilToInt(1.5) = 8. Day 10 adds 1 and
            // day 11 adds 2.
            return GC.nDifficult * 2 + Mathf.CeilToInt((int)GC.nRefDay * 0.1f);
        }
    }
    /// <summary>
    /// Unlike the other pools, this getter activates the card itself. It then resets the card's
    /// layout on every call, so a card moved or scaled elsewhere comes back centred in the
    /// template's parent.
    /// </summary>
    public ScrollItemCard NextShowCard
    {
        get
        {
            ScrollItemCard result = null;
            for (int i = 0; i < listShowCard.Count; i++)
            {
                if (listShowCard[i].gameObject.activeInHierarchy)
                    continue;

                listShowCard[i].gameObject.SetActive(true);
                result = listShowCard[i];
                break;
            }

            // A card is cloned only when none was free. The clone is not parented here, because
            // the shared reset below does that for both cases.
            if (result == null)
            {
                GameObject goCard = Instantiate(listShowCard[0].gameObject);
                result = goCard.GetComponent<ScrollItemCard>();
                listShowCard.Add(result);
            }

            RectTransform rtCard = result.transform as RectTransform;
            rtCard.SetParent(listShowCard[0].transform.parent, false);
            // Anchors and pivot are set to the centre before anchoredPosition is zeroed, so the
            // card sits exactly in the middle of its parent.
            rtCard.anchorMax = Vector2.one * 0.5f;
            rtCard.anchorMin = Vector2.one * 0.5f;
            rtCard.pivot = Vector2.one * 0.5f;
            rtCard.anchoredPosition = Vector2.zero;
            rtCard.localRotation = Quaternion.Euler(0f, 0f, 0f);
            rtCard.localScale = Vector3.one;

            // The card's button is disabled, so a shown card cannot be clicked.
            result.btnCard.enabled = false;

            return result;
        }
    }

    /// <summary>
    /// Sets up the page before Start. It publishes itself through obj, keeps the screen awake,
    /// refreshes data through BData and GC, fills every button label from the string table, and
    /// applies option settings.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        obj = this;

        // 화면 흐림 방지
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // MW스킬 언락
        BData.ResetMWUnlockItem();

        // 데이터 정리 업데이트
        BData.RefreshGameData();

        GC.RefreshAbsent();

        // Fixed card size in UI units, stored in fields for code elsewhere in the class.
        fCardWidth = 294f;
        fCardHeight = 420f;

        // 표시용 카드 리스트 초기화
        this.listShowCard.ForEach(item => item.gameObject.SetActive(false));

        // 문자열 데이터 대입
        textDarkDealerMainNext.text = BData.GetStrings("UI0100");
        // The arguments are lookup keys into the string table. Several labels share the same key,
        // so they show the same text.
        textCardSkip.text = BData.GetStrings("UI0100");
        textCardSelect.text = BData.GetStrings("UI0101");
        txtBack.text = BData.GetStrings("UI0203");
        txtActionStoreSelect.text = BData.GetStrings("UI0064");
        txtStoreBuy.text = BData.GetStrings("UI0100");
        textPlayerCardListNext.text = BData.GetStrings("UI0100");
        textPlayerCardListSkip.text = BData.GetStrings("UI0203");
        textPlayerCardListSelect.text = BData.GetStrings("UI0101");
        textMWComposeBack.text = BData.GetStrings("UI0203");
        textMWComposeConfirm.text = BData.GetStrings("UI0101");
        textMWComposeNext.text = BData.GetStrings("UI0100");
        textRoomSpecialModiListTitle.text = "- " + BData.GetStrings("UI0185") + " -";
        textRoomSpecialModiListNext.text = BData.GetStrings("UI0203");
        textRoomSpecialModiListSelect.text = BData.GetStrings("UI0207");
        textMonsterSpecialModiListTitle.text = "- " + BData.GetStrings("UI0219") + " -";
        textMonsterSpecialModiListNext.text = BData.GetStrings("UI0203");
        textMonsterSpecialModiListSelect.text = BData.GetStrings("UI0222");
        textBattleResultNext.text = BData.GetStrings("UI0100");
        textAutoBatch.text = BData.GetStrings("UI0209");
        textReBatch.text = BData.GetStrings("UI0208");
        textChoiceConfirm.text = BData.GetStrings("UI0101");
        textSkillCng.text = BData.GetStrings("UI0160");
        textAutoAtkDesc.text = BData.GetStrings("UI0259");
        txtMonsterComposeConfirm.text = BData.GetStrings("UI0101");
        txtMonsterComposeBack.text = BData.GetStrings("UI0100");
        textSkillCngBack.text = BData.GetStrings("UI0203");
        textSaveExchangeRoom.text = BData.GetStrings("UI0101");
        textExchangeRoom.text = BData.GetStrings("UI0304");
        textChoiceBack.text = BData.GetStrings("UI0203");
        textExchangeBack.text = BData.GetStrings("UI0203");
        textHeroUpgradeConfirm.text = BData.GetStrings("UI0101");
        textRoomUpgradeBack.text = BData.GetStrings("UI0203");
        textRoomUpgradeConfirm.text = BData.GetStrings("UI0101");
        textMonsterSaleBtn.text = BData.GetStrings("UI0329");
        textMonsterSaleBack.text = BData.GetStrings("UI0203");
        textFreeSelectAdd.text = BData.GetStrings("UI0332");
        textFreeSelectClose.text = BData.GetStrings("UI0333");
        textBattleResultMon.text = BData.GetStrings("UI0012");
        textBattleResultRoom.text = BData.GetStrings("UI0065");
        textBattleResultRelicGet.text = BData.GetStrings("UI0332");
        textBattleResultRelicGiveUp.text = BData.GetStrings("UI0142");
        txtBattleResultTitle.text = BData.GetStrings("UI0018");
        textBackTorture.text = BData.GetStrings("UI0203");
        textNextTorture.text = BData.GetStrings("UI0161");
        textStartTorture.text = BData.GetStrings("UI0086");
        textDarkDealerSelect.text = BData.GetStrings("UI0101");
        textDarkDealerBack.text = BData.GetStrings("UI0203");

        // The sort button is given the longest of these six strings. Start can then widen its
        // background once, so any of the six texts will fit.
        string longestString = string.Empty;
        List<string> listLongCheckString = new List<string>();

        listLongCheckString.Add(BData.GetStrings("UI0149"));
        listLongCheckString.Add(BData.GetStrings("UI0150"));
        listLongCheckString.Add(BData.GetStrings("UI0151"));
        listLongCheckString.Add(BData.GetStrings("UI0173"));
        listLongCheckString.Add(BData.GetStrings("UI0174"));
        listLongCheckString.Add(BData.GetStrings("UI0175"));

        for (int i = 0; i < listLongCheckString.Count; i++)
        {
            // An empty string is always replaced by the next candidate. For any other value,
            // strict less-than keeps the earlier string when two have the same length.
            if (longestString == string.Empty)
                longestString = listLongCheckString[i];
            else
            {
                if (longestString.Length < listLongCheckString[i].Length)
                    longestString = listLongCheckString[i];
            }
        }

        btTextMonsterBatchSort.text = longestString;

        // The gold label's starting anchored position is saved, which lets its placement be
        // restored after being moved.
        vGoldTextPos = textGoldText.transform.GetComponent<RectTransform>().anchoredPosition;

        // 옵션설정
        // The page's sources are the ones the sound and the music play through.
        aBgmAudio = audioMusic;
        aEffectAudio = audioEffect;
        // Runs only after both audio sources are assigned, so any settings it applies through
        // aBgmAudio and aEffectAudio reach these sources.
        SetOptionValue();
    }
    /// <summary>
    /// Runs after Awake. It either starts the opening choice of start options and returns early, or
    /// restores the saved screen or action card. In the second case it builds the minimap and marks
    /// the defence page as loaded.
    /// </summary>
    protected override void Start()
    {
        base.Start();

        // If the background is narrower than the sort label's width plus 70, it is widened to that
        // size. A background that is already wide enough is not shrunk.
        if (rtMonsterBachSortBG.sizeDelta.x < btTextMonsterBatchSort.rectTransform.sizeDelta.x + 70f)
        {
            rtMonsterBachSortBG.sizeDelta = new Vector2(btTextMonsterBatchSort.rectTransform.sizeDelta.x + 70f, rtMonsterBachSortBG.sizeDelta.y);
        }

        // 일차 설정
        SetDay(false);

        // 상단바 갱신
        this.RefreshTopBar();

        // The card tree is set up and shown, then the start option screen is layered on top.
        if (GC.eDungeonUIType == CC.UIActionType.eStartOption)
        {
            // 카드 트리 실행
            this.actionTreeCanvas.InitActionTree(true);

            SettingUI(CC.UIActionType.eActionCardTree, true, string.Empty);
            SettingUI(CC.UIActionType.eStartOption, true, string.Empty);

            List<CC.StartOptionData> listOp = new List<CC.StartOptionData>();

            // Picks three different start options by drawing again whenever a draw repeats. This
            // needs at least three distinct values from BData.eRandomStartOption, or the loop
            // never ends.
            for (int i = 0; i < 3; i++)
            {
                CC.StartOptionData genOp = BData.eRandomStartOption;
                while (listOp.Contains(genOp))
                    genOp = BData.eRandomStartOption;

                listOp.Add(genOp);
            }

            InitStartOptionEvnet(listOp);

            // 다마고치 버프 조건 초기화
            GC.current.bBossKill = false;

            // The early return skips the minimap setup, and GC.bLoadDefence is left unchanged.
            return;
        }

        if (GC.eDungeonUIType.Equals(CC.UIActionType.eActionCardTree))
            this.actionTreeCanvas.InitActionTree(true);

        // Takes the first branch when GC.bLoadDefence is already set or no last action point is
        // stored. Otherwise it resumes the action card at the saved coordinates.
        if (GC.bLoadDefence || GC.current.arrLastActionPoint == null)
        {
            if (GC.current.listSuccRoom.Count > 0 || GC.current.listSuccMonster.Count > 0)
            {
                AddPage("PopupSuccession");
            }

            if(GC.bNewGame && GC.CheckBuyRebirthStoreItem(CC.ValueKey.eStartRelic))
            {
                SetMsg(BData.GetStrings("UI0267"), true, false);
                PlaySoundOneShot("PowerUp68_getReward");
                // The flag is cleared right after the reward message, so the message appears only
                // once per new game.
                GC.bNewGame = false;
            }
            
            SettingUI(GC.eDungeonUIType, true, string.Empty);
        }
        else
        {
            LoadActionCard(GC.GetTaskCard(GC.current.arrLastActionPoint[0, 0], GC.current.arrLastActionPoint[0, 1]));
        }

        this.SettingActionMiniMap();

        // The flag is set at the end, so a later Start on this page goes through the first branch
        // above.
        GC.bLoadDefence = true;
    }
    /// <summary>
    /// Work each frame. All of it stops while another page has focus. After that it handles Escape
    /// according to the current UI type and lets a click skip the relic animation. During a visible
    /// battle it also spawns queued heroes, refreshes mana and fires auto attack.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        // 팝업중 우측 하단 화면 갱신 차단
        if (!this.isFocusedMain)
            return;

        if (Input.GetKeyDown(KeyCode.Escape) && pageDefence.focused == this)
        {
            switch (GC.eDungeonUIType)
            {
                case CC.UIActionType.eNone:
                    RollbackUI();
                    break;
                case CC.UIActionType.eActionDealer:
                    StoreBuyEnd();
                    break;
                // On the card tree, Escape goes back one step while the rollback button is
                // visible, and opens the option menu otherwise.
                case CC.UIActionType.eActionCardTree:
                    if (topMenuRollbackButton.activeInHierarchy)
                        RollbackUI();
                    else
                        OnClickOptionMenu();
                    break;
                case CC.UIActionType.eBattle:
                    OnClickOptionMenu();
                    break;
                case CC.UIActionType.eCardSelector:
                    if (goCardSkip.activeInHierarchy)
                        SkipCardSelect();
                    else
                        OnClickOptionMenu();
                    break;
                case CC.UIActionType.eMonsterSet:
                    SaveMonsterBatch();
                    break;
                case CC.UIActionType.eDungeonSet:
                    OnClickOptionMenu();
                    break;
                // When neither top menu flag is set, Escape does nothing here.
                case CC.UIActionType.eTopbarViewCard:
                    if (bTopPlayerMonMenu)
                        OnClickMonsterListMenu();
                    else if (bTopPlayerPrisonerMenu)
                        OnClickPrisonerListMenu();
                    break;
                case CC.UIActionType.eViewCardList:
                    if (goPlayerCardListSkip.activeInHierarchy)
                    {
                        ReturnToDungeonCardSelector();
                    }
                    else
                        OnClickOptionMenu();
                    break;
                default:
                    OnClickOptionMenu();
                    break;
            }
        }

        // A click during the relic animation ends it early. Stopping the coroutine and then
        // calling WaitAndSettingUIUnder with zero values stands in for the rest of the sequence.
        if (bGetRelicAni && Input.GetMouseButtonDown(0))
        {
            if (crGetRelicAni != null)
            {
                StopCoroutine(crGetRelicAni);
                WaitAndSettingUIUnder(0f, 0f, 0f, 0f, true, CC.UIActionType.eNone);
                bGetRelicAni = false;
            }

            // The relic item is hidden on every such click, even when no coroutine is stored. In
            // that case bGetRelicAni stays true.
            itemGetRelic.gameObject.SetActive(false);
        }


        if (GC.eDungeonUIType.Equals(CC.UIActionType.eBattle) && goUIBattle.activeSelf)
        {
            // Once that unit is dead, hero spawning, the mana refresh and auto attack all stop.
            if(MWUnit != null && MWUnit.isDead)
            {
                return;
            }

            if (nCreateHeroListIdx < listTempCreateHero.Count)
            {
                fTempHeroCreateTime += Time.deltaTime;

                // The timer uses scaled deltaTime, so the battle speed changes the real spawn
                // rate. With fHeroCreateCycle at 2, the threshold falls between 0.8 and 3.2.
                if (fTempHeroCreateTime >= (fHeroCreateCycle * fHeroCreateRandFactor))
                {
                    short genHero = listTempCreateHero[nCreateHeroListIdx];
                    CreateHero(genHero);

                    fTempHeroCreateTime = 0f;
                    // After each spawn the timer restarts and a new factor between 0.4 and 1.6 is
                    // drawn, so the gaps between heroes vary.
                    fHeroCreateRandFactor = GC.GetRandom(0.4f, 1.6f);
                }
            }


            // A change flag ensures mana is redrawn at most once per frame, however many changes
            // happened.
            if (bManaChanged)
            {
                RefreshMana();
                bManaChanged = false;
            }

            if (bAutoAtk)
            {
                // A one-shot request: the last clicked power is used again once, and then the flag
                // is cleared.
                OnActivePower(this.eLastClickPower, null);

                bAutoAtk = false;
            }
        }
    }

    // ++++++++ 갱신함수

    public void RefreshTopMWHP()
    {
        float mwH = 0f;
        // In battle the live unit's HP is shown. Outside battle the stored HP and the calculated
        // maximum are shown instead.
        if (GC.eDungeonUIType == CC.UIActionType.eBattle && MWUnit != null)
        {
            this.textMawangHP.text = MWUnit.fCurrentHP.ToString("N0") + "/" + MWUnit.fFixMaxHP.ToString("N0");
            // The fill ratio is 0 when either value is zero or below, which avoids dividing by
            // zero. For 750 out of 1000 it is 0.75. The ratio is not capped at 1.
            mwH = (MWUnit.fCurrentHP > 0f && MWUnit.fFixMaxHP > 0f) ? (MWUnit.fCurrentHP / MWUnit.fFixMaxHP) : 0f;
        }
        else
        {
            this.textMawangHP.text = GC.current.fMWHP.ToString("N0") + "/" + GC.statMW.fCalcHP.ToString("N0");
            mwH = (GC.current.fMWHP > 0f && GC.statMW.fCalcHP > 0f) ? ((float)GC.current.fMWHP / GC.statMW.fCalcHP) : 0f;
        }

        // Only the x value of anchorMax changes, so the bar's right edge moves to that fraction of
        // its parent's width.
        rtMawngHP.anchorMax = new Vector2(mwH, rtMawngHP.anchorMax.y);
    }
    /// <summary>
    /// Redraws the top bar: gold, soul, the name and symbol of the unit in GC.current.dataMW, and
    /// HP. It then checks each quest and completes any whose goal is met.
    /// </summary>
    public void RefreshTopBar()
    {
        // 상단바 갱신

        GC.RefreshGlobalBonus();

        // GC.RefreshGlobalBonus runs before these values are read, so anything it updates is
        // already current when shown.
        this.textGoldText.text = GC.nRefGold.ToString("N0");
        this.textSoulText.text = GC.uRefSoul.ToString("N0") + "/" + GC.nDungeonMaxSoul.ToString("N0");

        CC.UnitData mw = BData.GetUnit(GC.current.dataMW.sID);
        this.imgMawangSym.sprite = mw.imgSymbol;
        this.textMawangName.text = BData.GetStrings(mw.strName);
        // The name's rect is resized to the text's preferred width, so its length follows the
        // localised name.
        textMawangName.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, textMawangName.preferredWidth);

        RefreshTopMWHP();

        // 퀘스트 달성 갱신
        int nComp = 0;
        // Quests are read from a list copy of the dictionary values, not by enumerating the
        // dictionary directly.
        List<CC.QuestData> listQuest = new List<CC.QuestData>(BData.dictQuest.Values);

        for (int i = 0; i < listQuest.Count; i++)
        {
            int nPlayerStep = GC.GetPlayerQuestCompleteStep(listQuest[i].eType);

            // A quest is skipped once the player's step reaches the number of entries in listMax.
            // For example, step 3 with three entries means every step is done.
            if (nPlayerStep >= listQuest[i].listMax.Count)
            {
                continue;
            }

            // A ratio of 1 or more from GC.CheckQuest completes the quest.
            if (GC.CheckQuest(listQuest[i]) >= 1f)
            {
                GC.CompleteQuest(listQuest[i]);
            }
        }
    }

}
