using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

namespace CC
{
    /// <summary>
    /// The player's save state (GC.current): the run in progress, and what lasts between runs.
    /// </summary>
    public class PlayerData
    {
        // ---- The run in progress. A fresh one is made by GC.StartNewRun.
        public bool isPlaying;
        public MawangKey eMawang;
        // Level picked for the run (ScrollItemLvPick).
        public int nMWLevel;
        public int nDifficult;
        public int nDay;
        public long nGold;
        public long uSoul;
        public float fMana;
        public ObscuredFloat fMWHP;
        // Seed of the run; SetRandomSeed mixes it with the key and the day.
        public int nRandomSeed;
        // Last uID handed out to a monster, an area or a prisoner.
        public long uLastUID;
        public PlayerMonsterData dataMW;
        // Permanent demon-lord stat changes (AddMWStat): eHP, eAttack, eDefence.
        public Dictionary<BuffKey, int> dictMWStat = new Dictionary<BuffKey, int>();
        public Dictionary<long, PlayerAreaData> dictAreaBlueprint = new Dictionary<long, PlayerAreaData>();
        public int nNowMaxDungeonY;
        public int nNowMinDungeonY;
        public Dictionary<long, PlayerMonsterData> dictMonster = new Dictionary<long, PlayerMonsterData>();
        public Dictionary<long, PlayerPrisonerData> dictPrisoner = new Dictionary<long, PlayerPrisonerData>();
        // Tortures in progress, and those whose end day has come, waiting for their result; both
        // keyed by the prisoner's uID.
        public Dictionary<long, PlayerTortureData> dictTorture = new Dictionary<long, PlayerTortureData>();
        public Dictionary<long, PlayerTortureData> dictCompleteTorture = new Dictionary<long, PlayerTortureData>();
        // Held relics and their count; 0 = switched off (InActiveRelic).
        public Dictionary<RelicKey, int> dictRelic = new Dictionary<RelicKey, int>();
        public List<RelicKey> listBanRelic = new List<RelicKey>();
        public Dictionary<BookKey, PlayerBookData> dictBook = new Dictionary<BookKey, PlayerBookData>();
        public Dictionary<long, PlayerHeroUpgradeData> dictHeroUpgrade = new Dictionary<long, PlayerHeroUpgradeData>();
        public TaskKey[,] eTaskTree;
        public int nNowTaskTreeX = -1;
        public int nNowTaskTreeY = -1;
        public int[,] arrLastActionPoint;
        public EventKey eLastActionEventKey;
        public ActionStoreKey eLastActionStoreItem;
        public bool bFinishMonsterCompose;
        public bool bBossKill;
        public List<EventKey> listEvent = new List<EventKey>();
        public UIActionType eDungeonUIType;
        public int nTotalConsMonsterGrade;
        public int nTotalFalledHeroGrade;
        public BattleMode eBattleMode;
        public ChallengeBattleKey eChallengeBatteKey;
        public int nChallengeBattleDiff;
        // Counters of the run, keyed by ValueKey (GetInt/GetFloat/GetLong).
        public Dictionary<ValueKey, int> dictInt = new Dictionary<ValueKey, int>();
        public Dictionary<ValueKey, float> dictFloat = new Dictionary<ValueKey, float>();
        public Dictionary<ValueKey, long> dictLong = new Dictionary<ValueKey, long>();
        // Statistics of the run (AddLog/GetLog/SetLog).
        public Dictionary<LogKey, int> dictLog = new Dictionary<LogKey, int>();
        // Steps done of each quest, and the quests failed in this run.
        public Dictionary<QuestType, int> dictQuestStep = new Dictionary<QuestType, int>();
        public List<QuestType> listFailQuest = new List<QuestType>();
        // What the run has met (AddItemLog).
        public List<short> listLogUnit = new List<short>();
        public List<RoomKey> listLogRoom = new List<RoomKey>();
        public List<short> listLogEquipment = new List<short>();
        public List<short> listLogHero = new List<short>();
        // Tools held by a torture, in progress or waiting for its result.
        public List<TortureToolKey> listUseTortureTool = new List<TortureToolKey>();

        // ---- What lasts between runs.
        public List<RoomKey> listUnlockRoom = new List<RoomKey>();
        public List<RelicKey> listUnlockRelic = new List<RelicKey>();
        public List<short> listUnlockUnit = new List<short>();
        public List<SkillKey> listUnlockSkill = new List<SkillKey>();
        public List<TortureToolKey> listUnlockTortureTool = new List<TortureToolKey>();
        public Dictionary<ValueKey, PlayerRebirthStoreData> dictRebirthStore = new Dictionary<ValueKey, PlayerRebirthStoreData>();
        public Dictionary<ShopID, ObscuredInt> dictShop = new Dictionary<ShopID, ObscuredInt>();
        public long uMaseog;
        public Dictionary<MawangKey, MWRebirthInfo> dictMWRebirth = new Dictionary<MawangKey, MWRebirthInfo>();
        // Highest difficulty each challenge battle was cleared at.
        public Dictionary<ChallengeBattleKey, int> dictChallengeClear = new Dictionary<ChallengeBattleKey, int>();
        public Dictionary<ValueKey, bool> dictBool = new Dictionary<ValueKey, bool>();
        // Rooms and monsters handed on from the last run.
        public List<PlayerAreaData> listSuccRoom = new List<PlayerAreaData>();
        public List<PlayerMonsterData> listSuccMonster = new List<PlayerMonsterData>();
        // The settings (GC.option).
        public OptionData option = new OptionData();
    }
}
