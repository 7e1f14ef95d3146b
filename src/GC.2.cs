using System.Collections.Generic;
using UnityEngine;

using CodeStage.AntiCheat.ObscuredTypes;

using Random = UnityEngine.Random;

/// <summary>
/// The run state and its rules: what the run holds lives in current (saved by SaveManager), the
/// bonuses and the screen state of the defence page live here.
/// </summary>
public partial class GC : MonoBehaviour {

    public static CC.PlayerData current { get; set; } = new CC.PlayerData();
    /// <summary>The settings, kept in the save state so they are saved and read back with it.</summary>
    public static CC.OptionData option
    {
        get { return current.option; }
        set { current.option = value; }
    }

    #region Run values

    /// <summary>
    /// Gold never goes below 0. The defence page's top bar shows it as it changes.
    /// </summary>
    public static long nGold
    {
        get { return current.nGold; }
        set
        {
            current.nGold = value < 0 ? 0 : value;
            if (pageDefence.obj != null) pageDefence.obj.textGoldText.text = nRefGold.ToString("N0");
        }
    }
    public static long nRefGold { get { return current.nGold; } }

    /// <summary>
    /// Souls are kept between 0 and the dungeon's soul capacity, so writing the value back
    /// (GC.uSoul = GC.uSoul) drops what a smaller capacity no longer holds.
    /// </summary>
    public static long uSoul
    {
        get { return current.uSoul; }
        set
        {
            current.uSoul = value < 0 ? 0 : (value > nDungeonMaxSoul ? nDungeonMaxSoul : value);
            if (pageDefence.obj != null) pageDefence.obj.textSoulText.text = uRefSoul.ToString("N0") + "/" + nDungeonMaxSoul.ToString("N0");
        }
    }
    public static long uRefSoul { get { return current.uSoul; } }

    /// <summary>
    /// A new day ends the tortures whose end day it reaches: they wait in dictCompleteTorture.
    /// </summary>
    public static int nDay
    {
        get { return current.nDay; }
        set
        {
            current.nDay = value;
            CompleteTorture();
        }
    }
    public static int nRefDay { get { return current.nDay; } }

    /// <summary>
    /// A change is flagged to the defence page, which shows the mana again on its next frame.
    /// </summary>
    public static float fMana
    {
        get { return current.fMana; }
        set
        {
            current.fMana = Mathf.Clamp(value, 0f, nMaxMana);
            if (pageDefence.obj != null) pageDefence.obj.bManaChanged = true;
        }
    }
    public static int nMaxMana { get; set; } = 10;

    public static int nDifficult
    {
        get { return current.nDifficult; }
        set { current.nDifficult = value; }
    }

    /// <summary>
    /// Boss battles fought in this run; raised by AddInt(ValueKey.eBossBattle) after each one.
    /// </summary>
    public static int nBossBattle
    {
        get { return GetInt(CC.ValueKey.eBossBattle); }
    }

    /// <summary>
    /// Heroes that come in a battle: 10, plus one every second day and five a boss beaten.
    /// </summary>
    public static int nNotoriety
    {
        get { return 10 + nRefDay / 2 + nBossBattle * 5; }
    }

    public static CC.UIActionType eDungeonUIType
    {
        get { return current.eDungeonUIType; }
        set { current.eDungeonUIType = value; }
    }

    public static int nNowTaskTreeX
    {
        get { return current.nNowTaskTreeX; }
        set { current.nNowTaskTreeX = value; }
    }
    public static int nNowTaskTreeY
    {
        get { return current.nNowTaskTreeY; }
        set { current.nNowTaskTreeY = value; }
    }

    public static int nNowMaxDungeonY
    {
        get { return current.nNowMaxDungeonY; }
        set { current.nNowMaxDungeonY = value; }
    }
    public static int nNowMinDungeonY
    {
        get { return current.nNowMinDungeonY; }
        set { current.nNowMinDungeonY = value; }
    }

    public static int nTotalConsMonsterGrade
    {
        get { return current.nTotalConsMonsterGrade; }
        set { current.nTotalConsMonsterGrade = value; }
    }
    public static int nTotalFalledHeroGrade
    {
        get { return current.nTotalFalledHeroGrade; }
        set { current.nTotalFalledHeroGrade = value; }
    }

    public static Dictionary<long, CC.PlayerTortureData> dictCompleteTorture
    {
        get { return current.dictCompleteTorture; }
        set { current.dictCompleteTorture = value; }
    }

    #endregion

    #region Screen state (not saved: a resumed run reopens its card)

    public static bool bLoadDefence { get; set; }
    public static bool bNewGame { get; set; }
    public static bool bDungeonSetToMonSet { get; set; }
    public static CC.TaskKey eBattleType { get; set; }
    public static CC.PowerKey eLastPower { get; set; }
    public static List<string> listCardSelector { get; set; } = new List<string>();
    public static List<CC.PlayerAreaData> listDungeonSetData { get; set; } = new List<CC.PlayerAreaData>();
    public static List<CC.ItemType> listBattleReward { get; set; } = new List<CC.ItemType>();
    public static CC.PlayerEquipmentData dataTempEquipment { get; set; }
    public static Dictionary<long, List<long>> dictAdjacentArea { get; set; } = new Dictionary<long, List<long>>();
    public static List<long> listAdjacentAlter { get; set; } = new List<long>();
    public static float fHighestDmg { get; set; }
    public static int nBatchFallenHeroCount { get; set; }
    public static float fHeroHealth { get; set; }
    public static float fHeroAttack { get; set; }

    public static Vector2 vBuildDeckCardSize { get { return new Vector2(220f, 315f); } }
    public static Vector2 vComposeCardSize { get { return new Vector2(176f, 252f); } }

    #endregion

    #region Global bonuses (rebuilt by RefreshGlobalBonus)

    public static int[] arrRoomCount { get; set; } = new int[4];
    public static bool bHaveAlter { get; set; }
    public static bool bHavePrison { get; set; }
    public static float fBattleUnitExpBonus { get; set; }
    public static float fBetrayReverseChance { get; set; }
    public static float fDazeEffect { get; set; }
    public static float fHeroBonusSpd { get; set; } = 1f;
    public static float fHeroReduceAtk { get; set; } = 1f;
    public static float fHeroReduceHP { get; set; } = 1f;
    public static float fJailBreakChance { get; set; }
    public static float fMonGiantBonusAtk { get; set; } = 1f;
    public static float fPoisonDmgInc { get; set; } = 1f;
    public static float fRechargeManaSpd { get; set; } = 1f;
    public static float fShockBonusDmg { get; set; } = 1f;
    public static float fShockStunChance { get; set; }
    public static float fSlowTrapBonusDmg { get; set; } = 1f;
    public static float fSoulCollectChance { get; set; }
    public static float fTrapBonusDmg { get; set; }
    public static float fTrapBonusDmgRate { get; set; } = 1f;
    public static float fUnitBonusAtk { get; set; }
    public static float fUnitBonusAtkRate { get; set; } = 1f;
    public static float fUnitBonusDef { get; set; }
    public static float fUnitBonusDefRate { get; set; } = 1f;
    public static float fUnitBonusHP { get; set; }
    public static float fUnitBonusHPRate { get; set; } = 1f;
    public static float fUnitBonusSpd { get; set; } = 1f;
    public static int nDungeonMaxSoul { get; set; }
    public static int nDungeonPrisoner { get; set; }
    public static int nDungeonVisitGold { get; set; }
    public static int nHaveFallenHeroCount { get; set; }
    public static int nHaveFallenHeroGrades { get; set; }

    #endregion

    #region Start of a run

