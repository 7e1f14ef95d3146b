using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using CC;

/// <summary>
/// The game's static data. Every table is read once, the first time BData is used, from
/// Resources/Data: tab-separated text whose header row names the row class's fields. Enums are
/// written by name, lists by their items separated by commas (string lists by '|', since their
/// items, the event commands, hold commas themselves), and an art field by the resource path of
/// its placeholder. The string table is the same format with the columns key and text.
/// </summary>
public static class BData
{
    static Dictionary<string, string> dictStrings = new Dictionary<string, string>();

    static Dictionary<short, UnitData> dictUnit = new Dictionary<short, UnitData>();
    public static Dictionary<SkillKey, SkillData> dictSkill = new Dictionary<SkillKey, SkillData>();
    public static Dictionary<BuffKey, BuffData> dictBuff = new Dictionary<BuffKey, BuffData>();
    public static Dictionary<PowerKey, PowerData> dictPower = new Dictionary<PowerKey, PowerData>();
    public static Dictionary<RelicKey, RelicData> dictRelic = new Dictionary<RelicKey, RelicData>();
    public static Dictionary<RoomKey, RoomData> dictRoomKind = new Dictionary<RoomKey, RoomData>();
    public static Dictionary<QuestType, QuestData> dictQuest = new Dictionary<QuestType, QuestData>();
    public static Dictionary<TaskKey, ActionData> dictAction = new Dictionary<TaskKey, ActionData>();
    public static Dictionary<ActionStoreKey, ActionStoreData> dictActionStore = new Dictionary<ActionStoreKey, ActionStoreData>();
    public static Dictionary<HeroUpgradeKey, HeroUpgradeCardData> dictHeroUpgrade = new Dictionary<HeroUpgradeKey, HeroUpgradeCardData>();
    public static Dictionary<BookKey, BookData> dictBook = new Dictionary<BookKey, BookData>();
    static Dictionary<EventKey, EventData> dictEvent = new Dictionary<EventKey, EventData>();
    static Dictionary<EventKey, StartOptionData> dictStartOption = new Dictionary<EventKey, StartOptionData>();
    static Dictionary<MawangKey, MawangData> dictMawang = new Dictionary<MawangKey, MawangData>();
    static Dictionary<short, EquipmentData> dictEquipment = new Dictionary<short, EquipmentData>();
    static Dictionary<TortureToolKey, TortureToolData> dictTortureTool = new Dictionary<TortureToolKey, TortureToolData>();
    static Dictionary<ValueKey, RebirthStoreData> dictRebirthStore = new Dictionary<ValueKey, RebirthStoreData>();
    static Dictionary<ChallengeBattleKey, ChallengeBattleData> dictChallengeBattle = new Dictionary<ChallengeBattleKey, ChallengeBattleData>();
    public static Dictionary<MWRebirthKey, MWRebirthData> dictMWRebirth = new Dictionary<MWRebirthKey, MWRebirthData>();
    static Dictionary<UnitSkinKey, UnitSkinData> dictUnitSkin = new Dictionary<UnitSkinKey, UnitSkinData>();
    static Dictionary<int, EggData> dictEgg = new Dictionary<int, EggData>();
    static Dictionary<int, DifficultData> dictDifficult = new Dictionary<int, DifficultData>();
    static List<BossBattleData> listBossBattle = new List<BossBattleData>();
    // The rebirth store's offers, in the order the store shows them.
    public static List<RebirthStorePackData> listRebirthStorePack = new List<RebirthStorePackData>();

    // Events and start options that no choice leads to: the ones a random draw may open.
    static List<EventData> listRandomEvent = new List<EventData>();
    static List<StartOptionData> listRandomStartOption = new List<StartOptionData>();

    public static List<BuffKey> listDebuff = new List<BuffKey>();
    // Skills that neither a unit nor an equipment starts with, other than the basic hits: the
    // astrologer's pool.
    public static List<SkillKey> listLearableSkill = new List<SkillKey>();
    public static List<TortureToolKey> listBasicTortureTool = new List<TortureToolKey>();
    public static List<RoomData> listSpeialModiRoom = new List<RoomData>();
    public static List<UnitData> listSpecialModiMonster = new List<UnitData>();

