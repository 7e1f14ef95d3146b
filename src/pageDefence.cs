/*
 * Declares the field set of a partial `UIMgr` subclass that drives a dungeon-defence screen, with
 * no methods of its own. It holds inspector-assigned references to many UI panels and their
 * widgets, and enum and flag fields that record which panel or choice is current. It also holds
 * runtime collections for the battle: areas, rooms, units, kills and floating texts. Values such
 * as gold, soul, notoriety and kill scores use the anti-cheat library's obscured types.
 * `Coroutine` handles are kept for animations and loading so that specific runs can be referred to
 * later.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CC;
using System;

using Random = UnityEngine.Random;
using CodeStage.AntiCheat.ObscuredTypes;

public partial class pageDefence : UIMgr {
	/// <summary>
	/// Public so other classes can read and assign it, but hidden from Unity's inspector; as a
	/// public field of a serializable type, Unity may still serialize it.
	/// </summary>
	[HideInInspector]
	public Tooltip tooltip;
	/// <summary>
	/// Static, so one value is shared by every instance of the class and can be read without
	/// holding a reference to any of them.
	/// </summary>
	public static pageDefence obj;
	/// <summary>
	/// Has no initializer, so it is null until assigned, and indexing it before then throws.
	/// </summary>
	int[,] nTempCardPoint;

	public TaskKey eBattleKind;

	public Text textBuildSkip;
    /// <summary>
    /// Both card dimensions default to 0, so `vCardSize` reads as (0, 0) until they are assigned.
    /// </summary>
    float fCardWidth;
    float fCardHeight;
    public Image imgTopUnderScreen;
    public Image imgDifficultIcon;

	/// <summary>
	/// `Header` only adds a label above the following fields in the inspector; it does not change
	/// how the fields are stored or serialized.
	/// </summary>
	[Header("Setting UI")]
	public GameObject goUIBattle;
	public GameObject goUICardSelect;
	public GameObject goUIPlayerCardList;
	public GameObject goUIDealerStore;
	public GameObject goUIActionEvent;
	public GameObject goUIMonsterSet;
	public GameObject goUIDungeonSet;
	public GameObject goUIBattleResult;
	public GameObject goUIStartGame;
	public GameObject goUIQuest;
	public GameObject goUITopbarMonView;
	public GameObject goUIMWCompose;
	public GameObject goUIRoomSpecialModiList;
	public GameObject goUIRoomSpecialModi;
	public GameObject goUIMonsterSpecialModiList;
	public GameObject goUIMonsterSpecialModi;
	public GameObject goUIMonsterList;
	public GameObject goUIMonsterComposeList;
	public GameObject goUIChoiceMonCompose;
	public GameObject goUIUnitSkillChange;
	public GameObject goUIRoomExchange;
	public GameObject goUIHeroUpgrade;
	public GameObject goUIRoomUpgrade;
	public GameObject goUIMonsterSale;
	public GameObject goUIFreeSelectItem;
	public GameObject goUIMiniMap;
	public GameObject goUITorture;
	public GameObject goUIDarkDealer;
	public GameObject goUIDarkDealerMain;
	public GameObject goTopbarMWTitle;
	/// <summary>
	/// Has no initializer, unlike most dictionaries here, so it is null until assigned, and any
	/// lookup before then throws `NullReferenceException`.
	/// </summary>
	Dictionary<GameObject, bool> dictUIActive;

	public GameObject goMenuTitle;
	public Text txtMenuTitle;
	public GameObject goTopDesc;
	public GameObject goMiddleDesc;
	public Text txtTopDesc;
	public Text txtMiddleDesc;
	public Text txtBack;
	bool bFullPrison = false;

	[Header("DarkDealer")]
	public List<ActionCard> listDarkDealerActionCard;
	public Text textDarkDealerMainNext;

	[Header("DarkDealerSub")]
	public Text textDarkDealerBack;
	public Text textDarkDealerSelect;
	public List<ScrollItemDarkStore> listDarkStoreCard;
	public CardCmd eNowDarkDealerAction;
	/// <summary>
	/// Created with the object, so code can add to it straight away without a null check.
	/// </summary>
	List<ScrollItemDarkStore> listSelectDarkDealerItem = new List<ScrollItemDarkStore>(); 
	ScrollItemDarkStore itemSelectDarkDealerItem;
	public Button btnDarkDealerSelect;

	[Header("Torture")]
	public SortMgr mgrSortTorture;
	public Image imgTortureExpectEffect;
	public Image imgTortureDefMental;
	public Image imgTortureExpectMental;
	public Image imgTorturePrisoner;
	PlayerTortureData dataTempTorture;
	int nTortureProcessIdx;
	public Image imgTortureTool;
	public Image imgTorturer;
	public Text textTortureExpectDay;
	public List<ScrollItemCard> listTortureMaterialCard;
	public Text textBackTorture;
	public Text textNextTorture;
	public GameObject goNextTorture;
	public Text textStartTorture;
	public GameObject goStartTorture;


	[Header("MiniMap")]
	public List<ScrollItemMiniMap> listMiniMapImg;
	public RectTransform rtMiniMapContent;
	public GridLayoutGroup glgMiniMapScroll;
	public ScrollRect srMiniMap;

	[Header("Free Select Item")]
	public List<DicItem> listFreeSelectItem;
	public GameObject goFreeSelectDetail;
	public ScrollItemCard itemFreeSelectDetail;
	public Text textFreeSelectAdd;
	public Text textFreeSelectClose;
	DicItem itemSelectFreeItem;
	public Text textFreeSelectSortType;

	/// <summary>
	/// Private fields are not serialized by Unity, so these defaults of grade sorting and the
	/// `eNone` kind are the real starting values on every load.
	/// </summary>
	SortType eFreeSelectSortType = SortType.eGrade;
	DicKinds eFreeSelectKind = DicKinds.eNone;

	[Header("Monster Sale")]
	public List<ScrollItemActionStore> listMonsterSaleItem;
	public Text textMonsterSaleBtn;
	public Text textMonsterSaleBack;
	List<long> listSaleMonsterUID = new List<long>();
	/// <summary>
	/// Public and serialized, so a value saved on the component in the inspector replaces this
	/// `eHP` initializer when the object loads; the same holds for `monsterBatchSort` and
	/// `nBossDays`.
	/// </summary>
	public SortType eMonsterSaleSort = SortType.eHP;
	public Text textMonsterSaleSort;

	[Header("Room Upgrade")]
	public Text textRoomUpgradeBack;
	public Text textRoomUpgradeConfirm;

	public GameObject goRoomUpgradeConfirm;

	[Header("Hero Upgrade")]
	public List<ScrollItemHeroUpgrade> listHeroUpgradeItem;
	/// <summary>
	/// Unity does not serialize `Dictionary` fields, so this public dictionary never appears in the
	/// inspector and always starts empty from its initializer.
	/// </summary>
	public Dictionary<HeroUpgradeCmd, List<HeroUpgradeKey>> dictPlayerHeroUpgrade = new Dictionary<HeroUpgradeCmd, List<HeroUpgradeKey>>();
	public HeroUpgradeKey eHeroUpgradeKey;
	public GameObject goHeroUpgradeConfirm;
	public Text textHeroUpgradeConfirm;

	[Header("Room Exchange")]
	public List<ScrollItemPlayerRoom> listSelectedRoomExchangeItem = new List<ScrollItemPlayerRoom>();
	/// <summary>
	/// `HideInInspector` only hides the field; the dictionary starts empty from its initializer
	/// either way.
	/// </summary>
	[HideInInspector]
	public Dictionary<long, PlayerAreaData> dictSelectRoomExchange = new Dictionary<long, PlayerAreaData>();
	PlayerAreaData dataTempSelectExchnRoom;
	public GameObject goSaveExchangeRoom;
	public Text textSaveExchangeRoom;
	public GameObject goExchangeRoom;
	public Text textExchangeRoom;
	public Text textExchangeBack;

	[Header("Unit Skill Change")]
	public Text textChangeUnitSkillPrice;
	public ScrollItemCard itemSkillCngUnit;
	public List<ScrollItemSkill> listSkillCngItem;
	/// <summary>
	/// Still public and serializable, only hidden, so Unity can keep saved contents for it that
	/// replace the empty initializer.
	/// </summary>
	[HideInInspector]
	public List<ScrollItemSkill> listSeleCngItem = new List<ScrollItemSkill>();
	[HideInInspector]
	public PlayerMonsterData dataSkillCngMon;
	public GameObject goSkillCng;
	public Text textSkillCng;
	public Text textSkillCngBack;

	[Header("Choice Mon Compose")]
	public Button btnChoiceConfirm;
	public Text textChoiceConfirm;
	public Text textChoiceBack;
	PlayerMonsterData dataChoiceMon;
	public List<long> listChoiceMaterial;
	public List<ScrollItemCard> listChoiceMonCom;

	[Header("MonsterSpecialModi")]
	public ScrollItemMonsterSpecialModi itemSpecialMonsterModi;
	public Text txtSpecialMonsterModiStart;
	public Text textSpecialMonsterModiBack;
	public List<ScrollItemCard> listSpecialMonsterModiMaterial;

	[Header("MonsterSpecialModiList")]
	public List<ScrollItemMonsterSpecialModi> listSpecialMonsterModiList;
	public Button btnSpecialMonsterModiSelect;
	public Text textMonsterSpecialModiListTitle;
	public Text textMonsterSpecialModiListNext;
	public Text textMonsterSpecialModiListSelect;
	public GameObject goMonsterSpecialLoading;

	[Header("RoomSpecialModi")]
	public ScrollItemRoomSpecialModi itemSpecialModi;
	public RoomKey eSpecialModiMain;
	public Text txtSpecialModiStart;
	public Text textSpecialModiBack;

	[Header("RoomSpecialModiList")]
	public List<ScrollItemRoomSpecialModi> listSpecialModiList;
	public Button btnSpecialModiSelect;
	public Text textRoomSpecialModiListTitle;
	public Text textRoomSpecialModiListNext;
	public Text textRoomSpecialModiListSelect;
	public GameObject goRoomSpecialLoading;
	/// <summary>
	/// Starts at -1 rather than at the type's default of 0; the public field is serialized, so the
	/// saved inspector value wins over this initializer.
	/// </summary>
	public short sSpecialMonsterModiMain = -1;

	[Header("DungeonSet")]
	public ScrollItemCard itemDungeonChn;
	public ScrollItemCard itemDungeonUpg;
	public ScrollItemCard itemDungeonSet;
	public Button btnDungeonChn;
	public Text txtDungeonChn;
	public Button btnDungeonUpg;
	public Text txtDungeonUpg;
	public Button btnDungeonSet;
	public Text txtDungeonSet;
	PlayerAreaData dataDungeonChn;
	PlayerAreaData dataDungeonUpg;
	PlayerAreaData dataDungeonSet;

	[Header("MWCompose")]
	public ScrollItemCard itemMWComposeCard;
	public List<ScrollItemCard> listMWComposeMon;
	[HideInInspector]
	public List<long> listComposeMon = new List<long>();
	public GameObject goMWComposeConfirm;
	public GameObject goMWComposeBack;
	public Text textMWComposeBack;
	public Text textMWComposeConfirm;
	public Text textMWComposeNext;

	[Header("RelicGetView")]
	public GetRelic itemGetRelic;

	[Header("Topbar Mon View")]
	public List<ScrollItemCard> listTopbarMonViewItem;
	public ScrollRect srTopbarMonListScroll;

	[Header("Quest")]
	public List<ScrollItemQuest> listQuestItem;

	[Header("BattleResult")]
	public RectTransform rtBattleResultPanel;
	public RectTransform rtBionicPanel;
	public GameObject goChangeCardAnim;
	public List<ScrollItemBattleResult> listBattleResultItem;

	/// <summary>
	/// All four end flags start `true`, not `false`, so their phases are treated as finished until
	/// code clears them.
	/// </summary>
	bool bBattleRewardEnd = true;
	bool bStoreEnd = true;
	bool bBattleResultEnd = true;
	bool bStartOptionEnd = true;

	/// <summary>
	/// Null until assigned, so reading unit experience from it before then throws.
	/// </summary>
	Dictionary<long, int> dictUnitExp;

	int nMWExp = 0;
	int nBattleExp = 0;
	int nBattleUnitExp = 0;

	int nResultTouch;

	public Text txtBattleResultTitle;
	public Text textBattleResultNext;
	public Text textBattleResultMon;
	public Text textBattleResultRoom;
	public Text textBattleResultMonExp;
	public Text textBattleResultRoomExp;

	public Text textBattleResultMWName;
	public Text textBattleResultMWLevel;
	public Text textBattleResultMWExp;
	public Animator aniBattleResultMW;
	public Image imgBattleResultMWExpFill;
	public Image imgBattleResultMWExpFillInc;

	RelicKey eSelectBattleResultRelicKey;
	public ScrollItemCard itemBattleResultDecideCard;
	public GameObject goBattleResultDecide;
	public Text textBattleResultRelicGet;
	public Text textBattleResultRelicGiveUp;
	public Image imgBattleResultMWSym;
	public List<ScrollItemBattleReward> listBattleRewardItem;
	// The reward whose card pick is open; Back from the pick gives it back.
	[HideInInspector]
	public ScrollItemBattleReward itemBattleRewardPick;

	/// <summary>
	/// A `Coroutine` handle identifies one run started with `StartCoroutine`, and `StopCoroutine`
	/// can take it to end that run alone; it is null until a run is stored here.
	/// </summary>
	Coroutine crBattleResultAni;

	[Header("TopBarIcons")]
	public Button btnTopBarActionCard;
	public Button btnTopBarDungeon;
	public RectTransform rtTopBoard;
	public ParticleElt psUpgrade;
	public ParticleElt psSelect;
	public GraphicRaycaster grTopbar;
	public bool bTopDungeonMenu;
	public bool bTopPlayerMonMenu;
	public bool bTopActionCardMenu;
	public bool bTopQuestMenu;
	public bool bTopRelicInvenMenu;
	public bool bTopPlayerPrisonerMenu;
	Coroutine crMenuTitle;

	[Header("ActionEvent")]
	public List<EventDistItem> listEventItem;
	EventData dataActionEvent;
	bool bEventEnd = true;
	public Text txtEventDesc;
	public Image imgEventImage;

	[Header("CardSelect")]
	public List<GameObject> listCardSelectItem;
	int nCardSelectCnt;
	public GameObject goCardSelectSave;
	public CardCmd eCardSelectCmd;
	public CardCmd eCardSelectCmdBak;
	public Text textCardSelect;
	public Text textCardSkip;
	public GameObject goCardSkip;

	public GridLayoutGroup glgCardSelect;

	[HideInInspector]
	public ItemType eSeleType;
	/// <summary>
	/// Declared as `object`, so readers must cast it to the concrete item type before use, and a
	/// cast to the wrong type throws `InvalidCastException`.
	/// </summary>
	[HideInInspector]
	public object objSeleItem;

	[Header("PlayerCardList")]
	public List<ScrollItemCard> listPlayerCardItem;
	public GameObject goPlayerCardListSkip;
	public GameObject goPlayerCardListSelect;
	public ScrollRect srPlayerCardListScroll;
	public GameObject goPlayerCardListNext;
	public Text textPlayerCardListNext;
	public Text textPlayerCardListSkip;
	public Text textPlayerCardListSelect;
	public SortMgr mgrSortPlayerCardList;

	[Header("CardStore")]
	public List<ScrollItemActionStore> listStoreCard;
	public RectTransform rtTopRelic;
	public List<TopRelicElt> listTopRelic;
	public Button btnStoreBuy;
	public Text txtStoreBuy;
	public GridLayoutGroup glgTopRelic;

	/// <summary>
	/// `bEnterNight` starts `false`, and `sStoreItemID` starts at 0 because it has no initializer.
	/// </summary>
	bool bEnterNight = false;
	short sStoreItemID;

	public ScrollRect srStoreScroll;
	public Button btnActionStoreSelect;
	public Text txtActionStoreSelect;

	[Header("RoomBuild")]
	long uBuildAreaUID;
    public ScrollItemCard itemLeftCard;
    public ScrollItemCard itemRightCard;
    
	public GameObject goGameSpeed;
	public bool bMWAutoAtk;
	public Image imgTempBossEndBlack;
	public Text txtTempBossEnd;
	public GameObject goEndBossBattle;

	public List<ScrollItemPlayerMonster> listBatchMonItem;
	[Header("ViewRoomMonsterBatchAni")]
	public List<long> listBatchParticleArea = new List<long>();
    public BattleBackground bgBattle;
    public RectTransform rtBotPanel;
	
	public Text textBuff;
	public Text textPowerDesc;
	long uBatchMonID;
	public Text textAutoBatch;
	public Text textReBatch;
	public Text textBatchSave;
	public GameObject goAutoAtkElt;
	public Text textAutoAtkDesc;
	
	public Toggle toggleAutoAtk;
	public Image imgToggleAutoAtk;
	public Text textToggleAutoAtk;
	public Transform trToggleAutoAtk;

	[Header("Battle")]
	List<short> listTempPrisoner = new List<short>();

	/// <summary>
	/// Hidden but public, so a value saved on the component can replace the `eNone` start;
	/// `eLastClickPower` below is visible and behaves the same way.
	/// </summary>
	[HideInInspector]
	public PowerKey eSelectedPower = PowerKey.eNone;
	public PowerKey eLastClickPower = PowerKey.eNone;
	public List<PowerElt> listPower;
	public RectTransform rtManaPanel;
	public RectTransform rtPowerPanel;
	public Image imgMana;
	public Text textManaCnt;
	public Text textManaTotalCnt;

	/// <summary>
	/// Keyed by `BuffKey`, so it holds at most one buff item per key, and adding a key that is
	/// already present throws `ArgumentException`.
	/// </summary>
	Dictionary<BuffKey, ScrollItemPlayerBuff> dictMWBuffItem = new Dictionary<BuffKey, ScrollItemPlayerBuff>();

	public List<ScrollItemPlayerBuff> listMWBuff;
	public TooltipItem itemBuffDesc;
	ScrollItemPlayerBuff itemSelectBuff;
	bool bActionReset;

	/// <summary>
	/// Dictionary lookups use `Vector2.Equals`, which compares components exactly, unlike the
	/// tolerant `==` operator. A position computed a different way, for example 0.1f + 0.2f against
	/// 0.3f, may miss the stored key.
	/// </summary>
	[HideInInspector]
	public Dictionary<Vector2, List<long>> dictAreaByInout = new Dictionary<Vector2, List<long>>();
	/// <summary>
	/// Like `dictAreaByInout`, this dictionary matches `Vector2` keys exactly, so a centre that
	/// differs by any rounding error finds no area.
	/// </summary>
	[HideInInspector]
	public Dictionary<Vector2, Area> dictAreaByCenter = new Dictionary<Vector2, Area>();
	/// <summary>
	/// `dictArea` and `dictRoom` are keyed by long ids, and `Add` with an id already present throws
	/// `ArgumentException`, whereas the indexer replaces the old entry.
	/// </summary>
	[HideInInspector]
	public Dictionary<long, Area> dictArea = new Dictionary<long, Area>();
	[HideInInspector]
	public Dictionary<long, Room> dictRoom = new Dictionary<long, Room>();
	[HideInInspector]
	public List<KillData> listKill = new List<KillData>();
	[HideInInspector]
	public List<Unit> listAllUnit = new List<Unit>();
	[HideInInspector]
	public List<Unit> listDeadMonster = new List<Unit>();
	/// <summary>
	/// `listGoddess` and `dictGoddess` both start empty from their initializers.
	/// </summary>
	[HideInInspector]
	List<GoddessType> listGoddess = new List<GoddessType>();
	Dictionary<GoddessType, GoddessData> dictGoddess = new Dictionary<GoddessType, GoddessData>();

	/// <summary>
	/// These public lists are serializable, so saved contents can replace the empty initializers
	/// when the object loads.
	/// </summary>
	public List<BattleText> listBattleText = new List<BattleText>();
	public List<BuffText> listBuffText = new List<BuffText>();
	public List<GameMsgBox> listGameMsgBox = new List<GameMsgBox>();

	[Header("Defence")]
    public List<Unit> listMonsterPool;
	public AudioSource aBgmAudio;
	public AudioSource aEffectAudio;

	public Transform trAreaGrp;
	public Transform HeroGrp;

	public Text AttachTxt;

	public Text textGoldText;
	public Text textSoulText;

	public GameObject goDay;
	public Text textDay;

	public Text textMawangName;
	public Text textMawangHP;
	public RectTransform rtMawngHP;
	public Image imgMawangSym;

	public GameObject GoVictory;
	public Text txtVictory;
	/// <summary>
	/// Has no initializer and is private, so Unity does not create it; it stays null until code
	/// assigns a list.
	/// </summary>
	private List<float> listAttackSpd;
	private int nAttackSpdIdx;
	private Vector2 vGoldTextPos;

	List<short> listTempCreateHero = new List<short>();
	int nCreateHeroListIdx;

	public Transform trYT;
	public Transform trYM;
	public Transform trYB;

	/// <summary>
	/// The anti-cheat library's obscured types keep their values encoded in memory and convert
	/// implicitly to and from the plain `long`, `int` and `float` types.
	/// </summary>
	public ObscuredLong nBattleGold;
	public ObscuredLong uBattleSoul;
	
	[HideInInspector]
	public Room MWRoom;

	/// <summary>
	/// Private and not serialized, so 0.28f is always the starting value; `fTempHeroCreateTime`
	/// below likewise always starts at 59f.
	/// </summary>
	float fHeroCreateEndTimePer = 0.28f;

    /// <summary>
    /// Both create settings start at 1f and are hidden, but as public serialized fields a saved
    /// value can still replace them.
    /// </summary>
    [HideInInspector]
    public float fHeroCreateCycle = 1f;
    [HideInInspector]
    public float fHeroCreateRandFactor = 1f;

	[Header("Game Data")]
	ObscuredInt nTempNotoriety = 0;
	/// <summary>
	/// Initialized through the implicit conversion from int, so it starts at 100 in encoded form;
	/// `nTempNotoriety` above starts at 0 the same way.
	/// </summary>
	ObscuredInt nMaxHeroCreate = 100;

	/// <summary>
	/// `nBossDays` is shown in the inspector, so the component's saved value replaces 5, while the
	/// hidden `nBossIndex` still starts at -1 unless a saved value overrides it.
	/// </summary>
	public int nBossDays = 5;
	[HideInInspector]
	public int nBossIndex = -1;

	public List<Area> listPortal = new List<Area>();

	ObscuredFloat fHeroKillScore = 0;
	ObscuredFloat fEliteKillScore = 0;
	ObscuredFloat fBossKillScore = 0;
	float fTempHeroCreateTime = 59f;
	public ObscuredFloat fHeroBonus = 1f;

	float fAttachVal = 1;

	/// <summary>
	/// Keys are `Transform` references, so each entry lasts until it is removed, even if that
	/// transform's object is destroyed.
	/// </summary>
	public Dictionary<Transform, Vector2> dictStartPos = new Dictionary<Transform, Vector2>();

	public GameObject topMenuRollbackButton;

	[HideInInspector]
	public Unit MWUnit;
	public bool bClearHero;
	public float fBuffTimer;
	public AlertBox AlertBox;
	public AlertBox BossAlertBox;

	public Text txtGoddess;
	public GameObject goShowCardBG;

	/// <summary>
	/// Each handle is null until a started coroutine is stored in it.
	/// </summary>
	Coroutine crAddGoldAni;
	Coroutine crAddSoulAni;
	Coroutine crRechargeMana;
	Coroutine crSetNight;

    /// <summary>
    /// Private, so every load starts from `eNone` regardless of the inspector.
    /// </summary>
    UIActionType eTempUIAction = UIActionType.eNone;

	bool bUIActiveSave;

    [HideInInspector]
    public bool bMonEquipSet = false;
    [HideInInspector]
    public bool bMWCompose = false;
    [HideInInspector]
    public bool bMonCompose = false;
	CardCmd eNowWork;

	public ActionTreeCanvas actionTreeCanvas;
	public List<ScrollItemCard> listShowCard;
	
    public bool bGetRelicAni = false;
    Coroutine crGetRelicAni;

    public Text BtCompareSortText;
    public ScrollRect ScrollRectCompareItems;

    [Header("MonsterList")]
    public Image imgMonsterTitle;
    public Text textMonsterTitle;
    public List<ScrollItemCard> listMonsterLists;
    public ScrollItemCard MWMonsterLists;
    public ScrollRect ScrollRectMonsterLists;
    public Text BtTextMonsterList;
    SortType ComposeMonsort = SortType.eGet;
    public GameObject goPlayerMonsterListSort;

    [Header("MonsterComposeList")]
    public List<ScrollItemCard> listMonsterComposeTargetLists;
    public ScrollItemCard monsterComposeFirst;
    public ScrollItemCard monsterComposeSecond;
    public RectTransform rtMonsterComposeLists;
    public ScrollRect ScrollRectMonsterComposeLists;
    public GameObject goMonsterComposeSelect;
    public GameObject goMonsterComposeNext;
    public Text txtMonsterComposeList;
    public Text txtMonsterComposeConfirm;
    public Text txtMonsterComposeBack;

    public bool bUnitSkillChangeEnd;

    public ActionCard selectActionCard;

    ScrollItemActionStore itemSpecialModiStore;
    ScrollItemActionStore itemSpecialMonModiStore;
    /// <summary>
    /// Created empty with the object, so callers can add to them without a null check; as public
    /// serialized lists, saved contents can replace them.
    /// </summary>
    public List<PlayerMonsterData> listUnLocationMonsters = new List<PlayerMonsterData> ();    
    public List<MonsterDataAddBattleStat> listUnLocationMonstersAddBattleStat = new List<MonsterDataAddBattleStat> ();
    public SortType monsterBatchSort = SortType.eHP;
    public Text btTextMonsterBatchSort;
    public RectTransform rtMonsterBachSortBG;
    long nSelectBatchMonsterUID;

	public bool bManaChanged;
	public bool bAutoAtk;
	Coroutine crPower;
	Coroutine crSpindrift;
	/// <summary>
	/// Starts at -1 rather than 0, while `nSelectBatchMonsterUID` above has no initializer and
	/// starts at 0.
	/// </summary>
	public int nSelectBatchMonsterPos = -1;

	bool bDarkDealerEnd = true;

	/// <summary>
	/// Starts as an empty list, and `tutorialTextListPos` starts at 0, so reading the list at that
	/// position before any text is added throws `ArgumentOutOfRangeException`.
	/// </summary>
	List<string> tutorialTextList = new List<string>();

	[Header("Tutorial")]
	public GameObject goTutorial;
	public GameObject goTutoBackButton;
	public GameObject goTutoNextButton;
	public Text textTitle;
	public Text TextTutorial;
	public GameObject goTutorialButton;

	/// <summary>
	/// Default 0; `nowTutorialKind` takes the enum's zero value and `miniMapPos` starts at 0f.
	/// </summary>
	int tutorialTextListPos;
	TutorialKinds nowTutorialKind;

    float miniMapPos;

    public Dictionary<BuffKey, int> dictDungeonVisitBuff = new Dictionary<BuffKey, int>();

    /// <summary>
    /// Builds a new `Vector2` from the two fields on every read. Since `Vector2` is a struct,
    /// callers get a copy, and changing it leaves `fCardWidth` and `fCardHeight` unchanged.
    /// </summary>
    public Vector2 vCardSize {
        get {
            return new Vector2(fCardWidth, fCardHeight);
        }
    }

    #region UI

    /// <summary>
    /// Keys are the objects themselves, so an entry for a destroyed `GameObject` stays until it is
    /// removed; `dictTopButton` holds `Button` keys the same way.
    /// </summary>
    Dictionary<GameObject, bool> dictAreaCursor = new Dictionary<GameObject, bool>();
	Dictionary<Button, bool> dictTopButton = new Dictionary<Button, bool>();
	
	/// <summary>
	/// Compares b to a, which reverses the natural order and sorts by `nPower` from high to low.
	/// For powers 3, 7 and 5, a `List.Sort` with this comparison gives 7, 5, 3. Being static, one
	/// delegate is shared by all instances.
	/// </summary>
	static Comparison<PlayerMonsterData> agw = (a, b) => {
		return b.nPower.CompareTo(a.nPower);
	};

	#endregion

	/// <summary>
	/// Both loading handles and `crMainPanel` start null, while `crShowCardSelect` is public so
	/// other classes can read or replace it.
	/// </summary>
	bool bMWRoomEnter;
	Coroutine crLoadingRoomSpeList;
	Coroutine crLoadingMonsterSpeList;
	public Coroutine crShowCardSelect;
	Coroutine crMainPanel;

}