    /// <summary>
    /// A fresh run for the demon lord at the picked level. What lasts between runs (unlocks,
    /// rebirth items, maseog, the last run's succession) is kept from the current save state.
    /// The defence page then opens on its start options.
    /// </summary>
    public static void StartNewRun(CC.MawangKey eMawang, int nLevel, int nDiff = 0)
    {
        CC.PlayerData last = current;
        CC.PlayerData data = new CC.PlayerData();
        data.listUnlockRoom = last.listUnlockRoom;
        data.listUnlockRelic = last.listUnlockRelic;
        data.listUnlockUnit = last.listUnlockUnit;
        data.listUnlockSkill = last.listUnlockSkill;
        data.listUnlockTortureTool = last.listUnlockTortureTool;
        data.dictRebirthStore = last.dictRebirthStore;
        data.dictShop = last.dictShop;
        data.uMaseog = last.uMaseog;
        data.dictMWRebirth = last.dictMWRebirth;
        data.dictChallengeClear = last.dictChallengeClear;
        data.dictBool = last.dictBool;
        data.listSuccRoom = last.listSuccRoom;
        data.listSuccMonster = last.listSuccMonster;
        data.option = last.option;

        data.isPlaying = true;
        data.eMawang = eMawang;
        data.nMWLevel = nLevel;
        data.nDifficult = nDiff;
        data.nDay = 1;
        data.nGold = 100;
        data.nRandomSeed = Random.Range(1, int.MaxValue);
        current = data;

        // The demon lord's own unit, at full health.
        current.dataMW = GetNewPlayerMonsterData(BData.GetMawang(eMawang).sID);
        current.dataMW.uID = ++current.uLastUID;
        current.fMWHP = statMW.fCalcHP;

        // Three columns of three rows, the entry at column 0, the demon lord's room past the
        // last column on the middle row.
        current.nNowMinDungeonY = -1;
        current.nNowMaxDungeonY = 1;
        for (int x = 0; x < 3; ++x)
        {
            for (int y = -1; y <= 1; ++y)
            {
                AddArea(x, y, CC.RoomKey.eNone);
            }
        }
        AddArea(3, 0, CC.RoomKey.eDarkRoad);

        // The monsters handed on from the last run are the player's again, unplaced; the rooms
        // wait in listSuccRoom for the build queue (pageDefence.Succession).
        for (int i = 0; i < current.listSuccMonster.Count; i++)
            CreateNewPlayerMonster(current.listSuccMonster[i], false);

        SetActionTree();

        fMana = 0f;
        eDungeonUIType = CC.UIActionType.eStartOption;
        bNewGame = true;
        bLoadDefence = false;
        bDungeonSetToMonSet = false;
        dataTempEquipment = null;
        listCardSelector.Clear();
        listDungeonSetData.Clear();
        listBattleReward.Clear();

        if (CheckBuyRebirthStoreItem(CC.ValueKey.eStartRelic))
        {
            List<CC.RelicKey> list = listRandomRelic;
            if (list.Count > 0)
                AddRelic(list[0]);
        }
    }

    static CC.PlayerAreaData AddArea(int x, int y, CC.RoomKey eRoom)
    {
        CC.PlayerAreaData data = GetNewPlayerRoom(eRoom, x, y);
        data.uID = ++current.uLastUID;
        current.dictAreaBlueprint.Add(data.uID, data);
        return data;
    }

    #endregion

    #region Counters, logs and seeds

    public static int GetInt(CC.ValueKey eKey)
    {
        int n;
        return current.dictInt.TryGetValue(eKey, out n) ? n : 0;
    }
    public static void AddInt(CC.ValueKey eKey, int nValue)
    {
        current.dictInt[eKey] = GetInt(eKey) + nValue;
    }
    public static float GetFloat(CC.ValueKey eKey)
    {
        float f;
        return current.dictFloat.TryGetValue(eKey, out f) ? f : 0f;
    }
    public static void AddFloat(CC.ValueKey eKey, float fValue)
    {
        current.dictFloat[eKey] = GetFloat(eKey) + fValue;
    }
    public static long GetLong(CC.ValueKey eKey)
    {
        long u;
        return current.dictLong.TryGetValue(eKey, out u) ? u : 0L;
    }
    /// <summary>
    /// Returns the new total, so a counter can hand out ids.
    /// </summary>
    public static long AddLong(CC.ValueKey eKey, long nValue = 1)
    {
        current.dictLong[eKey] = GetLong(eKey) + nValue;
        return current.dictLong[eKey];
    }
    public static bool GetBool(CC.ValueKey eKey)
    {
        bool b;
        return current.dictBool.TryGetValue(eKey, out b) && b;
    }
    public static void SetBool(CC.ValueKey eKey, bool bValue)
    {
        current.dictBool[eKey] = bValue;
    }

    public static int GetLog(CC.LogKey eKey)
    {
        int n;
        return current.dictLog.TryGetValue(eKey, out n) ? n : 0;
    }
    public static void AddLog(CC.LogKey eKey, int nValue = 1)
    {
        current.dictLog[eKey] = GetLog(eKey) + nValue;
    }
    public static void SetLog(CC.LogKey eKey, int nValue)
    {
        current.dictLog[eKey] = nValue;
    }

    /// <summary>
    /// Notes what the run has met: units, rooms (by key number), equipment, heroes.
    /// </summary>
    public static void AddItemLog(CC.ItemType eType, short sID)
    {
        switch (eType)
        {
            case CC.ItemType.eHero:
                if (!current.listLogHero.Contains(sID)) current.listLogHero.Add(sID);
                break;
            case CC.ItemType.eRoom:
                if (!current.listLogRoom.Contains((CC.RoomKey)sID)) current.listLogRoom.Add((CC.RoomKey)sID);
                break;
            case CC.ItemType.eEquipment:
                if (!current.listLogEquipment.Contains(sID)) current.listLogEquipment.Add(sID);
                break;
            default:
                if (!current.listLogUnit.Contains(sID)) current.listLogUnit.Add(sID);
                break;
        }
    }

    /// <summary>
    /// The draws that follow repeat for the same run, key, day and nAdd.
    /// </summary>
    public static void SetRandomSeed(CC.RandomKey eKey, int nAdd = 0)
    {
        Random.InitState(unchecked(current.nRandomSeed + ((int)eKey + 1) * 7919 + nRefDay * 104729 + nAdd * 31));
    }

    #endregion

    #region Quests

    static CC.QuestData GetQuestData(CC.QuestType eType)
    {
        foreach (CC.QuestData data in BData.dictQuest.Values)
        {
            if (data.eType == eType) return data;
        }
        return null;
    }

    public static int GetPlayerQuestCompleteStep(CC.QuestType eType)
    {
        int n;
        return current.dictQuestStep.TryGetValue(eType, out n) ? n : 0;
    }

    /// <summary>
    /// A quest can still move on while it is not failed and has steps left.
    /// </summary>
    public static bool PossibleQuest(CC.QuestType eType)
    {
        if (current.listFailQuest.Contains(eType)) return false;
        CC.QuestData data = GetQuestData(eType);
        return data != null && GetPlayerQuestCompleteStep(eType) < data.listMax.Count;
    }

    public static void SetQuestFail(CC.QuestType eType)
    {
        if (!current.listFailQuest.Contains(eType)) current.listFailQuest.Add(eType);
    }