    // What the player can get: the unlocked rows of the data plus the player's own unlocks
    // (ResetMWUnlockItem, then RefreshGameData).
    public static List<UnitData> listUnlockMonster = new List<UnitData>();
    public static List<UnitData> listUnlockModiMonster = new List<UnitData>();
    public static List<RoomData> listUnlockRoom = new List<RoomData>();
    public static List<EquipmentData> listUnlockEquipment = new List<EquipmentData>();
    public static List<EquipmentData> listUnlockRareEquip = new List<EquipmentData>();

    static BData()
    {
        string[] arrLine = Resources.Load<TextAsset>("Data/Strings").text.Replace("\r", "").Split('\n');
        for (int i = 1; i < arrLine.Length; i++)
        {
            int nTab = arrLine[i].IndexOf('\t');
            if (nTab > 0)
                dictStrings[arrLine[i].Substring(0, nTab)] = arrLine[i].Substring(nTab + 1).Replace("\\n", "\n");
        }

        foreach (UnitData d in Load<UnitData>("Unit")) dictUnit.Add(d.sID, d);
        foreach (SkillData d in Load<SkillData>("Skill")) dictSkill.Add(d.eID, d);
        foreach (BuffData d in Load<BuffData>("Buff")) dictBuff.Add(d.eID, d);
        foreach (PowerData d in Load<PowerData>("Power")) dictPower.Add(d.eID, d);
        foreach (RelicData d in Load<RelicData>("Relic")) dictRelic.Add(d.eKey, d);
        foreach (RoomData d in Load<RoomData>("Room")) dictRoomKind.Add(d.eRoomKey, d);
        foreach (QuestData d in Load<QuestData>("Quest")) dictQuest.Add(d.eType, d);
        foreach (ActionData d in Load<ActionData>("Action")) dictAction.Add(d.eKey, d);
        foreach (ActionStoreData d in Load<ActionStoreData>("ActionStore")) dictActionStore.Add(d.eKey, d);
        foreach (HeroUpgradeCardData d in Load<HeroUpgradeCardData>("HeroUpgrade")) dictHeroUpgrade.Add(d.eKey, d);
        foreach (BookData d in Load<BookData>("Book")) dictBook.Add(d.eKey, d);
        foreach (EventData d in Load<EventData>("Event")) dictEvent.Add(d.eKey, d);
        foreach (StartOptionData d in Load<StartOptionData>("StartOption")) dictStartOption.Add(d.eKey, d);
        foreach (MawangData d in Load<MawangData>("Mawang")) dictMawang.Add(d.eID, d);
        foreach (EquipmentData d in Load<EquipmentData>("Equipment")) dictEquipment.Add(d.sID, d);
        foreach (TortureToolData d in Load<TortureToolData>("TortureTool")) dictTortureTool.Add(d.eKey, d);
        foreach (RebirthStoreData d in Load<RebirthStoreData>("RebirthStore")) dictRebirthStore.Add(d.eKey, d);
        foreach (ChallengeBattleData d in Load<ChallengeBattleData>("ChallengeBattle")) dictChallengeBattle.Add(d.eKey, d);
        foreach (UnitSkinData d in Load<UnitSkinData>("UnitSkin")) dictUnitSkin.Add(d.eKey, d);
        foreach (MWRebirthData d in Load<MWRebirthData>("MWRebirth")) dictMWRebirth.Add(d.eKey, d);
        foreach (EggData d in Load<EggData>("Egg")) dictEgg.Add(d.nID, d);
        foreach (DifficultData d in Load<DifficultData>("Difficult")) dictDifficult.Add(d.nLevel, d);
        listBossBattle = Load<BossBattleData>("BossBattle");
        listRebirthStorePack = Load<RebirthStorePackData>("RebirthStorePack");

        List<EventKey> listSubDist = new List<EventKey>();
        foreach (EventData d in dictEvent.Values)
        {
            listSubDist.AddRange(d.arrSubDist01);
            listSubDist.AddRange(d.arrSubDist02);
            listSubDist.AddRange(d.arrSubDist03);
        }
        foreach (EventData d in dictEvent.Values)
            if (!listSubDist.Contains(d.eKey))
                listRandomEvent.Add(d);

        listSubDist.Clear();
        foreach (StartOptionData d in dictStartOption.Values)
            listSubDist.AddRange(d.arrSubDist);
        foreach (StartOptionData d in dictStartOption.Values)
            if (!listSubDist.Contains(d.eKey))
                listRandomStartOption.Add(d);

        foreach (BuffData d in dictBuff.Values)
            if (d.bDebuff)
                listDebuff.Add(d.eID);

        List<SkillKey> listStartSkill = new List<SkillKey>();
        foreach (UnitData d in dictUnit.Values) listStartSkill.AddRange(d.listStartSkill);
        foreach (EquipmentData d in dictEquipment.Values) listStartSkill.AddRange(d.listSkill);
        foreach (SkillData d in dictSkill.Values)
            if (d.eID != SkillKey.eNone && d.eID != SkillKey.eAttack && !listStartSkill.Contains(d.eID))
                listLearableSkill.Add(d.eID);

        foreach (TortureToolData d in dictTortureTool.Values)
            if (!d.bLock)
                listBasicTortureTool.Add(d.eKey);
        foreach (RoomData d in dictRoomKind.Values)
            if (d.listRecipe.Count > 0)
                listSpeialModiRoom.Add(d);
        foreach (UnitData d in dictUnit.Values)
            if (d.listRecipe.Count > 0)
                listSpecialModiMonster.Add(d);
    }

