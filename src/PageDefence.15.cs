/*
 * Applies a power to one unit, slides two panels in and out, and runs the special-modification
 * screens for rooms and monsters plus paged tutorials. OnActivePowerToUnit plays the effect and a
 * sound, then gets base damage from GC.GetPowerDmg. A per-power switch changes that damage and
 * adds buffs. The damage is applied, then the power's own buff, then kill handling. The room and
 * monster modification flows share state through the material slots' uSelectID values and through
 * eSpecialModiMain or sSpecialMonsterModiMain. The Init method must set that key before the
 * Select, Refresh and Start calls use it. The tutorial methods page through tutorialTextList using
 * tutorialTextListPos.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using CC;

/// <summary>
/// 디펜스 게임의 전체모드생성 UI
/// </summary>
public partial class pageDefence : UIMgr {
    #region [Skill Power Method]  
    public void OnActivePowerToUnit(Unit unit, PowerKey eID, float fFixDmg = 0) {
        // The particle plays only when the power has an effect name and the effect option is on.
        // It is drawn at 1.5 times normal scale at the target.
        if (!string.IsNullOrEmpty(BData.GetPower(eID).strEffect) && GC.option.bShowEffect) {
            ParticleMgr.Play(BData.GetPower(eID).strEffect, unit.transform.position, Vector3.one * 1.5f);
        }

        var power = BData.GetPower(eID);
        // Powers whose effect name contains "HitLine" get one of four hit clips. GC.GetRandom(0,
        // 4) picks the case, and the default branch covers any other return value.
        if (power.strEffect.Contains("HitLine")) {
            switch (GC.GetRandom(0, 4)) {
            case 0:
                UIMgr.PlaySoundOneShot("010_01");
                break;
            case 1:
                UIMgr.PlaySoundOneShot("010_02");
                break;
            case 2:
                UIMgr.PlaySoundOneShot("011_01");
                break;
            case 3:
                UIMgr.PlaySoundOneShot("011_02");
                break;
            default:
                UIMgr.PlaySoundOneShot("010_01");
                break;
            }
        }

        // fDamage starts as the power's damage scaled by MWUnit.fFixAtk. Cases below may multiply
        // it, add to it, replace it or zero it. nTemp collects buff stack counts for the cases
        // that need them.
        float fDamage = GC.GetPowerDmg(eID, MWUnit.fFixAtk);
        int nTemp     = 0;
        switch (eID) {
        // 레베카################################
        case PowerKey.eObey:
            if (GC.CheckMWRebirth(MWRebirthKey.eLilithObeyAddCharm))
                unit.AddBuff(BuffKey.eCharm, GC.GetMWRebirthValueToInt(MWRebirthKey.eLilithObeyAddCharm));
            break;
        case PowerKey.eHarvest:
            if (unit.isBattle)
                MWUnit.AddBuff(BuffKey.eSeed, power.fValue01);
            break;
        case PowerKey.eCombust:
            // Burn stacks are a fraction of current HP, rounded up. For example, HP 200 with
            // fValue01 0.1 gives 20. With the rebirth active, a Vulnerable target and a value of
            // 0.5, it gives 30.
            float fCombust = unit.fCurrentHP * power.fValue01;
            if (GC.CheckMWRebirth(MWRebirthKey.eTaniaCombustMoreBurn) && unit.CheckBuff(BuffKey.eVulnerable))
                fCombust *= 1 + GC.GetMWRebirthValue(MWRebirthKey.eTaniaCombustMoreBurn);
            unit.AddBuff(BuffKey.eBurn, Mathf.CeilToInt(fCombust));
            break;
        case PowerKey.eDecay:
            // Decay replaces the base damage with a share of current HP. The Corpsebomb stack uses
            // that amount before the rebirth bonus, and only the direct damage gets the bonus. For
            // example, HP 300 × 0.2 gives 60 Corpsebomb and 60 × 1.5 = 90 damage.
            fDamage = unit.fCurrentHP * power.fValue01;
            unit.AddBuff(BuffKey.eCorpsebomb, (long)fDamage);

            if (GC.CheckMWRebirth(MWRebirthKey.eRebeccaDecayIncDmg))
                fDamage *= 1f + GC.GetMWRebirthValue(MWRebirthKey.eRebeccaDecayIncDmg);
            break;
        case PowerKey.eSplit:
            // Split deals double damage against a stunned target when this rebirth is active.
            if (GC.CheckMWRebirth(MWRebirthKey.eEmmaSplitDmg2) && unit.CheckBuff(BuffKey.eStun))
                fDamage *= 2f;
            if (GC.CheckMWRebirth(MWRebirthKey.eEmmaSplitVulnerable))
                unit.AddBuff(BuffKey.eVulnerable, GC.GetMWRebirthValueToInt(MWRebirthKey.eEmmaSplitVulnerable));

            break;
        case PowerKey.eTidalwave:
            fDamage = 0;
            unit.AddBuff(BuffKey.eSlow, (int)power.fValue02);
            unit.AddBuff(BuffKey.eDaze, (int)power.fValue02);
            break;

        // 마리아################################
        case PowerKey.eFrostbolt:
            if (GC.CheckMWRebirth(MWRebirthKey.eMaryelleFrostboltIncDmgBySlow))
                fDamage *= 1f + unit.GetBuffStack(BuffKey.eSlow) * GC.GetMWRebirthValue(MWRebirthKey.eMaryelleFrostboltIncDmgBySlow);

            unit.AddBuff(BuffKey.eSlow, power.arrBuffValue[0]);
            if (GC.CheckMWRebirth(MWRebirthKey.eMaryelleFrostBoltHaste) && unit.CheckBuff(BuffKey.eHaste))
                unit.ReduceBuff(BuffKey.eHaste, GC.GetMWRebirthValueToInt(MWRebirthKey.eMaryelleFrostBoltHaste));
            // The stun chance is a uniform roll in [0, 1) compared against the rebirth value, so a
            // value of 0.25 stuns about a quarter of the time.
            if (GC.CheckMWRebirth(MWRebirthKey.eMaryelleFrostboltStun) && Random.Range(0, 1f) < GC.GetMWRebirthValue(MWRebirthKey.eMaryelleFrostboltStun))
                unit.AddBuff(BuffKey.eStun, 1);
            if (GC.CheckRelic(RelicKey.eFrostboltAddFrostbite)) //>>> (280) 냉기 공격 4성
                unit.AddBuff(BuffKey.eFrostbite, GC.GetRelicValue01ToInt(RelicKey.eFrostboltAddFrostbite));
            break;
        // 타니아################################
        case PowerKey.eIgnite:
            // The Burn count is fValue01 + fValue02 × MWUnit level, truncated. For example, 5 +
            // 1.5 × 4 = 11. With the haste rebirth it doubles to 22 and uses up one Haste stack
            // from MWUnit, not from the target.
            nTemp = (int)(power.fValue01 + power.fValue02 * MWUnit.nLevel);
            if (GC.CheckMWRebirth(MWRebirthKey.eTaniaHasteDmg2) && MWUnit.CheckBuff(BuffKey.eHaste)) {
                nTemp *= 2;
                MWUnit.ReduceBuff(BuffKey.eHaste, 1);
            }
            unit.AddBuff(BuffKey.eBurn, nTemp);
            break;
        case PowerKey.eLifedeath:
            // Lifedeath does no direct damage. It only adds Corpsebomb, with the same level
            // formula as Ignite.
            fDamage = 0;
            unit.AddBuff(BuffKey.eCorpsebomb, (int)(power.fValue01 + power.fValue02 * MWUnit.nLevel));
            break;

        // 레베카################################
        case PowerKey.eScream:
            unit.AddBuff(BuffKey.eFear, power.arrBuffValue[0]);
            if (GC.CheckMWRebirth(MWRebirthKey.eRebeccaScrVulnerable))
                unit.AddBuff(BuffKey.eVulnerable, GC.GetMWRebirthValueToInt(MWRebirthKey.eRebeccaScrVulnerable));

            break;
        // 메이븐###############################
        case PowerKey.eDarkbolt:
            // The Corpsebomb amount doubles on a feared target. Vulnerable is added only when the
            // target doesn't already have it. The damage grows with MWUnit's Undead stacks, not
            // the target's.
            nTemp = (int)(power.fValue01 + power.fValue02 * MWUnit.nLevel);
            if (GC.CheckMWRebirth(MWRebirthKey.eRebeccaFearCorpsebomb) && unit.CheckBuff(BuffKey.eFear))
                nTemp *= 2;

            unit.AddBuff(BuffKey.eCorpsebomb, nTemp);
            if (GC.CheckMWRebirth(MWRebirthKey.eRebeccaDkbtVulnerable) && !unit.CheckBuff(BuffKey.eVulnerable))
                unit.AddBuff(BuffKey.eVulnerable, GC.GetMWRebirthValueToInt(MWRebirthKey.eRebeccaDkbtVulnerable));
            if (GC.CheckMWRebirth(MWRebirthKey.eRebeccaDarboltDmgByUndead))
                fDamage *= 1f + MWUnit.GetBuffStack(BuffKey.eUndead) * GC.GetMWRebirthValue(MWRebirthKey.eRebeccaDarboltDmgByUndead);
            break;
        // 에마################################
        case PowerKey.eShout:
            // Shout stuns the target and gives MWUnit Rage from the level formula. The relic heal
            // also targets MWUnit.
            unit.AddBuff(BuffKey.eStun, power.arrBuffValue[0]);
            MWUnit.AddBuff(BuffKey.eRage, (int)(power.fValue01 + power.fValue02 * MWUnit.nLevel));
            if (GC.CheckRelic(RelicKey.eShoutHealMW)) //>>> (350) 휘두르기 생명 4성
                OnUnitHeal(MWUnit, GC.GetRelicValue01(RelicKey.eShoutHealMW));
            break;
        case PowerKey.eWhip:
            // Both Whip rebirth bonuses need the target to be charmed already. Without Charm, Whip
            // uses plain base damage.
            if (unit.CheckBuff(BuffKey.eCharm)) {
                if (GC.CheckMWRebirth(MWRebirthKey.eLilithWhipCharm))
                    fDamage *= 2f;
                if (GC.CheckMWRebirth(MWRebirthKey.eLilithCharmHeal))
                    OnUnitHeal(MWUnit, GC.GetMWRebirthValue(MWRebirthKey.eLilithCharmHeal));
            }
            break;
        // 일레################################
        case PowerKey.eBite:
            // Bite adds MWUnit's Vamp stack count as flat damage. Batswarm below scales that count
            // by the rebirth value before adding it.
            if (GC.CheckMWRebirth(MWRebirthKey.eElizabethBiteVampDmg))
                fDamage += MWUnit.GetBuffStack(BuffKey.eVamp);
            break;
        case PowerKey.eBatswarm:
            if (GC.CheckMWRebirth(MWRebirthKey.eElizabethBatswarmDmgByVamp))
                fDamage += MWUnit.GetBuffStack(BuffKey.eVamp) * GC.GetMWRebirthValue(MWRebirthKey.eElizabethBatswarmDmgByVamp);
            break;
        // 이레##############################
        case PowerKey.eThunderbolt:
            // Shock follows the level formula. With the rebirth and a slowed target it doubles and
            // removes one Slow stack from the target.
            nTemp = (int)(power.fValue01 + power.fValue02 * MWUnit.nLevel);
            if (GC.CheckMWRebirth(MWRebirthKey.eIreaThunderboltConsumeSlow) && unit.CheckBuff(BuffKey.eSlow)) {
                nTemp *= 2;
                unit.ReduceBuff(BuffKey.eSlow, 1);
            }
            unit.AddBuff(BuffKey.eShock, nTemp);
            // The extra stun roll happens only when the target is not already stunned, so it never
            // stacks Stun here.
            if (GC.CheckMWRebirth(MWRebirthKey.eIreaThunderboltAddStun) && !unit.CheckBuff(BuffKey.eStun) && Random.Range(0f, 1f) < GC.GetMWRebirthValue(MWRebirthKey.eIreaThunderboltAddStun))
                unit.AddBuff(BuffKey.eStun, 1);
            break;
        case PowerKey.eBlindingFlash:
            // nTemp is still 0 here, so Blinding Flash gives Shock only from these two rebirth
            // bonuses. Each bonus is value + value2 × level, rounded up. For example, 2 + 0.5 × 3
            // = 3.5 becomes 4.
            if (GC.CheckMWRebirth(MWRebirthKey.eIreaBlindingFlashAddShock) && unit.CheckBuff(BuffKey.eBlind))
                nTemp += Mathf.CeilToInt(GC.GetMWRebirthValue(MWRebirthKey.eIreaBlindingFlashAddShock) + GC.GetMWRebirthValue2(MWRebirthKey.eIreaBlindingFlashAddShock) * MWUnit.nLevel);
            // This bonus reads the same rebirth key that eThunderbolt uses, and like it, uses up
            // one Slow stack.
            if (GC.CheckMWRebirth(MWRebirthKey.eIreaThunderboltConsumeSlow) && unit.CheckBuff(BuffKey.eSlow)) {
                nTemp += Mathf.CeilToInt(GC.GetMWRebirthValue(MWRebirthKey.eIreaThunderboltConsumeSlow) + GC.GetMWRebirthValue2(MWRebirthKey.eIreaThunderboltConsumeSlow) * MWUnit.nLevel);
                unit.ReduceBuff(BuffKey.eSlow, 1);
            }
            // Shock is added only when at least one bonus applied. This avoids an AddBuff call
            // with zero stacks.
            if (nTemp > 0)
                unit.AddBuff(BuffKey.eShock, nTemp);
            break;
        case PowerKey.eThunderBranding:
            if (GC.CheckMWRebirth(MWRebirthKey.eIreaThunderBrandingAddStun) && unit.CheckBuff(BuffKey.eShock))
                unit.AddBuff(BuffKey.eStun, 1);
            nTemp = (int)(power.fValue01 + power.fValue02 * MWUnit.nLevel);
            unit.AddBuff(BuffKey.eShock, nTemp);
            break;
        }

        // A nonzero fFixDmg replaces whatever the switch computed, even in the cases that zeroed
        // damage. A negative value then fails the check below, so no damage is dealt.
        if (fFixDmg != 0)
            fDamage = fFixDmg;

        if (fDamage > 0) {
            // The final damage goes through the target's CalcTakeDamage with SkillKey.eNone before
            // SetDamage.
            unit.SetDamage(unit.CalcTakeDamage(fDamage, SkillKey.eNone));
        }

        // 적용 대상에게 확정 버프 이상 효과 추가
        if ( eID.Equals( PowerKey.eBatswarm ) && GC.CheckRelic(RelicKey.eBatSwarmPlusVamp) )
            unit.AddBuff( BuffKey.eWeak, GC.GetRelicValue01ToInt(RelicKey.eBatSwarmPlusVamp) );
        // Every power adds its own buff to the target after damage, whichever case ran above.
        unit.AddBuff(eID);

        // OnKillUnit gets MWUnit as the killer. For Ignite with its rebirth, every other living
        // hero in the same area then takes damage equal to the dead target's Burn stack count. For
        // example, 12 Burn deals 12 to each of them.
        if (unit.isDead) {
            OnKillUnit(MWUnit, unit);
            if (unit.isDead && eID == PowerKey.eIgnite && GC.CheckMWRebirth(MWRebirthKey.eTaniaIgniteBurn)) {
                var listUnit = listAllHero;
                long nBurn  = unit.GetBuffStack(BuffKey.eBurn);
                for (int i = 0; i < listUnit.Count; i++) {
                    if (listUnit[i] == null || listUnit[i].isDead || listUnit[i].nowArea != unit.nowArea || unit == listUnit[i])
                        continue;
                    listUnit[i].SetDamage(listUnit[i].CalcTakeDamage(nBurn));
                }
            }
        }

        // This runs after kill handling, so a hero target gets the RageKing buff when that book
        // has been read, even if it just died.
        if (unit.isHero && GC.isBookRead(BookKey.eRageKing)) {
            unit.AddBuff(BookKey.eRageKing);
        }
    }

    /// <summary>
    /// Runs nCycle rounds. Each round adds the power's buff to every living hero and then waits
    /// fInterval seconds, including after the last round. listAllHero is read again each round, so
    /// heroes that change between rounds are picked up. An nCycle of 0 does nothing.
    /// </summary>
    IEnumerator AddBuffByTimer(PowerKey eID, float fInterval, int nCycle) {
        var data        = BData.GetPower(eID);
        for (int i = 0; i < nCycle; i++) {
            var listUnit = listAllHero;
            for (int j = 0; j < listUnit.Count; j++) {
                if (listUnit[j] == null || listUnit[j].isDead)
                    continue;

                listUnit[j].AddBuff(eID); // 유닛에게 버프 추가

                if (GC.option.bShowEffect)
                    ParticleMgr.Play(data.strEffect, listUnit[j].transform.position);
            }
            yield return new WaitForSeconds(fInterval);
        }
    }
    /// <summary>
    /// A click applies the selected power only in the battle UI and only to heroes. Other clicks
    /// are ignored.
    /// </summary>
    public void OnUnitClick(Unit _unit) {
        if (GC.eDungeonUIType.Equals(UIActionType.eBattle)) {
            if (_unit.isHero)
                OnActivePower(eSelectedPower, _unit);
        }
    }


    /// <summary>
    /// Show slides rtBotPanel's y from -42 to 0, and hide slides it from 0 to -42. fTime grows at
    /// twice the frame time, so the slide takes about half a second. x is always set to 0.
    /// </summary>
    IEnumerator ShowBotPanel(bool bEnable) {
        float fCurrent = bEnable ? -42 : 0;
        float fMove    = bEnable ? 42 : -42;
        float fTime    = 0;
        // If the panel already sits exactly at the target y, the coroutine ends without animating.
        if (rtBotPanel.anchoredPosition.y == fCurrent + fMove)
            yield break;

        var vPos = new Vector2(0, fCurrent);
        while (true) {
            fTime += Time.deltaTime * 2;
            vPos.y = fCurrent + fMove * Easing.Exponential.Out(fTime);
            rtBotPanel.anchoredPosition = vPos;

            // The loop writes one frame with fTime at or past 1 and then stops. The assignment
            // after the loop snaps to the exact end value, whatever the easing returned for the
            // overshooting fTime.
            if (fTime >= 1f)
                break;
            yield return null;
        }
        vPos.y = fCurrent + fMove;
        rtBotPanel.anchoredPosition = vPos;
    }
    /// <summary>
    /// Show moves rtBionicPanel's x from 51 to 0, and hide moves it from 0 to 51. Unlike
    /// ShowBotPanel, the start position is set before the first frame, and y is forced to 0.
    /// </summary>
    IEnumerator ShowBattlePanel(bool bEnable) {
        float fCurrent = bEnable ? 51 : 0;
        float fMove    = bEnable ? -51 : 51;
        float fTime    = 0;
        if (rtBionicPanel.anchoredPosition.x == fCurrent + fMove)
            yield break;

        var vPos        = new Vector2(0, 0);
        vPos.x = fCurrent;
        rtBionicPanel.anchoredPosition = vPos;
        while (true) {
            fTime += Time.deltaTime * 2;
            vPos.x = fCurrent + fMove * Easing.Exponential.Out(fTime);
            rtBionicPanel.anchoredPosition = vPos;

            if (fTime >= 1f)
                break;
            yield return null;
        }
        vPos.x = fCurrent + fMove;
        rtBionicPanel.anchoredPosition = vPos;
    }
    #endregion [Skill Power Method] 

    /// <summary>
    /// Plays the click sound and returns the picked reward through GiveBack. It then switches back
    /// to the battle result UI.
    /// </summary>
    public void BackBattleReward() {
        UIMgr.PlaySoundOneShot("Pickup&Clicks114_btClick");
        itemBattleRewardPick.GiveBack();
        SettingUI(UIActionType.eBattleResult, true);
    }

    #region [스페셜 모디]
    /// <summary>
    /// Pooled getter. It returns the first inactive entry, or clones entry 0 under the same parent
    /// and adds the clone to the list. The list must hold at least one template entry. Its material
    /// items are hidden, and the entry is switched on. Callers return an entry by deactivating it.
    /// </summary>
    public ScrollItemRoomSpecialModi nextSpecialModiListItem {
        get {
            ScrollItemRoomSpecialModi scSModi = null;
            for (int i=0; i<listSpecialModiList.Count; ++i) {
                if (!listSpecialModiList[i].gameObject.activeSelf) {
                    scSModi = listSpecialModiList[i];
                    break;
                }
            }

            if (scSModi == null) {
                var go = Object.Instantiate(listSpecialModiList[0].gameObject);
                var rt = go.transform as RectTransform;
                rt.SetParent(listSpecialModiList[0].transform.parent, false);
                rt.localPosition = Vector3.zero;
                rt.localScale = Vector3.one;
                
                scSModi = go.GetComponent<ScrollItemRoomSpecialModi>();
                listSpecialModiList.Add(scSModi);
            }
            for (var i=0; i<scSModi.listMaterialItem.Count; ++i)
                scSModi.listMaterialItem[i].gameObject.SetActive(false);

            scSModi.gameObject.SetActive(true);
            return scSModi;
        }
    }
    /// <summary>
    /// This is the same pooling as nextSpecialModiListItem, using listSpecialMonsterModiList and
    /// entry 0 of that list as the template.
    /// </summary>
    public ScrollItemMonsterSpecialModi nextSpecialMonsterModiListItem {
        get {
            ScrollItemMonsterSpecialModi scSModi = null;
            for (int i=0; i<listSpecialMonsterModiList.Count; ++i) {
                if (!listSpecialMonsterModiList[i].gameObject.activeSelf) {
                    scSModi = listSpecialMonsterModiList[i];
                    break;
                }
            }

            if (scSModi == null) {
                var go = Object.Instantiate(listSpecialMonsterModiList[0].gameObject);
                var rt = go.transform as RectTransform;
                rt.SetParent(listSpecialMonsterModiList[0].transform.parent, false);
                rt.localPosition = Vector3.zero;
                rt.localScale = Vector3.one;

                scSModi = go.GetComponent<ScrollItemMonsterSpecialModi>();
                listSpecialMonsterModiList.Add(scSModi);
            }
            for (var i=0; i<scSModi.listMaterialItem.Count; ++i)
                scSModi.listMaterialItem[i].gameObject.SetActive(false);

            scSModi.gameObject.SetActive(true);
            return scSModi;
        }
    }

    /// <summary>
    /// Needs a selected item and enough gold for the room-modification price. Otherwise it shows a
    /// message and changes nothing. It stores the room key in eSpecialModiMain for
    /// StartSpecialModi. It clears the material slots and opens the screen. Every area's build mark
    /// is hidden before RefreshSpecialModiMaterial marks the candidates again.
    /// </summary>
    public void InitSpecialModiRoomMake() {
        if (objSeleItem == null)
            return;
        if (GC.nRefGold < GC.GetStorePrice(ActionStoreKey.eRoomModi)) {
            UIMgr.SetMsg(BData.GetStrings("UI0028"), true);
            return;
        }
        txtSpecialModiStart.text = BData.GetStrings("UI0190");
        textSpecialModiBack.text = BData.GetStrings("UI0203");

        var data = (PlayerAreaData)objSeleItem;
        eSpecialModiMain = data.eRoomID;

        var dataR = BData.GetRoom(eSpecialModiMain);

        for (var i=0; i<itemSpecialModi.listMaterialItem.Count; ++i)
            itemSpecialModi.listMaterialItem[i].gameObject.SetActive(false);
        itemSpecialModi.InitItem(dataR, new Dictionary<RoomKey, int>(), rtTopBoard);
          
        SettingUI(UIActionType.eRoomSpecialModi);
        var list = new List<Area>(dictArea.Values);
        for (int i = 0; i < list.Count; i++) {
            list[i].goBuildChk.SetActive(false);
        }
        RefreshSpecialModiMaterial();
    }
    /// <summary>
    /// Groups the placed rooms by room type and hides all of their marks. It then marks every room
    /// of each material slot's type: dark green if its area UID is among the selected IDs, dark red
    /// otherwise. Each slot's eRoomKey needs at least one placed room, or the dictionary indexer
    /// throws.
    /// </summary>
    public void RefreshSpecialModiMaterial() {
        var list = new List<Room>(dictRoom.Values);
        var dic = new Dictionary<RoomKey, List<Room>>();
        for (int i=0; i<list.Count; ++i) {
            list[i].scArea.goBuildChk.SetActive(false);
            List<Room> listRoom;
            if (dic.ContainsKey(list[i].eRoom))
                listRoom = dic[list[i].eRoom];
            else {
                listRoom = new List<Room>();
                dic.Add(list[i].eRoom, listRoom);
            }
            listRoom.Add(list[i]);
            dic[list[i].eRoom] = listRoom;
        }

        var listR = new List<long>();
        for (int i=0; i<itemSpecialModi.listMaterialItem.Count; ++i) {
            if (itemSpecialModi.listMaterialItem[i].uSelectID == 0)
                continue;
            listR.Add(itemSpecialModi.listMaterialItem[i].uSelectID);
        }

        for (int i=0; i<itemSpecialModi.listMaterialItem.Count; ++i) {
            var eRoomKey = itemSpecialModi.listMaterialItem[i].eRoomKey;
            var listRoom = dic[eRoomKey];
            for (int j=0; j<listRoom.Count; ++j) {
                listRoom[j].scArea.goBuildChk.SetActive(true);
                if (!listR.Contains(listRoom[j].scArea.uAreaUID))
                    listRoom[j].scArea.srBuildChk.color = new Color(114f / 255f, 0f / 255f, 0f / 255f);
                else
                    listRoom[j].scArea.srBuildChk.color = new Color(0f / 255f, 77 / 255f, 35f / 255f);
            }
        }
    }

    /// <summary>
    /// A uID already in any slot is ignored. Otherwise it goes into the first empty slot whose room
    /// type matches dictRoom[uID]. If no slot matches, nothing is stored, but the marks are still
    /// refreshed.
    /// </summary>
    public void SelectSpecialModiMaterial(long uID) {
        for (int i=0; i<itemSpecialModi.listMaterialItem.Count; ++i) {
            if (itemSpecialModi.listMaterialItem[i].uSelectID == uID)
                return;
        }

        for (int i=0; i<itemSpecialModi.listMaterialItem.Count; ++i) {
            if (itemSpecialModi.listMaterialItem[i].uSelectID == 0 && itemSpecialModi.listMaterialItem[i].eRoomKey == dictRoom[uID].eRoom) {
                itemSpecialModi.listMaterialItem[i].uSelectID = uID;
                break;
            }
        }
        RefreshSpecialModiMaterial();
    }

    /// <summary>
    /// Counts filled slots only up to the first empty one, so selections after a gap don't count.
    /// If the recipe needs more rooms than that, it shows a message. Otherwise it passes the
    /// selected IDs to GC.MakeSpecialModiRoom.
    /// </summary>
    public void StartSpecialModi() {
        var listN = new List<RoomKey>();
        listN.AddRange(BData.GetRoom(eSpecialModiMain).listRecipe);

        var listR = new List<long>();
        for (int i=0; i<itemSpecialModi.listMaterialItem.Count; ++i) {
            if (itemSpecialModi.listMaterialItem[i].uSelectID == 0)
                break;
            listR.Add(itemSpecialModi.listMaterialItem[i].uSelectID);
        }

        if (listN.Count > listR.Count) {
            UIMgr.SetMsg(BData.GetStrings("UI0189"), true);
            return;
        }

        GC.MakeSpecialModiRoom(eSpecialModiMain, listR);
    }

    /// <summary>
    /// Reopens the tutorial saved in nowTutorialKind.
    /// </summary>
    public void ClickTutorialButton() {
        ShowTutorial(nowTutorialKind);
    }
    /// <summary>
    /// Resets the panel, then fills the title and pages for the given kind. Only eActionCard (3
    /// pages) and eBattleReward (2 pages) show the next button. Any kind not listed leaves the page
    /// list empty and the title unchanged, with the panel still shown.
    /// </summary>
    public void ShowTutorial(TutorialKinds tutorialKind) {
        goTutorialButton.SetActive(true);
        goTutorial.SetActive(true);
        goTutoBackButton.SetActive(false);
        goTutoNextButton.SetActive(false);

        tutorialTextList.Clear();
        switch (tutorialKind) {
        case TutorialKinds.eActionCard:
            tutorialTextListPos = 0;
            goTutoNextButton.SetActive(true);
            goTutoBackButton.SetActive(false);
            textTitle.text = BData.GetStrings("UI0225");
            tutorialTextList.Add(BData.GetStrings("UI0226"));
            tutorialTextList.Add(BData.GetStrings("UI0227"));
            tutorialTextList.Add(BData.GetStrings("UI0228"));
            TextTutorial.text = tutorialTextList[0];
            break;
        case TutorialKinds.eDungeon:
            tutorialTextListPos = 0;
            goTutoNextButton.SetActive(false);
            goTutoBackButton.SetActive(false);
            textTitle.text = BData.GetStrings("UI0231");
            tutorialTextList.Add(BData.GetStrings("UI0232"));
            TextTutorial.text = tutorialTextList[0];
            break;
        case TutorialKinds.eBattleReward:
            tutorialTextListPos = 0;
            goTutoNextButton.SetActive(true);
            goTutoBackButton.SetActive(false);
            textTitle.text = BData.GetStrings("UI0240");
            tutorialTextList.Add(BData.GetStrings("UI0241"));
            tutorialTextList.Add(BData.GetStrings("UI0242"));
            TextTutorial.text = tutorialTextList[0];
            break;
        case TutorialKinds.eMonsterSet:
            tutorialTextListPos = 0;
            goTutoNextButton.SetActive(false);
            goTutoBackButton.SetActive(false);
            textTitle.text = BData.GetStrings("UI0243");
            tutorialTextList.Add(BData.GetStrings("UI0244"));
            TextTutorial.text = tutorialTextList[0];
            break;
        case TutorialKinds.eBattle:
            tutorialTextListPos = 0;
            goTutoNextButton.SetActive(false);
            goTutoBackButton.SetActive(false);
            textTitle.text = BData.GetStrings("UI0245");
            tutorialTextList.Add(BData.GetStrings("UI0246"));
            TextTutorial.text = tutorialTextList[0];
            break;
        case TutorialKinds.eDungeonSet:
            tutorialTextListPos = 0;
            goTutoNextButton.SetActive(false);
            goTutoBackButton.SetActive(false);
            textTitle.text = BData.GetStrings("UI0247");
            tutorialTextList.Add(BData.GetStrings("UI0248"));
            TextTutorial.text = tutorialTextList[0];
            break;
        case TutorialKinds.eRoomSpecialModiList:
            tutorialTextListPos = 0;
            goTutoNextButton.SetActive(false);
            goTutoBackButton.SetActive(false);
            textTitle.text = BData.GetStrings("UI0249");
            tutorialTextList.Add(BData.GetStrings("UI0250"));
            TextTutorial.text = tutorialTextList[0];
            break;
        case TutorialKinds.eRoomSpecialModi:
            tutorialTextListPos = 0;
            goTutoNextButton.SetActive(false);
            goTutoBackButton.SetActive(false);
            textTitle.text = BData.GetStrings("UI0249");
            tutorialTextList.Add(BData.GetStrings("UI0251"));
            TextTutorial.text = tutorialTextList[0];
            break;
        case TutorialKinds.eMonsterSpeicalModiList:
            tutorialTextListPos = 0;
            goTutoNextButton.SetActive(false);
            goTutoBackButton.SetActive(false);
            textTitle.text = BData.GetStrings("UI0252");
            tutorialTextList.Add(BData.GetStrings("UI0253"));
            TextTutorial.text = tutorialTextList[0];
            break;
        case TutorialKinds.eMonsterSpeicalModi:
            tutorialTextListPos = 0;
            goTutoNextButton.SetActive(false);
            goTutoBackButton.SetActive(false);
            textTitle.text = BData.GetStrings("UI0252");
            tutorialTextList.Add(BData.GetStrings("UI0254"));
            TextTutorial.text = tutorialTextList[0];
            break;
        }
    }
    public void CloseTutorial() {
        goTutorial.SetActive(false);
    }
    /// <summary>
    /// Moving past the last page closes the tutorial. For a 3-page tutorial, going from page 0 to 1
    /// shows the back button, and going from 1 to 2 hides the next button.
    /// </summary>
    public void OnClickTutorialNextButton() {
        tutorialTextListPos++;
        if (tutorialTextListPos >= tutorialTextList.Count) {
            CloseTutorial();
            return;
        }
        TextTutorial.text = tutorialTextList[tutorialTextListPos];
        if (tutorialTextListPos > 0)
            goTutoBackButton.SetActive(true);
        if (tutorialTextListPos == tutorialTextList.Count - 1)
            goTutoNextButton.SetActive(false);
    }
    /// <summary>
    /// Stepping back from page 0 closes the tutorial. Any other step back shows the next button
    /// again and hides the back button on the first page.
    /// </summary>
    public void OnClickTutorialBackButton() {
        tutorialTextListPos--;
        if (tutorialTextListPos < 0) {
            CloseTutorial();
            return;
        }
        TextTutorial.text = tutorialTextList[tutorialTextListPos];
        goTutoNextButton.SetActive(true);
        if (tutorialTextListPos == 0)
            goTutoBackButton.SetActive(false);
    }
    #endregion


    #region [스페셜 모디 - 몬스터]
    /// <summary>
    /// Needs a selected monster and enough gold, as the room version does. sSpecialMonsterModiMain
    /// is set before CheckSpecialModiMonster, so a rejected monster still leaves that key set. The
    /// slots are cleared before RefreshSpecialMonsterModiMaterial fills the candidate list.
    /// </summary>
    public void InitSpecialModiMonsterMake() {
        if (objSeleItem == null)
            return;
        if (GC.nRefGold < GC.GetStorePrice(ActionStoreKey.eMonModi)) {
            UIMgr.SetMsg(BData.GetStrings("UI0028"), true);
            return;
        }
        txtSpecialMonsterModiStart.text = BData.GetStrings("UI0223");
        textSpecialMonsterModiBack.text = BData.GetStrings("UI0203");

        var data = (PlayerMonsterData)objSeleItem;
        sSpecialMonsterModiMain = data.sID;
        if (GC.CheckSpecialModiMonster(sSpecialMonsterModiMain)) {
            UIMgr.SetMsg(BData.GetStrings("UI0286"), true);
            return;
        }
        for (var i=0; i<itemSpecialMonsterModi.listMaterialItem.Count; ++i)
            itemSpecialMonsterModi.listMaterialItem[i].gameObject.SetActive(false);
        itemSpecialMonsterModi.InitItem(BData.GetUnit(sSpecialMonsterModiMain), new Dictionary<short, int>(), rtTopBoard);

        SettingUI(UIActionType.eMonsterSpeicalModi);
        RefreshSpecialMonsterModiMaterial();
    }
    /// <summary>
    /// Hides all material cards, then shows a card for each owned monster whose species is in the
    /// recipe and not yet used by a filled slot. The exclusion is by species ID, so filling one
    /// slot hides every monster of that species.
    /// </summary>
    public void RefreshSpecialMonsterModiMaterial() {
        for (int i=0; i<listSpecialMonsterModiMaterial.Count; ++i)
            listSpecialMonsterModiMaterial[i].gameObject.SetActive(false);
        var dataM = BData.GetUnit(sSpecialMonsterModiMain);
        var list = GC.GetPlayerMonsterList(true);
        var listS = new List<short>();
        for (int i=0; i<itemSpecialMonsterModi.listMaterialItem.Count; ++i) {
            if (itemSpecialMonsterModi.listMaterialItem[i].uSelectID <= 0)
                continue;
            listS.Add(itemSpecialMonsterModi.listMaterialItem[i].sUnitID);
        }
        for (int i=0; i<list.Count; ++i) {
            if (!dataM.listRecipe.Contains(list[i].sID))
                continue;
            if (listS.Contains(list[i].sID))
                continue;
            itemSpecialMonsterModiMaterial.InitUnitCard(CardCmd.eMonModiMaterial, list[i]);
        }
    }

    /// <summary>
    /// Works like StartSpecialModi. It counts filled slots up to the first gap, checks them against
    /// the recipe length, then calls GC.MakeSpecialModiMonster with the selected IDs.
    /// </summary>
    public void StartSpecialMonsterModi() {
        var listN = new List<short>();
        listN.AddRange(BData.GetUnit(sSpecialMonsterModiMain).listRecipe);

        var listR = new List<long>();
        for (int i=0; i<itemSpecialMonsterModi.listMaterialItem.Count; ++i) {
            if (itemSpecialMonsterModi.listMaterialItem[i].uSelectID == 0)
                break;
            listR.Add(itemSpecialMonsterModi.listMaterialItem[i].uSelectID);
        }

        if (listN.Count > listR.Count) {
            UIMgr.SetMsg(BData.GetStrings("UI0189"), true);
            return;
        }

        GC.MakeSpecialModiMonster(sSpecialMonsterModiMain, listR);
    }
    #endregion
}