    /// <summary>
    /// Progress of the current step: the quest's record over the step's goal. Survival quests
    /// count the days lived without failing them. 0 when failed or done.
    /// </summary>
    public static float CheckQuest(CC.QuestData quest)
    {
        if (!PossibleQuest(quest.eType)) return 0f;
        float fValue = 0f;
        switch (quest.eType)
        {
            case CC.QuestType.eBuildTrap: fValue = GetLog(CC.LogKey.eBuildTrapCnt); break;
            case CC.QuestType.eHighestDamage: fValue = GetLog(CC.LogKey.eOneAtkDamage); break;
            case CC.QuestType.eMaxDebuffCount: fValue = GetLog(CC.LogKey.eMaxHeroDebuff); break;
            case CC.QuestType.eMonsterBatch: fValue = GetLog(CC.LogKey.eBatchMonsterCnt); break;
            case CC.QuestType.eOneMonsterAccRage: fValue = GetLog(CC.LogKey.eMonsterRage); break;
            case CC.QuestType.ePerfectGame: fValue = GetLog(CC.LogKey.eNoMWRoomEnter); break;
            default: fValue = nRefDay; break;
        }
        int nGoal = quest.listMax[GetPlayerQuestCompleteStep(quest.eType)];
        return nGoal > 0 ? fValue / nGoal : 1f;
    }

    public static void CompleteQuest(CC.QuestData quest)
    {
        if (!PossibleQuest(quest.eType)) return;
        current.dictQuestStep[quest.eType] = GetPlayerQuestCompleteStep(quest.eType) + 1;
    }

    /// <summary>
    /// Completes the quest's step once its goal is reached.
    /// </summary>
    public static void CompleteQuest(CC.QuestType eType)
    {
        CC.QuestData quest = GetQuestData(eType);
        if (quest != null && CheckQuest(quest) >= 1f)
            CompleteQuest(quest);
    }

    #endregion

    #region Relics

    public static bool CheckRelic(CC.RelicKey eKey)
    {
        return GetRelicCount(eKey) > 0;
    }

    public static int GetRelicCount(CC.RelicKey eKey)
    {
        int n;
        return current.dictRelic.TryGetValue(eKey, out n) ? n : 0;
    }

    /// <summary>
    /// A repeatable relic counts up; any other one is held once. A life potion heals the demon
    /// lord and a little coin gives gold, each time one is taken.
    /// </summary>
    public static void AddRelic(CC.RelicKey eKey)
    {
        if (BData.GetRelic(eKey).bRepaet)
            current.dictRelic[eKey] = GetRelicCount(eKey) + 1;
        else
            current.dictRelic[eKey] = 1;
        if (eKey == CC.RelicKey.eLifePotion)
        {
            HealMawangByRate(BData.GetRelic(eKey).fValue01);
            if (pageDefence.obj != null) pageDefence.obj.RefreshTopMWHP();
        }
        else if (eKey == CC.RelicKey.eLittleCoin)
            nGold += (long)BData.GetRelic(eKey).fValue01;
    }

    public static void AddRandomRelic()
    {
        List<CC.RelicKey> list = listRandomRelic;
        if (list.Count > 0)
            AddRelic(list[0]);
    }

    public static void RemoveRelic(CC.RelicKey eKey)
    {
        current.dictRelic.Remove(eKey);
    }

    /// <summary>
    /// The relic stays in the inventory, switched off: CheckRelic is false from now on.
    /// </summary>
    public static void InActiveRelic(CC.RelicKey eKey)
    {
        if (current.dictRelic.ContainsKey(eKey))
            current.dictRelic[eKey] = 0;
    }

    /// <summary>
    /// The relic's first value times the count held: 0 when it is not held or switched off.
    /// </summary>
    public static float GetRelicValue01(CC.RelicKey eKey)
    {
        return GetRelicCount(eKey) * BData.GetRelic(eKey).fValue01;
    }
    public static int GetRelicValue01ToInt(CC.RelicKey eKey)
    {
        return Mathf.RoundToInt(GetRelicValue01(eKey));
    }
    public static float GetRelicValue02(CC.RelicKey eKey)
    {
        return GetRelicCount(eKey) * BData.GetRelic(eKey).fValue02;
    }
    public static int GetRelicValue02ToInt(CC.RelicKey eKey)
    {
        return Mathf.RoundToInt(GetRelicValue02(eKey));
    }

    public static string GetRelicDesc(CC.RelicKey eKey)
    {
        CC.RelicData data = BData.GetRelic(eKey);
        return FillValues(data.strDesc, data.fValue01, data.fValue02);
    }

    /// <summary>
    /// Relics of the grade (1 random draws, 2 boss relics) that can still be offered, in random
    /// order: not held (unless repeatable), not banned.
    /// </summary>
    static List<CC.RelicKey> GetRandomRelics(byte byGrade)
    {
        List<CC.RelicKey> list = new List<CC.RelicKey>();
        foreach (CC.RelicData data in BData.dictRelic.Values)
        {
            if (data.eKey == CC.RelicKey.eNone || data.byGrade != byGrade) continue;
            if (current.listBanRelic.Contains(data.eKey)) continue;
            if (!data.bRepaet && current.dictRelic.ContainsKey(data.eKey)) continue;
            list.Add(data.eKey);
        }
        Shuffle(list);
        return list;
    }
    public static List<CC.RelicKey> listRandomRelic { get { return GetRandomRelics(1); } }
    public static List<CC.RelicKey> listRandomBossRelic { get { return GetRandomRelics(2); } }

    static void Shuffle<T>(List<T> list)
    {
        for (int i = list.Count - 1; i > 0; --i)
        {
            int j = Random.Range(0, i + 1);
            T t = list[i];
            list[i] = list[j];
            list[j] = t;
        }
    }

    /// <summary>
    /// Data texts carry [V1], [V2] (values) and [V1P], [V2P] (as percentages).
    /// </summary>
    public static string FillValues(string str, float fValue1, float fValue2, float fValue3 = 0f)
    {
        return str.Replace("[V1P]", fValue1.ToString("P0")).Replace("[V2P]", fValue2.ToString("P0"))
            .Replace("[V1]", fValue1.ToString("0.##")).Replace("[V2]", fValue2.ToString("0.##")).Replace("[V3]", fValue3.ToString("0.##"));
    }

    #endregion

    #region Books

    /// <summary>
    /// Adds the book to the library with nReadCnt reads done.
    /// </summary>
    public static void AddBook(CC.BookKey eKey, int nReadCnt)
    {
        CC.PlayerBookData data = new CC.PlayerBookData();
        data.eKey = eKey;
        current.dictBook[eKey] = data;
        for (int i = 0; i < nReadCnt; ++i)
            ReadBook(eKey, true);
    }

    public static CC.PlayerBookData GetPlayerBook(CC.BookKey eKey)
    {
        CC.PlayerBookData data;
        if (!current.dictBook.TryGetValue(eKey, out data))
        {
            data = new CC.PlayerBookData();
            data.eKey = eKey;
        }
        return data;
    }

    /// <summary>
    /// One read of the book; the last read of its count finishes it.
    /// </summary>
    public static void ReadBook(CC.BookKey eKey, bool bFlag)
    {
        if (!current.dictBook.ContainsKey(eKey)) AddBook(eKey, 0);
        CC.PlayerBookData data = current.dictBook[eKey];
        if (data.isAllRead) return;
        data.nTotalReadCnt++;
        if (data.nTotalReadCnt >= BData.GetMaxBookReadCnt(eKey, data.nReadClearCnt, bFlag))
        {
            data.isAllRead = true;
            data.nReadClearCnt++;
        }
    }

    public static bool isBookRead(CC.BookKey eKey)
    {
        CC.PlayerBookData data;
        return current.dictBook.TryGetValue(eKey, out data) && data.isAllRead;
    }