    /// <summary>
    /// Reads a table into rows of T, one a line after the header.
    /// </summary>
    static List<T> Load<T>(string strName) where T : new()
    {
        List<T> list = new List<T>();
        string[] arrLine = Resources.Load<TextAsset>("Data/" + strName).text.Replace("\r", "").Split('\n');
        string[] arrHead = arrLine[0].Split('\t');
        for (int i = 1; i < arrLine.Length; i++)
        {
            if (arrLine[i].Length == 0)
                continue;
            string[] arrCell = arrLine[i].Split('\t');
            T row = new T();
            for (int j = 0; j < arrHead.Length; j++)
            {
                FieldInfo field = typeof(T).GetField(arrHead[j]);
                field.SetValue(row, Parse(field.FieldType, j < arrCell.Length ? arrCell[j] : string.Empty));
            }
            list.Add(row);
        }
        return list;
    }

    static object Parse(Type type, string strValue)
    {
        if (type == typeof(string))
            return strValue.Replace("\\n", "\n");
        if (type == typeof(Sprite))
            return Resources.Load<Sprite>(strValue);
        if (type.IsArray || type.IsGenericType)
        {
            Type typeItem = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
            string[] arrItem = strValue.Length == 0 ? new string[0] : strValue.Split(typeItem == typeof(string) ? '|' : ',');
            IList list = type.IsArray ? (IList)Array.CreateInstance(typeItem, arrItem.Length) : (IList)Activator.CreateInstance(type);
            for (int i = 0; i < arrItem.Length; i++)
            {
                if (type.IsArray)
                    list[i] = Parse(typeItem, arrItem[i]);
                else
                    list.Add(Parse(typeItem, arrItem[i]));
            }
            return list;
        }
        if (strValue.Length == 0)
            return Activator.CreateInstance(type);
        if (type.IsEnum)
            return Enum.Parse(type, strValue);
        if (type == typeof(bool))
            return strValue == "1";
        return Convert.ChangeType(strValue, type, CultureInfo.InvariantCulture);
    }

    static V Get<K, V>(Dictionary<K, V> dict, K key) where V : class
    {
        V value;
        dict.TryGetValue(key, out value);
        return value;
    }

    public static string GetStrings(string key)
    {
        return dictStrings[key];
    }

