/*
 * Builds and animates the card popups for prisoner-to-monster and monster-to-equipment changes,
 * room and monster upgrades, and combines, then handles mana display, power readiness and
 * background taps in battle. Each display takes fresh cards from NextShowCard, fills them,
 * positions them in a row where needed, and hands their RectTransforms to a coroutine
 * (ChangeCardAnimation, UpgradeAnimation or CombineAnimation). ViewBatchRoomMonster consumes the
 * area IDs queued in listBatchParticleArea and empties it afterwards. OnReadyPower sets
 * eSelectedPower, which isUnitTouchable and OnClickBackground then read to decide collider states
 * and which power to fire.
 */
using UnityEngine;
using UnityEngine.UI;
using CC;
using System;
using System.Collections;
using System.Collections.Generic;

using CodeStage.AntiCheat.ObscuredTypes;

public partial class pageDefence : UIMgr
{
    #region ChangeCard

	/// <summary>
	/// Pairs each prisoner with the monster at the same index in listAfter, so listAfter needs at
	/// least as many entries as listBefore or the indexing throws. Each pass takes the before card
	/// and then the after card from NextShowCard, so the two cards of a pair are drawn one after
	/// the other. No positions are set here.
	/// </summary>
	public void ShowChangeMonsterFromPrisoner(List<PlayerPrisonerData> listBefore, List<PlayerMonsterData> listAfter, bool bShowBG = false)
	{
        List<RectTransform> listCardBefore = new List<RectTransform>();
        List<RectTransform> listCardAfter = new List<RectTransform>();

        for(int i = 0; i < listBefore.Count; i++)
        {
            ScrollItemCard cardBefore = NextShowCard;
            cardBefore.InitPrisonerCard(CardCmd.ePlayerMonsterDetail, listBefore[i].sID, 0, 1, false);
            listCardBefore.Add(cardBefore.rtTransform);

            ScrollItemCard cardAfter = NextShowCard;
            cardAfter.InitUnitCard(CardCmd.ePlayerMonsterDetail, listAfter[i]);
            listCardAfter.Add(cardAfter.rtTransform);
        }

        // Both lists stay index-aligned, so entry i of the before list and entry i of the after
        // list describe the same conversion.
        StartCoroutine(ChangeCardAnimation(listCardBefore, listCardAfter, bShowBG));
	}

	/// <summary>
	/// Wraps the single pair in one-element lists so the list overload does all the work.
	/// </summary>
	public void ShowChangeMonsterToEquipment(PlayerMonsterData dataBefore, PlayerEquipmentData dataAfter, bool bShowBG = false)
    {
        List<PlayerMonsterData> listBefore = new List<PlayerMonsterData>();
        List<PlayerEquipmentData> listAfter = new List<PlayerEquipmentData>();

        listBefore.Add(dataBefore);
        listAfter.Add(dataAfter);

        ShowChangeMonsterToEquipment(listBefore, listAfter, bShowBG);
	}

    public void ShowChangeMonsterToEquipment(List<PlayerMonsterData> listBefore, List<PlayerEquipmentData> listAfter, bool bShowBG = false)
    {
        List<RectTransform> listCardBefore = new List<RectTransform>();
        List<RectTransform> listCardAfter = new List<RectTransform>();

        for (int i = 0; i < listBefore.Count; i++)
        {
            ScrollItemCard cardBefore = NextShowCard;
            // The monster card also receives its matching equipment through equipData, so the
            // before card is built already knowing its result.
            cardBefore.InitUnitCard(CardCmd.ePlayerMonsterDetail, listBefore[i], equipData: listAfter[i]);
            listCardBefore.Add(cardBefore.rtTransform);

            ScrollItemCard cardAfter = NextShowCard;
            cardAfter.InitEquipmentCard(CardCmd.eEquipmentDetail, listAfter[i]);
            listCardAfter.Add(cardAfter.rtTransform);
        }

        StartCoroutine(ChangeCardAnimation(listCardBefore, listCardAfter, bShowBG));
    }
    #endregion

    public void ShowUpgradeRoom(PlayerAreaData data)
    {
        List<PlayerAreaData> list = new List<PlayerAreaData>();
        list.Add(data);

        ShowUpgradeRoom(list);
    }

    /// <summary>
    /// Lays cards in a row 300 units apart, centred on zero. For three rooms x = -300 + 300*i gives
    /// -300, 0 and 300; for two it gives -150 and 150. Null entries are skipped but still count in
    /// list.Count and i, so the remaining cards keep their original slots.
    /// </summary>
    public void ShowUpgradeRoom(List<PlayerAreaData> list)
    {
        List<RectTransform> selectRTs = new List<RectTransform>();
        bool bMulti = (list.Count > 1);

        for(int i = 0; i < list.Count; i++)
        {
			if (list[i] == null) continue;
            ScrollItemCard item = NextShowCard;
            item.InitRoomCard(CardCmd.eRoomDetail, list[i]);

            if(bMulti)
            {
                item.rtTransform.anchoredPosition = new Vector2(-150 * (list.Count - 1) + 300 * i, 0);
            }
            else
            {
                item.rtTransform.anchoredPosition = Vector2.zero;
            }

            selectRTs.Add(item.rtTransform);
        }

        StartCoroutine(UpgradeAnimation(selectRTs));
    }