    public static float GetBookReadValue(CC.BookKey eKey)
    {
        return BData.GetBook(eKey).fValue;
    }

    /// <summary>
    /// Books not in the library yet, in random order.
    /// </summary>
    public static List<CC.BookKey> listRandomBook
    {
        get
        {
            List<CC.BookKey> list = new List<CC.BookKey>();
            foreach (CC.BookKey eKey in System.Enum.GetValues(typeof(CC.BookKey)))
            {
                if (eKey != CC.BookKey.eNone && !current.dictBook.ContainsKey(eKey)) list.Add(eKey);
            }
            Shuffle(list);
            return list;
        }
    }

    #endregion

    #region Rebirth, challenge and demon lord

    public static CC.MWRebirthInfo GetMWRebirthData(CC.MawangKey eKey)
    {
        CC.MWRebirthInfo data;
        if (!current.dictMWRebirth.TryGetValue(eKey, out data))
        {
            data = new CC.MWRebirthInfo();
            data.eKey = eKey;
            current.dictMWRebirth.Add(eKey, data);
        }
        return data;
    }

    /// <summary>
    /// A perk works in a run of its own demon lord played at its level or higher.
    /// </summary>
    public static bool CheckMWRebirth(CC.MWRebirthKey eKey)
    {
        CC.MWRebirthData data = BData.GetMWRebirth(eKey);
        return data.eMawang == current.eMawang && current.nMWLevel >= data.nLevel;
    }
    public static float GetMWRebirthValue(CC.MWRebirthKey eKey)
    {
        return CheckMWRebirth(eKey) ? BData.GetMWRebirth(eKey).fValue01 : 0f;
    }
    public static float GetMWRebirthValue2(CC.MWRebirthKey eKey)
    {
        return CheckMWRebirth(eKey) ? BData.GetMWRebirth(eKey).fValue02 : 0f;
    }
    public static int GetMWRebirthValueToInt(CC.MWRebirthKey eKey)
    {
        return Mathf.RoundToInt(GetMWRebirthValue(eKey));
    }

    public static int GetRebirthStoreTotalBuyCnt(CC.ValueKey eKey)
    {
        int nCnt = 0;
        foreach (CC.PlayerRebirthStoreData data in current.dictRebirthStore.Values)
        {
            int n;
            if (data.dictDetail.TryGetValue(eKey, out n)) nCnt += n;
        }
        return nCnt;
    }
    public static bool CheckBuyRebirthStoreItem(CC.ValueKey eKey)
    {
        return GetRebirthStoreTotalBuyCnt(eKey) > 0;
    }
    /// <summary>
    /// The item's value for each time it was bought; 0 when never bought.
    /// </summary>
    public static float GetRebirthStoreFactor(CC.ValueKey eKey)
    {
        int nCnt = GetRebirthStoreTotalBuyCnt(eKey);
        return nCnt > 0 ? BData.GetRebirthStore(eKey).fValue * nCnt : 0f;
    }

    public static bool CheckChallengeBattleClear(CC.ChallengeBattleKey eKey, int nDiff)
    {
        int n;
        return current.dictChallengeClear.TryGetValue(eKey, out n) && n >= nDiff;
    }
    public static bool isPlayingChallenge(CC.ChallengeBattleKey eKey)
    {
        return current.eBattleMode == CC.BattleMode.eChallenge && current.eChallengeBatteKey == eKey;
    }

    /// <summary>
    /// A skin belongs to the unit whose animator controller its own controller's name starts with.
    /// </summary>
    public static bool IsSkinMatch(CC.UnitSkinKey eSkin, short sID)
    {
        return BData.GetUnitSkinData(eSkin).strController.StartsWith(BData.GetUnit(sID).strController);
    }

    /// <summary>
    /// The demon lord's stats outside battle.
    /// </summary>
    public static CC.BattleStat statMW { get { return GetBaseStat(current.dataMW, false); } }

    /// <summary>
    /// Heals by a flat amount; a negative amount hurts. HP stays between 0 and the maximum.
    /// </summary>
    public static void HealMawangByNumber(int nValue)
    {
        current.fMWHP = Mathf.Clamp(current.fMWHP + nValue, 0f, statMW.fCalcHP);
    }
    /// <summary>
    /// Heals by a share of the maximum HP; 1 heals fully, a negative share hurts.
    /// </summary>
    public static void HealMawangByRate(float fRate)
    {
        float fMax = statMW.fCalcHP;
        current.fMWHP = Mathf.Clamp(current.fMWHP + fMax * fRate, 0f, fMax);
    }

    /// <summary>
    /// A lasting change of the demon lord's eHP, eAttack or eDefence. More max HP is also healed.
    /// </summary>
    public static void AddMWStat(CC.BuffKey eStat, int nValue)
    {
        int n;
        current.dictMWStat.TryGetValue(eStat, out n);
        current.dictMWStat[eStat] = n + nValue;
        if (eStat == CC.BuffKey.eHP)
            HealMawangByNumber(nValue > 0 ? nValue : 0);
    }

    #endregion

    #region Powers

    public static int GetPowerCost(CC.PowerKey eKey)
    {
        return BData.GetPower(eKey).nCost;
    }
    public static float GetPowerDmg(CC.PowerKey eKey, float fAtk)
    {
        return fAtk * BData.GetPower(eKey).fDmg;
    }
    /// <summary>
    /// [DMG] becomes the damage at the demon lord's attack, [COST] the mana cost.
    /// </summary>
    public static string GetPowerDesc(CC.PowerKey eKey, float fAtk)
    {
        CC.PowerData data = BData.GetPower(eKey);
        return FillValues(data.strDesc, data.fValue01, data.fValue02, data.fValue03)
            .Replace("[DMG]", Mathf.RoundToInt(GetPowerDmg(eKey, fAtk)).ToString("N0"))
            .Replace("[COST]", GetPowerCost(eKey).ToString());
    }

    public static string GetSkillDesc(CC.SkillKey eKey)
    {
        CC.SkillData data = BData.GetSkill(eKey);
        return FillValues(data.strDesc, data.fValue01, data.fValue02);
    }

    public static string GetRoomDesc(CC.RoomKey eKey)
    {
        CC.RoomData data = BData.GetRoom(eKey);
        return FillValues(data.strDesc, data.fValue1, data.fValue2);
    }

    #endregion

    #region Action tree

    /// <summary>
    /// A new tree for the stage: ten rows of three cards, then the boss battle across the last
    /// row. The walk starts above row 0, and the defence page opens on the tree.
    /// </summary>
    public static void SetActionTree()
    {
        CC.TaskKey[] arrPool = {
            CC.TaskKey.eGeneralBattle, CC.TaskKey.eGeneralBattle, CC.TaskKey.eGeneralBattle, CC.TaskKey.eGeneralBattle,
            CC.TaskKey.eEvent, CC.TaskKey.eEvent, CC.TaskKey.eEvent,
            CC.TaskKey.eDungeon, CC.TaskKey.eDungeon,
            CC.TaskKey.eDealer, CC.TaskKey.eTreasure, CC.TaskKey.eSpecialBattle,
            CC.TaskKey.eHeroUpgrade, CC.TaskKey.eAstrologer, CC.TaskKey.eDarkDealer };
        const int nCol = 3, nRow = 11;
        Random.InitState(unchecked(current.nRandomSeed + nBossBattle));
        current.eTaskTree = new CC.TaskKey[nCol, nRow];
        for (int y = 0; y < nRow; ++y)
        {
            for (int x = 0; x < nCol; ++x)
            {
                current.eTaskTree[x, y] = y == nRow - 1 ? CC.TaskKey.eBossBattle : arrPool[Random.Range(0, arrPool.Length)];
            }
        }
        current.nNowTaskTreeX = -1;
        current.nNowTaskTreeY = -1;
        current.arrLastActionPoint = null;
        eDungeonUIType = CC.UIActionType.eActionCardTree;
    }

