/*
 * Switches the defence page between its screens, animates panels and buttons, reuses pooled list
 * items, refreshes the demon lord's power buttons and resolves event branches. SettingUI is the
 * hub: it hides every view, records the new type in GC.eDungeonUIType, turns on the chosen
 * screen's root, shows a one-time tutorial tracked in PlayerPrefs and plays music if a case picked
 * a track. ReturnToDungeonCardSelector and OnSelectEventDist choose the next screen from the flags
 * bDarkDealerEnd, bEventEnd and bStartOptionEnd, then call back into SettingUI. The coroutine
 * handles crShowCardSelect and crMainPanel are stopped before their animations restart, so two
 * copies never write the same layout at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CC;


public partial class pageDefence : UIMgr
{

  // 화면 UI 설정
  public void SettingUI(UIActionType eType, bool bSound = true, string strFixText = "")
  {
    // The top bar is enabled on every call, including the eNone call that returns early.
    grTopbar.enabled = true;

    // All views are hidden before the switch, so each case only has to turn on its own root; eNone
    // therefore leaves the page with nothing shown.
    AllUIViewOff();

    GC.eDungeonUIType = eType;    // 현재 던전 ui 타입

    // Stops a card-select spacing animation left over from an earlier eCardSelector screen; the
    // eCardSelector case below starts a fresh one.
    if (crShowCardSelect != null)
    {
      StopCoroutine(crShowCardSelect);
    }

    string strBGM = string.Empty;
    // eNone still records the type in GC.eDungeonUIType and hides every view, but it plays no
    // music.
    if (eType == UIActionType.eNone)
    {
      return;
    }
    else if (eType != UIActionType.eBattle)
    {
      // Every screen except battle clears the readied power, so a power chosen before battle
      // survives only into the battle screen.
      OnReadyPower(PowerKey.eNone);
    }

    switch (eType)
    {
      case UIActionType.eDarkDealer:
        goUIDarkDealerMain.SetActive(true);
        break;
      case UIActionType.eDarkDealerSub:
        goUIDarkDealer.SetActive(true);
        break;

      case UIActionType.eTorture:
        // The torture screen resets its step index, sorts by seven criteria in the listed order
        // and starts from an empty PlayerTortureData before InitTorture runs.
        nTortureProcessIdx = 0;
        goUITorture.SetActive(true);
        List<SortMgr.SortType> dataListTorture = new List<SortMgr.SortType>();
        dataListTorture.Add(SortMgr.SortType.eGrade);
        dataListTorture.Add(SortMgr.SortType.eNonBatch);
        dataListTorture.Add(SortMgr.SortType.eHP);
        dataListTorture.Add(SortMgr.SortType.eAtk);
        dataListTorture.Add(SortMgr.SortType.eDef);
        dataListTorture.Add(SortMgr.SortType.eLv);
        dataListTorture.Add(SortMgr.SortType.eGet);
        mgrSortTorture.Init(dataListTorture); // 정렬관련
        dataTempTorture = new PlayerTortureData();
        InitTorture();
        break;

      case UIActionType.eMiniMap:
        // Restores the saved scroll position before the map becomes visible.
        srMiniMap.verticalNormalizedPosition = miniMapPos;
        goUIMiniMap.SetActive(true);
        break;

      case UIActionType.eFreeSelectItem:
        goUIFreeSelectItem.SetActive(true);
        break;

      case UIActionType.eMonsterSale:
        goUIMonsterSale.SetActive(true);
        SetTopDesc(true, BData.GetStrings("UI0331"));
        InitMonsterSale();
        break;

      case UIActionType.eRoomUpgrade:
        goRoomUpgradeConfirm.SetActive(false);
        SetTopDesc(true, BData.GetStrings("UI0051"));
        textRoomUpgradeBack.text = strFixText;
        List<Room> list = new List<Room>(dictRoom.Values);
        for (int i = 0; i < list.Count; i++)
        {
          // Every room gets the dark red build-check tint first; rooms with no key or of shrine
          // type are then skipped, so their check object keeps whatever state it already had.
          list[i].scArea.srBuildChk.color = new Color(0.44705883f, 0, 0);

          if (list[i].eRoom == RoomKey.eNone || BData.GetRoom(list[i].eRoom).eRoomType == RoomType.eShrine)
            continue;

          // For other rooms, the check marker is shown only while the room's area has not yet been
          // upgraded.
          if (GC.GetPlayerAreaData(list[i].scArea.uAreaUID).bRoomUpgrade)
          {
            list[i].scArea.goBuildChk.SetActive(false);
          }
          else
          {
            list[i].scArea.goBuildChk.SetActive(true);
          }
        }
        goUIRoomUpgrade.SetActive(true);
        break;

      case UIActionType.eHeroUpgrade:
        SetTopDesc(true, BData.GetStrings("UI0306"));
        goUIHeroUpgrade.SetActive(true);
        break;

      case UIActionType.eRoomExchange:
        goUIRoomExchange.SetActive(true);
        break;

      case UIActionType.eUnitSkillChange:
        goUIUnitSkillChange.SetActive(true);
        break;
      case UIActionType.eMonsterSpeicalModi:
        goUIMonsterSpecialModi.SetActive(true);
        goTutorialButton.SetActive(true);
        nowTutorialKind = TutorialKinds.eMonsterSpeicalModi;
        // One-time tutorial: a missing key reads as 0, so the tutorial shows on the first visit
        // and the key is set to 1. The tutorial button stays on, with nowTutorialKind set, so it
        // can be reopened by hand. Later cases repeat this with their own keys.
        if (PlayerPrefs.GetInt("TutorialMonsterSpeicalModi", 0) == 0)
        {
          ShowTutorial(TutorialKinds.eMonsterSpeicalModi);
          PlayerPrefs.SetInt("TutorialMonsterSpeicalModi", 1);
        }
        break;
      case UIActionType.eMonsterSpeicalModiList:
        goUIMonsterSpecialModiList.SetActive(true);
        goTutorialButton.SetActive(true);
        nowTutorialKind = TutorialKinds.eMonsterSpeicalModiList;
        if (PlayerPrefs.GetInt("TutorialMonsterSpeicalModiList", 0) == 0)
        {
          ShowTutorial(TutorialKinds.eMonsterSpeicalModiList);
          PlayerPrefs.SetInt("TutorialMonsterSpeicalModiList", 1);
        }
        break;
      case UIActionType.eRoomSpecialModi:
        goUIRoomSpecialModi.SetActive(true);
        goTutorialButton.SetActive(true);
        nowTutorialKind = TutorialKinds.eRoomSpecialModi;
        if (PlayerPrefs.GetInt("TutorialRoomSpecialModi", 0) == 0)
        {
          ShowTutorial(TutorialKinds.eRoomSpecialModi);
          PlayerPrefs.SetInt("TutorialRoomSpecialModi", 1);
        }
        break;
      case UIActionType.eRoomSpecialModiList:
        goUIRoomSpecialModiList.SetActive(true);
        goTutorialButton.SetActive(true);
        nowTutorialKind = TutorialKinds.eRoomSpecialModiList;
        if (PlayerPrefs.GetInt("TutorialRoomSpecialModiList", 0) == 0)
        {
          ShowTutorial(TutorialKinds.eRoomSpecialModiList);
          PlayerPrefs.SetInt("TutorialRoomSpecialModiList", 1);
        }
        break;
      case UIActionType.eCompareAndList:
        goUIMWCompose.SetActive(true);
        break;

      case UIActionType.eStartOption:
        strBGM = "bgm_event";
        goUIActionEvent.SetActive(true);
        break;

      case UIActionType.eQuest:
        goUIQuest.SetActive(true);
        SetMenuTitle(true, "UI0106");
        break;

      case UIActionType.eBattleResult:
        goUIBattleResult.SetActive(true);
        // Re-enables the top bar buttons that the eBattle case disables.
        btnTopBarActionCard.interactable = true;
        btnTopBarDungeon.interactable = true;
        strBGM = "readyForBattle2";
        break;

      case UIActionType.eBattle:
        goUIBattle.SetActive(true);
        btnTopBarActionCard.interactable = false;
        btnTopBarDungeon.interactable = false;
        goTutorialButton.SetActive(true);
        nowTutorialKind = TutorialKinds.eBattle;
        if (PlayerPrefs.GetInt("TutorialBattle", 0) == 0)
        {
          ShowTutorial(TutorialKinds.eBattle);
          PlayerPrefs.SetInt("TutorialBattle", 1);
        }
        // The battle kind is copied from GC, and the UI camera is set to a fixed orthographic size
        // for the battle view.
        eBattleKind = GC.eBattleType;
        this._uiCamera.orthographicSize = 225.0f; 
        // One of two battle tracks is chosen by whether GC.GetRandom(0, 2) returns 0.
        if (GC.GetRandom(0, 2) == 0)
          strBGM = "battle03";
        else
          strBGM = "battle04";
        SetDay(true);
        break;

      case UIActionType.eActionCardTree:
        strBGM = "intro";
        goDay.SetActive(true);
        // The "N0" format adds group separators, so day 1234 shows as "D+1,234" under a culture
        // that uses commas.
        textDay.text = "D+" + GC.nDay.ToString("N0");
        actionTreeCanvas.gameObject.SetActive(true);
        btnTopBarActionCard.interactable = true;
        btnTopBarDungeon.interactable = true;
        // Only the first completed torture in the dictionary's value order gets its ending popup
        // when this screen opens.
        if (GC.dictCompleteTorture.Count > 0)
        {
          PopupTorture pageTorture = AddPage("PopupTorture") as PopupTorture;
          pageTorture.InitEnd(new List<PlayerTortureData>(GC.dictCompleteTorture.Values)[0]);   // 고문 완료 연출
        }
        goTutorialButton.SetActive(true);
        nowTutorialKind = TutorialKinds.eActionCard;
        if (PlayerPrefs.GetInt("TutorialActionCard", 0) == 0)
        {
          ShowTutorial(TutorialKinds.eActionCard);
          PlayerPrefs.SetInt("TutorialActionCard", 1);
        }
        break;

      case UIActionType.eCardSelector:
        goUICardSelect.SetActive(true);
        // The spread animation starts before the command is parsed, and its handle is kept so the
        // next SettingUI call can stop it.
        crShowCardSelect = StartCoroutine(ShowCardSelect());
        // The front queue entry has the form "Command,count". For example, "eDungeon,3" gives eCmd
        // = eDungeon and nCount = 3. A malformed entry makes int.Parse or Enum.Parse throw, and an
        // empty queue fails at index 0.
        string[] arrayCmd = GC.listCardSelector[0].Split(',');
        int nCount = int.Parse(arrayCmd[1]);
        CardCmd eCmd = (CardCmd)Enum.Parse(typeof(CardCmd), arrayCmd[0]);
        // ##도전과제 3.행동상자 에서 배치만 선택 제외 ##
        if (GC.isPlayingChallenge(ChallengeBattleKey.eChoiceAB))
        {
          // During the eChoiceAB challenge, every non-dungeon selector is cut to 2 choices.
          if (eCmd != CardCmd.eDungeon)
            nCount = 2;
        }
        InitSelector(eCmd, nCount);
        // The entry is removed only after InitSelector, so each call uses up exactly one queued
        // command.
        GC.listCardSelector.RemoveAt(0);
        break;

      case UIActionType.eMonsterSet:
        // Placement restarts at slot 0 with HP sorting before the list is rebuilt.
        nSelectBatchMonsterPos = 0;
        GC.bDungeonSetToMonSet = false;
        goUIMonsterSet.SetActive(true);
        strBGM = "readyForBattle2";

        goTutorialButton.SetActive(true);
        nowTutorialKind = TutorialKinds.eMonsterSet;
        if (PlayerPrefs.GetInt("TutorialMonsterSet", 0) == 0)
        {
          ShowTutorial(TutorialKinds.eMonsterSet);
          PlayerPrefs.SetInt("TutorialMonsterSet", 1);
        }

        monsterBatchSort = SortType.eHP;

        SetTopDesc(true, BData.GetStrings("UI0039"));
        RefreshBatchMonsterListSort(true);
        break;

      case UIActionType.eActionDealer:
        SetTopDesc(true, BData.GetStrings("UI0180"));
        goUIDealerStore.SetActive(true);
        btnActionStoreSelect.gameObject.SetActive(false);
        // The store rows are refreshed only when they already exist.
        if (itemSpecialModiStore != null)
        {
          itemSpecialModiStore.Refresh();
        }
        if (itemSpecialMonModiStore != null)
        {
          itemSpecialMonModiStore.Refresh();
        }
        break;

      case UIActionType.eDungeonSet:
        strBGM = "readyForBattle2";
        goUIDungeonSet.SetActive(true);
        // The build, upgrade and change buttons and all card items start hidden. The left card is
        // filled from the first pending dungeon-set entry, if there is one.
        btnDungeonSet.gameObject.SetActive(false);
        btnDungeonUpg.gameObject.SetActive(false);
        btnDungeonChn.gameObject.SetActive(false);
        itemDungeonSet.gameObject.SetActive(false);
        itemDungeonUpg.gameObject.SetActive(false);
        itemDungeonChn.gameObject.SetActive(false);
        itemLeftCard.gameObject.SetActive(false);
        itemRightCard.gameObject.SetActive(false);

        goTutorialButton.SetActive(true);
        nowTutorialKind = TutorialKinds.eDungeonSet;
        if (PlayerPrefs.GetInt("TutorialDungeonSet", 0) == 0)
        {
          ShowTutorial(TutorialKinds.eDungeonSet);
          PlayerPrefs.SetInt("TutorialDungeonSet", 1);
        }

        textBuildSkip.text = BData.GetStrings("UI0100");

        if (GC.listDungeonSetData.Count > 0)
        {
          SettingLeftCard(ItemType.eRoom, GC.listDungeonSetData[0]);
        }
        break;

      case UIActionType.eActionEvent:    // 이벤트 구동
        btnTopBarActionCard.interactable = true;
        btnTopBarDungeon.interactable = true;
        strBGM = "bgm_event";
        goUIActionEvent.SetActive(true);
        break;

      case UIActionType.eViewCardList:   // 몬스터 리스트 전체보기
        goUIPlayerCardList.SetActive(true);
        break;

      // The end boss battle reuses the battle root. Its EndBossBattle coroutine handle is not
      // stored, so a later SettingUI call does not stop it.
      case UIActionType.eEndBossBattle:
        goUIBattle.SetActive(true);
        goEndBossBattle.SetActive(true);
        strBGM = "boss_battle";
        eBattleKind = TaskKey.eBossBattle;
        StartCoroutine(EndBossBattle(1.5f, 1f));
        break;

      case UIActionType.eTopbarViewCard:
        goUIMonsterList.SetActive(true);
        break;

      case UIActionType.eMonsterCompose:
        goUIMonsterComposeList.SetActive(true);
        break;

    }
    // Music changes only when a case chose a track and bSound is true; other screens keep the
    // track already playing.
    if (strBGM.Length > 0 && bSound)
    {
      UIMgr.PlayMusic(strBGM);
    }
  }


  //--------------------- 메인 패널 우측 버튼 바 등장 --------------------
  public void ShowMainPanel(RectTransform rtPanel)
  {
    // Stops a running slide before starting a new one, so two coroutines never move the same
    // panel.
    if (crMainPanel != null)
    {
      StopCoroutine(crMainPanel);
    }
    crMainPanel = StartCoroutine(StartShowMainPanel(rtPanel));
  }
  IEnumerator StartShowMainPanel(RectTransform rtPanel)
  {
    // A CanvasGroup is added on first use and stays on the panel afterwards.
    CanvasGroup cg = rtPanel.GetComponent<CanvasGroup>();
    if (cg == null)
    {
      cg = rtPanel.gameObject.AddComponent<CanvasGroup>();
    }
    cg.alpha = 0f;
    float fTime = 0f;
    float fRate = 0f;
    while (fTime < 1f)
    {
      // Unscaled time keeps the slide running while the game is paused. Clamping to 1 ends the
      // loop after about one second. The panel rises from y = -100 to 0 while fading in; at fRate
      // 0.5 it sits at y = -50 with alpha 0.5.
      fTime = Mathf.Clamp(fTime + Time.unscaledDeltaTime, 0f, 1f);
      fRate = Easing.Exponential.Out(fTime);
      rtPanel.anchoredPosition = new Vector2(0f, -100+(100 * fRate));
      cg.alpha = fRate;
      yield return null;
    }
  }
  IEnumerator ShowAnyButton(RectTransform rtButton, float fStartX, float fMoveX, float fStartY, float fMoveY, float fSpeed)
  {
    float fTime = 0f;
    float fRate = 0f;
    while (fTime < 1f)
    {
      // fSpeed scales the clock, so the move lasts about 1/fSpeed seconds (fSpeed 2 takes about
      // 0.5 s). The position is start plus move times the eased rate on each axis.
      fTime = Mathf.Clamp(fTime + Time.unscaledDeltaTime * fSpeed, 0f, 1f);
      fRate = Easing.Exponential.Out(fTime);
      rtButton.anchoredPosition = new Vector2(fStartX + fMoveX * fRate, fStartY + fMoveY * fRate);
      yield return null;
    }
  }

  ScrollItemCard GetTopbarMonViewListItem()
  {
    // Pool lookup: returns the first inactive item as it is, so the caller must activate it. If
    // every item is active, the first one is cloned under the same parent at its local position
    // with scale 1 and added to the pool. Because the template was active, the clone starts
    // active. The list must hold at least one item.
    ScrollItemCard eureka = null;
    for (int i = 0; i < listTopbarMonViewItem.Count; i++)
    {
      if (!listTopbarMonViewItem[i].gameObject.activeSelf)
        return listTopbarMonViewItem[i];
    }
    GameObject goMonViewItem = Instantiate(listTopbarMonViewItem[0].gameObject);
    RectTransform rtMonViewItem = goMonViewItem.transform as RectTransform;
    rtMonViewItem.SetParent(listTopbarMonViewItem[0].transform.parent, false);
    rtMonViewItem.localScale = new Vector2(1, 1);
    rtMonViewItem.localPosition = listTopbarMonViewItem[0].transform.localPosition;
    eureka = goMonViewItem.GetComponent<ScrollItemCard>();
    listTopbarMonViewItem.Add(eureka);
    return eureka;
  }


  ///////////////////////// 던전 /////////////////////////
  // 카드 선택창 확장 코루틴
  IEnumerator ShowCardSelect()
  {
    Vector2 vSpacing = new Vector2(0, 0);
    float fTime = 0f;
    float fRate = 0f;
    while (true)
    {
      // Spacing grows from 0 to 35 over about one unscaled second. The exit check comes after the
      // write, so the final 35 is applied before the loop ends.
      fTime = Mathf.Min(1f, fTime + Time.unscaledDeltaTime * 1f);
      fRate = Easing.Exponential.Out(fTime);
      vSpacing.x = 35f * fRate;
      glgCardSelect.spacing = vSpacing;
      if (fTime >= 1)
      {
        break;
      }
      yield return null;
    }
  }

  // 능력 자동 리파워 체크
  public void RefreshPowerAuto(PowerKey eKey)
  {
    // Records the clicked power both globally and on the page. Only buttons active in the
    // hierarchy are updated, and auto mode turns on only for the matching power, and only while
    // bMWAutoAtk is set.
    GC.eLastPower = eLastClickPower = eKey;
    for (int i = 0; i < listPower.Count; i++)
    {
      if (!listPower[i].gameObject.activeSelf || !listPower[i].gameObject.activeInHierarchy) continue;

      listPower[i].SetAuto
        (
          bMWAutoAtk && listPower[i].eID == eLastClickPower
        );
    }
  }

  public void RefreshPower()
  {
    // Buttons past the demon lord's power count are hidden; with 3 powers and 5 buttons, buttons 3
    // and 4 are hidden. A button within the count is also hidden while the rebirth level is below
    // that power's minimum level.
    MawangData dataMawang = BData.GetMawang(GC.current.eMawang);
    for (int i = 0; i < listPower.Count; i++)
    {
      listPower[i].gameObject.SetActive(i < dataMawang.listPower.Count);

      if (i < dataMawang.listPower.Count)
      {
        if (GC.GetMWRebirthData(dataMawang.eID).nRebirthLv >= BData.GetPower(dataMawang.listPower[i]).nMinLevel)
        {
          listPower[i].SetPower(dataMawang.listPower[i], true);
        }
        else
        {
          listPower[i].gameObject.SetActive(false);
        }
      }
    }
  }

  // 던전 카드 선택자 돌아가기
  public void ReturnToDungeonCardSelector()
  {
    // Both card slots are cleared before moving on.
    SettingLeftCard(ItemType.eRoom, null);
    SettingRightCard(ItemType.eRoom, null);

    // The next step is chosen in order: the dark dealer if it is not finished; otherwise, if the
    // event is over, a fresh selector queue holding only "eDungeon,3"; otherwise the action event
    // again.
    if (!bDarkDealerEnd)
    {
      SettingUI(UIActionType.eDarkDealer);
      SetDarkDealerAction();
    }
    else if (bEventEnd)
    {
      int nCount = 3;
      GC.listCardSelector.Clear();
      GC.listCardSelector.Add("eDungeon," + nCount.ToString());
      SettingUI(UIActionType.eCardSelector);
    }
    else
    {
      SettingUI(UIActionType.eActionEvent);
    }
    UIMgr.PlaySoundOneShot("Pickup&Clicks114_btClick");
  }

  /// <summary>
  /// Same pooling as the top bar list, but SetParent keeps world position, so localPosition and
  /// scale are reset to zero and one afterwards.
  /// </summary>
  EventDistItem GetActionEventItem()
  {
    for (int i = 0; i < listEventItem.Count; i++)
    {
      if (!listEventItem[i].gameObject.activeSelf)
        return listEventItem[i];
    }
    GameObject goItem = Instantiate(listEventItem[0].gameObject);
    RectTransform rtItem = goItem.transform as RectTransform;
    rtItem.SetParent(listEventItem[0].transform.parent);
    rtItem.transform.localPosition = Vector2.zero;
    rtItem.transform.localScale = Vector2.one;
    EventDistItem eureka = goItem.GetComponent<EventDistItem>();
    listEventItem.Add(eureka);
    return eureka;
  }

  ///////////////////////// 이벤트 /////////////////////////
  // 이벤트 분기 선택
  /* param :
   * _eSubDist = 검사할 파라메터
   * _aryCmd = 검사할 이벤트 계산 커맨드
   * bStartOption = 시작 옵션 여부 (방 특수모디파이어) */
  public void OnSelectEventDist(EventKey[] _eSubDist, string[] _aryCmd, bool bStartOption)
  {
    EventKey eGo = EventKey.eNone;
    // _eSubDist needs two entries: index 0 is taken when CalcActionEvent returns true, index 1
    // when it returns false. State is saved right after the calculation, before any branching.
    bool bRes = CalcActionEvent(_aryCmd);

    SaveData();

    if (bRes)
    {
      eGo = _eSubDist[0];
    }
    else
    {
      eGo = _eSubDist[1];
    }
    // An eNone target ends the event. A start option records the action card tree as the screen to
    // open, reloads "2_Defence" and saves again.
    if (eGo.Equals(EventKey.eNone))
    {
      bEventEnd = true;
      bStartOptionEnd = true;
      if (bStartOption)
      {
        GC.eDungeonUIType = UIActionType.eActionCardTree;
        UIMgr.ChangeScene("2_Defence", 1f, 2f, Color.black);
        SaveData();
      }
      // A choice that opened its own screen (room building, monster placement, a card list) goes
      // on from that screen's end.
      else if (GC.eDungeonUIType == UIActionType.eActionEvent)
      {
        NextScene();
      }
      return;
    }

    // Otherwise the top bar is refreshed and the next step is loaded. A start option is wrapped in
    // a one-item list, and the placement animation runs only if any areas are waiting for their
    // monsters.
    RefreshTopBar();
    if (bStartOption)
    {
      List<StartOptionData> list = new List<StartOptionData>();
      list.Add(BData.GetStartOption(eGo));
      InitStartOptionEvnet(list);
      if (listBatchParticleArea.Count > 0)          // 새로 획득한 방 몬스터 배치 연출
      {
        StartCoroutine(ViewBatchRoomMonster());
      }
    }
    else
    {
      InitActionEvent(BData.GetEvent(eGo));
    }
  }
}
