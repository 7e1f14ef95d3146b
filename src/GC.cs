/*
 * Static helpers on the partial game-controller class GC, mostly working on the shared save object
 * GC.current and the static balance tables in BData. They cover random rolls, difficulty checks,
 * unlock lists, store pricing and purchase counters, rebirth-store lookups, tooltips, font choice
 * and hero-upgrade picks. Two combine actions consume several owned rooms or monsters and produce
 * one new item that inherits their summed experience. RefreshGlobalBonus recomputes the cached
 * static bonus fields from relics, rooms, books and owned monsters. Those cached values only
 * reflect state as of its last call.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using CodeStage.AntiCheat.ObscuredTypes;

using Random = UnityEngine.Random;


public partial class GC : MonoBehaviour {

    /// <summary>
    /// Uses Unity's integer Random.Range, so nMax is exclusive: GetRandom(0, 3) yields 0, 1 or 2.
    /// Callers pass a list count as nMax to get a valid index.
    /// </summary>
    public static int GetRandom(int nMin, int nMax) {
        return Random.Range(nMin,nMax);
    }
    /// <summary>
    /// Float overload of Unity's Random.Range; for floats both nMin and nMax are inclusive.
    /// </summary>
    public static float GetRandom(float nMin, float nMax)
    {
        return Random.Range(nMin,nMax);
    }

    /// <summary>
    /// Maps grades 1 to 5 onto C, B, A, S and SS. Every other value, including 0, negatives and 6
    /// or higher, falls through to "D".
    /// </summary>
    public static string GetSkillGrade(int nGrade) {
        switch (nGrade)
        {
            case 1:
                return "C";
            case 2:
                return "B";
            case 3:
                return "A";
            case 4:
                return "S";
            case 5:
                return "SS";
        }
        return "D";
    }

    /// <summary>
    /// Returns a difficulty level's fValue only if that level has the same eType as the currently
    /// selected nDifficult and is not above it; otherwise it returns 0. For example, GetStorePrice
    /// asks for level 12, so the price modifier applies only once the current difficulty of that
    /// type has reached 12.
    /// </summary>
    public static float GetDifficultValue(int nLevel)
    {
        if (BData.GetDifficultData(nLevel).eType == BData.GetDifficultData(nDifficult).eType)
        {
            if (nLevel <= nDifficult)
            {
                return BData.GetDifficultData(nLevel).fValue;
            }
        }
        return 0;
    }

    /// <summary>
    /// Uses the same condition as GetDifficultValue, returning it as a flag instead of the level's
    /// fValue.
    /// </summary>
    public static bool CheckDifficult(int nLevel)
    {
        if (BData.GetDifficultData(nLevel).eType == BData.GetDifficultData(nDifficult).eType)
        {
            if (nLevel <= nDifficult)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Reads the level's fExp directly, with no check against the current difficulty.
    /// </summary>
    public static float GetDifficultExp(int nLevel)
    {
        return BData.GetDifficultData(nLevel).fExp;
    }

    /// <summary>
    /// Lazily creates the unlock list on first use. Keys are appended without a duplicate check, so
    /// unlocking the same room twice stores it twice.
    /// </summary>
    public static void AddUserUnlockRoom(CC.RoomKey eKey)
    {
        if (GC.current.listUnlockRoom == null)
        {
            GC.current.listUnlockRoom = new List<CC.RoomKey>();
        }

        GC.current.listUnlockRoom.Add(eKey);
    }

    /// <summary>
    /// Same lazy-create-then-append pattern as the room list, with no duplicate check.
    /// </summary>
    public static void AddUserUnlockRelic(CC.RelicKey eKey)
    {
        if (GC.current.listUnlockRelic == null)
        {
            GC.current.listUnlockRelic = new List<CC.RelicKey>();
        }

        GC.current.listUnlockRelic.Add(eKey);
    }

    /// <summary>
    /// Same lazy-create-then-append pattern, keyed by unit ID.
    /// </summary>
    public static void AddUserUnlockUnit(short sID)
    {
        if (GC.current.listUnlockUnit == null)
        {
            GC.current.listUnlockUnit = new List<short>();
        }

        GC.current.listUnlockUnit.Add(sID);
    }

    /// <summary>
    /// Merges the rooms listed by uID into one new room of type eMain. The new room starts with the
    /// summed accumulated experience of the consumed rooms. It returns silently when the player
    /// cannot afford the current price.
    /// </summary>
    public static void MakeSpecialModiRoom(CC.RoomKey eMain, List<long> listUID)
    {
        if (GC.nRefGold < GC.GetStorePrice(CC.ActionStoreKey.eRoomModi))
        {
            return;
        }

        // The sub rooms and their experience are captured before anything is removed, because the
        // combine display and the experience sum both need them.
        CC.PlayerAreaData[] arrSubD = new CC.PlayerAreaData[listUID.Count];
        long nExp = 0;
        for (int i = 0; i < listUID.Count; ++i)
        {
            arrSubD[i] = GC.GetPlayerAreaData(listUID[i]);
            nExp += GC.GetAccuRoomExp(arrSubD[i]);
        }

        // The price is read before the purchase counter is incremented, so this purchase pays the
        // current price and the next one pays nInc more.
        nGold -= GetStorePrice(CC.ActionStoreKey.eRoomModi);
        AddInt(CC.ValueKey.eStoreBuyRoomModi,1);

        // After nNewExp is set to the pooled experience, AutoLevelUpRoom turns it into levels on
        // the fresh room.
        CC.PlayerAreaData mainD = GC.GetNewPlayerRoom(eMain, -1, -1);
        mainD.nNewExp = nExp;
        AutoLevelUpRoom(mainD);

        // The combine display receives the sub rooms while they still exist; the removals come
        // afterwards.
        pageDefence.obj.ShowCombineRooms(arrSubD, mainD);

        listDungeonSetData.Add(mainD);

        // Each consumed room is removed with the flag false.
        for (int i = 0; i < listUID.Count; ++i)
        {
            GC.RemovePlayerArea(listUID[i], false);
        }

        pageDefence.obj.btnDungeonSet.gameObject.SetActive(false);
        pageDefence.obj.RefreshDungeon();
        pageDefence.obj.WaitAndSettingUIUnder(0f, 0.5f, 2.5f, 1, false, CC.UIActionType.eDungeonSet);

        // Any special room combine marks the eNoSpecialModiRoomSurvival quest as failed.
        GC.SetQuestFail(CC.QuestType.eNoSpecialModiRoomSurvival);
        AddLog(CC.LogKey.eSpecialModiRoomOneGame);
    }

    /// <summary>
    /// Merges owned monsters into a new monster of type sMain. The new monster keeps the main
    /// unit's start skills and gains one random learned skill from each consumed monster. It
    /// returns silently when the player cannot afford the current price.
    /// </summary>
    public static void MakeSpecialModiMonster(short sMain, List<long> listUID)
    {
        if (GC.nRefGold < GC.GetStorePrice(CC.ActionStoreKey.eMonModi))
        {
            return;
        }

        // The seed is set before any of the skill draws below.
        GC.SetRandomSeed(CC.RandomKey.eMonSpecialModiSkill, 0);

        CC.PlayerMonsterData[] arrSubD = new CC.PlayerMonsterData[listUID.Count];
        long nExp = 0;
        for (int i = 0; i < listUID.Count; ++i)
        {
            arrSubD[i] = GetPlayerMonster(listUID[i]);
            nExp += GC.GetAccuMonExp(arrSubD[i]);
        }

        // As with rooms, the current price is charged first, then the counter that raises the next
        // price is incremented.
        nGold -= GetStorePrice(CC.ActionStoreKey.eMonModi);
        AddInt(CC.ValueKey.eStoreBuyMonModi, 1);

        List<CC.SkillKey> listSkill = new List<CC.SkillKey>();

        CC.UnitData ud1 = BData.GetUnit(sMain);
        listSkill.AddRange(ud1.listStartSkill);

        // Only skills that are not among a sub monster's own start skills are candidates from that
        // sub. Example: main start skills [A, B]; sub 1 has [X, C, D] where X is its start skill,
        // so C or D is drawn; a sub holding only start skills adds nothing. The result could be
        // [A, B, D]. A drawn skill can duplicate one already in the list.
        for (int i = 0; i < arrSubD.Length; ++i)
        {
            CC.UnitData ud = BData.GetUnit(arrSubD[i].sID);
            List<CC.SkillKey> listSubSkillID = new List<CC.SkillKey>();
            for (int s = 0; s < arrSubD[i].listSkill.Count; ++s)
            {
                if (!ud.listStartSkill.Contains(arrSubD[i].listSkill[s]))
                {
                    listSubSkillID.Add(arrSubD[i].listSkill[s]);
                }
            }
            if (listSubSkillID.Count > 0)
            {
                listSkill.Add(listSubSkillID[GetRandom(0, listSubSkillID.Count)]);
            }
        }

        // The new monster is built with the pooled experience and levelled, then created, before
        // the subs are removed.
        CC.PlayerMonsterData mainD = GC.GetNewPlayerMonsterData(sMain, 0, -1, listSkill);
        mainD.nNewExp = nExp;
        AutoLevelUpMonster(mainD);
        CreateNewPlayerMonster(mainD, true);

        pageDefence.obj.ShowCombineMonsters(arrSubD, mainD);

        for (int i = 0; i < listUID.Count; ++i)
        {
            GC.RemovePlayerMonster(listUID[i], false);
        }

        pageDefence.obj.RefreshDungeon();
        pageDefence.obj.WaitAndSettingUIUnder(0f, 0.5f, 2.5f, 1, false, CC.UIActionType.eMonsterSet);

        GC.AddLog(CC.LogKey.eSpecialModiMonOneGame);
    }

    /// <summary>
    /// Rebuilds every cached global bonus from scratch. Each field is first reset to its neutral
    /// value: 1 for multipliers, 0 for counts and chances, false for flags. Room, relic, book and
    /// owned-monster contributions are then layered on top. It must be re-run after any of those
    /// change.
    /// </summary>
    public static void RefreshGlobalBonus()
    {
        // The three trap damage factors multiply. Example: Spanner 0.2, Rose 0.1, trap rate 0.5
        // gives 1.2 × 1.1 × 1.5 = 1.98.
        GC.fTrapBonusDmgRate = (1 + GC.GetRelicValue02(CC.RelicKey.eSpanner)) * (1 + GC.GetRelicValue01(CC.RelicKey.eRose)) * (1 + GetFloat(CC.ValueKey.eTrapDamageRate));
        GC.fTrapBonusDmg = GetFloat(CC.ValueKey.eTrapDamage);
        GC.fUnitBonusHP = GC.GetFloat(CC.ValueKey.eMonsterHP);
        GC.fUnitBonusHPRate = 1 + GC.GetFloat(CC.ValueKey.eMonsterHPRate);
        GC.fUnitBonusAtk = GC.GetFloat(CC.ValueKey.eMonsterATK);
        GC.fUnitBonusAtkRate = 1 + GC.GetFloat(CC.ValueKey.eMonsterATKRate);
        GC.fUnitBonusDef = GC.GetFloat(CC.ValueKey.eMonsterDEF);
        GC.fUnitBonusDefRate = 1 + GC.GetFloat(CC.ValueKey.eMonsterDEFRate);
        GC.fUnitBonusSpd = 1f;
        fBattleUnitExpBonus = GetRelicValue01(CC.RelicKey.eCursedAmber) + GetRelicValue01(CC.RelicKey.eFlawedAmber) + GetRelicValue01(CC.RelicKey.ePerfectAmber) + GetRelicValue01(CC.RelicKey.eFriendshipSeal);
        fShockStunChance = GetRelicValue01(CC.RelicKey.eShockAddStun);
        GC.fHeroBonusSpd = 1f;
        GC.fRechargeManaSpd = 1f;
        GC.fMonGiantBonusAtk = 1f;
        GC.fPoisonDmgInc = 1f;
        GC.fShockBonusDmg = 1f;
        GC.fHeroReduceAtk = 1f;
        GC.fHeroReduceHP = 1f;
        GC.nDungeonMaxSoul = 0;
        GC.nDungeonPrisoner = 0;
        GC.fSoulCollectChance = 0;
        GC.nDungeonVisitGold = 0;
        GC.fJailBreakChance = 0;
        GC.bHaveAlter = false;
        GC.bHavePrison = false;

        List<CC.PlayerAreaData> listArea = new List<CC.PlayerAreaData>(current.dictAreaBlueprint.Values);

        // Index 0 counts fight rooms, 1 function, 2 trap and 3 shrine. The array is replaced on
        // each call.
        GC.arrRoomCount = new int[4];

        for (int i = 0; i < listArea.Count; ++i)
        {
            // Lounge, Operation and Tailwind contributions add up across rooms. Altar and prison
            // variants assign instead, so when several are built, the last one in dictionary order
            // decides the value.
            switch (listArea[i].eRoomID)
            {
                case CC.RoomKey.eLounge:
                    GC.fUnitBonusAtk += listArea[i].fValue1;
                    GC.fUnitBonusDef += listArea[i].fValue2;
                    break;
                case CC.RoomKey.eOpertaion:
                    GC.fTrapBonusDmg += listArea[i].fValue1;
                    break;
                case CC.RoomKey.eTailwind:
                    GC.fUnitBonusSpd += listArea[i].fValue1;
                    break;
                case CC.RoomKey.eFrostwind:
                    // Each Frostwind multiplies hero speed by 1 − fValue1, floored at 0.1 per
                    // room. Two rooms at 0.3 give 0.7 × 0.7 = 0.49.
                    GC.fHeroBonusSpd *= Mathf.Max(0.1f, 1f - listArea[i].fValue1);
                    break;
                case CC.RoomKey.eAltar:
                case CC.RoomKey.eAltarUpg1:
                case CC.RoomKey.eAltarUpg2:
                case CC.RoomKey.eAltarUpg3:
                    GC.fSoulCollectChance = listArea[i].fValue1;
                    GC.nDungeonMaxSoul = (int)listArea[i].fValue2;
                    break;
                case CC.RoomKey.ePrison:
                case CC.RoomKey.ePrisonUpg1:
                case CC.RoomKey.ePrisonUpg2:
                case CC.RoomKey.ePrisonUpg3:
                    GC.nDungeonPrisoner = (int)listArea[i].fValue1;
                    GC.fJailBreakChance = listArea[i].fValue2;
                    break;
                case CC.RoomKey.ePrisonWork1:
                case CC.RoomKey.ePrisonWork2:
                    GC.nDungeonPrisoner = (int)listArea[i].fValue1;
                    GC.nDungeonVisitGold = (int)listArea[i].fValue2;
                    break;
                case CC.RoomKey.ePrisonBattle1:
                case CC.RoomKey.ePrisonBattle2:
                    GC.nDungeonPrisoner = (int)listArea[i].fValue1;
                    break;
                case CC.RoomKey.ePrisonFear1:
                case CC.RoomKey.ePrisonFear2:
                    GC.nDungeonPrisoner = (int)listArea[i].fValue1;
                    break;
            }
            // The bonus switch above has already run for these areas; eNone and unknown room keys
            // are skipped only for type counts and flags.
            if (listArea[i].eRoomID == CC.RoomKey.eNone)
            {
                continue;
            }

            if (!BData.dictRoomKind.ContainsKey(listArea[i].eRoomID))
            {
                continue;
            }

            switch (BData.GetRoom(listArea[i].eRoomID).eRoomType)
            {
                case CC.RoomType.eFight:
                    GC.arrRoomCount[0]++;
                    break;
                case CC.RoomType.eFunction:
                    GC.arrRoomCount[1]++;
                    break;
                case CC.RoomType.eTrap:
                    GC.arrRoomCount[2]++;
                    break;
                case CC.RoomType.eShrine:
                    GC.arrRoomCount[3]++;
                    break;
            }
            // A room flagged both as altar and as prison only sets bHaveAlter because of the else.
            if (BData.GetRoom(listArea[i].eRoomID).bAlter)
            {
                GC.bHaveAlter = true;
            }
            else if (BData.GetRoom(listArea[i].eRoomID).bPrison)
            {
                GC.bHavePrison = true;
            }
        }

        GC.RefreshAbsentRoom();

        // Rebirth-store bonuses are added only if some prison or altar set a base above zero, so
        // they never create capacity on their own.
        if (GC.nDungeonPrisoner > 0)
        {
            GC.nDungeonPrisoner += (int)GC.GetRebirthStoreFactor(CC.ValueKey.eSavePrisonerPro);
        }
        if (GC.nDungeonMaxSoul > 0)
        {
            GC.nDungeonMaxSoul += (int)GC.GetRebirthStoreFactor(CC.ValueKey.eSaveSoulPro);
        }

        GC.fSlowTrapBonusDmg = 1;
        if (CheckRelic(CC.RelicKey.eSlowIncTrapDmg))
        {
            GC.fSlowTrapBonusDmg += GC.GetRelicValue01(CC.RelicKey.eSlowIncTrapDmg);
        }

        // Without the eDazeAddSlow relic, the daze effect defaults to 2 rather than 0 or 1.
        GC.fDazeEffect = CheckRelic(CC.RelicKey.eDazeAddSlow) ? GetRelicValue01(CC.RelicKey.eDazeAddSlow) : 2;
        // The betray reverse chance has a base of 10%, and the relic value adds to it.
        GC.fBetrayReverseChance = 0.1f;
        if (CheckRelic(CC.RelicKey.eBetrayIncChance))
        {
            GC.fBetrayReverseChance += GC.GetRelicValue01(CC.RelicKey.eBetrayIncChance);
        }

        GC.fMonGiantBonusAtk += isBookRead(CC.BookKey.eLifeGoliath) ? GetBookReadValue(CC.BookKey.eLifeGoliath) : 0;
        GC.fPoisonDmgInc += isBookRead(CC.BookKey.eMakingPoison) ? GetBookReadValue(CC.BookKey.eMakingPoison) : 0;
        GC.fShockBonusDmg += isBookRead(CC.BookKey.ePrincipleOfElectricity) ? GetBookReadValue(CC.BookKey.ePrincipleOfElectricity) : 0;
        GC.fShockBonusDmg += GetRelicValue01(CC.RelicKey.eShockDmgInc);
        GC.fRechargeManaSpd += (isBookRead(CC.BookKey.eManaUnderstan1) ? GetBookReadValue(CC.BookKey.eManaUnderstan1) : 0)
            + (isBookRead(CC.BookKey.eManaUnderstan2) ? GetBookReadValue(CC.BookKey.eManaUnderstan2) : 0)
            + (isBookRead(CC.BookKey.eManaUnderstan3) ? GetBookReadValue(CC.BookKey.eManaUnderstan3) : 0);
        // Book values subtract from a base of 1, so reading books with 0.1 and 0.15 leaves heroes
        // at 0.75 of their HP.
        GC.fHeroReduceHP -= (isBookRead(CC.BookKey.eChemiBioWeapon1) ? GetBookReadValue(CC.BookKey.eChemiBioWeapon1) : 0)
            + (isBookRead(CC.BookKey.eChemiBioWeapon3) ? GetBookReadValue(CC.BookKey.eChemiBioWeapon3) : 0);
        GC.fHeroReduceAtk -= (isBookRead(CC.BookKey.eChemiBioWeapon2) ? GetBookReadValue(CC.BookKey.eChemiBioWeapon2) : 0)
            + (isBookRead(CC.BookKey.eChemiBioWeapon4) ? GetBookReadValue(CC.BookKey.eChemiBioWeapon4) : 0);
        // Counts owned fallen-hero monsters and sums their grades; both totals are reset first so
        // repeated calls don't accumulate.
        GC.nHaveFallenHeroCount = 0;
        GC.nHaveFallenHeroGrades = 0;
        List<CC.PlayerMonsterData> listPMon = GetPlayerMonsterList(false);
        for (int i = 0; i < listPMon.Count; ++i)
        {
            if (BData.GetUnit(listPMon[i].sID).eUnitType == CC.UnitType.eHeroFallen)
            {
                GC.nHaveFallenHeroCount++;
                GC.nHaveFallenHeroGrades += BData.GetUnit(listPMon[i].sID).byGrade;
            }
        }
    }

    /// <summary>
    /// Uses one shared tooltip instance, instantiated from the prefab on first use. An existing one
    /// is deactivated and reactivated, so its components receive disable and enable before
    /// InitTooltip runs again.
    /// </summary>
    public static void SetTooltip(string str, RectTransform trParent, RectTransform rtTopParent, bool bRev = false, RectTransform rtPopup = null, float height =0) {

        if (GC.tooltipScroll == null)
        {
            GameObject goTS = GameObject.Instantiate(ResourceMgr.GetEtcPrefab("TooltipScroll"));
            GC.tooltipScroll = goTS.GetComponent<TooltipScroll>();
        }
        else
        {
            GC.tooltipScroll.gameObject.SetActive(false);
        }

        GC.tooltipScroll.gameObject.SetActive(true);

        GC.tooltipScroll.InitTooltip(str,trParent, rtTopParent, bRev, rtPopup, height);
    }

    /// <summary>
    /// Same shared-instance handling as SetTooltip, but passes a separate title and description to
    /// InitSimpleTootip.
    /// </summary>
    public static void SetSimpleTooltip(string strTitle, string strDesc, RectTransform trParent, RectTransform rtTopParent, bool bRev = false, RectTransform rtPopup = null, float height =0) {

        if (GC.tooltipScroll == null)
        {
            GameObject goTS = GameObject.Instantiate(ResourceMgr.GetEtcPrefab("TooltipScroll"));
            GC.tooltipScroll = goTS.GetComponent<TooltipScroll>();
        }
        else
        {
            GC.tooltipScroll.gameObject.SetActive(false);
        }

        GC.tooltipScroll.gameObject.SetActive(true);

        GC.tooltipScroll.InitSimpleTootip(strTitle, strDesc, trParent, rtTopParent, bRev, rtPopup, height);
    }

    /// <summary>
    /// Returns 999999 for a key missing from the store table. Otherwise the price is the base plus
    /// nInc times the purchase count for the six counted keys, scaled by the TransDeed discount and
    /// the difficulty-12 surcharge and rounded up. Example: base 100, nInc 20, bought 2 → 140;
    /// discount 0.1, surcharge 0.25 → 140 × 0.9 × 1.25 = 157.5 → 158.
    /// </summary>
    public static long GetStorePrice(CC.ActionStoreKey eKey)
    {
        if (!BData.dictActionStore.ContainsKey(eKey))
        {
            return 999999;
        }
        int nVal = BData.GetActionStoreData(eKey).nPrice;

        switch (eKey)
        {
            case CC.ActionStoreKey.eEgg:
                nVal += BData.GetActionStoreData(eKey).nInc * GetInt(CC.ValueKey.eStoreBuyEgg);
                break;
            case CC.ActionStoreKey.eMonCompose:
                nVal += BData.GetActionStoreData(eKey).nInc * GetInt(CC.ValueKey.eStoreBuyMonCompose);
                break;
            case CC.ActionStoreKey.eMWCompose:
                nVal += BData.GetActionStoreData(eKey).nInc * GetInt(CC.ValueKey.eStoreBuyMWCompose);
                break;
            case CC.ActionStoreKey.eBuildPack:
                nVal += BData.GetActionStoreData(eKey).nInc * GetInt(CC.ValueKey.eStoreBuyBuild);
                break;
            case CC.ActionStoreKey.eRoomModi:
                nVal += BData.GetActionStoreData(eKey).nInc * GetInt(CC.ValueKey.eStoreBuyRoomModi);
                break;
            case CC.ActionStoreKey.eMonModi:
                nVal += BData.GetActionStoreData(eKey).nInc * GetInt(CC.ValueKey.eStoreBuyMonModi);
                break;
        }

        // The arithmetic is done in int and only widened to long on return.
        nVal = Mathf.CeilToInt(nVal * (1f-GetRelicValue01(CC.RelicKey.eTransDeed)) * (1 + GetDifficultValue(12)));

        return nVal;
    }

    /// <summary>
    /// Counts blueprint areas per room key. Areas with eRoomID eNone are counted too.
    /// </summary>
    public static Dictionary<CC.RoomKey, int> GetCountByRoomKey() {

        Dictionary<CC.RoomKey, int> dictResult = new Dictionary<CC.RoomKey, int>();

        List<CC.PlayerAreaData> listPArea = new List<CC.PlayerAreaData>(current.dictAreaBlueprint.Values);

        for (int i = 0; i < listPArea.Count; ++i)
        {
            if (dictResult.ContainsKey(listPArea[i].eRoomID))
            {
                dictResult[listPArea[i].eRoomID]++;
            }
            else
            {
                dictResult.Add(listPArea[i].eRoomID, 1);
            }
        }

        return dictResult;
    }

    /// <summary>
    /// Counts owned monsters per unit ID, using GetPlayerMonsterList with true.
    /// </summary>
    public static Dictionary<short, int> GetPlayerMonsterCountBySID() {
        Dictionary<short, int> dictResult = new Dictionary<short, int>();

        List<CC.PlayerMonsterData> listPMon = GetPlayerMonsterList(true);

        for (int i = 0; i < listPMon.Count; ++i)
        {
            if (dictResult.ContainsKey(listPMon[i].sID))
            {
                dictResult[listPMon[i].sID]++;
            }
            else
            {
                dictResult.Add(listPMon[i].sID, 1);
            }
        }

        return dictResult;
    }

    /// <summary>
    /// Returns null when the player has no entry for the key, so callers must check before using
    /// the result.
    /// </summary>
    public static CC.PlayerRebirthStoreData GetPlayerRebirthStoreData(CC.ValueKey eKey)
    {
        if (GC.current.dictRebirthStore.ContainsKey(eKey))
        {
            return GC.current.dictRebirthStore[eKey];
        }
        return null;
    }

    /// <summary>
    /// Always writes into the eRebirthPack1 entry, and only over a detail key already present.
    /// Nothing changes if the pack or the key is absent.
    /// </summary>
    public static void SetPLayerRebirthStoreDataCnt(CC.ValueKey eKey, int nCnt)
    {
        if (GC.current.dictRebirthStore.ContainsKey(CC.ValueKey.eRebirthPack1))
        {
            CC.PlayerRebirthStoreData prsd = GC.current.dictRebirthStore[CC.ValueKey.eRebirthPack1];
            if (prsd.dictDetail.ContainsKey(eKey))
            {
                prsd.dictDetail[eKey] = nCnt;
            }
        }
    }

    /// <summary>
    /// Returns 0 both when the pack is missing and when the detail key is missing.
    /// </summary>
    public static int GetPlayerRebirthStoreDetailCnt(CC.ValueKey ePackKey, CC.ValueKey eDetailKey)
    {
        if (current.dictRebirthStore.ContainsKey(ePackKey))
        {
            var dataD = current.dictRebirthStore[ePackKey];
            if (dataD.dictDetail.ContainsKey(eDetailKey))
            {
                return dataD.dictDetail[eDetailKey];
            }
            return 0;
        }
        return 0;
    }

    /// <summary>
    /// The price grows by 5 per past change plus nSkillCnt. Example: 3 past changes and nSkillCnt 2
    /// cost 10 + 5 × 5 = 35.
    /// </summary>
    public static int GetChangeUnitSkillPrice(int nSkillCnt = 0)
    {
        return 10 + 5*(GC.GetInt(CC.ValueKey.eChangeUnitSkill) + nSkillCnt);
    }

    /// <summary>
    /// Lazily creates the shop dictionary. The ObscuredInt count converts implicitly to int, and
    /// unknown IDs count as 0.
    /// </summary>
    public static int GetShopPurchase(CC.ShopID eID) {
        if (GC.current.dictShop == null) {
            GC.current.dictShop = new Dictionary<CC.ShopID, ObscuredInt>();
        }
        if (GC.current.dictShop.ContainsKey(eID))
        {
            return GC.current.dictShop[eID];
        }
        return 0;
    }

    /// <summary>
    /// Seeds a missing entry with 0 before incrementing, so the first purchase stores 1.
    /// </summary>
    public static void AddShopPurchase(CC.ShopID eID)
    {
        if (GC.current.dictShop == null)
        {
            GC.current.dictShop = new Dictionary<CC.ShopID, ObscuredInt>();
        }
        if (!GC.current.dictShop.ContainsKey(eID)) {
            GC.current.dictShop.Add(eID, 0);
        }

        GC.current.dictShop[eID]++;
    }

    public static bool CheckShopPurchase(CC.ShopID eID) {
        return GC.GetShopPurchase(eID) > 0;
    }

    /// <summary>
    /// Returns false for units without any recipe. Otherwise it returns true as soon as one owned
    /// monster has this unit ID.
    /// </summary>
    public static bool CheckSpecialModiMonster(short sID) {
        if (BData.GetUnit(sID).listRecipe.Count == 0)
        {
            return false;
        }
        List<CC.PlayerMonsterData> listPMon = GC.GetPlayerMonsterList(false);
        for (int i = 0; i < listPMon.Count; ++i) {
            if (listPMon[i].sID == sID) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Language 1 uses one font, languages 3 and 4 share another, and every other value falls back
    /// to the default font.
    /// </summary>
    public static Font fontText
    {
        get
        {
            if(option.nLanguage == 1)
            {
                return ResourceMgr.GetFont("JKG-M_3");
            }
            else if(option.nLanguage == 3 || option.nLanguage == 4)
            {
                return ResourceMgr.GetFont("TapTap");
            }
            
            return ResourceMgr.GetFont("GyeonggiBatang");
        }
    }

    /// <summary>
    /// Languages 1, 3 and 4 scale text to 0.95; all others use 1.
    /// </summary>
    public static float fFontSize
    {
        get
        {
            if (option.nLanguage == 1)
            {
                return 0.95f;
            }
            else if (option.nLanguage == 3 || option.nLanguage == 4)
            {
                return 0.95f;
            }
            return 1f;
        }
    }

    /// <summary>
    /// The base cap is 9. eMWTest8 gains 5 only after clearing eCareMawang at level 2. The keys
    /// from eMWTest to eMWTest7 gain their wake item's fValue once that rebirth item is bought. Any
    /// other key still reaches the rebirth check, with eKey left as eNone.
    /// </summary>
    public static int GetMawangMaxLevel(CC.MawangKey eMWKey)
    {
        int nMaxLev = 9;
        CC.ValueKey eKey = CC.ValueKey.eNone;
        switch (eMWKey)
        {
            case CC.MawangKey.eMWTest:
                eKey = CC.ValueKey.eLilithWake;
                break;
            case CC.MawangKey.eMWTest2:
                eKey = CC.ValueKey.eElizabethWake;
                break;
            case CC.MawangKey.eMWTest3:
                eKey = CC.ValueKey.eRebeccaWake;
                break;
            case CC.MawangKey.eMWTest4:
                eKey = CC.ValueKey.eEmmaWake;
                break;
            case CC.MawangKey.eMWTest5:
                eKey = CC.ValueKey.eTaniaWake;
                break;
            case CC.MawangKey.eMWTest6:
                eKey = CC.ValueKey.eFloriaWake;
                break;
            case CC.MawangKey.eMWTest7:
                eKey = CC.ValueKey.eMarielleWake;
                break;
        }

        if (eMWKey == CC.MawangKey.eMWTest8)
        {
            if (GC.CheckChallengeBattleClear(CC.ChallengeBattleKey.eCareMawang, 2)) {
                nMaxLev = nMaxLev + 5;
            }
        }
        else if (GC.CheckBuyRebirthStoreItem(eKey))
        {
            nMaxLev = nMaxLev + (int)BData.GetRebirthStore(eKey).fValue;
        }

        return nMaxLev;
    }

    /// <summary>
    /// Swaps room type, upgrade flag, disuse count, level and experience between the first two
    /// areas, while each keeps its own uID. Any entries past index 1 are ignored.
    /// </summary>
    public static void ExchangeRoom(List<CC.PlayerAreaData> listAreas) {
        CC.PlayerAreaData mainD = listAreas[0];
        CC.RoomKey eMainKey = listAreas[0].eRoomID;
        bool bMainUpg = listAreas[0].bRoomUpgrade;
        int nDisuse = listAreas[0].nDisuseTimes;
        int nMainLev = listAreas[0].nLevel;
        long nMainExp = listAreas[0].nNewExp;

        CC.PlayerAreaData subD = listAreas[1];
        CC.RoomKey eSubKey = listAreas[1].eRoomID;
        bool bSubUpg = listAreas[1].bRoomUpgrade;
        int nDisuse2 = listAreas[1].nDisuseTimes;
        int nSubLev = listAreas[1].nLevel;
        long nSubExp = listAreas[1].nNewExp;

        mainD.eRoomID = eSubKey;
        mainD.bRoomUpgrade = bSubUpg;
        mainD.nDisuseTimes = nDisuse2;
        mainD.nLevel = nSubLev;
        mainD.nNewExp = nSubExp;
        subD.eRoomID = eMainKey;
        subD.bRoomUpgrade = bMainUpg;
        subD.nDisuseTimes = nDisuse;
        subD.nLevel = nMainLev;
        subD.nNewExp = nMainExp;

        // Both areas are stored back under their own uIDs, so the blueprint holds the swapped data
        // at the original keys.
        current.dictAreaBlueprint[mainD.uID] = mainD;
        current.dictAreaBlueprint[subD.uID] = subD;
    }

    /// <summary>
    /// Each read draws a fresh set of up to 5 distinct hero upgrades. Immune-type upgrades the
    /// player already owns are excluded; other owned upgrades stay eligible.
    /// </summary>
    public static List<CC.HeroUpgradeKey> listRandomHeroUpgrade {
        get {
            List<CC.HeroUpgradeKey> listKey = new List<CC.HeroUpgradeKey>(BData.dictHeroUpgrade.Keys);
            List<CC.PlayerHeroUpgradeData> listPHData = new List<CC.PlayerHeroUpgradeData>(current.dictHeroUpgrade.Values);

            List<CC.HeroUpgradeKey> listSubKey = new List<CC.HeroUpgradeKey>();
            for (int i = 0; i < listKey.Count; ++i)
            {
                if (BData.GetHeroUpgradeData(listKey[i]).eInvokeType == CC.BuffInvoke.eHeroImmune)
                {
                    if (GC.CheckHeroUpgrade(listKey[i]))
                    {
                        continue;
                    }
                }
                listSubKey.Add(listKey[i]);
            }

            List<CC.HeroUpgradeKey> listReturn = new List<CC.HeroUpgradeKey>();

            // Drawing without replacement: each pick is removed from the pool, and the loop stops
            // early when the pool empties.
            for (int i = 0; i < 5; ++i)
            {
                CC.HeroUpgradeKey eKey = listSubKey[GetRandom(0, listSubKey.Count)];
                listReturn.Add(eKey);
                listSubKey.Remove(eKey);
                if (listSubKey.Count == 0)
                {
                    break;
                }
            }

            return listReturn;
        }
    }

    /// <summary>
    /// Linear scan over the owned upgrades by key; the dictionary itself is keyed by uID, not by
    /// upgrade key.
    /// </summary>
    public static bool CheckHeroUpgrade(CC.HeroUpgradeKey eKey)
    {
        List<CC.PlayerHeroUpgradeData> listPHD = new List<CC.PlayerHeroUpgradeData>(current.dictHeroUpgrade.Values);
        for (int i = 0; i < listPHD.Count; ++i)
        {
            if (listPHD[i].eKey == eKey)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The dictionary key is the value AddLong returns for the eHeroUpgradeUID counter.
    /// Dictionary.Add throws if that uID is already present. nStartDay records the current
    /// reference day.
    /// </summary>
    public static void AddHeroUpgrade(CC.HeroUpgradeKey eKey)
    {
        if (current.dictHeroUpgrade == null)
        {
            current.dictHeroUpgrade = new Dictionary<long, CC.PlayerHeroUpgradeData>();
        }
        CC.PlayerHeroUpgradeData phud = new CC.PlayerHeroUpgradeData();

        phud.uID = GC.AddLong(CC.ValueKey.eHeroUpgradeUID, 1);
        phud.eKey = eKey;
        phud.nStartDay = GC.nRefDay;

        Debug.Log(phud.uID);

        current.dictHeroUpgrade.Add(phud.uID, phud);
    }

    /// <summary>
    /// Sums the two succession factors and truncates the total to int. If eBreakIllusion is cleared
    /// at level 2, reward count index 2 is added.
    /// </summary>
    public static int nMaxSuccessionMon {
        get {
            return (int)(GetRebirthStoreFactor(CC.ValueKey.eSuccessionMon) + GetRebirthStoreFactor(CC.ValueKey.eSuccessionMon2))
                + (CheckChallengeBattleClear(CC.ChallengeBattleKey.eBreakIllusion,2) ? BData.GetChallengeBattle(CC.ChallengeBattleKey.eBreakIllusion).listRewardCnt[2] : 0);
        }
    }

}
