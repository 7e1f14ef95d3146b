/*
 * Drives the screens that follow a chosen task card in this UI page. LoadActionCard dispatches on
 * the task key: it sets GC battle and random-seed state, then opens a UI screen, a card selector
 * or the "2_Defence" scene, and fade coroutines cover the switch. InitBattleResult applies battle
 * experience to GC.current.dataMW, the player monsters and the rooms, fills the result panel,
 * builds the reward rows through InitBattleRewardUI and starts BattleResultAnimation. Other
 * methods build the store, event and card-selector contents and show animated cards for things
 * gained, lost or changed. GC.listCardSelector, GC.listBattleReward and GC.current are state
 * shared with the rest of the game.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public partial class pageDefence : UIMgr
{
    /// <summary>
    /// Sets GC.eBattleType before dispatching. Only the scene-change and delayed-UI branches use
    /// fFadeIn and fFadeOut. After any branch the top bar is refreshed and GC.listCardSelector is
    /// emptied, so an entry added in a branch lasts only for this call and must be read during the
    /// SettingUI call that follows it.
    /// </summary>
    public void LoadActionCard(CC.TaskKey eKey, float fFadeIn = 1.0f, float fFadeOut = 1.0f)
    {
        GC.eBattleType = eKey;
        switch (eKey)
        {
            case CC.TaskKey.eHeroUpgrade:
                // Reseeds the eHeroUpgrade random stream before the upgrade cards are built, so
                // the cards depend on that seed and not on earlier draws.
                GC.SetRandomSeed(CC.RandomKey.eHeroUpgrade, 0);
                SettingUI(CC.UIActionType.eHeroUpgrade,
                    true, string.Empty);
                InitHeroUpgradeCard();
                break;
            case CC.TaskKey.eAstrologer:
                // Clears the end flag so the astrologer screen starts unfinished.
                bUnitSkillChangeEnd = false;
                InitAstrologer();
                break;
            case CC.TaskKey.eGeneralBattle:
            case CC.TaskKey.eSpecialBattle:
            case CC.TaskKey.eBossBattle:
                // All three battle kinds change to the "2_Defence" scene with no delay. A special
                // battle also marks the eSurvivalNoSpecial quest as failed.
                if (eKey == CC.TaskKey.eSpecialBattle)
                {
                    GC.SetQuestFail(CC.QuestType.eSurvivalNoSpecial);
                }
                GC.eBattleType = eKey;
                GC.eDungeonUIType = CC.UIActionType.eBattle;
                StartCoroutine(WaitAndChangeScene(0f, "2_Defence",
                    fFadeOut, fFadeIn));
                break;
            case CC.TaskKey.eDarkDealer:
                SettingUI(CC.UIActionType.eDarkDealer,
                    true, string.Empty);
                SetDarkDealerAction();
                break;
            case CC.TaskKey.eDungeon:
                // Selector entries are strings of the form "key,count"; this one is "eDungeon,3".
                int nSelectNum = 3;
                GC.listCardSelector.Add("eDungeon," + nSelectNum);
                SettingUI(CC.UIActionType.eCardSelector,
                    true, string.Empty);
                break;
            case CC.TaskKey.eEvent:
                GC.SetQuestFail(CC.QuestType.eSurvivalNoEvent);
                // The roll is drawn on every event load, even when its result is not used. The
                // event turns into a battle only if eUnknowRelic6 is not held and either the last
                // event key is eBattle, or no key is set and the roll is under 15. For example,
                // with no relic and key eNone, a roll of 9 gives a battle and a roll of 40 gives
                // the event screen.
                int nEventBattle = GC.GetRandom(0, 100);
                if ((!GC.CheckRelic(CC.RelicKey.eUnknowRelic6)) &&
                    (GC.current.eLastActionEventKey == CC.EventKey.eBattle ||
                    (GC.current.eLastActionEventKey == CC.EventKey.eNone &&
                    nEventBattle < 15)))
                {
                    GC.eBattleType = eKey;
                    GC.eDungeonUIType = CC.UIActionType.eBattle;
                    // While this key stays eBattle, a later eEvent load goes straight to battle
                    // without looking at the roll.
                    GC.current.eLastActionEventKey = CC.EventKey.eBattle;
                    StartCoroutine(WaitAndChangeScene(0f, "2_Defence",
                        fFadeOut, fFadeIn));
                }
                else
                {
                    WaitAndSettingUI(0f, fFadeOut, fFadeIn,
                        CC.UIActionType.eActionEvent);
                    // With the list empty, only entries added while InitActionEvent sets up the
                    // event can make it open the card selector.
                    GC.listCardSelector.Clear();
                    // A stored last event key brings back that same event; with eNone a random
                    // event is drawn.
                    InitActionEvent(GC.current.eLastActionEventKey == CC.EventKey.eNone ?
                        BData.GetRandomEvent() : BData.GetEvent(GC.current.eLastActionEventKey));
                }
                break;
            case CC.TaskKey.eTreasure:
                // Reseeds the treasure stream, then asks the selector for three relic cards.
                GC.SetRandomSeed(CC.RandomKey.eTreasure, 0);
                GC.listCardSelector.Add("eRelic," + (3));
                SettingUI(CC.UIActionType.eCardSelector,
                    true, string.Empty);
                break;
            case CC.TaskKey.eDealer:
                // Rebuilds the store cards for this task. If a store item was last open, the
                // dealer UI opens at once and that item is reopened; otherwise the dealer UI fades
                // in.
                bStoreEnd = false;
                InitStoreList(eKey);
                if (GC.current.eLastActionStoreItem != CC.ActionStoreKey.eNone)
                {
                    SettingUI(CC.UIActionType.eActionDealer,
                        true, string.Empty);
                    LoadActionCardStore(GC.current.eLastActionStoreItem);
                }
                else
                {
                    WaitAndSettingUI(0f, fFadeOut, fFadeIn,
                        CC.UIActionType.eActionDealer);
                }
                break;
        }
        RefreshTopBar();

        GC.listCardSelector.Clear();
    }

    /// <summary>
    /// Returns the started Coroutine so a caller can yield on it or stop it.
    /// </summary>
    public Coroutine WaitAndSettingUIUnder(float fDelay, float fFadeOut, float fWait, float fFadeIn,
        bool bNextScene, CC.UIActionType eType = CC.UIActionType.eNone)
    {
        Coroutine coroutine = StartCoroutine(SettingUIUnder(fDelay, fFadeOut,
            fWait, fFadeIn, bNextScene, eType));
        return coroutine;
    }

    /// <summary>
    /// Hides the top bar graphic, waits fDelay, then fades the overlay in over fFadeOut. After
    /// fWait it switches scene or UI behind the overlay, fades the overlay out over fFadeIn, and
    /// then hides it. fWait counts separately from the fade: with fFadeOut 0.5 and fWait 0.3, the
    /// switch happens while the overlay is about 60% opaque.
    /// </summary>
    public IEnumerator SettingUIUnder(float fDelay, float fFadeOut, float fWait,
        float fFadeIn, bool bNextScene, CC.UIActionType eType)
    {
        grTopbar.enabled = false;
        if (fDelay > 0f)
        {
            yield return new WaitForSeconds(fDelay);
        }

        imgTopUnderScreen.gameObject.SetActive(true);
        float fTime = 0f;
        imgTopUnderScreen.canvasRenderer.SetAlpha(0.0f);
        imgTopUnderScreen.CrossFadeAlpha(1.0f, fFadeOut, false);

        if (fWait > 0f)
            yield return new WaitForSeconds(fWait);
        if (bNextScene)
        {
            NextScene(false);
        }
        else
        {
            SettingUI(eType, true, string.Empty);
        }
        // Snaps the overlay fully opaque before the fade-out, whatever the first fade had reached.
        imgTopUnderScreen.canvasRenderer.SetAlpha(1.0f);
        imgTopUnderScreen.CrossFadeAlpha(0.0f, fFadeIn, false);
        grTopbar.enabled = true;
        // With fFadeIn at zero the overlay is hidden in the same frame.
        if(fFadeIn > 0)
        {
            yield return new WaitForSeconds(fFadeIn);
        }
        imgTopUnderScreen.gameObject.SetActive(false);
        // bGetRelicAni is cleared only after the whole sequence finishes.
        bGetRelicAni = false;
    }

    /// <summary>
    /// Delays the UI switch by fDelay + fFadeOut so it happens once the shutter fade has covered
    /// the screen. For example, a delay of 0 with a fade-out of 1 switches the UI at 1s.
    /// </summary>
    public void WaitAndSettingUI(float fDelay, float fFadeOut, float fFadeIn, CC.UIActionType eType)
    {
        StartCoroutine(WaitAndSettingUI(fDelay + fFadeOut, eType, (CC.PlayerAreaData)null, true));
        Shutter.single.Fade(string.Empty, fDelay, fFadeIn, fFadeOut);
    }

    /// <summary>
    /// bNull clears the selection and ignores the other arguments. Each case casts objItem to the
    /// type its kind expects, so a mismatched object throws InvalidCastException. A kind missing
    /// from the switch sets eSeleType but leaves objSeleItem unchanged.
    /// </summary>
    public void SetSelectItem(CC.ItemType eType, System.Object objItem, bool bNull = false)
    {
        if (bNull)
        {
            this.eSeleType = CC.ItemType.eNone;
            this.objSeleItem = null;
            return;
        }
        this.eSeleType = eType;
        switch (eType)
        {
            case CC.ItemType.eHero:
                // Unboxing needs a boxed short exactly; a boxed int here throws.
                this.objSeleItem = (short)objItem;
                break;
            case CC.ItemType.eMW:
                this.objSeleItem = (CC.PlayerMonsterData)objItem;
                break;
            case CC.ItemType.eRoom:
                this.objSeleItem = (CC.PlayerAreaData)objItem;
                break;
            case CC.ItemType.eUnit:
                this.objSeleItem = (CC.PlayerMonsterData)objItem;
                break;
            case CC.ItemType.eEgg:
                this.objSeleItem = (short)objItem;
                break;
            case CC.ItemType.eRelic:
                this.objSeleItem = (CC.RelicKey)objItem;
                break;
            case CC.ItemType.eUID:
                this.objSeleItem = (long)objItem;
                break;
            case CC.ItemType.eEquipment:
                this.objSeleItem = (CC.PlayerEquipmentData)objItem;
                break;
            case CC.ItemType.eStoreItem:
                this.objSeleItem = (ScrollItemActionStore)objItem;
                break;
            case CC.ItemType.eBook:
                this.objSeleItem = (CC.BookKey)objItem;
                break;
        }
    }

    /// <summary>
    /// Makes the selection exclusive by unclicking every other item, stores the chosen key and
    /// shows the confirm panel. The chosen item's own isClick is not touched.
    /// </summary>
    public void SetSelectHeroUpgrade(ScrollItemHeroUpgrade item)
    {
        for (int i = 0; i < listHeroUpgradeItem.Count; i++)
        {
            if ((listHeroUpgradeItem[i] != item) && listHeroUpgradeItem[i].isClick)
            {
                listHeroUpgradeItem[i].isClick = false;
            }
        }
        eHeroUpgradeKey = item.eKey;
        goHeroUpgradeConfirm.SetActive(true);
    }

    /// <summary>
    /// Commits the upgrade stored by SetSelectHeroUpgrade, then advances through WaitAndAction with
    /// "NextScene".
    /// </summary>
    public void OnSaveHeroUpgrade()
    {
        GC.AddHeroUpgrade(eHeroUpgradeKey);
        goHeroUpgradeConfirm.SetActive(false);
        StartCoroutine(WaitAndAction(0f, "NextScene", null, true));
    }

    /// <summary>
    /// Hides every reward row, then turns GC.listBattleReward into rows. Each eRelicOne entry
    /// receives its own relic from the reseeded random relic list. An entry that cannot be filled
    /// is removed from the list or replaced. The rows that remain are built in list order.
    /// </summary>
    public void InitBattleRewardUI()
    {
        for(int n=0; n< listBattleRewardItem.Count;n++)
        {
            listBattleRewardItem[n].gameObject.SetActive(false);
        }
        bBattleRewardEnd = false;
        List<CC.RelicKey> listR = GC.listRandomRelic;
        List<CC.RelicKey> listSelect = new List<CC.RelicKey>();
        int nCnt = 0;
        for (int n = 0; n< GC.listBattleReward.Count;n++)
        {
            if(GC.listBattleReward[n] == CC.ItemType.eRelicOne)
            {
                nCnt += 1;
            }
        }
        if(nCnt >0)
        {
            if(listR.Count == 0)
            {
                // Removes only the first eRelicOne. With two entries and an empty relic list, one
                // stays, and the loop below drops it because listSelect is empty.
                GC.listBattleReward.Remove(CC.ItemType.eRelicOne);
            }
            else
            {
                // Reads GC.listRandomRelic again after reseeding, so the picks come from the list
                // as it stands after SetRandomSeed.
                GC.SetRandomSeed(CC.RandomKey.eBattleRewardRelicOne, 0);
                listR = GC.listRandomRelic;
                // Takes the first nCnt relics, capped at the list length. With nCnt 3 and two
                // relics, two are picked and the third eRelicOne is removed in the loop.
                for (int n = 0; n < nCnt; n++)
                {
                    if (n >= listR.Count)
                    {
                        break;
                    }
                    listSelect.Add(listR[n]);
                }
            }
        }
        // nIdx does not advance after a removal, so the entry that slides into that index is
        // visited next.
        int nIdx = 0;
        while (nIdx < GC.listBattleReward.Count)
        {
            System.Object obj = null;
            if (GC.listBattleReward[nIdx].Equals(CC.ItemType.eGold))
            {
                // Gold and soul rows carry their battle totals as boxed ints.
                obj = (int)nBattleGold;
            }
            else if (GC.listBattleReward[nIdx].Equals(CC.ItemType.eSoul))
            {
                obj = (int)uBattleSoul;
            }
            else if(GC.listBattleReward[nIdx].Equals(CC.ItemType.eRelicOne))
            {
                if(listSelect.Count == 0)
                {
                    GC.listBattleReward.Remove(CC.ItemType.eRelicOne);
                    continue;
                }
                // Removes each relic from listSelect once it is used, so every eRelicOne row shows
                // a different relic.
                CC.RelicKey key = listSelect[0];
                if(listSelect.Contains(key))
                {
                    listSelect.Remove(key);
                }
                obj = key;
                // An eNone pick produces no row.
                if(key == CC.RelicKey.eNone)
                {
                    GC.listBattleReward.Remove(CC.ItemType.eRelicOne);
                    continue;
                }
            }
            else if(GC.listBattleReward[nIdx].Equals(CC.ItemType.eRareRelics))
            {
                // With no boss relics, the rare relic entry is replaced by eBattleReward. The new
                // entry is appended at the end and is reached later in this loop because Count
                // grows.
                if(GC.listRandomBossRelic.Count <= 0)
                {
                    GC.listBattleReward.Add(CC.ItemType.eBattleReward);
                    GC.listBattleReward.Remove(CC.ItemType.eRareRelics);
                    continue;
                }
            }
            // Each entry that survives gets one row, built from its type and the object found for
            // it.
            nextBattleReward.InitItem(GC.listBattleReward[nIdx], obj);
            nIdx++;
        }
    }

    /// <summary>
    /// Resets the scroll and the room-modify reference, hides and disables every store card, then
    /// adds one card for each action store entry whose type equals the task key. Cards follow the
    /// enumeration order of dictActionStore.Values.
    /// </summary>
    public void InitStoreList(CC.TaskKey eType)
    {
        srStoreScroll.horizontalNormalizedPosition = 0f;
        itemSpecialModiStore = null;
        for (int i = 0; i < listStoreCard.Count; i++)
        {
            listStoreCard[i].itemCard.rtTransform.localScale = new Vector2(1f, 1f);
            listStoreCard[i].itemCard.btnCard.interactable = false;
            listStoreCard[i].gameObject.SetActive(false);
        }
        List<CC.ActionStoreData> list = new List<CC.ActionStoreData>(BData.dictActionStore.Values);

        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].eType != eType)
                continue;
            ScrollItemActionStore item = GetStoreItem();
            item.InitStoreItem(list[i].eKey);
            // Keeps the room-modify and monster-modify store cards so later code can reach them
            // directly.
            if (list[i].eKey == CC.ActionStoreKey.eRoomModi)
            {
                itemSpecialModiStore = item;
            }
            else if(list[i].eKey == CC.ActionStoreKey.eMonModi)
            {
                itemSpecialMonModiStore = item;
            }
        }
    }

    /// <summary>
    /// Every start option gets one row with an empty label. The description is overwritten on each
    /// pass, so the last option decides it: UI0129 if its key is eStartOptionEnd, otherwise UI0128.
    /// With an empty list no row is added and the description stays unchanged.
    /// </summary>
    public void InitStartOptionEvnet(List<CC.StartOptionData> _data)
    {
        for (int j = 0; j < listEventItem.Count; j++)
        {
            listEventItem[j].gameObject.SetActive(false);
        }
        imgEventImage.sprite = ResourceMgr.GetEventSprite("eMonsterGate");
        bStartOptionEnd = false;

        for (var i = 0; i < _data.Count; i++)
        {
            if (_data[i].eKey.Equals(CC.EventKey.eStartOptionEnd))
            {
                txtEventDesc.text = BData.GetStrings("UI0129");
            }
            else
            {
                txtEventDesc.text = BData.GetStrings("UI0128");
            }
            ScrollItemActionEvent item = GetActionEventItem();
            
            item.InitDist(string.Empty, _data[i].arrCmd, _data[i].arrSubDist, true);
        }
    }

    /// <summary>
    /// Uses the given event, or a random one when null. The event is recorded in the history and as
    /// the last key before the UI is filled. One row is added for each of the three choice slots
    /// whose label is not "-". The card selector opens if entries are pending, and the state is
    /// then saved.
    /// </summary>
    public void InitActionEvent(CC.EventData _data = null)
    {
        for(int j = 0; j< listEventItem.Count; j++)
        {
            listEventItem[j].gameObject.SetActive(false);
        }
        bEventEnd = false;
        if (_data != null)
        {
            dataActionEvent = _data;
        }
        else
        {
            dataActionEvent = BData.GetRandomEvent();
        }
        // Recorded before SaveData, so a reload brings back this event through the last key in
        // LoadActionCard.
        GC.current.listEvent.Add(dataActionEvent.eKey);
        GC.current.eLastActionEventKey = dataActionEvent.eKey;
        GC.RefreshAbsentEvent();
        txtEventDesc.text = dataActionEvent.strMsg;
        imgEventImage.sprite = dataActionEvent.sprite;
        // "-" marks an unused slot. An event whose third label is "-" shows two rows.
        if (!dataActionEvent.strDist01.Equals("-"))
        {
            ScrollItemActionEvent item = GetActionEventItem();
            item.InitDist(dataActionEvent.strDist01, dataActionEvent.arrCmd01,
                dataActionEvent.arrSubDist01, false);
        }
        if (!dataActionEvent.strDist02.Equals("-"))
        {
            ScrollItemActionEvent item = GetActionEventItem();
            item.InitDist(dataActionEvent.strDist02, dataActionEvent.arrCmd02,
                dataActionEvent.arrSubDist02, false);
        }
        if (!dataActionEvent.strDist03.Equals("-"))
        {
            ScrollItemActionEvent item = GetActionEventItem();
            item.InitDist(dataActionEvent.strDist03, dataActionEvent.arrCmd03,
                dataActionEvent.arrSubDist03, false);
        }
        // Opens the card selector through obj only when a selector entry is pending.
        if (GC.listCardSelector.Count != 0)
        {
            obj.SettingUI(CC.UIActionType.eCardSelector, true, string.Empty);
        }
        SaveData();
    }

    /// <summary>
    /// Stores the command and card count and sets the default buttons (save hidden, skip shown). It
    /// clears the previous cards, then builds cards for the command. An unknown command only shows
    /// message UI0072.
    /// </summary>
    public void InitSelector(CC.CardCmd _eCmd, int _nCardCnt)
    {
        eCardSelectCmd = _eCmd;
        nCardSelectCnt = _nCardCnt;
        goCardSelectSave.SetActive(false);
        goCardSkip.SetActive(true);
        RemoveSelectItemCards();
        switch (eCardSelectCmd)
        {
            case CC.CardCmd.eRoom:
                SetRandomRoomCard();
                SetTopDesc(true, BData.GetStrings("UI0258"));
                break;
            case CC.CardCmd.eRelic:
            case CC.CardCmd.eRareRelic:
                SetRandomRelic(_eCmd);
                break;
            case CC.CardCmd.eBattleReward:
                SetRandomBattleReward();
                goTutorialButton.SetActive(true);
                nowTutorialKind = CC.TutorialKinds.eBattleReward;
                // The PlayerPrefs flag becomes 1 after the first showing, so the tutorial pops up
                // only once per device. The tutorial button stays available.
                if (PlayerPrefs.GetInt("TutorialBattleReward", 0) == 0)
                {
                    ShowTutorial(CC.TutorialKinds.eBattleReward);
                    PlayerPrefs.SetInt("TutorialBattleReward", 1);
                }
                break;
            case CC.CardCmd.eCulture:
                SetCultureMonster();
                SetTopDesc(true, BData.GetStrings("UI0257"));
                break;
            case CC.CardCmd.eDungeon:
                // The dungeon choice cannot be skipped or saved from this screen.
                goCardSkip.SetActive(false);
                goCardSelectSave.SetActive(false);
                goTutorialButton.SetActive(true);
                nowTutorialKind = CC.TutorialKinds.eDungeon;
                if (PlayerPrefs.GetInt("TutorialDungeon", 0) == 0)
                {
                    ShowTutorial(CC.TutorialKinds.eDungeon);
                    PlayerPrefs.SetInt("TutorialDungeon", 1);
                }
                SetDungeonAction();
                if (GC.CheckRelic(CC.RelicKey.eMassageParlor))
                {
                    // Heals floor(monster count / 5) × round(relic value). For example, 12
                    // monsters with a value of 3.0 give 2 × 3 = 6. Fewer than 5 monsters heal
                    // nothing.
                    GC.HealMawangByNumber(Mathf.FloorToInt(GC.GetPlayerMonsterList(false).Count / 5) *
                        Mathf.RoundToInt(GC.GetRelicValue01(CC.RelicKey.eMassageParlor)));
                }
                break;
            case CC.CardCmd.eEgg:
                SetRandomEgg();
                break;
            case CC.CardCmd.eEquipment:
                // Builds three fresh equipment cards; the rare case below passes true to
                // CreateNewPlayerEquipment.
                for (int i = 0; i < 3; i++)
                {
                    GetCardSelectItem().InitEquipmentCard(eCardSelectCmd,
                        GC.CreateNewPlayerEquipment(false));
                }
                break;
            case CC.CardCmd.eRareEquipment:
                for (int i = 0; i < 3; i++)
                {
                    GetCardSelectItem().InitEquipmentCard(eCardSelectCmd,
                        GC.CreateNewPlayerEquipment(true));
                }
                break;
            default:
                SetMsg(BData.GetStrings("UI0072"), true);
                break;
        }
    }

    /// <summary>
    /// Row pool: it reuses the first inactive row, otherwise clones row 0 under the same parent at
    /// scale 1 and adds the clone to the list. The list must hold at least one row.
    /// </summary>
    ScrollItemBattleResult GetBattleResultItem()
    {
        for (int i = 0; i < listBattleResultItem.Count; i++)
        {
            if (!listBattleResultItem[i].gameObject.activeSelf)
            {
                listBattleResultItem[i].gameObject.SetActive(true);
                return listBattleResultItem[i];
            }
        }
        GameObject prefab = Instantiate(listBattleResultItem[0].gameObject);
        RectTransform rtPrefab = prefab.transform as RectTransform;
        rtPrefab.SetParent(listBattleResultItem[0].transform.parent, false);
        rtPrefab.localScale = new Vector2(1f, 1f);
        ScrollItemBattleResult item = prefab.GetComponent<ScrollItemBattleResult>();
        listBattleResultItem.Add(item);
        prefab.SetActive(true);
        return item;
    }

    /// <summary>
    /// Shows the battle result panel and applies the experience. Each amount is its base × (1 +
    /// bonus of its book if read), truncated to long. For example, 200 unit exp with an eArtOfWar
    /// value of 0.25 gives 250. The dataMW amount also starts from nBattleUnitExp but uses
    /// eRealization.
    /// </summary>
    public void InitBattleResult()
    {
        nResultTouch = 0;
        SettingUI(CC.UIActionType.eBattleResult, true, string.Empty);
        goBattleResultDecide.SetActive(false);
        int nBeforeLevel = (int)GC.current.dataMW.nLevel;
        int nAfterLevel = 0;

        long uCalcUnitExp = (long)(nBattleUnitExp *
            (1f + (GC.isBookRead(CC.BookKey.eArtOfWar) ? GC.GetBookReadValue(CC.BookKey.eArtOfWar) : 0f)));
        long uCalcMWExp = (long)(nBattleUnitExp *
            (1f + (GC.isBookRead(CC.BookKey.eRealization) ? GC.GetBookReadValue(CC.BookKey.eRealization) : 0f)));
        long uCalcRoomExp = (long)(nBattleExp *
            (1f + (GC.isBookRead(CC.BookKey.eArchitecture) ? GC.GetBookReadValue(CC.BookKey.eArchitecture) : 0f)));

        List<long> keyList = new List<long>(dictRoom.Keys);
        List<CC.PlayerMonsterData> listPM = GC.GetPlayerMonsterList(true);

        // Read before experience is added, so the bar can start from the old fill.
        float fBeforeExpRate = (float)GC.current.dataMW.nNewExp / 
            (float)GC.CalcNeedExpMonster((int)GC.current.dataMW.nLevel, GC.current.dataMW.byGrade);
        // Gives experience and levels up dataMW, then each listed monster, then every room in
        // dictRoom, using the stored key list.
        GC.AddExpPlayerMonster(GC.current.dataMW, uCalcMWExp);
        GC.AutoLevelUpMonster(GC.current.dataMW);
        nAfterLevel = (int)GC.current.dataMW.nLevel;
        for (int n = 0; n < listPM.Count; n++)
        {
            GC.AddExpPlayerMonster(listPM[n], uCalcUnitExp);
            GC.AutoLevelUpMonster(listPM[n]);
        }
        for (int n = 0; n < keyList.Count; n++)
        {
            CC.PlayerAreaData dataAD = GC.GetPlayerAreaData(keyList[n]);
            // The demon lord's room (value 0) gets no room experience.
            if (dataAD.eRoomID == 0)
                continue;
            GC.AddExpPlayerRoom(dataAD, uCalcRoomExp);
            GC.AutoLevelUpRoom(dataAD);
        }


        // Values after leveling, measured against the need of the new level.
        long unNewExp = GC.current.dataMW.nNewExp;
        long unNeedExp = GC.CalcNeedExpMonster(
            (int)GC.current.dataMW.nLevel, GC.current.dataMW.byGrade);
        imgBattleResultMWSym.sprite = ResourceMgr.GetEtcSprite
            ("mi" + GC.current.dataMW.sID);
        textBattleResultMWName.text = BData.GetUnit(
            GC.current.dataMW.sID).strName;
        textBattleResultMWName.rectTransform.SetSizeWithCurrentAnchors(
            RectTransform.Axis.Horizontal, textBattleResultMWName.preferredWidth);
        // Shows 10 less than the real gain; BattleResultAnimation counts up the last 10. For
        // example, 250 shows +240 and then counts up to +250.
        textBattleResultMonExp.text = "+" + (uCalcUnitExp - 10).ToString("N0") + "exp";
        textBattleResultRoomExp.text = "+" + (uCalcRoomExp - 10).ToString("N0") + "exp";
        textBattleResultMWExp.text = "+" + uCalcMWExp.ToString("N0") + "exp" + "(" + unNewExp.ToString("N0") + "/" + unNeedExp.ToString("N0") + ")";
        float fNewMWExp = (float)unNewExp / (float)unNeedExp;
        // After a level-up the bar starts empty, because the new ratio is measured against the new
        // level; otherwise it starts at the old ratio.
        if((nAfterLevel - nBeforeLevel) > 0)
        {
            imgBattleResultMWExpFillInc.fillAmount = imgBattleResultMWExpFill.fillAmount = 0f;
        }
        else
        {
            imgBattleResultMWExpFillInc.fillAmount = imgBattleResultMWExpFill.fillAmount = fBeforeExpRate;
        }
        // Shows nLevel plus one, with the gain in orange or a gray dash. For example, going from 4
        // to 6 shows "Lv.7(▲2)".
        textBattleResultMWLevel.text = "Lv." + (nAfterLevel + 1).ToString("N0") +
            ((nAfterLevel -nBeforeLevel) > 0 ?
            "<color=orange>(▲" + (nAfterLevel -nBeforeLevel) + ")</color>"
            : "<color=gray>(-)</color>");
        textBattleResultMWLevel.rectTransform.SetSizeWithCurrentAnchors(
            RectTransform.Axis.Horizontal, textBattleResultMWLevel.preferredWidth);
        // Uses the unit's own controller when there is no skin or the skin does not match sID, and
        // the skin's controller otherwise; either name gets "_UI" added.
        if (GC.current.dataMW.eSkinKey == CC.UnitSkinKey.eNone || 
            !GC.IsSkinMatch(GC.current.dataMW.eSkinKey, GC.current.dataMW.sID))
        {
            aniBattleResultMW.runtimeAnimatorController =
                ResourceMgr.GetUnitController
                (BData.GetUnit(GC.current.dataMW.sID).strController + "_UI");
        }
        else
        {
            aniBattleResultMW.runtimeAnimatorController =
                ResourceMgr.GetUnitController
                (BData.GetUnitSkinData(GC.current.dataMW.eSkinKey).strController + "_UI");
        }
        InitBattleRewardUI();
        // The rows of the monsters' and the rooms' exp, in place of the last result's rows.
        HideItems(listBattleResultItem);
        BattleResultOn(0f);
        // Stops a running animation so that two coroutines do not write the same texts and fill.
        if(crBattleResultAni!= null)
        {
            StopCoroutine(crBattleResultAni);
        }
        crBattleResultAni = StartCoroutine(BattleResultAnimation(uCalcUnitExp, uCalcRoomExp, fNewMWExp));
    }

    /// <summary>
    /// Runs in unscaled time, so it plays even with Time.timeScale at 0. The title eases from x
    /// -300 to 30 in 0.4s. After 0.1s both exp texts count up their last 10 in 0.5s and pop. After
    /// another 0.1s the bar fill grows to fMWExpInc in about 0.33s.
    /// </summary>
    IEnumerator BattleResultAnimation(long uUnitExp, long uRoomExp, float fMWExpInc)
    {
        float fTime = 0f;
        long uDefUnitExp = uUnitExp - 10;
        long uDefRoomExp = uRoomExp - 10;
        float fDefMWExpPer = imgBattleResultMWExpFillInc.fillAmount;
        float fDefMWExpIncPer = fMWExpInc - fDefMWExpPer;
        float fRate = 0f;
        fTime = 0f;
        txtBattleResultTitle.rectTransform.anchoredPosition = new Vector2(-300f, 0f);
        while (true)
        {
            // Clamping to 1 makes the exact equality test that ends the loop reachable.
            fTime = Mathf.Min(fTime + Time.unscaledDeltaTime * 2.5f, 1f);
            fRate = Easing.Cubic.Out(fTime);
            txtBattleResultTitle.rectTransform.anchoredPosition = 
                new Vector2(-300f + 330f * fRate, 0f);
            if (fTime == 1f) break;
            yield return null;
        }
        yield return new WaitForSeconds(0.1f);
        fTime = 0f;
        while (true)
        {
            fTime = Mathf.Min(fTime + Time.unscaledDeltaTime * 2f, 1f);
            textBattleResultMonExp.text = "+" + (uDefUnitExp + 10 * fTime).ToString("N0") + "exp";
            textBattleResultRoomExp.text = "+" + (uDefRoomExp + 10 * fTime).ToString("N0") + "exp";
            if (fTime == 1f) break;
            yield return null;
        }
        ToBigAnimation(textBattleResultMonExp.rectTransform, 1f, 1.1f, 10f);
        ToBigAnimation(textBattleResultRoomExp.rectTransform, 1f, 1.1f, 10f);

        yield return new WaitForSeconds(0.1f);

        fTime = 0f;
        while (true)
        {
            fTime = Mathf.Min(fTime + Time.unscaledDeltaTime * 3f, 1f);
            imgBattleResultMWExpFillInc.fillAmount = fDefMWExpPer + fDefMWExpIncPer * fTime;

            if (fTime == 1f) break;
            yield return null;
        }
        // Writes the exact final values, which the "N0" rounding of the count-up might not have
        // shown.
        textBattleResultMonExp.text = "+" + uUnitExp.ToString("N0") + "exp";
        textBattleResultRoomExp.text = "+" + uRoomExp.ToString("N0") + "exp";
        imgBattleResultMWExpFillInc.fillAmount = fMWExpInc;
    }

    /// <summary>
    /// Adds one unit row and one room row. dataMW is appended and the list reversed, so dataMW is
    /// listed first.
    /// </summary>
    void BattleResultOn(float fNewTime)
    {
        List<long> keyList = new List<long>(dictRoom.Keys);
        List<CC.PlayerMonsterData> listMon = GC.GetPlayerMonsterList(true);
        listMon.Add(GC.current.dataMW);
        listMon.Reverse();
        GetBattleResultItem().InitItem(CC.ItemType.eUnit,
            listMon, nBattleUnitExp);
        GetBattleResultItem().InitItem(CC.ItemType.eRoom,
            keyList, nBattleExp);
    }

    /// <summary>
    /// Takes the next display card, shows the room as a destroy card anchored to the parent's
    /// top-right with an offset pivot, and animates it out. The monster and prisoner versions below
    /// do the same.
    /// </summary>
    public void ShowDisappearRoom(CC.PlayerAreaData data)
    {
        ScrollItemCard card = NextShowCard;
        card.InitRoomCard(CC.CardCmd.eRoomDestroy, data, false, 0, 0f, 1f);
        card.rtTransform.anchorMax = card.rtTransform.anchorMin = new Vector2(1f, 1f);
        card.rtTransform.pivot = new Vector2(0.5f, 5f);
        StartCoroutine(DisappearCardAnimaion(card.rtTransform));
    }

    public void ShowDisappearMonster(CC.PlayerMonsterData data)
    {
        ScrollItemCard card = NextShowCard;
        card.InitUnitCard(CC.CardCmd.eMonDestroy, data);
        card.rtTransform.anchorMax = card.rtTransform.anchorMin = new Vector2(1f, 1f);
        card.rtTransform.pivot = new Vector2(0.5f, 5f);
        StartCoroutine(DisappearCardAnimaion(card.rtTransform));
    }

    public void ShowDisappearPrisoner(CC.PlayerPrisonerData data)
    {
        ScrollItemCard card = NextShowCard;
        card.InitPrisonerCard(CC.CardCmd.ePrisonerDestroy, data.sID, 0);
        card.rtTransform.anchorMax = card.rtTransform.anchorMin = new Vector2(1f, 1f);
        card.rtTransform.pivot = new Vector2(0.5f, 5f);
        StartCoroutine(DisappearCardAnimaion(card.rtTransform));
    }

    /// <summary>
    /// The relic card runs its own disappear animation.
    /// </summary>
    public void ShowDisappearRelic(CC.RelicKey eKey)
    {
        ScrollItemCard card = NextShowCard;
        card.InitRelicCard(CC.CardCmd.eRelicDestroy, eKey);
        card.ShowDisappearRelic();
    }

    /// <summary>
    /// Wraps one room into a list and uses the list version.
    /// </summary>
    public void ShowAcquireRoom(CC.PlayerAreaData data)
    {
        List<CC.PlayerAreaData> list = new List<CC.PlayerAreaData>();
        list.Add(data);
        ShowAcquireRoom(list);
    }

    /// <summary>
    /// Each card gets its index and the total count so ShowAcquire can handle the cards as a group.
    /// </summary>
    public void ShowAcquireRoom(List<CC.PlayerAreaData> list)
    {
        ScrollItemCard[] card = new ScrollItemCard[list.Count];
        for(int i=0; i< list.Count;i++)
        {
            card[i] = NextShowCard;
            card[i].InitRoomCard(CC.CardCmd.eRoomDetail, list[i], false, 0, 0f, 1f);
            card[i].ShowAcquire(i, list.Count);
        }
    }

    public void ShowAcquireMonster(CC.PlayerMonsterData data)
    {
        List<CC.PlayerMonsterData> list = new List<CC.PlayerMonsterData>();
        list.Add(data);
        ShowAcquireMonster(list);
    }

    public void ShowAcquireMonster(List<CC.PlayerMonsterData> list)
    {
        ScrollItemCard[] card = new ScrollItemCard[list.Count];
        for (int i = 0; i < list.Count; i++)
        {
            card[i] = NextShowCard;
            card[i].InitUnitCard(CC.CardCmd.ePlayerMonsterDetail, list[i]);
            card[i].ShowAcquire(i, list.Count);
        }
    }

    public void ShowChangeMonster(CC.PlayerMonsterData dataBefore, CC.PlayerMonsterData dataAfter)
    {
        List<CC.PlayerMonsterData> listBefore = new List<CC.PlayerMonsterData>();
        List<CC.PlayerMonsterData> listAfter = new List<CC.PlayerMonsterData>();
        listBefore.Add(dataBefore);
        listAfter.Add(dataAfter);
        ShowChangeMonster(listBefore, listAfter);
    }

    /// <summary>
    /// Pairs cards by index, taking a before card and then an after card from NextShowCard.
    /// listAfter needs at least as many entries as listBefore. A single coroutine animates every
    /// pair.
    /// </summary>
    public void ShowChangeMonster(List<CC.PlayerMonsterData> listBefore, List<CC.PlayerMonsterData> listAfter)
    {
        List<RectTransform> listBeforeRT = new List<RectTransform>();
        List<RectTransform> listAfterRT = new List<RectTransform>();
        for (int i=0;i< listBefore.Count;i++)
        {
            ScrollItemCard cardBefore = NextShowCard;
            cardBefore.InitUnitCard(CC.CardCmd.ePlayerMonsterDetail, listBefore[i]);
            listBeforeRT.Add(cardBefore.rtTransform);
            ScrollItemCard cardAfter = NextShowCard;
            cardAfter.InitUnitCard(CC.CardCmd.ePlayerMonsterDetail, listAfter[i]);
            listAfterRT.Add(cardAfter.rtTransform);
        }
        StartCoroutine(ChangeCardAnimation(listBeforeRT, listAfterRT, false));
    }

    /// <summary>
    /// Wraps the single prisoner and monster into lists and passes bShowBG on to the list version.
    /// </summary>
    public void ShowChangeMonsterFromPrisoner(CC.PlayerPrisonerData dataBefore, CC.PlayerMonsterData dataAfter, bool bShowBG = false)
    {
        List<CC.PlayerPrisonerData> listBefore = new List<CC.PlayerPrisonerData>();
        List<CC.PlayerMonsterData> listAfter = new List<CC.PlayerMonsterData>();
        listBefore.Add(dataBefore);
        listAfter.Add(dataAfter);
        ShowChangeMonsterFromPrisoner(listBefore, listAfter, bShowBG);
    }
}