    public static CC.TaskKey GetTaskCard(int x, int y)
    {
        return current.eTaskTree[x, y];
    }

    public static void SetTaskTreePoint(int x, int y)
    {
        current.nNowTaskTreeX = x;
        current.nNowTaskTreeY = y;
    }

    #endregion

    #region Monsters

    static short sMWUnitID { get { return BData.GetMawang(current.eMawang).sID; } }

    /// <summary>
    /// Exp for the next level; it grows with the level and the grade.
    /// </summary>
    public static long CalcNeedExpMonster(int nLevel, byte byGrade)
    {
        return Mathf.RoundToInt(20f * (nLevel + 1) * (1f + 0.25f * byGrade));
    }

    public static long GetAccuMonExp(CC.PlayerMonsterData data)
    {
        long uExp = data.nNewExp;
        for (int i = 0; i < data.nLevel; ++i)
            uExp += CalcNeedExpMonster(i, data.byGrade);
        return uExp;
    }

    public static void AddExpPlayerMonster(CC.PlayerMonsterData data, long uExp)
    {
        data.nNewExp += uExp;
    }

    /// <summary>
    /// One level, paid from the banked exp.
    /// </summary>
    public static void LevelUpPlayerMonster(CC.PlayerMonsterData data, bool bRefreshPower)
    {
        data.nNewExp -= CalcNeedExpMonster(data.nLevel, data.byGrade);
        data.nLevel++;
        if (bRefreshPower) RefreshPower(data);
    }

    /// <summary>
    /// Levels up while the banked exp covers the next level; the rest stays banked.
    /// </summary>
    public static void AutoLevelUpMonster(CC.PlayerMonsterData data)
    {
        while (data.nNewExp >= CalcNeedExpMonster(data.nLevel, data.byGrade))
            LevelUpPlayerMonster(data, true);
    }

    static void RefreshPower(CC.PlayerMonsterData data)
    {
        CC.BattleStat stat = GetBaseStat(data, data.bUpgrade);
        data.nPower = Mathf.RoundToInt(stat.fCalcHP + (stat.fCalcAtk + stat.fCalcDef) * 5f);
    }

    /// <summary>
    /// New monster data, not registered yet (CreateNewPlayerMonster does that). Level 0 and the
    /// unit's grade and start skills unless given; a culture monster learns one more skill of its
    /// kind.
    /// </summary>
    public static CC.PlayerMonsterData GetNewPlayerMonsterData(short sID, long uID = 0, int nLevel = -1, List<CC.SkillKey> listSkill = null, int nGrade = -1, bool bCulture = false, int nExp = -1)
    {
        CC.UnitData unit = BData.GetUnit(sID);
        CC.PlayerMonsterData data = new CC.PlayerMonsterData();
        data.uID = uID;
        data.sID = sID;
        data.nLevel = nLevel < 0 ? 0 : nLevel;
        data.byGrade = nGrade < 0 ? unit.byGrade : (byte)nGrade;
        data.nNewExp = nExp < 0 ? 0 : nExp;
        data.listSkill = new List<CC.SkillKey>(listSkill ?? unit.listStartSkill);
        if (bCulture)
        {
            List<CC.SkillKey> list = BData.GetSkillByUnitType(data.listSkill);
            if (list.Count > 0)
                data.listSkill.Add(list[Random.Range(0, list.Count)]);
        }
        RefreshPower(data);
        return data;
    }

    /// <summary>
    /// Registers the monster under a new uID and returns it; bLog notes its kind as met.
    /// </summary>
    public static long CreateNewPlayerMonster(CC.PlayerMonsterData data, bool bLog = true)
    {
        data.uID = ++current.uLastUID;
        data.uBattleArea = 0L;
        current.dictMonster.Add(data.uID, data);
        if (bLog) AddItemLog(CC.ItemType.eUnit, data.sID);
        return data.uID;
    }

    public static CC.PlayerMonsterData GetPlayerMonster(long uID)
    {
        CC.PlayerMonsterData data;
        return current.dictMonster.TryGetValue(uID, out data) ? data : null;
    }

    /// <summary>
    /// A new list of the owned monsters (never the demon lord). With bFree, those held by a
    /// torture are left out.
    /// </summary>
    public static List<CC.PlayerMonsterData> GetPlayerMonsterList(bool bFree = true)
    {
        List<CC.PlayerMonsterData> list = new List<CC.PlayerMonsterData>();
        foreach (CC.PlayerMonsterData data in current.dictMonster.Values)
        {
            if (bFree && data.isTorture) continue;
            list.Add(data);
        }
        return list;
    }

    public static List<CC.PlayerMonsterData> GetBatchMonsterByArea(long uAreaID)
    {
        List<CC.PlayerMonsterData> list = new List<CC.PlayerMonsterData>();
        foreach (CC.PlayerMonsterData data in current.dictMonster.Values)
        {
            if (data.uBattleArea == uAreaID) list.Add(data);
        }
        return list;
    }

    public static void RemovePlayerMonster(long uID, bool bFlag)
    {
        current.dictMonster.Remove(uID);
    }

    public static void UpgradePlayerMonster(long uID)
    {
        CC.PlayerMonsterData data = GetPlayerMonster(uID);
        data.bUpgrade = true;
        RefreshPower(data);
    }

    /// <summary>
    /// The monster becomes unit sNewID: its start skills are swapped for the new unit's, level
    /// and exp stay.
    /// </summary>
    public static void ChangePlayerMonster(CC.PlayerMonsterData data, short sNewID)
    {
        CC.UnitData unitOld = BData.GetUnit(data.sID);
        CC.UnitData unitNew = BData.GetUnit(sNewID);
        List<CC.SkillKey> listSkill = new List<CC.SkillKey>(unitNew.listStartSkill);
        for (int i = 0; i < data.listSkill.Count; ++i)
        {
            if (!unitOld.listStartSkill.Contains(data.listSkill[i])) listSkill.Add(data.listSkill[i]);
        }
        data.sID = sNewID;
        data.byGrade = unitNew.byGrade;
        data.listSkill = listSkill;
        RefreshPower(data);
        AddItemLog(CC.ItemType.eUnit, sNewID);
    }

    public static int GetMonsterSalePrice(CC.PlayerMonsterData data)
    {
        return 10 * (data.byGrade + 1) + 5 * data.nLevel + (data.bUpgrade ? 10 : 0);
    }

    /// <summary>
    /// Sells the monsters and returns the gold they brought.
    /// </summary>
    public static int MonsterSale(List<long> listUID)
    {
        int nSum = 0;
        for (int i = 0; i < listUID.Count; ++i)
        {
            CC.PlayerMonsterData data = GetPlayerMonster(listUID[i]);
            if (data == null) continue;
            nSum += GetMonsterSalePrice(data);
            RemovePlayerMonster(listUID[i], true);
        }
        nGold += nSum;
        return nSum;
    }

    /// <summary>
    /// Two free monsters the player owns.
    /// </summary>
    public static bool CheckComposeMaterial(List<long> listUID)
    {
        if (listUID.Count != 2 || listUID[0] == listUID[1]) return false;
        for (int i = 0; i < listUID.Count; ++i)
        {
            CC.PlayerMonsterData data = GetPlayerMonster(listUID[i]);
            if (data == null || data.isTorture) return false;
        }
        return true;
    }

