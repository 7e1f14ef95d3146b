/*
 * Casts a player power. OnActivePower checks that the game is not paused, that MWUnit is alive and
 * that enough mana is held, then switches on the power's id to apply buffs, damage or heals to
 * lists of units, mostly by handing each target to OnActivePowerToUnit. After a cast that reaches
 * the end, it plays the sound, starts MWUnit's attack motion, subtracts the cost from GC.fMana,
 * applies an optional HP cost and highlights the matching power button. The target lists come from
 * the properties at the end of the class, and each read of one builds a new list by filtering
 * listAllUnit for living heroes, living non-heroes, heroes in battle or moving heroes. Because
 * every read is a fresh list, removing entries from one never changes listAllUnit, and each loop
 * sees units as they were when its list was read. Single-target powers use unitCloseMW when no
 * unit is passed (eThunderbolt always uses it) and return early, spending no mana, if no living
 * target is found.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class pageDefence : UIMgr {

    //--------------------------------------------------------
    public void OnActivePower(CC.PowerKey eID = CC.PowerKey.eNone, Unit unit = null) {

        //暫停時禁止施放
        if (Time.timeScale == 0)
            return;
        //沒有任何施放對象
        if (eID == CC.PowerKey.eNone)
            return;
        //不知因爲什麼狀態,沒有角色
        if (MWUnit == null)
            return;
        // A dead MWUnit cannot cast. This return and the ones above exit before any alert, effect
        // or mana cost.
        if (MWUnit.isDead)
            return;

        // d supplies the tuning values used below (fValue01 to fValue03, fDmg, arrBuffValue,
        // strEffect, strSound), and each power reads them in its own way.
        CC.PowerData d = BData.GetPower(eID);

        // When mana is short, the alert still shows the power's description, passing false as its
        // last argument where a real cast passes true. The method then returns with no effect and
        // no cost.
        if (GC.GetPowerCost(d.eID) > GC.fMana) {
            if (GC.option.bShowPowerDesc && AlertBox != null) {
                AlertBox.InitAlert("<color='orange'>" + BData.GetStrings("UI0124") + " : " + d.strName + "</color>", GC.GetPowerDesc(d.eID, MWUnit.fFixAtk), false);
            }
            return;
        }

        // This alert is shown before the effects run, so the description uses MWUnit.fFixAtk as it
        // is before this cast changes anything.
        if (GC.option.bShowPowerDesc && AlertBox != null) {
            AlertBox.InitAlert("<color='orange'>" + BData.GetStrings("UI0124") + " : " + d.strName + "</color>", GC.GetPowerDesc(d.eID, MWUnit.fFixAtk), true);
        }

        // Each case reassigns this variable, and every assignment reads a property that builds a
        // new filtered list.
        List<Unit> listUnit;
        switch (d.eID) {
            //-----------------------------------------------
            case CC.PowerKey.eSpindrift:
                // The repeat count is fValue01 rounded to the nearest integer (2.6 gives 3;
                // Mathf.RoundToInt sends exact halves to the even number). It is then raised by
                // the rebirth bonus when that rebirth is active.
                int nRepeat = Mathf.RoundToInt(d.fValue01);
                //艾瑪重生, 每次增加重複次數
                if (GC.CheckMWRebirth(CC.MWRebirthKey.eMaryelleSpindriftRepeat)) {
                    nRepeat += GC.GetMWRebirthValueToInt(CC.MWRebirthKey.eMaryelleSpindriftRepeat);
                }
                // Only the coroutine is started here. Its handle replaces any earlier value held
                // in crSpindrift.
                crSpindrift = StartCoroutine(AddBuffByTimer(CC.PowerKey.eSpindrift, 1, nRepeat));
                break;
            //-----------------------------------------------
            case CC.PowerKey.eHarvest:
                //給每個活的隊友加種子
                listUnit = listUnitBattle;
                // Counts the living heroes in battle, and MWUnit's seed gain scales with that
                // count: fValue01 2 and 3 heroes give 6 seeds, while 0 heroes give 0.
                int total = 0;
                for (int a = 0; a < listUnit.Count; a++) {
                    if (listUnit[a] == null)
                        continue;
                    if (listUnit[a].isDead)
                        continue;

                    total++;
                }
                MWUnit.AddBuff(CC.BuffKey.eSeed, d.fValue01 * total);
                //法柔遺物
                if (GC.CheckRelic(CC.RelicKey.eHarvestAddElastic)) {
                    listUnit = listAllMonster;
                    // Every living monster gets the same flat elastic amount, the relic value as
                    // an int, whatever the hero count.
                    int val = GC.GetRelicValue01ToInt(CC.RelicKey.eHarvestAddElastic);
                    for (int i = 0; i < listUnit.Count; i++) {
                        if (listUnit[i] == null)
                            continue;
                        if (listUnit[i].isDead)
                            continue;

                        listUnit[i].AddBuff(CC.BuffKey.eElastic, val);
                    }
                }
                // Effects are purely visual and can be switched off in options without changing
                // the result.
                if (GC.option.bShowEffect) {
                    ParticleMgr.Play(d.strEffect, MWUnit.transform.position);
                }

                break;
            //-----------------------------------------------
            case CC.PowerKey.eCombust:
                //給所有活的人加燃燒
                listUnit = listAllHero;
                // Each living hero receives the power through OnActivePowerToUnit, which applies
                // the per-target effect. eDecay and eObey below follow the same pattern.
                for (int i = 0; i < listUnit.Count; i++) {
                    if (listUnit[i] == null)
                        continue;
                    if (listUnit[i].isDead)
                        continue;

                    OnActivePowerToUnit(listUnit[i], CC.PowerKey.eCombust);
                }
                break;
            //-----------------------------------------------
            case CC.PowerKey.eDecay:
                //給所有活的人加毒
                listUnit = listAllHero;
                for (int i = 0; i < listUnit.Count; i++) {
                    if (listUnit[i] == null)
                        continue;
                    if (listUnit[i].isDead)
                        continue;

                    OnActivePowerToUnit(listUnit[i], CC.PowerKey.eDecay);
                }
                break;
            //-----------------------------------------------
            case CC.PowerKey.eEncourage:
                //給自己加狂暴
                listUnit = listAllMonster;
                // Rage scales with the number of living monsters: fValue01 3, fValue02 2 and 4
                // monsters give (3+2)*4 = 20 rage, and with no monsters it adds 0.
                int nCount = 0;
                for (int i = 0; i < listUnit.Count; i++) {
                    if (listUnit[i] == null)
                        continue;
                    if (listUnit[i].isDead)
                        continue;

                    nCount++;
                }

                float fRageTotal = (d.fValue01 + d.fValue02) * nCount;

                MWUnit.AddBuff(CC.BuffKey.eRage, fRageTotal);
                if (GC.option.bShowEffect) {
                    ParticleMgr.Play(d.strEffect, MWUnit.transform.position);
                }

                //艾瑪重生, 每次施放, 給所有怪物加自己狂暴的 %
                if (GC.CheckMWRebirth(CC.MWRebirthKey.eEmmaEncourageToMon)) {
                    // Each monster's share is rounded up, so 20 rage at a rebirth value of 0.22
                    // gives 4.4, which becomes 5. The loop reuses the list from the count above,
                    // so it reaches the monsters that were alive when the count was taken.
                    int nAddRage = Mathf.CeilToInt(fRageTotal * GC.GetMWRebirthValue(CC.MWRebirthKey.eEmmaEncourageToMon));
                    for (int i = 0; i < listUnit.Count; i++) {
                        if (listUnit[i] == null)
                            continue;
                        if (listUnit[i].isDead)
                            continue;

                        listUnit[i].AddBuff(CC.BuffKey.eRage, nAddRage);
                        if (GC.option.bShowEffect) {
                            ParticleMgr.Play(d.strEffect, listUnit[i].transform.position);
                        }
                    }
                }
                break;
            //-----------------------------------------------
            case CC.PowerKey.eBloodflow:
                //給所有活的人加上自己吸血等值的吸血 ,給所有活的怪物加吸血, 清除自己的吸血  (配合遺物)
                //有吸血才做
                if (MWUnit.CheckBuff(CC.BuffKey.eVamp)) {
                    // The amount passed on is MWUnit's vamp stacks times fValue01 (10 stacks at
                    // 0.5 give 5). It is computed once, before the vamp is cleared at the end,
                    // unless a rebirth roll below the rebirth value keeps it.
                    long nVampValue = MWUnit.GetBuffStack(CC.BuffKey.eVamp);
                    float fAddVamp = nVampValue * d.fValue01;

                    listUnit = listAllHero;
                    for (int i = 0; i < listUnit.Count; i++) {
                        if (listUnit[i] == null)
                            continue;
                        if (listUnit[i].isDead)
                            continue;

                        // Heroes receive the float amount, while monsters below get it rounded up.
                        OnActivePowerToUnit(listUnit[i], CC.PowerKey.eBloodflow, fAddVamp);
                    }

                    bool bBloodlust = GC.CheckRelic(CC.RelicKey.eBloodflowAddBloodlust);
                    // The relic flag and value are read once before the loop, and val is applied
                    // only when bBloodlust is true.
                    int val = GC.GetRelicValue01ToInt(CC.RelicKey.eBloodflowAddBloodlust);

                    listUnit = listAllMonster;
                    for (int i = 0; i < listUnit.Count; i++) {
                        if (listUnit[i] == null)
                            continue;
                        if (listUnit[i].isDead)
                            continue;
                        //不給自己加
                        if (listUnit[i] == MWUnit)
                            continue;

                        // CeilToInt turns any fraction into a full stack, so 4.2 becomes 5.
                        listUnit[i].AddBuff(CC.BuffKey.eVamp, Mathf.CeilToInt(fAddVamp));
                        if (bBloodlust) {
                            listUnit[i].AddBuff(CC.BuffKey.eBloodlust, val);
                        }
                        if (GC.option.bShowEffect) {
                            // Uses the fixed "BloodMoon" effect at unit scale instead of
                            // d.strEffect.
                            ParticleMgr.Play("BloodMoon", listUnit[i].transform.position, Vector3.one);
                        }
                    }

                    //艾莉莎加血技能
                    if (!(GC.CheckMWRebirth(CC.MWRebirthKey.eElizabethBloodflowNoCost) && Random.Range(0f, 1f) < GC.GetMWRebirthValue(CC.MWRebirthKey.eElizabethBloodflowNoCost))) {
                        //清除自己全部吸血
                        MWUnit.RemoveBuffByType(CC.BuffKey.eVamp);
                    }
                }
                // If MWUnit has no vamp, the power does nothing, but the mana cost below is still
                // paid.
                break;
            //-----------------------------------------------
            //夏緹.恐懼
            case CC.PowerKey.eObey:
                //給所有活的人加誘惑
                listUnit = listAllHero;
                for (int i = 0; i < listUnit.Count; i++) {
                    if (listUnit[i] == null)
                        continue;
                    if (listUnit[i].isDead)
                        continue;

                    // Each living hero gets the eObey power through OnActivePowerToUnit.
                    OnActivePowerToUnit(listUnit[i], CC.PowerKey.eObey);
                }
                break;
            //-----------------------------------------------
            //芙蘿莉雅 淨化
            case CC.PowerKey.ePurify:
                //全部人身上扣掉種子傷害
                float dmg = MWUnit.GetBuffStack(CC.BuffKey.eSeed) * d.fDmg;
                // dmg is fixed from MWUnit's seed stacks times fDmg before this loop, so removing
                // the seeds afterwards cannot change it. For example, 8 seeds at fDmg 1.5 give 12
                // to each hero.
                listUnit = listAllHero;
                for (int i = 0; i < listUnit.Count; i++) {
                    if (listUnit[i] == null)
                        continue;
                    if (listUnit[i].isDead)
                        continue;

                    OnActivePowerToUnit(listUnit[i], d.eID, dmg);
                }

                //沒有重生拿掉種子
                bool bRemove = true;
                //重生有機會不減種子
                if (GC.CheckMWRebirth(CC.MWRebirthKey.eFlorialPurifySeed)
                  && GC.GetRandom(0f, 1f) < GC.GetMWRebirthValue(CC.MWRebirthKey.eFlorialPurifySeed)) {
                    bRemove = false;
                }

                // If the rebirth roll fails or the rebirth is absent, every seed stack is removed,
                // not just a spent portion.
                if (bRemove) {
                    //減少MW種子
                    MWUnit.RemoveBuffByType(CC.BuffKey.eSeed);
                }
                break;
            //-----------------------------------------------
            //芙蘿莉雅 自然 再生
            case CC.PowerKey.eNature:
                //給所有活的怪物上再生
                listUnit = listAllMonster;
                //給所有怪物回血
                int nRegen = (int)(d.fValue01 + d.fValue02 * MWUnit.nLevel);
                //種子不足時, 給怪物加種子
                long nHasBuffStack = MWUnit.GetBuffStack(CC.BuffKey.eSeed) > d.fValue03 ? (long)d.fValue03 : MWUnit.GetBuffStack(CC.BuffKey.eSeed);
                // nRegen truncates fValue01 + fValue02*nLevel, and nHasBuffStack is min(seeds,
                // fValue03): 7 seeds with fValue03 5 give 5, and 3 seeds give 3. Every living
                // monster gets the full nHasBuffStack as absorb, but MWUnit pays it only once
                // below.
                for (int i = 0; i < listUnit.Count; i++) {
                    if (listUnit[i] == null)
                        continue;
                    if (listUnit[i].isDead)
                        continue;

                    listUnit[i].AddBuff(CC.BuffKey.eRegen, nRegen);
                    if (nHasBuffStack > 0) {
                        listUnit[i].AddBuff(CC.BuffKey.eAbsorb, nHasBuffStack);
                    }
                }

                // When MWUnit holds no seeds, no absorb is given and nothing is reduced.
                if (nHasBuffStack > 0) {
                    //扣除自己的種子
                    MWUnit.ReduceBuff(CC.BuffKey.eSeed, nHasBuffStack);
                }
                break;
            //-----------------------------------------------
            //芙蘿莉雅 汲取
            case CC.PowerKey.eDrain:
                // The target defaults to unitCloseMW. The returns below exit before the sound, the
                // mana deduction and the highlight, so a cast with no living target costs nothing.
                if (unit == null) {
                    unit = unitCloseMW;
                }
                if (unit == null)
                    return;
                if (unit.isDead)
                    return;

                OnActivePowerToUnit(unit, d.eID);
                //獲得種子
                MWUnit.AddBuff(CC.BuffKey.eSeed, (long)d.fValue01);
                //重生, 單位死亡時, 給種子
                if (GC.CheckMWRebirth(CC.MWRebirthKey.eFlorialDrainSeed)) {
                    // isDead is read after the hit, so the extra seeds come only when this cast
                    // killed the target.
                    if (unit.isDead) {
                        MWUnit.AddBuff(CC.BuffKey.eSeed, GC.GetMWRebirthValueToInt(CC.MWRebirthKey.eFlorialDrainSeed));
                    }
                }
                break;
            //-----------------------------------------------
            //塔尼亞 熱息彈  
            //對有燃燒的目標, 給他周圍人一個燃燒效果 , 清燃燒
            case CC.PowerKey.eLivingbomb:
                // Burning heroes are collected before any explosion, so the set that explodes is
                // fixed, whatever happens to burn during the explosions.
                List<Unit> ListHasBurn = new List<Unit>();
                listUnit = listAllHero;
                for (int i = 0; i < listUnit.Count; i++) {
                    if (listUnit[i] == null)
                        continue;
                    if (listUnit[i].isDead)
                        continue;

                    if (listUnit[i].CheckBuff(CC.BuffKey.eBurn)) {
                        ListHasBurn.Add(listUnit[i]);
                    }
                }

                int nDeadCount = 0;
                for (int i = 0; i < ListHasBurn.Count; i++) {
                    // A hero with no area is skipped and keeps its burn.
                    if (ListHasBurn[i].nowArea == null) //不可能
                        continue;

                    //本次傷害」=【 燃燒層數】×【1+X%】
                    float dmg1 = ListHasBurn[i].GetBuffStack(CC.BuffKey.eBurn) * d.fValue01;
                    // Damage is the exploding hero's burn stacks times fValue01, read before its
                    // burn is cleared. For example, 6 stacks at 1.5 deal 9 to each living unit
                    // that GetUnitInArea returns for its area.
                    List<Unit> listInArea = GetUnitInArea(ListHasBurn[i].nowArea.uAreaUID, true);

                    for (int a = 0; a < listInArea.Count; a++) {
                        if (listInArea[a] == null)
                            continue;
                        if (listInArea[a].isDead)
                            continue;

                        OnActivePowerToUnit(listInArea[a], d.eID, dmg1);
                        // Counted right after the hit. Dead units are skipped by later explosions,
                        // so each kill adds one.
                        if (listInArea[a].isDead) {
                            nDeadCount++;
                        }
                    }
                    // Burn is cleared only on the exploding hero, after its whole area has been
                    // hit.
                    ListHasBurn[i].RemoveBuffByType(CC.BuffKey.eBurn);
                }

                //塔尼亞重生: 有擊殺的時候給怪物加搶時與專注
                if (GC.CheckMWRebirth(CC.MWRebirthKey.eTaniaHasteFocus)) {
                    // Both buffs scale with kills: a rebirth value of 2 and 3 kills give each
                    // living monster 6 haste and 6 focus. Zero kills give nothing.
                    if (nDeadCount > 0) {
                        listUnit = listAllMonster;
                        for (int i = 0; i < listUnit.Count; i++) {
                            if (listUnit[i] == null)
                                continue;
                            if (listUnit[i].isDead)
                                continue;

                            listUnit[i].AddBuff(CC.BuffKey.eHaste, GC.GetMWRebirthValueToInt(CC.MWRebirthKey.eTaniaHasteFocus) * nDeadCount);
                            listUnit[i].AddBuff(CC.BuffKey.eFocus, GC.GetMWRebirthValueToInt(CC.MWRebirthKey.eTaniaHasteFocus) * nDeadCount);
                        }
                    }
                }
                break;
            //-----------------------------------------------
            //夏緹 衝波
            case CC.PowerKey.eCrushingwave:
                //全部人都暈眩   有減速的額外給設
                listUnit = listUnitBattle;
                // Heroes in battle are stunned for fValue01 truncated to long. Slowed ones also
                // get daze of arrBuffValue[0], so that array needs at least one entry.
                for (int i = 0; i < listUnit.Count; i++) {
                    if (listUnit[i] == null)
                        continue;
                    if (listUnit[i].isDead)
                        continue;

                    listUnit[i].AddBuff(CC.BuffKey.eStun, (long)d.fValue01);
                    //有減速效果者
                    if (listUnit[i].CheckBuff(CC.BuffKey.eSlow)) {
                        listUnit[i].AddBuff(CC.BuffKey.eDaze, d.arrBuffValue[0]);
                    }
                    //瑪耶露重生, 給MW身上有的debuff數值
                    if (GC.CheckMWRebirth(CC.MWRebirthKey.eMaryelleCrushingWaveMWLV)) {
                        // A flat rebirth value of vulnerable is given to each hero, whether or not
                        // it is slowed.
                        listUnit[i].AddBuff(CC.BuffKey.eVulnerable, GC.GetMWRebirthValueToInt(CC.MWRebirthKey.eMaryelleCrushingWaveMWLV));
                    }
                }
                //行走中的也設
                listUnit = listUnitMoving;
                // Walking heroes get stiff time of fValue02 instead of a stun, with the same daze
                // and rebirth extras as heroes in battle.
                for (int i = 0; i < listUnit.Count; i++) {
                    if (listUnit[i] == null)
                        continue;
                    if (listUnit[i].isDead)
                        continue;

                    listUnit[i].SetStiffTime(d.fValue02);
                    //有減速效果者
                    if (listUnit[i].CheckBuff(CC.BuffKey.eSlow)) {
                        listUnit[i].AddBuff(CC.BuffKey.eDaze, d.arrBuffValue[0]);
                    }
                    //瑪耶露重生, 給MW身上有的debuff數值
                    if (GC.CheckMWRebirth(CC.MWRebirthKey.eMaryelleCrushingWaveMWLV)) {
                        listUnit[i].AddBuff(CC.BuffKey.eVulnerable, GC.GetMWRebirthValueToInt(CC.MWRebirthKey.eMaryelleCrushingWaveMWLV));
                    }
                }
                break;
            //-----------------------------------------------
            //塔尼亞 大浪潮
            case CC.PowerKey.eTidalwave:
                //所有怪加閃躲與搶時   有debuff的解除隨機1個後再上 並回滿血
                listUnit = listAllMonster;
                List<CC.BuffKey> listShuffleKeyTTidalwave;
                List<CC.BuffKey> listNoHasdebuff = new List<CC.BuffKey>();
                for (int i = 0; i < listUnit.Count; i++) {
                    if (listUnit[i] == null)
                        continue;
                    if (listUnit[i].isDead)
                        continue;

                    // Evade and haste both use fValue01 truncated to long, so 2.9 gives 2 of each.
                    listUnit[i].AddBuff(CC.BuffKey.eEvade, (long)d.fValue01);
                    listUnit[i].AddBuff(CC.BuffKey.eHaste, (long)d.fValue01);

                    listShuffleKeyTTidalwave = new List<CC.BuffKey>(listUnit[i].dictUnitBuff.Keys);

                    //塔尼亞重生, 清一個
                    if (GC.CheckMWRebirth(CC.MWRebirthKey.eMaryelleTidalWaveDbfRemove)) {
                        // Removes one random debuff per monster, if any exist, after the new buffs
                        // are added.
                        listUnit[i].RemoveRandomDebuff();
                    }

                    //塔尼亞重生, 怪物回滿血
                    if (GC.CheckMWRebirth(CC.MWRebirthKey.eMaryelleTidalWaveMonHpMax)) {
                        // HP is assigned straight to fFixMaxHP rather than passed through
                        // OnUnitHeal, as the heals in eLove and eBloodlord are.
                        listUnit[i].fCurrentHP = listUnit[i].fFixMaxHP;
                    }
                }
                // Heroes receive the power only after every monster has been processed.
                listUnit = listAllHero;
                for (int i = 0; i < listUnit.Count; i++) {
                    if (listUnit[i] == null)
                        continue;
                    if (listUnit[i].isDead)
                        continue;

                    OnActivePowerToUnit(listUnit[i], d.eID);
                }
                break;
            //-----------------------------------------------
            //塔尼亞 碎冰
            case CC.PowerKey.eFrostbolt:

                // Uses the same target fallback and early-exit rule as eDrain, so no mana is spent
                // without a living target.
                if (unit == null) {
                    unit = unitCloseMW;
                }
                if (unit == null)
                    return;
                if (unit.isDead)
                    return;

                OnActivePowerToUnit(unit, d.eID);
                break;
            //-----------------------------------------------
            //塔尼亞 大燃燒
            case CC.PowerKey.eBurning:
                //所有怪加專注與搶時
                listUnit = listAllMonster;
                for (int i = 0; i < listUnit.Count; i++) {
                    if (listUnit[i] == null)
                        continue;
                    if (listUnit[i].isDead)
                        continue;

                    // arrBuffValue must hold at least two entries: index 0 is the focus amount and
                    // index 1 the haste amount.
                    listUnit[i].AddBuff(CC.BuffKey.eFocus, d.arrBuffValue[0]);
                    listUnit[i].AddBuff(CC.BuffKey.eHaste, d.arrBuffValue[1]);
                }
                break;
            //-----------------------------------------------
            //點燃
            case CC.PowerKey.eIgnite:

                // Uses the same fallback to unitCloseMW and the same no-cost early exit as the
                // other single-target powers.
                if (unit == null) {
                    unit = unitCloseMW;
                }
                if (unit == null)
                    return;
                if (unit.isDead)
                    return;

                OnActivePowerToUnit(unit, d.eID);
                break;
            //-----------------------------------------------
            //夏緹 怨毒
            //全部隊友給腐屍炸彈  怪物给亡靈
            case CC.PowerKey.eLifedeath:
                listUnit = listAllHero;
                // Rounded to the nearest integer: fValue01 10, fValue02 2 and nLevel 3 give 16
                // corpsebomb on each living hero.
                int nBoomSeed = Mathf.RoundToInt(d.fValue01 + d.fValue02 * MWUnit.nLevel);
                for (int i = 0; i < listUnit.Count; i++) {
                    if (listUnit[i] == null)
                        continue;
                    if (listUnit[i].isDead)
                        continue;

                    listUnit[i].AddBuff(CC.BuffKey.eCorpsebomb, nBoomSeed);
                }

                listUnit = listAllMonster;
                for (int i = 0; i < listUnit.Count; i++) {
                    if (listUnit[i] == null)
                        continue;
                    if (listUnit[i].isDead)
                        continue;

                    // Every living monster gets undead of arrBuffValue[0], independent of MWUnit's
                    // level.
                    listUnit[i].AddBuff(CC.BuffKey.eUndead, d.arrBuffValue[0]);
                }
                break;
            //-----------------------------------------------
            //夏緹 哀嚎
            case CC.PowerKey.eScream:
                // Only heroes in battle are hit; walking heroes are not in this list.
                listUnit = listUnitBattle;
                for (int i = 0; i < listUnit.Count; i++) {
                    if (listUnit[i] == null)
                        continue;
                    if (listUnit[i].isDead)
                        continue;

                    OnActivePowerToUnit(listUnit[i], d.eID);
                }
                break;
            //-----------------------------------------------
            //夏緹 暗碎
            case CC.PowerKey.eDarkbolt:
                if (unit == null) {
                    unit = unitCloseMW;
                }
                if (unit == null)
                    return;
                if (unit.isDead)
                    return;

                OnActivePowerToUnit(unit, d.eID);
                break;
            //-----------------------------------------------
            //艾瑪 爆怒
            //先算出傷害值再給隊友
            case CC.PowerKey.eRagebomb:
                // The full rage stack is read once, passed to every hero, then removed by the same
                // amount. With 0 rage, heroes still receive the power with 0, and the armor
                // rebirth below is skipped.
                long nRage = MWUnit.GetBuffStack(CC.BuffKey.eRage);

                listUnit = listAllHero;
                for (int i = 0; i < listUnit.Count; i++) {
                    if (listUnit[i] == null)
                        continue;
                    if (listUnit[i].isDead)
                        continue;

                    OnActivePowerToUnit(listUnit[i], d.eID, nRage);
                }
                MWUnit.ReduceBuff(CC.BuffKey.eRage, nRage);

                //艾瑪重生, MW獲得狂暴轉護甲
                if (GC.CheckMWRebirth(CC.MWRebirthKey.eEmmaRagebombArmor) && nRage > 0) {
                    // Armor is round(nRage * value), so 40 rage at 0.25 gives 10.
                    MWUnit.AddBuff(CC.BuffKey.eArmor, Mathf.RoundToInt(nRage * GC.GetMWRebirthValue(CC.MWRebirthKey.eEmmaRagebombArmor)));
                }

                //遺物剩餘狂暴轉怨恨
                if (GC.CheckRelic(CC.RelicKey.eRagebombRemainRage)) {
                    // Unforgiving is a flat relic value for each living monster, not scaled by the
                    // rage spent.
                    listUnit = listAllMonster;
                    for (int i = 0; i < listUnit.Count; i++) {
                        listUnit[i].AddBuff(CC.BuffKey.eUnforgiving, GC.GetRelicValue01ToInt(CC.RelicKey.eRagebombRemainRage));
                    }
                }

                break;
            //-----------------------------------------------
            //艾瑪 呼喚
            case CC.PowerKey.eShout:
                listUnit = listUnitBattle;
                for (int i = 0; i < listUnit.Count; i++) {
                    if (listUnit[i] == null)
                        continue;
                    if (listUnit[i].isDead)
                        continue;

                    OnActivePowerToUnit(listUnit[i], d.eID);
                }
                break;
            //-----------------------------------------------
            //艾瑪 分裂
            case CC.PowerKey.eSplit:
                // Uses the same target fallback and no-cost early exit as the other single-target
                // powers.
                if (unit == null) {
                    unit = unitCloseMW;
                }
                if (unit == null)
                    return;
                if (unit.isDead)
                    return;

                OnActivePowerToUnit(unit, d.eID);

                //MW依層數加狂暴
                float fRageVal = d.fValue01 + MWUnit.nLevel * d.fValue02;
                // Base rage is fValue01 + nLevel*fValue02, and each relic multiplies it: 10 + 5*2
                // = 20, times 1.5 with this relic gives 30, and times 1.2 with a vulnerable target
                // gives 36. The result is rounded when added.
                if (GC.CheckRelic(CC.RelicKey.eSplitAddRage)) {
                    fRageVal = fRageVal * (1f + GC.GetRelicValue01(CC.RelicKey.eSplitAddRage));
                }
                //藉由該技能讓目標身上有#%的脆弱層數時，x提升至【X+1】
                if (GC.CheckRelic(CC.RelicKey.eSplitVulAddRage) && unit.CheckBuff(CC.BuffKey.eVulnerable)) {
                    // The vulnerable check runs after OnActivePowerToUnit, so vulnerability
                    // applied by this same hit counts.
                    fRageVal = fRageVal * (1f + GC.GetRelicValue01(CC.RelicKey.eSplitVulAddRage));
                }

                MWUnit.AddBuff(CC.BuffKey.eRage, Mathf.RoundToInt(fRageVal));

                //艾瑪重生, 給隨機一個怪物狂暴
                if (GC.CheckMWRebirth(CC.MWRebirthKey.eEmmaSplitRage)) {
                    listUnit = listAllMonster;
                    if (listUnit.Count > 0) {
                        // The random monster gets the base amount truncated, without the relic
                        // multipliers. The step is skipped when no monster is alive.
                        listUnit[GC.GetRandom(0, listUnit.Count)].AddBuff(CC.BuffKey.eRage, (int)(d.fValue01 + MWUnit.nLevel * d.fValue02));
                    }
                }
                break;
            //-----------------------------------------------
            //莉莉絲 咬噬
            case CC.PowerKey.eBite:
                if (unit == null) {
                    unit = unitCloseMW;
                }
                if (unit == null)
                    return;
                if (unit.isDead)
                    return;

                // The weak rebirth and the vamp gain apply to a hit target even if the hit killed
                // it.
                OnActivePowerToUnit(unit, d.eID);
                //莉莉絲重生, 虛弱降傷
                if (GC.CheckMWRebirth(CC.MWRebirthKey.eElizabethBiteWeak)) {
                    unit.AddBuff(CC.BuffKey.eWeak, GC.GetMWRebirthValueToInt(CC.MWRebirthKey.eElizabethBiteWeak));
                }

                //給自己吸血
                MWUnit.AddBuff(CC.BuffKey.eVamp, Mathf.RoundToInt(d.fValue01 + d.fValue02 * MWUnit.nLevel) + GC.GetRelicValue01ToInt(CC.RelicKey.eBiteNoHeal));

                //遺物, 吸血會治療
                if (GC.CheckRelic(CC.RelicKey.eBiteVampAffect) && MWUnit.GetBuffStack(CC.BuffKey.eVamp) > 0) {
                    // A negative SetDamage restores HP here: the amount is MWUnit's whole vamp
                    // stack after the gain above, passed through CalcTakeHeal.
                    MWUnit.SetDamage(-MWUnit.CalcTakeHeal(MWUnit.GetBuffStack(CC.BuffKey.eVamp), CC.SkillKey.eNone));
                }

                //遺物: 擊殺時回攻擊力
                if (unit != null && unit.isDead && GC.CheckRelic(CC.RelicKey.eBiteKillBonus)) {
                    // isDead after the hit means this cast killed the target. The attack gain is
                    // the relic value rounded.
                    MWUnit.AddBuff(CC.BuffKey.eAttack, Mathf.RoundToInt(GC.GetRelicValue01(CC.RelicKey.eBiteKillBonus)));
                }
                break;
            //-----------------------------------------------
            //莉莉絲 鞭笞
            case CC.PowerKey.eWhip:
                if (unit == null) {
                    unit = unitCloseMW;
                }
                if (unit == null)
                    return;
                if (unit.isDead)
                    return;

                OnActivePowerToUnit(unit, d.eID);
                //遺物, 目標有誘惑時給自己狂暴
                if (GC.CheckRelic(CC.RelicKey.eWhipKillReturnMana) && unit.CheckBuff(CC.BuffKey.eObey)) {
                    // The rage gain needs the relic and an eObey buff on the target when the check
                    // runs, which is after the hit.
                    MWUnit.AddBuff(CC.BuffKey.eRage, GC.GetRelicValue01ToInt(CC.RelicKey.eWhipKillReturnMana));
                }

                //重生: 對另一個英雄用鞭笞
                if (GC.CheckMWRebirth(CC.MWRebirthKey.eLilithWhipTwo)) {
                    listUnit = listAllHero;
                    // Remove changes only the fresh list from listAllHero, so the first target
                    // stays in listAllUnit. The second target is any other living hero, and
                    // nothing happens if there is none.
                    listUnit.Remove(unit);
                    if (listUnit.Count > 0) {
                        unit = listUnit[GC.GetRandom(0, listUnit.Count)];
                        if (!unit.isDead) {
                            OnActivePowerToUnit(unit, d.eID);
                        }
                    }
                }
                //重生: 對一個怪物給搶時
                if (GC.CheckMWRebirth(CC.MWRebirthKey.eLilithWhipHaste)) {
                    listUnit = listAllMonster;
                    if (listUnit.Count > 0) {
                        // One random living monster gets haste equal to the rebirth value rounded.
                        unit = listUnit[GC.GetRandom(0, listUnit.Count)];
                        unit.AddBuff(CC.BuffKey.eHaste, Mathf.RoundToInt(GC.GetMWRebirthValue(CC.MWRebirthKey.eLilithWhipHaste)));
                    }
                }
                break;
            //-----------------------------------------------
            //莉莉絲 魅惑
            case CC.PowerKey.eCharm:
                listUnit = listUnitBattle;
                bool bObey = GC.CheckRelic(CC.RelicKey.eObeyCostReduce);
                for (int i = 0; i < listUnit.Count; i++) {
                    // Each hero in battle gets the buff keyed by the power id itself, plus 1
                    // vulnerable with the relic. listUnitBattle already excludes dead units.
                    listUnit[i].AddBuff(d.eID);
                    if (bObey) {
                        listUnit[i].AddBuff(CC.BuffKey.eVulnerable, 1);
                    }
                }
                break;
            //-----------------------------------------------
            //莉莉絲 蝙蝠群
            case CC.PowerKey.eBatswarm:
                listUnit = listUnitBattle;
                //全部人扣血

                for (int i = 0; i < listUnit.Count; i++) {
                    OnActivePowerToUnit(listUnit[i], d.eID);
                }
                // The count comes from the list built before the damage, so heroes the swarm kills
                // still count: (1 + 0.5*4) * 3 heroes = 9 vamp, truncated.
                MWUnit.AddBuff(CC.BuffKey.eVamp, (int)((d.fValue01 + d.fValue02 * MWUnit.nLevel) * listUnit.Count));
                break;
            //-----------------------------------------------
            //莉莉絲 愛憐
            case CC.PowerKey.eLove:
                listUnit = listAllHero;
                for (int i = 0; i < listUnit.Count; i++) {
                    OnActivePowerToUnit(listUnit[i], d.eID);
                }
                // MWUnit heals by a share of its max HP, so 800 * 0.1 = 80, after every hero is
                // handled.
                OnUnitHeal(MWUnit, MWUnit.fFixMaxHP * d.fValue01);
                break;
            //-----------------------------------------------
            //莉莉絲 奪取
            case CC.PowerKey.eBloodlord:
                // Every amount derives from fFixMaxHP * fValue01. At 1000 * 0.1 = 100, MWUnit
                // takes 100 damage and gains 100 armor and 100 rage, plus 50 vamp with the
                // rebirth. Each living hero gets the power with 100, and with the relic each other
                // monster heals 100.
                float fDmgAndVamp = MWUnit.fFixMaxHP * d.fValue01;
                MWUnit.SetDamage(fDmgAndVamp, false);
                MWUnit.AddBuff(CC.BuffKey.eArmor, Mathf.RoundToInt(fDmgAndVamp));
                MWUnit.AddBuff(CC.BuffKey.eRage, Mathf.RoundToInt(fDmgAndVamp));

                if (GC.CheckMWRebirth(CC.MWRebirthKey.eElizabethBloodlordVamp)) {
                    MWUnit.AddBuff(CC.BuffKey.eVamp, Mathf.RoundToInt(fDmgAndVamp * 0.5f));
                }

                listUnit = listAllHero;
                for (int i = 0; i < listUnit.Count; i++) {
                    OnActivePowerToUnit(listUnit[i], d.eID, fDmgAndVamp);
                }

                //遺物: 所有敵方怪物都獲得回復
                if (GC.CheckRelic(CC.RelicKey.eBloodMoonCostReduce)) {
                    listUnit = listAllMonster;
                    // MWUnit is removed only from this fresh list, so it does not heal itself
                    // through the relic.
                    listUnit.Remove(MWUnit);
                    for (int i = 0; i < listUnit.Count; i++) {
                        OnUnitHeal(listUnit[i], fDmgAndVamp);
                    }
                }
                break;
            //-----------------------------------------------
            //莉莉絲 電箭        
            case CC.PowerKey.eThunderbolt:
                // Ignores any unit passed in and always targets unitCloseMW.
                unit = unitCloseMW;
                if (unit == null)
                    return;
                if (unit.isDead)
                    return;
                OnActivePowerToUnit(unit, d.eID);
                break;
            //-----------------------------------------------

            // 芙蕾雅星爆
            case CC.PowerKey.eBlindingFlash:
                // Every living hero in battle is hit; walking heroes are not included.
                listUnit = listUnitBattle;
                for (int i = 0; i < listUnit.Count; i++) {
                    //全部人扣血
                    OnActivePowerToUnit(listUnit[i], d.eID);
                }
                break;
            //-----------------------------------------------

            //閃電充能
            case CC.PowerKey.eElectricCharge:
                // Applies to every living hero, whether fighting or walking.
                listUnit = listAllHero;
                for (int i = 0; i < listUnit.Count; i++) {
                    //增加攻速跟減少技能冷卻
                    OnActivePowerToUnit(listUnit[i], d.eID);
                }
                break;
            //-----------------------------------------------

            //送上天刑
            case CC.PowerKey.eThunderBranding:
                listUnit = listAllHero;
                for (int i = 0; i < listUnit.Count; i++) {
                    //暈眩CD+MW身上所有DEBUFF層數
                    OnActivePowerToUnit(listUnit[i], d.eID);
                }
                break;

                //-----------------------------------------------
        }

        //音效
        if (!string.IsNullOrEmpty(d.strSound)) {
            // The sound plays only when the power defines one.
            PlaySoundOneShot(d.strSound);
        }

        // The attack motion starts after the effects, on every cast that reaches this point.
        MWUnit.SetAttackMotion(true);

        //計算技能實際消耗
        int nCost = GC.GetPowerCost(d.eID);

        // The cost is read again here, after the effects have run, and this value is what is
        // subtracted.
        GC.fMana -= nCost;

        //遺物, 每次施放, 扣除MW一定比例的血, 扣多少血, 減少多少的魔晶源
        if (CheckGoddess(CC.GoddessType.eGoddessPowerCostHP)) {
            // The HP cost is current HP * goddess value * cost: 500 HP, 0.01 and cost 3 give 15
            // damage. Because it uses current HP, the cost shrinks as HP falls.
            MWUnit.SetDamage(MWUnit.fCurrentHP * GetGoddessValue01(CC.GoddessType.eGoddessPowerCostHP) * nCost);
        }

        for (int i = 0; i < listPower.Count; i++) {
            // Only the first button whose id matches eID is highlighted.
            if (listPower[i].eID == eID) {
                listPower[i].SetHighlight(true);
                break;
            }
        }
    }

    //-----------------------------------------------

    //離MW最近的英雄單位
    Unit unitCloseMW {
        // Picks the living hero whose x minus MWUnit's x is smallest as a signed value, not by
        // absolute distance, so offsets 4 and -3 choose the -3 hero. A hero at an offset of 9999
        // or more is never picked, and null is returned when no hero qualifies.
        get {
            Unit unit = null;
            float f = 9999;
            float fOut = 0;

            for (int i = 0; i < listAllUnit.Count; i++) {
                if (listAllUnit[i].isDead) {
                    continue;
                }
                if (!listAllUnit[i].isHero) {
                    continue;
                }

                fOut = listAllUnit[i].transform.position.x - MWUnit.transform.position.x;
                if (fOut < f) {
                    f = fOut;
                    unit = listAllUnit[i];
                }
            }
            return unit;
        }
    }

    //清單: 戰鬥中的英雄
    List<Unit> listUnitBattle {
        // Built fresh on each read: living heroes with isBattle set, in listAllUnit order.
        get {
            List<Unit> UnitList = new List<Unit>();
            for (int i = 0; i < listAllUnit.Count; i++) {
                if (listAllUnit[i].isDead) {
                    continue;
                }
                if (!listAllUnit[i].isHero) {
                    continue;
                }
                //不是報站中 (即戰鬥中
                if (!listAllUnit[i].isBattle) {
                    continue;
                }
                UnitList.Add(listAllUnit[i]);
            }
            return UnitList;
        }
    }

    // 清單: 移動中的英雄
    List<Unit> listUnitMoving {
        // Filters like listUnitBattle but on isMoving. eCrushingwave uses it to give stiff time to
        // walking heroes.
        get {
            List<Unit> UnitList = new List<Unit>();
            for (int i = 0; i < listAllUnit.Count; i++) {
                if (listAllUnit[i].isDead) {
                    continue;
                }
                if (!listAllUnit[i].isHero) {
                    continue;
                }
                //是移動中的
                if (!listAllUnit[i].isMoving) {
                    continue;
                }
                UnitList.Add(listAllUnit[i]);
            }
            return UnitList;
        }

    }


    /// <summary>
    /// 清單: 所有活的英雄
    /// </summary>
    public List<Unit> listAllHero {
        // A new list on every read, so callers may Remove from the result, as eWhip does, without
        // touching listAllUnit.
        get {
            List<Unit> UnitList = new List<Unit>();
            for (int i = 0; i < listAllUnit.Count; i++) {
                if (listAllUnit[i].isDead) {
                    continue;
                }
                if (!listAllUnit[i].isHero) {
                    continue;
                }
                UnitList.Add(listAllUnit[i]);
            }
            return UnitList;
        }
    }
    /// <summary>
    /// 清單: 所有活的怪物
    /// </summary>
    public List<Unit> listAllMonster {
        // Includes every living non-hero unit. eBloodflow and eBloodlord exclude MWUnit from it
        // explicitly.
        get {
            List<Unit> UnitList = new List<Unit>();
            for (int i = 0; i < listAllUnit.Count; i++) {
                if (listAllUnit[i].isDead) {
                    continue;
                }
                if (listAllUnit[i].isHero) {
                    continue;
                }
                UnitList.Add(listAllUnit[i]);
            }
            return UnitList;
        }
    }
}