    public static UnitData GetUnit(short sID) { return Get(dictUnit, sID); }
    public static SkillData GetSkill(SkillKey eKey) { return Get(dictSkill, eKey); }
    public static BuffData GetBuff(BuffKey eKey) { return Get(dictBuff, eKey); }
    // BuffIcon values are the BuffKey values of the same name.
    public static BuffData GetBuff(BuffIcon eIcon) { return Get(dictBuff, (BuffKey)eIcon); }
    public static PowerData GetPower(PowerKey eKey) { return Get(dictPower, eKey); }
    public static RelicData GetRelic(RelicKey eKey) { return Get(dictRelic, eKey); }
    public static RoomData GetRoom(RoomKey eKey) { return Get(dictRoomKind, eKey); }
    public static ActionData GetAction(TaskKey eKey) { return Get(dictAction, eKey); }
    public static ActionStoreData GetActionStoreData(ActionStoreKey eKey) { return Get(dictActionStore, eKey); }
    public static HeroUpgradeCardData GetHeroUpgradeData(HeroUpgradeKey eKey) { return Get(dictHeroUpgrade, eKey); }
    public static BookData GetBook(BookKey eKey) { return Get(dictBook, eKey); }
    public static EventData GetEvent(EventKey eKey) { return Get(dictEvent, eKey); }
    public static StartOptionData GetStartOption(EventKey eKey) { return Get(dictStartOption, eKey); }
    public static MawangData GetMawang(MawangKey eKey) { return Get(dictMawang, eKey); }
    public static EquipmentData GetEquipment(short sID) { return Get(dictEquipment, sID); }
    public static TortureToolData GetTortureToolData(TortureToolKey eKey) { return Get(dictTortureTool, eKey); }
    public static RebirthStoreData GetRebirthStore(ValueKey eKey) { return Get(dictRebirthStore, eKey); }
    public static ChallengeBattleData GetChallengeBattle(ChallengeBattleKey eKey) { return Get(dictChallengeBattle, eKey); }
    public static UnitSkinData GetUnitSkinData(UnitSkinKey eKey) { return Get(dictUnitSkin, eKey); }
    public static MWRebirthData GetMWRebirth(MWRebirthKey eKey) { return Get(dictMWRebirth, eKey); }
    public static EggData GetEgg(int nID) { return Get(dictEgg, nID); }
    public static DifficultData GetDifficultData(int nLevel) { return Get(dictDifficult, nLevel); }

    /// <summary>
    /// Boss battles go on past the table: every later one is fought against its last row.
    /// </summary>
    public static BossBattleData GetBossBattleData(int nBossIndex)
    {
        return listBossBattle[Mathf.Min(nBossIndex, listBossBattle.Count - 1)];
    }

    public static bool IsBuff(BuffKey eKey) { return dictBuff[eKey].bBuff; }
    public static bool IsDebuff(BuffKey eKey) { return dictBuff[eKey].bDebuff; }
    public static bool IsTurnbaseBuff(BuffKey eKey) { return dictBuff[eKey].bTurnbase; }

    public static EventData GetRandomEvent()
    {
        return listRandomEvent[UnityEngine.Random.Range(0, listRandomEvent.Count)];
    }

    /// <summary>
    /// A new draw on every read; the same option can come again.
    /// </summary>
    public static StartOptionData eRandomStartOption
    {
        get { return listRandomStartOption[UnityEngine.Random.Range(0, listRandomStartOption.Count)]; }
    }

    /// <summary>
    /// Heroes of the battle's kind (elite heroes in a special battle) whose grade lies in
    /// [byMinGrade, byMaxGrade].
    /// </summary>
    public static List<UnitData> GetHeroByGrade(byte byMinGrade, byte byMaxGrade, bool isSpecialBattle)
    {
        UnitType eType = isSpecialBattle ? UnitType.eHeroSpecial : UnitType.eHeroGeneral;
        List<UnitData> list = new List<UnitData>();
        foreach (UnitData d in dictUnit.Values)
            if (d.eUnitType == eType && byMinGrade <= d.byGrade && d.byGrade <= byMaxGrade)
                list.Add(d);
        return list;
    }

    /// <summary>
    /// Unlocked monsters whose grade lies in [byMinGrade, byMaxGrade].
    /// </summary>
    public static List<UnitData> GetMonsterByGrade(byte byMinGrade, byte byMaxGrade)
    {
        return listUnlockMonster.FindAll(d => byMinGrade <= d.byGrade && d.byGrade <= byMaxGrade);
    }

    public static List<RoomData> GetUnlockRoomByType(RoomType eType)
    {
        return listUnlockRoom.FindAll(d => d.eRoomType == eType);
    }