    /// <summary>
    /// What composing gives for main (not registered): main takes the other materials' exp and
    /// one skill of theirs that it lacks.
    /// </summary>
    public static CC.PlayerMonsterData UnitNewCompose(CC.PlayerMonsterData main, List<CC.PlayerMonsterData> listMaterial)
    {
        CC.PlayerMonsterData result = main.copy;
        List<CC.SkillKey> listNewSkill = new List<CC.SkillKey>();
        for (int i = 0; i < listMaterial.Count; ++i)
        {
            if (listMaterial[i].uID == main.uID) continue;
            result.nNewExp += GetAccuMonExp(listMaterial[i]);
            for (int s = 0; s < listMaterial[i].listSkill.Count; ++s)
            {
                if (!result.listSkill.Contains(listMaterial[i].listSkill[s]) && !listNewSkill.Contains(listMaterial[i].listSkill[s]))
                    listNewSkill.Add(listMaterial[i].listSkill[s]);
            }
        }
        if (listNewSkill.Count > 0)
            result.listSkill.Add(listNewSkill[Random.Range(0, listNewSkill.Count)]);
        AutoLevelUpMonster(result);
        return result;
    }

    /// <summary>
    /// The first monster takes in the others, which are removed.
    /// </summary>
    public static void UnitCompose(List<long> listUID)
    {
        List<CC.PlayerMonsterData> listMaterial = new List<CC.PlayerMonsterData>();
        for (int i = 0; i < listUID.Count; ++i)
            listMaterial.Add(GetPlayerMonster(listUID[i]));
        CC.PlayerMonsterData result = UnitNewCompose(listMaterial[0], listMaterial);
        current.dictMonster[result.uID] = result;
        for (int i = 1; i < listUID.Count; ++i)
            RemovePlayerMonster(listUID[i], false);
        AddLong(CC.ValueKey.eMonsterCompose);
    }

    /// <summary>
    /// The demon lord takes in the monsters' exp; they are removed.
    /// </summary>
    public static void MWCompose(List<long> listUID)
    {
        for (int i = 0; i < listUID.Count; ++i)
        {
            CC.PlayerMonsterData data = GetPlayerMonster(listUID[i]);
            if (data == null) continue;
            AddExpPlayerMonster(current.dataMW, GetAccuMonExp(data));
            RemovePlayerMonster(listUID[i], false);
        }
        AutoLevelUpMonster(current.dataMW);
    }

    /// <summary>
    /// A random unlocked monster, drawn again on every read.
    /// </summary>
    public static short sRandomMonster
    {
        get
        {
            List<CC.UnitData> list = BData.listUnlockMonster;
            return list[Random.Range(0, list.Count)].sID;
        }
    }
    /// <summary>
    /// A random unlocked monster of the highest grade there is.
    /// </summary>
    public static short sRandomRareMonster
    {
        get
        {
            List<CC.UnitData> list = BData.listUnlockMonster;
            byte byMax = 0;
            for (int i = 0; i < list.Count; ++i)
                if (list[i].byGrade > byMax) byMax = list[i].byGrade;
            List<CC.UnitData> listRare = list.FindAll(u => u.byGrade == byMax);
            return listRare[Random.Range(0, listRare.Count)].sID;
        }
    }

    #endregion

    #region Stats

    /// <summary>
    /// Heroes take the day's hero health and attack times their unit's factors. Monsters and the
    /// demon lord grow 10% a level from their unit's base, 20% more when upgraded, plus their
    /// equipment; monsters then take the global monster bonuses, the demon lord its lasting stat
    /// changes.
    /// </summary>
    public static CC.BattleStat CalcBaseStat(short sID, bool bUpgrade, bool isHero, bool isMW, int nLevel, byte byGrade,
        List<CC.SkillKey> listSkill, Dictionary<CC.LevelUpKey, ObscuredInt> dictLevelUp, List<CC.PlayerEquipmentData> listEquipment, long uID)
    {
        CC.UnitData unit = BData.GetUnit(sID);
        CC.BattleStat stat = new CC.BattleStat();
        if (isHero)
        {
            stat.fCalcHP = fHeroHealth * unit.fHPBase;
            stat.fCalcAtk = fHeroAttack * unit.fATKBase;
            stat.fCalcDef = unit.fDEFBase;
            stat.fActionSpd = 1f;
            return stat;
        }

        float fGrow = (1f + 0.1f * nLevel) * (bUpgrade ? 1.2f : 1f);
        stat.fCalcHP = unit.fHPBase * fGrow;
        stat.fCalcAtk = unit.fATKBase * fGrow;
        stat.fCalcDef = unit.fDEFBase * fGrow;
        for (int i = 0; listEquipment != null && i < listEquipment.Count; ++i)
        {
            CC.EquipmentData equip = BData.GetEquipment(listEquipment[i].sID);
            stat.fCalcHP += equip.nHP;
            stat.fCalcAtk += equip.nAttack;
            stat.fCalcDef += equip.nDefence;
        }

        if (isMW)
        {
            int n;
            if (current.dictMWStat.TryGetValue(CC.BuffKey.eHP, out n)) stat.fCalcHP += n;
            if (current.dictMWStat.TryGetValue(CC.BuffKey.eAttack, out n)) stat.fCalcAtk += n;
            if (current.dictMWStat.TryGetValue(CC.BuffKey.eDefence, out n)) stat.fCalcDef += n;
        }
        else
        {
            stat.fCalcHP = (stat.fCalcHP + fUnitBonusHP) * fUnitBonusHPRate;
            stat.fCalcAtk = (stat.fCalcAtk + fUnitBonusAtk) * fUnitBonusAtkRate;
            stat.fCalcDef = (stat.fCalcDef + fUnitBonusDef) * fUnitBonusDefRate;
        }
        stat.fCalcHP = Mathf.Max(1f, stat.fCalcHP);
        return stat;
    }

    /// <summary>
    /// Stats of an owned monster (or the demon lord) with its equipment.
    /// </summary>
    public static CC.BattleStat GetBaseStat(CC.PlayerMonsterData data, bool bUpgrade, bool bFlag = false)
    {
        return CalcBaseStat(data.sID, bUpgrade, false, data.sID == sMWUnitID, data.nLevel, data.byGrade, data.listSkill, data.dictLevelUp, data.listNewEquipment, data.uID);
    }

    #endregion

    #region Equipment

    public static CC.PlayerEquipmentData GetNewPlayerEquipmentData(short sID)
    {
        CC.PlayerEquipmentData data = new CC.PlayerEquipmentData();
        data.sID = sID;
        data.listSkill = new List<CC.SkillKey>(BData.GetEquipment(sID).listSkill);
        return data;
    }

    public static CC.PlayerEquipmentData CreateNewPlayerEquipment(bool bRare)
    {
        List<CC.EquipmentData> list = bRare ? BData.listUnlockRareEquip : BData.listUnlockEquipment;
        return GetNewPlayerEquipmentData(list[Random.Range(0, list.Count)].sID);
    }

    /// <summary>
    /// A monster wears one piece: the new one replaces what it had.
    /// </summary>
    public static void AddMonsterEquipment(CC.PlayerMonsterData data, CC.PlayerEquipmentData equip)
    {
        data.listNewEquipment.Clear();
        data.listNewEquipment.Add(equip);
        AddItemLog(CC.ItemType.eEquipment, equip.sID);
        RefreshPower(data);
    }

    #endregion

    #region Dungeon

    public static CC.PlayerAreaData GetPlayerAreaData(long uID)
    {
        CC.PlayerAreaData data;
        return current.dictAreaBlueprint.TryGetValue(uID, out data) ? data : null;
    }

