/*
 * Resolves the side effects of combat in a defence battle. After each hit, OnUnitDamaged applies
 * on-hit skill, equipment, relic and rebirth effects, then thorns, area retaliation and room
 * effects, and then the defender's damage-triggered skills. OnSkillBuff and OnSkillHeal apply a
 * skill to the units that GetTarget finds in the caster's area, and OnKillUnit hands out kill
 * rewards. Units are held in the shared listAllUnit: OnHeroDestroy records a kill, takes the hero
 * out of that list and out of its room, destroys it, then calls CheckBattleOver. CheckBattleOver
 * starts the switch to night once no hero remains and none is left to create.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class pageDefence : UIMgr
{
    /// <summary>
    /// Runs once per hit, in a fixed order: effects of the delivering skill, then the attacker's
    /// and defender's passive skills and relics, thorns, area retaliation, room effects, and last
    /// the defender's eDamaged skills. Many damage-scaled effects require fDmg &gt; 0, so a
    /// zero-damage hit still triggers the flat effects but adds no stacks that scale with damage.
    /// atk and hit can be the same unit (see eBetray).
    /// </summary>
    public void OnUnitDamaged(Unit atk, Unit hit, CC.SkillKey eSkill, float fDmg)
    {
        // Both units are dereferenced in every later section, so a missing side skips the whole
        // resolution.
        if (atk == null || hit == null)
            return;

        #region 技能觸發
        // At most one branch of this chain runs, and it is chosen by the skill that delivered the
        // hit, not by skills the attacker owns.
        if (eSkill == CC.SkillKey.eNightmareGirl)
        {
            // The stun lands only on a target that is already feared, and it adds one stack.
            if (hit.CheckBuff(CC.BuffKey.eFear))
                hit.AddBuff(CC.BuffKey.eStun, 1);
        }
        else if (eSkill == CC.SkillKey.eFightPower)
        {
            // Weak needs a strictly higher fixed attack; equal values add nothing.
            if (atk.fFixAtk > hit.fFixAtk)
                hit.AddBuff(CC.BuffKey.eWeak, 2);
        }
        else if (eSkill.Equals(CC.SkillKey.eSuparna))
        {
            hit.AddBuff(CC.BuffKey.eBurn, atk.nLevel);
        }
        else if (eSkill.Equals(CC.SkillKey.eFireImp))
        {
            hit.AddBuff(CC.BuffKey.eBurn, atk.nLevel);
        }
        else if (eSkill.Equals(CC.SkillKey.eFlameHound))
        {
            // Stacks are rounded up: level 5 with a skill value of 0.3 gives CeilToInt(1.5) = 2
            // burn stacks.
            hit.AddBuff(CC.BuffKey.eBurn, Mathf.CeilToInt(atk.nLevel * atk.GetSkillValue01(CC.SkillKey.eFlameHound)));
        }
        else if (eSkill.Equals(CC.SkillKey.eFallenEliteArcher))
        {
            // The cast truncates: level 5 × 0.3 = 1.5 gives 1 stack, and a product below 1 gives
            // 0.
            hit.AddBuff(CC.BuffKey.eCorpsebomb, (int)(atk.nLevel * atk.GetSkillValue01(CC.SkillKey.eFallenEliteArcher)));
        }
        else if (eSkill.Equals(CC.SkillKey.eFallenMaid))
        {
            // Iterates over a snapshot of the attacker's buff keys rather than the live
            // dictionary.
            List<CC.BuffKey> listBuff = new List<CC.BuffKey>(atk.dictUnitBuff.Keys);
            for (int i = 0; i < listBuff.Count; i++)
            {
                // Only debuffs are passed on, each at the attacker's own stack count; the attacker
                // keeps its copies.
                if (!BData.IsDebuff(listBuff[i]))
                    continue;
                hit.AddBuff(listBuff[i], atk.GetBuffStack(listBuff[i]));
            }
        }
        #endregion

        // This roll is on 0–100, so the relic's first value acts as a percentage, unlike the 0–1
        // rolls further down.
        if (!atk.isHero && GC.CheckRelic(CC.RelicKey.eBurnGiveHasteByAttack))
        {
            if (hit.CheckBuff(CC.BuffKey.eBurn))
            {
                if (UnityEngine.Random.Range(0f, 100f) < GC.GetRelicValue01(CC.RelicKey.eBurnGiveHasteByAttack))
                {
                    atk.AddBuff(CC.BuffKey.eHaste, GC.GetRelicValue02ToInt(CC.RelicKey.eBurnGiveHasteByAttack));
                }
            }
        }
        #region 固有效果反傷
        // Retaliation against the attacker. RoundToInt rounds halves to even, so a skill value of
        // 1.5 gives 2 stacks and 2.5 also gives 2.
        if (hit.CheckSkill(CC.SkillKey.eShiva))
            atk.AddBuff(CC.BuffKey.eStun, Mathf.RoundToInt(hit.GetSkillValue01(CC.SkillKey.eShiva)));

        if (hit.CheckSkill(CC.SkillKey.eSephiroth))
            atk.AddBuff(CC.BuffKey.eEntangle, Mathf.RoundToInt(hit.GetSkillValue01(CC.SkillKey.eSephiroth)));

        // The SkillKey overload applies the skill's own buff, with atk as its source, and only
        // when the target is burning.
        if (atk.CheckSkill(CC.SkillKey.eRedWyvern))
        {
            if (hit.CheckBuff(CC.BuffKey.eBurn))
                atk.AddBuff(CC.SkillKey.eRedWyvern, atk);
        }

        // The attacker burns for the damage it dealt, rounded up: 3.2 damage gives 4 stacks.
        if (hit.CheckSkill(CC.SkillKey.eFireGolem))
        {
            if (fDmg > 0f)
                atk.AddBuff(CC.BuffKey.eBurn, Mathf.CeilToInt(fDmg));
        }

        // Scales with the defender's current HP rather than with damage: 200 HP × 0.05 gives 10
        // poison stacks.
        if (atk.CheckSkill(CC.SkillKey.eTamer))
            hit.AddBuff(CC.BuffKey.ePoison, Mathf.CeilToInt(hit.fCurrentHP * atk.GetSkillValue01(CC.SkillKey.eTamer)));

        if (atk.CheckSkill(CC.SkillKey.eFallenTamer))
            hit.AddBuff(CC.BuffKey.ePoison, Mathf.CeilToInt(fDmg * atk.GetSkillValue01(CC.SkillKey.eFallenTamer)));

        if (atk.CheckSkill(CC.SkillKey.eBlackknight))
            hit.AddBuff(CC.BuffKey.eCurse, Mathf.CeilToInt(atk.GetSkillValue01(CC.SkillKey.eBlackknight)));

        if (atk.CheckSkill(CC.SkillKey.eEqConfuseStaff))
        {
            // Equipment skills read their value from BData.GetSkill instead of the unit. The 0–1
            // roll makes fValue01 a probability.
            if (UnityEngine.Random.Range(0f, 1f) < BData.GetSkill(CC.SkillKey.eEqConfuseStaff).fValue01)
                hit.AddBuff(CC.SkillKey.eEqConfuseStaff, atk);
        }

        if (atk.CheckSkill(CC.SkillKey.eEqDarkGlove))
        {
            if (fDmg > 0f)
                hit.AddBuff(CC.BuffKey.eCorpsebomb, Mathf.CeilToInt(fDmg * BData.GetSkill(CC.SkillKey.eEqDarkGlove).fValue01));
        }

        if (atk.CheckSkill(CC.SkillKey.eEqDarkSeeker))
        {
            if (hit.CheckBuff(CC.BuffKey.eFear))
                atk.AddBuff(CC.SkillKey.eEqDarkSeeker, atk);
        }

        if (atk.CheckSkill(CC.SkillKey.eEqBlackAxe))
        {
            if (fDmg > 0f)
                hit.AddBuff(CC.BuffKey.eBurn, Mathf.CeilToInt(fDmg * BData.GetSkill(CC.SkillKey.eEqBlackAxe).fValue01));
        }

        if (atk.CheckSkill(CC.SkillKey.eEqCharmHammer))
        {
            if (UnityEngine.Random.Range(0f, 1f) < BData.GetSkill(CC.SkillKey.eEqCharmHammer).fValue01)
                hit.AddBuff(CC.SkillKey.eEqCharmHammer, atk);
        }

        if (atk.CheckSkill(CC.SkillKey.eElectricWeapon))
        {
            if (fDmg > 0f)
                hit.AddBuff(CC.BuffKey.eShock, Mathf.CeilToInt(fDmg * BData.GetSkill(CC.SkillKey.eElectricWeapon).fValue01));
        }

        if (atk.CheckSkill(CC.SkillKey.ePoisonedWeapon))
        {
            if (fDmg > 0f)
                hit.AddBuff(CC.BuffKey.ePoison, Mathf.CeilToInt(fDmg * BData.GetSkill(CC.SkillKey.ePoisonedWeapon).fValue01));
        }

        // Strips immune stacks equal to the integer second value of the skill.
        if (atk.CheckSkill(CC.SkillKey.eEqRuneAxe))
            hit.ReduceBuff(CC.BuffKey.eImmune, atk.GetSkillValue02ToInt(CC.SkillKey.eEqRuneAxe));

        // Each hit removes one blind stack from the target.
        if (atk.CheckSkill(CC.SkillKey.eEqBowofLight))
        {
            hit.ReduceBuff(CC.BuffKey.eBlind, 1);

        }

        // Burn and shock get the same count: 10 damage × 0.25 = 2.5, which rounds up to 3 of each.
        if (atk.CheckSkill(CC.SkillKey.eEqSunScepter))
        {
            if (fDmg > 0f)
            {
                hit.AddBuff(CC.BuffKey.eBurn, Mathf.CeilToInt(fDmg * atk.GetSkillValue01(CC.SkillKey.eEqSunScepter)));
                hit.AddBuff(CC.BuffKey.eShock, Mathf.CeilToInt(fDmg * atk.GetSkillValue01(CC.SkillKey.eEqSunScepter)));
            }
        }

        // Applies only to attackers with isMW set, and only when the eIreaAttackAddShock rebirth
        // check passes.
        if (atk.isMW)
        {
            if (GC.CheckMWRebirth(CC.MWRebirthKey.eIreaAttackAddShock))
            {
                hit.AddBuff(CC.BuffKey.eShock, Mathf.CeilToInt(fDmg * GC.GetMWRebirthValue(CC.MWRebirthKey.eIreaAttackAddShock)));
            }
        }

        // Works for attackers on either side, as long as the target is already stunned.
        if (GC.CheckRelic(CC.RelicKey.eStunAddUnforgiving))
        {
            if (hit.CheckBuff(CC.BuffKey.eStun))
                atk.AddBuff(CC.BuffKey.eUnforgiving, GC.GetRelicValue01ToInt(CC.RelicKey.eStunAddUnforgiving));
        }

        // Only hero defenders can be stunned this way, and only while shocked; fShockStunChance is
        // a 0–1 probability.
        if (GC.fShockStunChance > 0f && hit.isHero)
        {
            if (hit.CheckBuff(CC.BuffKey.eShock) && UnityEngine.Random.Range(0f, 1f) < GC.fShockStunChance)
                hit.AddBuff(CC.BuffKey.eStun, 1);
        }

        // The recharge goes to the blinded defender itself, not to the attacker.
        if (GC.CheckRelic(CC.RelicKey.eBlindAddRecharge))
        {
            if (hit.CheckBuff(CC.BuffKey.eBlind))
                hit.AddBuff(CC.BuffKey.eRecharge, GC.GetRelicValue01ToInt(CC.RelicKey.eBlindAddRecharge));
        }

        if (eSkill.Equals(CC.SkillKey.eFallenArcher))
        {
            if (fDmg > 0f)
            {
                hit.AddBuff(CC.BuffKey.ePoison, (int)(fDmg * atk.GetSkillValue01(CC.SkillKey.eFallenArcher)));
                hit.AddBuff(CC.BuffKey.eCorpsebomb, (int)fDmg * atk.GetSkillValue01(CC.SkillKey.eFallenArcher));
            }
        }

        // Each hit turns one daze stack into corrupt stacks equal to the skill's second value.
        if (atk.CheckSkill(CC.SkillKey.eFallenGuard))
        {
            if (hit.CheckBuff(CC.BuffKey.eDaze))
            {
                hit.ReduceBuff(CC.BuffKey.eDaze, 1);
                hit.AddBuff(CC.BuffKey.eCorrupt, (long)atk.GetSkillValue02(CC.SkillKey.eFallenGuard));
            }
        }

        // Both stacks scale with the attacker's level times value01; the block below mirrors this
        // as retaliation when the defender owns the skill.
        if (atk.CheckSkill(CC.SkillKey.eFallenEliteSwordman))
        {
            hit.AddBuff(CC.BuffKey.eBurn, (int)(atk.nLevel * atk.GetSkillValue01(CC.SkillKey.eFallenEliteSwordman)));
            hit.AddBuff(CC.BuffKey.eCorpsebomb, (int)(atk.nLevel * atk.GetSkillValue01(CC.SkillKey.eFallenEliteSwordman)));
        }

        if (hit.CheckSkill(CC.SkillKey.eFallenEliteSwordman))
        {
            atk.AddBuff(CC.BuffKey.eBurn, (int)(hit.nLevel * hit.GetSkillValue01(CC.SkillKey.eFallenEliteSwordman)));
            atk.AddBuff(CC.BuffKey.eCorpsebomb, (int)(hit.nLevel * hit.GetSkillValue01(CC.SkillKey.eFallenEliteSwordman)));
        }

        if (atk.CheckSkill(CC.SkillKey.eFallenEliteGuard))
        {
            hit.AddBuff(CC.BuffKey.eBurn, (int)(atk.nLevel));
            atk.AddBuff(CC.BuffKey.eRage, (int)(atk.nLevel));
        }

        // Tracing the code: reduce starts at the truncated value01, is capped by the block stacks,
        // and the capped value carries into the focus step. With a value of 3 and 1 block stack, 1
        // block is removed and at most 1 focus is removed after it.
        if (atk.CheckSkill(CC.SkillKey.eFallenEliteThief))
        {
            int reduce = (int)atk.GetSkillValue01(CC.SkillKey.eFallenEliteThief);
            if (hit.CheckBuff(CC.BuffKey.eBlock))
            {
                reduce = Mathf.Min((int)hit.GetBuffStack(CC.BuffKey.eBlock), reduce);
                hit.ReduceBuff(CC.BuffKey.eBlock, reduce);
                hit.AddBuff(CC.BuffKey.eCorrupt, reduce);
            }
            if (hit.CheckBuff(CC.BuffKey.eFocus))
            {
                reduce = Mathf.Min((int)hit.GetBuffStack(CC.BuffKey.eFocus), reduce);
                hit.ReduceBuff(CC.BuffKey.eFocus, reduce);
                hit.AddBuff(CC.BuffKey.eCorrupt, reduce);
            }
        }

        if (atk.CheckSkill(CC.SkillKey.eFallenEliteVillager))
            hit.AddBuff(CC.SkillKey.eFallenEliteVillager, atk);

        // All vulnerable stacks become corrupt stacks, vulnerable is cleared, and the skill buff
        // is added.
        if (atk.CheckSkill(CC.SkillKey.eFallenElitePaladin))
        {
            if (hit.CheckBuff(CC.BuffKey.eVulnerable))
            {
                hit.AddBuff(CC.BuffKey.eCorrupt, hit.GetBuffStack(CC.BuffKey.eVulnerable));
                hit.RemoveBuffByType(CC.BuffKey.eVulnerable);
                hit.AddBuff(CC.SkillKey.eFallenElitePaladin, atk);
            }
        }

        // The target's whole curse stack moves to the attacker as hate.
        if (atk.CheckSkill(CC.SkillKey.eFallenBlackknight))
        {
            if (hit.CheckBuff(CC.BuffKey.eCurse))
            {
                atk.AddBuff(CC.BuffKey.eHate, hit.GetBuffStack(CC.BuffKey.eCurse));
                hit.RemoveBuffByType(CC.BuffKey.eCurse);
            }
        }

        // Poison equals the attacker's own regen stack count.
        if (atk.CheckSkill(CC.SkillKey.eFallenBiologist))
        {
            if (atk.CheckBuff(CC.BuffKey.eRegen))
                hit.AddBuff(CC.BuffKey.ePoison, atk.GetBuffStack(CC.BuffKey.eRegen));
        }

        if (atk.CheckSkill(CC.SkillKey.eFallenEskimo))
        {
            if (hit.CheckBuff(CC.BuffKey.eSlow))
                atk.AddBuff(CC.SkillKey.eFallenEskimo, atk);
        }


        // Non-hero defenders gain truncated rage from damage taken: 40 × 0.1 = 4.
        if (!hit.isHero && hit.fHitDmgToRage > 0f && fDmg > 0f)
            hit.AddBuff(CC.BuffKey.eRage, (int)(fDmg * hit.fHitDmgToRage), true);

        // Armor scales with fixed attack, not with damage, although it still needs fDmg > 0: 25 ×
        // 0.2 = 5 stacks.
        if (!atk.isHero && atk.fAtkDmgToArmor > 0f && fDmg > 0f)
            atk.AddBuff(CC.BuffKey.eArmor, (int)(atk.fFixAtk * atk.fAtkDmgToArmor), true);


        if (hit.CheckSkill(CC.SkillKey.eFallenDancer))
            hit.AddAttackTimer();

        if (hit.CheckSkill(CC.SkillKey.eFallenSeraphim))
            hit.AddBuff(CC.BuffKey.eRage, fDmg * hit.GetSkillValue01(CC.SkillKey.eFallenSeraphim));
        #endregion

        // Set before OnDealDamage runs, so anything that reads lastDealTarget during that call
        // sees this hit's target.
        atk.lastDealTarget = hit;
        atk.OnDealDamage();

        // A unit that hits itself loses eBetray.
        if (atk == hit)
            atk.RemoveBuffByType(CC.BuffKey.eBetray);

        // Triggers the poison and corpsebomb effects on the target right away through
        // OnBuffActive.
        if (atk.CheckSkill(CC.SkillKey.eEqDeathGrip))
        {
            OnBuffActive(hit, CC.BuffKey.ePoison);
            OnBuffActive(hit, CC.BuffKey.eCorpsebomb);
        }

        #region 荊棘(thorns)
        // Thorns fire only across sides. Damage equals the full thorns stack, and each triggering
        // hit uses up one stack. With eSteelThorn, 5 stacks on a non-hero defender deal 10.
        if (hit.CheckBuff(CC.BuffKey.eThorns) && (atk.isHero != hit.isHero))
        {
            float dmg = hit.GetBuffStack(CC.BuffKey.eThorns);
            if (GC.CheckRelic(CC.RelicKey.eSteelThorn) && !hit.isHero)
                dmg *= 2;

            List<Unit> listUnit = new List<Unit>();
            // With this relic, a non-hero defender's thorns hit every enemy in its area instead of
            // only the attacker.
            if (GC.CheckRelic(CC.RelicKey.eUnknowRelic21) && hit.nowArea != null && !hit.isHero)
            {
                listUnit = GetTarget(hit.nowArea.uAreaUID, hit.isHero, CC.TargetFindType.eAllEnemies, 1, hit);
            }
            else
            {
                listUnit.Add(atk);
            }

            for (int i = 0; i < listUnit.Count; i++)
            {
                if (listUnit[i] == null)
                    continue;
                if (listUnit[i].isDead)
                    continue;

                listUnit[i].SetDamage(dmg);
            }

            hit.ReduceBuff(CC.BuffKey.eThorns, 1);
        }

        #endregion

        #region 技能反傷()
        // Area retaliation needs positive damage and an area for the defender, because hit.nowArea
        // is dereferenced inside.
        if (fDmg > 0f && hit.nowArea != null)
        {
            if (hit.CheckSkill(CC.SkillKey.eElectricArmor))
            {
                List<Unit> listUnit = GetTarget(hit.nowArea.uAreaUID, hit.isHero, CC.TargetFindType.eAllEnemies, 1, hit);
                // Every enemy in the area gets the same shock count: 7 damage × 0.5 rounds up to
                // 4.
                int reduce = Mathf.CeilToInt(fDmg * BData.GetSkill(CC.SkillKey.eElectricArmor).fValue01);
                for (int i = 0; i < listUnit.Count; i++) 
                {
                    listUnit[i].AddBuff(CC.BuffKey.eShock, reduce);
                }
            }
            
            if (atk.CheckSkill(CC.SkillKey.eEqVolcano))
            {
                if (hit.CheckBuff(CC.BuffKey.eBurn))
                {
                    // The attacker's skill damages the defender's side of its area by the target's
                    // burn stacks times value01.
                    DealDamageToArea(hit.isHero, hit.nowArea.uAreaUID, hit.GetBuffStack(CC.BuffKey.eBurn) * atk.GetSkillValue01(CC.SkillKey.eEqVolcano));
                }
            }
        }
        #endregion

        // Room effects apply only to non-hero attackers standing in an area that has a room.
        if (atk.nowArea != null && atk.nowArea.scRoom != null && atk.isHero == false)
        {
            switch (atk.nowArea.scRoom.eRoom)
            {
                case CC.RoomKey.eGunpowder:
                    if (GC.option.bShowEffect)
                            ParticleMgr.Play("Explosion", hit.transform.position);
                    // Because atk.isHero is false here, !atk.isHero passes true, so the damage
                    // goes to the side opposite the attacker.
                    if (hit.CheckBuff(CC.BuffKey.eBurn))
                        atk.nowArea.scRoom.GiveDamageToSide(!atk.isHero, hit.GetBuffStack(CC.BuffKey.eBurn) * atk.nowArea.scRoom.fValue1);
                    break;

            }
        }

        #region 技能傷害結算
        // Goes through the defender's skills and acts only on eDamaged ones. A skill with a charge
        // cost only accumulates charge; any other fires at once on the targets chosen by its
        // target type.
        for (int i = 0; i < hit.listSkill.Count; i++)
        {
            if (hit == null)
                break;
            CC.SkillData skill = BData.GetSkill(hit.listSkill[i]);
            if (skill.eType != CC.SkillType.eDamaged)
                continue;
            if (skill.nCharge > 0)
            {
                hit.AddSkillCharge(skill.eID);
            }
            else
            {
                List<Unit> listUnit = new List<Unit>();
                // Any other target type leaves the list empty, so such a skill has no effect here.
                switch (skill.eTarget)
                {
                    case CC.TargetFindType.eSelf:
                        listUnit.Add(hit);
                        break;
                    case CC.TargetFindType.eAttacker:
                        listUnit.Add(atk);
                        break;
                    case CC.TargetFindType.eAllAllies:
                    case CC.TargetFindType.eAllEnemies:
                        if (hit.nowArea != null)
                            listUnit = GetTarget(hit.nowArea.uAreaUID, hit.isHero, skill.eTarget, 1, hit);
                        break;
                }

                for (int ii = 0; ii < listUnit.Count; ii++)
                {
                    if (listUnit[ii] == null)
                        continue;
                    // Amounts add fAtkFac × the defender's fixed attack. A heal is sent as
                    // negative damage: fHeal 10, fAtkFac 0.5 and fFixAtk 20 call SetDamage(-20). A
                    // skill with both values positive does both.
                    if (skill.fDamage > 0f)
                        listUnit[ii].SetDamage(skill.fDamage + skill.fAtkFac * hit.fFixAtk);
                    if (skill.fHeal > 0f)
                        listUnit[ii].SetDamage(-(skill.fHeal + skill.fAtkFac * hit.fFixAtk));
                    // Every chosen target also gets the skill's buff, with the defender as its
                    // source.
                    listUnit[ii].AddBuff(skill.eID, hit);
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Dereferences unit.nowArea, so the caster must stand in an area. Each target gets the skill
    /// buff, then an extra effect tied to the skill: regen or vamp at the caster's level, or
    /// trapevade removed.
    /// </summary>
    void OnSkillBuff(Unit unit, CC.SkillKey eSkill)
    {
        CC.SkillData skill = BData.GetSkill(eSkill);
        List<Unit> listUnit = new List<Unit>();
        listUnit.AddRange(GetTarget(unit.nowArea.uAreaUID, unit.isHero, skill.eTarget, 1, unit));
        for (int i = 0; i < listUnit.Count; i++)
        {
            Unit target = listUnit[i];
            target.AddBuff(skill.eID , unit);
            if (eSkill.Equals(CC.SkillKey.eFairy) || eSkill.Equals(CC.SkillKey.eDruid) || eSkill.Equals(CC.SkillKey.eFallenBiologist))
                target.AddBuff(CC.BuffKey.eRegen, unit.nLevel);
            else if (eSkill.Equals(CC.SkillKey.eFallenElitePriest))
                target.AddBuff(CC.BuffKey.eVamp, unit.nLevel);
            else if (eSkill.Equals(CC.SkillKey.eFallenEliteAdventurer))
                target.RemoveBuffByType(CC.BuffKey.eTrapevade);
            if (!string.IsNullOrEmpty(skill.strEffect) && GC.option.bShowEffect)
                ParticleMgr.Play(skill.strEffect, target.transform.position);
        }
    }

    /// <summary>
    /// The heal is computed once and shared by every target: fHeal plus fFixAtk × fAtkFac. Each
    /// target is healed through OnUnitHeal, then gets the skill buff. unit.nowArea must be set.
    /// </summary>
    public void OnSkillHeal(Unit unit, CC.SkillKey eSkill)
    {
        CC.SkillData skill = BData.GetSkill(eSkill);
        List<Unit> listUnit = new List<Unit>();
        listUnit.AddRange(GetTarget(unit.nowArea.uAreaUID, unit.isHero, skill.eTarget, 1, unit));
        Unit target;
        float fHeal = skill.fHeal;
        fHeal += (unit.fFixAtk * skill.fAtkFac);
        for (int i = 0; i < listUnit.Count; i++)
        {
            target = listUnit[i];
            OnUnitHeal(target, fHeal, unit, eSkill);
            target.AddBuff(eSkill, unit);
            if (!string.IsNullOrEmpty(skill.strEffect) && GC.option.bShowEffect)
                ParticleMgr.Play(skill.strEffect, target.transform.position);
        }
    }

    /// <summary>
    /// Rewards depend on the killer's side: a non-hero killer can gain undead and book effects, and
    /// a hero killer plays a sound and can gain eGuiltyFeeling. Later checks come from the killer's
    /// skills, or from eSkill, the skill that made the kill.
    /// </summary>
    public void OnKillUnit(Unit killer, Unit victim, CC.SkillKey eSkill = CC.SkillKey.eNone)
    {
        if (!killer.isHero)
        {
            if (GC.CheckRelic(CC.RelicKey.eAddUndeadOnKill))
            {
                killer.AddBuff(CC.BuffKey.eUndead, GC.GetRelicValue01ToInt(CC.RelicKey.eAddUndeadOnKill));
            }

            if (victim.isHero && GC.isBookRead(CC.BookKey.eMurderWeapon))
            {
                killer.AddBuff(CC.BookKey.eMurderWeapon);
            }
        }
        else
        {
            UIMgr.PlaySoundOneShot("MonsterShot");
            if (!victim.isHero && GC.isBookRead(CC.BookKey.eGuiltyFeeling))
            {
                killer.AddBuff(CC.BookKey.eGuiltyFeeling);
            }
        }

        if (killer.CheckSkill(CC.SkillKey.eLegendWeapon))
            killer.AddBuff(CC.SkillKey.eLegendWeapon, killer);
        if (killer.CheckSkill(CC.SkillKey.eGoblin))
        {
            // Chance value01 out of 1 to add one gold to nBattleGold.
            if (UnityEngine.Random.Range(0f , 1f) < killer.GetSkillValue01(CC.SkillKey.eGoblin))
                nBattleGold += 1;
        }

        // Buffs every unit in the killer's side list, with the killer as the source; a unit that
        // holds both skills gives both buffs.
        if (killer.CheckSkill(CC.SkillKey.eEqSunSeeker) || killer.CheckSkill(CC.SkillKey.eEqBoneHammer))
        {
            List<Unit> listUnit;
            if (killer.isHero)
                listUnit = listAllHero;
            else
                listUnit = listAllMonster;
            for (int i = 0; i < listUnit.Count; i++)
            {
                if (killer.CheckSkill(CC.SkillKey.eEqSunSeeker))
                    listUnit[i].AddBuff(CC.SkillKey.eEqSunSeeker, killer);

                if (killer.CheckSkill(CC.SkillKey.eEqBoneHammer))
                    listUnit[i].AddBuff(CC.SkillKey.eEqBoneHammer, killer);
            }
        }

        if (killer.CheckSkill(CC.SkillKey.eFallenLancer))
            killer.AddBuff(CC.BuffKey.eHate, killer.GetSkillValue01(CC.SkillKey.eFallenLancer));

        // Checked against the killing skill. It buffs every monster whatever side the killer is
        // on.
        if (eSkill.Equals(CC.SkillKey.eDeathknight))
        {
            List<Unit> listUnit = listAllMonster;
            for (int i = 0; i < listUnit.Count; i++)
            {
                listUnit[i].AddBuff(CC.SkillKey.eDeathknight, killer);
                if (GC.option.bShowEffect)
                    ParticleMgr.Play("DeathCorps", listUnit[i].transform.position);
            }
        }

        if (eSkill.Equals(CC.SkillKey.eReaper))
        {
            // Heals all allies in the killer's area by the skill's value01 through the list
            // overload of OnUnitHeal; killer.nowArea must be set.
            OnUnitHeal(GetTarget(killer.nowArea.uAreaUID, killer.isHero, CC.TargetFindType.eAllAllies , 1, killer), BData.GetSkill(eSkill).fValue01, killer, eSkill);
        }
    }

    /// <summary>
    /// The hero leaves listAllUnit before CheckBattleOver runs. Unity's Destroy takes effect at the
    /// end of the frame, so it is the removal that stops the check from counting this hero.
    /// </summary>
    public void OnHeroDestroy(Unit unit)
    {
        CC.KillData kill = new CC.KillData();
        kill.sID = unit.sUnitID;
        kill.nLv = unit.nLevel;
        listKill.Add(kill);
        OnRemoveHero(unit);
        Destroy(unit.gameObject);
        CheckBattleOver();
    }

    /// <summary>
    /// Removes the unit from listAllUnit and from the first room whose listHero holds it, then
    /// stops searching.
    /// </summary>
    void OnRemoveHero(Unit unit)
    {
        if (listAllUnit.Contains(unit))
            listAllUnit.Remove(unit);

        List<Area> listArea = new List<Area>(dictArea.Values);
        for (int i = 0; i < listArea.Count; i++)
        {
            if (listArea[i].scRoom == null)
                continue;
            if (!listArea[i].scRoom.listHero.Contains(unit))
                continue;
            listArea[i].scRoom.listHero.Remove(unit);
            break;
        }
    }

    /// <summary>
    /// Returns null when the side has no living units, and otherwise up to nNum distinct units.
    /// Each pick is removed from the pool so none repeats; an nNum of 0 or less gives an empty
    /// list.
    /// </summary>
    public List<Unit> GetRandomUnit(bool isHero, int nNum)
    {
        List<Unit> list = new List<Unit>();
        for (int i = 0; i < listAllUnit.Count; i++)
        {
            if (listAllUnit[i].isDead)
                continue;
            if (listAllUnit[i].isHero != isHero)
                continue;
            list.Add(listAllUnit[i]);
        }
        if (list.Count == 0)
            return null;

        List<Unit> list2 = new List<Unit>();
        for (int i = 0; i < nNum; i++)
        {
            if (list.Count < 1)
                break;
            var index = GC.GetRandom(0, list.Count);
            Unit unit = list[index];
            list2.Add(unit);
            list.Remove(unit);
        }
        return list2;
    }

    /// <summary>
    /// Collects living units of one side that stand in area uID or in an area next to it. An id
    /// missing from dictAdjacentArea returns an empty list, even for units inside that area.
    /// </summary>
    public List<Unit> GetAdjacentUnit(Int64 uID, bool isHero = true)
    {
        List<Unit> list = new List<Unit>();
        if (!GC.dictAdjacentArea.ContainsKey(uID))
            return list;
        for (int i = 0; i < listAllUnit.Count; i++)
        {
            if (listAllUnit[i].isDead)
                continue;
            if (listAllUnit[i].isHero != isHero)
                continue;
            if (listAllUnit[i].nowArea == null)
                continue;
            // The area itself passes through the inner equality check, since it need not be listed
            // among its own neighbours.
            if (!GC.dictAdjacentArea[uID].Contains(listAllUnit[i].nowArea.uAreaUID))
            {
                if (uID != listAllUnit[i].nowArea.uAreaUID)
                    continue;
            }
            list.Add(listAllUnit[i]);
        }
        return list;
    }

    public List<Unit> GetUnitInArea(Int64 uID, bool isHero = true)
    {
        List<Unit> list = new List<Unit>();
        for (int i = 0; i < listAllUnit.Count; i++)
        {
            if (listAllUnit[i].isDead)
                continue;
            if (listAllUnit[i].isHero != isHero)
                continue;
            if (listAllUnit[i].nowArea == null)
                continue;
            if (listAllUnit[i].nowArea.uAreaUID != uID)
                continue;
            list.Add(listAllUnit[i]);
        }
        return list;
    }

    /// <summary>
    /// bClearHero latches: once true, later calls return at once. Nothing happens while MWUnit's HP
    /// is 0 or below. Victory needs every queued hero created (nCreateHeroListIdx reaching
    /// listTempCreateHero.Count) and no hero left in listAllUnit, dead or alive, since this loop
    /// does not check isDead.
    /// </summary>
    public void CheckBattleOver()
    {
        if (bClearHero == true)
            return;

        if(MWUnit.fCurrentHP<= 0)
            return;

        if (nCreateHeroListIdx >= listTempCreateHero.Count)
            bClearHero = true;
        else
            bClearHero = false;
        for (int i = 0; i < listAllUnit.Count; i++)
        {
            if (!listAllUnit[i].isHero)
                continue;
            bClearHero = false;
            break;
        }

        // bEnterNight keeps the victory sequence from starting again once night has begun. The
        // handle is kept in crSetNight.
        if (bClearHero && !bEnterNight)
        {
            if(crSpindrift != null)
                StopCoroutine(crSpindrift);
            GoVictory.SetActive(false);
            OnReadyPower(CC.PowerKey.eNone);
            if(crRechargeMana !=null)
                StopCoroutine(crRechargeMana);
            StartCoroutine(ShowBattlePanel(false));
            fBattleSpeed = 1.0f;
            goGameSpeed.SetActive(false);
            StopMusic();
            PlaySoundOneShot("victory2");
            crSetNight = StartCoroutine(WaitAndSetNight(0.3f));
        }
    }

    /// <summary>
    /// WaitForSeconds uses scaled time, so the delay follows Time.timeScale before SetNight runs.
    /// </summary>
    IEnumerator WaitAndSetNight(float fWait)
    {
        yield return new WaitForSeconds(fWait);
        SetNight();
    }
}