    public void ShowUpgradeMonster(PlayerMonsterData data)
    {
        List<PlayerMonsterData> list = new List<PlayerMonsterData>();
        list.Add(data);

        ShowUpgradeMonster(list);
    }

    /// <summary>
    /// Same layout and null skipping as ShowUpgradeRoom, but with monster cards.
    /// </summary>
    public void ShowUpgradeMonster(List<PlayerMonsterData> list)
    {
        List<RectTransform> selectRTs = new List<RectTransform>();
        bool bMulti = (list.Count > 1);

        for (int i = 0; i < list.Count; i++)
        {
			if (list[i] == null) continue;
            ScrollItemCard item = NextShowCard;
            item.InitUnitCard(CardCmd.ePlayerMonsterDetail, list[i]);

            if (bMulti)
            {
                item.rtTransform.anchoredPosition = new Vector2(-150 * (list.Count - 1) + 300 * i, 0);
            }
            else
            {
                item.rtTransform.anchoredPosition = Vector2.zero;
            }

            selectRTs.Add(item.rtTransform);
        }

        StartCoroutine(UpgradeAnimation(selectRTs));
    }

    #region 몬스터 합성
    /// <summary>
    /// Copies the array into a list for the list overload; a null arrData throws at Length.
    /// </summary>
    public void ShowCombineRooms(PlayerAreaData[] arrData, PlayerAreaData pBeforeData)
    {
        List<PlayerAreaData> list = new List<PlayerAreaData>();

        for (int i = 0; i < arrData.Length; i++)
        {
            list.Add(arrData[i]);
        }
        ShowCombineRooms(list, pBeforeData);
    }

    /// <summary>
    /// The combine sound plays once, before any card is built. Entries are used without a null
    /// check. With a single entry there is no else branch, so that card keeps whatever
    /// anchoredPosition NextShowCard handed back.
    /// </summary>
    public void ShowCombineRooms(List<PlayerAreaData> list, PlayerAreaData pData)
    {
        List<RectTransform> selectRTs = new List<RectTransform>();
        bool bMulti = (list.Count > 1);

		UIMgr.PlaySoundOneShot("se_051_monCom");

        for (int i = 0; i < list.Count; i++)
        {
            ScrollItemCard item = NextShowCard;
            item.InitRoomCard(CardCmd.ePlayerRoomDetail, list[i]);

            if (bMulti)
            {
                item.rtTransform.anchoredPosition = new Vector2(-150 * (list.Count - 1) + 300 * i, 0);
            }

            selectRTs.Add(item.rtTransform);
        }

        // The pre-combine card is drawn after all the result cards and passed to CombineAnimation
        // separately from the row.
        ScrollItemCard beforeItem = NextShowCard;
        beforeItem.InitRoomCard(CardCmd.ePlayerRoomDetail, pData);

        StartCoroutine(CombineAnimation(selectRTs, beforeItem.rtTransform));
    }

    public void ShowCombineMonsters(PlayerMonsterData[] arrData, PlayerMonsterData pBeforeData)
    {
        List<PlayerMonsterData> list = new List<PlayerMonsterData>();

        for (int i = 0; i < arrData.Length; i++)
        {
            list.Add(arrData[i]);
        }
        ShowCombineMonsters(list, pBeforeData);
    }

    public void ShowCombineMonsters(List<PlayerMonsterData> list, PlayerMonsterData pData)
    {
        List<RectTransform> selectRTs = new List<RectTransform>();
        UIMgr.PlaySoundOneShot("se_051_monCom");
        bool bMulti = (list.Count > 1);

        for (int i = 0; i < list.Count; i++)
        {
            ScrollItemCard item = NextShowCard;
            item.InitUnitCard(CardCmd.ePlayerMonsterDetail, list[i]);

            if (bMulti)
            {
                item.rtTransform.anchoredPosition = new Vector2(-150 * (list.Count - 1) + 300 * i, 0);
            }

            selectRTs.Add(item.rtTransform);
        }

        ScrollItemCard beforeItem = NextShowCard;
        beforeItem.InitUnitCard(CardCmd.ePlayerMonsterDetail, pData);
        StartCoroutine(CombineAnimation(selectRTs, beforeItem.rtTransform));
    }
    #endregion

    public void ShowUpgradeParticle(Vector2 vPos)
    {
        psUpgrade.Play(vPos);
    }