    /// <summary>
    /// Local position of the area's cell on the map. Column 0, the entrance, is on the right and
    /// the columns run left towards the demon lord's room.
    /// </summary>
    public static Vector3 GetPlayerAreaPosition(long uID)
    {
        CC.PlayerAreaData data = GetPlayerAreaData(uID);
        return new Vector3(-data.nGridX * 96f, data.nGridY * 72f, 0f);
    }

    /// <summary>
    /// New room data, not placed yet: level 1, no exp.
    /// </summary>
    public static CC.PlayerAreaData GetNewPlayerRoom(CC.RoomKey eRoom, int nGridX = -1, int nGridY = -1)
    {
        CC.PlayerAreaData data = new CC.PlayerAreaData();
        data.eRoomID = eRoom;
        data.nGridX = nGridX;
        data.nGridY = nGridY;
        data.nLevel = 1;
        return data;
    }

    /// <summary>
    /// Puts the room into area uAreaID, in place of what was there.
    /// </summary>
    public static CC.PlayerAreaData CreateNewPlayerRoom(long uAreaID, CC.PlayerAreaData data)
    {
        CC.PlayerAreaData area = current.dictAreaBlueprint[uAreaID];
        data.uID = uAreaID;
        data.nGridX = area.nGridX;
        data.nGridY = area.nGridY;
        current.dictAreaBlueprint[uAreaID] = data;
        AddItemLog(CC.ItemType.eRoom, (short)data.eRoomID);
        return data;
    }

    /// <summary>
    /// Empties area uID; the monsters placed there go back to the list.
    /// </summary>
    public static void RemovePlayerArea(long uID, bool bFlag, float fDelay = 0f)
    {
        CC.PlayerAreaData area = current.dictAreaBlueprint[uID];
        area.eRoomID = CC.RoomKey.eNone;
        area.nLevel = 1;
        area.nNewExp = 0;
        area.bRoomUpgrade = false;
        area.nDisuseTimes = 0;
        foreach (CC.PlayerMonsterData data in current.dictMonster.Values)
        {
            if (data.uBattleArea == uID) data.uBattleArea = 0L;
        }
    }

    public static void UpgradePlayerAreaRoom(CC.PlayerAreaData data)
    {
        data.bRoomUpgrade = true;
    }

    public static List<long> GetUnupgradePlayerAreas()
    {
        List<long> list = new List<long>();
        foreach (CC.PlayerAreaData data in current.dictAreaBlueprint.Values)
        {
            if (data.eRoomID != CC.RoomKey.eNone && !data.isUpgradable) list.Add(data.uID);
        }
        return list;
    }

    public static long CalcNeedExpRoom(CC.RoomKey eRoom, int nLevel)
    {
        return (long)BData.GetRoom(eRoom).nExp * nLevel;
    }

    public static long GetAccuRoomExp(CC.PlayerAreaData data)
    {
        long uExp = data.nNewExp;
        for (int i = 1; i < data.nLevel; ++i)
            uExp += CalcNeedExpRoom(data.eRoomID, i);
        return uExp;
    }

    public static void AddExpPlayerRoom(CC.PlayerAreaData data, long uExp)
    {
        data.nNewExp += uExp;
    }

    public static void LevelUpPlayerRoom(CC.PlayerAreaData data)
    {
        data.nNewExp -= CalcNeedExpRoom(data.eRoomID, data.nLevel);
        data.nLevel++;
    }

    /// <summary>
    /// Rooms whose data has no exp base never level.
    /// </summary>
    public static void AutoLevelUpRoom(CC.PlayerAreaData data)
    {
        if (data.eRoomID == CC.RoomKey.eNone || BData.GetRoom(data.eRoomID).nExp <= 0) return;
        while (data.nNewExp >= CalcNeedExpRoom(data.eRoomID, data.nLevel))
            LevelUpPlayerRoom(data);
    }

    public static void SetAreaDisuseTimes(long uID, int nTimes)
    {
        current.dictAreaBlueprint[uID].nDisuseTimes = nTimes < 0 ? 0 : nTimes;
    }

    /// <summary>
    /// Built room counts by type: fight, function, trap, shrine (the demon lord's room is not built).
    /// </summary>
    public static int[] GetRoomCount()
    {
        int[] arr = new int[4];
        foreach (CC.PlayerAreaData data in current.dictAreaBlueprint.Values)
        {
            if (data.eRoomID == CC.RoomKey.eNone || data.eRoomID == CC.RoomKey.eDarkRoad) continue;
            switch (BData.GetRoom(data.eRoomID).eRoomType)
            {
                case CC.RoomType.eFight: arr[0]++; break;
                case CC.RoomType.eFunction: arr[1]++; break;
                case CC.RoomType.eTrap: arr[2]++; break;
                case CC.RoomType.eShrine: arr[3]++; break;
            }
        }
        return arr;
    }

    static CC.PlayerAreaData FindDarkRoad()
    {
        foreach (CC.PlayerAreaData data in current.dictAreaBlueprint.Values)
        {
            if (data.eRoomID == CC.RoomKey.eDarkRoad) return data;
        }
        return null;
    }

    /// <summary>
    /// A new column of empty areas at the far end; the demon lord's room moves one further. The
    /// page's dungeon is built again, so the new areas can be built on at once.
    /// </summary>
    public static void PlayerDungeonExpand()
    {
        CC.PlayerAreaData darkRoad = FindDarkRoad();
        int x = darkRoad.nGridX;
        for (int y = current.nNowMinDungeonY; y <= current.nNowMaxDungeonY; ++y)
            AddArea(x, y, CC.RoomKey.eNone);
        darkRoad.nGridX = x + 1;
        pageDefence.obj.RefreshDungeon();
    }

    /// <summary>
    /// A new row of empty areas above (1) or below (-1), shown at once like a new column.
    /// </summary>
    public static void PlayerDungeonExpandVertical(int nDir)
    {
        int y = nDir > 0 ? ++current.nNowMaxDungeonY : --current.nNowMinDungeonY;
        int nWidth = FindDarkRoad().nGridX;
        for (int x = 0; x < nWidth; ++x)
            AddArea(x, y, CC.RoomKey.eNone);
        pageDefence.obj.RefreshDungeon();
    }

    static Dictionary<long, CC.BattleAreaData> dictBattleArea = new Dictionary<long, CC.BattleAreaData>();

    /// <summary>
    /// Each fight room lifts its monsters 5% a level above 1; an upgraded one also turns hits
    /// taken into rage and hits dealt into armour.
    /// </summary>
    public static void RefreshBattleArea()
    {
        dictBattleArea.Clear();
        foreach (CC.PlayerAreaData area in current.dictAreaBlueprint.Values)
        {
            if (area.eRoomID == CC.RoomKey.eNone || BData.GetRoom(area.eRoomID).eRoomType != CC.RoomType.eFight) continue;
            CC.BattleAreaData data = new CC.BattleAreaData();
            data.fMonsterAtkBonus = data.fMonsterDefBonus = data.fMonsterHPBonus = 0.05f * (area.nLevel - 1);
            data.fHitDmgToRage = data.fAtkDmgToArmor = area.bRoomUpgrade ? 0.1f : 0f;
            dictBattleArea.Add(area.uID, data);
        }
    }

    public static CC.BattleAreaData GetBattleAreaData(long uAreaID)
    {
        CC.BattleAreaData data;
        return dictBattleArea.TryGetValue(uAreaID, out data) ? data : null;
    }

