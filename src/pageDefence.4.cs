/*
 * Runs the battle side of the defence page: SetNight closes a battle by healing, tallying
 * experience and kill scores, ticking area disuse counters and building GC.listBattleReward before
 * InitBattleResult is called. GetNextArea and GetAreaByCenter look up areas by a shared entrance
 * point or by centre. During a fight, OnUnitAction sends a unit's turn to attack, heal or buff
 * handling, and OnSkillAttack picks targets, resolves misses and mirrors, applies damage and then
 * calls OnUnitDamaged and OnKillUnit. OnBuffActive runs one tick of a stacked buff and normally
 * removes one stack. Heals go through OnUnitHeal, which scales by caster and receiver and applies
 * the result as negative damage.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


using CodeStage.AntiCheat.ObscuredTypes;

using CC;

public partial class pageDefence : UIMgr
{
    public void SetNight()
    {
        // Seeds the battle-reward random stream before the relic rolls further down call
        // GC.GetRandom.
        GC.SetRandomSeed(RandomKey.eBattleReward);

        // Stops a pending crSetNight coroutine so it cannot run alongside this transition.
        if( crSetNight != null ) StopCoroutine( crSetNight );

        AttachTxt.gameObject.SetActive(false);
        GoVictory.SetActive(false);

        for( int i = 0; i < listBuffText.Count; i ++ )
        {
            listBuffText[i].gameObject.SetActive(false);
        }

        bEnterNight = true;

        if( GC.CheckRelic( RelicKey.eFancyBed ) )
        {
            GC.HealMawangByRate( GC.GetRelicValue01( RelicKey.eFancyBed ) );
        }

        if( GC.CheckRelic( RelicKey.eHealBattleEndByMana ) )
        {
            // The heal rate scales with whole mana pieces: fMana 3.7 floors to 3, and a relic
            // value of 0.05 gives a rate of 0.15. This must run before mana is cleared on the next
            // line.
            GC.HealMawangByRate( Mathf.FloorToInt( GC.fMana ) * GC.GetRelicValue01( RelicKey.eHealBattleEndByMana ) );
        }

        // Mana is cleared unless eKeepMana is held, and only after the heal above has read it.
        if( !GC.CheckRelic( RelicKey.eKeepMana ) ) GC.fMana = 0f;     //마나조각.

        // Dead monsters are put back into listAllUnit marked eDead, skipping any already present
        // so none is added twice.
        for( int i = 0; i < listDeadMonster.Count; i ++ )
        {
            if( !listAllUnit.Contains( listDeadMonster[i] ) )
            {
                listDeadMonster[i].eState = Unit.State.eDead;
                listAllUnit.Add( listDeadMonster[i] );
            }
        }

        // eMonNoDieAlive gains 1 for each battle with no dead monster, and any death sets it back
        // to 0.
        if( listDeadMonster.Count == 0 ) GC.AddLog( LogKey.eMonNoDieAlive, 1 );
        else                            GC.SetLog( LogKey.eMonNoDieAlive, 0 );


        bool bSpecialHero = false;
        nBattleExp = 0;
        // Each kill gives 1 exp, or 2 if its unit data type is eHeroSpecial, so three kills with
        // one special hero give 4.
        for( int i =0; i < listKill.Count; i ++ )
        {
            bSpecialHero = BData.GetUnit( listKill[i].sID ).eUnitType == UnitType.eHeroSpecial;
            nBattleExp += bSpecialHero ? 2 : 1;
        }

		// 경험치 보유 버프 보정.
		nBattleExp          = Mathf.RoundToInt( nBattleExp * ( 1f - GC.GetDifficultValue( 13 ) ) * fHeroBonus );
        // nBattleExp has just been scaled by difficulty entry 13 and fHeroBonus and rounded. Unit
        // exp is that value times (5 + fBattleUnitExpBonus), truncated: 4 exp with a bonus of 0.5
        // gives 22.
        nBattleUnitExp      = (int)( nBattleExp * ( 5f + GC.fBattleUnitExpBonus) );

        // Each kill score is scaled by fHeroBonus and rounded up, so 2.1 with a bonus of 1 adds 3.
        // A score of 0 adds nothing.
        if( fHeroKillScore > 0f )
            GC.AddLong( ValueKey.eNormalHeroKill, Mathf.CeilToInt( fHeroKillScore * fHeroBonus ) );

        if( fEliteKillScore > 0f )
            GC.AddLong( ValueKey.eEliteHeroKill,  Mathf.CeilToInt( fEliteKillScore * fHeroBonus ) );

        if( fBossKillScore > 0f )
            GC.AddLong( ValueKey.eBossBattle,     Mathf.CeilToInt( fBossKillScore * fHeroBonus ) );
        
        // This check runs after the dead monsters were re-added, so they count. Exactly one unit
        // in listAllUnit adds 1 to eMonNoBatchDays, and any other count resets it.
        if( listAllUnit.Count == 1 ) GC.AddLog( LogKey.eMonNoBatchDays, 1 );
        else                         GC.SetLog( LogKey.eMonNoBatchDays, 0 );

        // Cleared only after the re-add and the count checks above have used it.
        listDeadMonster.Clear();
        RefreshBatchMonster();


        // The keys are copied into a list before the loop. Each area's disuse counter drops by 1
        // per night, with no lower bound applied here.
        List< long > listAreaUID = new List< long >( dictArea.Keys );
        for( int i = 0; i < listAreaUID.Count; i ++)
        {
            GC.SetAreaDisuseTimes( listAreaUID[i], GC.GetPlayerAreaData( listAreaUID[i] ).nDisuseTimes - 1 );
        }

        // The reward list is rebuilt each night in a fixed order: gold, soul, the battle reward,
        // then any relic entries.
        GC.listBattleReward.Clear();

        if( nBattleGold > 0 ) 
		{
			// Gold is scaled by 1 plus the eDistriRevolution value once that book is read, then
			// truncated: 100 gold with 0.2 becomes 120.
			nBattleGold = (int) ( nBattleGold *  ( 1f + ( GC.isBookRead( BookKey.eDistriRevolution ) ? GC.GetBookReadValue(BookKey.eDistriRevolution ) : 0f ) ) );
            GC.listBattleReward.Add( ItemType.eGold );
        }

        if( uBattleSoul > 0 )			        GC.listBattleReward.Add( ItemType.eSoul );
        // The battle reward entry is added on every night, whether or not gold or soul were
        // earned.
        GC.listBattleReward.Add( ItemType.eBattleReward );

        if(eBattleKind.Equals(TaskKey.eSpecialBattle))
        {
            // A special battle gives a relic unless difficulty 19 is active and the roll falls at
            // or below its value. eBlackBox can then add a second relic on a roll below its relic
            // value.
            if( !GC.CheckDifficult( 19 ) || GC.GetRandom(0f, 1f) > GC.GetDifficultValue(19) )
            {
                GC.listBattleReward.Add( ItemType.eRelicOne );
                if(GC.CheckRelic( RelicKey.eBlackBox ) && GC.GetRandom(0f, 1f) < GC.GetRelicValue01( RelicKey.eBlackBox ))
                    GC.listBattleReward.Add(ItemType.eRelicOne);
            }
        }
        else if(eBattleKind.Equals(TaskKey.eBossBattle))
            GC.listBattleReward.Add(ItemType.eRareRelics);

		// The highest single hit is stored, rounded, only when it beats the value already logged.
		if( GC.GetLog(LogKey.eOneAtkDamage) < GC.fHighestDmg )
			GC.SetLog( LogKey.eOneAtkDamage, Mathf.RoundToInt( GC.fHighestDmg ) );

		GC.CompleteQuest(QuestType.eMaxDebuffCount);
		GC.CompleteQuest(QuestType.eHighestDamage);
		// eOneMonsterAccRage is attempted only while its completion step is still 0.
		if(GC.GetPlayerQuestCompleteStep(QuestType.eOneMonsterAccRage) == 0 )
			GC.CompleteQuest(QuestType.eOneMonsterAccRage);

        // Called once the reward list and the exp fields above are filled in.
        InitBattleResult();

		btnTopBarActionCard.interactable = true;
		btnTopBarDungeon.interactable = true;

        // When bMWRoomEnter is false, eNoMWRoomEnter grows only while ePerfectGame is still
        // possible, and then completion is attempted.
        if( !bMWRoomEnter )
        {
            if( GC.PossibleQuest( QuestType.ePerfectGame ) )
                GC.AddLog( LogKey.eNoMWRoomEnter, 1 );

            GC.CompleteQuest( QuestType.ePerfectGame );
        }
    }



    /// <summary>
    /// Returns the first area listed at entrance point vNowPosi that is not uAreaIdx. It returns
    /// null if the point is unknown or lists only uAreaIdx.
    /// </summary>
    public Area GetNextArea( long uAreaIdx, Vector2 vNowPosi )
    {
        Area scNext = null;

        if( dictAreaByInout.ContainsKey( vNowPosi ) == true )
        {
            List< long >	list = dictAreaByInout[vNowPosi];
            for( int i = 0; i < list.Count; ++i )
            {
                if( list[i] != uAreaIdx )
                { scNext = dictArea[ list[i] ]; break; }
            }
        }

        return scNext;
    }

    /// <summary>
    /// Vector2 keys match by equality, so only an exact centre finds an area; any other point
    /// returns null.
    /// </summary>
    public Area GetAreaByCenter( Vector2 vCenter )
    {
        return dictAreaByCenter.ContainsKey( vCenter ) ? dictAreaByCenter[ vCenter ] : null;
    }




    /// <summary>
    /// Spawns one hero under HeroGrp at the local origin. nCreateHeroListIdx tracks the spawn
    /// position, so it decides the boss flag and advances after every call.
    /// </summary>
    private void CreateHero( short _sHeroID )
    {
        short sID =  _sHeroID;
        GC.AddItemLog( ItemType.eHero, sID );

        bool bBossAlert = nCreateHeroListIdx == nBossIndex;
        // Under difficulty 15, the second spawn (index 1) is also flagged as a boss, alongside the
        // one at nBossIndex.
        if( GC.CheckDifficult(15) && nCreateHeroListIdx == 1 ) bBossAlert = true;

        {
            GameObject	GoInst = Instantiate( ResourceMgr.GetEtcPrefab("HeroUnit") );
            GoInst.transform.SetParent( HeroGrp );
            GoInst.transform.localPosition     = Vector2.zero;
            GoInst.transform.localScale        = Vector2.one;
            GoInst.transform.GetComponent<Hero>().name = "Hero";           

            if( bBossAlert )
            {
                BossAlertBox.InitAlert( BData.GetStrings( "UI0062" ), string.Empty, false );      
            }

            // The Hero component is set up as a Unit at level 0, with its grade read from the unit
            // data.
            Unit    unit = GoInst.transform.GetComponent<Hero>() as Unit;
            unit.SetUnit(   _sID        : sID,
                            nLevel      : 0,
                            byGrade     : BData.GetUnit(sID).byGrade,
                            _boss       : bBossAlert
                        );

            // Goddess effects and upgrade cards are applied only after SetUnit has filled in the
            // unit.
            AddGoddessToHero( unit );
            SetHeroUpgradeCard( unit );
        }

        ++nCreateHeroListIdx;
    }


    

	public float CalcSkillDamage( Unit pAtk, Unit pHit, float fDmgPlus, SkillKey eSkill )
	{
		return CalcGiveNTakeDamage( pAtk, pHit, eSkill );
	}

	/// <summary>
	/// The attacker's CalcGiveDamage result against pHit is passed through pHit's CalcTakeDamage.
	/// Nothing is applied here; OnSkillAttack passes the value on to SetDamage.
	/// </summary>
	public float CalcGiveNTakeDamage( Unit pAtk, Unit pHit, SkillKey eSkill )
	{
		return pHit.CalcTakeDamage( pAtk.CalcGiveDamage( eSkill, pHit ), eSkill );
	}



    public void OnActiveSkill( Unit unit, SkillKey eSkill )
    {
        // Dead units do nothing. A unit outside a room skips all effects but still spends its
        // charge below.
        if( unit.isDead ) return;

        SkillData scData = BData.GetSkill( eSkill );

        if( unit.nowArea != null && unit.nowArea.scRoom != null )
        {
            if( eSkill.Equals( SkillKey.eFallenThief ) )   // 타락력주움은 회복버프.
            {                
                // eFallenThief heals a share of missing HP: max 100, current 60 and value 0.5 give
                // 20 before heal scaling.
                OnUnitHeal( unit, ( unit.fFixMaxHP - unit.fCurrentHP ) * unit.GetSkillValue01( SkillKey.eFallenThief ), unit, eSkill );
            }

            // Each target takes flat damage plus fAtkFac times the caster's attack, and the
            // skill's buff is applied whether or not damage or healing happened.
            List< Unit >    list = GetTarget( unit.nowArea.uAreaUID, unit.isHero, scData.eTarget, 1, unit, true );
            for( int i =0; i < list.Count; i ++ )
            {
                if( scData.fDamage > 0 ) list[i].SetDamage( scData.fDamage + scData.fAtkFac * unit.fFixAtk, false );
                if( scData.fHeal > 0 ) OnUnitHeal( list[i], scData.fHeal + scData.fAtkFac * unit.fFixAtk, null, SkillKey.eNone );

                list[i].AddBuff( scData.eID, caster : unit );
            }

        }

        // The charge is spent even when the unit was not in a room.
        unit.UseSkillCharge( eSkill );
    }



    public void OnBuffActive( Unit unit, BuffKey eBuff )
    {
        if( unit == null ) return;

        long    nStack = unit.GetBuffStack( eBuff );

        // With no stacks there is no effect and no reduction.
        if( nStack <= 0 ) return;

        // Burn stacks add to poison: 10 poison and 6 burn with a value of 0.5 give 13.
        if( GC.CheckRelic( RelicKey.ePoisonWithBurnDmg ) && eBuff.Equals( BuffKey.ePoison ) )
            nStack += Mathf.RoundToInt( GC.GetRelicValue01( RelicKey.ePoisonWithBurnDmg ) * unit.GetBuffStack( BuffKey.eBurn ) );

        if( GC.CheckRelic( RelicKey.eCorpsebombWithBurn ) && eBuff.Equals( BuffKey.eCorpsebomb ) )
            nStack += Mathf.RoundToInt( GC.GetRelicValue01( RelicKey.eCorpsebombWithBurn ) * unit.GetBuffStack( BuffKey.eBurn ) );

        if( GC.CheckRelic( RelicKey.eDoubleVamp ) && eBuff.Equals( BuffKey.eVamp ) )
            nStack *= 2;

        float   fPrev = 0f;

        switch( eBuff )
        {
		case BuffKey.eRegen :			
			// Regen heals by the stack count, with the unit itself as caster, so its own heal
			// bonuses apply.
			OnUnitHeal( unit, nStack, unit, SkillKey.eNone );

            if( !unit.isHero )
            {
                if( GC.CheckRelic( RelicKey.eRegenToArmor ) )   // 리젠하는 몬스터에게 방어력 버프 추가.
                    unit.AddBuff( BuffKey.eArmor, (long) Mathf.RoundToInt( nStack * GC.GetRelicValue01( RelicKey.eRegenToArmor ) ), false );

                if( GC.CheckRelic( RelicKey.eRegenToRage ) )   // 리젠하는 몬스터에게 공격력 버프 추가.
                    unit.AddBuff( BuffKey.eRage, (long) Mathf.RoundToInt( nStack * GC.GetRelicValue01( RelicKey.eRegenToRage ) ), false );
            }
            break;

		case BuffKey.eVamp :
			// fPrev keeps HP from before the heal, so the armor gain below uses only the HP
			// actually gained, times the rebirth value.
			fPrev = unit.fCurrentHP;
			OnUnitHeal( unit, nStack, unit, SkillKey.eNone );
    
            if( !unit.isHero && GC.CheckMWRebirth( MWRebirthKey.eElizabethVampRage ) ) // 엘리자베스.
            {
                unit.AddBuff( BuffKey.eRage, nStack, false );
            }

            if( GC.CheckMWRebirth( MWRebirthKey.eElizabethVampArmor ) && ( unit.fCurrentHP - fPrev ) > 0f  ) // 엘리자베스.
            {
                unit.AddBuff( BuffKey.eArmor, (long)Mathf.RoundToInt( ( unit.fCurrentHP - fPrev ) * GC.GetMWRebirthValue( MWRebirthKey.eElizabethVampArmor ) ), false );
            }
		    break;

		case BuffKey.ePoison : 
			// Poison damage uses nStack, so it includes the burn bonus added above.
			unit.SetDamage( unit.CalcTakeDamage( nStack, SkillKey.eNone ) * (float)GC.fPoisonDmgInc, false );
		    break ;

		case BuffKey.eCorpsebomb :

            // The stack count is dealt either to the unit's whole area through obj, or through the
            // room's GiveDamageToSide. The eDeadManCity book flag is passed to both.
            if( GC.CheckMWRebirth( MWRebirthKey.eRebeccaCorpsebombExpand ) ) // 시체가 폭발.
				obj.DealDamageToArea( unit.isHero, unit.nowArea.uAreaUID, nStack, GC.isBookRead(BookKey.eDeadManCity) );
            else
				unit.nowArea.scRoom.GiveDamageToSide( unit.isHero, nStack, GC.isBookRead(BookKey.eDeadManCity) );
		    break;
        }

        // With eElizabethPreventVampRdc, the Mawang keeps its vamp stack on a tick that started at
        // full HP. Every other case loses one stack per tick.
        if( eBuff == BuffKey.eVamp && unit.isMW && GC.CheckMWRebirth( MWRebirthKey.eElizabethPreventVampRdc )
                                   && fPrev >= unit.fFixMaxHP ) return ; // 엘리자베스.

        unit.ReduceBuff( eBuff, 1 );
    }



    public void OnUnitAction( Unit unit, SkillKey eSkill )
    {
        if( unit.isDead ) return;

        SkillData scData = BData.GetSkill( eSkill );

        // A stunned unit only shows STUN, but it still gains mana and ends its action below.
        if( unit.CheckBuff( BuffKey.eStun ) )
        {
            ShowUnitStateText( "STUN", unit.transform.position );
        }
        else
        {            
            if( eSkill != SkillKey.eAttack )     ShowUnitActionText( scData.strName, unit.transform.position );        // 공격은 별도의 텍스트 안보이고 이펙트가 나옴.

            // At most one of attack, heal or buff runs, checked in that order.
            if( scData.fDamage != 0f )       OnSkillAttack( unit, eSkill );
            else if( scData.fHeal != 0f )    OnSkillHeal( unit, eSkill );
            else if( scData.arrBuffKey.Length != 0 )    OnSkillBuff( unit, eSkill );

            if( eSkill.Equals(SkillKey.eInvisibility) || eSkill.Equals(SkillKey.eSurvivalInstinct) )
            {
                if( unit.nowArea != null && unit.nowArea.scRoom != null && unit.nowArea.scRoom.eRoom != RoomKey.eDarkRoad )
                    OnUnitBattleLeave( unit, unit.nowArea.uAreaUID ); // 은신술을 쓰게되면 그 틴에는 상대의 타겟이 되지 않는가 보다. 그래서 전투에서 나가졌다가 들어오는 과정이 필요.
            }

            if( !string.IsNullOrEmpty( scData.strSound ) )   PlaySoundOneShot( scData.strSound );
            // The attack motion plays only if the unit is still alive, since a mirrored hit can
            // kill it.
            if( !unit.isDead )    unit.SetAttackMotion( true );
        }


        if( unit.isMW )
        {
            // Each Mawang action adds 0.1 mana, so ten actions make one whole piece for SetNight's
            // floor.
            GC.fMana += 0.1f;
			if( GC.CheckRelic( RelicKey.eVampLimit ) ) // 뱀파이어 제한적 흡혈
			{
				MWUnit.AddBuff( BuffKey.eVamp, GC.GetRelicValue01ToInt( RelicKey.eVampLimit ), false );
			}
        }

        // lastDealTarget is cleared before OnUnitEndAction runs.
        unit.lastDealTarget = null;
        unit.OnUnitEndAction();


        // Deep poison takes a share of a non-hero's current HP after each action: 80 HP at 0.1
        // loses 8.
        if( CheckGoddess( GoddessType.eGoddessDeepPoison ) && !unit.isHero ) unit.SetDamage( unit.fCurrentHP * GetGoddessValue01( GoddessType.eGoddessDeepPoison ), false );

    }



    public void OnUnitHeal( List< Unit > list, float fHeal, Unit caster = null, SkillKey eSkill = SkillKey.eNone )
    {
        // Heals each unit in the list with the same amount, caster and skill.
        for( int i =0; i < list.Count; i ++ )
            OnUnitHeal( list[i], fHeal, caster, eSkill );
    }

    public void OnUnitHeal( Unit unit, float fHeal, Unit caster = null, SkillKey eSkill = SkillKey.eNone )
    {
        // Caster scaling comes first, then the receiver's scaling with eNone. SetDamage with a
        // negative value is what applies the heal.
        if( caster != null )    fHeal = caster.CalcGiveHeal( fHeal, eSkill );
        fHeal = unit.CalcTakeHeal( fHeal, SkillKey.eNone );
        
        if( eSkill.Equals( SkillKey.eSaint ) ) // 회복 스킬 사용시 체력이 비었으면 방어력 얻음.
        {
            // Armor comes from HP missing before the heal: max 100, current 65 and value 0.3 give
            // ceil(10.5) = 11.
            if( unit.fCurrentHP < unit.fFixMaxHP ) unit.AddBuff( BuffKey.eArmor, Mathf.CeilToInt( ( unit.fFixMaxHP - unit.fCurrentHP ) * BData.GetSkill( SkillKey.eSaint ).fValue01 ), false );
        }

        unit.SetDamage( -fHeal, false );
    }





    public void OnSkillAttack( Unit unit, SkillKey eSkill )
    {
        // eNone is treated as a plain attack.
        if( eSkill == SkillKey.eNone ) eSkill = SkillKey.eAttack;

        SkillData   scData = BData.GetSkill( eSkill );
        bool        bMissDirect = false;
        bool        bKill = false;

        int nTargetCnt = 1;
        if( unit.isMW && GC.CheckRelic( RelicKey.eSteelBoomerang ) ) nTargetCnt = 2;         // 스틸 부메랑에 따른 공격 타겟 증가.
        if( unit.CheckSkill( SkillKey.eFallenEliteMonk ) && eSkill.Equals( SkillKey.eAttack ) ) ++nTargetCnt ; // 타락한 엘리트 : 연타격 타겟 증가.

        int nRepeat     = 1;
        if( scData.nRepeat != 0 )   nRepeat = scData.nRepeat;                                               // 연타격 연타수 조정.
        // Cerberos overrides every earlier target count with its fValue01.
        if( eSkill.Equals(SkillKey.eCerberos) ) nTargetCnt = Mathf.RoundToInt(scData.fValue01);              // 케르베로스는 지속적으로 대상이 변화함.
                    
        float   fPowerDmg = 1f;

        int nReapet_AddOnBURN = 1;

        // A fully charged gunner sets the damage multiplier and spends its charge. eFallenGunner
        // is checked next and overrides it when both are ready.
        if( unit.CheckSkill( SkillKey.eGunner ) && unit.GetSkillCharge( SkillKey.eGunner ) >= BData.GetSkill( SkillKey.eGunner ).nCharge )
        {
            fPowerDmg = BData.GetSkill( SkillKey.eGunner ).fValue01;
            unit.UseSkillCharge( SkillKey.eGunner );     // 총잡이.
        }

        if( unit.CheckSkill( SkillKey.eFallenGunner ) && unit.GetSkillCharge( SkillKey.eFallenGunner ) >= BData.GetSkill( SkillKey.eFallenGunner ).nCharge )
        {
            fPowerDmg = BData.GetSkill(SkillKey.eFallenGunner).fValue01;
            unit.UseSkillCharge( SkillKey.eFallenGunner );     // 총잡이.
        }

        if( unit.CheckSkill( SkillKey.eFallenAssasin ) ) // 타락한 암살자.
        {
            // Level times the skill value is truncated: level 5 at 1.5 gives 7 stacks each of vamp
            // and rage.
            long nValue = (long)( unit.nLevel * unit.GetSkillValue01( SkillKey.eFallenAssasin ) );
            unit.AddBuff( BuffKey.eVamp, nValue, false );
            unit.AddBuff( BuffKey.eRage, nValue, false );
        }
                                
        for( int  i= 0; i < nRepeat; i ++ )
        {
            // Targets are fetched again on each repeat.
            List< Unit >	list = GetTarget( unit.nowArea.uAreaUID, unit.isHero, scData.eTarget, nTargetCnt, unit, true );

            float   fDmg    = 0f;
            for( int pos = 0; pos < list.Count; pos ++ )
            {  
                Unit    pTarget = list[pos];

                // 타겟에 미러 버프 확인. 아이리스 반사능력.
                if( pTarget.CheckBuff( BuffKey.eMirror ) ) 
                {
                    // A mirror stack is used up and the hit turns back onto the attacker.
                    pTarget.ReduceBuff( BuffKey.eMirror, 1 );
                    pTarget = unit;
                }

                // Cerberos bites a burning target the extra times; every other target once.
                if( eSkill.Equals( SkillKey.eCerberos ) && pTarget.CheckBuff( BuffKey.eBurn ) ) nReapet_AddOnBURN = Mathf.RoundToInt( scData.fValue01 );
                else nReapet_AddOnBURN = 1;
                if( !string.IsNullOrEmpty( scData.strEffect ) && GC.option.bShowEffect ) ParticleMgr.Play( scData.strEffect, pTarget.transform.position );
                

                for( int	x = 0; x < nReapet_AddOnBURN ; ++x )    // 케르베로스는 화상상태인 타겟에 대해서는 반복 횟수가 증가함.
                {
                    // A target that dies partway through the bite loop takes no further bites.
                    if( pTarget.isDead ) continue;

                    bMissDirect = false;


                    // 밤의 장막에 의한 미스.
                    if( unit.CheckBuff( BuffKey.eBlind ) )
                    {
                        bMissDirect = true;
                    }

                    // 타겟의 회피에 의한 미스.
                    if( !bMissDirect && pTarget.CheckBuff( BuffKey.eEvade ) ) 
                    {
                        // Evade is used up only when the attacker is not blinded; eMindEye then
                        // cancels any miss.
                        bMissDirect = true;
                        pTarget.ReduceBuff( BuffKey.eEvade, 1 );
                    }

                    // 정신의 눈에 의해 어둠 면역.
                    if( unit.CheckSkill( SkillKey.eMindEye ) ) bMissDirect = false;


                    if( !bMissDirect )
                    {
                        // bKill records whether the target was already dead, so OnKillUnit fires
                        // only on the hit that kills it.
                        bKill       = pTarget.isDead;
                        fDmg   = CalcSkillDamage( unit, pTarget, unit.GetSkillDamage( eSkill ), eSkill );
                        fDmg *= fPowerDmg;

                        // 리플레이션 방패를 들고 있을 때 받는 피해를 되돌려 줌.
                        if( GC.CheckMWRebirth( MWRebirthKey.eIreaReflectShockWithShield ) && pTarget.CheckBuff( BuffKey.eShield ) && !pTarget.isHero )
                        {
                            // Shock stacks are the rounded-up damage from before SetDamage.
                            unit.AddBuff( BuffKey.eShock, Mathf.CeilToInt( fDmg ), false  );
                        }

                        // SetDamage's return value replaces fDmg, and that value feeds
                        // OnUnitDamaged and the reflect below.
                        fDmg = pTarget.SetDamage( fDmg, false );
                        OnUnitDamaged( unit, pTarget, eSkill, fDmg );

                        if( GC.option.bShowEffect ) ParticleMgr.Play( "HitLine",  pTarget.transform.position );


                        // Plays one of four hit sounds at random.
                        switch( GC.GetRandom( 0, 4 ) )
                        {
                        case 0  : PlaySoundOneShot( "010_01" ); break;
                        case 1  : PlaySoundOneShot( "010_02" ); break;
                        case 2  : PlaySoundOneShot( "011_01" ); break;
                        case 3  : PlaySoundOneShot( "011_02" ); break;
                        default : PlaySoundOneShot( "010_01" ); break;
                        }

                        // White Fang stuns a target that is slowed.
                        if( eSkill.Equals( SkillKey.eWhiteFang ) && pTarget.CheckBuff( BuffKey.eSlow ) )    
                            pTarget.AddBuff( BuffKey.eStun, 1, false );

                        if( !bKill && pTarget.isDead)    OnKillUnit( unit, pTarget, SkillKey.eNone );

                        // The skill's buff is applied on every hit that is not a miss.
                        pTarget.AddBuff( scData.eID, caster : unit );

                        if( pTarget.isHero && CheckGoddess( GoddessType.eGoddessReflect ) && fDmg > 0 )
                        {
                            // When a hero is hit and eGoddessReflect is active, the attacker takes
                            // a share of that damage through its own CalcTakeDamage.
                            unit.SetDamage( unit.CalcTakeDamage( fDmg * GetGoddessValue01( GoddessType.eGoddessReflect ), SkillKey.eNone ), false );
                        }
                    }

                    if( bMissDirect ) ShowUnitStateText( "Miss", pTarget.transform.position );
                }
            }
        }

        // OnAttack runs once, after all repeats and targets.
        unit.OnAttack();
    }
}
