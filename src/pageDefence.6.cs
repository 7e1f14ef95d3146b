/*
 * Resolves the side effects of a unit dying or leaving combat, picks target lists for skills,
 * shows pooled floating texts and message boxes, and drives the top-bar menus. OnUnitDead tells
 * the unit's room first, then removes the unit from listAllUnit, then applies death skills and
 * splits into a monster-death path and a hero-death path that change mana, buffs and kill scores.
 * The top-menu handlers call BackupUI before opening a menu and RollbackUI to restore what it
 * saved; bUIActiveSave records whether a snapshot exists. RefreshBatchMonsterListSort rebuilds the
 * placement card list from unplaced monsters, and PlayerMonsterReBatch clears placements before
 * calling it.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public partial class pageDefence : UIMgr
{
	/// <summary>
	/// The room is found from the unit's area UID and told about the death before anything else.
	/// Skill effects then run, followed by the monster-or-hero branch. Last, a death with isMW set
	/// resets the state of the units still in listAllUnit.
	/// </summary>
	public void OnUnitDead( Unit unit )
	{
		// -1 stands for "no area". The room callback only runs when dictRoom has that key. The
		// same value later goes to GetUnitInArea in the shock spread.
		long mapIdx = -1;
		if( unit.nowArea != null )
		{
			mapIdx = unit.nowArea.uAreaUID;
        }


		if( dictRoom.ContainsKey( mapIdx ) == true )
		{
			dictRoom[ mapIdx ].OnUnitDeadInRoom( unit );
		}
		// The unit is removed here, before the skill loops and the isMW reset, so none of them
		// touch it through listAllUnit.
		listAllUnit.Remove( unit ); // 전체 유닛에서 제거

		// 사망유닛이 Seraphim 이상일때
		List<Unit>  listTarget;
		// The three skill checks are separate, so a unit with more than one of these skills
		// triggers each effect. Every loop skips dead targets. Seraphim heals each living hero by
		// that hero's own fFixMaxHP and passes the dying unit as the source.
		if( unit.CheckSkill( CC.SkillKey.eSeraphim ) == true )
		{
			listTarget = listAllHero; // 아군 영웅 체크

			for(int i=0; i<listTarget.Count; i++)
			{
				if( listTarget[i].isDead == true ) continue;
				OnUnitHeal( listTarget[i], listTarget[i].fFixMaxHP, unit, CC.SkillKey.eSeraphim );
			}
		}

		// 사망유닛이 Fallen Eliet Angel 일때
		if( unit.CheckSkill( CC.SkillKey.eFallenEliteAngel ) == true )
		{
			listTarget = listAllHero; // 아군 영웅 체크

			// The corrupt amount comes from the dying unit and is read once. Every living hero
			// then receives that same amount.
			int nValue = unit.GetSkillValue02ToInt( CC.SkillKey.eFallenEliteAngel );

			for(int i=0; i<listTarget.Count; i++)
			{
				if( listTarget[i].isDead == true ) continue;
				listTarget[i].AddBuff( CC.BuffKey.eCorrupt, nValue );
			}
		}

		// 사망유닛이 Fallen Seraphim 이상일때
		if( unit.CheckSkill( CC.SkillKey.eFallenSeraphim ) == true )
		{
			// The dying unit itself is passed to AddBuff, so each living monster gets the buff
			// tied to that source unit.
			listTarget = listAllMonster; // 아군 몬스터 체크

			for(int i=0; i<listTarget.Count; i++)
			{
				if( listTarget[i].isDead == true ) continue;
				listTarget[i].AddBuff( CC.SkillKey.eFallenSeraphim, unit );
			}
		}

		if( unit.isHero == false )
		{
			// Each monster death adds one entry, so the list's length counts monster kills.
			listDeadMonster.Add( unit ); // 몬스터 죽인 수 체크

			if( GC.CheckRelic( CC.RelicKey.eRegenManaMonDead ) )
			{
				GC.fMana += GC.GetRelicValue01( CC.RelicKey.eRegenManaMonDead );
            }

			// 망혼의 부적
			if( GC.CheckRelic( CC.RelicKey.eGhostCharm ) )
			{
				// Damage scales with the dead monster's max HP. For example, fFixMaxHP 200 with a
				// relic value of 0.1 deals 20 to each living hero.
				float fDmg = unit.fFixMaxHP * GC.GetRelicValue01( CC.RelicKey.eGhostCharm );
				listTarget = listAllHero; // 아군 영웅 체크

				for( int i=0; i<listTarget.Count; i++ )
				{
					if( listTarget[i].isDead == false )
					{
						listTarget[i].SetDamage( fDmg );
					}
				}
			}

			if( GC.CheckMWRebirth( CC.MWRebirthKey.eLilithArmorOnMonDead ) == true)
			{
				// The armor amount is rounded up. With a max HP of 500 and a value of 0.03 it is
				// 15; with 510 it becomes 15.3, which rounds to 16.
				MWUnit.AddBuff( CC.BuffKey.eArmor, Mathf.CeilToInt( MWUnit.fFixMaxHP * GC.GetMWRebirthValue( CC.MWRebirthKey.eLilithArmorOnMonDead ) ) );
			}

			if( GC.CheckMWRebirth( CC.MWRebirthKey.eRebeccaUndeadOnMonDead ) == true)
			{
				MWUnit.AddBuff( CC.BuffKey.eUndead, GC.GetMWRebirthValueToInt( CC.MWRebirthKey.eRebeccaUndeadOnMonDead ) );
			}

			if( GC.CheckMWRebirth( CC.MWRebirthKey.eEmmaRageOnMonDead ) == true)
			{
				// The number of rage stacks equals the dying monster's level.
				MWUnit.AddBuff( CC.BuffKey.eRage, unit.nLevel );
			}

			if( GC.CheckMWRebirth( CC.MWRebirthKey.eFloriaSeedOnMonDead ) == true)
			{
				MWUnit.AddBuff( CC.BuffKey.eSeed, GC.GetMWRebirthValueToInt( CC.MWRebirthKey.eFloriaSeedOnMonDead ) );
			}

			if( GC.isBookRead( CC.BookKey.eHatredRevenge1 ) == true )//몬스터가 죽었을때 모든 몬스터에게 Force 1 부여
			{
                listTarget = listAllMonster;

                for (int i = 0; i < listTarget.Count; i++)
                {                   
					// This loop skips null entries as well as dead units.
					if( listTarget[i] == null || listTarget[i].isDead == true ) continue;

					listTarget[i].AddBuff( CC.BookKey.eHatredRevenge1 );
                }
            }

			if( GC.isBookRead( CC.BookKey.eHatredRevenge2 ) == true ) // 몬스터가 죽었을때 마왕에게 Force 1 부여
			{
				MWUnit.AddBuff( CC.BookKey.eHatredRevenge2 );
			}
		}
		else
		{
			// 제단 인접 방에서 영웅 죽일 시 일정 확률로 영혼 포획
			if( unit.nowArea != null
				&& unit.nowArea.isAdjacentAlter == true
				&& UnityEngine.Random.Range(0f, 1f) < GC.fSoulCollectChance )
			{
				// A soul is captured only when the hero had an area, that area is adjacent to the
				// altar, and the roll falls below GC.fSoulCollectChance. A chance of 0.25 succeeds
				// on about one death in four.
				uBattleSoul += 1;
				ParticleMgr.Play( "DeathCoilHit", unit.transform.position );
			}

			// 죽인 영웅 카운트용 임시 리스트
			listTempPrisoner.Add( unit.sUnitID );

			// 마왕전
			if( unit.isBoss == true )
			{
				// There are three scoring tiers. A boss gives 1 score and 1 mana. A unit whose
				// BData entry (looked up by sUnitID) is eHeroSpecial gives 1 elite score and 0.4
				// mana. Any other hero gives 1 hero score and 0.2 mana.
				fBossKillScore += 1;
				GC.fMana += 1;
			}
			else if( BData.GetUnit( unit.sUnitID ).eUnitType == CC.UnitType.eHeroSpecial )
			{
				fEliteKillScore += 1;
				GC.fMana += 0.4f;
			}
			else
			{
				fHeroKillScore += 1;
				GC.fMana += 0.2f;
			}

			// Shock spreads only when the rebirth is active, the dying hero carried shock, and a
			// random roll falls below the rebirth value.
			if( GC.CheckMWRebirth( CC.MWRebirthKey.eIreaShockToNearOnDead ) == true
				&& unit.CheckBuff( CC.BuffKey.eShock ) == true
				&& UnityEngine.Random.Range(0f, 1f) < GC.GetMWRebirthValue( CC.MWRebirthKey.eIreaShockToNearOnDead ) )
			{
				List<Unit> listTarget2 = GetUnitInArea( mapIdx, true );
				if( listTarget2.Count > 0 )
				{
					// Integer division splits the stacks evenly and drops the remainder. For
					// example, 10 stacks over 3 units gives 3 each. When there are more units than
					// stacks, each unit gets 0. The Count check above prevents division by zero.
					long nShockStack = unit.GetBuffStack( CC.BuffKey.eShock ) / listTarget2.Count;

					for( int i = 0; i < listTarget2.Count; i++ )
					{
						listTarget2[i].AddBuff( CC.BuffKey.eShock, nShockStack );
					}
				}
			}

			if( GC.CheckRelic( CC.RelicKey.eHealCharmDead ) == true
				&& unit.CheckBuff( CC.BuffKey.eCharm ) == true )
			{
				// When a charmed hero dies, MWUnit is healed by a fraction of its own max HP.
				OnUnitHeal( MWUnit, MWUnit.fFixMaxHP * GC.GetRelicValue01( CC.RelicKey.eHealCharmDead ) ); // 매혹상태에서 죽일시 Heal
			}

			// 타니아 제약
			if( GC.CheckMWRebirth( CC.MWRebirthKey.eTaniaGiveHaste ) == true )
			{
				MWUnit.AddBuff( CC.BuffKey.eHaste, GC.GetMWRebirthValueToInt( CC.MWRebirthKey.eTaniaGiveHaste ) );
			}

			// The outer check lets the loop run if either goddess effect is active. Each flag is
			// checked again inside the loop, so only the active effects are applied to every
			// living monster.
			if( CheckGoddess( CC.GoddessType.eGoddessWeakOnDead) == true
				|| CheckGoddess( CC.GoddessType.eGoddessVulnerableOnDead) == true)
			{
				listTarget = listAllMonster;
				for( int i=0; i<listTarget.Count; i++ )
				{
					if( listTarget == null ) continue;
					
					if( listTarget[i].isDead == true ) continue;

					if( CheckGoddess( CC.GoddessType.eGoddessWeakOnDead) == true )
					{
						listTarget[i].AddBuff( CC.BuffKey.eWeak, GetGoddessValue01ToInt( CC.GoddessType.eGoddessWeakOnDead ) );
					}

					if( CheckGoddess( CC.GoddessType.eGoddessVulnerableOnDead) == true  )
					{
						listTarget[i].AddBuff( CC.BuffKey.eVulnerable, GetGoddessValue01ToInt( CC.GoddessType.eGoddessVulnerableOnDead ) );
					}					
				}
			}
		}

		// The dead unit was removed earlier, so only the remaining units are reset to eNone.
		if( unit.isMW )
		{
			for( int i=0; i<listAllUnit.Count; i++ )
			{
				listAllUnit[i].SetState( Unit.State.eNone );
            }
        }
	}

	/// <summary>
	/// Daze is applied before the room is notified. _areaIdx must be a key of dictRoom, because the
	/// indexer throws KeyNotFoundException otherwise.
	/// </summary>
	public void OnUnitBattleLeave( Unit _unit, long _areaIdx )
	{
		// 전투 이탈 시 Daze 부여
		if( GC.CheckRelic( CC.RelicKey.eDazeRdcMoveSpd ) == true )
		{
			_unit.AddBuff( CC.BuffKey.eDaze, GC.GetRelicValue01ToInt(  CC.RelicKey.eDazeRdcMoveSpd ) );
		}

		dictRoom[ _areaIdx ].OnUnitBattleLeave( _unit );
    }

	/// <summary>
	/// The unit slides 10 units to the left while fading out. fTime grows seven times faster than
	/// real time, so the motion ends after about 0.14 seconds. The red, green and blue of c stay 0
	/// from new Color(), so the sprite is tinted black as it fades. At the end heroes are destroyed
	/// and other units are only deactivated.
	/// </summary>
	IEnumerator UnitRereatMotion( Unit _unit )
	{
		float fTime = 0;
		Vector2 vDeflutPos = _unit.transform.position;
		Vector2 vTargetPos = vDeflutPos + new Vector2( -10, 0 );
		Color c = new Color();
		while( true )
		{
			fTime += Time.deltaTime * 7;
			_unit.transform.position = Vector2.Lerp( vDeflutPos, vTargetPos, fTime );
			c.a = 1f - fTime;
			_unit.srChildSprite.color = c;
			if( fTime >= 1)
			{
				if(_unit.isHero == true) Destroy( _unit.gameObject );
				else _unit.gameObject.SetActive( false );
				yield break;
			}
			yield return null;
		}
	}

	/// <summary>
	/// The text is shown only when damage text is enabled, and empty strings are skipped. It rises
	/// 60 units with no sideways drift.
	/// </summary>
	public void ShowUnitStateText( string _text, Vector3 _pos )
	{
		if( GC.option.bShowDmageText == false )
			return;

		if( _text.Length > 0 )
		{
			nextBattleText.SetUnitText( _text, _pos, Color.white, 0f, 60f );
        }
    }

	/// <summary>
	/// Unlike state text, action text ignores the damage text option and does not move.
	/// </summary>
	public void ShowUnitActionText( string _text, Vector3 _pos )
	{
		if( _text.Length > 0 )
		{
			nextBattleText.SetUnitText( _text, _pos, Color.white, 0f, 0f );
        }
    }

	/// <summary>
	/// The horizontal drift fTextX is a random value from 50 to 100, positive for heroes and
	/// negative for others. The vertical drift is 50 - 0.4 × fTextX, so 75 gives 20. Positive
	/// damage shows in red and negative in green, printed as an absolute value, with any block
	/// amount in parentheses. Zero damage shows the block in gray, or a white "0" if there is no
	/// block.
	/// </summary>
	public void ShowBattleText( float fDmg, long nBlock, Unit unit )
	{
		if( GC.option.bShowDmageText == false )
			return;

		float fTextX = GC.GetRandom( 50f, 100f );
		if( fDmg != 0 )
			ShowBattleText( Mathf.Abs( fDmg ).ToString( "N0" ) + ( nBlock > 0 ? " (" + nBlock + ")" : string.Empty ), unit.transform.position, fDmg > 0 ? Color.red : Color.green, unit.isHero ? fTextX : -fTextX, 50-((float)fTextX*0.4f) );
		else
		{
			if( nBlock > 0 )
				ShowBattleText( "(" + nBlock.ToString( "N0" ) + ")", unit.transform.position, Color.gray, unit.isHero ? fTextX : -fTextX, 50-((float)fTextX*0.4f) );
			else
				ShowBattleText( "0", unit.transform.position, Color.white, unit.isHero ? fTextX : -fTextX, 50-((float)fTextX*0.4f) );
		}
	}

	public void ShowBattleText( string strText, Vector3 vPos, Color crText, float fMoveX = 0f, float fMoveY = 50f )
	{
		nextBattleText.SetUnitText( strText, vPos, crText, fMoveX, fMoveY );
	}

	/// <summary>
	/// This is a pool: it returns the first inactive BattleText. If none is free, it clones
	/// listBattleText[0] under the same parent and appends the clone, so the pool only grows.
	/// listBattleText must hold at least one entry.
	/// </summary>
	public BattleText nextBattleText
	{
		get
		{
			BattleText bt = null;
			for( int i=0; i<listBattleText.Count; i++ )
			{
				if( listBattleText[i].gameObject.activeInHierarchy == false )
				{
					bt = listBattleText[i];
					break;
				}
			}
			if( bt == null )
			{
				GameObject go = GameObject.Instantiate( listBattleText[0].gameObject );
				go.transform.SetParent( listBattleText[0].transform.parent, false );
				go.transform.localPosition = Vector3.zero;
				go.transform.localScale = Vector3.one;
				bt = go.GetComponent<BattleText>();
				listBattleText.Add( bt );
			}
			return bt;
		}
	}

	/// <summary>
	/// Reverse targeting is decided first. Charm always reverses, and confuse reverses with the
	/// eConfusePlus relic value as the chance, or 0.5 without the relic. Reversal only affects
	/// eEnemy and eAllEnemies. An unknown room returns an empty list for every type, including
	/// global types such as eAllHero. Types that return inside the switch give the whole list and
	/// ignore nTarget.
	/// </summary>
	public List<Unit> GetTarget( long uAreaIdx, bool isHero, CC.TargetFindType eType, int nTarget = 1, Unit unit = null, bool bCanReverse = true )
	{
		List<Unit> listTotal = new List<Unit>(); //전체 대상 (중복체크 후 )
		List<Unit> listReturn = new List<Unit>();//최종 리턴용 대상

		bool isReverseTargeting = false;

		if( unit!=null && bCanReverse == true)
		{
			if( unit.CheckBuff( CC.BuffKey.eCharm ) == true)
			{
				isReverseTargeting = true;
	        }
			if( unit.CheckBuff( CC.BuffKey.eConfuse ) == true)
			{
				if( GC.GetRandom( 0f, 1f ) < ( GC.CheckRelic( CC.RelicKey.eConfusePlus ) == true ? GC.GetRelicValue01( CC.RelicKey.eConfusePlus ) : 0.5f ) )//혼란 2층 환혹부적
					isReverseTargeting = true;
			}
		}			

		// 방 밖에서 특정 지역 찍었을경우 리턴 처리
		if( dictRoom.ContainsKey( uAreaIdx ) == false )
		{
			return listReturn;
		}

		switch( eType )
		{
			case CC.TargetFindType.eLastDeal:
				// This case reads unit.lastDealTarget, so callers must pass a unit.
				listTotal.Add( unit.lastDealTarget ); // 마지막으로 공격한 유닛을 찾아냄
				break;
			case CC.TargetFindType.eAlly:
				listTotal.AddRange( isHero ? dictRoom[ uAreaIdx ].listHero : dictRoom[ uAreaIdx ].listMonster ); // 방 안에 있는 아군 리스트 참조
				break;

			case CC.TargetFindType.eAllAllies: // 전체 아군 브레스요 마왕 포함 모든유닛
				listTotal.AddRange( isHero ? dictRoom[ uAreaIdx ].listHero : dictRoom[ uAreaIdx ].listMonster ); 
				return listTotal;

			case CC.TargetFindType.eAllMonster: //Battle 대응 전체 유닛 - 몬스터
				listTotal.AddRange( listAllMonster );
				return listTotal;

			case CC.TargetFindType.eAllHero: //Battle 대응 전체 유닛 - 모험가
				listTotal.AddRange( listAllHero );
				return listTotal;

			case CC.TargetFindType.eMawang:// 어비스 유닛 
				listTotal.Add( MWUnit); 
				return listTotal;

			case CC.TargetFindType.eBattleHero: //어비스 대응 전체 유닛 - 모험가
				listTotal.AddRange(listUnitBattle);
				return listTotal;

			case CC.TargetFindType.eEnemy:// 상대 진영 타겟

				// The flip changes only this local copy of isHero, and it picks which side of the
				// room to read.
				if( isReverseTargeting == true ) isHero = !isHero;

				listTotal.AddRange( ( isHero ? dictRoom[ uAreaIdx ].listMonster : dictRoom[ uAreaIdx ].listHero ) ); // 방 안에 있는 적 리스트 참조
				
				for( int i = 0; i < listTotal.Count; i++)
				{
					// Taunting units take priority. If any exist, exactly one of them, chosen at
					// random, is returned.
					if( listTotal[ i ].CheckBuff( CC.BuffKey.eTaunt ) == true ) //몬스터 전용 도발 체크
					{
						listReturn.Add( listTotal[ i ] );
					}
				}
				
				if( listReturn.Count > 0 )
				{
					listTotal.Clear();
					listTotal.Add( listReturn[ GC.GetRandom( 0, listReturn.Count ) ] );
					return listTotal;
				}
				else
				{
					break;
				}

			case CC.TargetFindType.eAllEnemies:

				if( isReverseTargeting == true ) isHero = !isHero;
				listTotal.AddRange( isHero ? dictRoom[ uAreaIdx ].listMonster : dictRoom[ uAreaIdx ].listHero );
				return listTotal;
			
			case CC.TargetFindType.eNearEnemies:

				listTotal.AddRange( GetAdjacentUnit( uAreaIdx, !isHero ) ); // 방 을 기준으로 인접한 부모방, 자식방에 대한 적 리스트 참조
				return listTotal;

			case CC.TargetFindType.eNearAllies:// 인접한 방에서 대상중 아군
				listTotal.AddRange( GetAdjacentUnit( uAreaIdx, isHero ) ); // 방 을 기준으로 인접한 부모방, 자식방에 대한 아군 리스트 참조
				return listTotal;

			case CC.TargetFindType.eSelf:
				listTotal.Add( unit );
				return listTotal;
		}

		// 대상을 지정하는 부분 
		Unit pTarget; 
		// Targets are drawn without replacement. With 5 candidates and nTarget 3, three distinct
		// units are returned. With nTarget 7, the loop stops once the pool is empty and returns
		// all 5.
		for( int i=0; i<nTarget; i++)
		{
			if(listTotal.Count < 1)
			{
				// 타입 대비 리턴할 대상이 없을경우 지금까지 검출된 대상 리턴
				return listReturn;
			}

			pTarget = listTotal[ GC.GetRandom( 0, listTotal.Count ) ]; // 검출 
			listReturn.Add( pTarget );
			listTotal.Remove( pTarget );// 검출된 유닛은 기존 대상 리스트에서 제외 후 재검출 처리
		}

		return listReturn;
	}

	/// <summary>
	/// Returns true for the types that read units from a room or its adjacent rooms. Self,
	/// last-dealt and global types return false.
	/// </summary>
	public bool IsAreaTarget( CC.TargetFindType eType )
	{
		switch( eType )
		{
			case CC.TargetFindType.eAlly:
			case CC.TargetFindType.eAllAllies:
			case CC.TargetFindType.eEnemy:
			case CC.TargetFindType.eAllEnemies:
			case CC.TargetFindType.eNearEnemies:
			case CC.TargetFindType.eNearAllies:
				return true;
			default:
				return false;
		}
	}

	/// <summary>
	/// The indexer throws if uID is not a key of dictArea.
	/// </summary>
	public Area GetArea( long uID )
	{
		return dictArea[ uID ];
	}

	/// <summary>
	/// This cycles nAttackSpdIdx through listAttackSpd and wraps to 0 after the last entry. With
	/// three speeds the index goes 0→1→2→0. The chosen speed is saved under "BattleSpeed".
	/// </summary>
	public void ChageAttach()
	{
		nAttackSpdIdx++;
		if( nAttackSpdIdx > listAttackSpd.Count - 1 )
			nAttackSpdIdx = 0;

		fBattleSpeed = listAttackSpd[ nAttackSpdIdx ];
		PlayerPrefs.SetFloat( "BattleSpeed", fBattleSpeed );
	}

	public void OnClickNightMenu( string _strPopupPrefeb )
	{
		PlaySoundOneShot( "Sword confirm" );
		AddPage( _strPopupPrefeb );
	}

	/// <summary>
	/// The menu opens only while this page has focus.
	/// </summary>
	public void OnClickOptionMenu()
	{
		if(UIMgr.focused != this)
		{
			return;
		}

		AddPage( "PopupMenu" );
	}


	#region [TOP MENU]
	/// <summary>
	/// This restores the snapshot taken by BackupUI. Clearing bUIActiveSave makes the next menu
	/// open take a new snapshot. The toggle flags, saved active states, area cursors and top button
	/// states are all put back.
	/// </summary>
	public void RollbackUI()
	{
		bUIActiveSave = false;

		// 모든 팝업이 닫아져있으니 토글 메뉴 상태도 돌려준다
		bTopActionCardMenu = false;
		bTopDungeonMenu = false;
		bTopPlayerMonMenu = false;
		bTopQuestMenu = false;
		bTopRelicInvenMenu = false;
		bTopPlayerPrisonerMenu = false;

		// 저장해둔 UI 활성 상태 복원
		foreach( KeyValuePair<GameObject, bool> kv in dictUIActive )
		{
			kv.Key.SetActive( kv.Value );
		}

		// 우물 방향 표시 화살표 원복
		foreach( KeyValuePair<GameObject, bool> kv in dictAreaCursor )
		{
			kv.Key.SetActive( kv.Value );
		}

		foreach( KeyValuePair<Button, bool> kv in dictTopButton )
		{
			kv.Key.interactable = kv.Value;
		}

		// The UI type must be restored before the switch below, which refreshes the view for the
		// restored type.
		GC.eDungeonUIType = eTempUIAction;
		eCardSelectCmd = eCardSelectCmdBak;

		topMenuRollbackButton.SetActive( false );

		PlaySoundOneShot( "DropScroll02" );

		// 카드선택 UI를 Rollback 하지 않고 다른 UI로 가는경우에 대한 처리
		switch( GC.eDungeonUIType )
		{
			case CC.UIActionType.eMonsterSet:
				RefreshBatchMonsterListSort();
				break;
			case CC.UIActionType.eCardSelector:
				AllCardUnClick(); // 초기화
				break;
			case CC.UIActionType.eCompareAndList:
				AllCardUnClick(); // 초기화
				SortCompareMonster( true );
				break;
		}
    }

	public void OnBack()
	{
		RollbackUI();
	}

	/// <summary>
	/// This records the current state so RollbackUI can restore it. dictUIActive keeps its existing
	/// keys and only its values are updated. Its keys are copied into a list first, so the
	/// dictionary is not written to while its key collection is being enumerated. The cursor and
	/// button maps are rebuilt from scratch, and the button map holds only the two top-bar buttons.
	/// </summary>
	private void BackupUI( bool bFlag = true )
	{
		// 팝업이 열릴 경우에 도로 닫기 처리 해야할 부분들을 체크 해야한다~
		topMenuRollbackButton.SetActive( bFlag );

		// 던전 UI 복귀용 save 및 리스트북 팝업 원복용 save
		List<GameObject> listKey = new List<GameObject>( dictUIActive.Keys );
		for( int i=0; i<listKey.Count; i++ )
		{
			dictUIActive[ listKey[ i ] ] = listKey[ i ].activeSelf;
		}

		// 우물 방향 표시 체크
		dictAreaCursor.Clear();
		List<Area> listArea = new List<Area>( dictArea.Values );
		for( int i=0; i<listArea.Count; i++ )
		{
			// Clearing the map first means no stale cursor from an earlier snapshot remains, and
			// each area's goBuildChk is added once.
			dictAreaCursor.Add( listArea[ i ].goBuildChk, listArea[ i ].goBuildChk.activeSelf );//우물 방향 표시
		}

		dictTopButton.Clear();
		dictTopButton.Add( btnTopBarActionCard, btnTopBarActionCard.interactable );
		dictTopButton.Add( btnTopBarDungeon, btnTopBarDungeon.interactable );
		bUIActiveSave = true;
		eTempUIAction = GC.eDungeonUIType;
		eCardSelectCmdBak = eCardSelectCmd;
	}

	/// <summary>
	/// Any running title animation is stopped before the title is hidden or restarted, so two
	/// animations never run at once. strText is a lookup key passed to BData.GetStrings, not the
	/// text that is displayed.
	/// </summary>
	public void SetMenuTitle( bool bEnable, string strText )
	{
		if( crMenuTitle != null ) StopCoroutine( crMenuTitle );

		goMenuTitle.SetActive( bEnable );
		if( bEnable == false ) return;

		txtMenuTitle.text = BData.GetStrings( strText );
		crMenuTitle = StartCoroutine( ShowMenuTitle() );
	}

	/// <summary>
	/// Unscaled time keeps the animation running at the same pace when the time scale changes. Over
	/// one second the title's y moves from -166 to -76 with an exponential ease-out, while its text
	/// scales from 0 to 1.
	/// </summary>
	IEnumerator ShowMenuTitle()
	{
		float fTime = 0;
		float fRate = 0f;

		RectTransform rt = goMenuTitle.transform as RectTransform;

		while( fTime < 1f )
		{
			fTime = Mathf.Clamp01( fTime + Time.unscaledDeltaTime );
			fRate = Easing.Exponential.Out(fTime);
			rt.anchoredPosition = new Vector2( 0, -166f + ( 90f * fRate ) );
			txtMenuTitle.transform.localScale = Vector3.one * fRate;
			yield return null;
		}
	}

	public void SetTopDesc( bool bEnable, string strText = "" )
	{
		goTopDesc.gameObject.SetActive( bEnable );
		if( bEnable == false ) return;

		txtTopDesc.text = strText;
	}

	public void SetMiddleDesc( bool bEnable, string strText = "" )
	{
		goMiddleDesc.gameObject.SetActive( bEnable );
		if( bEnable == false ) return;
		txtMiddleDesc.text = strText;
	}

    /// <summary>
    /// A snapshot is taken only if none is saved. Switching straight from one top menu to another
    /// therefore keeps the first snapshot, and rollback returns to the state before any menu
    /// opened.
    /// </summary>
    public void OnClickDungeonMenu()
    {
        if (bUIActiveSave == false)
            BackupUI(true);

        bTopPlayerMonMenu = false;
        bTopActionCardMenu = false;
        bTopQuestMenu = false;
        bTopRelicInvenMenu = false;
        bTopPlayerPrisonerMenu = false;

        if (bTopDungeonMenu == false)
        {//닫아있는 상태일시
            PlaySoundOneShot("DropScroll02");

            // 방 테두리 켜진것 방 선택으로 오해할 수 있으니 끈다.
            List<Area> listArea = new List<Area>(dictArea.Values);
            for (int i = 0; i < listArea.Count; i++)
            {
                // These borders are hidden after the snapshot, so RollbackUI shows them again.
                listArea[i].goBuildChk.SetActive(false);
            }

            SettingUI(CC.UIActionType.eNone, true);
            SetMenuTitle(true, "UI0089"); //던전정보

            bTopDungeonMenu = true;
        }
        else
        {//열려있는 상태일시
            RollbackUI();
        }
    }

	public void OnClickMonsterListMenu()
	{
		if( bUIActiveSave == false)
			BackupUI( true );
		
		bTopDungeonMenu = false;
		bTopActionCardMenu = false;
		bTopQuestMenu = false;
		bTopRelicInvenMenu = false;
		bTopPlayerPrisonerMenu = false;
		// The scroll view is reset to its left edge each time this handler runs, whether it opens
		// or closes the menu.
		srTopbarMonListScroll.horizontalNormalizedPosition = 0;

		if( bTopPlayerMonMenu == false )
		{//닫아있는 상태일시
			PlaySoundOneShot("DropScroll02");
			SettingUI(CC.UIActionType.eTopbarViewCard, true);
			InitMonsterList();
			
			bTopPlayerMonMenu = true;
		}
		else
		{//열려있는 상태일시
			RollbackUI();
		}
	}

	public void OnClickPrisonerListMenu()
	{
		if( bUIActiveSave == false)
			BackupUI( true );
		
		bTopDungeonMenu = false;
		bTopActionCardMenu = false;
		bTopQuestMenu = false;
		bTopRelicInvenMenu = false;
		bTopPlayerMonMenu = false;
		srTopbarMonListScroll.horizontalNormalizedPosition = 0;

		if( bTopPlayerPrisonerMenu == false )
		{//닫아있는 상태일시
			PlaySoundOneShot("DropScroll02");
			SettingUI(CC.UIActionType.eTopbarViewCard, true);
			InitPrisonerList();
			
			bTopPlayerPrisonerMenu = true;
		}
		else
		{//열려있는 상태일시
			RollbackUI();
		}
	}

    public void OnClickActionCardMenu()
    {
		if( bUIActiveSave == false)
			BackupUI( true );

		bTopDungeonMenu = false;
        bTopPlayerMonMenu = false;
        bTopQuestMenu = false;
        bTopRelicInvenMenu = false;
        bTopPlayerPrisonerMenu = false;

        if (bTopActionCardMenu == false)
        {//닫아있는 상태일시
            PlaySoundOneShot("DropScroll02");
			SettingUI( CC.UIActionType.eMiniMap, true );
            bTopActionCardMenu = true;
        }
        else
        {//열려있는 상태일시
            RollbackUI();
        }
    }

	/// <summary>
	/// Normal and unset modes open the difficulty popup, and challenge mode opens the challenge
	/// view. Any other mode does nothing.
	/// </summary>
	public void OnClickDifficultMenu()
	{
        if (GC.current.eBattleMode == CC.BattleMode.eNone 
			|| GC.current.eBattleMode == CC.BattleMode.eNormal)
        {
            PopupDifficult popup = AddPage("PopupDifficult") as PopupDifficult;
            popup.Init(GC.nDifficult, GC.current.dictHeroUpgrade.Count > 0);
        }
        else if (GC.current.eBattleMode == CC.BattleMode.eChallenge)
        {
            PopupChallengeBattle popup = AddPage("PopupChallengeBattle") as PopupChallengeBattle;
            popup.InitViewChallenge(GC.current.eChallengeBatteKey, GC.current.nChallengeBattleDiff);
        }
    }

	public void OnClickRelicInvenMenu()
    {
		AddPage( "PopupRelicInven" );
	}

	public void OnClickQuestInvenMenu()
    {
		AddPage( "PopupQuest" );
	}

	public void OnClickRecipeMenu()
    {
		AddPage( "PopupRecipe" );
	}

	#endregion

	public Room GetRoom( long uAreaIdx )
	{
		return dictRoom[ uAreaIdx ];
	}

	/// <summary>
	/// The result is the room's position plus a random offset from -18 to 18 on x and y.
	/// MapLocalPosToWorldPos sets z to 1.
	/// </summary>
	public Vector3 GetWorkPositionInRoom( long uAreaIdx )
    {
		Vector3 tWorldPosition = Vector2.zero;

		// 유닛위치 dataset		

			Room work_room = GetRoom( uAreaIdx );
			tWorldPosition = MapLocalPosToWorldPos(work_room.transform.position, new Vector3( GC.GetRandom( -18, 18 ), GC.GetRandom( -18, 18 ), 0f));
		
		return tWorldPosition;
	}


	/// <summary>
	/// Only x and y are added. z is always 1, whatever z the inputs carry.
	/// </summary>
	public Vector3 MapLocalPosToWorldPos( Vector3 _mapWorldPos, Vector3 _localPos )
	{
		return new Vector3( _mapWorldPos.x + _localPos.x ,_mapWorldPos.y + _localPos.y,1);
	}


	/// <summary>
	/// Mute sets both volumes to zero and overrides the saved volumes.
	/// </summary>
	public void SetOptionValue()
	{
		if( GC.option.bMute == true )
		{
			aBgmAudio.volume = 0;
			aEffectAudio.volume = 0;
		}
		else
		{
			aBgmAudio.volume = GC.option.fBgmVolume;
			aEffectAudio.volume = GC.option.fEffectVolume;
		}
	}

	/// <summary>
	/// Battle speed is set to the last entry of listAttackSpd. Neither nAttackSpdIdx nor the saved
	/// PlayerPrefs value changes.
	/// </summary>
	public void GameOver()
    {
		fBattleSpeed = listAttackSpd[listAttackSpd.Count - 1];
		PopupGameOver popup = AddPage( "PopupGameOver" ) as PopupGameOver;
		popup.Init( false );
	}

	public void CallDungeonInfo()
	{
		AddPage( "PopupDungeonInfo" );
	}

	/// <summary>
	/// Messages appear only while the dungeon UI is in battle mode.
	/// </summary>
	private void ShowGameMsg( string strMsg )
	{
		if( GC.eDungeonUIType.Equals( CC.UIActionType.eBattle ) == false )
			return;

		GetGameMsgBox().InitMsg( strMsg );
	}

	/// <summary>
	/// This is a pool like nextBattleText: it returns the first inactive box. Otherwise it clones
	/// listGameMsgBox[0] with the same parent and scale and appends the clone.
	/// </summary>
	private GameMsgBox GetGameMsgBox()
	{
		GameMsgBox gmb = null;
		for( int i=0; i<listGameMsgBox.Count; i++ )
		{
			if( listGameMsgBox[i].gameObject.activeInHierarchy == false )
			{
				return listGameMsgBox[i];
			}
		}
		if( gmb == null )
		{
			GameObject go = GameObject.Instantiate( listGameMsgBox[0].gameObject );
			RectTransform rt = go.transform as RectTransform;
			rt.SetParent( listGameMsgBox[0].transform.parent, false);
			rt.localScale = listGameMsgBox[0].transform.localScale;
			gmb = go.transform.GetComponent<GameMsgBox>();
			listGameMsgBox.Add( gmb );
		}
		return gmb;
	}

	public Area OpenPortal()
    {
		return null;
	}

	/// <summary>
	/// Active cards are hidden first, and each room's border is shown only while it has space
	/// (nMaxBatchMonster above its monster count). The list is then built from monsters with
	/// uBattleArea 0 that are not tortured.
	/// </summary>
	public void RefreshBatchMonsterListSort( bool isInit = true )
	{	
		listUnLocationMonstersAddBattleStat.Clear();

		int widx = 0;// 카드 표기 인데스 임시 저장용

		for( int i=0; i<listBatchMonItem.Count; i++ )
		{
			if(listBatchMonItem[i].gameObject.activeSelf == true)
			{
				listBatchMonItem[i].isClick = false;
				listBatchMonItem[i].gameObject.SetActive(false);
			}
		}

		//방상태를 우선 초기화 시킨다.
		List<Room> listRoom = new List<Room>( dictRoom.Values );
		for(int i=0 ; i< listRoom.Count; i++)
		{
			listRoom[i].scArea.srBuildChk.color = new Color( 0.44705883f, 0, 0);
			listRoom[i].scArea.goBuildChk.SetActive( listRoom[i].nMaxBatchMonster > listRoom[i].nMonsterCntInRoom );
		}

		
        List<CC.PlayerMonsterData> listMonster = GC.GetPlayerMonsterList();
		// The order is reversed before filtering, so the list handed to the sort starts from the
		// end of GC's order.
		listMonster.Reverse();

        List<CC.PlayerMonsterData> listMonLocationFalse = new List<CC.PlayerMonsterData>();
        for (int i=0 ; i< listMonster.Count; i++)
		{
			if(listMonster[i].uBattleArea != 0)//배치유닛은 제외
			{
                continue;
			}

            if (listMonster[i].isTorture == true)//구속중인 몬스터는 배치 제외
            {
                continue;
            }
			listMonLocationFalse.Add(listMonster[i]);
		}

		// Nothing in this method shows the left card again; it stays hidden until other code does.
		if(listMonLocationFalse.Count == 0)
        {
			//배치 가능한 몬스터가 없는 경우 배치 탭의 왼쪽 몬스터 리스트를 안보이게 처리한다.
			itemLeftCard.gameObject.SetActive(false);
		}

		// 적용 되어있는 정렬 순서대로 뿌리기
		listUnLocationMonstersAddBattleStat = SortPlayersMonsters( btTextMonsterBatchSort, isInit, listMonLocationFalse , "monsterBatch");

		// A card counts as clicked if its uID matches nSelectBatchMonsterUID, or otherwise if its
		// index equals nSelectBatchMonsterPos. The position drops to 0 (the leftmost card) after a
		// re-sort or when only one monster remains.
		if( listUnLocationMonstersAddBattleStat.Count == 1 || isInit == false ) // 기본 생성시 처리 ( 선택되어있는 몬스터가 하나일때 and isInit 여부)
        {
			nSelectBatchMonsterPos = 0; // 기본 선택 당 몬스터 ( 좌측부터 )
        }

		for(int i=0 ; i<listUnLocationMonstersAddBattleStat.Count ; i++ )
		{
			// 표기용할 몬스터 붙이기
			ScrollItemPlayerMonster spm = GetBatchMon();
			spm.InitItem( listUnLocationMonstersAddBattleStat[i].data, widx );

			if(nSelectBatchMonsterUID == listUnLocationMonstersAddBattleStat[i].data.uID)
			{
                spm.isClick = true;
			}
			else if( nSelectBatchMonsterPos == widx )
			{
                spm.isClick = true;
			}
			else
			{
                spm.isClick = false;
			}

			widx++;
		}

		// The UID is cleared after the pass, so a requested selection lasts for one refresh only.
		nSelectBatchMonsterUID = 0;
		PlaySoundOneShot( "DropScroll02" );
	}

	public void SortMonsterBatch()
	{
		RefreshBatchMonsterListSort( false );
	}


    /// <summary>
    /// Every placed monster gets uBattleArea 0, and the change is written back to
    /// GC.current.dictMonster. Each affected room's monster list is emptied, with MWUnit added back
    /// only in MWRoom, and fight positions are refreshed. Each non-MW unit is then deactivated,
    /// listAllUnit is cleared, and the card list is rebuilt with isInit true.
    /// </summary>
    public void PlayerMonsterReBatch()
    {
        // 배치 스타일 전체 초기화
        List<CC.PlayerMonsterData> listMonster = GC.GetPlayerMonsterList();

        for (int i = 0; i < listMonster.Count; i++)
        {
            long nAreaIdx = listMonster[i].uBattleArea;
            if (nAreaIdx == 0)
                continue;

            listMonster[i].uBattleArea = 0;
            GC.current.dictMonster[listMonster[i].uID] = listMonster[i];

            // uBattleArea must be a key of dictRoom. A room holding several monsters is cleared
            // and refreshed once for each of them, with the same result.
            if (dictRoom[nAreaIdx].listMonster.Count > 0)
                dictRoom[nAreaIdx].listMonster.Clear();

            if (MWRoom == dictRoom[nAreaIdx])
                dictRoom[nAreaIdx].listMonster.Add(MWUnit);

            dictRoom[nAreaIdx].RefreshFightPosForMonster();
        }

        for (int i = 0; i < listAllUnit.Count; i++)
        {
            if (listAllUnit[i].isMW == true) continue;

            listAllUnit[i].gameObject.SetActive(false);
        }

        nSelectBatchMonsterPos = 0;

        // The clear also drops MW units from listAllUnit, even though they stay active.
        this.listAllUnit.Clear();

        RefreshBatchMonsterListSort();
    }
}