    /// <summary>
    /// A random unlocked room that can be built (no shrine).
    /// </summary>
    public static CC.RoomKey eRandomRoom
    {
        get
        {
            List<CC.RoomKey> list = listRandomRoom;
            return list[Random.Range(0, list.Count)];
        }
    }
    public static List<CC.RoomKey> listRandomRoom
    {
        get
        {
            List<CC.RoomKey> list = new List<CC.RoomKey>();
            for (int i = 0; i < BData.listUnlockRoom.Count; ++i)
            {
                CC.RoomData data = BData.listUnlockRoom[i];
                if (data.eRoomKey == CC.RoomKey.eNone || data.eRoomKey == CC.RoomKey.eDarkRoad || data.eRoomType == CC.RoomType.eShrine) continue;
                list.Add(data.eRoomKey);
            }
            Shuffle(list);
            return list;
        }
    }

    /// <summary>
    /// Called at page start: the run loses what the game data no longer has.
    /// </summary>
    public static void RefreshAbsent()
    {
        RefreshAbsentRoom();
        RefreshAbsentEvent();
    }

    /// <summary>
    /// Areas whose room the game data does not hold become empty.
    /// </summary>
    public static void RefreshAbsentRoom()
    {
        foreach (CC.PlayerAreaData area in current.dictAreaBlueprint.Values)
        {
            if (area.eRoomID != CC.RoomKey.eNone && area.eRoomID != CC.RoomKey.eDarkRoad && !BData.dictRoomKind.ContainsKey(area.eRoomID))
                RemovePlayerArea(area.uID, false);
        }
    }

    /// <summary>
    /// Each event met is listed once.
    /// </summary>
    public static void RefreshAbsentEvent()
    {
        List<CC.EventKey> list = new List<CC.EventKey>();
        for (int i = 0; i < current.listEvent.Count; ++i)
        {
            if (!list.Contains(current.listEvent[i])) list.Add(current.listEvent[i]);
        }
        current.listEvent = list;
    }

    #endregion

    #region Prisoners and torture

    public static void CreateNewPlayerPrisoner(short sID)
    {
        CC.PlayerPrisonerData data = new CC.PlayerPrisonerData();
        data.uID = ++current.uLastUID;
        data.sID = sID;
        data.nMaxMental = 100 * (BData.GetUnit(sID).byGrade + 1);
        data.nMental = data.nMaxMental;
        current.dictPrisoner.Add(data.uID, data);
    }

    public static CC.PlayerPrisonerData GetPlayerPrisoner(long uID)
    {
        CC.PlayerPrisonerData data;
        return current.dictPrisoner.TryGetValue(uID, out data) ? data : null;
    }

    /// <summary>
    /// With bFree, prisoners under torture are left out.
    /// </summary>
    public static List<CC.PlayerPrisonerData> GetPlayerPrisonerList(bool bFree)
    {
        List<CC.PlayerPrisonerData> list = new List<CC.PlayerPrisonerData>();
        foreach (CC.PlayerPrisonerData data in current.dictPrisoner.Values)
        {
            if (bFree && data.isTorture) continue;
            list.Add(data);
        }
        return list;
    }

    public static void RemovePlayerPrisoner(long uID)
    {
        current.dictPrisoner.Remove(uID);
    }

    /// <summary>
    /// Without a prison the prisoners are gone, and with them their tortures.
    /// </summary>
    public static void ResetPrisoner()
    {
        current.dictPrisoner.Clear();
        current.dictTorture.Clear();
        current.dictCompleteTorture.Clear();
        current.listUseTortureTool.Clear();
        foreach (CC.PlayerMonsterData data in current.dictMonster.Values)
            data.isTorture = false;
    }

    public static int GetConsciousnessPrice(short sID)
    {
        return 10 * (BData.GetUnit(sID).byGrade + 1);
    }
    public static int GetDecadencePrice(short sID)
    {
        return 5 * (BData.GetUnit(sID).byGrade + 1);
    }
    public static int GetSacrificePrice(short sID)
    {
        return 10 * (BData.GetUnit(sID).byGrade + 1);
    }

    /// <summary>
    /// A tool works on the prisoner when its effect level is above 0.
    /// </summary>
    public static bool GetExperienceTorture(short sID, int nEffect)
    {
        return nEffect > 0;
    }
    /// <summary>
    /// The tool's mental damage at effect level 1 to 3; 0 without effect.
    /// </summary>
    public static float GetTortureDmgValue(CC.TortureToolKey eKey, int nEffect)
    {
        List<int> listDmg = BData.GetTortureToolData(eKey).listDmg;
        return nEffect > 0 && nEffect <= listDmg.Count ? listDmg[nEffect - 1] : 0f;
    }
    /// <summary>
    /// Every tool bites 5% harder for each level the demon lord's run is played at.
    /// </summary>
    public static float GetTortureDmgBonus(CC.TortureToolKey eKey)
    {
        return 0.05f * current.nMWLevel;
    }

    /// <summary>
    /// The prisoner, the tool and the monster are held until the end day, the tool's days from
    /// today.
    /// </summary>
    public static void StartTorture(CC.PlayerTortureData data)
    {
        data.nEndDay = nRefDay + BData.GetTortureToolData(data.eTortureKey).nDay;
        current.dictTorture.Add(data.uPrisonerID, data);
        current.listUseTortureTool.Add(data.eTortureKey);
        GetPlayerPrisoner(data.uPrisonerID).isTorture = true;
        GetPlayerMonster(data.uTortureMonsterID).isTorture = true;
    }

    static void CompleteTorture()
    {
        foreach (CC.PlayerTortureData data in new List<CC.PlayerTortureData>(current.dictTorture.Values))
        {
            if (data.nEndDay > current.nDay) continue;
            current.dictTorture.Remove(data.uPrisonerID);
            current.dictCompleteTorture.Add(data.uPrisonerID, data);
        }
    }

    /// <summary>
    /// Takes a finished torture's result, the one the torture page foretold: when the tool works,
    /// the prisoner loses its earlier damage and the tool's damage from its mental, and the tool's
    /// damage adds to the earlier damage. The prisoner, the tool and the monster are free again.
    /// </summary>
    public static void EndTorture(CC.PlayerTortureData data)
    {
        CC.PlayerPrisonerData prisoner = GetPlayerPrisoner(data.uPrisonerID);
        int nEffect = BData.GetTortureEffect(prisoner.sID, data.eTortureKey);
        if (GetExperienceTorture(prisoner.sID, nEffect))
        {
            int nDmg = Mathf.RoundToInt(GetTortureDmgValue(data.eTortureKey, nEffect) * (1f + GetTortureDmgBonus(data.eTortureKey)));
            int nMental = prisoner.nMental - (prisoner.nDmgMental + nDmg);
            prisoner.nMental = nMental < 0 ? 0 : nMental;
            prisoner.nDmgMental += nDmg;
        }
        prisoner.isTorture = false;
        GetPlayerMonster(data.uTortureMonsterID).isTorture = false;
        current.listUseTortureTool.Remove(data.eTortureKey);
        current.dictCompleteTorture.Remove(data.uPrisonerID);
    }

    /// <summary>
    /// The torture the tool is held by, in progress or waiting for its result; null when the tool
    /// is free.
    /// </summary>
    public static CC.PlayerTortureData GetPlayerTorture(CC.TortureToolKey eKey)
    {
        foreach (CC.PlayerTortureData data in current.dictTorture.Values)
        {
            if (data.eTortureKey == eKey) return data;
        }
        foreach (CC.PlayerTortureData data in current.dictCompleteTorture.Values)
        {
            if (data.eTortureKey == eKey) return data;
        }
        return null;
    }

    #endregion
}
