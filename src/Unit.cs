/*
 * Models one combatant in a battle: a hero, a monster, or the unit flagged MW, which has its own
 * HP, skins and relic rules. SetUnit resets the unit, rebuilds its skills, immunities and starting
 * buffs, then calls RefreshStat to derive max HP, attack, defence and attack cycle from base
 * stats, room, difficulty values, relics and buff stacks. Update runs a small state machine
 * (walking waypoints, a timed battle loop that picks actions, a death animation) only while
 * pageDefence.obj exists and is focused. Damage passes through attacker.CalcGiveDamage, then
 * target.CalcTakeDamage, then target.SetDamage, which spends defensive buffs and handles revival.
 * Buff edits only raise bBuffChanged, and LateUpdate then recomputes stats once per frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Each unit registers itself in pageDefence.obj.listAllUnit at the end of SetUnit. Most battle
/// events (actions, heals, buff ticks, death) are reported back to pageDefence.obj rather than
/// handled here.
/// </summary>
public class Unit : MonoBehaviour
{
    /// <summary>
    /// Set only by SetUnit. In RefreshStat it triples max HP and multiplies base attack and action
    /// speed by 1.6; in SetUnit it doubles the sprite scale.
    /// </summary>
    protected bool bBoss;

    // 메타데이타
    protected short sID = 0;
    /// <summary>
    /// Player monster identifier used with GC.GetPlayerMonster. SetUnit defaults it to -1, and
    /// OnMouseUpAsButton treats 0 as the MW data.
    /// </summary>
    protected long uID = 0;
    /// <summary>
    /// Only reaches GC.CalcBaseStat, which is used when neither MW data nor player monster data
    /// exists.
    /// </summary>
    protected byte byGrade = 0;
    
    /// <summary>
    /// Backing value for fCurrentHP. Writes through the property are clamped and raise bHPChanged;
    /// the direct write in SetUnit bypasses both.
    /// </summary>
    protected float fUnitHP;
    protected float fUnitMaxHP;
    /// <summary>
    /// Clamped HP ratio cached for the HP bar only. Update recomputes it when bHPChanged is set.
    /// </summary>
    protected float fCurrentHpRate;
    protected float fBaseAtk;
    /// <summary>
    /// Final attack after the Attack buff, Weak, difficulty and skill factors. It is read through
    /// fFixAtk.
    /// </summary>
    protected float fCalcAtk;
    protected float fBaseDef;
    /// <summary>
    /// Final defence after the Defence buff, Feeble and difficulty value 10. It is subtracted from
    /// incoming damage in CalcTakeDamage.
    /// </summary>
    protected float fCalcDef;
    /// <summary>
    /// Always 100 × fAspBonus after RefreshStat, and it feeds the attack cycle formula in
    /// RefreshAttackCycle.
    /// </summary>
    protected float fAttackSpeed;
    /// <summary>
    /// Accumulates seconds during battle and fires an action each time it reaches fAttackCycle.
    /// SetUnit seeds it with a random value between 0 and 1, so units spawned together do not start
    /// in step.
    /// </summary>
    protected float fAttackTimer;

    protected int nUnitLevel;
    /// <summary>
    /// Battle length in seconds, rolled between 10 and 15 on each entry to eBattle.
    /// </summary>
    protected float fBattleTimer;
    public BoxCollider boxCollider;
    /// <summary>
    /// Grows only for heroes outside an eDarkRoad room. For other units it stays at the 0 set on
    /// battle entry unless something outside this class writes it, so the time limit in
    /// UpdateBattle never ends their battle.
    /// </summary>
    public float fBattleTime;
    protected bool bHeroFlag;
    protected bool bMWFlag;
    protected bool bMonsterFlag;
    /// <summary>
    /// Action speed multiplier, rebuilt from base stats on every RefreshStat. It also speeds the
    /// attack lunge and the animator attack speed.
    /// </summary>
    protected float fAspBonus = 1f;
    /// <summary>
    /// Seconds between battle actions. The default of 2 holds only until the first
    /// RefreshAttackCycle.
    /// </summary>
    protected float fAttackCycle = 2f;
    /// <summary>
    /// RefreshStat resets this to 1 every time, so it acts as a plain multiplier on the cycle.
    /// </summary>
    protected float fAttackCooldown = 0.8f;
    /// <summary>
    /// 0.6 while slowed, times 1 plus the eGoddessSpeed value. It scales how fast fMoveTimer
    /// advances.
    /// </summary>
    protected float fMoveSpeed = 1f;
    /// <summary>
    /// Skills are checked with Contains, so duplicates are possible. Order matters: UpdateBattle
    /// tries the eligible live skills in list order.
    /// </summary>
    protected List<CC.SkillKey> listUnitSkill = new List<CC.SkillKey>();
    /// <summary>
    /// Copied from the player data's equipment and passed to GC.CalcBaseStat. Each item's skills
    /// are also appended to listUnitSkill.
    /// </summary>
    protected List<CC.PlayerEquipmentData> listUnitEquipment = new List<CC.PlayerEquipmentData>();
    /// <summary>
    /// Targets this unit has already damaged through CalcGiveDamage. The first-hit bonuses
    /// (eAssasin, eFallenKingSlayer) apply only while a target is absent from this list.
    /// </summary>
    protected List<Unit> listMetUnit = new List<Unit>();
    public Unit lastDealTarget;

    // 오브젝트 상태
    public State eState;
    /// <summary>
    /// Every change goes through SetState, which ignores a change to the current state and refuses
    /// to leave eDead while HP is 0 or less.
    /// </summary>
    public enum State
    {
        eNone,
        eStart,
        eMoving,
        eFindPath,
        eIdle,
        eBattle,
        eDead
    }
    /// <summary>
    /// ePause stops UpdateMoving while a room handles a hero's entry. eEnterRoom tells MoveEnd to
    /// pause and notify the room at the next waypoint reached.
    /// </summary>
    public MovingState eMoving = MovingState.eNone;
    /// <summary>
    /// eNone is -1, so ePause and eEnterRoom take the values 0 and 1.
    /// </summary>
    public enum MovingState
    {
        eNone = -1,
        ePause,
        eEnterRoom
    }
    /// <summary>
    /// Local offset of this child is what StartCharShake jiggles, so the unit's own position stays
    /// on its path.
    /// </summary>
    public Transform trChildSprite;
    /// <summary>
    /// Width is set to 30 × HP ratio in Update. For example, half HP gives a width of 15.
    /// </summary>
    public Transform HpBarGreen;
    public Transform HpBarRed;
    /// <summary>
    /// Null means the unit is on the road from a start pivot. SetDamage ignores all damage while it
    /// is null, and UpdateBattle does nothing.
    /// </summary>
    public Area nowArea;
    public bool bTrapIn;
    /// <summary>
    /// Captured from the sprite in Awake and restored whenever the state becomes eNone.
    /// </summary>
    [HideInInspector] public int nDefalutSortOrder = 10000;
    public SpriteRenderer srChildSprite;
    /// <summary>
    /// Index into listMovePoint of the waypoint currently being walked toward.
    /// </summary>
    public int nMovePointIdx;
    public Animator animator;
    public List<Vector3> listMovePoint = new List<Vector3>();
    public float fWorkTime;
    public float fWorkProgress;
    /// <summary>
    /// Horizontal and vertical size of the hero death arc. Both are re-rolled in the eDead branch
    /// of OnStateChanged.
    /// </summary>
    private float fDieMoveY = 45f;
    private float fDieMoveX = 45f;
    /// <summary>
    /// Progress from 0 to 1 of the hero death animation in UpdateDead.
    /// </summary>
    private float fDieActionTime;
    private Vector3 vRealPos = Vector3.zero;
    /// <summary>
    /// Start and end points that UpdateMoving lerps between. MoveEnd shifts the end point into the
    /// start point.
    /// </summary>
    private Vector3 vStartWayPos = Vector3.zero;
    private Vector3 vNextWayPos = Vector3.zero;
    /// <summary>
    /// Origin and current offset of the hero death arc. Their sum becomes the position each frame.
    /// </summary>
    private Vector3 vDieDefPos;
    private Vector3 vDieDiffPos;
    /// <summary>
    /// Anchor for the attack lunge, which returns the unit here. It is set when the hero spawns and
    /// on eStart.
    /// </summary>
    public Vector3 vMyObjDefalutPos;
    public bool bFightSkip;
    /// <summary>
    /// Copied from player data in SetUnit and passed to GC.CalcBaseStat when no saved data exists.
    /// </summary>
    public bool bUpgrade;
    /// <summary>
    /// Buff stacks keyed by type, where key presence means the buff is active. ReduceBuff removes
    /// most keys at 0 or below, but eAttack, eDefence and eHP may go negative and are removed only
    /// at exactly 0.
    /// </summary>
    public Dictionary<CC.BuffKey, long> dictUnitBuff = new Dictionary<CC.BuffKey, long>();
    /// <summary>
    /// Per-skill charge counters that AddSkillCharge advances toward the skill's nCharge.
    /// UseSkillCharge clears them.
    /// </summary>
    public Dictionary<CC.SkillKey, int> dictSkillCharge = new Dictionary<CC.SkillKey, int>();
    /// <summary>
    /// AddBuff drops any positive amount of a type in this list. It is filled from eImmune skills,
    /// from eEskimo (Slow) and through AddImmune.
    /// </summary>
    public List<CC.BuffKey> listImmune = new List<CC.BuffKey>();
    /// <summary>
    /// Remaining actions before a skill can be picked again. SetSkillCooldown sets it and
    /// OnUnitEndAction counts it down.
    /// </summary>
    public Dictionary<CC.SkillKey, int> dictSkillCooldown = new Dictionary<CC.SkillKey, int>();
    /// <summary>
    /// Tells Update to redraw the HP bar and, for MW, to copy HP into GC.current.fMWHP.
    /// </summary>
    public bool bHPChanged;

    public bool bReturned;
    /// <summary>
    /// Seconds during which UpdateMoving does not advance. SetStiffTime only ever raises it, and it
    /// drains only in the eMoving branch of Update.
    /// </summary>
    private float fStiffTime;

    /// <summary>
    /// Makes the hero death sound play once during UpdateDead.
    /// </summary>
    private bool isDeadFx;
    /// <summary>
    /// Amount absorbed by the last SetDamage call, passed to ShowBattleText. It is reset only when
    /// bTrue is false.
    /// </summary>
    private long nBlock;
    /// <summary>
    /// When set by a consumed Shield, SetDamage shows the IMMUNE text instead of a damage number.
    /// </summary>
    private bool bImmune;

    /// <summary>
    /// Read-only views of the values RefreshStat computes. Other units and CalcGiveDamage read
    /// stats through these.
    /// </summary>
    public float fFixMaxHP
    {
        get
        {
            return fUnitMaxHP;
        }
    }

    public float fFixAtk
    {
        get
        {
            return fCalcAtk;
        }
    }

    public float fFixDef
    {
        get
        {
            return fCalcDef;
        }
    }

    /// <summary>
    /// The setter clamps to the range 0 to fUnitMaxHP, so RefreshStat assigns the new max before
    /// writing HP. Every write marks the bar for redraw.
    /// </summary>
    public float fCurrentHP
    {
        set
        {
            fUnitHP = Mathf.Clamp(value, 0f, fUnitMaxHP);
            bHPChanged = true;
        }
        get
        {
            return fUnitHP;
        }
    }

    /// <summary>
    /// Returns 0 when the unit has no area or the area has no battle data. Otherwise it reads the
    /// area's value, calling GC.GetBattleAreaData twice.
    /// </summary>
    public float fHitDmgToRage
    {
        get
        {
            if (nowArea == null)
                return 0f;
            if (GC.GetBattleAreaData(nowArea.uAreaUID) == null)
                return 0f;
            return GC.GetBattleAreaData(nowArea.uAreaUID).fHitDmgToRage;
        }
    }

    public float fAtkDmgToArmor
    {
        get
        {
            if (nowArea == null)
                return 0f;
            if (GC.GetBattleAreaData(nowArea.uAreaUID) == null)
                return 0f;
            return GC.GetBattleAreaData(nowArea.uAreaUID).fAtkDmgToArmor;
        }
    }

    /// <summary>
    /// Looked up from BData on every read. RefreshStat calls it several times per refresh.
    /// </summary>
    public CC.UnitType eUnitType
    {
        get
        {
            return BData.GetUnit(sID).eUnitType;
        }
    }

    public bool isDead
    {
        get
        {
            return fCurrentHP <= 0;
        }
    }

    public bool isHero
    {
        get
        {
            return bHeroFlag;
        }
    }

    public bool isMonster
    {
        get
        {
            return bMonsterFlag;
        }
    }

    public bool isMoving
    { 
        get
        {
            return eState == State.eMoving;
        }
    }

    /// <summary>
    /// True only for the eMoving and eIdle states; eBattle, eDead and the rest count as inactive.
    /// </summary>
    public bool isActive
    {
        get
        {
            return eState == State.eMoving || eState == State.eIdle;
        }
    }

    public bool isMW
    {
        get
        {
            return bMWFlag;
        }
    }

    public bool isBattle
    {
        get
        {
            return eState == State.eBattle;
        }
    }

    protected bool isStun
    {
        get
        {
            return dictUnitBuff.ContainsKey(CC.BuffKey.eStun);
        }
    }

    public bool isBoss
    {
        get
        {
            return bBoss;
        }
    }

    /// <summary>
    /// SetUnit sets both HP and max HP to 1 before the first RefreshStat, so this ratio is 1 there
    /// and the unit starts at full HP.
    /// </summary>
    public float fHpRate
    {
        get
        {
            return fCurrentHP / fUnitMaxHP;
        }
    }

    public long uMonsterID
    {
        get
        {
            return uID;
        }
    }

    public short sUnitID
    {
        get
        {
            return sID;
        }
    }

    public int nLevel
    {
        get
        {
            return nUnitLevel;
        }
    }

    /// <summary>
    /// Reads the sprite's sort order before any state change can overwrite it, so the eNone state
    /// can restore it.
    /// </summary>
    void Awake()
    {
        nDefalutSortOrder = srChildSprite.sortingOrder;
    }

    /// <summary>
    /// The guard reduces to "page missing or not focused". While the main view is unfocused, no
    /// movement, battle, death or HP bar update happens; LateUpdate has no such guard.
    /// </summary>
    protected virtual void Update()
    {
        if (pageDefence.obj == null || pageDefence.obj != null && pageDefence.obj.isFocusedMain == false)
            return;

        switch (eState)
        {
            case State.eBattle:
                UpdateBattle();
                break;
            case State.eMoving:
                // Stiff time drains here rather than in UpdateMoving, so it only counts down while
                // the unit is in the eMoving state.
                if (fStiffTime > 0)
                    fStiffTime -= Time.deltaTime;
                // ePause leaves the unit standing until a room handler changes eMoving again.
                if (eMoving != MovingState.ePause)
                    UpdateMoving();
                break;
            case State.eDead:
                UpdateDead();
                break;
        }
        
        if (bHPChanged)
        {
            bHPChanged = false;
            fCurrentHpRate = Mathf.Clamp(fUnitHP / fUnitMaxHP, 0f, 1f);
            // The bar is hidden at full HP and once the unit is dead, and shown only while it is
            // damaged.
            bool bEnable = fCurrentHpRate < 1f && isDead == false;
            HpBarGreen.gameObject.SetActive(bEnable);
            HpBarRed.gameObject.SetActive(bEnable);
            HpBarGreen.localScale = new Vector3(30f * fCurrentHpRate, (HpBarGreen.localScale.y));
            if (isMW)
            {
                // Mirrors MW HP into saved state so that SetUnit can restore it later.
                GC.current.fMWHP = (ObscuredFloat)fCurrentHP;
                pageDefence.obj.RefreshTopMWHP();
            }
        }
    }

    bool bRefreshMWBuff;
    /// <summary>
    /// Set by every buff add, reduce or remove. LateUpdate turns any number of changes in a frame
    /// into a single RefreshStat.
    /// </summary>
    bool bBuffChanged;

    /// <summary>
    /// Runs after every Update in the frame, so buff edits from all units' actions are settled
    /// before stats are recomputed.
    /// </summary>
    void LateUpdate()
    {
        if (bBuffChanged)
        {
            #region 컨디션
            // Counts the debuffs currently on a hero and keeps the highest count seen in the
            // eMaxHeroDebuff log.
            if (isHero && GC.PossibleQuest(CC.QuestType.eMaxDebuffCount))
            {
                List<CC.BuffKey> list = new List<CC.BuffKey>(dictUnitBuff.Keys);
                int count = 0;
                for (int i = 0; i < list.Count; i++)
                {
                    if (BData.IsDebuff(list[i]))
                        count++;
                }

                if (GC.GetLog(CC.LogKey.eMaxHeroDebuff) < count)
                    GC.SetLog(CC.LogKey.eMaxHeroDebuff, count);
            }
            
            // Non-heroes record the highest Rage stack seen in the eMonsterRage log.
            if (isHero == false)
            {
                if(GC.GetLog(CC.LogKey.eMonsterRage) < GetBuffStack(CC.BuffKey.eRage))
                    GC.SetLog(CC.LogKey.eMonsterRage, (int)GetBuffStack(CC.BuffKey.eRage));
            }
            #endregion

            RefreshStat();

            // RefreshStat always triggers the MW buff UI refresh. The flag is then cleared even
            // when this unit is not MW.
            bRefreshMWBuff = true;
            bBuffChanged = false;
        }

        if (bRefreshMWBuff)
        {
            if (pageDefence.obj != null)
            {
                if (isMW)
                    pageDefence.obj.RefreshMWBuff();
            }
            bRefreshMWBuff = false;
        }
    }

    /// <summary>
    /// Keeps the longer of the current and requested freeze. For example, 0.3 s left and a request
    /// of 0.1 leaves 0.3.
    /// </summary>
    public void SetStiffTime(float fTime)
    {
        if (fStiffTime < fTime)
            fStiffTime = fTime;
    }

    #region 유닛 관련
    /// <summary>
    /// Order matters: flags and skills first, then buffs, then RefreshStat, then skill-based armor
    /// or rage that read the refreshed fFixMaxHP or fFixAtk, then the saved MW HP. Every pooled
    /// unit must pass through here before reuse.
    /// </summary>
    public virtual void SetUnit(short _sID, int nLevel = 1, byte byGrade = 0, Area _nowArea = null, long _uID = -1, bool _darkroad = false,
        bool _boss = false, CC.UnitSkinKey eUnitSkin = CC.UnitSkinKey.eNone)
    {
        fStiffTime = 0;
        fBuffTicker = 0;
        eMoving = MovingState.eNone;
        eState = State.eNone;
        bHPChanged = true;
        fCurrentHpRate = 1f;
        this.nUnitLevel = nLevel;
        this.sID = _sID;
        this.uID = _uID;
        this.bBoss = _boss;
        this.bMWFlag = _darkroad;
        this.bUpgrade = false;
        this.bFightSkip = false;

        // Hero and monster flags come from the unit table for _sID. The many isHero branches below
        // depend on them.
        this.bHeroFlag = BData.GetUnit(sID).isHero;
        this.bMonsterFlag = BData.GetUnit(sID).isMonster;
        this.byGrade = byGrade;
        this.bTrapIn = false;
        this.bReturned = false;

        if (bBoss)
        {
            UIMgr.PlaySoundOneShot("heroBoss");
        }
        // Bosses, and heroes while the eGoddessGiant goddess is active, get double scale and the
        // slower 0.8 move animation speed.
        bool chkBoss = this.bBoss || (isHero && pageDefence.obj.CheckGoddess(CC.GoddessType.eGoddessGiant));
        CC.UnitData unitData = BData.GetUnit(sID);
        // A skin replaces the animator controller only for MW, only when a skin is given and only
        // when GC.IsSkinMatch accepts it for this unit.
        bool chkSkin = isMW && eUnitSkin != CC.UnitSkinKey.eNone && GC.IsSkinMatch(eUnitSkin, this.sID);
        if (chkSkin == false)
            animator.runtimeAnimatorController = ResourceMgr.GetUnitController(unitData.strController);
        else
            animator.runtimeAnimatorController = ResourceMgr.GetUnitController(BData.GetUnitSkinData(eUnitSkin).strController);

        srChildSprite.color = Color.white;
        // Scale is 1, doubled for chkBoss and doubled again for MW, so a boss MW is drawn at 4.
        // RefreshStat may later set giant-room monsters to 1.5.
        transform.localScale = Vector2.one * (chkBoss ? 2 : 1) * (isMW ? 2f : 1f);
        animator.SetFloat("MoveSpeed", chkBoss ? 0.8f : 1.2f);

        #region 스킬 시작준비
        // MW takes its data from GC.current.dataMW; other units look up _uID. When the lookup
        // returns null, the unit uses its table start skills.
        CC.PlayerMonsterData data = isMW ? GC.current.dataMW : GC.GetPlayerMonster(_uID);
        listUnitSkill.Clear();

        if (data != null)
        {
            this.bUpgrade = data.bUpgrade;
            // The eGoddessNoSkill goddess drops the unit's own skills, but skills carried by
            // equipment are still added below.
            if (pageDefence.obj.CheckGoddess(CC.GoddessType.eGoddessNoSkill) == false)
                listUnitSkill.AddRange(data.listSkill);
            if (data.listNewEquipment.Count > 0)
            {
                listUnitEquipment = new List<CC.PlayerEquipmentData>(data.listNewEquipment);
                for (int i = 0; i < listUnitEquipment.Count; i++)
                    listUnitSkill.AddRange(listUnitEquipment[i].listSkill);
            }
        }
        else
        {
            listUnitSkill.AddRange(unitData.listStartSkill);
            // With difficulty value 5 equal to 1, a hero without saved data gains one random extra
            // skill from the list BData.GetSkillByUnitType returns for its current skills.
            if (this.isHero && GC.GetDifficultValue(5) == 1)
            {
                List<CC.SkillKey> tmp = BData.GetSkillByUnitType(listUnitSkill);
                if (tmp.Count > 0)
                    listUnitSkill.Add(tmp[GC.GetRandom(0, tmp.Count)]);
            }
        }
        #endregion

        // Placeholder values that make fHpRate equal 1 in the first RefreshStat, which then sets
        // HP to the full computed max.
        fUnitMaxHP = 1;
        fUnitHP = 1;
        vRealPos = Vector3.zero;
        nowArea = _nowArea;

        #region 위치 설정
        // dictStartPos must hold at least one pivot. A unit with no area starts at a random pivot,
        // otherwise at the area's portal.
        List<Transform> listPivot = new List<Transform>(pageDefence.obj.dictStartPos.Keys);
        Transform trRandomPivot = listPivot[GC.GetRandom(0, listPivot.Count)];
        vStartWayPos = nowArea == null ? (Vector2)trRandomPivot.transform.position : nowArea.vPortal;
        listMovePoint = new List<Vector3>();

        // Only heroes get an initial path and the eMoving state here. Other units stay in eNone
        // with their current position.
        if (isHero)
        {
            eMoving = MovingState.eNone;
            transform.position = this.vMyObjDefalutPos = vStartWayPos;
            vNextWayPos = Vector2.zero;
            if (nowArea == null)
                listMovePoint.Add(pageDefence.obj.dictStartPos[trRandomPivot]); // 로드
            else
                listMovePoint = nowArea.GetMovePoint(vStartWayPos);

            // Entering eMoving reads listMovePoint[0], so the path must not be empty at this
            // point.
            SetState(State.eMoving);
            srChildSprite.flipX = false;
        }
        #endregion

        listMetUnit.Clear();
        listImmune.Clear();

        dictUnitBuff.Clear();
        dictSkillCharge.Clear();
        dictSkillCooldown.Clear();
        CC.SkillData sd;
        int skillsb = 0;
        // Each skill's start buffs get a level bonus of ceil(fSBLvFac × level). For example, 0.5 ×
        // 3 = 1.5 rounds up to 2, which is added to every start buff value of that skill.
        for (int i = 0; i < listSkill.Count; i++)
        {
            sd = BData.GetSkill(listSkill[i]);
            skillsb = Mathf.CeilToInt(sd.fSBLvFac * nLevel);
            if (sd.eID == CC.SkillKey.eEskimo)
            {
                listImmune.Add(CC.BuffKey.eSlow);
            }

            switch (sd.eType)
            {
                case CC.SkillType.eImmune:
                    listImmune.AddRange(sd.listImmuneBuff);
                    break;
            }

            // Start buffs of type eAttack, eDefence and eHP are skipped here, so those keys are
            // never added at spawn by this loop.
            for (int j = 0; j < sd.arrStartBuffKey.Length; j++)
            {
                if (sd.arrStartBuffKey[j].Equals(CC.BuffKey.eAttack))
                    continue;
                if (sd.arrStartBuffKey[j].Equals(CC.BuffKey.eDefence))
                    continue;
                if (sd.arrStartBuffKey[j].Equals(CC.BuffKey.eHP))
                    continue;
                AddBuff(sd.arrStartBuffKey[j], (sd.arrStartBuffValue[j] + skillsb));
            }
        }
        
        #region 몬스터 시작 버프
        // Monster start buffs from active relics and MW rebirth options. Each value goes through
        // GC.GetRelicValue01ToInt before AddBuff.
        if (isHero == false)
        { 
            if (GC.CheckRelic(CC.RelicKey.eBloodyMask))
            {
                AddBuff(CC.BuffKey.eBerserk, 1L);
            }
            if (GC.CheckRelic(CC.RelicKey.ePlate))
            {
                AddBuff(CC.BuffKey.eArmor, Mathf.RoundToInt(GC.GetRelicValue01ToInt(CC.RelicKey.ePlate)));
            }
            if(GC.CheckRelic(CC.RelicKey.eBloodParchment))
            {
                AddBuff(CC.BuffKey.eVamp, GC.GetRelicValue01ToInt(CC.RelicKey.eBloodParchment));
            }
            if (GC.CheckRelic(CC.RelicKey.eSharpThorn))
            {
                AddBuff(CC.BuffKey.eThorns, GC.GetRelicValue01ToInt(CC.RelicKey.eSharpThorn));
            }
            if (GC.CheckRelic(CC.RelicKey.eUndeadOnStart))
            {
                AddBuff(CC.BuffKey.eUndead, GC.GetRelicValue01ToInt(CC.RelicKey.eUndeadOnStart));
            }
            if(GC.CheckRelic(CC.RelicKey.eRageOnStart))
            {
                AddBuff(CC.BuffKey.eRage, GC.GetRelicValue01ToInt(CC.RelicKey.eRageOnStart));
            }
            // eVampBatchMonster sits inside the non-hero branch and also requires isMW, so only
            // the MW unit gets it.
            if (GC.CheckRelic(CC.RelicKey.eVampBatchMonster) && isMW)
            {
                AddBuff(CC.BuffKey.eVamp, GC.GetRelicValue01ToInt(CC.RelicKey.eVampBatchMonster));
            }
            if (GC.CheckRelic(CC.RelicKey.eMirrorOnStart))
            {
                AddBuff(CC.BuffKey.eMirror, GC.GetRelicValue01ToInt(CC.RelicKey.eMirrorOnStart));
            }
            if (GC.CheckRelic(CC.RelicKey.eElasticOnStart))
            {
                AddBuff(CC.BuffKey.eElastic, GC.GetRelicValue01ToInt(CC.RelicKey.eElasticOnStart));
            }

            if (GC.CheckMWRebirth(CC.MWRebirthKey.eFloriaAbsorbAllMonster))
            {
                AddBuff(CC.BuffKey.eAbsorb, GC.GetMWRebirthValueToInt(CC.MWRebirthKey.eFloriaAbsorbAllMonster));
            }

            // Monsters placed in cemetery or graveyard rooms take that room's buff list through
            // AddBuff(Room).
            if (nowArea != null && nowArea.scRoom != null)
            {
                switch (nowArea.scRoom.eRoom)
                {
                    case CC.RoomKey.eCemetery:
                    case CC.RoomKey.eGraveyard:
                        AddBuff(nowArea.scRoom);
                        break;
                }
            }
        }
        #endregion
        #region 히어로 시작 버프
        else if (isHero == true)
        {
            if (GC.CheckRelic(CC.RelicKey.eMonocle))
            {
                AddBuff(CC.BuffKey.eVulnerable, GC.GetRelicValue01ToInt(CC.RelicKey.eMonocle));
            }
            if (GC.CheckRelic(CC.RelicKey.eRustyBlade))
            {
                AddBuff(CC.BuffKey.eWeak, GC.GetRelicValue01ToInt(CC.RelicKey.eRustyBlade));
            }
            if (GC.CheckRelic(CC.RelicKey.eEmerald))
            {
                AddBuff(CC.BuffKey.ePoison, GC.GetRelicValue01ToInt(CC.RelicKey.eEmerald));
            }
            if(GC.CheckRelic(CC.RelicKey.eDazeOnStart))
            {
                AddBuff(CC.BuffKey.eDaze, GC.GetRelicValue01ToInt(CC.RelicKey.eDazeOnStart));
            }
            // Corrupt is the relic value times the fallen hero count, rounded. For example, 0.5 ×
            // 3 = 1.5 becomes 2.
            if(GC.CheckRelic(CC.RelicKey.eCorruptOnEnter) && (int)GC.nBatchFallenHeroCount > 0)
            {
                AddBuff(CC.BuffKey.eCorrupt, Mathf.RoundToInt(GC.GetRelicValue01(CC.RelicKey.eCorruptOnEnter) * (int)GC.nBatchFallenHeroCount));
            }
            AddBuff(pageDefence.obj.dictDungeonVisitBuff);
        }
        #endregion

        #region 스킬 버프
        // Stats must be current before the armor and rage skills below, which read fFixMaxHP and
        // fFixAtk. For example, 200 max HP × 0.1 gives 20 Armor, truncated by the float overload.
        RefreshStat();
        #region 버프스킬
        if (CheckSkill(CC.SkillKey.eProtectRune))
            AddBuff(CC.BuffKey.eArmor, fFixMaxHP * GetSkillValue01(CC.SkillKey.eProtectRune));
        if (CheckSkill(CC.SkillKey.ePlateArmor))
            AddBuff(CC.BuffKey.eArmor, fFixMaxHP * GetSkillValue01(CC.SkillKey.ePlateArmor));
        if (CheckSkill(CC.SkillKey.eChainMailArmor))
            AddBuff(CC.BuffKey.eArmor, fFixMaxHP * GetSkillValue01(CC.SkillKey.eChainMailArmor));
        if (CheckSkill(CC.SkillKey.eLeatherArmor))
            AddBuff(CC.BuffKey.eArmor, fFixMaxHP * GetSkillValue01(CC.SkillKey.eLeatherArmor));
        if (CheckSkill(CC.SkillKey.eBattleRage))
            AddBuff(CC.BuffKey.eRage, fFixAtk * GetSkillValue01(CC.SkillKey.eBattleRage));
        #endregion
        #endregion

        fAttackTimer = GC.GetRandom(0f, 1f);
        if (isMW)
        {
            // rooms[0] from GC.GetRoomCount sets how many Seed stacks MW gets under
            // eFloriaSeedByBattleroom.
            int[] rooms = GC.GetRoomCount();

            if (GC.CheckMWRebirth(CC.MWRebirthKey.eFloriaSeedByBattleroom) && rooms[0] > 0)
            {
                AddBuff(CC.BuffKey.eSeed, rooms[0]);
            }

            // Restores saved MW HP after RefreshStat has set it to full. The setter clamps it to
            // the new max.
            fCurrentHP = (float)GC.current.fMWHP;
        }
        pageDefence.obj.listAllUnit.Add(this);
        // New units follow the page's current touchable setting for clicks.
        SetCollider(pageDefence.obj.isUnitTouchable);
    }

    /// <summary>
    /// Computes outgoing damage on the attacker's side. target is dereferenced throughout, so it
    /// must not be null. Flat additions come first and multipliers after, so their order changes
    /// results. For example, fDamage 5 plus atk 20 × fAtkFac 1 gives 25; 3 Rage against the other
    /// side gives 28; Berserk doubles that to 56.
    /// </summary>
    public float CalcGiveDamage(CC.SkillKey eSkill = CC.SkillKey.eNone, Unit target = null)
    {
        float result = BData.GetSkill(eSkill).fDamage;
        // The eTraitordagger relic scales only the skill's flat fDamage, before the attack term is
        // added, and only when a hero hits a hero.
        if (target.isHero && isHero && GC.CheckRelic(CC.RelicKey.eTraitordagger))
        {
            result *= GC.GetRelicValue01(CC.RelicKey.eTraitordagger);
        }
        result += (fFixAtk * BData.GetSkill(eSkill).fAtkFac);

        // Rage adds its stack only against the opposing side, twice per stack for the Minotaur,
        // MinotaurKing and FallenEliteBerserker skills.
        if (isHero != target.isHero)
            result += GetBuffStack(CC.BuffKey.eRage) * ((CheckSkill(CC.SkillKey.eMinotaur) || CheckSkill(CC.SkillKey.eMinotaurKing) ||
                CheckSkill(CC.SkillKey.eFallenEliteBerserker)) ? 2 : 1);
        if (CheckBuff(CC.BuffKey.eBloodlust))
            result += GetBuffStack(CC.BuffKey.eVamp);

        #region 일반 스킬 옵션관련
        if (CheckSkill(CC.SkillKey.eEqVenom) && target.CheckBuff(CC.BuffKey.ePoison))
            result += target.GetBuffStack(CC.BuffKey.ePoison) * GetSkillValue01(CC.SkillKey.eEqVenom);
        if (eSkill.Equals(CC.SkillKey.eShieldBash))
            result += GetBuffStack(CC.BuffKey.eArmor) * GetSkillValue01(CC.SkillKey.eShieldBash);
        if (CheckSkill(CC.SkillKey.eFallenEliteKnight) && CheckBuff(CC.BuffKey.eArmor))
            result += GetBuffStack(CC.BuffKey.eArmor) * GetSkillValue02(CC.SkillKey.eFallenEliteKnight);
        if (CheckSkill(CC.SkillKey.eEqLightGrip))
            result += fFixMaxHP * GetSkillValue01(CC.SkillKey.eEqLightGrip);
        if (CheckSkill(CC.SkillKey.eFallenLancer))
            result += fFixMaxHP * GetSkillValue01(CC.SkillKey.eFallenLancer);
        if (CheckSkill(CC.SkillKey.eFallenGuard) && target.CheckBuff(CC.BuffKey.eDaze))
            result *= 1f + GetSkillValue01(CC.SkillKey.eFallenGuard);
        // Counts how many of BData.listDebuff the target carries. For example, a value of 0.1 with
        // 3 debuffs multiplies damage by 1.3.
        if (CheckSkill(CC.SkillKey.eDeathknightGirl))
        {
            int nBusted = 0;
            for (int i = 0; i < BData.listDebuff.Count; i++)
            {
                if (target.CheckBuff(BData.listDebuff[i]))
                    nBusted++;
            }
            result *= 1f + (GetSkillValue01(CC.SkillKey.eDeathknightGirl) * nBusted);
        }
        // 보호막 파괴
        if (CheckSkill(CC.SkillKey.eEqRuneAxe) && target.CheckBuff(CC.BuffKey.eImmune))
            result *= 1f + (float)(target.GetBuffStack(CC.BuffKey.eImmune) * GetSkillValue01(CC.SkillKey.eEqRuneAxe));
        if (CheckSkill(CC.SkillKey.eEqBowofLight) && target.CheckBuff(CC.BuffKey.eBlind))
            result *= 1f + GetSkillValue01(CC.SkillKey.eEqBowofLight);
        #endregion
        #region 몬스터 스킬 옵션관련
        if (isHero == false)
        {
            // 아령: HP가 가득할때
            if (GC.CheckRelic(CC.RelicKey.eDumbbell) && fHpRate >= 1)
            {
                result *= 1f + (GC.GetRelicValue01(CC.RelicKey.eDumbbell));
            }
            // 죽효
            if (GC.CheckRelic(CC.RelicKey.eDeadlyIncAtk))
            {
                // Compares absolute current HP, not the ratio, against the relic's first value.
                if(fCurrentHP <= GC.GetRelicValue01(CC.RelicKey.eDeadlyIncAtk))
                {
                    result *= 1f + (GC.GetRelicValue02(CC.RelicKey.eDeadlyIncAtk));
                }
            }
        }
        #endregion
        #region 버프 옵션관련
        // Each Hate stack adds 1% damage.
        if (CheckBuff(CC.BuffKey.eHate))
            result *= 1f + (GetBuffStack(CC.BuffKey.eHate) * 0.01f);
        // Each Corrupt stack on the target adds 1%, or 2% when the attacker has eFallenPaladin.
        if (target.CheckBuff(CC.BuffKey.eCorrupt))
            result *= 1f + (target.GetBuffStack(CC.BuffKey.eCorrupt) * (CheckSkill(CC.SkillKey.eFallenPaladin) ? 0.02f : 0.01f));
        if (eSkill.Equals(CC.SkillKey.eDeathknight) && CheckBuff(CC.BuffKey.eUndead))
            result *= 1f + (GetSkillValue01(CC.SkillKey.eDeathknight) * GetBuffStack(CC.BuffKey.eUndead));
        #endregion
        #region 룸류
        if (isMW && GC.CheckMWRebirth(CC.MWRebirthKey.eFlorialSeedDmg))
            result *= 1f + GetBuffStack(CC.BuffKey.eSeed) * GC.GetMWRebirthValue(CC.MWRebirthKey.eFlorialSeedDmg);
        #endregion
        #region 정령술사
        if (eSkill == CC.SkillKey.eEngineer && target.CheckBuff(CC.BuffKey.eArmor))
            result += target.GetBuffStack(CC.BuffKey.eArmor);
        #endregion

        #region 신화 스킬 옵션관련
        if (CheckSkill(CC.SkillKey.eAcientMummy) && CheckBuff(CC.BuffKey.eFear))
            result *= 1f - GetSkillValue01(CC.SkillKey.eAcientMummy);
        if (CheckSkill(CC.SkillKey.eArachne) && target.CheckBuff(CC.BuffKey.eSlow))
            result *= 1f + GetSkillValue01(CC.SkillKey.eArachne);
        // A target with eThetis takes less damage from attackers that are slowed or dazed.
        if (target.CheckSkill(CC.SkillKey.eThetis))
        {
            if (CheckBuff(CC.BuffKey.eSlow) || CheckBuff(CC.BuffKey.eDaze))
                result *= 1f - target.GetSkillValue01(CC.SkillKey.eThetis);
        }
        if (target.CheckSkill(CC.SkillKey.eSuparna) && CheckBuff(CC.BuffKey.eBurn))
            result *= 1f - target.GetSkillValue01(CC.SkillKey.eSuparna);
        if (CheckSkill(CC.SkillKey.eCleopatra) && target.CheckBuff(CC.BuffKey.eCharm))
            result *= 1f + GetSkillValue01(CC.SkillKey.eCleopatra);
        if (CheckSkill(CC.SkillKey.eBaphomet) && target.CheckBuff(CC.BuffKey.eConfuse))
            result *= 1f + GetSkillValue01(CC.SkillKey.eBaphomet);
        if (CheckSkill(CC.SkillKey.eShadowmare) && CheckBuff(CC.BuffKey.eFear))
            result *= 1f + GetSkillValue01(CC.SkillKey.eShadowmare);
        if (CheckSkill(CC.SkillKey.eHolyWeapon) && target.isMW)
            result += BData.GetSkill(CC.SkillKey.eHolyWeapon).fValue01;
        #endregion

        #region 유물류
        if (isHero && GC.CheckRelic(CC.RelicKey.eRdcAtkAllHero))
            result *= 1 - GC.GetRelicValue01(CC.RelicKey.eRdcAtkAllHero);
        // The MW attacking a target with eGraceofGoddess loses a flat amount, but never drops
        // below 1.
        if (isMW && target.CheckSkill(CC.SkillKey.eGraceofGoddness))
            result = Mathf.Max(1f, result - BData.GetSkill(CC.SkillKey.eGraceofGoddness).fValue01);
        #endregion

        #region 고블린 소녀: 기절, 혼란상 대상에게 대미지 2배
        // 고블린 소녀: 기절, 혼란상태 시 대미지 2배
        if (CheckSkill(CC.SkillKey.eGoblinGirl))
        {
            if (target.CheckBuff(CC.BuffKey.eConfuse) || target.CheckBuff(CC.BuffKey.eStun))
                result *= 2f;
        }
        if (CheckSkill(CC.SkillKey.eDemonCunning) && target.CheckBuff(CC.BuffKey.eConfuse))
            result *= 2f;
        #endregion
        // 워터 골렘: 슬로우 시 피해 감소
        if (CheckSkill(CC.SkillKey.eWaterGolem) && CheckBuff(CC.BuffKey.eSlow))
        {
            result *= 1f - GetSkillValue01(CC.SkillKey.eWaterGolem);
        }
        // 처형자: 대상 HP 50% 이하시 대미지 2배
        if (CheckSkill(CC.SkillKey.eExecutioner) && target.fHpRate < 0.5f)
        {
            result *= 2f;
        }

        #region  버프류
        // Focus adds 75%, or the eUnknowRelic11 value for monsters that have that relic.
        if (CheckBuff(CC.BuffKey.eFocus))
            result *= 1f + (GC.CheckRelic(CC.RelicKey.eUnknowRelic11) && !isHero ? GC.GetRelicValue01(CC.RelicKey.eUnknowRelic11) : 0.75f);
        if (CheckBuff(CC.BuffKey.eBerserk))
            result *= 2f;
        if (CheckBuff(CC.BuffKey.eObey))
        {
            // Obey raises damage to the same side to 1.5× and lowers damage to the opposing side
            // to 0.7×.
            result *= isHero == target.isHero ? 1.5f : 0.7f;
        }
        if (CheckBuff(CC.BuffKey.eBetray) && isHero == target.isHero)
        {
            result *= 1f + GetBuffStack(CC.BuffKey.eBetray) * 0.15f;
        }
        if(GC.CheckRelic(CC.RelicKey.eObeyIncDmg) && CheckBuff(CC.BuffKey.eObey) && target.CheckBuff(CC.BuffKey.eObey))
        {
            result *= 1f + GC.GetRelicValue01(CC.RelicKey.eObeyIncDmg);
        }
        #endregion

        if (CheckSkill(CC.SkillKey.eFallenVillager) && target.CheckBuff(CC.BuffKey.eSlow))
        {
            result *= 1f + target.GetBuffStack(CC.BuffKey.eSlow) * GetSkillValue01(CC.SkillKey.eFallenVillager);
        }

        #region 타락 
        // 타락 파괴자 추가 대미지
        if (CheckSkill(CC.SkillKey.eFallenRoyalGuard) && target.CheckBuff(CC.BuffKey.eCorrupt))
        {
            result *= 1f + GetSkillValue01(CC.SkillKey.eFallenRoyalGuard);
        }
        // 타락 파괴자 피해 감소
        if (target.CheckSkill(CC.SkillKey.eFallenRoyalGuard) && CheckBuff(CC.BuffKey.eCorrupt))
        {
            result *= 1f - target.GetSkillValue02(CC.SkillKey.eFallenRoyalGuard);
        }
        #endregion

        #region 강킬류
        // On a random roll below fValue01, eSamurai adds a fraction of the target's current HP as
        // flat damage.
        if (CheckSkill(CC.SkillKey.eSamurai) && UnityEngine.Random.Range(0f, 1f) < BData.GetSkill(CC.SkillKey.eSamurai).fValue01)
            result += target.fCurrentHP * BData.GetSkill(CC.SkillKey.eSamurai).fValue02;
        if (CheckSkill(CC.SkillKey.eFallenSamurai) && UnityEngine.Random.Range(0f, 1f) < GetSkillValue01(CC.SkillKey.eFallenSamurai))
        {
            result *= 1f + GetSkillValue01(CC.SkillKey.eFallenSamurai) + GetBuffStack(CC.BuffKey.eUndead) * (GetSkillValue02(CC.SkillKey.eFallenSamurai));
        }
        if (CheckSkill(CC.SkillKey.eLancer))
            result += target.fCurrentHP * BData.GetSkill(CC.SkillKey.eLancer).fValue01;
        // The proc chance equals the Hate stack in percent: Random.Range(0, 100) returns 0 to 99,
        // so 30 stacks hit when the roll is 0 to 29.
        if (CheckSkill(CC.SkillKey.eFallenEliteAssasin) && CheckBuff(CC.BuffKey.eHate) && UnityEngine.Random.Range(0, 100) < this.GetBuffStack(CC.BuffKey.eHate))
            result *= 2f;
        if (CheckSkill(CC.SkillKey.eAssasin) && IsMetUnit(target) == false)
            result += target.fCurrentHP * BData.GetSkill(CC.SkillKey.eAssasin).fValue01;
        if (CheckSkill(CC.SkillKey.eFallenKingSlayer) && IsMetUnit(target) == false)
            result *= 1f + GetSkillValue01(CC.SkillKey.eFallenKingSlayer);
        if (CheckSkill(CC.SkillKey.eFallenRoyalKnight) && target.CheckBuff(CC.BuffKey.eVulnerable))
            result *= 1f + GetSkillValue01(CC.SkillKey.eFallenRoyalKnight) * target.GetBuffStack(CC.BuffKey.eVulnerable);
        #endregion

        // Recorded only after every first-hit check above, so those bonuses apply to the first
        // damage calculation against each target.
        if (IsMetUnit(target) == false)
            AddMetUnit(target);

        return result;
    }

    /// <summary>
    /// Passes the heal through unchanged; eSkill is not read.
    /// </summary>
    public float CalcGiveHeal(float fHeal, CC.SkillKey eSkill = CC.SkillKey.eNone)
    {
        float result = fHeal;
        return result;
    }

    /// <summary>
    /// Scales a heal on the receiving side. eSaint heals the full max HP, the multipliers stack in
    /// order, and the result is never below 1.
    /// </summary>
    public float CalcTakeHeal(float fHeal, CC.SkillKey eSkill = CC.SkillKey.eNone)
    {
        float result = fHeal;

        // 사제 전용
        if (eSkill == CC.SkillKey.eSaint)
            result = fFixMaxHP;

        #region 신화 옵션
        if (GC.CheckRelic(CC.RelicKey.eAromaticVinegar) && isHero == false)
            result *= 1f + GC.GetRelicValue01(CC.RelicKey.eAromaticVinegar);
        if (CheckSkill(CC.SkillKey.eBodyofUndeath) && fHpRate < 0.5f)
            result *= 2f;
        if (CheckSkill(CC.SkillKey.eHolyResponse))
            result *= 2f;
        if (CheckSkill(CC.SkillKey.eFetish))
            result *= 1f + GetSkillValue02(CC.SkillKey.eFetish);
        if (CheckSkill(CC.SkillKey.eDivinity))
            result *= 3f;
        #endregion

        if (result < 1f)
            result = 1f;

        return result;
    }

    /// <summary>
    /// Reduces damage on the receiving side. The shock fraction is taken from raw damage before
    /// defence and added back afterwards. For example, 50 raw, 20 defence and 0.2 shock give 10
    /// true damage, 30 after defence, 40 in total. Damage after defence is at least 1 before true
    /// damage is added.
    /// </summary>
    public float CalcTakeDamage(float fDmg, CC.SkillKey eSkill = CC.SkillKey.eNone)
    {
        float chkShock = 0f;
        float trueDmg = 0f;

        if (GC.CheckDifficult(17) && isHero == false)
            chkShock += GC.GetDifficultValue(17);
        if (pageDefence.obj.CheckGoddess(CC.GoddessType.eGoddessPenetrate))
            chkShock += pageDefence.obj.GetGoddessValue01(CC.GoddessType.eGoddessPenetrate);

        // 쇼크 체크
        trueDmg = fDmg * chkShock;
        fDmg = Mathf.Max(1f, (fDmg - fFixDef));
        fDmg += trueDmg;

        #region 스킬
        switch (eSkill)
        {
            case CC.SkillKey.eSalamanderGirl:
                // 살라맨더 소녀 화상 추가 대미지
                fDmg += GetBuffStack(CC.BuffKey.eBurn);
                break;
            case CC.SkillKey.eShank:
                // 숏 소드: 방어력 절반 무시
                fDmg += fFixDef * 0.5f;
                break;
            case CC.SkillKey.eBloodyFang:
                // 출혈 피해량 추가대미지(출혈 스택
                fDmg += GetBuffStack(CC.BuffKey.eVamp);
                break;
            case CC.SkillKey.eSahagin:
                // 사하긴: 슬로우
                if (CheckBuff(CC.BuffKey.eSlow))
                    fDmg *= 2;
                break;
            case CC.SkillKey.eExcute:
                if (fHpRate < 0.5)
                    fDmg *= 2;
                break;
        }
        #endregion        
        // HardSkin subtracts only when damage exceeds its stack. For example, 3 damage against 5
        // stacks stays 3 rather than dropping to 0.
        if (fDmg > GetBuffStack(CC.BuffKey.eHardSkin))
            fDmg -= GetBuffStack(CC.BuffKey.eHardSkin);

        if (CheckBuff(CC.BuffKey.eBerserk))
        {
            if (isHero)
                fDmg *= 1.5f;
            else
            {
                // With eIceFire, monsters under Berserk skip the 1.5× taken-damage penalty that
                // heroes always get.
                if (GC.CheckRelic(CC.RelicKey.eIceFire))
                {
                    // do nothing
                }
                else
                    fDmg *= 1.5f;
            }
        }
        // Frostbite scales with the Slow stack, not its own, at 1% per Slow stack.
        if (CheckBuff(CC.BuffKey.eFrostbite))
            fDmg *= 1 + (float)(GetBuffStack(CC.BuffKey.eSlow) * 0.01f);
        #region 신화 유물
        if (CheckSkill(CC.SkillKey.eFallenSwordman))
            fDmg *= 1f - GetSkillValue01(CC.SkillKey.eFallenSwordman);
        #endregion

        #region 히어로 유물 확인
        if (isHero)
        {
            if (GC.CheckRelic(CC.RelicKey.eBurnIncDmg) && CheckBuff(CC.BuffKey.eBurn))
            {
                fDmg *= 1f + GC.GetRelicValue01(CC.RelicKey.eBurnIncDmg);
            }
            if (GC.CheckRelic(CC.RelicKey.eFearIncDmg) && CheckBuff(CC.BuffKey.eFear))
            {
                fDmg *= 1f + GC.GetRelicValue01(CC.RelicKey.eFearIncDmg);
            }
            if (GC.CheckRelic(CC.RelicKey.eStunIncDmg) && CheckBuff(CC.BuffKey.eStun))
            {
                fDmg *= 1f + GC.GetRelicValue01(CC.RelicKey.eStunIncDmg);
            }
        }
        #endregion
        #region 몬스터 유물 확인
        else
        {
            if (isMW && GC.CheckRelic(CC.RelicKey.eRdcDmgToMW))
            {
                fDmg *= 1f - GC.GetRelicValue01(CC.RelicKey.eRdcDmgToMW);
            }
            if (isMW == false && GC.CheckRelic(CC.RelicKey.eRdcDmgAllMonster))
            {
                fDmg *= 1f - GC.GetRelicValue01(CC.RelicKey.eRdcDmgAllMonster);
            }
            if(GC.CheckRelic(CC.RelicKey.eHasteRdcDmg) && CheckBuff(CC.BuffKey.eHaste))
            {
                fDmg *= 1f - GC.GetRelicValue01(CC.RelicKey.eHasteRdcDmg);
            }
        }
        #endregion

        // Vulnerable adds 50%, or the eUnknowRelic7 value for heroes that have that relic.
        if (CheckBuff(CC.BuffKey.eVulnerable))
            fDmg *= 1f + (GC.CheckRelic(CC.RelicKey.eUnknowRelic7) && isHero ? GC.GetRelicValue01(CC.RelicKey.eUnknowRelic7) : 0.5f);
        if (GC.CheckRelic(CC.RelicKey.eCharmAddDamage) && isHero)
        {
            fDmg *= 1f + GC.GetRelicValue01(CC.RelicKey.eCharmAddDamage);
        }

        // Shock adds a flat GC.fShockBonusDmg per stack after all the multipliers above.
        fDmg += GetBuffStack(CC.BuffKey.eShock) * GC.fShockBonusDmg;

        if (CheckBuff(CC.BuffKey.eObey) && GC.CheckRelic(CC.RelicKey.eWhipPlus))
            fDmg *= 1f + GC.GetRelicValue01(CC.RelicKey.eWhipPlus);
        // Block halves damage by default; monsters use the eUnknowRelic10 value when that relic is
        // held.
        if (CheckBuff(CC.BuffKey.eBlock))
            fDmg *= (GC.CheckRelic(CC.RelicKey.eUnknowRelic10) && isHero == false ? GC.GetRelicValue01(CC.RelicKey.eUnknowRelic10) : 0.5f);
        // 동상 확인
        if (CheckSkill(CC.SkillKey.eFetish))
            fDmg *= 1f - GetSkillValue01(CC.SkillKey.eFetish);
        // 공방전환 확인
        if (CheckSkill(CC.SkillKey.eFireGolem))
            fDmg *= 1f - GetSkillValue01(CC.SkillKey.eFireGolem);
        if (CheckSkill(CC.SkillKey.eLegendArmor))
            fDmg *= 0.5f;

        // Heroes take 0.9× whenever difficulty value 10 is positive; the same value also raises
        // hero defence in RefreshStat.
        if (isHero && GC.GetDifficultValue(10) > 0f)
            fDmg *= 0.9f;
        if (isHero)
        {
            if (GC.CheckMWRebirth(CC.MWRebirthKey.eLilithCharmAddDamage) && CheckBuff(CC.BuffKey.eCharm))
            {
                fDmg *= 1f + GetBuffStack(CC.BuffKey.eCharm) * GC.GetMWRebirthValue(CC.MWRebirthKey.eLilithCharmAddDamage);
            }
        }
        return fDmg;
    }

    /// <summary>
    /// Applies a final amount, where a positive value is damage and a negative value is healing,
    /// and returns the amount actually applied after shields and armor. It returns current HP
    /// instead when the unit has no area or is already dead. bTrue skips the pre-processing, so
    /// Vulnerable, Block, Shield, Armor, NoHeal and Burn do not act.
    /// </summary>
    public virtual float SetDamage(float _damage, bool bTrue = false)
    {
        if (nowArea == null)
            return fCurrentHP;
        if (fCurrentHP <= 0)
            return fCurrentHP;

        #region 대미지 전처리
        if (bTrue == false)
        {
            bImmune = false;
            nBlock = 0;
            if (_damage > 0)
            {
                #region 대미지 전처리 (방어 상태이상계)
                // Vulnerable and Block lose one use per positive hit. CalcTakeDamage has already
                // applied their multipliers.
                if (CheckBuff(CC.BuffKey.eVulnerable))
                {
                    ReduceBuff(CC.BuffKey.eVulnerable);
                }
                if (CheckBuff(CC.BuffKey.eBlock))
                {
                    ReduceBuff(CC.BuffKey.eBlock);
                }
                #endregion
                #region 대미지 전처리 (보호막계)
                // One Shield stack cancels a whole hit, no matter how large.
                if (CheckBuff(CC.BuffKey.eShield))
                {
                    _damage = 0;
                    bImmune = true;
                    ReduceBuff(CC.BuffKey.eShield);
                }
                else if (CheckBuff(CC.BuffKey.eArmor))
                {
                    // Armor soaks damage. For example, 30 damage against 10 Armor leaves 20 damage
                    // and removes the Armor; 8 damage against 10 leaves 2 Armor and 0 damage. The
                    // damage is truncated to long first, so 10.7 against 10 counts as not
                    // exceeding it.
                    nBlock = GetBuffStack(CC.BuffKey.eArmor);
                    if ((long)_damage > nBlock)
                    {
                        _damage -= nBlock;
                        RemoveBuffByType(CC.BuffKey.eArmor);
                    }
                    else
                    {
                        nBlock = (long)_damage;
                        ReduceBuff(CC.BuffKey.eArmor, nBlock);
                        _damage = 0;
                    }
                }
                else if (isMW && GC.CheckRelic(CC.RelicKey.eRageRdcDmg) && CheckBuff(CC.BuffKey.eRage))
                {
                    // Only the relic fraction of the hit can be paid with Rage. For example, 40
                    // damage at 0.5 gives 20: with 5 Rage, damage becomes 35 and the Rage is
                    // removed; with 30 Rage, 20 is blocked, 10 Rage remains and damage becomes 20.
                    float value = _damage * GC.GetRelicValue01(CC.RelicKey.eRageRdcDmg);
                    nBlock = GetBuffStack(CC.BuffKey.eRage);
                    if ((long)value > nBlock)
                    {
                        _damage -= nBlock;
                        RemoveBuffByType(CC.BuffKey.eRage);
                    }
                    else
                    {
                        nBlock = (long)value;
                        ReduceBuff(CC.BuffKey.eRage, nBlock);
                        _damage -= nBlock;
                    }
                }
                #endregion
            }
            else if (_damage < 0)
            {
                #region 대미지 전처리 (치유감소계)
                // Under the eGoddessNoHeal goddess, any heal on a non-hero is cancelled and shown
                // as blocked.
                if(pageDefence.obj.CheckGoddess(CC.GoddessType.eGoddessNoHeal) && this.isHero == false)
                {
                    this.nBlock = Mathf.RoundToInt(-_damage);
                    _damage = 0f;
                }
                #endregion
                #region 대미지 전처리 (화상계)
                else if (CheckBuff(CC.BuffKey.eBurn))
                {
                    // Burn eats healing. For example, a heal of -12 against 5 Burn becomes -7 and
                    // Burn is removed; a heal of -3 against 5 Burn is cancelled and leaves 2 Burn.
                    // With eBurnDealDmg, a hero then takes the eaten amount as damage.
                    nBlock = GetBuffStack(CC.BuffKey.eBurn);
                    
                    if (-Mathf.FloorToInt(_damage) > nBlock)
                    {
                        _damage += nBlock;
                        RemoveBuffByType(CC.BuffKey.eBurn);
                    }
                    else
                    {
                        nBlock = -Mathf.FloorToInt(_damage);
                        ReduceBuff(CC.BuffKey.eBurn, nBlock);
                        _damage = 0;
                    }
                    if (isHero && GC.CheckRelic(CC.RelicKey.eBurnDealDmg))
                        _damage += nBlock;
                }
                #endregion
            }
        }
        #endregion

        if (_damage != 0)
        {
            if (_damage > 0)
            {
                #region 대미지 흡수
                // Absorb caps a single hit at 10% of max HP and spends one stack per capped hit.
                // For example, max 200 and a hit of 50 applies 20, with 30 shown as blocked.
                if(CheckBuff(CC.BuffKey.eAbsorb) && _damage > (fFixMaxHP * 0.10f))
                {
                    nBlock += Mathf.RoundToInt(_damage - fFixMaxHP * 0.10f);
                    _damage = fFixMaxHP * 0.10f;
                    ReduceBuff(CC.BuffKey.eAbsorb);
                    #region 신화 유물
                    if (GC.CheckRelic(CC.RelicKey.eAbsorbAddFocusOnActive))
                    {
                        AddBuff(CC.BuffKey.eFocus, GC.GetRelicValue01ToInt(CC.RelicKey.eAbsorbAddFocusOnActive));
                    }
                    #endregion
                    #region 신화스킬
                    if (CheckSkill(CC.SkillKey.eFallenAdventurer))
                    {
                        this.AddBuff(CC.BuffKey.eArmor, (long)((float)this.fFixMaxHP * this.GetSkillValue01(CC.SkillKey.eFallenAdventurer)));
                    }
                    #endregion
                }
                #endregion
                #region 대미지 탄성
                // Elastic removes up to 10% of max HP from each hit and spends one stack even when
                // the hit is smaller than that.
                if (CheckBuff(CC.BuffKey.eElastic))
                {
                    nBlock += Mathf.RoundToInt(Mathf.Min(fFixMaxHP * 0.10f, _damage));
                    _damage = Mathf.Max(0f, _damage - fFixMaxHP * 0.10f);
                    ReduceBuff(CC.BuffKey.eElastic, 1);
                }
                #endregion
                #region 신화 스킬
                #region 플로릴 유물
                // With enough Seed stacks, MW cancels the hit and spends that many Seeds; nBlock
                // is not updated for this.
                if (isMW && GetBuffStack(CC.BuffKey.eSeed) >= GC.GetMWRebirthValueToInt(CC.MWRebirthKey.eFlorialSeedShield)
                    && GC.CheckMWRebirth(CC.MWRebirthKey.eFlorialSeedShield))
                {
                    _damage = 0f;
                    ReduceBuff(CC.BuffKey.eSeed, GC.GetMWRebirthValueToInt(CC.MWRebirthKey.eFlorialSeedShield));
                }
                #endregion
                #region 유물: 대미지 비례 재생
                // Regen and Thorns gained from damage use the amount left after every reduction
                // above, which may be 0.
                if(GC.CheckRelic(CC.RelicKey.eDmgToRegen) && isHero == false)
                {
                    AddBuff(CC.BuffKey.eRegen, (long)(_damage * GC.GetRelicValue01(CC.RelicKey.eDmgToRegen)));
                }
                #endregion
                #region 여링: 대미지 비례 재생
                if (CheckSkill(CC.SkillKey.eSeraphim))
                {
                    AddBuff(CC.BuffKey.eRegen, (long)(_damage * GetSkillValue01(CC.SkillKey.eSeraphim)));
                }
                #endregion
                #region 스파이크 글러브
                if(CheckSkill(CC.SkillKey.eEqSpikeGlove))
                {
                    AddBuff(CC.BuffKey.eThorns, (long)(_damage * GetSkillValue01(CC.SkillKey.eEqSpikeGlove)));
                }
                #endregion
                #endregion
            }

            // The HP setter clamps, so overhealing stops at max and HP never goes below 0.
            fCurrentHP -= _damage;
            if (_damage > GC.fHighestDmg)
                GC.fHighestDmg = _damage;
        }

        if (bImmune)
        {
            pageDefence.obj.ShowUnitStateText("IMMUNE", transform.position);
        }
        else
            pageDefence.obj.ShowBattleText(_damage, nBlock, this);

        // Checked in priority order: the ePheonixGirl skill (removed after one use), then an
        // Undead stack, then the ePhoenixFeather relic for MW (deactivated after use), and only
        // then death.
        if (fCurrentHP <= 0)
        {
            if (CheckSkill(CC.SkillKey.ePheonixGirl))
            {
                pageDefence.obj.OnSkillAttack(this, CC.SkillKey.ePheonixGirl);
                listUnitSkill.Remove(CC.SkillKey.ePheonixGirl);
                fCurrentHP = fFixMaxHP;
                if (GC.option.bShowEffect)
                    ParticleMgr.Play("Pheonix", transform.position);
            }
            else if (CheckBuff(CC.BuffKey.eUndead))
            {
                // Undead revives at 1 HP, or at a fraction of max HP for MW with eRebeccaUndead,
                // and costs one stack.
                if (isMW && GC.CheckMWRebirth(CC.MWRebirthKey.eRebeccaUndead))
                {
                    fCurrentHP = fFixMaxHP * GC.GetMWRebirthValue(CC.MWRebirthKey.eRebeccaUndead);
                }
                else
                    fCurrentHP = 1;
                #region 신화 유물
                if (GC.CheckRelic(CC.RelicKey.eUndeadAddShield))
                {
                    AddBuff(CC.BuffKey.eShield, GC.GetRelicValue01ToInt(CC.RelicKey.eUndeadAddShield));
                }
                if (GC.CheckRelic(CC.RelicKey.eUndeadIncAtk))
                {
                    AddBuff(CC.BuffKey.eRage, GC.GetRelicValue01ToInt(CC.RelicKey.eUndeadIncAtk));
                }
                #endregion
                #region 신화 스킬
                // 타락 전사 보호막
                if (CheckSkill(CC.SkillKey.eFallenEliteKnight))
                {
                    AddBuff(CC.BuffKey.eArmor, (long)(fFixMaxHP * GetSkillValue01(CC.SkillKey.eFallenEliteKnight)));
                }
                if(CheckSkill(CC.SkillKey.eFallenEliteRoyalGuard))
                {
                    AddBuff(CC.BuffKey.eHate, GetSkillValue01(CC.SkillKey.eFallenEliteRoyalGuard));
                }
                #endregion
                ReduceBuff(CC.BuffKey.eUndead, 1);

                #region 몬스터: 불사(적용대상)
                // Monsters revived by Undead also get the eImmortal book buffs once the book has
                // been read.
                if (GC.isBookRead(CC.BookKey.eImmortal) && isHero == false)
                {
                    AddBuff(CC.BookKey.eImmortal);
                }
                #endregion
            }
            else if(isMW && GC.CheckRelic(CC.RelicKey.ePhoenixFeather))
            {
                fCurrentHP = fFixMaxHP * GC.GetRelicValue01(CC.RelicKey.ePhoenixFeather);
                AddBuff(CC.BuffKey.eShield, 50);
                GC.InActiveRelic(CC.RelicKey.ePhoenixFeather);
                if (GC.option.bShowEffect) 
                    ParticleMgr.Play("Pheonix", transform.position);
                pageDefence.obj.AlertBox.InitAlert("<color='orange'>" + BData.GetRelic(CC.RelicKey.ePhoenixFeather).strName + "</color>", 
                    GC.GetRelicDesc(CC.RelicKey.ePhoenixFeather), false);
            }
            else
                SetState(State.eDead);
        }
        else if (_damage > 0)
        {
            // A surviving hit consumes one Recharge instead of Shock when both are present;
            // otherwise it reduces Shock.
            if (CheckBuff(CC.BuffKey.eShock) && CheckBuff(CC.BuffKey.eRecharge))
            {
                ReduceBuff(CC.BuffKey.eRecharge);
            }
            else
                ReduceBuff(CC.BuffKey.eShock);
            // With eIreaShockAddImmobilize, a shocked unit that is walking freezes for at least
            // 0.1 s.
            if(GC.CheckMWRebirth(CC.MWRebirthKey.eIreaShockAddImmobilize) && isMoving && CheckBuff(CC.BuffKey.eShock))
            {
                SetStiffTime(0.1f);
            }
            SetCharShake(true);
        }

        return _damage;
    }

    /// <summary>
    /// Regen and poison tick once per accumulated second of walking. Subtracting 1 keeps the
    /// remainder, and the ticker still runs while the unit is stiff.
    /// </summary>
    private void UpdateMoving()
    {
        fBuffTicker += Time.deltaTime;
        if (fBuffTicker > 1.0f)
        {
            fBuffTicker--;
            CheckPreActionBuff();
        }

        if (fStiffTime > 0)
            return;

        // fMoveSpdFactor is 120 divided by segment length, so every segment is walked at the same
        // speed. For example, 240 units at speed 1 take 2 s.
        fMoveTimer += Time.deltaTime * fMoveSpdFactor * fMoveSpeed;
        transform.position = Vector3.Lerp(vStartWayPos, vNextWayPos, fMoveTimer);
        if (fMoveTimer >= 1)
            MoveEnd();
    }

    /// <summary>
    /// Lerp parameter from 0 to 1 along the current segment, reset by MoveEnd and on entering
    /// eMoving.
    /// </summary>
    public float fMoveTimer;
    private float fMoveSpdFactor;
    private float fBuffTicker;
    public void MoveInterval()
    {

    }
    /// <summary>
    /// Advances to the next waypoint, or switches to eFindPath when the list is used up. The sprite
    /// flips only when the horizontal change exceeds 1, and flipX becomes true when moving right.
    /// </summary>
    public void MoveEnd()
    {
        this.fMoveTimer = 0;
        this.nMovePointIdx++;
        this.vStartWayPos = this.vNextWayPos;

        if (nMovePointIdx >= listMovePoint.Count)
        {
            SetState(State.eFindPath);
        }
        else
        {
            this.vNextWayPos = listMovePoint[nMovePointIdx];

            if (vStartWayPos.x - vNextWayPos.x > 1f)
            {
                srChildSprite.flipX = false;
            }
            else if (vStartWayPos.x - vNextWayPos.x < -1f)
            {
                srChildSprite.flipX = true;
            }
            // Recomputed per segment, so a zero-length segment gives an infinite factor and
            // finishes on the next frame.
            fMoveSpdFactor = 120 / Vector3.Distance(vStartWayPos, vNextWayPos);

            // For fight rooms, eFindPath puts the room entry point first, so the hero pauses at
            // the entrance and the room takes over through OnUnitRoomEnter.
            if (this.isHero && this.eMoving.Equals(MovingState.eEnterRoom))
            {
                if (!nowArea.scRoom.eRoom.Equals(CC.RoomKey.eNone))
                {
                    eMoving = MovingState.ePause;
                    nowArea.scRoom.OnUnitRoomEnter(this);
                }
                else
                    eMoving = MovingState.eNone;
            }
        }
    }

    /// <summary>
    /// Runs the battle loop: every fAttackCycle seconds it picks an action and reports it to the
    /// page, until the battle time limit ends it outside eDarkRoad.
    /// </summary>
    void UpdateBattle()
    {
        if (nowArea == null)
            return;

        if (isHero && !nowArea.scRoom.eRoom.Equals(CC.RoomKey.eDarkRoad))
            fBattleTime += Time.deltaTime;
        if (fBattleTime < fBattleTimer)
        {
            fAttackTimer += Time.deltaTime;
            // Subtracting the cycle keeps any overshoot, so a long frame does not lose time.
            if (fAttackTimer >= fAttackCycle)
            {
                fAttackTimer -= fAttackCycle;
                RefreshAttackCycle();
                CC.SkillKey eActiveSkill = CC.SkillKey.eAttack;

                // Under Fear the unit can only use the basic attack, and FEAR text is shown.
                if (CheckBuff(CC.BuffKey.eFear) == false)
                {
                    // Walks the skills in order and takes the first one that is a live skill, not
                    // blocked by Entangle for enemy targeting, and not cooling down, but each one
                    // passes only a 10% roll. With two eligible skills, the chance of using either
                    // is 0.1 + 0.9 × 0.1 = 0.19.
                    for (int i = 0; i < listUnitSkill.Count; i++)
                    {
                        if (BData.GetSkill(listUnitSkill[i]).eType != CC.SkillType.eLive)
                            continue; 
                        if ((BData.GetSkill(listUnitSkill[i]).eTarget == CC.TargetFindType.eAllEnemies || BData.GetSkill(listUnitSkill[i]).eTarget == CC.TargetFindType.eEnemy) && 
                            CheckBuff(CC.BuffKey.eEntangle))
                        {
                            continue;
                        }
                        if (CheckCooldown(listSkill[i]))
                            continue;

                        if (GC.GetRandom(0, 100) < 90)
                            continue;

                        eActiveSkill = listUnitSkill[i];
                        break;
                    }
                }
                else
                    pageDefence.obj.ShowUnitStateText("FEAR", transform.position);
                // Regen and poison also tick before each battle action, not only while walking.
                CheckPreActionBuff();
                pageDefence.obj.OnUnitAction(this, eActiveSkill);
                if (eActiveSkill != CC.SkillKey.eAttack)
                {
                    SetSkillCooldown(eActiveSkill);
                }
            }
        }
        // 히어로가 다크룸 아닌 방에서 종료되는 경우
        else if (!nowArea.scRoom.eRoom.Equals(CC.RoomKey.eDarkRoad))
        {
            pageDefence.obj.OnUnitBattleLeave(this, nowArea.uAreaUID);
        }
    }

    public bool CheckCooldown(CC.SkillKey eSkill)
    {
        if (dictSkillCooldown.ContainsKey(eSkill))
            return dictSkillCooldown[eSkill] > 0;
        return false;
    }

    /// <summary>
    /// Cooldown is the skill's grade plus 1, counted in actions. For example, grade 2 blocks the
    /// skill for the next 3 decrements from OnUnitEndAction.
    /// </summary>
    public void SetSkillCooldown(CC.SkillKey eSkill)
    {
        if (!dictSkillCooldown.ContainsKey(eSkill))
            dictSkillCooldown.Add(eSkill, 0);
        dictSkillCooldown[eSkill] = BData.GetSkill(eSkill).nGrade + 1;
    }

    Coroutine crAttackMotion;
    /// <summary>
    /// Always stops a running lunge first, so calling this with false cancels it. A dead unit never
    /// starts a new one.
    /// </summary>
    public void SetAttackMotion(bool bEnable)
    {
        if (crAttackMotion != null)
            StopCoroutine(crAttackMotion);
        if(bEnable == true && eState != State.eDead)
        {
            animator.SetTrigger("trigger_atk");
            crAttackMotion = StartCoroutine(ShowAttackMotion());
        }
    }
    // 공격 준비 연산
    IEnumerator ShowAttackMotion()
    {
        float fAttackMotionTime = 0;
        float tempX = 0;
        float fMoveX = (CC.RoomKey.eArena == nowArea.scRoom.eRoom ? 30f : 12f);
        while (fAttackMotionTime < 1f)
        {
            fAttackMotionTime += (Time.deltaTime * (0.75f + fAspBonus * 0.25f)) * 2.4f;
            tempX = vMyObjDefalutPos.x + (isHero ? -fMoveX : fMoveX) * Easing.Exponential.Out(fAttackMotionTime);
            transform.position = new Vector3(tempX, vMyObjDefalutPos.y, 1f);
            yield return null;
        }
        transform.position = vMyObjDefalutPos;
    }

    /// <summary>
    /// Builds a new path inside the same area from where the unit stands and restarts walking from
    /// its first point.
    /// </summary>
    public void BattleLeave()
    {
        vStartWayPos = transform.position;
        listMovePoint = nowArea.GetMovePoint(vStartWayPos);
        eMoving = MovingState.eNone;
        SetState(State.eMoving);
    }

    void UpdateDead()
    {
        if (isHero)
        {
            // The death arc progresses at a rate of 2 minus the progress, so it slows down as it
            // nears 1 and is clamped there.
            fDieActionTime = Mathf.Clamp(fDieActionTime + Time.deltaTime * (2f - fDieActionTime * 1f), 0f, 1f);
            if (fDieMoveX != 0)
            {
                // Vertical offset follows a half sine arc. With fDieMoveX 160, fDieMoveY is 140 -
                // 40 = 100, the peak height at the midpoint.
                vDieDiffPos.y = fDieMoveY * Mathf.Sin(fDieActionTime * 3.1415927f);
            }
            vDieDiffPos.x = fDieMoveX * fDieActionTime * 1;
            vRealPos = vDieDefPos + vDieDiffPos;
            transform.position = vRealPos;

            if (fDieActionTime > 0.75f)
            {
                // The fade starts at 0.75 progress and reaches zero alpha at 1, since 1 - 0.25 × 4
                // = 0.
                srChildSprite.color = new Color(1f, 1f, 1f, 1f - (fDieActionTime - 0.75f) * 4f);
            }

            if (isDeadFx == false)
            {
                isDeadFx = true;
                // The bGentleman option picks from one set of three clips, otherwise from another
                // set of four.
                if (GC.option.bGentleman)
                {
                    switch (GC.GetRandom(0, 3))
                    {
                        case 0:
                            UIMgr.PlaySoundOneShot("Dead0");
                            break;
                        case 1:
                            UIMgr.PlaySoundOneShot("Dead1");
                            break;
                        case 2:
                            UIMgr.PlaySoundOneShot("Dead2");
                            break;
                        default:
                            UIMgr.PlaySoundOneShot("Dead0");
                            break;
                    }
                }
                else
                {
                    switch (GC.GetRandom(0, 4))
                    {
                        case 0:
                            UIMgr.PlaySoundOneShot("033_01");
                            break;
                        case 1:
                            UIMgr.PlaySoundOneShot("033_02");
                            break;
                        case 2:
                            UIMgr.PlaySoundOneShot("033_05");
                            break;
                        case 3:
                            UIMgr.PlaySoundOneShot("033_04");
                            break;
                        default:
                            UIMgr.PlaySoundOneShot("033_01");
                            break;
                    }
                }
            }

            // Past 0.95 progress, OnHeroDestroy is called on each update while the unit stays in
            // this state.
            if (fDieActionTime > 0.95f)
            {
                pageDefence.obj.OnHeroDestroy(this);
            }
        }
        else
        {
            var temp = srChildSprite.color;
            // Non-heroes fade out at 0.8 alpha per second, about 1.25 s from full. They are then
            // deactivated, and the MW's death ends the game.
            temp.a -= Time.deltaTime * 0.8f;
            srChildSprite.color = temp;
            if (temp.a <= 0f)
            {
                gameObject.SetActive(false);
                if (isMW)
                {
                    pageDefence.obj.GameOver();
                }
            }
        }
    }

    Coroutine crShake;
    /// <summary>
    /// Resets colour and offset before anything else, so stopping a shake halfway never leaves the
    /// sprite red or off-centre.
    /// </summary>
    public void SetCharShake(bool bEnable)
    {
        if (crShake != null)
            StopCoroutine(crShake);
        srChildSprite.color = Color.white;
        trChildSprite.localPosition = Vector3.zero;
        if (bEnable == false)
            return;
        crShake = StartCoroutine(StartCharShake());
    }

    // 피격시 진동연출
    IEnumerator StartCharShake()
    {
        float fTime = 0;
        Color crTemp = Color.red;
        while (fTime < 1)
        {
            fTime = Mathf.Min(fTime + Time.deltaTime * 2.5f, 1f);
            crTemp.g = crTemp.b = fTime * fTime;
            trChildSprite.localPosition = new Vector3((Mathf.Sin((fTime * 10) * 3.1415927f) * (1 - fTime) * 10), 0f);
            srChildSprite.color = crTemp;
            yield return null;
        }
        srChildSprite.color = Color.white;
        trChildSprite.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Blocks every transition out of eDead while HP is 0 or less; a revived unit with HP above 0
    /// can leave it.
    /// </summary>
    public void SetState(State _eState, Transform trStartPos = null)
    {
        if (eState == State.eDead && fCurrentHP <= 0)
            return;
        if (eState != _eState)
            OnStateChanged(_eState, trStartPos);
    }
    /// <summary>
    /// Spends one use of each turn-based buff through ReduceBuff, so decay rules apply, then counts
    /// cooldowns down to no less than 0. Keys are copied first because ReduceBuff can remove
    /// entries.
    /// </summary>
    public void OnUnitEndAction()
    {
        List<CC.BuffKey> list = new List<CC.BuffKey>(dictUnitBuff.Keys);
        for (int i = 0; i < list.Count; i++)
        {
            if (BData.IsTurnbaseBuff(list[i]))
                ReduceBuff(list[i]);
        }

        List<CC.SkillKey> list2 = new List<CC.SkillKey>(dictSkillCooldown.Keys);
        for (int i = 0; i < list2.Count; i++)
        {
            if (dictSkillCooldown[list2[i]] > 0)
                dictSkillCooldown[list2[i]]--;
        }
    }

    public virtual void OnStateChanged(State _eState, Transform trStartPos = null)
    {
        // The state is stored before the page check, so the unit changes state even with no page
        // present, but none of the setup below runs.
        eState = _eState;
        if (pageDefence.obj == null)
            return;
        switch (eState)
        {
            case State.eStart:
                fMoveTimer = 0f;
                eMoving = MovingState.eNone;
                listMovePoint.Clear();
                vMyObjDefalutPos = vStartWayPos = transform.position;
                vNextWayPos = Vector2.zero;
                // trStartPos must be a key of dictStartPos. The unit walks from where it stands
                // toward that pivot's road point.
                listMovePoint.Add(pageDefence.obj.dictStartPos[trStartPos]); // 로드는 addpos
                SetState(State.eMoving);
                srChildSprite.flipX = false;
                nowArea = null;
                break;

            case State.eNone:
                srChildSprite.sortingOrder = nDefalutSortOrder;
                break;
            case State.eFindPath:
                eMoving = MovingState.eNone;
                vStartWayPos = vNextWayPos;

                // Asks the page for the next area from the current one (0 when on the road) and
                // builds a path from the last waypoint.
                nowArea = pageDefence.obj.GetNextArea(nowArea == null ? 0 : nowArea.uAreaUID, vStartWayPos);
                listMovePoint = nowArea.GetMovePoint(vStartWayPos);

                if (nowArea != null && nowArea.scRoom != null)
                {
                    eMoving = MovingState.eEnterRoom;
                    // Fight rooms get their nearest entry point first, which is where MoveEnd
                    // pauses the hero.
                    if (nowArea.scRoom.eType.Equals(CC.RoomType.eFight))
                        listMovePoint.Insert(0, nowArea.GetNearRoomInoutPos(vStartWayPos));
                }

                SetState(State.eMoving);
                break;
            case State.eBattle:
                animator.SetBool("bool_moving", false);
                // Heroes face one way and all other units the opposite way during battle.
                srChildSprite.flipX = isHero ? false : true;

                fBattleTime = 0f;
                fBattleTimer = GC.GetRandom(10f, 15f);
                break;

            case State.eMoving:

                SetAttackMotion(false);
                animator.SetBool("bool_moving", true);
                // When resuming from ePause, the current waypoint index and target are kept;
                // otherwise the path restarts at index 0 and needs at least one point.
                if (!eMoving.Equals(MovingState.ePause))
                {
                    nMovePointIdx = 0;
                    vNextWayPos = listMovePoint[nMovePointIdx];
                }
                fMoveTimer = 0;
                // Recomputed from the current start point, so a resumed walk covers the rest of
                // the segment as a fresh lerp.
                fMoveSpdFactor = 120f / Vector3.Distance(vStartWayPos, vNextWayPos);
                vRealPos = vStartWayPos;
                break;

            case State.eDead:
                SetAttackMotion(false);
                SetCharShake(false);
                if (isHero)
                {
                    vDieDefPos = transform.position;
                    // The hero death arc is rolled here: X is random between 120 and 180 and Y =
                    // 140 - 0.25 × X.
                    fDieMoveX = GC.GetRandom(120f, 180f);
                    fDieMoveY = 140 - ((float)fDieMoveX * 0.25f);
                    HpBarGreen.gameObject.SetActive(false);
                    HpBarRed.gameObject.SetActive(false);
                    animator.SetTrigger("trigger_die");
                }
                // Every unit, hero or not, reports its death to the page here, once per entry into
                // eDead.
                pageDefence.obj.OnUnitDead(this);
                break;
        }
    }

    /// <summary>
    /// Book, power and room overloads all build a dictionary from parallel key and value arrays and
    /// hand it to AddBuff(Dictionary), so each array entry goes through the immunity, Curse and
    /// Dispel rules there. A key repeated in the arrays makes Dictionary.Add throw.
    /// </summary>
    public void AddBuff(CC.BookKey eBook)
    {
        Dictionary<CC.BuffKey, int> dict = new Dictionary<CC.BuffKey, int>();
        CC.BookData data = BData.GetBook(eBook);
        for (int i = 0; i < data.arrBuffKey.Length; i++) dict.Add(data.arrBuffKey[i], data.arrBuffVal[i]);
        AddBuff(dict);
    }
    public void AddBuff(CC.PowerKey ePower)
    {
        Dictionary<CC.BuffKey, int> dict = new Dictionary<CC.BuffKey, int>();
        CC.PowerData data = BData.GetPower(ePower);
        for (int i = 0; i < data.arrBuffKey.Length; i++) dict.Add(data.arrBuffKey[i], data.arrBuffValue[i]);
        AddBuff(dict);
    }
    /// <summary>
    /// The caster's level bonus, ceil(fBuffLvFac × level), goes only to the first buff. For
    /// example, 0.2 × 7 = 1.4 adds 2. With no caster the bonus is 0. The skill's remove list is
    /// applied after the new buffs.
    /// </summary>
    public void AddBuff(CC.SkillKey eSkill, Unit caster)
    {
        Dictionary<CC.BuffKey, int> dict = new Dictionary<CC.BuffKey, int>();
        CC.SkillData skillData = BData.GetSkill(eSkill);
        int level = 0;
        if (caster != null)
        {
            level = Mathf.CeilToInt(skillData.fBuffLvFac * caster.nLevel);            
        }
        for (int i = 0; i < skillData.arrBuffKey.Length; i++)
        {
            dict.Add(skillData.arrBuffKey[i], skillData.arrBuffValue[i] + (i == 0 ? level : 0));
        }
        AddBuff(dict);
        for (int j = 0; j < skillData.listRemoveBuff.Count; j++)
            RemoveBuffByType(skillData.listRemoveBuff[j]);
    }
    public void AddBuff(Room room)
    {
        // 방구역 정보에 따른 스테이터스 연산
        Dictionary<CC.BuffKey, int> dict = new Dictionary<CC.BuffKey, int>();
        for (int i = 0; i < room.arrBuffKey.Length; i++)
        {
            dict.Add(room.arrBuffKey[i], room.arrBuffValue[i]);
        }
        AddBuff(dict);
    }

    /// <summary>
    /// Adds each key in turn, but stops the whole batch early when a debuff is blocked by Immune, a
    /// buff is blocked by Curse (each spends one stack), or a Dispel or Remove key clears buffs.
    /// Key order therefore decides which entries still apply.
    /// </summary>
    public void AddBuff(Dictionary<CC.BuffKey, int> dict)
    {
        if (dict.Count < 1)
            return;
        List<CC.BuffKey> keys = new List<CC.BuffKey>();
        keys.AddRange(dict.Keys);
        for (int i = 0; i < keys.Count; i++)
        {
            if (listImmune.Contains(keys[i]))
                continue;

            if (BData.IsDebuff(keys[i]) && CheckBuff(CC.BuffKey.eImmune))
            {
                ReduceBuff(CC.BuffKey.eImmune);
                break;
            }
            if (BData.IsBuff(keys[i]) && CheckBuff(CC.BuffKey.eCurse))
            {
                ReduceBuff(CC.BuffKey.eCurse);
                break;
            }

            #region 몬스터 전용 처리
            if (isHero == false)
            {
                // 유물: 망치
                if (GC.CheckRelic(CC.RelicKey.eHammer))
                {
                    // With the eHammer relic, a stun on a monster also deals the relic's damage
                    // through SetDamage before the stun is added.
                    if (keys[i].Equals(CC.BuffKey.eStun))
                    {
                        SetDamage(BData.GetRelic(CC.RelicKey.eHammer).fValue01);
                    }
                }
            }
            #endregion

            if (keys[i].Equals(CC.BuffKey.eDispel))
            {
                RemoveDebuffAll();
                break;
            }
            else if (keys[i].Equals(CC.BuffKey.eRemove))
            {
                RemoveBuffAll();
                break;
            }

            AddBuff(keys[i], dict[keys[i]]);
        }
    }

    /// <summary>
    /// The float is truncated toward zero, so 2.9 adds 2 and 0.9 adds nothing.
    /// </summary>
    public void AddBuff(CC.BuffKey eType, float fValue)
    {
        AddBuff(eType, (long)fValue);
    }

    /// <summary>
    /// Core add: 0 is ignored, and negative values lower the stack without passing through the
    /// conversions. Positive values may be turned into another type first (Fear to Undead for
    /// eValor, Regen to double Armor for eRegenSteel, Blind, Confuse or Slow to Hate), and the
    /// immunity and Curse checks then apply to the converted type.
    /// </summary>
    public void AddBuff(CC.BuffKey eType, long nValue, bool bForce = false)
    {
        if (nValue == 0)
            return;

        // 모호한 시계 챌린지전용
        if (GC.isPlayingChallenge(CC.ChallengeBattleKey.eMetronome))
        {
            if (eType == CC.BuffKey.eHaste || eType == CC.BuffKey.eSlow)
                return;
        }

        if (nValue > 0L)
        {
            if (CheckSkill(CC.SkillKey.eValor) && eType == CC.BuffKey.eFear)
            {
                eType = CC.BuffKey.eUndead;
                nValue = Mathf.RoundToInt(BData.GetSkill(CC.SkillKey.eValor).fValue01);
            }
            if (CheckSkill(CC.SkillKey.eRegenSteel) && eType.Equals(CC.BuffKey.eRegen))
            {
                eType = CC.BuffKey.eArmor;
                nValue *= 2;
            }
            // 신화 스킬
            if (CheckSkill(CC.SkillKey.eFallenEliteMonk))
            {
                if (eType.Equals(CC.BuffKey.eBlind) || eType.Equals(CC.BuffKey.eConfuse))
                    eType = CC.BuffKey.eHate;
            }
            // 타락 에스키모: eSlow => 혐오
            if (CheckSkill(CC.SkillKey.eFallenEskimo) && eType == CC.BuffKey.eSlow)
            {
                eType = CC.BuffKey.eHate;
            }
        }

        #region 히어로
        if (isHero)
        {
            #region 유물
            // 신화 유물
            if (GC.CheckRelic(CC.RelicKey.eCharmPlusFocus) && eType == CC.BuffKey.eCharm && nValue > 0L)
            {
                AddBuff(CC.BuffKey.eFocus, Mathf.RoundToInt(GC.GetRelicValue01(CC.RelicKey.eCharmPlusFocus)));
            }
            #endregion
            #region 플로릴 유물
            if (eType == CC.BuffKey.eCharm && GC.CheckMWRebirth(CC.MWRebirthKey.eLilithCharmAddVulnerable))
            {
                AddBuff(CC.BuffKey.eVulnerable, GC.GetMWRebirthValueToInt(CC.MWRebirthKey.eLilithCharmAddVulnerable));
            }
            #endregion
        }
        #endregion
        #region 몬스터
        else
        {
            // 분노 업데이트시
            #region 유물류
            if (eType == CC.BuffKey.eRage && bForce == false)
            {
                if (isMW && GC.CheckMWRebirth(CC.MWRebirthKey.eEmmaHealOnRage))
                    pageDefence.obj.OnUnitHeal(this, fUnitMaxHP * GC.GetMWRebirthValue(CC.MWRebirthKey.eEmmaHealOnRage), null, CC.SkillKey.eNone);
                // With eEmmaMoreRageOnFocus, Rage grows and rounds up. For example, 3 at 0.5 gives
                // ceil(4.5) = 5.
                if (GC.CheckMWRebirth(CC.MWRebirthKey.eEmmaMoreRageOnFocus) && CheckBuff(CC.BuffKey.eFocus))
                    nValue = Mathf.CeilToInt(nValue * (1f + GC.GetMWRebirthValue(CC.MWRebirthKey.eEmmaMoreRageOnFocus)));
                #region 타락 버서커: 분노 부여시 흡혈 추가
                if (CheckSkill(CC.SkillKey.eFallenBerseker) && nValue > 0L)
                {
                    AddBuff(CC.BuffKey.eVamp, nValue, true);
                }
                #endregion
            }
            if(GC.CheckMWRebirth(CC.MWRebirthKey.eTaniaRageOnHaste) && eType == CC.BuffKey.eHaste)
            {
                AddBuff(CC.BuffKey.eRage, Mathf.CeilToInt(fFixAtk * GC.GetMWRebirthValue(CC.MWRebirthKey.eTaniaRageOnHaste)));
            }
            if(GC.CheckRelic(CC.RelicKey.eVampPlusRage) && eType == CC.BuffKey.eVamp && nValue > 0L && bForce == false)
            {
                AddBuff(CC.BuffKey.eRage, GC.GetRelicValue01ToInt(CC.RelicKey.eVampPlusRage), true);
            }
            if (GC.CheckRelic(CC.RelicKey.eAbsorbAddBlock) && eType == CC.BuffKey.eAbsorb && nValue > 0L)
            {
                AddBuff(CC.BuffKey.eBlock, GC.GetRelicValue01ToInt(CC.RelicKey.eAbsorbAddBlock));
            }
            if(eType.Equals(CC.BuffKey.eBurn) && GC.CheckRelic(CC.RelicKey.eBurnAddDmgByHP))
            {
                // With eBurnAddDmgByHP, any Burn on a monster also lowers its Defence stack by the
                // relic value.
                AddBuff(CC.BuffKey.eDefence, -GC.GetRelicValue01ToInt(CC.RelicKey.eBurnAddDmgByHP));
            }
            if(eType.Equals(CC.BuffKey.eSlow) && GC.CheckRelic(CC.RelicKey.eSlowIncDmgByStack))
            {
                AddBuff(CC.BuffKey.eFrostbite, GC.GetRelicValue01ToInt(CC.RelicKey.eSlowIncDmgByStack));
            }
            #endregion
        }
        #endregion

        #region 공통 글로벌옵션 : 이뮨
        // Immunity blocks only increases, so an immune stack can still be lowered.
        if (listImmune.Contains(eType) && nValue > 0L)
        {
            return;
        }
        #endregion

        #region 공통 글로벌옵션 : 저주, 가호 상호 교차
        // Curse cancels any buff-type change regardless of sign and spends one Curse.
        if (BData.IsBuff(eType) && CheckBuff(CC.BuffKey.eCurse))
        {
            ReduceBuff(CC.BuffKey.eCurse);
            return;
        }
        #endregion

        // 기본 버프 추가
        if (dictUnitBuff.ContainsKey(eType) == false)
            dictUnitBuff.Add(eType, 0L);
        dictUnitBuff[eType] += nValue;

        bBuffChanged = true;
    }
    /// <summary>
    /// Reduces by a fraction of the current stack, truncated. For example, 0.5 of 7 removes 3.
    /// </summary>
    public void ReduceBuff(CC.BuffKey eID, float fValue)
    {
        if (!dictUnitBuff.ContainsKey(eID))
            return;
        ReduceBuff(eID, (int)(dictUnitBuff[eID] * fValue));
    }

    /// <summary>
    /// For the decaying keys listed below, the passed amount is ignored and the stack loses
    /// floor(stack × fBonus). For example, Vamp 9 drops by 4 to 5, but Vamp 1 loses 0. Difficulty
    /// values then add flat extra loss to hero debuffs and monster buffs. Corpsebomb loses its
    /// whole stack.
    /// </summary>
    public void ReduceBuff(CC.BuffKey eID, long nValue = 1)
    {
        if (!dictUnitBuff.ContainsKey(eID))
            return;

        // 리듀스 변경치 보정 방법
        float fBonus = 0f;
        switch (eID)
        {
            case CC.BuffKey.eShock:
            case CC.BuffKey.eVamp:
            case CC.BuffKey.eThorns:
                fBonus = 0.5f;
                break;
            case CC.BuffKey.eRegen:
                fBonus = (!isHero && GC.CheckRelic(CC.RelicKey.eRegenDecRdc)) ? GC.GetRelicValue01(CC.RelicKey.eRegenDecRdc) : 0.5f;
                break;
            case CC.BuffKey.eRage:
                fBonus = (!isHero && GC.CheckRelic(CC.RelicKey.eBubblingBlood)) ? GC.GetRelicValue01(CC.RelicKey.eBubblingBlood) : 0.5f;
                break;
            case CC.BuffKey.ePoison:
                // 유물: 몬크후드
                fBonus = (isHero && GC.CheckRelic(CC.RelicKey.eMonkShood)) ? GC.GetRelicValue01(CC.RelicKey.eMonkShood) : 0.5f;
                break;
            // 육편: 해소 완벽히 감소
            case CC.BuffKey.eCorpsebomb:
                fBonus = 1f;
                break;
        }
        if (fBonus > 0)
        {
            // 어둠의초원
            if (isHero && GC.GetDifficultValue(7) > 0 && BData.IsDebuff(eID))
                fBonus += 0.1f;
            // 상극
            if (isHero && GC.GetDifficultValue(20) > 0 && BData.IsDebuff(eID))
                fBonus += 0.1f;
            if (!isHero && GC.GetDifficultValue(20) > 0 && BData.IsBuff(eID))
                fBonus += 0.1f;
            // Never removes more than the current stack.
            nValue = System.Math.Min(GetBuffStack(eID), (long)(GetBuffStack(eID) * fBonus));
        }
        if (isHero && BData.IsDebuff(eID))
            nValue += Mathf.RoundToInt(GC.GetDifficultValue(7) + GC.GetDifficultValue(20));
        if (isHero == false && BData.IsBuff(eID))
            nValue += Mathf.RoundToInt(GC.GetDifficultValue(20));
        // 버프변경치가 날라가면
        this.dictUnitBuff[eID] -= nValue;
        // Stat keys survive negative totals and are removed only at exactly 0. Every other key is
        // removed at 0 or below.
        switch(eID)
        {
            case CC.BuffKey.eAttack:
            case CC.BuffKey.eDefence:
            case CC.BuffKey.eHP:
                if(dictUnitBuff[eID] == 0L)
                    dictUnitBuff.Remove(eID); 
                break;
            default:
                if(dictUnitBuff[eID] <= 0L)
                    dictUnitBuff.Remove(eID);
                break;
        }
        bBuffChanged = true;
    }

    /// <summary>
    /// Removes the whole stack at once, whatever its size, and skips the decay and difficulty rules
    /// of ReduceBuff.
    /// </summary>
    public void RemoveBuffByType(CC.BuffKey eType)
    {
        if (dictUnitBuff.ContainsKey(eType))
        {
            dictUnitBuff.Remove(eType);
            bBuffChanged = true;
        }
    }
    /// <summary>
    /// Removes only buff-type keys; debuffs and stat keys that IsBuff rejects stay. Keys are copied
    /// before any removal.
    /// </summary>
    public void RemoveBuffAll()
    {
        List<CC.BuffKey> list = new List<CC.BuffKey>(dictUnitBuff.Keys);
        List<CC.BuffKey> buffList = new List<CC.BuffKey>();
        for (int i = 0; i < list.Count; i++)
        {
            if (BData.IsBuff(list[i]))
                buffList.Add(list[i]);
        }
        for (int i = 0; i < buffList.Count; i++)
        {
            if (dictUnitBuff.ContainsKey(buffList[i]))
                dictUnitBuff.Remove(buffList[i]);
        }
        bBuffChanged = true;
    }

    /// <summary>
    /// Picks with UnityEngine.Random rather than GC.GetRandom. It does nothing when no debuff is
    /// present.
    /// </summary>
    public void RemoveRandomDebuff()
    {
        List<CC.BuffKey> list = new List<CC.BuffKey>(dictUnitBuff.Keys);
        List<CC.BuffKey> debuffList = new List<CC.BuffKey>();
        for (int i = 0; i < list.Count; i++)
        {
            if (BData.IsDebuff(list[i]))
                debuffList.Add(list[i]);
        }
        if (debuffList.Count < 1)
            return;

        RemoveBuffByType(debuffList[UnityEngine.Random.Range(0, debuffList.Count)]);
    }

    /// <summary>
    /// Clears every debuff-type key at once. This is what a Dispel key in AddBuff(Dictionary) runs.
    /// </summary>
    public void RemoveDebuffAll()
    {
        List<CC.BuffKey> list = new List<CC.BuffKey>(dictUnitBuff.Keys);
        List<CC.BuffKey> debuffList = new List<CC.BuffKey>();
        for (int i = 0; i < list.Count; i++)
        {
            if (BData.IsDebuff(list[i]))
                debuffList.Add(list[i]);
        }
        for (int i = 0; i < debuffList.Count; i++)
        {
            if (dictUnitBuff.ContainsKey(debuffList[i]))
                dictUnitBuff.Remove(debuffList[i]);
        }
        bBuffChanged = true;
    }

    /// <summary>
    /// Rebuilds all derived stats. Base stats come from MW data, then player monster data, then a
    /// calculation from table values. The HP ratio is kept, so 50/100 HP becomes 75 when max rises
    /// to 150.
    /// </summary>
    public void RefreshStat()
    {
        CC.BattleStat baseStat;
        if (isMW)
            baseStat = GC.GetBaseStat(GC.current.dataMW, false, false);
        else if (GC.GetPlayerMonster(uMonsterID) != null)
        {
            baseStat = GC.GetBaseStat(GC.GetPlayerMonster(uMonsterID), false, false);
        }
        else
            baseStat = GC.CalcBaseStat(sID, bUpgrade, isHero, isMW, nLevel, byGrade, listSkill, new Dictionary<CC.LevelUpKey, ObscuredInt>(),
                listUnitEquipment, 0L);

        float fTempHp = fHpRate;

        // Difficulty values 2, 3, 8 and 11 multiply max HP as (1 + value), each only for the unit
        // type or battle kind in its condition.
        fUnitMaxHP = baseStat.fCalcHP * (1 + (eUnitType == CC.UnitType.eHeroGeneral ? GC.GetDifficultValue(2) : 0)) *
            (1 + (pageDefence.obj.eBattleKind == CC.TaskKey.eBossBattle && isHero ? GC.GetDifficultValue(3) : 0)) *
            (1 + (eUnitType == CC.UnitType.eHeroSpecial ? GC.GetDifficultValue(8) : 0)) *
            (1 + (isHero ? GC.GetDifficultValue(11) : 0));
        fBaseAtk = baseStat.fCalcAtk;
        fBaseDef = baseStat.fCalcDef;
        fAspBonus = baseStat.fActionSpd;
        // Cooldown is reset to 1 here, so nothing before this point changes the attack cycle
        // through it.
        fAttackCooldown = 1;

        if (bBoss == true)
        {
            fUnitMaxHP *= 3f;
            fBaseAtk *= 1.6f;
            fAspBonus *= 1.6f;
        }
        // The eHP stack is added after the boss multiplier but before room and area multipliers,
        // so those multipliers scale it too.
        fUnitMaxHP += GetBuffStack(CC.BuffKey.eHP);

        CC.BattleAreaData battleData = null;
        CC.RoomKey roomKey = CC.RoomKey.eNone;
        if (nowArea != null && nowArea.scRoom != null)
        {
            roomKey = nowArea.scRoom.eRoom;
            battleData = GC.GetBattleAreaData(nowArea.uAreaUID);
        }
        #region 몬스터
        if (!this.isHero)
        { 
            switch (roomKey)
            {
#region room
// 룸 종류별로 능력치 조정
                case CC.RoomKey.eArena:
                    fBaseAtk += nowArea.scRoom.fValue1;
                    break;
                case CC.RoomKey.eBarrier:
                    fBaseDef += nowArea.scRoom.fValue1;
                    break;
                case CC.RoomKey.eSwordShield:
                    fBaseAtk += nowArea.scRoom.fValue1;
                    fBaseDef += nowArea.scRoom.fValue2;
                    break;
                case CC.RoomKey.eGiant:
                case CC.RoomKey.eDoubleGiant:
                case CC.RoomKey.eTripleGiant:
                    fUnitMaxHP *= nowArea.scRoom.fValue1;
                    fBaseAtk *= nowArea.scRoom.fValue2;
                    fBaseAtk *= GC.fMonGiantBonusAtk;
                    // Giant rooms also set the monster's scale to 1.5, replacing the scale SetUnit
                    // chose.
                    transform.localScale = Vector3.one * 1.5f;
                    break;
                case CC.RoomKey.eHugeRoom:
                    fUnitMaxHP *= nowArea.scRoom.fValue1;
                    break;
                case CC.RoomKey.eSmashBattle:
                    fUnitMaxHP *= nowArea.scRoom.fValue1;
                    fBaseAtk *= nowArea.scRoom.fValue1;
                    break;
                case CC.RoomKey.eAbsolute:
                    fUnitMaxHP *= nowArea.scRoom.fValue1;
                    fBaseAtk *= nowArea.scRoom.fValue1;
                    fBaseDef *= nowArea.scRoom.fValue1;
                    fAspBonus += nowArea.scRoom.fValue1;
                    break;
                case CC.RoomKey.ePrisonBattle1:
                case CC.RoomKey.ePrisonBattle2:
                    // Prison rooms scale stats by fValue2 times the prisoner count, so with no
                    // prisoners these stats become 0.
                    fUnitMaxHP *= nowArea.scRoom.fValue2 * GC.current.dictPrisoner.Count;
                    fBaseAtk *= nowArea.scRoom.fValue2 * GC.current.dictPrisoner.Count;
                    fBaseDef *= nowArea.scRoom.fValue2 * GC.current.dictPrisoner.Count;
                    break;
                case CC.RoomKey.eAmbush:
                    // Ambush adds attack per adjacent trap; Solitude counts adjacent traps and
                    // function rooms.
                    fBaseAtk += nowArea.scRoom.nAdjacentTrap * nowArea.scRoom.fValue1;
                    break;
                case CC.RoomKey.eSolitude:
                    fBaseAtk += ((nowArea.scRoom.nAdjacentTrap + nowArea.scRoom.nAdjacentFunction) * nowArea.scRoom.fValue1);
                    break;
                case CC.RoomKey.eBattle:
                    fUnitMaxHP += nowArea.scRoom.fValue1;
                    break;
                case CC.RoomKey.eHaste:
                    fAspBonus += nowArea.scRoom.fValue1;
                    break;
                case CC.RoomKey.eDarkRoad:
                    if(this.isMW)
                    {
                        if(GC.CheckRelic(CC.RelicKey.eDefMWRoomHero))
                        {
                            fBaseDef += nowArea.scRoom.listHero.Count;
                        }
                    }
                    break;
                #endregion
                default:
                    break;
            }

            // Per-area monster bonuses from the battle area data, each applied as (1 + bonus).
            if (battleData != null)
            {
                fBaseAtk *= (1f + battleData.fMonsterAtkBonus);
                fBaseDef *= (1f + battleData.fMonsterDefBonus);
                fUnitMaxHP *= (1f + battleData.fMonsterHPBonus);
            }

            #region 몬스터 전용
            if (GC.CheckMWRebirth(CC.MWRebirthKey.eFloriaBetterAbsorb))
            {
                this.fBaseDef *= 1f + GetBuffStack(CC.BuffKey.eAbsorb) * GC.GetMWRebirthValue(CC.MWRebirthKey.eFloriaBetterAbsorb);
            }
            fAspBonus += GC.fUnitBonusSpd;
            #endregion
        }
        else
        {
            #region 히어로 전용
            // Overawe lowers hero action speed but never below 0.1 of its value.
            switch (roomKey)
            {
                case CC.RoomKey.eOverawe:
                    fAspBonus *= Mathf.Max(0.1f, 1f - nowArea.scRoom.fValue1);
                    break;
            }
            fAspBonus *= GC.fHeroBonusSpd;
            fUnitMaxHP *= GC.fHeroReduceHP;
            fBaseAtk *= GC.fHeroReduceAtk;
            #endregion
        }
        #endregion

        #region 신화 스킬 공통 옵션관련
        if (CheckSkill(CC.SkillKey.eOverspeed))
            fAspBonus *= 1f + GetSkillValue01(CC.SkillKey.eOverspeed);
        #endregion

        // Attack is (base + Attack stack), times 0.25 under Weak (or the eUnknowRelic8 value for
        // heroes), times difficulty factors. For example, base 40 with Weak gives 10 before those
        // factors.
        fCalcAtk = ((fBaseAtk + GetBuffStack(CC.BuffKey.eAttack))
            * (GetBuffStack(CC.BuffKey.eWeak) > 0L ? (GC.CheckRelic(CC.RelicKey.eUnknowRelic8) && isHero ? GC.GetRelicValue01(CC.RelicKey.eUnknowRelic8) : 0.25f) : 1f))
            * (1 + (eUnitType == CC.UnitType.eHeroSpecial ? GC.GetDifficultValue(1) : 0)) *
            (1 + (pageDefence.obj.eBattleKind == CC.TaskKey.eBossBattle && isHero ? GC.GetDifficultValue(3) : 0)) *
            (1 + (eUnitType == CC.UnitType.eHeroGeneral ? GC.GetDifficultValue(9) : 0));

        if(isHero == false && GC.CheckRelic(CC.RelicKey.eMorningStar))
        {
            fCalcAtk += GetBuffStack(CC.BuffKey.eThorns);
        }

        // Defence is (base + Defence stack + difficulty value 10 for heroes), times 0.25 under
        // Feeble (or the eUnknowRelic9 value for heroes).
        fCalcDef = (fBaseDef + GetBuffStack(CC.BuffKey.eDefence) + (isHero ? GC.GetDifficultValue(10) : 0))
             * (GetBuffStack(CC.BuffKey.eFeeble) > 0L ? (GC.CheckRelic(CC.RelicKey.eUnknowRelic9) && isHero ? GC.GetRelicValue01(CC.RelicKey.eUnknowRelic9) : 0.25f) : 1); // 약화
        #region 신화스킬류
        if (CheckSkill(CC.SkillKey.eFallenFarmer))
        {
            fUnitMaxHP *= 1f + GetSkillValue01(CC.SkillKey.eFallenFarmer);
            fCalcAtk *= 1f + GetSkillValue01(CC.SkillKey.eFallenFarmer);
            fCalcDef *= 1f + GetSkillValue01(CC.SkillKey.eFallenFarmer);
        }
        if (CheckSkill(CC.SkillKey.eInitiative))
            fCalcAtk *= 1f + (GetBuffStack(CC.BuffKey.eHaste) * GetSkillValue01(CC.SkillKey.eInitiative)); // 신속 1스택 당
        #endregion


        // Slow cuts action speed to 0.25 of its value and Haste triples it by default. Relic
        // values replace these for monsters.
        if (CheckBuff(CC.BuffKey.eSlow))
            fAspBonus *= GC.CheckRelic(CC.RelicKey.eUnknowRelic13) && isHero == false ? GC.GetRelicValue01(CC.RelicKey.eUnknowRelic13) : 0.25f;
        if (CheckBuff(CC.BuffKey.eHaste))
        {
            float fPlus = 0;
            fPlus = GC.CheckRelic(CC.RelicKey.eUnknowRelic12) && isHero == false ? GC.GetRelicValue01(CC.RelicKey.eUnknowRelic12) : 2f;
            // 유물추가
            if(!isHero && GC.CheckRelic(CC.RelicKey.eHasteIncEffectByStack) && GetBuffStack(CC.BuffKey.eHaste) >= GC.GetRelicValue01ToInt(CC.RelicKey.eHasteIncEffectByStack))
            {
                fPlus += GC.GetRelicValue02(CC.RelicKey.eHasteIncEffectByStack);
            }
            fAspBonus *= 1f + fPlus;
        }

        if(isHero == false && GC.CheckMWRebirth(CC.MWRebirthKey.eTaniaIncSpeedByHaste))
        {
            fAspBonus *= 1f + (GetBuffStack(CC.BuffKey.eHaste) * GC.GetMWRebirthValue(CC.MWRebirthKey.eTaniaIncSpeedByHaste));
        }
        // Written after max HP is final, so the setter clamps against the new max.
        this.fCurrentHP = (fTempHp * fUnitMaxHP);

        this.fMoveSpeed = 1f * (CheckBuff(CC.BuffKey.eSlow) ? 0.6f : 1f) * (1 + pageDefence.obj.GetGoddessValue01(CC.GoddessType.eGoddessSpeed));

        // The eMetronome challenge or eFallenSwordman fixes action speed at exactly 1, discarding
        // every change above.
        if(GC.isPlayingChallenge(CC.ChallengeBattleKey.eMetronome) || CheckSkill(CC.SkillKey.eFallenSwordman))
        {
            // 모호한 시계 챌린지전용
            fAspBonus = 1f;
        }
        fAttackSpeed = 100f * fAspBonus;
        RefreshAttackCycle();
    }

    /// <summary>
    /// Adds a full cycle, so the next UpdateBattle tick fires an action at once.
    /// </summary>
    public void AddAttackTimer()
    {
        fAttackTimer += fAttackCycle;
    }

    /// <summary>
    /// Cycle = 200 / (100 + 100 × speed) × cooldown. Speed 1 gives 1 s, speed 3 gives 0.5 s and
    /// speed 0.25 gives 1.6 s. The animator's attack speed never drops below 2.4.
    /// </summary>
    public void RefreshAttackCycle()
    {
        fAttackCycle = (200f / (100f + fAttackSpeed))* fAttackCooldown;
        if(animator != null)
            animator.SetFloat("AttackSpeed", Mathf.Max(2.4f, 2.4f * (0.75f + fAspBonus * 0.25f)));
    }
    #endregion

    #region 버프 관련
    public bool CheckBuff(CC.BuffKey eID)
    {
        return this.dictUnitBuff.ContainsKey(eID);
    }

    /// <summary>
    /// Returns 0 for an absent key, so callers can use it without checking CheckBuff first.
    /// </summary>
    public long GetBuffStack(CC.BuffKey eID)
    {
        if (dictUnitBuff == null || dictUnitBuff.Count <= 0 || !dictUnitBuff.ContainsKey(eID))
            return 0L;
        return dictUnitBuff[eID];
    }
    #endregion

    #region 스킬 관련
    public bool CheckSkill(CC.SkillKey eID)
    {
        return this.listUnitSkill.Contains(eID);
    }

    /// <summary>
    /// Returns 0 when the unit lacks the skill, so factors like 1 + value fall back to 1 without a
    /// separate check.
    /// </summary>
    public float GetSkillValue01(CC.SkillKey eID)
    {
        if (!CheckSkill(eID))
        {
            return 0f;
        }
        return BData.GetSkill(eID).fValue01;
    }

    public float GetSkillValue02(CC.SkillKey eID)
    {
        if (!CheckSkill(eID))
        {
            return 0f;
        }
        return BData.GetSkill(eID).fValue02;
    }

    public int GetSkillValue02ToInt(CC.SkillKey eID)
    {
        return UnityEngine.Mathf.RoundToInt(GetSkillValue02(eID));
    }

    /// <summary>
    /// The basic attack's damage is returned even though eAttack is never in the skill list.
    /// </summary>
    public float GetSkillDamage(CC.SkillKey eID)
    {
        if (!CheckSkill(eID) && eID != CC.SkillKey.eAttack)
        {
            return 0f;
        }
        return BData.GetSkill(eID).fDamage;
    }

    /// <summary>
    /// Removes one entry at a random index; it does nothing on an empty list.
    /// </summary>
    public void RemoveSkillRandom()
    {
        if (this.listUnitSkill.Count > 0)
        {
            int index = GC.GetRandom(0, this.listUnitSkill.Count);
            this.listUnitSkill.RemoveAt(index);
        }
    }

    public void AddSkill(CC.SkillKey eID)
    {
        this.listUnitSkill.Add(eID);
    }
    /// <summary>
    /// Returns the live list, not a copy, so callers that edit it change the unit's skills.
    /// </summary>
    public List<CC.SkillKey> listSkill { get { return this.listUnitSkill; } }
    #endregion

    public void CheckPreActionBuff()
    {
        if (CheckBuff(CC.BuffKey.eRegen))
        {
            pageDefence.obj.OnBuffActive(this, CC.BuffKey.eRegen);
        }
        if (CheckBuff(CC.BuffKey.ePoison))
        {
            pageDefence.obj.OnBuffActive(this, CC.BuffKey.ePoison);
        }
    }

    /// <summary>
    /// Each call adds one charge. eGunner only counts and never fires from here; other skills fire
    /// through ActiveSkill once the count reaches nCharge. Only UseSkillCharge clears the count.
    /// </summary>
    public void AddSkillCharge(CC.SkillKey eSkill)
    {
        if (!dictSkillCharge.ContainsKey(eSkill))
            dictSkillCharge.Add(eSkill, 0);
        dictSkillCharge[eSkill]++;
        if (eSkill == CC.SkillKey.eGunner)
        {
            return;
        }
        if (dictSkillCharge[eSkill] >= BData.GetSkill(eSkill).nCharge)
            ActiveSkill(eSkill);
    }

    public int GetSkillCharge(CC.SkillKey eSkill)
    {
        if (!dictSkillCharge.ContainsKey(eSkill))
            return 0;
        return dictSkillCharge[eSkill];
    }

    public void UseSkillCharge(CC.SkillKey eSkill)
    {
        if (dictSkillCharge.ContainsKey(eSkill))
            dictSkillCharge.Remove(eSkill);
    }

    public void ActiveSkill(CC.SkillKey eSkill)
    {
        pageDefence.obj.OnActiveSkill(this, eSkill);
    }

    /// <summary>
    /// Fires every skill of the given type: skills with nCharge above 0 gain a charge, others
    /// activate immediately.
    /// </summary>
    public void OnActiveSkillByType(CC.SkillType eType)
    {
        CC.SkillData skillData;
        for (int i = 0; i < listSkill.Count; i++)
        {
            skillData = BData.GetSkill(listSkill[i]);
            if (skillData.eType != eType)
                continue;
            if (skillData.nCharge > 0)
                AddSkillCharge(skillData.eID);
            else
                ActiveSkill(skillData.eID);
        }
    }

    /// <summary>
    /// Each attack spends one use of Focus, then triggers the attack-type skills.
    /// </summary>
    public void OnAttack()
    {
        ReduceBuff(CC.BuffKey.eFocus);
        OnActiveSkillByType(CC.SkillType.eAttack);
    }

    /// <summary>
    /// Dealing damage spends one use of Unforgiving instead of Rage when both are present;
    /// otherwise it spends Rage. A Vamp tick follows, and eBloodlust re-applies its own buff on
    /// each Vamp tick.
    /// </summary>
    public void OnDealDamage()
    {
        if (CheckBuff(CC.BuffKey.eRage) && CheckBuff(CC.BuffKey.eUnforgiving))
        {
            ReduceBuff(CC.BuffKey.eUnforgiving);
        }
        else
            ReduceBuff(CC.BuffKey.eRage);
        ReduceBuff(CC.BuffKey.eBloodlust);
        if (CheckBuff(CC.BuffKey.eVamp))
        {
            pageDefence.obj.OnBuffActive(this, CC.BuffKey.eVamp);
            if (CheckSkill(CC.SkillKey.eBloodlust))
            {
                AddBuff(CC.SkillKey.eBloodlust, this);
            }
        }
        OnActiveSkillByType(CC.SkillType.eDeal);
    }

    public void OnUnitDead()
    {
        OnActiveSkillByType(CC.SkillType.eDead);
    }

    /// <summary>
    /// Ignores clicks that land on UI, checking pointer ids 0 and -1 and the first touch. In the
    /// top dungeon menu it shows the unit's card, using MW data when uMonsterID is 0.
    /// </summary>
    public void OnMouseUpAsButton()
    {
        if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(0)) return;
        if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(-1)) return;
        if (Input.touchCount > 0)
        {
            if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId)) return;
        }
        if (pageDefence.obj.bTopDungeonMenu)
        {
            pageDefence.obj.SettingLeftCard(CC.ItemType.ePlayerMonster, uMonsterID == 0 ? GC.current.dataMW : GC.GetPlayerMonster(uMonsterID));
        }
        else
        {
            // In monster placement mode, clicking a placed non-MW monster clears its battle area
            // and refreshes the placement lists.
            if (GC.eDungeonUIType == CC.UIActionType.eMonsterSet)
            {
                if (isMW)
                    return;
                CC.PlayerMonsterData tempData = GC.GetPlayerMonster(uMonsterID);
                if (tempData == null)
                    return;
                tempData.uBattleArea = 0;
                pageDefence.obj.RefreshBatchMonster();
                pageDefence.obj.RefreshBatchMonsterListSort(true);
            }
            else
                pageDefence.obj.OnUnitClick(this);
        }
    }

    public void SetCollider(bool bEnable)
    {
        boxCollider.enabled = bEnable;
    }

    /// <summary>
    /// Appends without checking for duplicates; this is harmless because the list is only read with
    /// Contains.
    /// </summary>
    public void AddImmune(CC.BuffKey eKey)
    {
        listImmune.Add(eKey);
    }

    /// <summary>
    /// eFallenKingSlayer applies its skill buffs each time a new target is recorded.
    /// </summary>
    public void AddMetUnit(Unit unit)
    {
        if(CheckSkill(CC.SkillKey.eFallenKingSlayer))
        {
            AddBuff(CC.SkillKey.eFallenKingSlayer, this);
        }
        listMetUnit.Add(unit);
    }
    public bool IsMetUnit(Unit unit)
    {
        return listMetUnit.Contains(unit);
    }
}