    #region 몬스터 배치시 효과
    /// <summary>
    /// Hides the UI after backing it up, then for each queued area plays a build sound and yields
    /// one frame, so effects are staggered one per frame. It waits 1.5 seconds before either
    /// restoring the UI or setting bUIActiveSave to false. Each queued ID must be a key in dictArea
    /// whenever the main view is focused, or the lookup throws.
    /// </summary>
    public IEnumerator ViewBatchRoomMonster(bool bRollBack = true)
    {
        BackupUI(false);
        AllUIViewOff();

        for(int i=0;i<listBatchParticleArea.Count;i++)
        {
            PlaySoundOneShot("CraftingWood01_build");
			// The sound plays for every area, but the Spawn particle only while the main view is
			// focused.
			if (pageDefence.obj.isFocusedMain)
			{
				ParticleMgr.Play("Spawn", dictArea[listBatchParticleArea[i]].transform.position);
			}
            yield return null;
        }

        yield return new WaitForSeconds(1.5f);

        if(bRollBack)
        {
            RollbackUI();
        }
        else
        {
            bUIActiveSave = false;
        }
        // Clearing the queue here keeps the next call from replaying these areas.
        listBatchParticleArea.Clear();

        yield break;
    }

	#endregion

    /// <summary>
    /// Example: fMana 37.8 and nMaxMana 100 show "37" and "/100" and fill the bar to 0.378. Each
    /// power entry then refreshes its own cost display.
    /// </summary>
    public void RefreshMana() 
    {
        int intMana = Mathf.FloorToInt(GC.fMana);
        float dotMana = (GC.fMana - intMana);

        textManaTotalCnt.text = "/" + GC.nMaxMana.ToString("N0");//최대 마나
        textManaCnt.text = Mathf.FloorToInt(GC.fMana).ToString("N0");//현재마나

        imgMana.fillAmount = GC.fMana / (float)GC.nMaxMana;

		for (int i = 0; i < listPower.Count; i++)
		{
			listPower[i].RefreshManaCost();
		}

		// Turns auto attack on when it is enabled, a power was last clicked, enough mana is
		// available for it and at least one hero exists. This method never turns it back off.
		if (bMWAutoAtk && eLastClickPower != PowerKey.eNone && GC.fMana >= GC.GetPowerCost(eLastClickPower))
		{
			if (listAllHero.Count > 0)
			{
				bAutoAtk = true;
			}
		}
    }

    /// <summary>
    /// eLastClickPower takes GC.eLastPower when one is set; otherwise it takes the new selection,
    /// which may itself be eNone.
    /// </summary>
    public void OnReadyPower(PowerKey eID)
    {
        eSelectedPower = eID;
		if (GC.eLastPower != PowerKey.eNone)
		{
			eLastClickPower = GC.eLastPower;
		}
		else
		{
			eLastClickPower = eSelectedPower;
		}

        List<Area> listArea = new List<Area>(dictArea.Values);
        bool bUnitClickSetting = isUnitTouchable;
        // Area colliders are enabled only when no power is selected, so areas take clicks only in
        // that state.
        bool bBgSetting = (eSelectedPower == PowerKey.eNone);
        bool bBoxSetting = true;

        //클릭 리스너 켜고 꺼 
        for (int i = 0; i < listAllUnit.Count; i++)
        {
            listAllUnit[i].SetCollider(bUnitClickSetting);
        }

        for (int i = 0; i < listArea.Count; i++)
        {
            listArea[i].SetCollider(bBgSetting);
        }

        if (MWUnit != null)
        {
            MWUnit.SetCollider(bUnitClickSetting);
        }

        // The battle background box is enabled on every call, whatever the selection.
        bgBattle.boxCollider.enabled = bBoxSetting;
    }

    /// <summary>
    /// Outside battle, units are always touchable. In battle they are touchable when no power is
    /// selected or when the selected power targets eAlly or eEnemy; any other target type turns
    /// unit colliders off.
    /// </summary>
    public bool isUnitTouchable
    {
        get
        {
            if (GC.eDungeonUIType.Equals(UIActionType.eBattle) == false) return true;

            TargetFindType targetType = TargetFindType.eNone;
            if (eSelectedPower != PowerKey.eNone)
            {
                targetType = BData.GetPower(eSelectedPower).eTarget;
            }

            return eSelectedPower == PowerKey.eNone || targetType.Equals(TargetFindType.eAlly) || targetType.Equals(TargetFindType.eEnemy);
        }
    }

	/// <summary>
	/// Only acts in battle. It fires the selected power at unitCloseMW, then hides the buff
	/// description and clears the highlighted buff selection.
	/// </summary>
	public void OnClickBackground()
	{
		if (GC.eDungeonUIType != UIActionType.eBattle) return;

            Unit closeMW = unitCloseMW;
            OnActivePower(eSelectedPower, closeMW);

            if (itemBuffDesc.gameObject.activeSelf)
            {
                itemBuffDesc.gameObject.SetActive(false);
            }

            if (itemSelectBuff != null)
            {
                itemSelectBuff.imgPick.gameObject.SetActive(false);
                itemSelectBuff = null;
            }
	}
}