    /// <summary>
    /// The skills that units of the same kind as the owner of listSkill start with, other than
    /// listSkill's own: the pool of an extra skill for a hero.
    /// </summary>
    public static List<SkillKey> GetSkillByUnitType(List<SkillKey> listSkill)
    {
        List<UnitType> listType = new List<UnitType>();
        foreach (UnitData d in dictUnit.Values)
            if (d.listStartSkill.Exists(e => listSkill.Contains(e)))
                listType.Add(d.eUnitType);

        List<SkillKey> list = new List<SkillKey>();
        foreach (UnitData d in dictUnit.Values)
        {
            if (!listType.Contains(d.eUnitType))
                continue;
            foreach (SkillKey e in d.listStartSkill)
                if (!listSkill.Contains(e) && !list.Contains(e))
                    list.Add(e);
        }
        return list;
    }

    /// <summary>
    /// How well the tool works on a prisoner: its effect level (1 to 3) for the prisoner's grade.
    /// </summary>
    public static int GetTortureEffect(short sPrisonerID, TortureToolKey eKey)
    {
        List<int> listEffect = dictTortureTool[eKey].listEffect;
        return listEffect[Mathf.Min(dictUnit[sPrisonerID].byGrade, listEffect.Count - 1)];
    }

    /// <summary>
    /// Puts the unlock lists back to what the data unlocks for every demon lord.
    /// </summary>
    public static void ResetMWUnlockItem()
    {
        listUnlockMonster.Clear();
        listUnlockModiMonster.Clear();
        listUnlockRoom.Clear();
        listUnlockEquipment.Clear();
        listUnlockRareEquip.Clear();

        foreach (UnitData d in dictUnit.Values)
            if (!d.bLock)
                UnlockUnit(d);
        foreach (RoomData d in dictRoomKind.Values)
            if (!d.bLock)
                UnlockRoom(d);
        foreach (EquipmentData d in dictEquipment.Values)
            if (!d.bLock)
                UnlockEquipment(d);
    }

    static void UnlockUnit(UnitData d)
    {
        List<UnitData> list = d.listRecipe.Count > 0 ? listUnlockModiMonster : listUnlockMonster;
        if (d.isMonster && !list.Contains(d))
            list.Add(d);
    }

    static void UnlockRoom(RoomData d)
    {
        if (d.listRecipe.Count == 0 && !listUnlockRoom.Contains(d))
            listUnlockRoom.Add(d);
    }

    // Grade 3 and up is rare equipment.
    static void UnlockEquipment(EquipmentData d)
    {
        List<EquipmentData> list = d.byGrade >= 3 ? listUnlockRareEquip : listUnlockEquipment;
        if (!list.Contains(d))
            list.Add(d);
    }

    /// <summary>
    /// Total reads (counted over every read-through, as PlayerBookData.nTotalReadCnt is) at which
    /// the book is read through once more: its read count for each of the nReadClearCnt done and
    /// the next. With bRelic the relic eReduceReadCount takes one read off.
    /// </summary>
    public static int GetMaxBookReadCnt(BookKey eKey, int nReadClearCnt, bool bRelic)
    {
        int nMax = dictBook[eKey].nReadCnt * (nReadClearCnt + 1);
        if (bRelic && GC.CheckRelic(RelicKey.eReduceReadCount))
            nMax -= 1;
        return nMax;
    }

    /// <summary>
    /// Adds the player's own unlocks (kept in the save) to the unlock lists, with the equipment
    /// made from each unlocked monster.
    /// </summary>
    public static void RefreshGameData()
    {
        if (GC.current.listUnlockUnit != null)
            foreach (short sID in GC.current.listUnlockUnit)
                UnlockUnit(dictUnit[sID]);
        if (GC.current.listUnlockRoom != null)
            foreach (RoomKey eKey in GC.current.listUnlockRoom)
                UnlockRoom(dictRoomKind[eKey]);

        foreach (EquipmentData d in dictEquipment.Values)
        {
            UnitData unit = d.sID < 1000 ? null : GetUnit((short)(d.sID < 2000 ? d.sID - 1000 : d.sID - 2000 + 20000));
            if (unit != null && (listUnlockMonster.Contains(unit) || listUnlockModiMonster.Contains(unit)))
                UnlockEquipment(d);
        }
    }
}
