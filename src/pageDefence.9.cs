/*
 * Applies event command strings to the game state and builds the cards offered in card-select
 * screens. CalcActionEvent splits each "Command,argument" string, dispatches on EventCmd and
 * changes the state reached through GC: the demon lord, the dungeon blueprint, owned monsters,
 * gold, relics and stat totals. After each change it refreshes the matching panel or opens a card
 * list that finishes the action later. Its boolean result is cut short by eRandom and reassigned
 * by ePromoteMonster. The SetRandom* and SetCultureMonster methods fill nCardSelectCnt cards
 * through GetCardSelectItem, taking items from the front of GC's random lists. GetBatchMon pools
 * monster list items, RemoveSelectItemCards empties the card grid, and SetDarkDealerAction resets
 * the dark dealer cards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CC;

public partial class pageDefence : UIMgr
{
    #region CardSelect
    /// <summary>
    /// CalcActionEvent
    /// </summary>
    /// <param name="_aryCmd"></param>
    /// <returns>다음 Event를 처리해야단면 false, return 해야한다면 true</returns>
    public bool CalcActionEvent(string[] _aryCmd)
    {
        // Starts true, so a null array or a run that reaches the end without an eRandom stop or a
        // failed promotion returns true. Only the eRandom and ePromoteMonster cases ever assign
        // it.
        bool bReturn = true;

        // With a null array nothing runs and the method returns true. An empty array skips the
        // loop and also returns true.
        if (_aryCmd == null)
        {
            return bReturn;
        }

        //= Event 처리 (시작)===============================================================================//
        for (int i = 0; i < _aryCmd.Length; i++)
        {
            // Field 0 is an EventCmd member name and field 1, for commands that read it, is the
            // argument. For example, "eGainGold,50" adds 50 gold. A command that reads an argument
            // but has none makes aryCmdSet[1] throw.
            var aryCmdSet = _aryCmd[i].Split(',');


            // Enum.Parse throws on a name that is not in EventCmd, and the int.Parse and
            // float.Parse calls below throw on text that is not a number. Nothing here catches
            // these, so a bad entry ends the whole call after earlier entries have already changed
            // the state. EventCmd members without a case are passed over silently.
            switch ((EventCmd)Enum.Parse(typeof(EventCmd), aryCmdSet[0]))
            {
                // 마왕 leveup
                case EventCmd.eMWLevelUp:
                    {
                        // Taken before any exp is added, then handed to ShowChangeMonster together
                        // with the live data so the before and after values can be shown.
                        PlayerMonsterData origin = GC.current.dataMW.copy;

                        int _num = int.Parse(aryCmdSet[1]);

                        // Grants, in one pass, the exp each level needs from the current level up
                        // to level + _num - 1. For example, at level 3 with argument 2 it adds
                        // CalcNeedExpMonster(3, grade) and then CalcNeedExpMonster(4, grade). The
                        // loop bound reads nLevel on every check.
                        for (int j = (int)GC.current.dataMW.nLevel; j < (int)GC.current.dataMW.nLevel + _num; j++)
                        {
                            GC.AddExpPlayerMonster(GC.current.dataMW, GC.CalcNeedExpMonster(j, GC.current.dataMW.byGrade));
                        }

                        // Spends the banked exp one level at a time, checking against the need for
                        // the current level each time. The loop ends only once nNewExp falls below
                        // the need that CalcNeedExpMonster reports for the current level.
                        while (GC.current.dataMW.nNewExp >= GC.CalcNeedExpMonster(GC.current.dataMW.nLevel, GC.current.dataMW.byGrade))
                        {
                            GC.LevelUpPlayerMonster(GC.current.dataMW, true);
                        }

                        ShowChangeMonster(origin, GC.current.dataMW);
                    }
                    break;

                // Trap, Room Slot 확장
                case EventCmd.eDungeonExpand:
                    {
                        // Takes no argument; extra fields after the name are ignored.
                        GC.PlayerDungeonExpand();
                    }
                    break;



                // 마왕 HP 감소
                case EventCmd.eLoseHP:
                    {
                        // Damage reuses the heal helper by negating the parsed amount. For
                        // example, "eLoseHP,30" calls HealMawangByNumber(-30).
                        GC.HealMawangByNumber(-int.Parse(aryCmdSet[1]));
                    }
                    break;
                // 마왕 HP 감소 (Rate)
                case EventCmd.eLoseHPRate:
                    {
                        // The argument is a float rate and is negated. For example,
                        // "eLoseHPRate,0.2" passes -0.2 to the same rate helper that eHealHPRate
                        // uses.
                        GC.HealMawangByRate(-float.Parse(aryCmdSet[1]));
                    }
                    break;
                // 마왕 HP 회복
                case EventCmd.eHealHP:
                    {
                        GC.HealMawangByNumber(int.Parse(aryCmdSet[1]));
                    }
                    break;
                // 마왕 HP 회복 (Rate)
                case EventCmd.eHealHPRate:
                    {
                        GC.HealMawangByRate(float.Parse(aryCmdSet[1]));
                    }
                    break;
                // 마왕 HP 원상 복귀
                case EventCmd.eHealMaxHP:
                    {
                        // A full restore is the rate heal with a fixed rate of 1, so it takes no
                        // argument.
                        GC.HealMawangByRate(1f);
                    }
                    break;



                // 골드 -
                case EventCmd.eLoseGold:
                    {
                        // Gold is changed directly on GC.nGold by the parsed amount. Gain and loss
                        // are the same field with opposite signs.
                        GC.nGold -= int.Parse(aryCmdSet[1]);
                    }
                    break;
                // 골드 +
                case EventCmd.eGainGold:
                    {
                        GC.nGold += int.Parse(aryCmdSet[1]);
                    }
                    break;



				// 랜덤 유물 획득
				case EventCmd.eGainRelic:
					{
						// Takes no argument; GC chooses the relic.
						GC.AddRandomRelic();
					}
					break;
				// 특정 유물 획득
				case EventCmd.eGainSpecificRelic:
					{
						// The relic is named by its RelicKey member name and granted through this
						// page's GetRelic, not through GC.
						GetRelic((RelicKey)Enum.Parse(typeof(RelicKey), aryCmdSet[1]));
					}
					break;
				// 몬스터 획득
                case EventCmd.eGainMonster:
                    {
                        // Creates one monster from GC.sRandomMonster with true as the last
                        // argument, then refreshes the monster set panel. eRandomGainMonster
                        // instead passes false and shows its own acquire popup.
                        GC.CreateNewPlayerMonster(GC.GetNewPlayerMonsterData(GC.sRandomMonster, 0, -1, null, -1, false, -1), true);
                        SettingUI(UIActionType.eMonsterSet, true);
                    }
                    break;
                // 몬스터 복수 획득
                case EventCmd.eGainMonsters:
                    {
                        // A count of zero or less creates no monsters, but the monster set panel
                        // is still refreshed.
                        int _GainMonsterCount = int.Parse(aryCmdSet[1]);

                        for (int num = 0; num < _GainMonsterCount; num++)
                        {
                            GC.CreateNewPlayerMonster(GC.GetNewPlayerMonsterData(GC.sRandomMonster, 0, -1, null, -1, false, -1), true);
                        }

                        SettingUI(UIActionType.eMonsterSet, true);
                    }
                    break;
				// 몬스터 특정 획득
				case EventCmd.eGainSpecificMonster:
                    {
                        // The argument is a unit sID parsed as a short, not a member name.
                        GC.CreateNewPlayerMonster(GC.GetNewPlayerMonsterData(short.Parse(aryCmdSet[1]), 0L, -1, null, -1, false, -1), true);

                        SettingUI(UIActionType.eMonsterSet, true);
                    }
                    break;
				// 레어 몬스터 복수 획득
				case EventCmd.eGainRareMonster:
					{
						int _GainRareMonsterCount = int.Parse(aryCmdSet[1]);

						for (int num = 0; num < _GainRareMonsterCount; num++)
						{
							// Same loop as eGainMonsters, but each monster is drawn from
							// GC.sRandomRareMonster.
							GC.CreateNewPlayerMonster(GC.GetNewPlayerMonsterData(GC.sRandomRareMonster, 0, -1, null, -1, false, -1), true);
						}

						SettingUI(UIActionType.eMonsterSet, true);
					}
					break;



                // 방 획득
                case EventCmd.eGainRoom:
                    {
                        // The room is appended to listDungeonSetData, the list of rooms waiting to
                        // be placed, rather than written into the dungeon blueprint. Only the
                        // dungeon set panel is refreshed.
                        PlayerAreaData _player = GC.GetNewPlayerRoom(GC.eRandomRoom, -1, -1);
                        GC.listDungeonSetData.Add(_player);

                        SettingUI(UIActionType.eDungeonSet, true);
                    }
                    break;
                // 방 획득 (Trap만)
                case EventCmd.eGainTrap:
                    {
                        // The count is parsed again on every loop check, and the unlocked trap
                        // list is fetched on every pass. Each pass appends one randomly chosen
                        // trap room to the waiting list.
                        for(int num =0; num< int.Parse(aryCmdSet[1]); num++)
                        {
                            List<RoomData> listRoom = BData.GetUnlockRoomByType(RoomType.eTrap);
                            PlayerAreaData _player = GC.GetNewPlayerRoom(listRoom[GC.GetRandom(0, listRoom.Count)].eRoomKey, -1, -1);
                            GC.listDungeonSetData.Add(_player);
                        }

                        SettingUI(UIActionType.eDungeonSet, true);
                    }
                    break;
                // 랜덤 던전에 방 획득 (Trap만)
                case EventCmd.eRandomGainTrap:
                    {
                        // Target areas are chosen in two tiers. First come the empty areas
                        // (eNone). Only when there are none does every area that is neither
                        // eDarkRoad nor a shrine become a target, so traps can overwrite placed
                        // rooms. The blueprint values are copied into a list so they can be
                        // indexed.
                        List<PlayerAreaData> listAreaData = new List<PlayerAreaData>(GC.current.dictAreaBlueprint.Values);

                        List<long> listIndex = new List<long>();

                        for (int j = 0; j < listAreaData.Count; j++)
                        {
                            if (listAreaData[j].eRoomID.Equals(RoomKey.eNone))
                            {
                                listIndex.Add(listAreaData[j].uID);
                            }
                        }
                            
                        if (listIndex.Count == 0)
                        {
                            for (int k = 0; k < listAreaData.Count; k++)
                            {
                                // The empty branch keeps dark roads and shrines out of the
                                // fallback list; only the else branch adds an area.
                                if (listAreaData[k].eRoomID.Equals(RoomKey.eDarkRoad) || BData.GetRoom(listAreaData[k].eRoomID).eRoomType.Equals(RoomType.eShrine))
                                {
                                }
                                else
                                {
                                    listIndex.Add(listAreaData[k].uID);
                                }
                            }
                        }
                            

                        for (int num = 0; num < int.Parse(aryCmdSet[1]); num++)
                        {
                            List<RoomData> listRoom = BData.GetUnlockRoomByType(RoomType.eTrap);

                            // The chosen uID is removed after use, so each trap placed in this
                            // call lands in a different area.
                            long _index = listIndex[GC.GetRandom(0, listIndex.Count)];

                            // CreateNewPlayerRoom writes the newly generated trap room into the
                            // area with this uID in the blueprint.
                            GC.CreateNewPlayerRoom(_index, GC.GetNewPlayerRoom(listRoom[GC.GetRandom(0, listRoom.Count)].eRoomKey, -1, -1));

                            listIndex.Remove(_index);
                        }

                        // The dungeon view is refreshed once, after every trap has been placed.
                        RefreshDungeon();
                    }
                    break;
                // 랜덤 몬스터 획득
                case EventCmd.eRandomGainMonster:
                    {
                        // Each created monster's returned uID is looked up so all of them can be
                        // shown together in one ShowAcquireMonster popup.
                        int _count = int.Parse(aryCmdSet[1]);

                        List<PlayerMonsterData> _listAcquireMonster = new List<PlayerMonsterData>();

                        for (int num = 0; num < _count; num++)
                        {
                            _listAcquireMonster.Add(GC.GetPlayerMonster(GC.CreateNewPlayerMonster(GC.GetNewPlayerMonsterData(GC.sRandomMonster, 0, -1, null, -1, false, -1), false)));
                        }

                        ShowAcquireMonster(_listAcquireMonster);
                    }
                    break;
                // 특정 방 획득
                case EventCmd.eGainSpecificRoom:
                    {
                        // The room is named by its RoomKey member name. Like eGainRoom, it goes to
                        // the waiting list and not into the blueprint.
                        PlayerAreaData _player = GC.GetNewPlayerRoom((RoomKey)Enum.Parse(typeof(RoomKey), aryCmdSet[1]), -1, -1);
                        GC.listDungeonSetData.Add(_player);

                        SettingUI(UIActionType.eDungeonSet, true);
                    }
                    break;



                // 방 봉인 (n개)
                case EventCmd.eSealRoom:
                    {
                        // Each pass rebuilds the candidate list from the current blueprint and
                        // seals one random area. The loop stops early once no candidate remains.
                        int _seal = int.Parse(aryCmdSet[1]);

                        for (int num = 0; num < _seal; num++)
                        {
                            List<PlayerAreaData> listAreaData = new List<PlayerAreaData>(GC.current.dictAreaBlueprint.Values);

                            List<long> listIndex = new List<long>();

                            for (int j = 0; j < listAreaData.Count; j++)
                            {
                                // Empty areas (eNone) and the demon lord's room (value 0) are
                                // skipped. Only usable rooms can be sealed.
                                if (listAreaData[j].eRoomID != RoomKey.eNone && listAreaData[j].eRoomID != 0 && listAreaData[j].isUsable == true)
                                {
                                    listIndex.Add(listAreaData[j].uID);
                                }
                            }

                            if (listIndex.Count == 0)
                            {
                                break;
                            }
                            else
                            {
                                PlayerAreaData data = GC.GetPlayerAreaData(listIndex[GC.GetRandom(0, listIndex.Count)]);
                                // A room is sealed by setting nDisuseTimes to 1. The data is then
                                // stored back under its uID so the dictionary entry holds the
                                // change whatever object GetPlayerAreaData returned.
                                data.nDisuseTimes = 1;
                                GC.current.dictAreaBlueprint[data.uID] = data;
                            }
                        }
                    }
                    break;
                // 던전의 방을 선택하여 같은 Trap / Room 방으로 변경
                case EventCmd.eChangeRoom:
                    {
                        // The interactive variants only open the player's card list in the
                        // matching CardCmd mode. The room is actually changed later, when a card
                        // is picked, not during this call.
                        SettingUI(UIActionType.eViewCardList, true);
                        InitPlayerCardList(CardCmd.eRoomChange);
                    }
                    break;
                // 던전에 아무 방을 랜덤으로 변경
                case EventCmd.eChangeRandRoom:
                    {
                        // Each pass replaces one random placed room (not eNone and not 0) with a
                        // random room type. The old room's total exp is carried over through
                        // GetAccuRoomExp.
                        int _change = int.Parse(aryCmdSet[1]);

                        for (int num = 0; num < _change; num++)
                        {
                            List<PlayerAreaData> listAreaData = new List<PlayerAreaData>(GC.current.dictAreaBlueprint.Values);

                            List<long> listIndex = new List<long>();

                            for (int j = 0; j < listAreaData.Count; j++)
                            {
                                if (listAreaData[j].eRoomID != RoomKey.eNone && listAreaData[j].eRoomID != 0)
                                {
                                    listIndex.Add(listAreaData[j].uID);
                                }
                            }

                            if (listIndex.Count == 0)
                            {
                                break;
                            }
                            else
                            {
                                PlayerAreaData data = GC.GetPlayerAreaData(listIndex[GC.GetRandom(0, listIndex.Count)]);

                                PlayerAreaData _newData = GC.GetNewPlayerRoom(GC.eRandomRoom, -1, -1);
                                // The carried exp is added to the new room before it is placed, so
                                // a high-level room does not come back at the base level.
                                _newData.nNewExp += GC.GetAccuRoomExp(data);

                                // Leveling runs only for room types whose base nExp is above 0;
                                // rooms with 0 never level here. For example, with 150 carried exp
                                // and a need of 100 at the current level, at least one
                                // LevelUpPlayerRoom runs, and the check is repeated after each
                                // one.
                                while (BData.GetRoom(_newData.eRoomID).nExp > 0 && GC.CalcNeedExpRoom(_newData.eRoomID, (int)_newData.nLevel) <= _newData.nNewExp)
                                {
                                    GC.LevelUpPlayerRoom(_newData);
                                }

                                // Overwrites the chosen area's uID with the newly built room data.
                                GC.CreateNewPlayerRoom(data.uID, _newData);
                            }
                        }

                        RefreshDungeon();
                        // Runs after RefreshDungeon so the coroutine sees the changed rooms.
                        // No rollback: the finished event goes on to the tree.
                        StartCoroutine(ViewBatchRoomMonster(false));
                    }
                    break;
                // 던전에 배치된 방을 파괴
                case EventCmd.eDestroyRoom:
                    {
                        // Opens the card list in room-destroy mode; the player's pick carries out
                        // the removal later.
                        SettingUI(UIActionType.eViewCardList, true);
                        InitPlayerCardList(CardCmd.eRoomDestroy);
                    }
                    break;
                // 던전에 배치된 방 중 아무방을 파괴
                case EventCmd.eDestroyRandRoom:
                    {
                        // Each pass rebuilds the candidates from the blueprint and removes one
                        // random placed room with RemovePlayerArea(uid, true). It stops early when
                        // no candidate remains, and the view is refreshed once at the end.
                        int _change = int.Parse(aryCmdSet[1]);

                        for (int num = 0; num < _change; num++)
                        {
                            List<PlayerAreaData> listAreaData = new List<PlayerAreaData>(GC.current.dictAreaBlueprint.Values);

                            List<long> listIndex = new List<long>();

                            for (int j = 0; j < listAreaData.Count; j++)
                            {
                                if (listAreaData[j].eRoomID != RoomKey.eNone && listAreaData[j].eRoomID != 0)
                                {
                                    listIndex.Add(listAreaData[j].uID);
                                }
                            }

                            if (listIndex.Count == 0)
                            {
                                break;
                            }
                            else
                            {
                                GC.RemovePlayerArea(listIndex[GC.GetRandom(0, listIndex.Count)], true);
                            }
                        }
                        RefreshDungeon();
                    }
                    break;



                // Room 레벨업 카드 생성
                case EventCmd.eUpgradeRoom:
                    {
                        // Opens the room upgrade panel, passing the BData string for key "UI0100"
                        // as its text.
                        string _text = BData.GetStrings("UI0100");

                        SettingUI(UIActionType.eRoomUpgrade, true, _text);
                    }
                    break;
                // 던전에 배치된 방 중 아무방을 레벨업
                case EventCmd.eUpgradeRandRoom:
                    {
                        // Each pass upgrades one random room. Candidates are placed rooms, not
                        // eNone and not 0, whose isUpgradable flag is false.
                        int _change = int.Parse(aryCmdSet[1]);

                        for (int num = 0; num < _change; num++)
                        {
                            List<PlayerAreaData> listAreaData = new List<PlayerAreaData>(GC.current.dictAreaBlueprint.Values);

                            List<long> listIndex = new List<long>();

                            for (int j = 0; j < listAreaData.Count; j++)
                            {
                                if (listAreaData[j].eRoomID != RoomKey.eNone && listAreaData[j].eRoomID != 0 && listAreaData[j].isUpgradable == false)
                                {
                                    listIndex.Add(listAreaData[j].uID);
                                }
                            }

                            if (listIndex.Count == 0)
                            {
                                break;
                            }
                            else
                            {
                                GC.UpgradePlayerAreaRoom(GC.GetPlayerAreaData(listIndex[GC.GetRandom(0, listIndex.Count)]));
                            }
                        }
                    }
                    break;



                // 몬스터 변경 카드 생성
                case EventCmd.eChangeMonster:
                    {
                        // Opens the card list in monster-change mode; the change happens when a
                        // card is picked.
                        SettingUI(UIActionType.eViewCardList, true);
                        InitPlayerCardList(CardCmd.eMonChange);                        
                    }
                    break;
                // 배치된 몬스터를 랜덤 변경
                case EventCmd.eChangeRandMonster:
                    {
                        // For each pass, a random monster from GetPlayerMonsterList(true) becomes
                        // a random unit from BData.listUnlockMonster. Nothing excludes a monster
                        // changed in an earlier pass, so the same one can be changed twice.
                        List<UnitData> listUnit = BData.listUnlockMonster;
                        int _change = int.Parse(aryCmdSet[1]);
                        for (int num = 0; num < _change; num++)
                        {
                            List<PlayerMonsterData> _listMon = GC.GetPlayerMonsterList(true);

                            if (_listMon.Count == 0)
                            {
                                break;
                            }

                            PlayerMonsterData _data = GC.GetPlayerMonster(_listMon[GC.GetRandom(0, _listMon.Count)].uID);

                            GC.ChangePlayerMonster(_data, listUnit[GC.GetRandom(0, listUnit.Count)].sID);
                        }
                        // The placed monster display is refreshed once, after every pass.
                        RefreshBatchMonster();
                    }
                    break;
                // 몬스터 파괴 카드 생성
                case EventCmd.eDestroyMonster:
                    {
                        SettingUI(UIActionType.eViewCardList, true);
                        InitPlayerCardList(CardCmd.eMonDestroy);                        
                    }
                    break;
                // 배치된 몬스터 중 1마리를 파괴
                case EventCmd.eDestroyRandMonster:
                    {
                        // Each pass removes one random monster from GetPlayerMonsterList(true). It
                        // stops early when the list is empty, and the placed monster display is
                        // refreshed once afterwards.
                        int _change = int.Parse(aryCmdSet[1]);
                        for (int num = 0; num < _change; num++)
                        {
                            List<PlayerMonsterData> _listMon = GC.GetPlayerMonsterList(true);

                            if (_listMon.Count == 0)
                            {
                                break;
                            }

                            GC.RemovePlayerMonster(_listMon[GC.GetRandom(0, _listMon.Count)].uID, true);
                        }
                        RefreshBatchMonster();
                    }
                    break;
                // 몬스터 강화 카드 생성
                case EventCmd.eUpgradeMonster:
                    {
                        // Opens the card list in monster-upgrade mode for the player to pick a
                        // target.
                        SettingUI(UIActionType.eViewCardList, true);
                        InitPlayerCardList(CardCmd.eMonUpgrade);
                    }
                    break;
                // 배치된 몬스터 중 1마리를 강화
                case EventCmd.eUpgradeRandMonster:
                    {
                        // Each pass upgrades one random monster whose nLevel is exactly 0. It
                        // stops when no such monster is left.
                        int _change = int.Parse(aryCmdSet[1]);
                        for (int num = 0; num < _change; num++)
                        {
                            List<PlayerMonsterData> _listMon = GC.GetPlayerMonsterList(true);
                            List<long> _listMonUID = new List<long>();
                            for (int k = 0; k < _listMon.Count; k++)
                            {
                                if (_listMon[k].nLevel == 0)
                                {
                                    _listMonUID.Add(_listMon[k].uID);
                                }
                            }

                            if (_listMonUID.Count == 0)
                            {
                                break;
                            }

                            GC.UpgradePlayerMonster(_listMonUID[GC.GetRandom(0, _listMonUID.Count)]);
                        }
                    }
                    break;
                // 전체 Trap 방을 강화
                case EventCmd.eUpgradeTrapAll:
                    {
                        // Every blueprint area whose room type is eTrap gets one
                        // UpgradePlayerAreaRoom call; all other areas are left unchanged.
                        List<PlayerAreaData> listAreaData = new List<PlayerAreaData>(GC.current.dictAreaBlueprint.Values);

                        for (int j = 0; j < listAreaData.Count; j++)
                        {
                            if (BData.GetRoom(listAreaData[j].eRoomID).eRoomType == RoomType.eTrap)
                            {
                                GC.UpgradePlayerAreaRoom(listAreaData[j]);
                            }
                        }
                    }
                    break;
                // 전체 몬스터 강화
                case EventCmd.eUpgradeMonsterAll:
                    {
                        // Sets bUpgrade on every monster in GetPlayerMonsterList(true) and writes
                        // each one back into dictMonster under its uID.
                        List<PlayerMonsterData> _listMon = GC.GetPlayerMonsterList(true);
                        for (int k = 0; k < _listMon.Count; k++)
                        {
                            PlayerMonsterData _data = GC.GetPlayerMonster(_listMon[k].uID);
                            _data.bUpgrade = true;
                            GC.current.dictMonster[_data.uID] = _data;
                        }
                    }
                    break;


                // 마왕 최대 체력 감소
                case EventCmd.eLoseMaxHP:
                    {
                        // Max HP changes go through AddMWStat with BuffKey.eHP, and the amount is
                        // negated for a loss. eGainMaxHP, eGainAtk and eGainDef add positive
                        // amounts to their own keys.
                        GC.AddMWStat(BuffKey.eHP, -int.Parse(aryCmdSet[1]));
                    }
                    break;
                // 마왕 최대 체력 증가
                case EventCmd.eGainMaxHP:
                    {
                        GC.AddMWStat(BuffKey.eHP, int.Parse(aryCmdSet[1]));
                    }
                    break;
                // 마왕 공격력 증가
                case EventCmd.eGainAtk:
                    {
                        GC.AddMWStat(BuffKey.eAttack, int.Parse(aryCmdSet[1]));
                    }
                    break;
                // 마왕 방어력 증가
                case EventCmd.eGainDef:
                    {
                        GC.AddMWStat(BuffKey.eDefence, int.Parse(aryCmdSet[1]));
                    }
                    break;



                // 랜덤 실행
                case EventCmd.eRandom:
                    {
                        // The argument is the chance to continue. A roll at or above it returns
                        // false at once and skips every later command in this array. For example,
                        // with "eRandom,0.3" a roll of 0.5 stops here, while a roll of 0.1 goes on
                        // to the next command.
                        if (GC.GetRandom(0.0f, 1.0f) >= float.Parse(aryCmdSet[1]))
                        {
                            bReturn = false;
                            return bReturn;
                        }

                    }
                    break;
                // 제단 획득
                case EventCmd.eShrine:
                    {
                        // The shrine is named by its RoomKey member. The target area is chosen
                        // with the same two tiers as eRandomGainTrap: an empty area first,
                        // otherwise any area that is neither a dark road nor a shrine.
                        RoomKey key = (RoomKey)Enum.Parse(typeof(RoomKey), aryCmdSet[1]);

                        List<PlayerAreaData> listAreaData = new List<PlayerAreaData>(GC.current.dictAreaBlueprint.Values);

                        List<long> listIndex = new List<long>();

                        for (int j = 0; j < listAreaData.Count; j++)
                        {
                            if (listAreaData[j].eRoomID.Equals(RoomKey.eNone))
                            {
                                listIndex.Add(listAreaData[j].uID);
                            }
                        }

                        if (listIndex.Count == 0)
                        {
                            for (int k = 0; k < listAreaData.Count; k++)
                            {
                                if (listAreaData[k].eRoomID.Equals(RoomKey.eDarkRoad) || BData.GetRoom(listAreaData[k].eRoomID).eRoomType.Equals(RoomType.eShrine))
                                {
                                }
                                else
                                {
                                    listIndex.Add(listAreaData[k].uID);
                                }
                            }
                        }

                        // The shrine is placed in one random target area. The returned data is
                        // shown in ShowAcquireRoom after the dungeon view refreshes.
                        PlayerAreaData _player = GC.CreateNewPlayerRoom(listIndex[GC.GetRandom(0, listIndex.Count)], GC.GetNewPlayerRoom(key, -1, -1));

                        RefreshDungeon();

                        ShowAcquireRoom(_player);
                    }
                    break;
                // 랜덤 제단
                case EventCmd.eRandomShrine:
                    {
                        // Like eShrine, but the shrine type is drawn at random from the unlocked
                        // shrine rooms.
                        List<RoomData> listRoom = BData.GetUnlockRoomByType(RoomType.eShrine);
                        RoomData _data = listRoom[GC.GetRandom(0, listRoom.Count)];

                        List<PlayerAreaData> listAreaData = new List<PlayerAreaData>(GC.current.dictAreaBlueprint.Values);

                        List<long> listIndex = new List<long>();

                        for (int j = 0; j < listAreaData.Count; j++)
                        {
                            if (listAreaData[j].eRoomID.Equals(RoomKey.eNone))
                            {
                                listIndex.Add(listAreaData[j].uID);
                            }
                        }

                        if (listIndex.Count == 0)
                        {
                            for (int k = 0; k < listAreaData.Count; k++)
                            {
                                if (listAreaData[k].eRoomID.Equals(RoomKey.eDarkRoad) || BData.GetRoom(listAreaData[k].eRoomID).eRoomType.Equals(RoomType.eShrine))
                                {
                                }
                                else
                                {
                                    listIndex.Add(listAreaData[k].uID);
                                }
                            }
                        }

                        PlayerAreaData _player = GC.CreateNewPlayerRoom(listIndex[GC.GetRandom(0, listIndex.Count)], GC.GetNewPlayerRoom(listRoom[GC.GetRandom(0, listRoom.Count)].eRoomKey, -1, -1));

                        RefreshDungeon();

                        ShowAcquireRoom(_player);
                    }
                    break;



                // 호박석 랜덤 획득
                case EventCmd.eGainAmber:
                    {
                        float _per = UnityEngine.Random.Range(0f, 1f);

                        // Weighted pool: 3 entries for Perfect, 5 for Flawed and 2 for Cursed
                        // amber. With nothing banned that is 10 entries, giving 30%, 50% and 20%.
                        // Banned kinds are left out, so banning Flawed gives 3:2, which is 60% and
                        // 40%.
                        List<RelicKey> _list = new List<RelicKey>();

                        if (GC.current.listBanRelic.Contains(RelicKey.ePerfectAmber) == false)
                        {
                            for (int k = 0; k < 3; k++)
                            {
                                _list.Add(RelicKey.ePerfectAmber);
                            }
                        }

                        if (GC.current.listBanRelic.Contains(RelicKey.eFlawedAmber) == false)
                        {
                            for (int k = 0; k < 5; k++)
                            {
                                _list.Add(RelicKey.eFlawedAmber);
                            }
                        }

                        if (GC.current.listBanRelic.Contains(RelicKey.eCursedAmber) == false)
                        {
                            for (int k = 0; k < 2; k++)
                            {
                                _list.Add(RelicKey.eCursedAmber);
                            }
                        }

                        // When all three ambers are banned the pool is empty and no relic is
                        // granted. Unity's int Random.Range excludes its upper bound, so every
                        // pool entry can be drawn.
                        if (_list.Count > 0)
                        {
                            GetRelic(_list[UnityEngine.Random.Range(0, _list.Count)]);
                        }
                    }
                    break;



                // 몬스터 승급
                case EventCmd.ePromoteMonster:
                    {
                        SettingUI(UIActionType.eViewCardList, true);

                        // Range(0, 100) returns 0 to 99, so the test passes for 70 of the 100
                        // values. On success the promote list opens; on failure the destroy list
                        // opens and the result becomes false. Unlike eRandom, a failure does not
                        // stop the loop, so later commands still run.
                        bReturn = UnityEngine.Random.Range(0, 100) < 70;

                        if (bReturn)
                        {
                            InitPlayerCardList(CardCmd.eMonPromote);
                        }
                        else
                        {
                            InitPlayerCardList(CardCmd.eMonDestroy);
                        }
                    }
                    break;



                // 모든 몬스터에게 장비 1개 장착 (장비가 비어있는 몬스터에게 장비 부여)
                case EventCmd.eEquipAllMonster:
                    {
                        List<PlayerMonsterData> _listMon = GC.GetPlayerMonsterList(true);
                        for(int j =0; j< _listMon.Count; j++)
                        {
                            // Monsters that already have any equipment are skipped. Each monster
                            // with none gets exactly one newly created piece.
                            if(_listMon[j].listNewEquipment.Count > 0)
                            {
                                continue;
                            }
                            GC.AddMonsterEquipment(_listMon[j], GC.CreateNewPlayerEquipment(false));
                        }
                    }
                    break;

                // 장비 뽑기 1장 추가 획득
                case EventCmd.eGainEquip:
                    {
                        // Queues one more card selection entry on GC.listCardSelector, in the same
                        // "Command,argument" form that this method parses.
                        GC.listCardSelector.Add("eEquipment,3");
                    }
                    break;
                // 레어 장비 뽑기 1장 추가 획득
                case EventCmd.eGainRareEquip:
                    {
                        GC.listCardSelector.Add("eRareEquipment,3");
                    }
                    break;



                // 몬스터 레벨업 강제 (Event 정찰병 로렌스)
                case EventCmd.eMonsterLevel:
                    {
                        // For each placed monster, each of the _level passes adds the exp needed
                        // at the monster's current level and then calls LevelUpPlayerMonster. The
                        // need is recomputed from nLevel on every pass, so it follows the level
                        // reached after the previous pass.
                        int _level = int.Parse(aryCmdSet[1]);
                        List<PlayerMonsterData> _listMon = GC.GetPlayerMonsterList(true);
                        for (int j = 0; j < _listMon.Count; j++)
                        {
                            for (int num = 0; num < _level; num++)
                            {
                                _listMon[j].nNewExp += GC.CalcNeedExpMonster(_listMon[j].nLevel, _listMon[j].byGrade);
                                GC.LevelUpPlayerMonster(_listMon[j], true);
                            }
                        }
                    }
                    break;



                // 모든 몬스터 체력 증가
                case EventCmd.eMonsterHP:
                    {
                        // Monster and trap stat commands add the parsed float to a running total
                        // through GC.AddFloat. Flat and Rate forms use separate ValueKeys, so each
                        // adds only to its own total.
                        GC.AddFloat(ValueKey.eMonsterHP, float.Parse(aryCmdSet[1]));
                    }
                    break;
                // 모든 몬스터 체력 증가 Rate
                case EventCmd.eMonsterHPRate:
                    {
                        GC.AddFloat(ValueKey.eMonsterHPRate, float.Parse(aryCmdSet[1]));
                    }
                    break;
                // 모든 몬스터 공격력 증가
                case EventCmd.eMonsterATK:
                    {
                        GC.AddFloat(ValueKey.eMonsterATK, float.Parse(aryCmdSet[1]));
                    }
                    break;
                // 모든 몬스터 공격력 증가 Rate
                case EventCmd.eMonsterATKRate:
                    {
                        GC.AddFloat(ValueKey.eMonsterATKRate, float.Parse(aryCmdSet[1]));
                    }
                    break;
                // 모든 몬스터 방어력 증가
                case EventCmd.eMonsterDEF:
                    {
                        GC.AddFloat(ValueKey.eMonsterDEF, float.Parse(aryCmdSet[1]));
                    }
                    break;
                // 모든 몬스터 방어력 증가 Rate
                case EventCmd.eMonsterDEFRate:
                    {
                        GC.AddFloat(ValueKey.eMonsterDEFRate, float.Parse(aryCmdSet[1]));
                    }
                    break;


                // 함정 데미지 증가
                case EventCmd.eTrapDamage:
                    {
                        // Same accumulation as the monster stats, applied to the trap damage
                        // totals.
                        GC.AddFloat(ValueKey.eTrapDamage, float.Parse(aryCmdSet[1]));
                    }
                    break;
                // 함정 데미지 증가 Rate
                case EventCmd.eTrapDamageRate:
                    {
                        GC.AddFloat(ValueKey.eTrapDamageRate, float.Parse(aryCmdSet[1]));
                    }
                    break;



                // 보유 유물 중 일부 파괴
                case EventCmd.eDestroyRelic:
                    {
                        // Each pass copies the owned relic keys and removes one at random. It
                        // stops early once no relic is left.
                        int _change = int.Parse(aryCmdSet[1]);

                        for (int num = 0; num < _change; num++)
                        {
                            List<RelicKey> _listRelic = new List<RelicKey>(GC.current.dictRelic.Keys);

                            if (_listRelic.Count == 0)
                            {
                                break;
                            }

                            GC.RemoveRelic(_listRelic[GC.GetRandom(0, _listRelic.Count)]);
                        }
                    }
                    break;
                        }
            }
            //= Event 처리 (종료) ==============================================================================//

        return bReturn;
    }


    /// <summary>
    /// Reuses the first inactive item in listBatchMonItem if there is one. Only when every item is
    /// active does it clone listBatchMonItem[0] and add the clone to the pool. The list must
    /// already hold at least one item to serve as the template.
    /// </summary>
    private ScrollItemPlayerMonster GetBatchMon()
    {
        ScrollItemPlayerMonster _item = null;

        for (int i = 0; i < listBatchMonItem.Count; i++)
        {
            if(listBatchMonItem[i].gameObject.activeSelf == false)
            {
                return listBatchMonItem[i];
            }
        }

        // The template is active at this point, because every item was active, so the clone starts
        // active as well.
        GameObject _obj = GameObject.Instantiate(listBatchMonItem[0].gameObject);
        RectTransform _rt = _obj.transform as RectTransform;
        // Passing false to SetParent keeps the clone's local values instead of its world position.
        // It is then given unit scale and the template's local position.
        _rt.SetParent(listBatchMonItem[0].transform.parent, false);
        _rt.localScale = Vector2.one;
        _rt.localPosition = listBatchMonItem[0].transform.localPosition;


        _item = _obj.GetComponent<ScrollItemPlayerMonster>();

        listBatchMonItem.Add(_item);


        return _item;
    }



    /// <summary>
    /// Fills every card slot with the same egg card, using egg 1's name as both the title and the
    /// second text, with the MonsterDeck sprite.
    /// </summary>
    public void SetRandomEgg()
    {
        for (int i = 0; i < nCardSelectCnt; i++)
        {
            GetCardSelectItem().InitSimpleCard(CardCmd.eEgg
                                               , BData.GetEgg(1).strName
                                               , BData.GetEgg(1).strName
                                               , BData.GetEgg(1).strDesc
                                               , ResourceMgr.GetEtcSprite("MonsterDeck"), GC.vBuildDeckCardSize
                                               , 1.0f);

        }
    }

    /// <summary>
    /// Only eRelic and eRareRelic pick a source list; any other command leaves the list empty and
    /// no card is made. Every card is created as CardCmd.eRelic, even when the source is the boss
    /// relic list.
    /// </summary>
    public void SetRandomRelic(CardCmd eCmd)
    {
        List<RelicKey> _listRelic = new List<RelicKey>();

        if (eCmd == CardCmd.eRelic)
        {
            _listRelic = GC.listRandomRelic;
        }
        else if (eCmd == CardCmd.eRareRelic)
        {
            _listRelic = GC.listRandomBossRelic;
        }

        for (int i = 0; i < nCardSelectCnt; i++)
        {
            // Returns as soon as the source list runs out, so fewer than nCardSelectCnt cards can
            // be made.
            if (_listRelic.Count < 1)
            {
                return;
            }

            GetCardSelectItem().InitRelicCard(CardCmd.eRelic, _listRelic[0]);
            // Cards take entries from the front of the list obtained from GC and remove them, so
            // entries come in list order and none repeats within this call.
            _listRelic.RemoveAt(0);
        }
    }

    /// <summary>
    /// Same front-of-list consumption as SetRandomRelic, applied to GC.listRandomRoom; each key is
    /// turned into a new room for its card.
    /// </summary>
    public void SetRandomRoomCard()
    {
        List<RoomKey> _listRoom = GC.listRandomRoom;

        for (int i = 0; i < nCardSelectCnt; i++)
        {
            if (_listRoom.Count < 1)
            {
                return;
            }
            GetCardSelectItem().InitRoomCard(CardCmd.eRoom, GC.GetNewPlayerRoom(_listRoom[0], -1, -1));
            _listRoom.RemoveAt(0);
        }
    }

    public void SetRandomBattleReward()
    {
        // Weighted bag of card kinds: 4 eRoom, 3 eEgg, and one each of MonCompose, MWCompose,
        // Equipment and Book, plus one Prisoner when the prison is not full. That makes 11 or 12
        // entries. On the first draw with 12 entries, a room card has a 4/12 chance.
        List<CardCmd> _listCmd = new List<CardCmd>();
        _listCmd.Add(CardCmd.eRoom);
        _listCmd.Add(CardCmd.eRoom);
        _listCmd.Add(CardCmd.eRoom);
        _listCmd.Add(CardCmd.eRoom);

        _listCmd.Add(CardCmd.eEgg);
        _listCmd.Add(CardCmd.eEgg);
        _listCmd.Add(CardCmd.eEgg);
        _listCmd.Add(CardCmd.eMonCompose);
        _listCmd.Add(CardCmd.eMWCompose);
        _listCmd.Add(CardCmd.eEquipment);
        _listCmd.Add(CardCmd.eBook);

        if (bFullPrison == false)
        {
            _listCmd.Add(CardCmd.ePrisoner);
        }
        

        List<RoomKey> _listRoom = GC.listRandomRoom;

        List< BookKey > _listBook = GC.listRandomBook;

        List<short> _listPrisoner = new List<short>();
        // Prisoner candidates are copied from listTempPrisoner and sorted; one is drawn at random
        // if a prisoner card comes up.
        _listPrisoner.AddRange(listTempPrisoner);
        _listPrisoner.Sort();

        // With no book left to offer, the Book entry is removed before any draw so a book card can
        // never come up.
        if (_listBook.Count == 0)
        {
            _listCmd.Remove(CardCmd.eBook);
        }

        for (int i = 0; i < nCardSelectCnt; i++)
        {
            
            // Each slot draws one kind from the bag. The copy removal after the switch lowers that
            // kind's weight for later slots, so rooms can appear up to four times.
            CardCmd _eKey = _listCmd[GC.GetRandom(0, _listCmd.Count)];

            switch (_eKey)
            {
                case CardCmd.ePrisoner:
                    {
                        // Prisoner cards are limited to one per call, because the bag holds a
                        // single Prisoner entry and it is removed here.
                        short _sID = _listPrisoner[GC.GetRandom(0, _listPrisoner.Count)];
                        GetCardSelectItem().InitPrisonerCard(_eKey, _sID);
                        _listCmd.Remove(CardCmd.ePrisoner);
                    }
                    break;
                case CardCmd.eRoom:
                    {
                        // Room cards take the front key of GC.listRandomRoom and remove it, so
                        // repeated room cards show different keys in list order.
                        GetCardSelectItem().InitRoomCard(_eKey, GC.GetNewPlayerRoom(_listRoom[0], -1, -1));
                        _listRoom.RemoveAt(0);
                    }
                    break;
                case CardCmd.eEgg:
                    {
                        GetCardSelectItem().InitSimpleCard(_eKey
                                                            , BData.GetEgg(1).strName
                                                            , BData.GetEgg(1).strName
                                                            , BData.GetEgg(1).strDesc
                                                            , ResourceMgr.GetEtcSprite("MonsterDeck"), GC.vBuildDeckCardSize
                                                            , 1.0f);
                        // Every Egg entry is removed, so at most one egg card appears per call
                        // even though the bag starts with three.
                        while (_listCmd.Contains(_eKey))
                            _listCmd.Remove(_eKey);
                    }
                    break;
                case CardCmd.eMonCompose:
                    {
                        GetCardSelectItem().InitSimpleCard(_eKey
                                                            , BData.GetStrings("UI0144")
                                                            , BData.GetStrings("UI0145")
                                                            , BData.GetStrings("UI0146")
                                                            , ResourceMgr.GetEtcSprite("MonLevelUpIcon"), GC.vComposeCardSize
                                                             , 1.0f);
                    }
                    break;
                case CardCmd.eMWCompose:
                    {
                        GetCardSelectItem().InitSimpleCard(_eKey
                                                            , BData.GetStrings("UI0152")
                                                            , BData.GetStrings("UI0153")
                                                            , BData.GetStrings("UI0154")
                                                            , ResourceMgr.GetEtcSprite("MWLevelUpIcon"), GC.vComposeCardSize
                                                             , 1.0f);
                    }
                    break;
                case CardCmd.eEquipment:
                    {
                        GetCardSelectItem().InitEquipmentCard(_eKey, GC.CreateNewPlayerEquipment(false));
                    }
                    break;
                case CardCmd.eBook:
                    {
                        // The drawn book is removed from the book list, and the Book entry is
                        // dropped from the bag once no books remain.
                        BookKey _key = _listBook[GC.GetRandom(0, _listBook.Count)];
                        GetCardSelectItem().InitBookCard(_eKey, _key);
                        if (_listBook.Contains(_key))
                        {
                            _listBook.Remove(_key);
                        }

                        if (_listBook.Count == 0)
                        {
                            _listCmd.Remove(CardCmd.eBook);
                        }
                    }
                    break;
            }

            // Removes one copy of the drawn kind. For single-entry kinds this takes it out of the
            // bag; for rooms it lowers the count, for example from 4 to 3.
            _listCmd.Remove(_eKey);

        }


        // After the cards are built, owning eUnknowRelic20 grants gold equal to that relic's value
        // converted by GetRelicValue01ToInt.
        if (GC.CheckRelic(RelicKey.eUnknowRelic20) == true)
        {
            AddGold(GC.GetRelicValue01ToInt(RelicKey.eUnknowRelic20));
        }
    }


    /// <summary>
    /// Each slot offers a random monster as an eCulture unit card. Its bUpgrade flag is set when
    /// the eBiography relic is held.
    /// </summary>
    public void SetCultureMonster()
    {
        for (int i = 0; i < nCardSelectCnt; i++)
        {
            short _sID = GC.sRandomMonster;

            if (GC.CheckRelic(RelicKey.eGirlPanties) == true)
            {
                // With eGirlPanties held, draws repeat until the unit type is eMonGirl, so the
                // loop ends only on such a draw. InActiveRelic is then called for that relic.
                while (BData.GetUnit(_sID).eUnitType != UnitType.eMonGirl)
                {
                    _sID = GC.sRandomMonster;
                }

                GC.InActiveRelic(RelicKey.eGirlPanties);
            }

            UnitData _unit = BData.GetUnit(_sID);
            PlayerMonsterData _data = GC.GetNewPlayerMonsterData(_unit.sID, 0, -1, null, -1, true);

            _data.bUpgrade = GC.CheckRelic(RelicKey.eBiography);

            GetCardSelectItem().InitUnitCard(CardCmd.eCulture, _data);
        }

    }

    // 카드 선택 목록 초기화
    private void RemoveSelectItemCards()
    {
        // Clears the tracking list first, then destroys every descendant of the grid, including
        // inactive ones. GetComponentsInChildren also returns the grid's own Transform, so the
        // check keeps the grid itself. Unity's Destroy takes effect at the end of the frame.
        listCardSelectItem.Clear();

        Transform[] _tfs = glgCardSelect.GetComponentsInChildren<Transform>(true);
        if (_tfs != null)
        {
            for (int i = 0; i < _tfs.Length; i++)
            {
                if (_tfs[i] != glgCardSelect.transform)
                {
                    Destroy(_tfs[i].gameObject);
                }
            }
        }
    }
    #endregion


    #region DarkDealer
    /// <summary>
    /// Clears the end flag and hides every action card in listDarkDealerActionCard. It then calls
    /// InitActionCard on nextDarkDealerActionCard three times, in order: consciousness, decadence,
    /// sacrifice.
    /// </summary>
    public void SetDarkDealerAction()
    {
        bDarkDealerEnd = false;

        for (int i = 0; i < listDarkDealerActionCard.Count; i++)
        {
            listDarkDealerActionCard[i].gameObject.SetActive(false);
        }

        nextDarkDealerActionCard.InitActionCard(CardCmd.eConsciousness, BData.GetAction(TaskKey.eConsciousness));
        nextDarkDealerActionCard.InitActionCard(CardCmd.eDecadence, BData.GetAction(TaskKey.eDecadence));
        nextDarkDealerActionCard.InitActionCard(CardCmd.eSacrifice, BData.GetAction(TaskKey.eSacrifice));
    }
    #endregion

}
